/*
 * Turns two raw device logs into the counter and timer increases over one log frame, scaled by the
 * share of the time between the logs that the frame covers. The ratio is returned with the result
 * so that a derived calculator can build the frame's entry from both.
 */
using ObteZa.ActivityData.Models;
using System;
using System.Collections.Generic;

namespace ObteZa.ActivityData.Calculators
{
	public class ActivityDataCalculatorBase
	{
		/// <summary>
		/// Returns null here. The service sets fields on whatever this returns for the difference
		/// model, so every calculator the service uses must override it.
		/// </summary>
		public virtual ActivityDataSectionEntry GetActivityDataEntry(RawActivityDataModel calcModel, double qualityOfData)
		{
			return null;
		}

		public Tuple<RawActivityDataModel, double> GetCalculationModelDifference(LogFrame frame, RawActivityDataModel start, RawActivityDataModel end)
		{
			RawActivityDataModel endModel = end;
			RawActivityDataModel startModel = start;
			var result = new RawActivityDataModel
			{
				Counter = new Dictionary<string, uint>(),
				Timer = new Dictionary<string, uint>(),
				RulesetVersion = end.RulesetVersion
			};

			double logModelTickDifference = (end.CreationDate - start.CreationDate).Ticks;
			double frameTickDifference = (frame.EndDate - frame.StartDate).Ticks;
			// Example: logs 10 hours apart and a 2-hour frame give 0.2, so a counter rising from
			// 1000 to 1500 yields 100. The service picks logs on both sides of a non-empty frame,
			// so the divisor is positive there.
			double tickRatio = frameTickDifference / logModelTickDifference;

			foreach (KeyValuePair<string, uint> counter in endModel.Counter)
			{
				// A key that is in the end log but missing from the start log makes this lookup
				// throw KeyNotFoundException. Math.Round defaults to rounding halves to even, so
				// 2.5 becomes 2.
				uint value = (uint)Math.Round(CalculateDifference(counter.Key, counter.Value, startModel.Counter[counter.Key]) * tickRatio, 0);
				result.Counter.Add(counter.Key, value);
			}
			foreach (KeyValuePair<string, uint> timer in endModel.Timer)
			{
				uint value = (uint)Math.Round(CalculateDifference(timer.Key, timer.Value, startModel.Timer[timer.Key]) * tickRatio, 0);
				result.Timer.Add(timer.Key, value);
			}

			return new Tuple<RawActivityDataModel, double>(result, tickRatio);
		}

		protected virtual uint CalculateDifference(string key, uint end, uint start)
		{
			// The service catches only ActivityResetException, so this exception ends the whole
			// calculation unless an override handles the case.
			if (start > end)
			{
				throw new ArgumentException("CalculateDifference: end value needs to be larger than start value");
			}
			return end - start;
		}
	}
}
