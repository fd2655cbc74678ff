using System;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using SQLite;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Entities
{
	/// <summary>
	/// A prosthesis bound to the app, stored in the app database. The scan fills the Bluetooth
	/// name and address and what the name tells; the configuration download fills the versions,
	/// the service date and the configuration files, so the device's modes are known offline too.
	/// </summary>
	public class OBDevice
	{
		#region Identity

		/// <summary>
		/// The Bluetooth address; one row per device, so binding a device again replaces its row.
		/// </summary>
		[PrimaryKey]
		public string Address { get; set; }

		/// <summary>
		/// The Bluetooth name, e.g. "OB_3B1[3]_SN2024071234".
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The name the user gave the device; the product name until then.
		/// </summary>
		public string CustomName { get; set; }

		/// <summary>
		/// The product name from the device's configuration.
		/// </summary>
		public string DefaultName { get; set; }

		public string SerialNumber { get; set; }

		public UneDeviceType UneDeviceType { get; set; }

		public string FirmwareVersion { get; set; }

		public string RulesetVersion { get; set; }

		#endregion

		#region Authentication

		/// <summary>
		/// True for devices that take the PIN over the link and give a token back.
		/// </summary>
		public bool SupportsSimpleAuthentication { get; set; }

		/// <summary>
		/// The token the device gave for its PIN; it authenticates every later connection.
		/// </summary>
		public byte[] Token { get; set; }

		#endregion

		#region State

		/// <summary>
		/// Exactly one stored device is selected: the one the app connects to.
		/// </summary>
		public bool IsSelected { get; set; }

		/// <summary>
		/// Null until the battery level has first crossed a reminder threshold.
		/// </summary>
		public bool? ShowLowerBatteryLowReminder { get; set; }

		public bool? ShowUpperBatteryLowReminder { get; set; }

		public DateTime NextService { get; set; }

		/// <summary>
		/// Set while the device sleeps after the app sent it to deep sleep; the app does not
		/// connect to it then.
		/// </summary>
		public bool DeepSleepMode { get; set; }

		#endregion

		#region Configuration

		/// <summary>
		/// The three configuration files as downloaded, in the order the driver reads them.
		/// </summary>
		public string RemoteXml1 { get; set; }

		public string RemoteXml2 { get; set; }

		public string SlidersXml { get; set; }

		#endregion

		[Ignore]
		public bool IsGeniumX4 => UneDeviceType == UneDeviceType.GeniumX4;

		public bool IsCLeg5()
		{
			return UneDeviceType == UneDeviceType.CLeg;
		}
	}
}
