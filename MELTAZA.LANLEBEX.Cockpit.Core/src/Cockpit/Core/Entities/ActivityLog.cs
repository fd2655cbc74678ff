using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ObteZa.ActivityData.Models;
using SQLite;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Entities
{
	/// <summary>
	/// One reading of a device's activity counters and timers, stored in the app database; the
	/// activity data of a day are worked out from the readings around it.
	/// </summary>
	public class ActivityLog
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public string SerialNumber { get; set; }

		/// <summary>
		/// The device type's name, such as "Genium", which chooses the calculation.
		/// </summary>
		public string ProductName { get; set; }

		public string RulesetVersion { get; set; }

		public DateTime CreationDate { get; set; }

		/// <summary>
		/// The counters and the timers by name, as JSON.
		/// </summary>
		public string Counters { get; set; }

		public string Timers { get; set; }

		public RawActivityDataModel ToRawActivityData()
		{
			return new RawActivityDataModel
			{
				Id = Id.ToString(),
				SerialNumber = SerialNumber,
				ProductName = ProductName,
				RulesetVersion = RulesetVersion,
				CreationDate = CreationDate,
				Counter = JsonConvert.DeserializeObject<Dictionary<string, uint>>(Counters),
				Timer = JsonConvert.DeserializeObject<Dictionary<string, uint>>(Timers)
			};
		}
	}
}
