using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The Bluetooth link to a prosthesis: scanning, connecting with PIN or token, and the
	/// configuration download. Its events come on the thread that reported the change: the main
	/// thread for the scan, the link's own threads for the connection state.
	/// </summary>
	public interface ICockpitBluetoothService
	{
		/// <summary>
		/// The driver of the device on the link; every device command goes through it.
		/// </summary>
		IUneDeviceDriver DeviceDriver { get; }

		BluetoothState ConnectionState { get; }

		/// <summary>
		/// The device the link is open to, null while none is.
		/// </summary>
		OBDevice ConnectedDevice { get; }

		bool IsScanning { get; }

		event EventHandler<BluetoothState> ConnectionStateChanged;

		/// <summary>
		/// Raised for each prosthesis the scan finds; other Bluetooth devices are left out.
		/// </summary>
		event EventHandler<OBDevice> DeviceDiscovered;

		event EventHandler<List<OBDevice>> DeviceScanFinished;

		void ScanForDevices();

		void CancelDeviceScan();

		/// <summary>
		/// Opens the link and authenticates: a device with simple authentication with the PIN,
		/// keeping the token it gives in <see cref="OBDevice.Token"/>, or with its token when no
		/// PIN is given; any other device with the password it hands out. False when the link
		/// could not be opened or the device refused; the link is closed then.
		/// </summary>
		Task<bool> ConnectDeviceAsync(OBDevice device, string pin = null);

		/// <summary>
		/// Downloads the configuration of the connected device, reporting progress from 0 to 1,
		/// and stores it with the device's versions and next service date in the device.
		/// </summary>
		Task<UneDevice> LoadDeviceConfigurationAsync(OBDevice device, Action<double> progress);

		Task DisconnectDeviceAsync();
	}
}
