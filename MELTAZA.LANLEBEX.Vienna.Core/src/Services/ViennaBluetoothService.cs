/*
 * Wraps one device driver in a Bluetooth service that scans with optional classic and TIO
 * managers, tracks connection state and turns an asynchronous connect into one awaitable task. The
 * constructor takes whichever managers are registered in the IoC container and subscribes to their
 * discovery events; found devices gather in scanResult, which ScanForDevices resets and both
 * managers append to. ConnectDeviceAsync stores a completion source that the background helper
 * faults on error, while the driver's connection-state events settle it with true or false. A scan
 * ends, and OnDeviceScanFinished fires, when one manager finishes while the other is absent or
 * idle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.Bluetooth.TIO;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE;

namespace MELTAZA.LANLEBEX.Vienna.Core.Services
{
    /// <summary>
    /// Vienna bluetooth state.
    /// </summary>
    public enum BluetoothState
    {
        Disconnected,
        Connecting,
        Authenticating,
        Connected,
        Disconnecting
    }

    public delegate void OnBluetoothStateChanged(BluetoothState oldState, BluetoothState newState);

    public delegate void OnDeviceDiscoveredDelegate(IVirtualDataSource device);

    public delegate void OnDeviceDiscoveryFinishedDelegate(List<IVirtualDataSource> devices);

    /// <summary>
    /// Vienna Bluetooth service contract.
    /// </summary>
    public interface IViennaBluetoothService
    {
        /// <summary>
        /// Gets the device bluetooth state.
        /// </summary>
        /// <value>The state of the current.</value>
        BluetoothState CurrentState { get; }

        /// <summary>
        /// Gets if a scan operation is ongoing.
        /// </summary>
        bool IsScanning { get; }


        IUneDeviceDriver DeviceDriver { get; }

        event OnBluetoothStateChanged OnStatusChange;
        event OnDeviceDiscoveredDelegate OnDeviceDiscovered;
        event OnDeviceDiscoveredDelegate OnDeviceUpdated;
        event OnDeviceDiscoveryFinishedDelegate OnDeviceScanFinished;

        void ScanForDevices(bool scanClassic = true, bool scanTio = true);

        void CancelDeviceScan();

        Task<bool> ConnectDeviceAsync(string id, CancellationToken token);

        Task DisconnectDeviceAsync();

        Task<AuthenticationResult> SendPinAsync(string pin);
        Task<AuthenticationResult> SendTokenAsync(byte[] token);
    }

    /// <summary>
    /// Vienna Bluetooth service in charge of devices scanning, connection, and disconnection operations.
    /// </summary>
    public class ViennaBluetoothService : IViennaBluetoothService
    {
        public event OnBluetoothStateChanged OnStatusChange;
        public event OnDeviceDiscoveredDelegate OnDeviceDiscovered;
        public event OnDeviceDiscoveryFinishedDelegate OnDeviceScanFinished;
        public event OnDeviceDiscoveredDelegate OnDeviceUpdated;


        /// <summary>
        /// Changed only through UpdateState, which also raises OnStatusChange; it starts as
        /// Disconnected, the enum's default value.
        /// </summary>
        public BluetoothState CurrentState { get; private set; }

        private readonly IBluetoothClassicManager bluetoothClassicManager;
        private readonly ITioManager tioManager;

        private CancellationTokenSource connectCancellationTokenSource;
        /// <summary>
        /// Holds the task of the latest ConnectDeviceAsync call; the connection-state handler
        /// completes it with true on Connected or false on Unconnected.
        /// </summary>
        private TaskCompletionSource<bool> connectDeviceTaskCompletionSource;

        private readonly IUneDeviceDriver device;
        /// <summary>
        /// Null until the first scan; GetChannel searches it for the requested address before
        /// asking any manager.
        /// </summary>
        private List<IVirtualDataSource> scanResult;


        /// <summary>
        /// Initializes a new instance of the <see cref="ViennaBluetoothService"/> class.
        /// </summary>
        public ViennaBluetoothService(IUneDeviceDriver viennaDevice)
        {
            device = viennaDevice;

            device.AutoDeviceTimeoutDetection = false;
            device.DeviceConnectionStateChanged += DeviceOnDeviceConnectionState;

            // Each manager is optional: when it is not registered its field stays null, and every
            // use below checks for null first.
            if (SimpleIoc.Default.IsRegistered<IBluetoothClassicManager>())
            {
                // [Vienna Library] device scanning.

                bluetoothClassicManager = SimpleIoc.Default.GetInstance<IBluetoothClassicManager>();
                bluetoothClassicManager.DeviceDiscovered += BluetoothClassicDeviceDiscovered;
                bluetoothClassicManager.DeviceDiscoveryFinished += BluetoothClassicDeviceDiscoveryFinished;
            }

            if (SimpleIoc.Default.IsRegistered<ITioManager>())
            {
                tioManager = SimpleIoc.Default.GetInstance<ITioManager>();
                tioManager.DeviceDiscovered += TerminalIoDeviceDiscovered;
                tioManager.DeviceUpdated += TioManagerOnDeviceUpdated;
                tioManager.DeviceDiscoveryFinished += DeviceDiscoveryFinished;
            }
        }

        /// <summary>
        /// Gets if a scan operation is ongoing.
        /// </summary>
        /// <value><c>true</c> if this instance is scanning; otherwise, <c>false</c>.</value>
        public bool IsScanning { get; private set; }


        public void ScanForDevices(bool scanClassic = true, bool scanTio = true)
        {
            // Set even when neither manager starts scanning; it returns to false only in
            // FinishScan, which runs from a manager's finish event.
            IsScanning = true;
            // A new list replaces the old one, so references already passed out through
            // OnDeviceScanFinished keep the earlier results.
            scanResult = new List<IVirtualDataSource>();

            if (scanClassic && bluetoothClassicManager != null)
            {
                bluetoothClassicManager.StartScan();
            }

            if (scanTio && tioManager != null)
            {
                tioManager.StartScan();
            }
        }

        public void CancelDeviceScan()
        {
            // Only a manager that reports scanning is stopped; this neither changes IsScanning nor
            // raises OnDeviceScanFinished.
            if (bluetoothClassicManager != null && bluetoothClassicManager.IsScanning)
            {
                bluetoothClassicManager.StopScan();
            }

            if (tioManager != null && tioManager.IsScanning)
            {
                tioManager.StopScan();
            }
        }

        /// <summary>
        /// Connects the device.
        /// </summary>
        /// <returns>The device async.</returns>
        public Task<bool> ConnectDeviceAsync(string id, CancellationToken token)
        {
            // A still-pending earlier connect is failed with a plain Exception so its awaiter does
            // not hang; one already finished (IsCompleted also covers faulted and canceled) is
            // simply replaced.
            if (connectDeviceTaskCompletionSource != null && !connectDeviceTaskCompletionSource.Task.IsFaulted &&
                !connectDeviceTaskCompletionSource.Task.IsCanceled && !connectDeviceTaskCompletionSource.Task.IsCompleted)
            {
                // cancel previous task and start a new one
                CancelDeviceScan();

                connectDeviceTaskCompletionSource?.TrySetException(new Exception());
                connectDeviceTaskCompletionSource = null;
            }

            connectDeviceTaskCompletionSource = new TaskCompletionSource<bool>();

            // Cancelling the previous linked source stops the earlier helper's channel lookup
            // through its token.
            connectCancellationTokenSource?.Cancel();

            connectCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            // Starts the work on a background task and returns at once; the caller's token is
            // linked into this service's own source.
            ConnectDeviceHelper(id, connectCancellationTokenSource.Token);

            // The task never enters the Canceled state: a cancelled token surfaces only as an
            // exception from the lookup or connect, which the helper turns into a fault.
            return connectDeviceTaskCompletionSource.Task;
        }

        public async Task DisconnectDeviceAsync()
        {
            await DeviceDriver.DisconnectAsync();
        }

        public IUneDeviceDriver DeviceDriver
        {
            get { return device; }
        }

        public Task<AuthenticationResult> SendPinAsync(string key)
        {
            return device.SendPinAsync(key);
        }

        public Task<AuthenticationResult> SendTokenAsync(byte[] token)
        {
            return device.SendTokenAsync(token);
        }

        /// <summary>
        /// Raises the device on connection state (internal) event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="state">State.</param>
        private void DeviceOnDeviceConnectionState(VirtualDevice sender, DeviceConnectionState state)
        {
            // Unconnected settles a pending connect with false instead of a fault; TrySetResult
            // does nothing if the task already finished, so a later disconnect leaves an earlier
            // result alone.
            if (state == DeviceConnectionState.Unconnected)
            {
                UpdateState(BluetoothState.Disconnected);

                CancelDeviceScan();
                connectDeviceTaskCompletionSource?.TrySetResult(false);
            }

            if (state == DeviceConnectionState.Disconnecting)
            {
                UpdateState(BluetoothState.Disconnecting);
            }

            if (state == DeviceConnectionState.Connecting)
            {
                UpdateState(BluetoothState.Connecting);
            }

            if (state == DeviceConnectionState.Connected)
            {
                // The scan is stopped before the state changes and before the connect task
                // completes with true.
                CancelDeviceScan();
                UpdateState(BluetoothState.Connected);
                connectDeviceTaskCompletionSource?.TrySetResult(true);
            }
        }

        /// <summary>
        /// Updates the ViennaBluetoothService state.
        /// </summary>
        /// <param name="state">State.</param>
        private void UpdateState(BluetoothState state)
        {
            // The event fires even when the state does not change, for example Disconnected to
            // Disconnected.
            var oldState = CurrentState;
            CurrentState = state;
            OnStatusChange?.Invoke(oldState, CurrentState);
        }

        /// <summary>
        /// Heart of the device connection operation.
        /// </summary>
        /// <param name="id">Identifier.</param>
        private void ConnectDeviceHelper(string id, CancellationToken token)
        {
            // Captures the current source so a later ConnectDeviceAsync replacing the field cannot
            // receive this attempt's errors; the state handler still uses the field.
            var completionSource = connectDeviceTaskCompletionSource;
            Task.Run(async () =>
            {
                try
                {
                    // scanResult is read at this moment and is null if no scan has run, in which
                    // case only the managers are asked.
                    var channel = await GetChannel(id, scanResult, token);
                    CancelDeviceScan();

                    if (channel == null)
                    {
                        // Faults the task when no channel was found; the throw then reaches the
                        // catch, whose TrySetException does nothing because the task is already
                        // faulted.
                        completionSource.TrySetException(new NullReferenceException());
                        throw new NullReferenceException();
                    }

                    // Returning from ConnectAsync does not complete the task; that waits for the
                    // driver's Connected or Unconnected event.
                    await device.ConnectAsync(channel);
                }
                catch (Exception ex)
                {
                    CancelDeviceScan();
                    // Every failure in the lookup or connect, cancellation included, ends as a
                    // fault on the captured source.
                    completionSource.TrySetException(ex);
                }
            });
        }

        /// <summary>
        /// Returns true when either the address or the name passes, each test applying only when
        /// its compare method is not Either; with the filter built in GetChannel, an item whose
        /// address passes ValidateAddress against the id under Exactly matches.
        /// </summary>
        private bool Validate(ChannelFilter filter, string name, string address)
        {
            if (filter.AddressCompareMethod != ChannelFilter.CompareMethod.Either &&
                filter.ValidateAddress(address))
            {
                return true;
            }

            if (filter.AdvertisingCompareMethod != ChannelFilter.CompareMethod.Either &&
                filter.ValidateAdvertising(name))
            {
                return true;
            }

            return false;
        }

        private async Task<DeviceRemoting.Channel.Channel> GetChannel(string id, List<IVirtualDataSource> virtualDataSources, CancellationToken token)
        {
            var filter = new ChannelFilter
            {
                AddressCompareMethod = ChannelFilter.CompareMethod.Exactly,
                AddressFilter = id
            };

            // A device already found by the last scan is wrapped into a channel directly, without
            // asking a manager; the first match wins.
            if (virtualDataSources != null)
            {
                foreach (var item in virtualDataSources)
                {
                    // Entries that are not IBluetoothDataSource are skipped.
                    var bluetoothDevice = item as IBluetoothDataSource;
                    if (bluetoothDevice != null && Validate(filter, bluetoothDevice.Name, bluetoothDevice.Address))
                    {
                        return new DeviceRemoting.Channel.Channel()
                        {
                            Source = bluetoothDevice
                        };
                    }
                }
            }

            // The classic manager is asked first; the TIO manager is asked when there is no
            // classic manager or it finds no channel.
            if (bluetoothClassicManager != null)
            {
                var classicChannel = await bluetoothClassicManager.RequestSpecificChannel(new ChannelFilter
                {
                    AddressCompareMethod = ChannelFilter.CompareMethod.Exactly,
                    AddressFilter = id

                }, token);

                if (classicChannel != null)
                {
                    return classicChannel;
                }
            }


            if (tioManager != null)
            {
                return await tioManager.RequestSpecificChannel(new ChannelFilter
                {
                    AddressCompareMethod = ChannelFilter.CompareMethod.Exactly,
                    AddressFilter = id

                }, token);
            }

            // Reached only when no manager is registered; ConnectDeviceHelper then faults the
            // task.
            return null;
        }


        private void BluetoothClassicDeviceDiscovered(object sender, IBluetoothDataSource device)
        {
            // Classic discoveries are recorded even with no subscriber, unlike TIO discoveries
            // below.
            OnDeviceDiscovered?.Invoke(device);

            scanResult?.Add(device);
        }

        private void BluetoothClassicDeviceDiscoveryFinished(object sender, EventArgs e)
        {
            // The scan ends with the last active manager: if classic finishes while TIO is still
            // scanning, FinishScan waits for TIO's finish event, and the reverse holds in the
            // handler below.
            if (tioManager == null || !tioManager.IsScanning)
            {
                FinishScan();
            }
        }

        private void DeviceDiscoveryFinished(object sender, EventArgs e)
        {
            if (bluetoothClassicManager == null || !bluetoothClassicManager.IsScanning)
            {
                FinishScan();
            }
        }

        private void TerminalIoDeviceDiscovered(object sender, IBluetoothDataSource dataSource)
        {
            // With no subscriber, a TIO discovery is neither raised nor recorded in scanResult.
            if (OnDeviceDiscovered == null)
            {
                return;
            }

            OnDeviceDiscovered(dataSource);
            scanResult?.Add(dataSource);
        }

        /// <summary>
        /// Replaces the stored entry that has the same address with the updated data and raises it
        /// again through OnDeviceDiscovered; OnDeviceUpdated is not raised here.
        /// </summary>
        private void TioManagerOnDeviceUpdated(object sender, IBluetoothDataSource dataSource)
        {
            if (OnDeviceDiscovered == null || scanResult == null)
            {
                return;
            }

            IBluetoothDataSource oldDeviceData = null;
            foreach (var virtualDataSource in scanResult)
            {
                var candidate = virtualDataSource as IBluetoothDataSource;
                if (candidate != null && candidate.Address == dataSource.Address)
                {
                    oldDeviceData = candidate;
                    break;
                }
            }

            if (oldDeviceData != null)
            {
                // Removal happens after the loop, since changing the list during foreach would
                // throw InvalidOperationException.
                scanResult.Remove(oldDeviceData);
            }

            OnDeviceDiscovered(dataSource);
            scanResult?.Add(dataSource);
        }

        private void FinishScan()
        {
            IsScanning = false;
            // Passes the live list, which callers share with any later discoveries until the next
            // ScanForDevices replaces it.
            OnDeviceScanFinished?.Invoke(scanResult);
        }
    }
}
