namespace Evvodor.Lanlebex.Commanding.LogData.ActivityData
{
    /// <summary>
    /// Describes the different access levels to measurement data.
    /// </summary>
    public enum ActivityDataGroup : byte
    {
        /// <summary>
        /// Byte values are sent as-is, so renaming is fine but renumbering is not.
        /// </summary>
        Current = 0x63,
        History = 0x68,
        Metadata = 0x6d,
    }
}
