/*
 * Aggregates one set of raw readings, whose counters and timers share "Activity Item" keys, into
 * an ActivityDataSectionEntry. GetActivityDataEntry reads items by key and derives step totals,
 * average steps per day and speed statistics. It then calls helpers that convert timer values and
 * step counts times step times into hours. The timer values are read as seconds by the /60 and
 * /3600 divisors. Durations must be filled before the percentages, which divide by their sum.
 * CalculateDifference treats any decrease as a reset.
 */
using System.Collections.Generic;
using ObteZa.ActivityData.Exceptions;
using ObteZa.ActivityData.Models;
using System;


namespace ObteZa.ActivityData.Calculators
  {
    public class ActivityDataCalculatorGeniumX4 : ActivityDataCalculatorBase
      {
        public const string ACTIVITYITEM0 = "Activity Item 0";
        public const string ACTIVITYITEM1 = "Activity Item 1";
        public const string ACTIVITYITEM2 = "Activity Item 2";
        public const string ACTIVITYITEM3 = "Activity Item 3";
        public const string ACTIVITYITEM5 = "Activity Item 5";
        public const string ACTIVITYITEM6 = "Activity Item 6";
        public const string ACTIVITYITEM8 = "Activity Item 8";
        public const string ACTIVITYITEM9 = "Activity Item 9";
        public const string ACTIVITYITEM10 = "Activity Item 10";
        public const string ACTIVITYITEM11 = "Activity Item 11";
        public const string ACTIVITYITEM12 = "Activity Item 12";
        public const string ACTIVITYITEM13 = "Activity Item 13";
        public const string ACTIVITYITEM14 = "Activity Item 14";
        public const string ACTIVITYITEM15 = "Activity Item 15";
        public const string ACTIVITYITEM16 = "Activity Item 16";
        public const string ACTIVITYITEM17 = "Activity Item 17";
        public const string ACTIVITYITEM18 = "Activity Item 18";

        /// <summary>
        ///     this is used to assign generic counter names to meaningful counters
        /// </summary>
        private readonly List<string> calculationItemsCounterNames = new List<string>
          { ACTIVITYITEM0, ACTIVITYITEM8, ACTIVITYITEM9, ACTIVITYITEM10, ACTIVITYITEM11,
          ACTIVITYITEM12, ACTIVITYITEM13, ACTIVITYITEM14, ACTIVITYITEM15, ACTIVITYITEM16,
          ACTIVITYITEM17, ACTIVITYITEM18 };


        /// <summary>
        /// Step times share the index of calculationItemsCounterNames, where index 1 is item 8 and
        /// index 2 is item 9. WalkInH therefore pairs items 9 to 14 with 2.3 down to 1.
        /// </summary>
        internal readonly List<double> stepTime = new List<double>
        { 0, 2.3, 2.3, 1.5, 1.3, 1.2, 1.1, 1, 0.6, 1.1};

        /// <summary>
        /// Calculates aggregated data for a list of raw logs and a given output format
        /// </summary>
        /// <param name="calcModel">raw logs</param>
        /// <param name="qualityOfData">calculated quality of data</param>
        public override ActivityDataSectionEntry GetActivityDataEntry(RawActivityDataModel calcModel, double qualityOfData)
        {
            var res = new ActivityDataSectionEntry();
            res.DataQuality = qualityOfData;
            // Item 18 feeds both the stance-phase-flexion step count and the yielding percentage.
            res.TotalStepsWithStancePhaseFlexion = calcModel.Counter[ACTIVITYITEM18] * 2;
            // The difference item 1 minus items 5 and 2 can be negative, so it is clamped to zero.
            var useTime = GetUseTimeGenium(calcModel);
            res.UseTimeInHours = useTime > 0 ? useTime : 0;
            res.TotalSteps = calcModel.Counter[ACTIVITYITEM0] * 2;
            // Divides the doubled total steps by Timer item 1 in seconds and scales to a day of
            // 86400 s. Example: 10000 steps over 172800 s give 5000. A zero timer gives 0 instead
            // of dividing by zero.
            res.AverageStepsPerDay = calcModel.Timer[ACTIVITYITEM1].Equals(0) ? 0 : (uint)Math.Round(((double)res.TotalSteps / (double)calcModel.Timer[ACTIVITYITEM1]) * 3600 * 24);
            // This is the sum of speed-class items 9 to 14. When it is zero, the mean, the spread
            // and the yielding share are left unset.
            double stepsSpeed = calcModel.Counter[ACTIVITYITEM9]
                + calcModel.Counter[ACTIVITYITEM10] + calcModel.Counter[ACTIVITYITEM11]
                + calcModel.Counter[ACTIVITYITEM12] + calcModel.Counter[ACTIVITYITEM13]
                + calcModel.Counter[ACTIVITYITEM14];
            if (stepsSpeed > 0)
            {
                res.AverageWalkingSpeedInKmh =
                    (calcModel.Counter[ACTIVITYITEM9] * 1
                    + calcModel.Counter[ACTIVITYITEM10] * 2 + calcModel.Counter[ACTIVITYITEM11] * 3
                    + calcModel.Counter[ACTIVITYITEM12] * 4 + calcModel.Counter[ACTIVITYITEM13] * 5
                    + calcModel.Counter[ACTIVITYITEM14] * 6) / stepsSpeed;
                double std = 0;
                // The name list is offset here, so index i is item i + 7 and the class number is i
                // - 1. That gives classes 1 to 6 for items 9 to 14, as in the weights above.
                for (int i = 2; i < 8; i++)
                  {
                    std += calcModel.Counter[calculationItemsCounterNames[i]] * Math.Pow(i - 1 - res.AverageWalkingSpeedInKmh, 2);
                  }
                double calc = Math.Sqrt(std / stepsSpeed);
                res.DifferenceOfWalkingspeedInPercentage = 100 * (calc) / 1.7078;
                res.PercentageOfStepsWithYielding = 100 * calcModel.Counter[ACTIVITYITEM18] / stepsSpeed;
            }
            res.StepsStairsRampsDown = 2 * calcModel.Counter[ACTIVITYITEM17];
            res.StepsStairsRampsUp = calcModel.Counter[ACTIVITYITEM8] * 2;
            res.StepsRunning = 2 * (calcModel.Counter[ACTIVITYITEM15] + calcModel.Counter[ACTIVITYITEM16]);
            // With timers in seconds, /60 gives minutes and /3600 gives hours.
            res.StandingDurationInMinutes = calcModel.Timer[ACTIVITYITEM3] / 60.0;
            res.WalkingDurationInHours = WalkInH(calcModel.Counter, stepTime);
            res.StandingDurationInHours = StandInH(calcModel.Timer[ACTIVITYITEM3]);
            res.StairsRampsDurationInHours = StairInH(calcModel.Counter, stepTime);
            res.MyModeDurationInHours = MyModesInH(calcModel);
            res.ActiveDurationInHours = res.WalkingDurationInHours + res.StandingDurationInHours
                + res.StairsRampsDurationInHours + res.MyModeDurationInHours;
            // Walking, standing and stairs are rounded, and MyMode takes the remainder so the four
            // shares add to 100. With no active time, MyMode is reported as 100.
            res.WalkingDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.WalkingDurationInHours / res.ActiveDurationInHours)));
            res.StandingDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.StandingDurationInHours / res.ActiveDurationInHours)));
            res.StairsRampsDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.StairsRampsDurationInHours / res.ActiveDurationInHours)));
            res.MyModeDurationPercentage = 100 - res.WalkingDurationPercentage - res.StandingDurationPercentage - res.StairsRampsDurationPercentage;
            res.StepsSpeedClass1 = 2 * calcModel.Counter[ACTIVITYITEM9];
            res.StepsSpeedClass2 = 2 * calcModel.Counter[ACTIVITYITEM10];
            res.StepsSpeedClass3 = 2 * calcModel.Counter[ACTIVITYITEM11];
            res.StepsSpeedClass4 = 2 * calcModel.Counter[ACTIVITYITEM12];
            res.StepsSpeedClass5 = 2 * calcModel.Counter[ACTIVITYITEM13];
            res.StepsSpeedClass6 = 2 * calcModel.Counter[ACTIVITYITEM14];
            res.StepsLevel = res.StepsSpeedClass1 + res.StepsSpeedClass2 + res.StepsSpeedClass3
                + res.StepsSpeedClass4 + res.StepsSpeedClass5 + res.StepsSpeedClass6;

            return res;
        }
        /// <summary>
        /// Sums items 9 to 14 times their step times in seconds, then divides by 3600. Example:
        /// 3600 steps in item 9 at 2.3 give 2.3 h.
        /// </summary>
        private double WalkInH(Dictionary<string, uint> counter, List<double> stepTimes)
        {
            double result = 0;
            for (int i = 2; i < 8; i++)
                result += counter[calculationItemsCounterNames[i]] * stepTimes[i];
            result /= 3600;
            return result;
        }

        private double StandInH(uint timerStand)
        {
            return timerStand / 3600.0;
        }
        /// <summary>
        /// Stairs up (item 8) uses stepTimes[1], which is 2.3, and stairs down (item 17) uses
        /// stepTimes[9], which is 1.1.
        /// </summary>
        private double StairInH(Dictionary<string, uint> counter, List<double> stepTimes)
        {
            return (counter[ACTIVITYITEM8] * stepTimes[1] +
                counter[ACTIVITYITEM17] * stepTimes[9]) / 3600.0;
        }

        private double MyModesInH(RawActivityDataModel calcModel)
         => calcModel.Timer[ACTIVITYITEM6] / 3600.0;

        /// <summary>
        /// Item 1 minus items 5 and 2, in hours. Item 1 is cast to double first, so the subtraction
        /// cannot wrap as uint.
        /// </summary>
        private double GetUseTimeGenium(RawActivityDataModel calcModel)
          => ((double)calcModel.Timer[ACTIVITYITEM1] - (double)calcModel.Timer[ACTIVITYITEM5]
            - calcModel.Timer[ACTIVITYITEM2]) / 3600.0;

        /// <summary>
        /// Calculates the difference of 2 counter and timer activity values (respects any rollover)
        /// </summary>
        /// <param name="key">the name of the counter or timer to calculate</param>
        /// <param name="end">end value of counter or timer</param>
        /// <param name="start">start value of counter or timer</param>
        protected override uint CalculateDifference(string key, uint end, uint start)
        {
          // Any drop from start to end throws ActivityResetException, with no exception for a
          // particular key. Equal readings give 0.
          if (start > end)
          {
            throw new ActivityResetException();
          }

          return end - start;
        }
      }
}
