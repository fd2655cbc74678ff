namespace Evvodor.Lanlebex.Commanding.LogData.ActivityData
{
    /// <summary>
    /// Describes an evaluation period that values must be accessed at.
    /// </summary>
    public enum EvaluationPeriodIndicator : byte
    {
        /// <summary>
        /// Unlike EvaluationPeriodFlag, this selects exactly one period. The implicit values
        /// continue from 1: Day is 2, and so on up to Overall at 7.
        /// </summary>
        Minute = 0x0,
        Hour = 0x01,
        Day,
        Week,
        Month,
        Year,
        ResettablePeriod,
        Overall,
    }
}
