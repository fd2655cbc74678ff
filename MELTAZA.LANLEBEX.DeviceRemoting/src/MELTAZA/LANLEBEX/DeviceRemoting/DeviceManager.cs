/*
 * Keeps a list of virtual devices and runs bulk connect, disconnect and restart over them, exposed
 * as cached commands for binding. Devices are added and removed only through AddDevice and
 * RemoveDevice, which also hook each device's connection-state event. When one device reports
 * Connected and every listed device is connected, the channel container is told to stop the
 * channels no device has accepted. Dispose disconnects all devices in parallel and waits for them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.Annotations;
using MELTAZA.LANLEBEX.DeviceRemoting.ChannelContainer;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using GalaSoft.MvvmLight.Command;

namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    public class DeviceManager : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing list that the read-only Devices wraps, so bound views see additions and removals
        /// but cannot edit it.
        /// </summary>
        private readonly ObservableCollection<VirtualDevice.VirtualDevice> devices;

        private RelayCommand restartAllDevicesCommand;
        private RelayCommand startAllDevicesCommand;
        private RelayCommand stopAllDevicesCommand;

        public DeviceManager()
        {
            devices = new ObservableCollection<VirtualDevice.VirtualDevice>();
            Devices = new ReadOnlyObservableCollection<VirtualDevice.VirtualDevice>(devices);
        }

        private ChannelContainer.ChannelContainer channelContainer;

        public ChannelContainer.ChannelContainer ChannelContainer
        {
            get { return channelContainer; }
            set
            {
                channelContainer = value;
                OnPropertyChanged();
            }
        }

        public ReadOnlyObservableCollection<VirtualDevice.VirtualDevice> Devices { get; }

        public RelayCommand RestartAllDevicesCommand
        {
            get
            {
                // Created on first read and cached, so every read returns the same command;
                // executing it starts the async work without waiting for it to finish.
                return restartAllDevicesCommand ?? (restartAllDevicesCommand = new RelayCommand(
                    async () => { await RestartAllDevicesAsync(); }));
            }
        }

        public RelayCommand StartAllDevicesCommand
        {
            get
            {
                return startAllDevicesCommand ?? (startAllDevicesCommand = new RelayCommand(
                    async () => { await StartAllDevicesAsync(); }));
            }
        }

        public RelayCommand StopAllDevicesCommand
        {
            get
            {
                return stopAllDevicesCommand ?? (stopAllDevicesCommand = new RelayCommand(
                    async () => { await StopAllDevices(); }));
            }
        }

        /// <summary>
        /// Adding the same device twice lists it twice and attaches the state handler twice.
        /// </summary>
        public void AddDevice(VirtualDevice.VirtualDevice device)
        {
            devices.Add(device);
            device.DeviceConnectionStateChanged += Device_DeviceConnectionStateChanged;
        }

        public void RemoveDevice(VirtualDevice.VirtualDevice device)
        {
            devices.Remove(device);
            // Removing a handler that was never attached has no effect, so removing an unlisted
            // device only leaves the list unchanged.
            device.DeviceConnectionStateChanged -= Device_DeviceConnectionStateChanged;
        }

        /// <summary>
        /// The sender's state is stored before this event fires, so it already counts as connected.
        /// Example: with three devices, two already Connected, the third connecting triggers
        /// StopAllUnAcceptedChannels. Any state other than Connected returns at the first line.
        /// </summary>
        private void Device_DeviceConnectionStateChanged(VirtualDevice.VirtualDevice sender, DeviceConnectionState state)
        {
            if (state != DeviceConnectionState.Connected) return;
            var allDevicesAreConnected = true;
            foreach (var virtualDevice in devices)
            {
                if (!virtualDevice.Connected)
                {
                    allDevicesAreConnected = false;
                    break;
                }
            }
            if (allDevicesAreConnected)
            {
                this.ChannelContainer.StopAllUnAcceptedChannels();
            }
        }

        /// <summary>
        /// Devices are handled one at a time, each disconnected and then reconnected on its
        /// DedicatedChannel. A null DedicatedChannel makes ConnectAsync subscribe to the
        /// container's unused channels. The list must not change while the loop waits, or its
        /// enumerator throws.
        /// </summary>
        public async Task RestartAllDevicesAsync()
        {
            foreach (var virtualDevice in devices)
            {
                await virtualDevice.DisconnectAsync();
                await virtualDevice.ConnectAsync(virtualDevice.DedicatedChannel);
            }
        }

        public async Task StartAllDevicesAsync()
        {
            foreach (var virtualDevice in devices)
            {
                await virtualDevice.ConnectAsync(virtualDevice.DedicatedChannel);
            }
        }

        /// <summary>
        /// Sequential like StartAllDevicesAsync; each device finishes disconnecting before the next
        /// begins.
        /// </summary>
        public async Task StopAllDevices()
        {
            foreach (var virtualDevice in devices)
            {
                await virtualDevice.DisconnectAsync();
            }
        }

        public void Dispose()
        {
            var tasks = new List<Task>();
            foreach (var virtualDevice in devices)
            {
                tasks.Add(virtualDevice.DisconnectAsync());
                virtualDevice.DeviceConnectionStateChanged -= Device_DeviceConnectionStateChanged;
            }
            // All disconnects run together and the caller blocks until every one completes;
            // GetResult rethrows the first failure. Devices stay in the list, and only their
            // handlers are removed.
            Task.WhenAll(tasks).GetAwaiter().GetResult();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
