/*
 * Aggregates one set of raw counter and timer readings into an ActivityDataSectionEntry, including
 * step and speed statistics, running steps and load cycles. GetActivityDataEntry reads values by
 * key and calls helpers that turn timer ticks, and step counts times per-class step times, into
 * hours. Use time and MyMode time both branch on MajorRulesetVersion. Null gives 0, version 3 or
 * higher uses the newer timer layout, and lower versions sum several timers and, for use time,
 * counters. Durations are filled before the percentages, which divide by their total.
 */
using System.Collections.Generic;
using ObteZa.ActivityData.Exceptions;
using ObteZa.ActivityData.Models;
using System;


namespace ObteZa.ActivityData.Calculators
  {
    public class ActivityDataCalculatorGenium : ActivityDataCalculatorBase
      {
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

        private readonly List<string> calculationItemsCounterNames = new List<string>
          { ACTIVITYCOUNTER0, ACTIVITYCOUNTER1, ACTIVITYCOUNTER2, ACTIVITYCOUNTER3, ACTIVITYCOUNTER4,
          ACTIVITYCOUNTER5, ACTIVITYCOUNTER6, ACTIVITYCOUNTER7, ACTIVITYCOUNTER8, ACTIVITYCOUNTER9,
          ACTIVITYCOUNTER10, ACTIVITYCOUNTER11, ACTIVITYCOUNTER12, ACTIVITYCOUNTER13, ACTIVITYCOUNTER14,
          ACTIVITYCOUNTER15 };

        /// <summary>
        /// Timer keys by index, so calculationItemsTimerNames[i] is Timer i. The pre-3 helpers loop
        /// over this list.
        /// </summary>
        internal readonly List<string> calculationItemsTimerNames = new List<string>
          { ACTIVITYTIMER0, ACTIVITYTIMER1, ACTIVITYTIMER2, ACTIVITYTIMER3, ACTIVITYTIMER4,
          ACTIVITYTIMER5, ACTIVITYTIMER6, ACTIVITYTIMER7 };

        /// <summary>
        /// Step time per class, with the same index as the counter names. A count times its step
        /// time, divided by 3600, gives hours. The pre-3 use-time loop skips index 10 explicitly.
        /// </summary>
        internal readonly List<double> stepTime = new List<double>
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
            // The version 3 formula can give a negative use time, so it is clamped to zero here.
            var useTime = GetUseTimeGenium(calcModel);
            res.UseTimeInHours = useTime > 0 ? useTime : 0;
            res.TotalSteps = calcModel.Counter[ACTIVITYCOUNTER1] * 2;
            // Load cycles are the only count here that is not doubled.
            res.LoadCycles = calcModel.Counter[ACTIVITYCOUNTER15];
            res.StepsStairsRampsUp = calcModel.Counter[ACTIVITYCOUNTER2] * 2;
            // This is the sum of speed-class counters 3 to 8. When it is zero, the mean speed, the
            // spread and the yielding share are left unset.
            double stepsSpeed = calcModel.Counter[ACTIVITYCOUNTER3]
                + calcModel.Counter[ACTIVITYCOUNTER4] + calcModel.Counter[ACTIVITYCOUNTER5]
                + calcModel.Counter[ACTIVITYCOUNTER6] + calcModel.Counter[ACTIVITYCOUNTER7]
                + calcModel.Counter[ACTIVITYCOUNTER8];
            if (stepsSpeed > 0)
            {
                // Weighted mean of class numbers 1 to 6, with counter 3 as class 1 and counter 8
                // as class 6. Example: 30 steps in counter 5 and 10 in counter 6 give (90 + 40) /
                // 40 = 3.25.
                res.AverageWalkingSpeedInKmh =
                    (calcModel.Counter[ACTIVITYCOUNTER3] * 1
                    + calcModel.Counter[ACTIVITYCOUNTER4] * 2 + calcModel.Counter[ACTIVITYCOUNTER5] * 3
                    + calcModel.Counter[ACTIVITYCOUNTER6] * 4 + calcModel.Counter[ACTIVITYCOUNTER7] * 5
                    + calcModel.Counter[ACTIVITYCOUNTER8] * 6) / stepsSpeed;
                double std = 0;
                // Class number is i - 2, matching the weights above. For the example, (0.25² * 30
                // + 0.75² * 10) / 40 = 0.1875, and its square root is about 0.433. Scaled by 100 /
                // 1.7078, that gives about 25.4.
                for (int i = 3; i < 9; i++)
                  {
                    std += calcModel.Counter[calculationItemsCounterNames[i]] * Math.Pow(i - 2 - res.AverageWalkingSpeedInKmh, 2);
                  }
                double calc = Math.Sqrt(std / stepsSpeed);
                res.DifferenceOfWalkingspeedInPercentage = 100 * (calc) / 1.7078;
                res.PercentageOfStepsWithYielding = 100 * calcModel.Counter[ACTIVITYCOUNTER12] / stepsSpeed;
            }
            res.StepsStairsRampsDown = 2 * calcModel.Counter[ACTIVITYCOUNTER11];
            // Running steps come from counters 9 and 10 together. Counter 9 is also part of the
            // walking time in WalkInH.
            res.StepsRunning = 2 * (calcModel.Counter[ACTIVITYCOUNTER9] + calcModel.Counter[ACTIVITYCOUNTER10]);
            // The 6000 divisor reads timer values as hundredths of a second, the same scale as the
            // 360000 hour divisors below.
            res.StandingDurationInMinutes = calcModel.Timer[ACTIVITYTIMER0] / (60 * 100.0);
            res.WalkingDurationInHours = WalkInH(calcModel.Counter, stepTime);
            res.StandingDurationInHours = StandInH(calcModel.Timer[ACTIVITYTIMER0]);
            res.StairsRampsDurationInHours = StairInH(calcModel.Counter, stepTime);
            res.MyModeDurationInHours = MyModesInH(calcModel);
            // Active time has four parts here. Each share is rounded on its own and walking takes
            // the remainder, so the four percentages add to 100. A zero total reports walking as
            // 100.
            res.ActiveDurationInHours = res.WalkingDurationInHours + res.StandingDurationInHours
                + res.StairsRampsDurationInHours + res.MyModeDurationInHours;
            res.StandingDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.StandingDurationInHours / res.ActiveDurationInHours)));
            res.StairsRampsDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.StairsRampsDurationInHours / res.ActiveDurationInHours)));
            res.MyModeDurationPercentage = res.ActiveDurationInHours.Equals(0) ? 0 : Math.Round((100 * (res.MyModeDurationInHours / res.ActiveDurationInHours)));
            res.WalkingDurationPercentage = 100 - res.StandingDurationPercentage - res.StairsRampsDurationPercentage - res.MyModeDurationPercentage;
            res.StepsSpeedClass1 = 2 * calcModel.Counter[ACTIVITYCOUNTER3];
            res.StepsSpeedClass2 = 2 * calcModel.Counter[ACTIVITYCOUNTER4];
            res.StepsSpeedClass3 = 2 * calcModel.Counter[ACTIVITYCOUNTER5];
            res.StepsSpeedClass4 = 2 * calcModel.Counter[ACTIVITYCOUNTER6];
            res.StepsSpeedClass5 = 2 * calcModel.Counter[ACTIVITYCOUNTER7];
            res.StepsSpeedClass6 = 2 * calcModel.Counter[ACTIVITYCOUNTER8];
            res.StepsLevel = res.StepsSpeedClass1 + res.StepsSpeedClass2 + res.StepsSpeedClass3
                + res.StepsSpeedClass4 + res.StepsSpeedClass5 + res.StepsSpeedClass6;

            return res;
        }
        /// <summary>
        /// Adds counters 3 to 9 times their step times and divides by 3600 for hours. Counter 9
        /// uses 0.6.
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
        /// Stairs time combines the up counter 2 (step time 2.3) and the down counter 11 (step time
        /// 1.1). Example: 100 counts each give 340 / 3600, about 0.094 h.
        /// </summary>
        private double StairInH(Dictionary<string, uint> counter, List<double> stepTimes)
        {
            return (counter[ACTIVITYCOUNTER2] * stepTimes[2] +
                counter[ACTIVITYCOUNTER11] * stepTimes[11]) / (3.6 * Math.Pow(10, 3));
        }

        private double MyModesInH(RawActivityDataModel calcModel)
        {
          // A null MajorRulesetVersion yields zero MyMode time. Version 3 or later reads timer 3
          // alone, and earlier versions add timers 3, 4 and 5.
          if (calcModel.MajorRulesetVersion==null)
            return 0;
          else if (calcModel.MajorRulesetVersion >= 3)
            return MyModesInHRS3(calcModel.Timer[ACTIVITYTIMER3]);
          else
            return MyModesInHrsPre3(calcModel.Timer);
        }

        private double MyModesInHrsPre3(Dictionary<string, uint> timer)
        {
        double res = 0;
          for (int i = 3; i < 6; i++)
            res += timer[calculationItemsTimerNames[i]] / (3.6 * Math.Pow(10, 5));
          return res;
        }

        private double MyModesInHRS3(uint myModesTimer)
        {
          return myModesTimer / (3.6 * Math.Pow(10, 5));
        }

        /// <summary>
        /// Uses the same version split as MyModesInH, so both helpers agree on which timer layout
        /// applies.
        /// </summary>
        private double GetUseTimeGenium(RawActivityDataModel calcModel)
        {
          if (calcModel.MajorRulesetVersion==null)
            return 0;
          else if (calcModel.MajorRulesetVersion >= 3)
            return GetUseTimeGeniumRS3(calcModel);
          else
            return GetUseTimeGeniumRsPre3(calcModel);
      }

        /// <summary>
        /// Before version 3, use time is timers 0, 1, 3, 4 and 5 in hours plus counters 2 to 11 at
        /// their step times. Timer 2 and counter 10 are skipped, and counter 10's step time is 0 as
        /// well.
        /// </summary>
        private double GetUseTimeGeniumRsPre3(RawActivityDataModel calcModel)
        {
            double result = 0;
            double resultSteps = 0;
            for (int i = 0; i < 6; i++)
            {
                if (i == 2)
                    continue;
                else
                    result += calcModel.Timer[calculationItemsTimerNames[i]] / (3.6 * Math.Pow(10, 5));
            }
            for (int i = 2; i < 12; i++)
            {
                if (i == 10)
                    continue;
                else
                    resultSteps += calcModel.Counter[calculationItemsCounterNames[i]] * stepTime[i] / (3.6 * Math.Pow(10, 3));
            }
            return result + resultSteps;
        }

        private double GetUseTimeGeniumRS3(RawActivityDataModel calcModel)
          {
          // Computes timer 4 minus timers 2 and 5 in double, so a negative result does not wrap as
          // unsigned subtraction would. GetActivityDataEntry clamps it to zero.
          return ((double)calcModel.Timer[ACTIVITYTIMER4]
            - (double)calcModel.Timer[ACTIVITYTIMER2]
            - calcModel.Timer[ACTIVITYTIMER5]) / (3.6 * Math.Pow(10, 5));
          }

        /// <summary>
        /// Calculates the difference of 2 counter and timer activity values (respects any rollover)
        /// </summary>
        /// <param name="key">the name of the counter or timer to calculate</param>
        /// <param name="end">end value of counter or timer</param>
        /// <param name="start">start value of counter or timer</param>
        protected override uint CalculateDifference(string key, uint end, uint start)
        {
          // A lower end reading is a reset: counter 0 gives 0, and every other key throws
          // ActivityResetException. Equal readings give 0.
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
