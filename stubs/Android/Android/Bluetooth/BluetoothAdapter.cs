// Stand-in for Android's Bluetooth radio. It knows the remote devices that are put in its range
// with AddRemoteDevice; its state changes, discovery and bonding reach the app as the broadcasts
// Android sends, delivered on the main looper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth.LE;
using Android.Content;
using Android.Util;

namespace Android.Bluetooth
{
    public enum State
    {
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ExtraPreviousState = "android.bluetooth.adapter.extra.PREVIOUS_STATE";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        /// <summary>
        /// Discovery reports one device a step, and finishes one step after the last.
        /// </summary>
        private static readonly TimeSpan DiscoveryStep = TimeSpan.FromMilliseconds(100);

        private readonly object _lock = new object();
        private readonly List<BluetoothDevice> _remoteDevices = new List<BluetoothDevice>();
        private readonly BluetoothLeScanner _leScanner = new BluetoothLeScanner();
        private CancellationTokenSource _discovery;

        private BluetoothAdapter()
        {
        }

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public State State { get; private set; } = State.On;

        public bool IsEnabled => State == State.On;

        public bool IsDiscovering => _discovery != null;

        public BluetoothLeScanner BluetoothLeScanner => IsEnabled ? _leScanner : null;

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                lock (_lock)
                {
                    return _remoteDevices.Where(d => IsEnabled && d.BondState == Bond.Bonded).ToList();
                }
            }
        }

        /// <summary>
        /// Puts a device in range of the radio (replacing one with the same address). A socket
        /// that connects to it hands acceptLink the device's end of the link, on a thread of its
        /// own; the bytes the app writes can be read from that stream, and the bytes written to it
        /// reach the app. Disposing either end closes the link. A null acceptLink refuses
        /// connections.
        /// </summary>
        public BluetoothDevice AddRemoteDevice(string name, string address, Action<Stream> acceptLink, BluetoothDeviceType type = BluetoothDeviceType.Classic)
        {
            var device = new BluetoothDevice(name, address, type, acceptLink);
            lock (_lock)
            {
                _remoteDevices.RemoveAll(d => d.Address == address);
                _remoteDevices.Add(device);
            }
            return device;
        }

        public bool Enable()
        {
            lock (_lock)
            {
                if (State == State.Off)
                {
                    ChangeState(State.TurningOn);
                    ChangeState(State.On);
                }
                return true;
            }
        }

        public bool Disable()
        {
            lock (_lock)
            {
                if (State == State.On)
                {
                    CancelDiscovery();
                    ChangeState(State.TurningOff);
                    ChangeState(State.Off);
                }
                return true;
            }
        }

        public bool StartDiscovery()
        {
            List<BluetoothDevice> devices;
            CancellationTokenSource discovery;
            lock (_lock)
            {
                if (!IsEnabled)
                {
                    return false;
                }
                if (_discovery != null)
                {
                    return true;
                }
                discovery = _discovery = new CancellationTokenSource();
                devices = _remoteDevices.ToList();
            }
            Task.Run(async () =>
            {
                foreach (var device in devices)
                {
                    await Task.Delay(DiscoveryStep);
                    lock (_lock)
                    {
                        if (discovery.IsCancellationRequested)
                        {
                            return;
                        }
                        Application.Context.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, device));
                    }
                }
                await Task.Delay(DiscoveryStep);
                FinishDiscovery(discovery);
            });
            return true;
        }

        /// <summary>
        /// Ends a running discovery, which then broadcasts its end, as on Android.
        /// </summary>
        public bool CancelDiscovery()
        {
            lock (_lock)
            {
                FinishDiscovery(_discovery);
                return IsEnabled;
            }
        }

        internal bool CreateBond(BluetoothDevice device)
        {
            lock (_lock)
            {
                if (!IsEnabled || device.BondState != Bond.None)
                {
                    return false;
                }
                // The stand-in's user accepts the pairing.
                ChangeBondState(device, Bond.Bonding);
                ChangeBondState(device, Bond.Bonded);
                return true;
            }
        }

        /// <summary>
        /// Opens a link to the device, bonding first for a secure socket, as Android's pairing
        /// does; throws as Android's socket does when that fails.
        /// </summary>
        internal LinkStream OpenLink(BluetoothDevice device, bool secure)
        {
            lock (_lock)
            {
                if (!IsEnabled || !_remoteDevices.Contains(device) || device.AcceptLink == null)
                {
                    throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
                }
                if (secure && device.BondState == Bond.None)
                {
                    CreateBond(device);
                }
            }
            var (appEnd, deviceEnd) = LinkStream.CreatePair();
            new Thread(() =>
            {
                try
                {
                    device.AcceptLink(deviceEnd);
                }
                catch (Exception e)
                {
                    Log.Error("BluetoothAdapter", "The device " + device.Address + " failed on its link: " + e);
                    deviceEnd.Dispose();
                }
            }) { IsBackground = true, Name = "bluetooth " + device.Address }.Start();
            return appEnd;
        }

        private void FinishDiscovery(CancellationTokenSource discovery)
        {
            lock (_lock)
            {
                if (discovery == null || discovery != _discovery)
                {
                    return;
                }
                discovery.Cancel();
                _discovery = null;
                Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            }
        }

        private void ChangeState(State state)
        {
            var previous = State;
            State = state;
            Application.Context.SendBroadcast(new Intent(ActionStateChanged).PutExtra(ExtraState, (int)state).PutExtra(ExtraPreviousState, (int)previous));
        }

        private static void ChangeBondState(BluetoothDevice device, Bond state)
        {
            var previous = device.BondState;
            device.BondState = state;
            Application.Context.SendBroadcast(new Intent(BluetoothDevice.ActionBondStateChanged)
                .PutExtra(BluetoothDevice.ExtraDevice, device)
                .PutExtra(BluetoothDevice.ExtraBondState, (int)state)
                .PutExtra(BluetoothDevice.ExtraPreviousBondState, (int)previous));
        }
    }
}
