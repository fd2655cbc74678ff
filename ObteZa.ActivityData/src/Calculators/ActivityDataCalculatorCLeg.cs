/*
 * Turns one set of raw counter and timer readings into an ActivityDataSectionEntry of step totals,
 * speed statistics, durations and percentages. GetActivityDataEntry reads counters and timers by
 * key from calcModel and hands them to private helpers. The helpers convert timer ticks into
 * hours, and step counts times a per-class step time into hours. Use time is chosen by ruleset
 * version through GetUseTime. Durations must be filled before the percentages, because the
 * percentages divide by their sum. CalculateDifference turns a start and end reading into a delta
 * and treats a decrease as a reset.
 */
using System.Collections.Generic;
using ObteZa.ActivityData.Exceptions;
using ObteZa.ActivityData.Models;
using System;


namespace ObteZa.ActivityData.Calculators
  {
    public class ActivityDataCalculatorCLeg : ActivityDataCalculatorBase
      {
        /// <summary>
        /// These are the dictionary keys for counters and timers in the raw model. Every key read
        /// below must be present, because a missing key makes the Dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public const string ACTIVITYCOUNTER0 = "Activity Counter 0";
        public const string ACTIVITYCOUNTER1 = "Activity Counter 1";
        public const string ACTIVITYCOUNTER2 = "Activity Counter 2";
        public const string ACTIVITYCOUNTER3 = "Activity Counter 3";
        public const string ACTIVITYCOUNTER4 = "Activity Counter 4";
        public const string ACTIVITYCOUNTER5 = "Activity Counter 5";
        public const string ACTIVITYCOUNTER6 = "Activity Counter 6";
        public const string ACTIVITYCOUNTER7 = "Activity Counter 7";
        public const string ACTIVITYCOUNTER8 = "Activity Counter 8";
        public const string ACTIVITYCOUNTER9 = "Activity Counter 9";
        public const string ACTIVITYCOUNTER10 = "Activity Counter 10";
        public const string ACTIVITYCOUNTER11 = "Activity Counter 11";
        public const string ACTIVITYCOUNTER12 = "Activity Counter 12";
        public const string ACTIVITYCOUNTER13 = "Activity Counter 13";
        public const string ACTIVITYCOUNTER14 = "Activity Counter 14";
        public const string ACTIVITYCOUNTER15 = "Activity Counter 15";

        public const string ACTIVITYTIMER0 = "Activity Timer 0";
        public const string ACTIVITYTIMER1 = "Activity Timer 1";
        public const string ACTIVITYTIMER2 = "Activity Timer 2";
        public const string ACTIVITYTIMER3 = "Activity Timer 3";
        public const string ACTIVITYTIMER4 = "Activity Timer 4";
        public const string ACTIVITYTIMER5 = "Activity Timer 5";
        public const string ACTIVITYTIMER6 = "Activity Timer 6";
        public const string ACTIVITYTIMER7 = "Activity Timer 7";

        /// <summary>
        ///     this is used to assign generic counter names to meaningful counters
        /// </summary>
        private readonly List<string> calculationItemsCounterNames = new List<string>
          { ACTIVITYCOUNTER0, ACTIVITYCOUNTER1, ACTIVITYCOUNTER2, ACTIVITYCOUNTER3, ACTIVITYCOUNTER4,
          ACTIVITYCOUNTER5, ACTIVITYCOUNTER6, ACTIVITYCOUNTER7, ACTIVITYCOUNTER8, ACTIVITYCOUNTER9,
          ACTIVITYCOUNTER10, ACTIVITYCOUNTER11, ACTIVITYCOUNTER12, ACTIVITYCOUNTER13, ACTIVITYCOUNTER14,
          ACTIVITYCOUNTER15 };


        /// <summary>
        /// Step time per class, with the same index as the counter names, so steptime[i] pairs with
        /// counter i. A count times this value, divided by 3600, gives hours.
        /// </summary>
        private readonly List<double> steptime = new List<double>
        { 0, 0, 2.3, 2.3, 1.5, 1.3, 1.2, 1.1, 1, 0.6, 0, 1.1};

        /// <summary>
        /// Calculates aggregated data for a list of raw logs and a given output format
        /// </summary>
        /// <param name="calcModel">raw logs</param>
        /// <param name="qualityOfData">calculated quality of data</param>
        public override ActivityDataSectionEntry GetActivityDataEntry(RawActivityDataModel calcModel, double qualityOfData)
        {
            var res = new ActivityDataSectionEntry();
            res.DataQuality = qualityOfData;
            res.TotalStepsWithStancePhaseFlexion = calcModel.Counter[ACTIVITYCOUNTER12] * 2;
            // The version 2 formula can give a negative use time, so it is clamped to zero here.
            var useTime = GetUseTime(calcModel);
            res.UseTimeInHours = useTime > 0 ? useTime : 0;
            res.TotalSteps = calcModel.Counter[ACTIVITYCOUNTER1] * 2;
            res.StepsStairsRampsUp = calcModel.Counter[ACTIVITYCOUNTER2] * 2;
            res.NumberOfStumbleRecovery = calcModel.Counter[ACTIVITYCOUNTER9];
            res.NumberOfDeepSleepMyModeActivation = calcModel.Counter[ACTIVITYCOUNTER10];
            // This is the sum of the speed-class counters 3 to 8 and is the divisor for the mean,
            // the spread and the yielding share. When it is zero, all three keep their default
            // values.
            double stepsSpeed = calcModel.Counter[ACTIVITYCOUNTER3]
                + calcModel.Counter[ACTIVITYCOUNTER4] + calcModel.Counter[ACTIVITYCOUNTER5]
                + calcModel.Counter[ACTIVITYCOUNTER6] + calcModel.Counter[ACTIVITYCOUNTER7] 
                + calcModel.Counter[ACTIVITYCOUNTER8];
            if (stepsSpeed > 0)
            {
                // Weighted mean of class numbers 1 to 6, where counter 3 is class 1 and counter 8
                // is class 6. Example: 10 steps in counter 3 and 10 in counter 8 give (10*1 +
                // 10*6) / 20 = 3.5.
                res.AverageWalkingSpeedInKmh =
                    (calcModel.Counter[ACTIVITYCOUNTER3] * 1
                    + calcModel.Counter[ACTIVITYCOUNTER4] * 2 + calcModel.Counter[ACTIVITYCOUNTER5] * 3
                    + calcModel.Counter[ACTIVITYCOUNTER6] * 4 + calcModel.Counter[ACTIVITYCOUNTER7] * 5
                    + calcModel.Counter[ACTIVITYCOUNTER8] * 6) / stepsSpeed;
                double std = 0;
                // Loop index i maps to class number i - 2, so counters 3 to 8 match the weights
                // above. In the example each class lies 2.5 from the mean of 3.5. The population
                // spread is therefore 2.5, and the stored percentage is 100 * 2.5 / 1.7078, about
                // 146.4.
                for (int i = 3; i < 9; i++)
                  {
                    std += calcModel.Counter[calculationItemsCounterNames[i]] * Math.Pow(i - 2 - res.AverageWalkingSpeedInKmh, 2);
                  }
                double calc = Math.Sqrt(std / stepsSpeed);
                res.DifferenceOfWalkingspeedInPercentage = 100 * (calc) / 1.7078;
                // 100 * counter is computed in integer arithmetic before the division by the
                // double sum. The result is not capped at 100.
                res.PercentageOfStepsWithYielding = 100 * calcModel.Counter[ACTIVITYCOUNTER12] / stepsSpeed;
            }
            res.StepsStairsRampsDown = 2 * calcModel.Counter[ACTIVITYCOUNTER11];
            // The 6000 divisor reads timer values as hundredths of a second. The helpers below use
            // 360000 on the same scale to get hours.
            res.StandingDurationInMinutes = calcModel.Timer[ACTIVITYTIMER0] / (60 * 100.0);
            res.IntuitiveCyclingDurationInMinutes = calcModel.Timer[ACTIVITYTIMER6] / (60 * 100.0);
            res.WalkingDurationInHours = WalkInH(calcModel.Counter, steptime);
            res.StandingDurationInHours = StandInH(calcModel.Timer[ACTIVITYTIMER0]);
            res.StairsRampsDurationInHours = StairInH(calcModel.Counter, steptime);
            res.MyModeDurationInHours = MyModesInH(calcModel);
            // Intuitive cycling is only stored in minutes, so it is converted to hours here to
            // join the active-duration sum.
            double intuitiveCyclingInH = res.IntuitiveCyclingDurationInMinutes / 60;
            res.ActiveDurationInHours = res.WalkingDurationInHours + res.StandingDurationInHours
                + res.StairsRampsDurationInHours + res.MyModeDurationInHours + intuitiveCyclingInH;
            // Each share is rounded on its own and walking takes the remainder, so the five
            // percentages add up to 100. With no active time the four rounded shares are 0 and
            // walking is reported as 100.
            res.StandingDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.StandingDurationInHours / res.ActiveDurationInHours)));
            res.StairsRampsDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.StairsRampsDurationInHours / res.ActiveDurationInHours)));
            res.MyModeDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.MyModeDurationInHours / res.ActiveDurationInHours)));
            res.IntuitiveCyclingDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (intuitiveCyclingInH / res.ActiveDurationInHours)));
            res.WalkingDurationPercentage = 100 - res.StandingDurationPercentage - res.StairsRampsDurationPercentage - res.MyModeDurationPercentage - res.IntuitiveCyclingDurationPercentage;
            res.StepsSpeedClass1 = 2 * calcModel.Counter[ACTIVITYCOUNTER3];
            res.StepsSpeedClass2 = 2 * calcModel.Counter[ACTIVITYCOUNTER4];
            res.StepsSpeedClass3 = 2 * calcModel.Counter[ACTIVITYCOUNTER5];
            res.StepsSpeedClass4 = 2 * calcModel.Counter[ACTIVITYCOUNTER6];
            res.StepsSpeedClass5 = 2 * calcModel.Counter[ACTIVITYCOUNTER7];
            res.StepsSpeedClass6 = 2 * calcModel.Counter[ACTIVITYCOUNTER8];
            // StepsLevel sums the doubled speed classes, so it equals twice stepsSpeed.
            res.StepsLevel = res.StepsSpeedClass1 + res.StepsSpeedClass2 + res.StepsSpeedClass3
                + res.StepsSpeedClass4 + res.StepsSpeedClass5 + res.StepsSpeedClass6;

            return res;
        }
        /// <summary>
        /// Adds counters 3 to 9, each times its step time, and divides by 3600 for hours. Example:
        /// 1000 steps in counter 3 at 2.3 give 2300 / 3600, about 0.64 h.
        /// </summary>
        private double WalkInH(Dictionary<string, uint> counter, List<double> stepTimes)
        {
            double result = 0;
            for (int i = 3; i < 10; i++)
                result += counter[calculationItemsCounterNames[i]] * stepTimes[i] / (3.6 * Math.Pow(10, 3));
            return result;
        }

        private double StandInH(uint timerStand)
        {
            return timerStand / (3.6 * Math.Pow(10, 5));
        }
        /// <summary>
        /// Only counter 11 contributes, because the loop runs for i = 11 alone. Example: 360 counts
        /// at 1.1 give 396 / 3600 = 0.11 h.
        /// </summary>
        private double StairInH(Dictionary<string, uint> counter, List<double> stepTimes)
        {
            double result = 0;
            for (int i = 11; i < 12; i++)
                result += counter[calculationItemsCounterNames[i]] * stepTimes[i] / (3.6 * Math.Pow(10, 3));
            return result;
        }

        private double MyModesInH(RawActivityDataModel calcModel)
        {
          return calcModel.Timer[ACTIVITYTIMER3] / (3.6 * Math.Pow(10, 5));
        }

        /// <summary>
        /// Calculates the use time in hours for the given raw data.
        /// </summary>
        /// <param name="calcModel">Raw data log entry</param>
        /// <returns>Use time in hours</returns>
        private double GetUseTime(RawActivityDataModel calcModel)
          {
            // This is a prefix check on the ruleset version string. "0.9" and "1.0.2" use the
            // version 1 formula, while "1.1" and "10.0" fall through to version 2. RulesetVersion
            // must not be null, because StartsWith is called on it directly.
            if (calcModel.RulesetVersion.StartsWith("0") || calcModel.RulesetVersion.StartsWith("1.0"))
              return GetUseTimeV1(calcModel);
            else
              return GetUseTimeV2(calcModel);
          }

        /// <summary>
        /// Calculates the use time in hours for the given raw data in version 2 interface logic.
        /// </summary>
        /// <param name="calcModel">Raw data log entry</param>
        /// <returns>Use time in hours</returns>
        private double GetUseTimeV2(RawActivityDataModel calcModel)
          {
          // Computes timer 4 minus timers 2 and 5, in hours. The casts move the subtraction into
          // double, so a result below zero stays negative instead of wrapping as uint subtraction
          // would. GetActivityDataEntry then clamps it to zero.
          return ((double)calcModel.Timer[ACTIVITYTIMER4] 
              - (double)calcModel.Timer[ACTIVITYTIMER2] 
              - calcModel.Timer[ACTIVITYTIMER5]) / (3.6 * Math.Pow(10, 5));
          }

        /// <summary>
        /// Calculates the use time in hours for the given raw data in version 1 interface logic.
        /// </summary>
        /// <param name="calcModel">Raw data log entry</param>
        /// <returns>Use time in hours</returns>
        private double GetUseTimeV1(RawActivityDataModel calcModel)
          {
          double result = 0;
          double resultSteps = 0;

            // Version 1 builds use time from parts: timers 0, 1 and 3 in hours, plus step-based
            // time from counters 3 to 8 and counter 11 at their step times.
            result += calcModel.Timer[ACTIVITYTIMER0] / (3.6 * Math.Pow(10, 5));
            result += calcModel.Timer[ACTIVITYTIMER1] / (3.6 * Math.Pow(10, 5));
            result += calcModel.Timer[ACTIVITYTIMER3] / (3.6 * Math.Pow(10, 5));
            for (int i = 3; i < 9; i++) {
                resultSteps += calcModel.Counter[calculationItemsCounterNames[i]] * steptime[i] / (3.6 * Math.Pow(10, 3));
            }
            resultSteps += calcModel.Counter[ACTIVITYCOUNTER11] * steptime[11] / (3.6 * Math.Pow(10, 3));

            return result + resultSteps;
        }

        /// <summary>
        /// Calculates the difference of 2 counter and timer activity values (respects any rollover)
        /// </summary>
        /// <param name="key">the name of the counter or timer to calculate</param>
        /// <param name="end">end value of counter or timer</param>
        /// <param name="start">start value of counter or timer</param>
        protected override uint CalculateDifference(string key, uint end, uint start)
        {
          // A drop from start to end is taken as a reset, not a wrap-around. In that case counter
          // 0 alone yields 0, and any other key throws ActivityResetException. Equal readings give
          // 0.
          if (start > end)
          {
            if (key == ACTIVITYCOUNTER0)
            {
              //steps per session are reset on each activation!
              return 0;
            }
            throw new ActivityResetException();
          }

          return end - start;
        }
      }
}
