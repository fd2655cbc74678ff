/*
 * Holds the result for a requested period: the daily entries, plus the totals, averages and
 * active-time shares that the service derives from them once all days are built.
 */
using System;
using System.Collections.Generic;

namespace ObteZa.ActivityData.Models
{
	public class ActivityDataModel
	{
		public DateTime From { get; set; }
		public DateTime To { get; set; }
		/// <summary>
		/// One entry per day window; windows with no frame data appear only when empty entries are
		/// requested.
		/// </summary>
		public List<ActivityDataEntry> Entries { get; set; }
		/// <summary>
		/// The averages divide by the number of entries, so empty days that are included lower
		/// them.
		/// </summary>
		public double AverageStepsPerDay { get; set; }
		public uint TotalStepsDownStairs { get; set; }
		public uint TotalStepsUpOnStairs { get; set; }
		public uint TotalNumberOfDeepSleepMyModeActivation { get; set; }
		public uint TotalNumberOfStumbleRecovery { get; set; }
		public uint TotalLevelSteps { get; set; }
		public uint TotalSteps { get; set; }
		public uint LoadCycles { get; set; }
		public double TotalStepsWithStancePhaseFlexion { get; set; }
		public double TotalStandingInHours { get; set; }
		public double TotalWalkingDurationInHours { get; set; }
		public double TotalStairsRampsDurationInHours { get; set; }
		public double TotalMyModeDurationInHours { get; set; }
		public double TotalActiveDurationInHours { get; set; }
		public double TotalIntuitiveCyclingDurationInMinutes { get; set; }
		public double AverageWalkingSpeedInKmH { get; set; }
		public double TotalVariabilityOfWalkingSpeed { get; set; }
		public uint TotalRunningSteps { get; set; }
		public double TotalUseTimeInHours { get; set; }
		/// <summary>
		/// The active-time percentages stay 0 unless the total active duration reaches a full hour.
		/// Walking is whatever remains of 100 after the other four rounded shares.
		/// </summary>
		public double ActiveWalkingTimeInPercentage { get; set; }
		public double ActiveStandingTimeInPercentage { get; set; }
		public double ActiveStairsUpDownTimeInPercentage { get; set; }
		public double ActiveMyModesTimeInPercentage { get; set; }
		public double IntuitiveCyclingTimeInPercentage { get; set; }
		public double AverageStepsDownnStairs { get; set; }
		public double AverageStepsUpStairs { get; set; }
		public double AverageRunningSteps { get; set; }
		public double AverageUseTimeInHours { get; set; }
		public double AverageLevelSteps { get; set; }
	}
}
