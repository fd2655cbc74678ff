// Stand-in for Android's BluetoothDevice: a remote device in range of the stand-in's radio,
// with its bond state and its serial-port (RFCOMM) sockets.
using System;
using System.IO;
using Android.Content;
using Android.OS;
using Java.Util;

namespace Android.Bluetooth
{
    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }

    public enum BluetoothDeviceType
    {
        Classic = 1,
        Le = 2,
        Dual = 3
    }

    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
        public const string ActionUuid = "android.bluetooth.device.action.UUID";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";
        public const string ExtraUuid = "android.bluetooth.device.extra.UUID";

        internal BluetoothDevice(string name, string address, BluetoothDeviceType type, Action<Stream> acceptLink)
        {
            Name = name;
            Address = address;
            Type = type;
            AcceptLink = acceptLink;
        }

        public string Name { get; }

        public string Address { get; }

        public BluetoothDeviceType Type { get; }

        public Bond BondState { get; internal set; } = Bond.None;

        internal Action<Stream> AcceptLink { get; }

        /// <summary>
        /// Bonding completes before this returns, with no pairing prompt; on Android it runs
        /// asynchronously after true returns.
        /// </summary>
        public bool CreateBond() => BluetoothAdapter.DefaultAdapter.CreateBond(this);

        /// <summary>
        /// The device serves the serial port profile, whatever the service id.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this, true);

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this, false);

        /// <summary>
        /// Always null, and the callback is never called; Android normally returns a BluetoothGatt
        /// and reports through the callback.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport) => null;

        public override string ToString() => Address;
    }
}
