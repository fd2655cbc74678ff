using System;
using System.IO;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// One received frame. Data holds a copy of the buffer item's bytes, because the protocol
    /// reuses the item for the next frame before the event is raised; it is null without a buffer.
    /// </summary>
    public class ProtocolEvent : IDisposable
    {
        public ProtocolEvent(IChannel channel, Protocol protocol, BufferProtocolItem buffer)
        {
            this.Channel = channel;
            this.Protocol = protocol;
            if (buffer != null)
            {
                this.Data = new MemoryStream(buffer.Bytes);
            }
        }

        public IChannel Channel { get; }

        public Protocol Protocol { get; }

        public MemoryStream Data { get; }

        public void Dispose()
        {
            this.Data?.Dispose();
        }
    }
}
