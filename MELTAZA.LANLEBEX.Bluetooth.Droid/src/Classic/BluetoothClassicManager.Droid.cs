/*
 * Finds classic Bluetooth devices through the Android adapter's discovery and a broadcast
 * receiver, and offers them as SPP data sources. StartScan clears the listing and starts discovery
 * again. Each report from the receiver goes through BluetoothBroadCastReceiverDeviceDiscovered,
 * which drops low-energy-only devices, lists a named device once per scan by address and reports
 * later name changes through DeviceUpdated. RequestSpecificChannel first searches bonded devices
 * with the channel filter; otherwise it scans and stops on the first match, at the end of
 * discovery, when ScanningDuration passes or on cancellation. It shares the
 * requestSpecificChannelRunning flag with the discovery-finished handler, which restarts discovery
 * while a request is waiting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Classic;
using MELTAZA.LANLEBEX.DeviceRemoting;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using static MELTAZA.LANLEBEX.DeviceRemoting.Channel.ChannelFilter;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.Classic
{

    public class BluetoothClassicManager_Droid : IBluetoothClassicManager
    {
        /// <summary>
        /// Length of the scan in seconds, used for the initial ScanningDuration;
        /// RequestSpecificChannel waits at most this long for a match.
        /// </summary>
        private const int DEFAULT_SCAN_DURATION_FOR_BT_CLASSIC = 30;
        public ObservableCollection<IBluetoothDataSource> DeviceList { get; } = new ObservableCollection<IBluetoothDataSource>();
        public TimeSpan ScanningDuration { get; set; } = TimeSpan.FromSeconds(DEFAULT_SCAN_DURATION_FOR_BT_CLASSIC);
        private readonly BluetoothAdapter btAdapter = BluetoothAdapter.DefaultAdapter;

        private readonly BluetoothBroadcastReceiver broadcastReceiver;
        /// <summary>
        /// Holds the addresses listed in the current scan, so that a device reported again is
        /// treated as an update rather than a new discovery.
        /// </summary>
        private readonly HashSet<string> scanResult = new HashSet<string>();
        private readonly object scanResultLock = new object();
        private readonly object deviceListLock = new object();
        private readonly ITrace trace;
        /// <summary>
        /// True while RequestSpecificChannel is waiting; the discovery-finished handler reads it to
        /// choose between restarting discovery and reporting the end.
        /// </summary>
        private bool requestSpecificChannelRunning;
        private Dictionary<string, IBluetoothDataSource> cachedDevices = new Dictionary<string, IBluetoothDataSource>();


        public BluetoothClassicManager_Droid()
        {
            // The trace comes from the shared container; every call on it uses null-conditional
            // access, so a null result only turns off logging.
            trace = DIProvider.Container.Resolve<ITrace>();
            broadcastReceiver = new BluetoothBroadcastReceiver();
            broadcastReceiver.DeviceDiscoveryFinished += BluetoothBroadCastReceiverDeviceDiscoveryFinished;
            broadcastReceiver.DeviceDiscovered += BluetoothBroadCastReceiverDeviceDiscovered;
        }

        public event ChannelEventHandler ChannelCollapsed;
        public event ChannelEventHandler ChannelProvided;
        public event BluetoothDataSourceDiscoveredEventHandler DeviceDiscovered;
        public event EventHandler DeviceDiscoveryFinished;
        public event BluetoothDataSourceDiscoveredEventHandler DeviceUpdated;

        public void StartScan()
        {
            trace?.LogMethodName();

            // Set first and reset below if the adapter refuses to start discovery, so IsScanning
            // shows whether discovery was started.
            IsScanning = true;
            // Clearing the address set makes every device found in this scan count as new,
            // including devices listed in an earlier scan.
            lock (scanResultLock)
            {
                scanResult.Clear();
            }

            lock (deviceListLock)
            {
                DeviceList.Clear();
            }

            // Discovery already in progress is cancelled so the new one starts fresh; if
            // cancelling fails, that is reported, but the start is still attempted.
            if (this.btAdapter.IsDiscovering)
            {
                if (!this.btAdapter.CancelDiscovery())
                {
                    OnStopScanFailed();
                }
            }

            // Registers the receiver on the first scan only; nothing in this class unregisters it
            // afterwards.
            if (!this.broadcastReceiver.IsRegistered)
            {
                this.broadcastReceiver.RegisterReceiver();
            }

            if (!this.btAdapter.StartDiscovery())
            {
                this.IsScanning = false;
                OnStartScanFailed();
            }
        }

        public void StopScan()
        {
            trace?.LogMethodName();

            // IsScanning is cleared before cancelling, so a discovery-finished report that arrives
            // afterwards is passed on as DeviceDiscoveryFinished instead of restarting discovery.
            this.IsScanning = false;
            if (this.btAdapter.IsDiscovering)
            {
                trace?.LogInfo("this.btAdapter.CancelDiscovery();");
                if (!this.btAdapter.CancelDiscovery())
                {
                    OnStopScanFailed();
                }
            }
        }

        public bool IsScanning { get; private set; }

        public async Task<Channel> RequestSpecificChannel(ChannelFilter filter, CancellationToken token = default)
        {
            // Marks the request as running before anything else, so the discovery-finished handler
            // keeps discovery going for the whole wait.
            this.requestSpecificChannelRunning = true;
            var tcs = new TaskCompletionSource<Channel>();
            // On cancellation the callback detaches both handlers, stops scanning and resolves the
            // result with null; a token that is already cancelled runs it at once inside this
            // call.
            token.Register(() =>
            {
                this.requestSpecificChannelRunning = false;
                this.DeviceDiscovered -= onDeviceDiscovered;
                this.DeviceDiscoveryFinished -= OnDeviceDiscoveryFinished;
                this.StopScan();
                tcs.TrySetResult(null);
            });

            // A bonded device that matches the filter is returned straight away, without scanning.
            var channel = GetChannelFromBondedDevices(filter);

            if (channel != null)
            {
                this.requestSpecificChannelRunning = false;
                tcs.TrySetResult(channel);
                return await tcs.Task;
            }

            // The handlers are attached before StartScan, so no report from the new scan is
            // missed.
            this.DeviceDiscovered += onDeviceDiscovered;
            this.DeviceDiscoveryFinished += OnDeviceDiscoveryFinished;

            this.StartScan();

            try
            {
                // A match or the end of discovery ends the wait early. Cancellation lands here as a
                // caught exception; the cleanup below then runs after the token callback has
                // already resolved the task.
                await await Task.WhenAny(tcs.Task, Task.Delay(ScanningDuration, token));
            }
            catch (TaskCanceledException)
            {
                OBTrace.LogLine("Channel search cancelled");
            }

            this.StopScan();

            // The task is still pending here only when ScanningDuration ran out; the result is
            // then null.
            if (!tcs.Task.IsCompleted)
            {
                tcs.TrySetResult(null);
            }

            // Detaching the handlers keeps them out of later scans, and resetting the flag lets
            // discovery end normally again.
            this.DeviceDiscovered -= onDeviceDiscovered;
            this.DeviceDiscoveryFinished -= OnDeviceDiscoveryFinished;
            this.requestSpecificChannelRunning = false;

            return await tcs.Task;

            // Receives only devices raised by OnDeviceDiscovered, meaning named devices that are
            // not low-energy-only and are seen for the first time in this scan; the first one that
            // passes the filter becomes the channel source.
            void onDeviceDiscovered(object sender, IBluetoothDataSource device)
            {
                if (!Validate(filter, device.Name, device.Address)) return;
                this.DeviceDiscovered -= onDeviceDiscovered;
                this.StopScan();
                this.requestSpecificChannelRunning = false;
                tcs.TrySetResult(new Channel
                {
                    Source = device
                });
            }

            // Runs only when discovery ends while IsScanning or the request flag is false;
            // otherwise the finished handler restarts discovery instead of raising the event.
            void OnDeviceDiscoveryFinished(object sender, EventArgs e)
            {
                if (!tcs.Task.IsCompleted)
                {
                    tcs.TrySetResult(null);
                }

                this.DeviceDiscovered -= onDeviceDiscovered;
                this.DeviceDiscoveryFinished -= OnDeviceDiscoveryFinished;
                this.requestSpecificChannelRunning = false;
            }
        }

        private Channel GetChannelFromBondedDevices(ChannelFilter filter)
        {
            // Bonded devices of every type are checked, and the first one in the adapter's order
            // that passes the filter is used.
            if (btAdapter != null && btAdapter.BondedDevices != null)
            {
                foreach (var device in btAdapter.BondedDevices)
                {
                    if (Validate(filter, device.Name, device.Address))
                    {
                        return new Channel
                        {
                            Source = new SppDataSource_Droid(device)
                            {
                                UseInsecureRfcommSocket = UseInsecureRfcommSocketDefaultSetting
                            }
                        };
                    }
                }
            }

            return null;
        }
        public void Start()
        {
            throw new NotImplementedException();
        }

        private void BluetoothBroadCastReceiverDeviceDiscovered(object sender, BluetoothDevice device)
        {
            // Only pure low-energy devices are skipped; dual-mode devices and devices of unknown
            // type go on.
            if (device.Type == BluetoothDeviceType.Le)
            {
                // This is a BLE device IGNORE IT...
                return;
            }

            var alreadyScanned = false;
            lock (scanResultLock)
            {
                alreadyScanned = scanResult.Contains(item: device.Address);
            }

            // Discovery often reports a device first without a name and again once the name has
            // been resolved; only the named report is listed, and the update path below fills in
            // a changed name on the listed entry.
            if (alreadyScanned)
            {
                lock (deviceListLock)
                {
                    // Addresses are matched by an exact, case-sensitive string comparison.
                    var alreadyDiscoveredAndListed = this.DeviceList.FirstOrDefault(e => e.Address.Equals(device.Address));

                    // Check if device was already discovered and just had an empty name previously
                    if (alreadyDiscoveredAndListed is not null && (alreadyDiscoveredAndListed.Name == null || !alreadyDiscoveredAndListed.Name.Equals(device.Name)))
                    {
                        this.trace?.LogInfo("Updating name from " + alreadyDiscoveredAndListed.Name + " to " + device.Name);
                        alreadyDiscoveredAndListed.Name = device.Name;
                        DeviceUpdated?.Invoke(this, alreadyDiscoveredAndListed);
                    }
                }

                return;
            }

            if (device.Name != null)
            {
                // The address is recorded only with a name, so a nameless first report leaves the
                // named report that follows it to be listed here.
                lock (scanResultLock)
                {
                    scanResult.Add(device.Address);
                }

                var deviceDataSourceDroid = new SppDataSource_Droid(device)
                {
                    UseInsecureRfcommSocket = UseInsecureRfcommSocketDefaultSetting
                };

                // Subscribers get the device before it is added to DeviceList, and a matching
                // RequestSpecificChannel may stop the scan during this call.
                OnDeviceDiscovered(deviceDataSourceDroid);
                lock (deviceListLock)
                {
                    DeviceList.Add(deviceDataSourceDroid);
                }
            }
        }

        private void BluetoothBroadCastReceiverDeviceDiscoveryFinished(object sender, EventArgs e)
        {
            trace?.LogMethodName();

            // While a channel request waits, discovery is restarted each time it ends on its own,
            // so the search lasts for ScanningDuration rather than a single discovery round.
            if (IsScanning && requestSpecificChannelRunning)
            {
                // restart device discovery
                if (!btAdapter.StartDiscovery())
                {
                    OnStartScanFailed();
                }

                return;
            }

            trace?.LogInfo("Finished discovery from broadcast receiver");
            IsScanning = false;
            OnDeviceDiscoveryFinished();
        }

        private void OnDeviceDiscovered(IBluetoothDataSource device)
        {
            // Keeps the first source seen for each address; StartScan does not clear this
            // dictionary.
            if (!cachedDevices.ContainsKey(device.Address))
            {
                cachedDevices.Add(device.Address, device);
            }

            DeviceDiscovered?.Invoke(this, device);
        }

        private void OnDeviceDiscoveryFinished()
        {
            trace?.LogMethodName();

            DeviceDiscoveryFinished?.Invoke(this, EventArgs.Empty);
        }

        private bool Validate(ChannelFilter filter, string name, string address)
        {
            // A check counts only when its compare method is not None, and a match on either the
            // address or the name is enough. For example, a filter with AddressCompareMethod None
            // and a name rule is decided by the name alone, and a filter with both methods set to
            // None matches nothing.
            if (filter.AddressCompareMethod != CompareMethod.None)
            {
                if (filter.ValidateAddress(address))
                {
                    return true;
                }
            }

            if (filter.AdvertisingCompareMethod != CompareMethod.None)
            {
                if (filter.ValidateAdvertising(name))
                {
                    return true;
                }
            }

            return false;
        }


        public event EventHandler StartScanFailed;
        public event EventHandler StopScanFailed;

        public bool UseInsecureRfcommSocketDefaultSetting { get; set; }

        protected virtual void OnStartScanFailed()
        {
            StartScanFailed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnStopScanFailed()
        {
            StopScanFailed?.Invoke(this, EventArgs.Empty);
        }
    }
}
