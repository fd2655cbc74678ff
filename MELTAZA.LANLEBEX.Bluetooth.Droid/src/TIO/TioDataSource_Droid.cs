/*
 * Connects on Android to a Bluetooth LE device that offers one specific GATT service, then runs a
 * credit-paced UART over it. StartAsync and StopAsync hand back tasks that finish when
 * OnStatusChanged reports Open or Closed. Each GATT callback re-enters ProcessTioConnection, which
 * starts the next unfinished setup step and returns: connect, bond, discover, optionally write the
 * size, subscribe, then grant credits. Once Open, SendBytes splits outgoing data into chunks and
 * waits after each one until a write callback or a credit indication wakes it. Incoming
 * notifications are raised as BytesReceived and use up local credits, which are re-granted in
 * blocks of 64. The callbacks and callers share the flags, credit counters and gattServer, guarded
 * by a monitor object and a one-slot write semaphore.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.Runtime;
using Java.Util;
using MELTAZA.LANLEBEX.DeviceRemoting;
using Trace = MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.Bluetooth.Exceptions;
using MELTAZA.LANLEBEX.Bluetooth.TIO;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.TIO
{
	/// <summary>
	/// The instance is passed to ConnectGatt as its own callback, so the overrides below run on
	/// GATT callback threads while callers use StartAsync, StopAsync and SendBytes.
	/// </summary>
	public class TioDataSource_Droid : BluetoothGattCallback, ITioDataSource
	{
		#region variables

		/// <summary>
		/// Discovery keeps only the service whose UUID equals this one, then matches its
		/// characteristics against the UUIDs below.
		/// </summary>
		internal static readonly UUID ServiceUuid = UUID.FromString("0000FEFB-0000-1000-8000-00805F9B34FB");
		/// <summary>
		/// Descriptor written by SubscribeToCharacteristic to switch on notifications or
		/// indications for a characteristic.
		/// </summary>
		private static readonly UUID cccBitsUuid = UUID.FromString("00002902-0000-1000-8000-00805F9B34fB");

		/// <summary>
		/// The Rx characteristics are the ones this side writes, for data and credit grants. The Tx
		/// ones are what the device notifies or indicates.
		/// </summary>
		private static readonly UUID uartRxCreditsUuid = UUID.FromString("00000003-0000-1000-8000-008025000000");
		private static readonly UUID uartRxUuid = UUID.FromString("00000001-0000-1000-8000-008025000000");
		private static readonly UUID uartTxCreditsUuid = UUID.FromString("00000004-0000-1000-8000-008025000000");
		private static readonly UUID uartTxUuid = UUID.FromString("00000002-0000-1000-8000-008025000000");

		// 16 Bit access for maximum UART data size
		private static readonly UUID uartSizeWriteUuid = UUID.FromString("00000009-0000-1000-8000-008025000000");
		private static readonly UUID uartSizeReadUuid = UUID.FromString("0000000A-0000-1000-8000-008025000000");

		/// <summary>
		/// Delay in milliseconds, given to Timer.Schedule after each successful RSSI read, before
		/// RssiDeferralPending is cleared.
		/// </summary>
		private const int RSSI_DEFERRAL_INTERVAL = 1200;

		/// <summary>
		/// Registered just before CreateBond. Unregistered when CreateBond returns false or when
		/// setup moves on to discovery.
		/// </summary>
		private readonly BluetoothBroadcastReceiver bondingReceiver;

		private TioAdvertisement advertisement;

		/// <summary>
		/// Completed by CompleteAsyncConnect when the status reaches Open or Closed, and faulted by
		/// the bond handler when the bond state drops to None.
		/// </summary>
		private TaskCompletionSource<bool> connectResultToken;
		private BluetoothDevice device;
		/// <summary>
		/// Setup progress flags, all reset in Connect. ProcessTioConnection checks them in a fixed
		/// order to pick the next step.
		/// </summary>
		private bool didGrantInitialUartRxCredits;
		private bool didSubscribeUartTx;
		private bool didSubscribeUartTxCredits;
		private bool didReadSize;
		private bool didWriteSize;
		/// <summary>
		/// Set only when discovery finds the size-write characteristic. The size step runs only
		/// then.
		/// </summary>
		private bool supportsExtendedAttributeSize;

		/// <summary>
		/// Largest chunk SendBytes writes at once. Connect and the size step both set it to 20.
		/// </summary>
		private int maxUartDataSize;
		private TaskCompletionSource<bool> disconnectResultToken;
		private BluetoothGatt gattServer;
		/// <summary>
		/// isConnected holds from Open until a disconnect or error. isConnecting covers the span
		/// from Connect until Open or failure. Connect refuses to start while either is set.
		/// </summary>
		private bool isConnected;
		private bool isConnecting;
		private bool isWriting;
		/// <summary>
		/// Notifications the device may still send. Each Tx data notification uses one.
		/// </summary>
		private int localUartCreditsCount;
		private int minLocalUartCreditsCount;
		/// <summary>
		/// Size of a credit grant that has been written but not yet confirmed. While it is nonzero,
		/// no second grant is sent.
		/// </summary>
		private int pendingLocalUartCreditsCount;
		/// <summary>
		/// Data writes this side may still send. It rises with credit indications, capped at 64,
		/// and falls by one with each data write callback.
		/// </summary>
		private int remoteUartCreditsCount;

		// the service of the target device
		private BluetoothGattService tioService;

		// UART Profile
		// Tx Characteristic on target device
		private BluetoothGattCharacteristic uartRxCharacteristic;

		// Rx Credits Characteristic on target device
		private BluetoothGattCharacteristic uartRxCreditsCharacteristic;
		private BluetoothGattCharacteristic uartTxCharacteristic;
		private BluetoothGattCharacteristic uartTxCreditsCharacteristic;

		private BluetoothGattCharacteristic uartSizeCharacteristic;
		private BluetoothGattCharacteristic uartSizeReadCharacteristic;
		/// <summary>
		/// Monitor that SendBytes waits on after each chunk. ReleaseLock pulses one waiter and
		/// HandleDisconnect pulses all.
		/// </summary>
		private readonly object dataWriteSemaphore = new object();
		/// <summary>
		/// One-slot semaphore, so only one characteristic write is outstanding at a time. It is
		/// taken in WriteGattCharacteristic and given back in OnCharacteristicWrite, or at once if
		/// no write starts.
		/// </summary>
		private readonly Semaphore gattWriteSemaphore = new Semaphore(1, 1);

		#endregion variables

		#region constructor

		internal TioDataSource_Droid(BluetoothDevice device, TioAdvertisement advertisement) : this(device)
		{
			this.advertisement = advertisement;
			// The advertised local name overrides the device name set by the chained constructor.
			Name = advertisement.LocalName;
		}

		private bool dualCapable;

		public Java.Util.Timer RssiDeferralTimer { get; set; } = new Java.Util.Timer();
		internal TioDataSource_Droid(BluetoothDevice device)
		{
			Status = DataSourceStatus.Closed;
			UpdatePeripheral(device);

			bondingReceiver = new BluetoothBroadcastReceiver();
			// Bond changes for any device arrive here, and the handler filters them by address.
			bondingReceiver.DeviceBondingStateChanged += BondingReceiver_DeviceBondingStateChanged;

			// Starts from the device type. The DualCapable getter and service discovery can later
			// set it to true, but nothing here sets it back to false.
			dualCapable = device.Type == BluetoothDeviceType.Dual;
		}

		#endregion

		#region events
		public event EventHandler<DeviceBondStateChangedEventArgs> BluetoothBondingStateChanged;
		public event BytesReceivedEventHandler BytesReceived;
		public event BytesSentEventHandler BytesSent;
		public event StatusChangedEventHandler StatusChanged;
		/// <summary>
		/// Not raised: Android reports a pairing that no longer works as any other failed setup.
		/// </summary>
		public event EventHandler BluetoothBondingCorrupt;
		/// <summary>
		/// Not raised: the pairing request of CreateBond goes to Android's system dialog.
		/// </summary>
		public event EventHandler<BluetoothAuthorizationRequestEventArgs> DeviceAuthorizationRequest;


		#endregion events

		#region properties

		


		public DataSourceStatus Status { get; private set; }
		public string Advertisement => advertisement == null ? "" : advertisement.GetDisplayString();

		public object Parameter { get; set; }

		public string Name { get; set; }
		public int Rssi {
			get { return LastRssi; }
			set { LastRssi = value; }
		}
		public string Address { get; set; }

		/// <summary>
		/// Converted from Android's bond state on every read.
		/// </summary>
		public BluetoothBondState BluetoothBondState => device.BondState.ToBluetoothBondState();
		public BluetoothDataType ConnectionType => BluetoothDataType.TerminalIo;
		public bool DualCapable {
			get {
				// Once true the flag stays true, so it can only move from false to true.
				if (!dualCapable && device.Type == BluetoothDeviceType.Dual) {
					dualCapable = true;
				}
				return dualCapable;
			}
		}

		#endregion properties

		#region methods

		/// <summary>
		/// Each call replaces the previous completion source. The task finishes when the status
		/// reaches Open (true) or Closed (false), or faults on a failed bond.
		/// </summary>
		public Task StartAsync()
		{
			connectResultToken = new TaskCompletionSource<bool>();

			// If a connect is already running, Connect returns at once and this new source
			// completes with that run's outcome.
			Connect();

			return connectResultToken.Task;
		}

		public Task StopAsync()
		{
			disconnectResultToken = new TaskCompletionSource<bool>();

			// Completes at once when no link is up. Otherwise completion waits for the disconnect
			// callback.
			Disconnect();

			return disconnectResultToken.Task;
		}

		/// <summary>
		/// Blocks the calling thread after each chunk until a pulse comes: a data write callback
		/// with credits left, a credit indication, or a disconnect. For example, 45 bytes with a
		/// size of 20 go out as 20, 20 and 5.
		/// </summary>
		public void SendBytes(byte[] bytes, uint uiSize)
		{
			var position = 0;

			while (position < uiSize)
			{
				// uiSize is uint, so the remainder is computed as long. The chunk is the smaller
				// of the remainder and maxUartDataSize.
				var length = (uiSize - position) > maxUartDataSize ? maxUartDataSize : (int)(uiSize - position);

				var data = Arrays.CopyOfRange(bytes, position, position + length);

				uartRxCharacteristic.SetValue(data);

				lock (dataWriteSemaphore)
				{
					// Checked under the lock, so after a disconnect the loop stops instead of
					// waiting. BytesSent is then not raised.
					if (!isConnected)
					{
						return;
					}
					if (LogCommunication)
					{
						Trace.OBTrace.LogLine("Send: " + string.Join(" ", data.Select(x => x.ToString("X2"))), "TIO_SEND");
					}
					WriteGattCharacteristic(uartRxCharacteristic);

					// Releases the lock while waiting and waits with no timeout.
					Monitor.Wait(dataWriteSemaphore);
				}

				position += data.Length;
			}

			// Raised only after every chunk was written, and reports the whole buffer size.
			BytesSent?.Invoke(this, bytes, uiSize);
		}

		#endregion methods

		#region subclasses

		/// <summary>
		/// Runs on the Java timer thread and only clears the deferral flag.
		/// </summary>
		private class RssiDeferralTimerTask: TimerTask
		{
			private readonly TioDataSource_Droid peripheral;
			public RssiDeferralTimerTask(TioDataSource_Droid per) {
				peripheral = per;
			}

			public override void Run() {
				peripheral.RssiDeferralPending = false;
			}
		}

		#endregion subclasses

		#region properties

		public bool LogCommunication { get; set; }

		public int LastRssi { get; set; }

		public bool RssiDeferralPending { get; set; }

		#endregion properties

		#region override methods

		[Obsolete("deprecated")]
		public override void OnCharacteristicChanged(BluetoothGatt gattSource, BluetoothGattCharacteristic characteristic)
		{
			LogTraceInformation("onCharacteristicChanged: " + characteristic.Uuid, "BTLE_TIO");

			// Callbacks from a GATT object other than the current one, such as an earlier closed
			// connection, are dropped.
			if (gattSource != gattServer)   // Not the right device
			{
				Trace.OBTrace.LogError("OnCharacteristicChanged: invalid Bluetoothgatt instance...", "BTLE_TIO");
				return;
			}

			if (characteristic.Uuid != null && characteristic.Uuid.Equals(uartTxUuid))
			{
				//new uart messages have been received
				localUartCreditsCount--;

				LogTraceInformation("Local Credits count: " + localUartCreditsCount, "BTLE_TIO");

				// minLocalUartCreditsCount keeps its default of 0 here, so a count going from 1 to
				// 0 triggers a fresh grant of 64.
				if (localUartCreditsCount <= minLocalUartCreditsCount)
				{
					GrantLocalUartCredits();
				}

				// Passed on after the credit bookkeeping, on the GATT callback thread.
				OnUartDataReceived(characteristic.GetValue());
			}
			else if (characteristic.Uuid != null && characteristic.Uuid.Equals(uartTxCreditsUuid))
			{
				// Reads the stored characteristic object. Only the first byte counts, and a null
				// value counts as 0.
				var data = uartTxCreditsCharacteristic.GetValue();
				var credits = data != null ? data[0] : (byte)0;
				LogTraceInformation("UartTxCredits received: " + credits, "BTLE_TIO");

				//we received new uart tx credits. we will be able to send more uart data
				remoteUartCreditsCount += credits;
				LogTraceInformation("New Remote Credits count: " + credits, "Credits");

				// For example, 60 credits held plus 10 granted gives 70, which is cut back to 64.
				if (remoteUartCreditsCount > 64)
				{
					Trace.OBTrace.LogError("invalid remote UART credit count " + remoteUartCreditsCount, "BTLE_TIO");
					remoteUartCreditsCount = 64;
				}

				//write data waiting for us
				ReleaseLock();
			}
		}

		public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
		{
			LogTraceInformation("onCharacteristicWrite: " + characteristic.Uuid, "BTLE_TIO");

			// Released before the instance check, so even a stale callback frees the write slot.
			gattWriteSemaphore.Release();

			if (gattServer != gatt)
			{
				Trace.OBTrace.LogError("OnCharacteristicWrite: invalid Bluetoothgatt instance...", "BTLE_TIO");
				return;
			}

			if (characteristic.Uuid != null && characteristic.Uuid.Equals(uartRxCreditsUuid))
			{
				if (status == GattStatus.Success)
				{
					// During setup, a successful credit write is the last step before Open.
					if (isConnecting)
					{
						//these write operations are part of the connection setup
						//the first credit grant after connected to TIO is handled here
						Trace.OBTrace.LogInfo("DidGrantInitialUartRxCredits = true;", "BTLE_TIO");
						didGrantInitialUartRxCredits = true;
						// Re-entry here reports Open before the credits below are added.
						ProcessTioConnection();
					}

					// This runs after ProcessTioConnection, so localUartCreditsCount is still zero
					// when Open is reported, and the granted credits are added right after.
					localUartCreditsCount += pendingLocalUartCreditsCount;

					LogTraceInformation("New Local Credits count: " + localUartCreditsCount, "BTLE_TIO");
					pendingLocalUartCreditsCount = 0;
				}
				else
				{
					Trace.OBTrace.LogError("LogError status " + status, "BTLE_TIO");
					if (isConnecting)
					{
						// Setup fails if the initial grant is refused. A refused grant outside
						// setup is only logged.
						HandleTioConnectionError(true, "Failed to grant initial UART credits; " + CreateErrorMessage((int)status));
					}
				}
			}
			else if (characteristic.Uuid != null && characteristic.Uuid.Equals(uartRxUuid))
			{   //maybe some more data waiting for us?
				// Each data write callback uses one remote credit. For example, 1 credit drops to
				// 0 with no pulse, so the sender waits for a credit indication.
				remoteUartCreditsCount--;
				LogTraceInformation("New Remote Credits count: " + remoteUartCreditsCount, "BTLE_TIO");

				if (remoteUartCreditsCount > 0)
				{
					ReleaseLock();
				}
			}
			else if (characteristic.Uuid != null && characteristic.Uuid.Equals(uartSizeWriteUuid)) {
				// Completes the size step and lets setup move on to subscribing.
				didWriteSize = true;
				ProcessTioConnection();
			}
		}

		public override void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
		{
			Trace.OBTrace.LogInfo("onConnectionStateChange " + newState + "; status " + status, "BTLE_TIO");

			if (gattServer != gatt)
			{
				Trace.OBTrace.LogError("OnConnectionStateChange: invalid Bluetoothgatt instance... PeripheralID: " + GetHashCode(), "BTLE_TIO");
				return;
			}

			switch (newState)
			{
				case ProfileState.Disconnected:
					// Also covers a drop during setup. Closed then completes a pending connect
					// task with false.
					HandleDisconnect(CreateErrorMessage((int)status));
					break;
				case ProfileState.Connected:
					if (status != GattStatus.Success)
					{
						Trace.OBTrace.LogError("LogError status " + status, "BTLE_TIO");
						// false, because the link never came up: gatt is closed without a
						// disconnect request.
						HandleTioConnectionError(false, "Failed to connect; " + CreateErrorMessage((int)status));
					}
					else
					{
						ProcessTioConnection();
					}
					break;
			}
		}

		public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
		{
			Trace.OBTrace.LogInfo("onDescriptorWrite", "BTLE_TIO");

			if (gattServer != gatt)  // Not the right device
			{
				Trace.OBTrace.LogError("OnDescriptorWrite: invalid Bluetoothgatt instance...", "BTLE_TIO");
				return;
			}
			var characteristic = descriptor.Characteristic;

			if (status != GattStatus.Success)   // Service discovery failed
			{
				Trace.OBTrace.LogError("LogError status " + status, "BTLE_TIO");

				// Returns without closing and without re-entering, so this callback does not
				// advance setup.
				if (status == GattStatus.InsufficientAuthentication)
				{
					Trace.OBTrace.LogError("insufficient authentication", "BTLE_TIO");
					return;
				}

				HandleTioConnectionError(true, "Failed to subscribe for " + characteristic + "; " + CreateErrorMessage((int)status));
				return;
			}

			// Sets the flag that matches the subscribed characteristic. Success on any other
			// descriptor still re-enters setup.
			if (characteristic?.Uuid != null)
			{
				if(characteristic.Uuid.Equals(uartTxUuid))
				{
					Trace.OBTrace.LogInfo("  subscribed to UART characteristic", "BTLE_TIO");
					didSubscribeUartTx = true;
				}
				else if (characteristic.Uuid.Equals(uartTxCreditsUuid))
				{
					Trace.OBTrace.LogInfo("  subscribed to UART_CREDITS characteristic", "BTLE_TIO");
					didSubscribeUartTxCredits = true;
				}
				else if (characteristic.Uuid.Equals(uartSizeCharacteristic))
				{
					Trace.OBTrace.LogInfo("  set write size", "BTLE_TIO");
					didWriteSize = true;
				}
				else if (characteristic.Uuid.Equals(uartSizeReadUuid))
				{
					Trace.OBTrace.LogInfo("  set read size", "BTLE_TIO");
					didReadSize = true;
				}
			}
			// Re-entry picks the next unfinished step from the flags.
			ProcessTioConnection();
		}

		public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, [GeneratedEnum] GattStatus status)
		{
			if (gattServer != gatt) {
				Trace.OBTrace.LogError("OnReadRemoteRssi: invalid Bluetoothgatt instance...", "BTLE_TIO");
				return;
			}

			if (status != GattStatus.Success)
			{
				Trace.OBTrace.LogError("Failed to read RSSI; " + CreateErrorMessage((int)status), "BTLE_TIO");
			}
			else 
			{
				LastRssi = rssi;

				// Each successful read schedules a new task, which clears RssiDeferralPending 1200
				// ms later.
				RssiDeferralTimer.Schedule(new RssiDeferralTimerTask(this), RSSI_DEFERRAL_INTERVAL);
			}
		}

		public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
		{
			Trace.OBTrace.LogInfo("onServicesDiscovered status " + status, "BTLE_TIO");

			if (gattServer != gatt || gatt == null)  // Not the right device
			{
				Trace.OBTrace.LogError("OnServicesDiscovered: invalid Bluetoothgatt instance...", "BTLE_TIO");
				return;
			}

			// Cleared so a rediscovery cannot keep characteristics found in an earlier pass.
			tioService = null;
			uartTxCharacteristic = null;
			uartTxCreditsCharacteristic = null;

			if (gatt.Services != null)
			{
				Trace.OBTrace.LogInfo("found " + gatt.Services.Count + " services", "BTLE_TIO");

				foreach (var service in gatt.Services)
				{
					Trace.OBTrace.LogInfo("found service " + service.Uuid, "BTLE_TIO");

					if (service.Uuid != null && service.Characteristics != null && service.Uuid.Equals(ServiceUuid))
					{
						tioService = service;

						foreach (var characteristic in service.Characteristics)
						{
							Trace.OBTrace.LogInfo("   found characteristic " + characteristic.Uuid, "BTLE_TIO");

							if (characteristic.Uuid != null)
							{
								if (characteristic.Uuid.Equals(uartTxCreditsUuid))
								{
									Trace.OBTrace.LogInfo("   found UARTTxCredits characteristic " + characteristic.Uuid + "; properties = " + characteristic.Properties + "; permissions = " + characteristic.Permissions, "BTLE_TIO");
									uartTxCreditsCharacteristic = characteristic;
								}
								else if (characteristic.Uuid.Equals(uartTxUuid))
								{
									Trace.OBTrace.LogInfo("   found UARTTx characteristic " + characteristic.Uuid + "; properties = " + characteristic.Properties + "; permissions = " + characteristic.Permissions, "BTLE_TIO");
									uartTxCharacteristic = characteristic;
								}
								else if (characteristic.Uuid.Equals(uartRxCreditsUuid))
								{
									Trace.OBTrace.LogInfo("   found UARTRxCredits characteristic " + characteristic.Uuid + "; properties = " + characteristic.Properties + "; permissions = " + characteristic.Permissions, "BTLE_TIO");
									uartRxCreditsCharacteristic = characteristic;
								}
								else if (characteristic.Uuid.Equals(uartRxUuid))
								{
									Trace.OBTrace.LogInfo("   found UARTRx characteristic " + characteristic.Uuid + "; properties = " + characteristic.Properties + "; permissions = " + characteristic.Permissions, "BTLE_TIO");
									uartRxCharacteristic = characteristic;
									// Data chunks are written without response. Pacing then
									// depends on the write callback and on credits.
									uartRxCharacteristic.WriteType = GattWriteType.NoResponse;
								}
								else if (characteristic.Uuid.Equals(uartSizeWriteUuid)) {
									Trace.OBTrace.LogInfo("   found UARTSizeWrite characteristic " + characteristic.Uuid + "; properties = " + characteristic.Properties + "; permissions = " + characteristic.Permissions, "BTLE_TIO");
									// Finding this characteristic is what enables the size step in
									// ProcessTioConnection.
									supportsExtendedAttributeSize = true;
									uartSizeCharacteristic = characteristic;
									uartSizeCharacteristic.WriteType = GattWriteType.NoResponse;
								}
								else if (characteristic.Uuid.Equals(uartSizeReadUuid)) {
									Trace.OBTrace.LogInfo("   found UARTSizeRead characteristic " + characteristic.Uuid + "; properties = " + characteristic.Properties + "; permissions = " + characteristic.Permissions, "BTLE_TIO");
									uartSizeReadCharacteristic = characteristic;
								}

								if (characteristic.Descriptors != null)
								{
									foreach (var descriptor in characteristic.Descriptors)
									{
										Trace.OBTrace.LogInfo("       found descriptor " + descriptor.Uuid, "BTLE_TIO");
									}
								}
							}
						}
					}
				}
			}

			if (tioService == null)
			{
				HandleTioConnectionError(true, "TIO service not discovered.");
				return;
			}

			// All four UART characteristics are required. The two size characteristics are
			// optional.
			if (uartTxCharacteristic == null || uartTxCreditsCharacteristic == null || uartRxCharacteristic == null || uartRxCreditsCharacteristic == null)
			{
				HandleTioConnectionError(true, "TIO characteristics missing.");
				return;
			}

			// A device that lacks the size-write characteristic is marked dual capable.
			if (!dualCapable && !supportsExtendedAttributeSize)
			{
				dualCapable = true;
			}

			ProcessTioConnection();
		}

		#endregion override methods

		#region methods

		/// <summary>
		/// Android's system dialog takes the code, so no request waits here for an answer.
		/// </summary>
		public bool AuthorizeDevice(string code = null) => false;

		public override string ToString() => Name + " " + Address;

		/// <summary>
		/// Replaces the device, Name and Address together. The constructor uses it for the initial
		/// values.
		/// </summary>
		internal void UpdatePeripheral(BluetoothDevice deviceUpdate)
		{
			Name = deviceUpdate.Name;
			Address = deviceUpdate.Address;
			device = deviceUpdate;
		}

		/// <summary>
		/// Returns true only when there was no advertisement or the new one differs by Equals. Name
		/// follows the current advertisement either way.
		/// </summary>
		internal bool UpdatePeripheralAdvertisement(TioAdvertisement advertisementUpdate) {
			var updated = false;

			if (advertisement == null || !advertisement.Equals(advertisementUpdate)) {
				advertisement = advertisementUpdate;
				updated = true;
			}
			Name = advertisement.LocalName;

			return updated;
		}

		private void BondingReceiver_DeviceBondingStateChanged(object sender, DeviceBondStateChangedEventArgs e) {
			if (device.Address != null && device.Address.Equals(e.Device.Address)) {
				BluetoothBondingStateChanged?.Invoke(this, e);

				if (e.NewState == BluetoothBondState.Bonded) {
					// Bonding is done, so re-entering moves setup on to service discovery.
					ProcessTioConnection();
				}
				if (e.NewState == BluetoothBondState.None) {
					// A bond that falls back to None faults the connect task. The handler does
					// nothing else.
					connectResultToken?.TrySetException(new BluetoothBondingFailedException());
				}
			}
		}

		private void CompleteAsyncConnect()
		{
			// Any status other than Open or Closed, such as Opening, leaves the task pending.
			if (connectResultToken != null && !connectResultToken.Task.IsCompleted)
			{
				if (Status == DataSourceStatus.Open)
				{
					// Completed on the thread pool so an awaiting caller's continuation does not
					// run inline on the callback thread.
					Task.Run(() => {
						connectResultToken.TrySetResult(true);
					});
				}
				else if (Status == DataSourceStatus.Closed)
				{
					Task.Run(() => {
						connectResultToken.TrySetResult(false);
					});
				}
			}
		}

		private void CompleteAsyncDisconnect()
		{
			// Completes only once Status is Closed.
			if (disconnectResultToken != null && !disconnectResultToken.Task.IsCompleted && Status == DataSourceStatus.Closed)
			{
				disconnectResultToken.TrySetResult(true);
			}
		}

		private void Connect()
		{
			Trace.OBTrace.LogInfo("connect", "BTLE_TIO");
			if (isConnected || isConnecting)
			{
				Trace.OBTrace.LogError("already connected or connecting...", "BTLE_TIO");
				return;
			}

			// Opening is raised before the flags are reset. It leaves the connect task pending.
			OnStatusChanged(DataSourceStatus.Opening);

			didSubscribeUartTx = false;
			didSubscribeUartTxCredits = false;
			didGrantInitialUartRxCredits = false;
			didReadSize = false;
			didWriteSize = false;
			supportsExtendedAttributeSize = false;
			// Chunks stay at 20 bytes whether or not the size step runs.
			maxUartDataSize = 20;

			isWriting = false;
			isConnecting = true;

			ProcessTioConnection();
		}

		/// <summary>
		/// Status 0 gives an empty string. Any other value, for example 5, gives "Android LogError#
		/// 5".
		/// </summary>
		private string CreateErrorMessage(int status) {
			string message = "";
			if (status != 0)
			{
				message = "Android LogError# " + status;
			}

			return message;
		}

		/// <summary>
		/// When a link is up, the method returns right after asking it to disconnect, and
		/// completion waits for the connection-state callback. Otherwise the status is set to
		/// Closed here and the task completes at once.
		/// </summary>
		private void Disconnect()
		{
			try
			{
				Trace.OBTrace.LogInfo("disconnect", "BTLE_TIO");

				// Covers a link still in setup as well as an open one. The results arrive in
				// OnConnectionStateChange.
				if (isConnecting || isConnected) {
					gattServer?.Disconnect();
				}

				// For a connected link, HandleDisconnect later sets Closed, which completes the
				// task.
				if (isConnected) {
					return;
				}

				if(Status != DataSourceStatus.Closed)
				{
					OnStatusChanged(DataSourceStatus.Closed);
				}

				Trace.OBTrace.LogError("neither connected nor connecting...", "BTLE_TIO");

				CompleteAsyncDisconnect();
			}
			catch (Exception ex)
			{
				Trace.OBTrace.LogWarning("Exception on disconnect " + ex, null);
			}
		}

		private void DiscoverServicesAndCharacteristics()
		{
			Trace.OBTrace.LogInfo("discoverServicesAndCharacteristics", "BTLE_TIO");

			uartTxCharacteristic = null;
			uartTxCreditsCharacteristic = null;

			// The results arrive in OnServicesDiscovered, which re-enters setup.
			gattServer.DiscoverServices();
		}
		/// <summary>
		/// Writes two bytes, the size then zero, so 20 becomes {0x14, 0x00}. The write runs on the
		/// thread pool because WriteGattCharacteristic can block on the write slot.
		/// </summary>
		private void SetUartSize(int maxUartSize) {

			LogTraceInformation("setUARTSize", "BTLE_TIO");

			byte[] data = new byte[] { (byte)maxUartSize, 0x00 };
			uartSizeCharacteristic.SetValue(data);
			Task.Run(() => {
				WriteGattCharacteristic(uartSizeCharacteristic);
			});
		}

		private void GrantLocalUartCredits()
		{
			LogTraceInformation("grantLocalUARTCredits", "BTLE_TIO");

			// A grant is already in flight, so its confirmation will add the credits.
			if (pendingLocalUartCreditsCount != 0)
			{
				LogTraceInformation("pendingLocalUARTCreditsCount != 0: " + pendingLocalUartCreditsCount, "BTLE_TIO");
				return;
			}

			// Every grant is 64 credits, sent as one byte.
			pendingLocalUartCreditsCount = 64;

			byte[] data = new byte[] { (byte)pendingLocalUartCreditsCount };
			uartRxCreditsCharacteristic.SetValue(data);
			// Confirmation comes in OnCharacteristicWrite, which adds the pending credits to the
			// local count.
			Task.Run(() => {
				WriteGattCharacteristic(uartRxCreditsCharacteristic);
			});
		}

		private void HandleDisconnect(string message) {
			Trace.OBTrace.LogLine("TIO disconnected: " + message, "BTLE_TIO");

			try
			{
				// Credits and GATT objects are reset before Closed so a later Connect starts from
				// zero.
				isConnected = isConnecting = false;
				localUartCreditsCount = 0;
				pendingLocalUartCreditsCount = 0;

				// Throws if gattServer is already null. The catch block then still lets the status
				// change to Closed.
				gattServer.Close();
				gattServer = null;
				uartTxCharacteristic = null;
				uartTxCreditsCharacteristic = null;
				remoteUartCreditsCount = 0;
			}
			catch (Exception ex) {
				Trace.OBTrace.LogWarning("TIO disconnecting error " + ex, "BTLE_TIO");
			}
			// Frees the write slot whether or not a write was outstanding, then wakes senders.
			gattWriteSemaphore.WaitOne(0);
			gattWriteSemaphore.Release();
			lock (dataWriteSemaphore)
			{
				// Wakes every sender blocked in SendBytes. Each one then sees isConnected false
				// and returns.
				Monitor.PulseAll(dataWriteSemaphore);
			}
			OnStatusChanged(DataSourceStatus.Closed);
		}

		/// <summary>
		/// disconnectRequired is true when a link exists and must be asked to drop. With false,
		/// gatt is closed directly.
		/// </summary>
		private void HandleTioConnectionError(bool disconnectRequired, string message) {
			Trace.OBTrace.LogInfo("handleTIOConnectionError: " + message, "BTLE_TIO");

			if (disconnectRequired)
			{
				Disconnect();
			}
			else
			{
				//cleanup without sending a disconnect
				isConnected = false;
				localUartCreditsCount = 0;
				pendingLocalUartCreditsCount = 0;

				gattServer.Close();
				gattServer = null;
				uartTxCharacteristic = null;
				uartTxCreditsCharacteristic = null;
			}

			isConnecting = false;
			OnStatusChanged(DataSourceStatus.Closed);
		}

		private void LogTraceInformation(string message, string tag) {
		}

		private void OnStatusChanged(DataSourceStatus status)
		{
			Trace.OBTrace.LogInfo("Bluetooth State changed " + Status + " -> " + status, "BTLE_TIO");
			// Status is stored before the tokens are completed, because both completion methods
			// read it.
			this.Status = status;

			if (connectResultToken != null)
			{
				CompleteAsyncConnect();
			}

			if (disconnectResultToken != null)
			{
				CompleteAsyncDisconnect();
			}

			if (StatusChanged != null)
			{
				StatusChanged.Invoke(this, status);
			}
		}

		private void OnUartDataReceived(byte[] data)
		{
			LogTraceInformation("Received: " + System.Text.Encoding.ASCII.GetString(data), "BTLE_TIO");
			if (LogCommunication)
			{
				var byteData = string.Join(" ", data.Take(data.Length).Select(x => x.ToString("X2")));
				Trace.OBTrace.LogLine(string.Format("Rec {0}: {1}", data.Length, byteData), "TIO_RECEIVE");
			}

			if (BytesReceived != null)
			{
				BytesReceived(this, data, (uint)data.Length);
			}
		}

		/// <summary>
		/// Connection state machine, re-entered after each step completes. The order is: open GATT,
		/// bond, discover services, write size (only when supported), subscribe to TX credits,
		/// subscribe to TX, grant initial RX credits, then Open. Each step returns and waits for
		/// its callback.
		/// </summary>
		private void ProcessTioConnection()
		{
			Trace.OBTrace.LogInfo("processTIOConnection", "BTLE_TIO");

			if (gattServer == null)
			{
				// Uses autoConnect false and the LE transport. The connection callback re-enters
				// this method.
				gattServer = device.ConnectGatt(Application.Context, false, this, BluetoothTransports.Le);
				gattServer?.RequestConnectionPriority(GattConnectionPriority.High);
				Trace.OBTrace.LogInfo("gat connection started, PeripheralID: " + GetHashCode(), "BTLE_TIO");
				
				return;
			}

			if (device.BondState != Bond.Bonded)
			{
				// Blocks the calling thread for 1.5 s before requesting a bond.
				Task.Delay(1500).Wait();
				bondingReceiver.RegisterReceiver();
				// CreateBond returning false means no bond request started, so the source closes.
				// On success the Bonded broadcast re-enters later.
				if (!device.CreateBond()) {
					bondingReceiver.UnregisterReceiver();
					Trace.OBTrace.LogWarning("Bonding failed", "BTLE_TIO");
					HandleDisconnect("Bonding Failed");
				}
				return;
			}

			// The Services test passes when the list is null or non-empty. Only an empty list, or
			// missing service or characteristics, sends setup to discovery.
			if (!(gattServer.Services?.Count == 0) && tioService != null && uartTxCharacteristic != null && uartTxCreditsCharacteristic != null)
			{
				if (!didWriteSize && supportsExtendedAttributeSize) {
					maxUartDataSize = 20;
					SetUartSize(maxUartDataSize);
					return;
				}
				
				if(!didSubscribeUartTxCredits)
				{
					// Each subscription and the initial grant are preceded by a blocking 500 ms
					// delay.
					Task.Delay(500).Wait();
					//Start subscribing UARTTxCredits, this is our first operation and done asynchronously
					Trace.OBTrace.LogInfo("Starting subscribing to TXCredits characteristic", "BTLE_TIO");
					SubscribeToCharacteristic(uartTxCreditsCharacteristic);
					return;
				}

				if (!didSubscribeUartTx)
				{
					Task.Delay(500).Wait();
					//Start subscribing UARTTx
					Trace.OBTrace.LogInfo("Starting subscribing to TX characteristic", "BTLE_TIO");
					SubscribeToCharacteristic(uartTxCharacteristic);
					return;
				}

				if (!didGrantInitialUartRxCredits)
				{
					Task.Delay(500).Wait();
					//Initial credit grant
					uartTxCharacteristic.WriteType = GattWriteType.NoResponse;
					Trace.OBTrace.LogInfo("GrantLocalUartCredits", "BTLE_TIO");
					GrantLocalUartCredits();
					return;
				}

				uartTxCreditsCharacteristic.WriteType = GattWriteType.Default;
				uartTxCharacteristic.WriteType = GattWriteType.NoResponse;

				// Reached only after every setup flag is set. Raising Open completes the connect
				// task with true.
				isConnected = true;
				isConnecting = false;

				Trace.OBTrace.LogInfo("TIO Connection established", "BTLE_TIO");
				OnStatusChanged(DataSourceStatus.Open);
				
			}
			else
			{
				// Bonding is settled by the time discovery starts, so the receiver is dropped
				// here.
				if (bondingReceiver.IsRegistered) {
					bondingReceiver.UnregisterReceiver();
				}

				// Discovery is started on the thread pool, and OnServicesDiscovered re-enters
				// setup.
				Task.Run(() =>
				{
					DiscoverServicesAndCharacteristics();
				});
				Trace.OBTrace.LogInfo("Starting discovering services", "BTLE_TIO");
			}
		}

		/// <summary>
		/// Wakes at most one thread blocked in SendBytes.
		/// </summary>
		private void ReleaseLock()
		{
			lock (dataWriteSemaphore)
			{
				Monitor.Pulse(dataWriteSemaphore);
			}
		}

		private void SubscribeToCharacteristic(BluetoothGattCharacteristic characteristic)
		{
			Trace.OBTrace.LogInfo("subscribeToCharacteristic: " + characteristic, "BTLE_TIO");

			// Failures are only logged. Setup then waits for a descriptor callback.
			if (!gattServer.SetCharacteristicNotification(characteristic, true))
			{
				Trace.OBTrace.LogInfo("SetCharacteristicNotification failed", "BTLE_TIO");
			}

			characteristic.WriteType = GattWriteType.Default;
			var desc = characteristic.GetDescriptor(cccBitsUuid);

			// Tx credits use indications and Tx data uses notifications. The matching callback
			// sets the subscribe flag.
			var value = characteristic == uartTxCreditsCharacteristic ? BluetoothGattDescriptor.EnableIndicationValue : BluetoothGattDescriptor.EnableNotificationValue;
			desc?.SetValue(value?.ToArray());
			if (!gattServer.WriteDescriptor(desc))
			{
				Trace.OBTrace.LogLine("WriteDescriptor failed", "BTLE_TIO");
			}
		}

		/// <summary>
		/// Blocks until the single write slot is free. If there is no gatt or WriteCharacteristic
		/// returns false, the slot is freed at once, since no write was started.
		/// </summary>
		private void WriteGattCharacteristic(BluetoothGattCharacteristic characteristic)
		{
			gattWriteSemaphore.WaitOne();
			LogTraceInformation("Factually writing characteristic: " + characteristic.Uuid, "BTLE_TIO");
			
			if (gattServer?.WriteCharacteristic(characteristic) != true)
			{
				gattWriteSemaphore.Release();
			}
		}

		#endregion methods

	}

}
