using System;

namespace Evvodor.Lanlebex.Commanding.LogData.ActivityData
{
    /// <summary>
    /// Describes evaluation periods that can be accessed using a combination of these flags.
    /// </summary>
    [Flags]
    public enum EvaluationPeriodFlag : byte
    {
        /// <summary>
        /// Single-bit values that can be ORed together. For example, Hour | Day gives 0x0C.
        /// </summary>
        UntilReset = 0x01,
        Minute = 0x02,
        Hour = 0x04,
        Day = 0x08,
        Week = 0x10,
        Month = 0x020,
        Year = 0x40,
        Overall = 0x80,
    }
}
