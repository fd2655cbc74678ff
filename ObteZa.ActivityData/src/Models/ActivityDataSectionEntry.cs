/*
 * A frame-level entry from one device, adding the device's identity and the bounds of the frame it
 * covers.
 */
using System;

namespace ObteZa.ActivityData.Models
{
	public class ActivityDataSectionEntry : ActivityDataEntry
	{
		public string ProductName { get; set; }
		public string SerialNumber { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public TimeSpan FrameSpan => EndDate - StartDate;
	}
}
