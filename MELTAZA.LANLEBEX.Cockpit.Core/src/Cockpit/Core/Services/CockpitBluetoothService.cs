using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Cockpit.Core.Entities;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.Vienna.Core.Services;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser;
using ViennaBluetoothState = MELTAZA.LANLEBEX.Vienna.Core.Services.BluetoothState;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's side of the Vienna Bluetooth service: one UNE driver for the device on the
	/// link, the scan results as devices, and the authentication after the link is open. Needs
	/// DIProvider initialised (the driver's timers) and the platform's Bluetooth manager
	/// registered before it is made.
	/// </summary>
	public class CockpitBluetoothService : ICockpitBluetoothService
	{
		private const string LOG_TAG = nameof(CockpitBluetoothService);

		/// <summary>
		/// How long a device command may wait for its answer.
		/// </summary>
		public static readonly TimeSpan CommandTimeout = TimeSpan.FromSeconds(10);

		/// <summary>
		/// How long opening the link may take.
		/// </summary>
		public static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

		private readonly ViennaBluetoothService viennaBluetoothService;
		private readonly ITrace trace;
		private List<OBDevice> discoveredDevices = new List<OBDevice>();
		private Task disconnecting = Task.CompletedTask;

		public CockpitBluetoothService(ITrace trace)
		{
			this.trace = trace;
			DeviceDriver = new UneDeviceDriver();
			viennaBluetoothService = new ViennaBluetoothService(DeviceDriver);
			viennaBluetoothService.OnStatusChange += ViennaBluetoothServiceOnStatusChange;
			viennaBluetoothService.OnDeviceDiscovered += ViennaBluetoothServiceOnDeviceDiscovered;
			viennaBluetoothService.OnDeviceScanFinished += ViennaBluetoothServiceOnDeviceScanFinished;
		}

		#region ICockpitBluetoothService

		public IUneDeviceDriver DeviceDriver { get; }

		public BluetoothState ConnectionState { get; private set; }

		public OBDevice ConnectedDevice { get; private set; }

		public bool IsScanning => viennaBluetoothService.IsScanning;

		public event EventHandler<BluetoothState> ConnectionStateChanged;

		public event EventHandler<OBDevice> DeviceDiscovered;

		public event EventHandler<List<OBDevice>> DeviceScanFinished;

		public void ScanForDevices()
		{
			discoveredDevices = new List<OBDevice>();
			viennaBluetoothService.ScanForDevices();
		}

		public void CancelDeviceScan()
		{
			viennaBluetoothService.CancelDeviceScan();
		}

		public async Task<bool> ConnectDeviceAsync(OBDevice device, string pin = null)
		{
			try
			{
				// The end of a link still being closed would be taken for the end of the new one.
				await disconnecting;
				if (await viennaBluetoothService.ConnectDeviceAsync(device.Address, CancellationToken.None).WaitAsync(ConnectTimeout))
				{
					UpdateState(BluetoothState.Authorizing);
					if (await AuthenticateAsync(device, pin))
					{
						ConnectedDevice = device;
						UpdateState(BluetoothState.Authorized);
						return true;
					}
					trace.LogWarning("The device refused the authentication.", LOG_TAG);
				}
			}
			catch (Exception e)
			{
				trace.LogException(e, LOG_TAG);
			}

			await DisconnectDeviceAsync();
			return false;
		}

		public async Task<UneDevice> LoadDeviceConfigurationAsync(OBDevice device, Action<double> progress)
		{
			var configuration = await DeviceDriver.LoadDeviceConfigAsync(progress, CommandTimeout);
			device.RemoteXml1 = configuration.RemoteXml1;
			device.RemoteXml2 = configuration.RemoteXml2;
			device.SlidersXml = configuration.SlidersXml;
			device.DefaultName = configuration.Name;
			if (string.IsNullOrEmpty(device.CustomName))
			{
				device.CustomName = configuration.Name;
			}
			device.FirmwareVersion = await DeviceDriver.FirmwareVersionReadAsync(CommandTimeout);
			device.RulesetVersion = await DeviceDriver.RulesetVersionReadAsync(CommandTimeout);
			device.NextService = await DeviceDriver.NextServiceDateReadAsync(CommandTimeout);
			progress(1);
			return configuration;
		}

		public Task DisconnectDeviceAsync()
		{
			disconnecting = DisconnectAsync();
			return disconnecting;
		}

		#endregion

		private async Task DisconnectAsync()
		{
			await viennaBluetoothService.DisconnectDeviceAsync();
			ConnectedDevice = null;
		}

		/// <summary>
		/// A device with simple authentication takes the PIN, or the token it gave for it, and
		/// gives a token back; any other device hands out the password it takes.
		/// </summary>
		private async Task<bool> AuthenticateAsync(OBDevice device, string pin)
		{
			if (!device.SupportsSimpleAuthentication)
			{
				var password = await DeviceDriver.RequestPasswordAsync(CommandTimeout);
				return await DeviceDriver.AuthenticateAsync(password, CommandTimeout);
			}

			var authentication = pin != null
				? viennaBluetoothService.SendPinAsync(pin)
				: viennaBluetoothService.SendTokenAsync(device.Token);
			var result = await authentication.WaitAsync(CommandTimeout);
			if (result.Result != AuthenticationResult.AuthenticationResultType.Success)
			{
				return false;
			}
			device.Token = result.Token;
			return true;
		}

		private void UpdateState(BluetoothState state)
		{
			if (ConnectionState == state)
			{
				return;
			}
			ConnectionState = state;
			ConnectionStateChanged?.Invoke(this, state);
		}

		/// <summary>
		/// The link's states: opening it shows as FoundDevices; the authentication states are set
		/// here once the link is open.
		/// </summary>
		private void ViennaBluetoothServiceOnStatusChange(ViennaBluetoothState oldState, ViennaBluetoothState newState)
		{
			switch (newState)
			{
				case ViennaBluetoothState.Connecting:
					UpdateState(BluetoothState.FoundDevices);
					break;
				case ViennaBluetoothState.Connected:
					UpdateState(BluetoothState.Connected);
					break;
				case ViennaBluetoothState.Authenticating:
					UpdateState(BluetoothState.Authorizing);
					break;
				default:
					ConnectedDevice = null;
					UpdateState(BluetoothState.Disconnected);
					break;
			}
		}

		private void ViennaBluetoothServiceOnDeviceDiscovered(IVirtualDataSource dataSource)
		{
			var bluetoothDataSource = dataSource as IBluetoothDataSource;
			var deviceName = BluetoothNameParser.ParseBluetoothName(bluetoothDataSource?.Name);
			if (deviceName == null || discoveredDevices.Any(d => d.Address == bluetoothDataSource.Address))
			{
				return;
			}

			var device = new OBDevice
			{
				Name = bluetoothDataSource.Name,
				Address = bluetoothDataSource.Address,
				SerialNumber = deviceName.SerialNumber,
				UneDeviceType = deviceName.DeviceType,
				SupportsSimpleAuthentication = deviceName.SupportsSimpleAuthentication
			};
			discoveredDevices.Add(device);
			DeviceDiscovered?.Invoke(this, device);
		}

		private void ViennaBluetoothServiceOnDeviceScanFinished(List<IVirtualDataSource> devices)
		{
			DeviceScanFinished?.Invoke(this, discoveredDevices.ToList());
		}
	}
}
