namespace Evvodor.Lanlebex.Commanding.LogData
{
    /// <summary>
    /// Possible data types that are stored in the log.
    /// </summary>
    public enum LogDataType : byte
    {
        /// <summary>
        /// Uses the same 0–7 numbering as DumpDataType. Both must keep these values.
        /// </summary>
        UInt8 = 0,
        UInt16 = 1,
        UInt32 = 2,
        Int8 = 3,
        Int16 = 4,
        Int32 = 5,
        Float32 = 6,
        Float64 = 7
    }
}
