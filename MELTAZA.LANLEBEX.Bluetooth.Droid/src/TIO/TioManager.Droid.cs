/*
 * Scans for TIO low-energy peripherals and offers them as TIO data sources. The manager is its own
 * ScanCallback: StartScan hands it to the adapter's low-energy scanner. OnScanResult keeps only
 * results that advertise the TIO service and carry a readable advertisement; it adds each named
 * peripheral to DeviceList once and updates it on later reports. A low-energy scan never ends by
 * itself, so FinishBleScan stops it and raises DeviceDiscoveryFinished. RequestSpecificChannel
 * first tries bonded low-energy and dual-mode devices; otherwise it scans until the filter
 * matches, ScanningDuration passes or the caller cancels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using MELTAZA.LANLEBEX.Bluetooth.TIO;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using static MELTAZA.LANLEBEX.DeviceRemoting.Channel.ChannelFilter;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid.TIO
{
    public class TioManager_Droid : ScanCallback, ITioManager
    {
        private readonly BluetoothAdapter bluetoothAdapter;

        public ObservableCollection<IBluetoothDataSource> DeviceList { get; } =
            new ObservableCollection<IBluetoothDataSource>();

        /// <summary>
        /// Defaults to 60 seconds and serves both as the length of ScanDevicesAsync and as the
        /// timeout of RequestSpecificChannel.
        /// </summary>
        public TimeSpan ScanningDuration { get; set; } = TimeSpan.FromSeconds(60);

        public TioManager_Droid()
        {
            bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
        }

        public event ChannelEventHandler ChannelCollapsed;
        public event ChannelEventHandler ChannelProvided;
        public event BluetoothDataSourceDiscoveredEventHandler DeviceDiscovered;
        public event EventHandler DeviceDiscoveryFinished;
        public event BluetoothDataSourceDiscoveredEventHandler DeviceUpdated;

        public bool IsScanning { get; private set; }

        public void StartScan()
        {
            // Each scan starts from an empty list, so FindExistingPeripheral matches only
            // peripherals seen in the current scan.
            DeviceList.Clear();

            IsScanning = true;

            // If the adapter or its low-energy scanner is null, no scan starts, but IsScanning is
            // still set.
            bluetoothAdapter?.BluetoothLeScanner?.StartScan(this);
        }

        public void StopScan()
        {
            FinishBleScan();
        }

        /// <summary>
        /// A low-energy scan has no end of its own, so it is stopped after ScanningDuration.
        /// </summary>
        public async Task<List<IBluetoothDataSource>> ScanDevicesAsync()
        {
            StartScan();
            await Task.Delay(ScanningDuration);
            StopScan();
            // Returns a copy, so later scans do not change the list the caller holds.
            return DeviceList.ToList();
        }

        /// <summary>
        /// The bonded low-energy and dual-mode devices, as GetChannelFromBondedDevices takes them.
        /// </summary>
        public List<IBluetoothDataSource> BondedDevices =>
            bluetoothAdapter?.BondedDevices?
                .Where(device => device.Type == BluetoothDeviceType.Le || device.Type == BluetoothDeviceType.Dual)
                .Select(device => (IBluetoothDataSource)new TioDataSource_Droid(device))
                .ToList() ?? new List<IBluetoothDataSource>();

        private Channel GetChannelFromBondedDevices(ChannelFilter filter)
        {
            if (bluetoothAdapter != null && bluetoothAdapter.BondedDevices != null)
            {
                foreach (BluetoothDevice device in bluetoothAdapter.BondedDevices)
                {
                    // Classic-only bonded devices are skipped; the first low-energy or dual-mode
                    // device in the adapter's order that passes the filter is used.
                    if (device.Type == BluetoothDeviceType.Le || device.Type == BluetoothDeviceType.Dual)
                    {
                        if (Validate(filter, device.Name, device.Address))
                        {
                            return new Channel
                            {
                                Source = new TioDataSource_Droid(device)
                            };
                        }
                    }
                }
            }

            return null;
        }

        public async Task<Channel> RequestSpecificChannel(ChannelFilter filter, CancellationToken token = default)
        {
            var tcs = new TaskCompletionSource<Channel>();
            // This source cancels itself once ScanningDuration has passed. The linked source
            // cancels when either this source or the caller's token does, which gives one token
            // for both ways the wait can end.
            var autoStopTokenSource = new CancellationTokenSource(ScanningDuration);
            var combinedCts = CancellationTokenSource.CreateLinkedTokenSource(autoStopTokenSource.Token, token);

            try
            {
                var channel = GetChannelFromBondedDevices(filter);

                if (channel != null)
                {
                    tcs.TrySetResult(channel);
                    // A bonded match returns at once, without scanning or registering any
                    // callback.
                    return await tcs.Task;
                }

                BluetoothDataSourceDiscoveredEventHandler discovered = null;

                discovered = (sender, device) =>
                {
                    if (Validate(filter, device.Name, device.Address))
                    {
                        var newChannel = new Channel
                        {
                            Source = device
                        };
                        StopScan();
                        DeviceDiscovered -= discovered;
                        // Disposing the linked source detaches it from the timeout and caller
                        // tokens, so the cancellation callback below does not run after a match.
                        combinedCts.Dispose();
                        tcs.TrySetResult(newChannel);
                    }
                };

                // On timeout or caller cancellation this stops the scan, detaches the handler and
                // resolves null unless a match came first; a token that is already cancelled runs
                // it at once.
                combinedCts.Token.Register(() =>
                {
                    StopScan();
                    DeviceDiscovered -= discovered;
                    if (!tcs.Task.IsCompleted)
                    {
                        tcs.TrySetResult(null);
                    }

                    combinedCts.Dispose();
                });

                // The handler is attached before the scan starts, so the earliest results are
                // seen.
                DeviceDiscovered += discovered;

                StartScan();
            }
            catch (Exception e)
            {
                // Any exception during setup ends the request with a null channel instead of a
                // faulted task.
                OBTrace.LogLine("Unhandled exception: " + e.ToString());
                tcs.TrySetResult(null);
            }


            return await tcs.Task;
        }

        public void Start()
        {
            throw new NotImplementedException();
        }


        public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
            var device = result.Device;

            // check if peripheral is a TIO device
            BleScanRecord scanRecord = BleScanRecord.CreateFromRecordData(result.ScanRecord?.GetBytes());
            // Results whose scan record lacks the TIO service UUID are dropped before any other
            // work.
            if (!scanRecord.ContainsServiceUuid(TioDataSource_Droid.ServiceUuid))
            {
                // skip further processing
                return;
            }

            OBTrace.LogLine("found TIO peripheral address = " + device?.Address + "; name = " + device?.Name + "; rssi = " + result.Rssi, "BTLE_TIO");

            // read advertisement data
            TioAdvertisement advertisement = TioAdvertisement.CreateFromScanRecord(scanRecord.LocalName,
                scanRecord.ManufacturerSpecificData);
            if (advertisement == null)
            {
                OBTrace.LogError("invalid advertisement", "BTLE_TIO");
                return;
            }

            OBTrace.LogLine("read advertisement = " + advertisement, "BTLE_TIO");

            // Peripherals without a name are neither listed nor updated.
            if (device?.Name != null)
            {
                TioDataSource_Droid existingPeripheral = FindExistingPeripheral(device.Address);

                // A new address adds a data source built with the advertisement. A known address
                // updates that source in place and raises DeviceUpdated instead.
                if (existingPeripheral == null) // new peripheral discovered
                {
                    TioDataSource_Droid newDevice = new TioDataSource_Droid(device, advertisement);
                    DeviceList.Add(newDevice);
                    OnDeviceDiscovered(newDevice);
                }
                else // existing peripheral discovered
                {
                    // update peripheral and advertisement
                    existingPeripheral.UpdatePeripheral(device);
                    existingPeripheral.UpdatePeripheralAdvertisement(advertisement);

                    OnDeviceUpdated(existingPeripheral);
                }
            }

            base.OnScanResult(callbackType, result);
        }

        private TioDataSource_Droid FindExistingPeripheral(string peripheralAddress)
        {
            // Each entry is cast to TioDataSource_Droid; inside this class only OnScanResult adds
            // entries, and it adds only that type.
            foreach (TioDataSource_Droid existingPeripheral in DeviceList)
            {
                if (existingPeripheral.Address.Equals(peripheralAddress))
                {
                    return existingPeripheral;
                }
            }

            return null;
        }

        private void FinishBleScan()
        {
            // The IsScanning guard makes repeated StopScan calls raise DeviceDiscoveryFinished
            // only once per scan.
            if (IsScanning)
            {
                bluetoothAdapter?.BluetoothLeScanner?.StopScan(this);
                IsScanning = false;
                OnDeviceDiscoveryFinished();
            }
        }

        private void OnDeviceDiscovered(IBluetoothDataSource device)
        {
            DeviceDiscovered?.Invoke(this, device);
        }

        private void OnDeviceDiscoveryFinished()
        {
            DeviceDiscoveryFinished?.Invoke(this, EventArgs.Empty);
        }

        private void OnDeviceUpdated(IBluetoothDataSource device)
        {
            DeviceUpdated?.Invoke(this, device);
        }

        private bool Validate(ChannelFilter filter, string name, string address)
        {
            // Either an enabled address check or an enabled name check that passes is enough; when
            // both compare methods are None, nothing matches.
            if (filter.AddressCompareMethod != CompareMethod.None && filter.ValidateAddress(address))
            {
                return true;
            }

            if (filter.AdvertisingCompareMethod != CompareMethod.None && filter.ValidateAdvertising(name))
            {
                return true;
            }

            return false;
        }
    }
}
