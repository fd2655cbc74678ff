namespace Evvodor.Lanlebex.Commanding.LogData.EventLogData
{
    /// <summary>
    /// Describes different detail levels of an event log entry.
    /// </summary>
    public enum EventLogDetailLevel : byte
    {
        /// <summary>
        /// Levels are spaced 0x20 apart, from 0x00 to 0x80. Higher values are more severe.
        /// </summary>
        Debug = 0x00,
        Info = 0x20,
        Warning = 0x40,
        Error = 0x60,
        FatalError = 0x080
    }
}
