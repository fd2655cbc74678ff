/*
 * Builds day-by-day activity data for a period from the raw logs of one or more devices. Each day
 * window is cut into frames at the log timestamps. For every frame and every eligible device, a
 * product-specific calculator scales the difference between the surrounding logs to the frame. Per
 * frame, the entry from the highest-priority device is added into the day, and the day's quality
 * is the tick-weighted mean of those entries. CalculateMetaData then fills the period totals.
 */
using ObteZa.ActivityData.Calculators;
using ObteZa.ActivityData.Constants;
using ObteZa.ActivityData.Exceptions;
using ObteZa.ActivityData.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObteZa.ActivityData.Services
{
	public class ActivityDataCalculationService : IActivityDataCalculationService
	{
		/// <summary>
		/// Returns null for an empty log list. Logs are expected to be sorted by CreationDate,
		/// because both frame cutting and the choice of surrounding logs depend on that order.
		/// </summary>
		public ActivityDataModel CreateActivityData(List<RawActivityDataModel> logs, DateTime from, DateTime to, bool includeEmptyEntries = false, bool includeDetails = false, bool includeGeniumX4 = false)
		{
			if (!logs.Any())
			{
				return null;
			}

			// Collects the distinct serial number and product pairs of C-Leg and Genium devices,
			// adding GeniumX4 only when requested.
			List<(string SerialNumber, string ProductName)> devices = logs.Where(log => DeviceHelper.IsDeviceType(log.ProductName, DeviceTypes.CLeg) || DeviceHelper.IsDeviceType(log.ProductName, DeviceTypes.Genium) || (includeGeniumX4 && DeviceHelper.IsDeviceType(log.ProductName, DeviceTypes.GeniumX4))).Select(log => (log.SerialNumber, log.ProductName)).Distinct().ToList();
			var result = new ActivityDataModel
			{
				Entries = new List<ActivityDataEntry>()
			};
			DateTime startOfDay = from;
			// Example: a period of 60 hours gives day windows of 24, 24 and 12 hours, with the
			// last one clipped to the end.
			while (startOfDay < to)
			{
				DateTime endOfDay = startOfDay.AddHours(24);
				if (endOfDay > to)
				{
					endOfDay = to;
				}

				var entry = new ActivityDataEntry
				{
					Date = startOfDay
				};

				// Logs lying on either edge of the window count here. A GeniumX4 log cuts a frame
				// only if its counters and timers are both non-empty.
				List<RawActivityDataModel> dayLogs = logs
					.Where(log => log.CreationDate >= startOfDay && log.CreationDate <= endOfDay && (!DeviceHelper.IsDeviceType(log.ProductName, DeviceTypes.GeniumX4) || (log.Counter?.Any() == true && log.Timer?.Any() == true)))
					.ToList();

				var logFrames = new List<LogFrame>();
				DateTime previousLogDate = startOfDay;
				// Example: a day with logs at 06:00 and 18:00 yields the frames 00-06, 06-18 and
				// 18-24. A log at the window start adds no frame. A log earlier than the previous
				// one also adds no frame, but it still moves the boundary back.
				foreach (RawActivityDataModel log in dayLogs)
				{
					var logFrame = new LogFrame(previousLogDate, log.CreationDate);
					if (logFrame.EndDate > logFrame.StartDate)
					{
						logFrames.Add(logFrame);
					}
					previousLogDate = logFrame.EndDate;
				}
				if (previousLogDate < endOfDay)
				{
					logFrames.Add(new LogFrame(previousLogDate, endOfDay));
				}

				foreach (LogFrame frame in logFrames)
				{
					foreach ((string SerialNumber, string ProductName) device in devices)
					{
						// Never null here, because the device filter above admits only types that
						// this maps to a calculator.
						ActivityDataCalculatorBase calculator = GetActivityCalculator(device.ProductName);
						// Picks the latest log of this device at or before the frame start, and
						// below it the earliest at or after the frame end. A frame before the
						// device's first log, or after its last one, gets no entry for that
						// device.
						RawActivityDataModel startModel = logs.Where(log => log.SerialNumber == device.SerialNumber && log.ProductName == device.ProductName).LastOrDefault(u => u.CreationDate.Ticks <= frame.StartDate.Ticks);
						RawActivityDataModel endModel = logs.Where(log => log.SerialNumber == device.SerialNumber && log.ProductName == device.ProductName).FirstOrDefault(u => u.CreationDate.Ticks >= frame.EndDate.Ticks);
						if (startModel != null && endModel != null)
						{
							// Only ActivityResetException is caught, which skips this device for
							// the frame; any other exception ends the whole call.
							try
							{
								Tuple<RawActivityDataModel, double> difference = calculator.GetCalculationModelDifference(frame, startModel, endModel);
								ActivityDataSectionEntry frameEntry = calculator.GetActivityDataEntry(difference.Item1, difference.Item2);
								frameEntry.StartDate = frame.StartDate;
								frameEntry.EndDate = frame.EndDate;
								frameEntry.SerialNumber = startModel.SerialNumber;
								frameEntry.ProductName = device.ProductName;
								frame.Entries.Add(frameEntry);
							}
							catch (ActivityResetException)
							{
							}
						}
					}
				}

				// Frames without entries add neither quality nor ticks, so they carry no weight in
				// the day's quality.
				double quality = 0d;
				long totalFrameTicks = 0;
				foreach (LogFrame frame in logFrames)
				{
					if (frame.Entries.Count > 0)
					{
						ActivityDataEntry best = GetBestData(frame.Entries);
						// Example: a 6-hour frame with quality 1.0 and an 18-hour frame with 0.2
						// give (6 + 3.6) / 24 = 0.4, so the day is marked as calculated.
						quality += best.DataQuality * frame.FrameSpan.Ticks;
						totalFrameTicks += frame.FrameSpan.Ticks;
						entry.AddValues(best);
					}
				}

				// If includeEmptyEntries is set and there are no frame entries, the division below
				// is 0 / 0. That gives a NaN quality and IsCalculated false, since any comparison
				// with NaN is false.
				if (includeEmptyEntries || totalFrameTicks > 0)
				{
					if (includeDetails)
					{
						entry.LogFrames = logFrames;
					}
					quality /= totalFrameTicks;
					entry.IsCalculated = quality < 0.5;
					entry.DataQuality = quality;
					result.Entries.Add(entry);
				}

				startOfDay = endOfDay;
			}

			CalculateMetaData(result);
			return result;
		}

		/// <summary>
		/// Returns null for Aos and for unknown products.
		/// </summary>
		private ActivityDataCalculatorBase GetActivityCalculator(string productName)
		{
			DeviceTypes type = DeviceHelper.GetDeviceTypeFromProductName(productName);
			switch (type)
			{
				case DeviceTypes.CLeg:
					return new ActivityDataCalculatorCLeg();
				case DeviceTypes.Genium:
					return new ActivityDataCalculatorGenium();
				case DeviceTypes.GeniumX4:
					return new ActivityDataCalculatorGeniumX4();
				default:
					return null;
			}
		}

		/// <summary>
		/// Goes through the entries in order, comparing the current best with each next entry and
		/// keeping the winner.
		/// </summary>
		private ActivityDataSectionEntry GetBestData(List<ActivityDataSectionEntry> frameEntries)
		{
			ActivityDataSectionEntry best = null;
			foreach (ActivityDataSectionEntry entry in frameEntries)
			{
				best = best == null ? entry : GetHigherPriorityDevice(best, entry);
			}
			return best;
		}

		private ActivityDataSectionEntry GetHigherPriorityDevice(ActivityDataSectionEntry value, ActivityDataSectionEntry compareTo)
		{
			DeviceTypes valueType = DeviceHelper.GetDeviceTypeFromProductName(value.ProductName);
			DeviceTypes compareToType = DeviceHelper.GetDeviceTypeFromProductName(compareTo.ProductName);
			// For the same device type, the entry with more total steps wins, and a tie goes to
			// compareTo.
			if (valueType == compareToType)
			{
				return value.TotalSteps > compareTo.TotalSteps ? value : compareTo;
			}

			// For different types, whichever comes first in this list wins, so GeniumX4 beats
			// Genium, which beats CLeg.
			var priority = new List<DeviceTypes> { DeviceTypes.GeniumX4, DeviceTypes.Genium, DeviceTypes.CLeg, DeviceTypes.Aos, DeviceTypes.Unknown };
			foreach (DeviceTypes item in priority)
			{
				if (valueType == item)
				{
					return value;
				}

				if (compareToType == item)
				{
					return compareTo;
				}
			}
			// Reached only when neither type is in the list.
			return null;
		}

		/// <summary>
		/// Adds the daily entries up into period totals, then derives the averages per entry and
		/// the active-time shares.
		/// </summary>
		private void CalculateMetaData(ActivityDataModel model)
		{
			double walkingSpeed = 0;
			foreach (ActivityDataEntry entry in model.Entries)
			{
				model.TotalRunningSteps += entry.StepsRunning;
				model.TotalStandingInHours += entry.StandingDurationInHours;
				model.TotalWalkingDurationInHours += entry.WalkingDurationInHours;
				model.TotalStairsRampsDurationInHours += entry.StairsRampsDurationInHours;
				model.TotalMyModeDurationInHours += entry.MyModeDurationInHours;
				model.TotalActiveDurationInHours += entry.ActiveDurationInHours;
				model.TotalLevelSteps += entry.StepsLevel;
				model.TotalSteps += entry.TotalSteps;
				model.LoadCycles += entry.LoadCycles;
				model.TotalStepsDownStairs += entry.StepsStairsRampsDown;
				model.TotalStepsUpOnStairs += entry.StepsStairsRampsUp;
				model.TotalStepsWithStancePhaseFlexion += entry.TotalStepsWithStancePhaseFlexion;
				model.TotalVariabilityOfWalkingSpeed += entry.DifferenceOfWalkingspeedInPercentage;
				model.TotalUseTimeInHours += entry.UseTimeInHours;
				model.TotalNumberOfDeepSleepMyModeActivation += entry.NumberOfDeepSleepMyModeActivation;
				model.TotalNumberOfStumbleRecovery += entry.NumberOfStumbleRecovery;
				model.TotalIntuitiveCyclingDurationInMinutes += entry.IntuitiveCyclingDurationInMinutes;
				walkingSpeed += entry.AverageWalkingSpeedInKmh;
			}

			int dayCount = model.Entries.Count;
			model.AverageStepsPerDay = CalculateAverage(model.TotalSteps, dayCount);
			model.AverageLevelSteps = CalculateAverage(model.TotalLevelSteps, dayCount);
			model.AverageWalkingSpeedInKmH = CalculateAverage(walkingSpeed, dayCount);
			// The int cast truncates, so less than one active hour in total leaves all five
			// percentages at 0.
			if ((int)model.TotalActiveDurationInHours > 0)
			{
				double intuitiveCyclingDurationInHours = model.TotalIntuitiveCyclingDurationInMinutes / 60.0;
				model.ActiveStairsUpDownTimeInPercentage = Math.Round(100 * (model.TotalStairsRampsDurationInHours / model.TotalActiveDurationInHours));
				model.ActiveMyModesTimeInPercentage = Math.Round(100 * (model.TotalMyModeDurationInHours / model.TotalActiveDurationInHours));
				model.ActiveStandingTimeInPercentage = Math.Round(100 * (model.TotalStandingInHours / model.TotalActiveDurationInHours));
				model.IntuitiveCyclingTimeInPercentage = Math.Round(100 * (intuitiveCyclingDurationInHours / model.TotalActiveDurationInHours));
				// Walking takes the remainder, so the five shares add up to 100. For example,
				// standing 30, my modes 10, stairs 5 and cycling 5 leave walking at 50.
				model.ActiveWalkingTimeInPercentage = 100 - model.ActiveStandingTimeInPercentage - model.ActiveMyModesTimeInPercentage - model.ActiveStairsUpDownTimeInPercentage - model.IntuitiveCyclingTimeInPercentage;
			}
			model.AverageStepsDownnStairs = CalculateAverage(model.TotalStepsDownStairs, dayCount);
			model.AverageStepsUpStairs = CalculateAverage(model.TotalStepsUpOnStairs, dayCount);
			model.AverageRunningSteps = CalculateAverage(model.TotalRunningSteps, dayCount);
			model.AverageUseTimeInHours = CalculateAverage(model.TotalUseTimeInHours, dayCount);
		}

		/// <summary>
		/// Returns 0 when there are no entries rather than dividing by zero; uint totals widen to
		/// double implicitly.
		/// </summary>
		private double CalculateAverage(double totalValue, int dayCount)
		{
			return dayCount > 0 ? (totalValue / dayCount) : 0;
		}
	}
}
