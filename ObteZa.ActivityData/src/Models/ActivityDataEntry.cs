/*
 * Holds one day's activity figures. The service builds them by adding in the best per-device entry
 * of each log frame through AddValues, then sets the day's data quality and, if asked, its frames.
 */
using System;
using System.Collections.Generic;

namespace ObteZa.ActivityData.Models
{
	public class ActivityDataEntry
	{
		public DateTime Date { get; set; }
		public uint StepsLevel { get; set; }
		public uint StepsStairsRampsUp { get; set; }
		public double UseTimeInHours { get; set; }
		public double AverageWalkingSpeedInKmh { get; set; }
		public double DifferenceOfWalkingspeedInPercentage { get; set; }
		public double PercentageOfStepsWithYielding { get; set; }
		public uint StepsStairsRampsDown { get; set; }
		public uint StepsRunning { get; set; }
		public uint TotalSteps { get; set; }
		public uint AverageStepsPerDay { get; set; }
		public uint LoadCycles { get; set; }
		public double StandingDurationInMinutes { get; set; }
		public double IntuitiveCyclingDurationInMinutes { get; set; }
		public double WalkingDurationInHours { get; set; }
		public double StandingDurationInHours { get; set; }
		public double StairsRampsDurationInHours { get; set; }
		public double MyModeDurationInHours { get; set; }
		public double ActiveDurationInHours { get; set; }
		public double WalkingDurationPercentage { get; set; }
		public double StandingDurationPercentage { get; set; }
		public double StairsRampsDurationPercentage { get; set; }
		public double MyModeDurationPercentage { get; set; }
		public double IntuitiveCyclingDurationPercentage { get; set; }
		public uint StepsSpeedClass1 { get; set; }
		public uint StepsSpeedClass2 { get; set; }
		public uint StepsSpeedClass3 { get; set; }
		public uint StepsSpeedClass4 { get; set; }
		public uint StepsSpeedClass5 { get; set; }
		public uint StepsSpeedClass6 { get; set; }
		public uint TotalStepsWithStancePhaseFlexion { get; set; }
		public uint NumberOfStumbleRecovery { get; set; }
		public uint NumberOfDeepSleepMyModeActivation { get; set; }
		/// <summary>
		/// Set by the service when the tick-weighted data quality of the day is below 0.5.
		/// </summary>
		public bool IsCalculated { get; set; }
		/// <summary>
		/// In the service, this is the mean of the chosen frame entries' qualities, weighted by
		/// frame length in ticks.
		/// </summary>
		public double DataQuality { get; set; }
		/// <summary>
		/// Filled only when the service is asked for details; otherwise it stays null.
		/// </summary>
		public List<LogFrame> LogFrames { get; set; }

		/// <summary>
		/// Adds another entry's figures to this one, field by field. Date, IsCalculated,
		/// DataQuality, LogFrames and IntuitiveCyclingDurationPercentage are left unchanged.
		/// Averages and percentages are added just like the totals, so after two frames at 4 km/h
		/// each, AverageWalkingSpeedInKmh holds 8.
		/// </summary>
		public void AddValues(ActivityDataEntry entry)
		{
			// In the default unchecked context, the uint additions wrap if a sum passes
			// uint.MaxValue.
			this.StepsLevel += entry.StepsLevel;
			this.TotalSteps += entry.TotalSteps;
			this.AverageStepsPerDay += entry.AverageStepsPerDay;
			this.LoadCycles += entry.LoadCycles;
			this.StepsStairsRampsUp += entry.StepsStairsRampsUp;
			this.UseTimeInHours += entry.UseTimeInHours;
			this.AverageWalkingSpeedInKmh += entry.AverageWalkingSpeedInKmh;
			this.DifferenceOfWalkingspeedInPercentage += entry.DifferenceOfWalkingspeedInPercentage;
			this.PercentageOfStepsWithYielding += entry.PercentageOfStepsWithYielding;
			this.StepsStairsRampsDown += entry.StepsStairsRampsDown;
			this.StepsRunning += entry.StepsRunning;
			this.NumberOfStumbleRecovery += entry.NumberOfStumbleRecovery;
			this.NumberOfDeepSleepMyModeActivation += entry.NumberOfDeepSleepMyModeActivation;
			this.StandingDurationInMinutes += entry.StandingDurationInMinutes;
			this.IntuitiveCyclingDurationInMinutes += entry.IntuitiveCyclingDurationInMinutes;
			this.WalkingDurationInHours += entry.WalkingDurationInHours;
			this.StandingDurationInHours += entry.StandingDurationInHours;
			this.StairsRampsDurationInHours += entry.StairsRampsDurationInHours;
			this.MyModeDurationInHours += entry.MyModeDurationInHours;
			this.ActiveDurationInHours += entry.ActiveDurationInHours;
			this.WalkingDurationPercentage += entry.WalkingDurationPercentage;
			this.StandingDurationPercentage += entry.StandingDurationPercentage;
			this.StairsRampsDurationPercentage += entry.StairsRampsDurationPercentage;
			this.MyModeDurationPercentage += entry.MyModeDurationPercentage;
			this.StepsSpeedClass1 += entry.StepsSpeedClass1;
			this.StepsSpeedClass2 += entry.StepsSpeedClass2;
			this.StepsSpeedClass3 += entry.StepsSpeedClass3;
			this.StepsSpeedClass4 += entry.StepsSpeedClass4;
			this.StepsSpeedClass5 += entry.StepsSpeedClass5;
			this.StepsSpeedClass6 += entry.StepsSpeedClass6;
			this.TotalStepsWithStancePhaseFlexion += entry.TotalStepsWithStancePhaseFlexion;
		}
	}
}
