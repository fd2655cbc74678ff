/*
 * Holds one uploaded device log: identity, timestamps, ruleset version, and counter and timer
 * readings that calculators subtract from one another in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObteZa.ActivityData.Models
{
	public class RawActivityDataModel
	{
		public string Id { get; set; }
		public string UserId { get; set; }
		public string DeviceId { get; set; }
		public DateTime UploadDate { get; set; }
		public DateTime CreationDate { get; set; }
		public DateTime FirstTimeOperation { get; set; }
		public string MacAddress { get; set; }
		public string CustomName { get; set; }
		public string ProductName { get; set; }
		public string FirmwareVersion { get; set; }
		public string RulesetVersion { get; set; }
		/// <summary>
		/// Parses the part before the first dot. "3.1.2" gives 3, while a null version or a
		/// non-numeric first part such as "a.1" gives null.
		/// </summary>
		public int? MajorRulesetVersion
		{
			get
			{
				string[] values = RulesetVersion?.Split('.');
				string str = values?.FirstOrDefault();
				if (str == null)
				{
					return null;
				}

				if (!int.TryParse(str, out int value))
				{
					return null;
				}

				return value;
			}
		}
		public string SerialNumber { get; set; }
		public int ErrorCode { get; set; }
		/// <summary>
		/// When two logs are compared, every key in the later log must also be in the earlier one.
		/// </summary>
		public Dictionary<string, uint> Counter { get; set; }
		public Dictionary<string, uint> Timer { get; set; }
		public Dictionary<string, long> OperationData { get; set; }

		public override string ToString()
		{
			return $"{Id}, {CreationDate}, {SerialNumber}";
		}
	}
}
