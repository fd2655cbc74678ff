namespace Evvodor.Lanlebex.Commanding.LogData
{
    /// <summary>
    /// Possible types of data in the log.
    /// </summary>
    public enum LogDataItemType : byte
    {
        /// <summary>
        /// The numeric values are part of the wire format. Values 4–7 are durations at increasing
        /// units.
        /// </summary>
        Minimum = 0,
        Maximum = 1,
        Count = 2,
        Sum = 3,

        ChronometryMs = 4,
        ChronometrySec = 5,
        ChronometryMin = 6,
        ChronometryHour = 7
    }
}
