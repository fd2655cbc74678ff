/*
 * Checks the per-day step calculation of ActivityDataCalculationService. Each test builds raw
 * counter logs with the local Log helper and passes them with a date range to CreateActivityData,
 * then asserts on the day entries and totals. Only the stride counters differ between logs, so
 * each expected figure traces back to the strides given.
 */
using System;
using System.Collections.Generic;
using ObteZa.ActivityData.Models;
using ObteZa.ActivityData.Services;
using Xunit;

namespace Cockpit.Tests.Base
{
    /// <summary>
    /// The per-day calculation of ObteZa.ActivityData over small made-up counter logs.
    /// </summary>
    public class ActivityDataTests
    {
        private static readonly DateTime Day1 = new DateTime(2024, 1, 1);
        private readonly ActivityDataCalculationService service = new ActivityDataCalculationService();

        /// <summary>
        /// A log with every counter and timer at zero, steps in the stride counter of each calculator.
        /// </summary>
        private static RawActivityDataModel Log(string product, DateTime at, uint strides, string serial = "1")
        {
            // Writes zeros at indices 0 to 18 of both dictionaries, so every key the calculation
            // may read exists; only the two keys set after the loop carry the strides.
            var log = new RawActivityDataModel { ProductName = product, SerialNumber = serial, CreationDate = at, RulesetVersion = "2.0", Counter = new Dictionary<string, uint>(), Timer = new Dictionary<string, uint>() };
            for (var i = 0; i < 19; i++)
            {
                log.Counter["Activity Counter " + i] = 0;
                log.Counter["Activity Item " + i] = 0;
                log.Timer["Activity Timer " + i] = 0;
                log.Timer["Activity Item " + i] = 0;
            }
            log.Counter["Activity Counter 1"] = strides;
            log.Counter["Activity Item 0"] = strides;
            return log;
        }

        [Fact]
        public void ProratesCountersOntoDays()
        {
            // Strides rise 360 over the first 36 hours and 240 over the last 12, and the expected
            // figures are twice the stride differences prorated by hour. Day one gets 24 of 36
            // hours, 720 × 24/36 = 480; day two gets 240 + 480 = 720. The total of 1200 over two
            // days averages 600.
            var logs = new List<RawActivityDataModel>
            {
                Log("C-Leg", Day1, 0), Log("C-Leg", Day1.AddHours(36), 360), Log("C-Leg", Day1.AddHours(48), 600)
            };

            ActivityDataModel result = service.CreateActivityData(logs, Day1, Day1.AddDays(2));

            Assert.Equal(2, result.Entries.Count);
            Assert.Equal(480u, result.Entries[0].TotalSteps);
            Assert.Equal(720u, result.Entries[1].TotalSteps);
            Assert.Equal(2 / 3d, result.Entries[1].DataQuality, 6);
            Assert.False(result.Entries[1].IsCalculated);
            Assert.Equal(1200u, result.TotalSteps);
            Assert.Equal(600d, result.AverageStepsPerDay);
        }

        [Theory]
        [InlineData("Activity Counter 0", 1)]
        [InlineData("Activity Counter 1", 0)]
        public void CounterDropOnlyAllowedForSessionCounter(string counter, int entries)
        {
            // The first log's chosen counter starts at 1000 and the second log leaves it lower: 0
            // for Activity Counter 0, and 100 for Activity Counter 1 because Log writes the
            // strides there. Only the first drop still yields the one day entry.
            RawActivityDataModel start = Log("C-Leg", Day1, 0);
            start.Counter[counter] = 1000;
            var logs = new List<RawActivityDataModel> { start, Log("C-Leg", Day1.AddDays(1), 100) };

            Assert.Equal(entries, service.CreateActivityData(logs, Day1, Day1.AddDays(1)).Entries.Count);
        }

        [Theory]
        [InlineData(false, 20u)]
        [InlineData(true, 40u)]
        public void OneDevicePerFrameByPriority(bool includeGeniumX4, uint steps)
        {
            // Three devices log over the same day, and TotalSteps matches one device's strides
            // doubled. Genium's 10 gives 20 without GeniumX4, and GeniumX4's 20 gives 40 with it;
            // C-Leg's 50 would give 100 and is never chosen.
            var logs = new List<RawActivityDataModel>
            {
                Log("Genium", Day1, 0, "G"), Log("C-Leg", Day1, 0, "C"), Log("GeniumX4", Day1, 0, "X"),
                Log("Genium", Day1.AddDays(1), 10, "G"), Log("C-Leg", Day1.AddDays(1), 50, "C"), Log("GeniumX4", Day1.AddDays(1), 20, "X")
            };

            Assert.Equal(steps, service.CreateActivityData(logs, Day1, Day1.AddDays(1), includeGeniumX4: includeGeniumX4).TotalSteps);
        }

        [Fact]
        public void EmptyLogGivesNull()
        {
            // With no logs the result is null, not a model with zero entries.
            Assert.Null(service.CreateActivityData(new List<RawActivityDataModel>(), Day1, Day1.AddDays(1)));
        }
    }
}
