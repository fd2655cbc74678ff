using System.Collections.Generic;
using System.IO;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// Base of every framing. The channel offers each received byte to OnByteReceived and resets
    /// the protocol after Abort or Complete; Send hands a finished frame to the channel's source.
    /// </summary>
    public abstract class Protocol
    {
        /// <summary>
        /// Tells the channel what a byte did: None leaves the stream free, Acquire claims it for
        /// this protocol, Abort drops the frame begun and Complete ends it.
        /// </summary>
        public enum StreamControl
        {
            None,
            Acquire,
            Abort,
            Complete
        }

        public abstract string Name { get; }

        public abstract string Id { get; }

        /// <summary>
        /// Set by the channel when the protocol is added to its collection.
        /// </summary>
        public IChannel Parent { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Items of a received and of a sent frame, in frame order.
        /// </summary>
        public List<BufferProtocolItem> ItemsIn { get; } = new List<BufferProtocolItem>();

        public List<BufferProtocolItem> ItemsOut { get; } = new List<BufferProtocolItem>();

        public long IncomingByteCount { get; set; }

        public long IncomingProtocolCount { get; set; }

        public long IncomingProtocolErrorCount { get; set; }

        public long IncomingPayloadBytesCount { get; set; }

        public long OutgoingPayloadBytesCount { get; set; }

        protected object ProtocolLocker { get; } = new object();

        public abstract StreamControl OnByteReceived(IVirtualDataSource sender, byte data);

        /// <summary>
        /// Empties every receiving item, so the next byte starts a new frame.
        /// </summary>
        public virtual void ResetReceiving()
        {
            foreach (var item in ItemsIn)
            {
                item?.Reset();
            }
        }

        /// <summary>
        /// Writes the whole stream, whatever its position, to the source of the parent channel.
        /// Without a channel or source nothing is sent.
        /// </summary>
        public virtual void Send(MemoryStream data)
        {
            var bytes = data.ToArray();
            Parent?.Source?.SendBytes(bytes, (uint)bytes.Length);
        }

        public virtual void Send(string data)
        {
            Send(new MemoryStream(AsciiEncoding.GetBytes(data)));
        }
    }
}
