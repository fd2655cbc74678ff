// Stand-in for Android's BluetoothSocket: Connect opens a link to the remote device through the
// radio; its streams carry the bytes and, as Android's do, throw Java.IO.IOException once the
// link is closed from either end.
using System.IO;

namespace Android.Bluetooth
{
    public sealed class BluetoothSocket : Java.Lang.Object
    {
        private readonly BluetoothDevice _device;
        private readonly bool _secure;
        private LinkStream _link;
        private bool _closed;

        internal BluetoothSocket(BluetoothDevice device, bool secure)
        {
            _device = device;
            _secure = secure;
        }

        public Stream InputStream => _link;

        public Stream OutputStream => _link;

        public void Connect()
        {
            if (_closed)
            {
                throw new Java.IO.IOException("socket closed");
            }
            _link = BluetoothAdapter.DefaultAdapter.OpenLink(_device, _secure);
        }

        public void Close()
        {
            _closed = true;
            _link?.Dispose();
        }
    }
}
