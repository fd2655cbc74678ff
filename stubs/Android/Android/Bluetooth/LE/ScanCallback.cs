// Stand-in for Android's Bluetooth LE scanning types, so that the TIO code compiles. The
// stand-in's radio hears no LE advertisers: a scan reports nothing.
using Android.Runtime;

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
        {
        }
    }

    public class ScanResult : Java.Lang.Object
    {
        public BluetoothDevice Device { get; }

        public ScanRecord ScanRecord { get; }

        public int Rssi { get; }
    }

    public class ScanRecord : Java.Lang.Object
    {
        private readonly byte[] _bytes = new byte[0];

        public byte[] GetBytes() => _bytes;
    }

    public class BluetoothLeScanner : Java.Lang.Object
    {
        public void StartScan(ScanCallback callback)
        {
        }

        public void StopScan(ScanCallback callback)
        {
        }
    }
}
