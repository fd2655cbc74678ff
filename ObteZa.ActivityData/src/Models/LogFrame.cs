/*
 * A time slice between two log timestamps, collecting one entry for each device that has logs on
 * both sides of it.
 */
using System;
using System.Collections.Generic;

namespace ObteZa.ActivityData.Models
{
	public class LogFrame
	{
		public LogFrame(DateTime startDate, DateTime endDate)
		{
			this.StartDate = startDate;
			this.EndDate = endDate;
			this.Entries = new List<ActivityDataSectionEntry>();
		}

		public DateTime StartDate { get; }
		public DateTime EndDate { get; }
		public TimeSpan FrameSpan => EndDate - StartDate;
		/// <summary>
		/// Filled by the service while it processes frames.
		/// </summary>
		public List<ActivityDataSectionEntry> Entries { get; }

		public override string ToString()
		{
			return $"From {StartDate} to {EndDate}";
		}
	}
}
