// Part of the Bluetooth radio stand-in: one end of an in-memory link between the app's socket
// and a remote device. Bytes written to one end are read from the other; disposing an end closes
// the link, and the other end reads what was sent before, then the end of the stream. The app's
// end reports that end, and any use after its own close, as Android's socket streams do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Bluetooth
{
    internal sealed class LinkStream : Stream
    {
        private readonly Pipe _input;
        private readonly Pipe _output;
        private readonly bool _appEnd;
        private bool _disposed;

        private LinkStream(Pipe input, Pipe output, bool appEnd)
        {
            _input = input;
            _output = output;
            _appEnd = appEnd;
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public static (LinkStream AppEnd, LinkStream DeviceEnd) CreatePair()
        {
            var toDevice = new Pipe();
            var toApp = new Pipe();
            return (new LinkStream(toApp, toDevice, true), new LinkStream(toDevice, toApp, false));
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // A read on the app end after its own Dispose gets 0 at once and throws, even with
            // bytes queued; the device end reads what is queued, then 0.
            var read = _appEnd && _disposed ? 0 : _input.Read(buffer, offset, count);
            if (read == 0 && count > 0 && _appEnd)
            {
                throw new Java.IO.IOException("bt socket closed, read return: -1");
            }
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!_output.Write(buffer, offset, count))
            {
                // The device end throws .NET's IOException, not Java's.
                throw _appEnd ? new Java.IO.IOException("Broken pipe") : (Exception)new IOException("The Bluetooth link is closed.");
            }
        }

        // A pending read must not hold up writes, as Stream's own async methods would.
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
            Task.Run(() => Read(buffer, offset, count), cancellationToken);

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            Write(buffer, offset, count);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing to flush: each write is queued at once.
        /// </summary>
        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            _disposed = true;
            _input.Close();
            _output.Close();
            base.Dispose(disposing);
        }

        private sealed class Pipe
        {
            private readonly Queue<byte> _bytes = new Queue<byte>();
            private bool _closed;

            public int Read(byte[] buffer, int offset, int count)
            {
                lock (_bytes)
                {
                    while (_bytes.Count == 0 && !_closed)
                    {
                        Monitor.Wait(_bytes);
                    }
                    var read = Math.Min(count, _bytes.Count);
                    for (var i = 0; i < read; i++)
                    {
                        buffer[offset + i] = _bytes.Dequeue();
                    }
                    return read;
                }
            }

            /// <summary>
            /// The queue has no bound, so a write never waits for the reader.
            /// </summary>
            public bool Write(byte[] buffer, int offset, int count)
            {
                lock (_bytes)
                {
                    if (_closed)
                    {
                        return false;
                    }
                    for (var i = 0; i < count; i++)
                    {
                        _bytes.Enqueue(buffer[offset + i]);
                    }
                    Monitor.PulseAll(_bytes);
                    return true;
                }
            }

            public void Close()
            {
                lock (_bytes)
                {
                    _closed = true;
                    Monitor.PulseAll(_bytes);
                }
            }
        }
    }
}
