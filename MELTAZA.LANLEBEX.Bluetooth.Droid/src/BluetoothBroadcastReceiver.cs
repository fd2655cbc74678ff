/*
 * Turns system Bluetooth broadcasts into C# events: adapter on/off changes, bond state changes,
 * devices found during discovery, and the end of discovery. The constructor builds one intent
 * filter, and RegisterReceiver attaches it to the application context rather than to an activity.
 * Nothing arrives until RegisterReceiver has run. OnReceive dispatches on the action string.
 * Adapter and bond states are converted to the library's enums through BluetoothExtensions before
 * the events are raised.
 */
using Android.Bluetooth;
using Android.Content;
using Android.App;
using MELTAZA.LANLEBEX.Bluetooth.Droid.Classic;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.Core.Trace;
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    internal sealed class BluetoothBroadcastReceiver : BroadcastReceiver
    {
        private readonly IntentFilter broadcastFilter;

        private readonly ITrace trace;

        internal BluetoothBroadcastReceiver()
        {
            // trace is null when the container is null, so every log call goes through ?. and
            // logging is silently skipped.
            trace = Core.DIProvider.Container?.Resolve<ITrace>();

            //set intent filters
            broadcastFilter = new IntentFilter(BluetoothDevice.ActionBondStateChanged);
            // All actions go into one filter so that a single RegisterReceiver call covers every
            // broadcast handled below.
            broadcastFilter.AddAction(BluetoothAdapter.ActionStateChanged);
            broadcastFilter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            broadcastFilter.AddAction(BluetoothDevice.ActionFound);
            broadcastFilter.AddAction(BluetoothDevice.ActionPairingRequest);
        }

        internal event EventHandler<BluetoothStateChangedEventArgs> BluetoothAdapterStateChanged;
        internal event EventHandler<DeviceBondStateChangedEventArgs> DeviceBondingStateChanged;
        internal event DeviceDiscoveredEventHandler DeviceDiscovered;
        internal event EventHandler DeviceDiscoveryFinished;

        /// <summary>
        /// Tracks whether the receiver is attached, so repeated register or unregister calls become
        /// no-ops instead of hitting Android twice.
        /// </summary>
        internal bool IsRegistered { get; private set; }

        public override void OnReceive(Context context, Intent intent)
        {
            string action = intent.Action;

            if (action == BluetoothDevice.ActionFound)
            {
                // The device extra is passed on as read, so subscribers may receive null if the
                // broadcast lacks it.
                BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                OnDeviceDiscovered(device);
            }
            else if (action == BluetoothAdapter.ActionDiscoveryFinished)
            {
                OnDeviceDiscoveryFinished();
            }
            else if (action == BluetoothDevice.ActionBondStateChanged)
            {
                BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                // Missing extras default to -1. Bond has no such member, so ToBluetoothBondState
                // later maps it to Unknown.
                int newState = intent.GetIntExtra(BluetoothDevice.ExtraBondState, -1);
                int oldState = intent.GetIntExtra(BluetoothDevice.ExtraPreviousBondState, -1);

                trace?.LogInfo($"Bond state of {device?.Name} {device?.Address} changed from {oldState} to {newState}");

                OnBondingStateChanged(device, (Bond)oldState, (Bond)newState);
            }
            else if (action == BluetoothAdapter.ActionStateChanged)
            {
                // A missing state extra gives -1, which becomes Unknown.
                // BluetoothAdapterService_Droid records that state but raises no event for it.
                int state = intent.GetIntExtra(BluetoothAdapter.ExtraState, -1);
                OnStateChanged((State)state);
            }
        }

        internal void RegisterReceiver()
        {
            if (!IsRegistered)
            {
                // Registration is tied to the application context, so it outlives any single
                // activity until UnregisterReceiver is called.
                Application.Context.RegisterReceiver(this, broadcastFilter);
                IsRegistered = true;
            }
        }

        internal void UnregisterReceiver()
        {
            if (IsRegistered)
            {
                Application.Context.UnregisterReceiver(this);
                IsRegistered = false;
            }
        }

        private void OnBondingStateChanged(BluetoothDevice device, Bond oldState, Bond newState)
        {
            // The raw device is wrapped in SppDataSource_Droid, and both bond states are converted
            // before subscribers see them.
            DeviceBondingStateChanged?.Invoke(this,
                new DeviceBondStateChangedEventArgs(new SppDataSource_Droid(device),
                    oldState.ToBluetoothBondState(),
                    newState.ToBluetoothBondState()));
        }

        private void OnDeviceDiscovered(BluetoothDevice device)
        {
            DeviceDiscovered?.Invoke(this, device);
        }

        private void OnDeviceDiscoveryFinished()
        {
            DeviceDiscoveryFinished?.Invoke(this, EventArgs.Empty);
        }

        private void OnStateChanged(State state)
        {
            BluetoothAdapterStateChanged?.Invoke(this, new BluetoothStateChangedEventArgs(state.ToBluetoothAdapterState()));
        }
    }
}
