// Stand-in for Android's Bluetooth LE GATT types, so that the TIO code compiles. The stand-in's
// radio has no LE link: ConnectGatt answers null, as Android does when it cannot connect.
using System.Collections.Generic;
using Android.Runtime;
using Java.Util;

namespace Android.Bluetooth
{
    public enum GattStatus
    {
        Success = 0,
        InsufficientAuthentication = 5
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connected = 2
    }

    public enum GattWriteType
    {
        NoResponse = 1,
        Default = 2
    }

    public enum GattConnectionPriority
    {
        High = 1
    }

    /// <summary>
    /// No members, unlike Android's property flags such as Read, Write and Notify.
    /// </summary>
    public enum GattProperty
    {
    }

    public enum GattPermission
    {
    }

    public enum BluetoothTransports
    {
        Le = 2
    }

    /// <summary>
    /// Every request below returns false and does nothing, and Services stays empty; Android
    /// returns true when it queues a request and answers through the callback.
    /// </summary>
    public class BluetoothGatt : Java.Lang.Object
    {
        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        public void Close()
        {
        }

        public void Disconnect()
        {
        }

        public bool DiscoverServices() => false;

        public bool RequestConnectionPriority(GattConnectionPriority connectionPriority) => false;

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable) => false;

        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic) => false;

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor) => false;
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
        }

        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
        {
        }

        public virtual void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
        {
        }

        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, [GeneratedEnum] GattStatus status)
        {
        }

        public virtual void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, [GeneratedEnum] GattStatus status)
        {
        }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
        {
        }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        /// <summary>
        /// Never set, so null, unlike Android, where each service has its id.
        /// </summary>
        public UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private byte[] _value;

        /// <summary>
        /// Uuid, Properties and Permissions are never set here, so they keep their defaults.
        /// </summary>
        public UUID Uuid { get; }

        public GattProperty Properties { get; }

        public GattPermission Permissions { get; }

        public GattWriteType WriteType { get; set; }

        public IList<BluetoothGattDescriptor> Descriptors { get; } = new List<BluetoothGattDescriptor>();

        public BluetoothGattDescriptor GetDescriptor(UUID uuid)
        {
            foreach (var descriptor in Descriptors)
            {
                if (descriptor.Uuid.Equals(uuid))
                {
                    return descriptor;
                }
            }
            return null;
        }

        public byte[] GetValue() => _value;

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        public static IList<byte> EnableIndicationValue { get; } = new byte[] { 0x02, 0x00 };

        public static IList<byte> EnableNotificationValue { get; } = new byte[] { 0x01, 0x00 };

        private byte[] _value;

        public UUID Uuid { get; }

        public BluetoothGattCharacteristic Characteristic { get; }

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }
    }
}
