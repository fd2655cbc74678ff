namespace Evvodor.Lanlebex.Commanding.LogData.ActivityData
{
    /// <summary>
    /// A log value kept as raw bytes together with the type needed to decode them.
    /// </summary>
    public interface IActivityDataItemValue
    {
        /// <summary>
        /// Gets the <see cref="LogDataType"/> of the <see cref="Value"/>. Also refer to <see cref="LogDataItemType"/>.
        /// </summary>
        LogDataType DataType { get; }

        /// <summary>
        /// Gets the bytes of the value which are encoded according to the rules of the data type <see cref="LogDataType"/>.
        /// </summary>
        byte[] Value { get; }
    }
}
