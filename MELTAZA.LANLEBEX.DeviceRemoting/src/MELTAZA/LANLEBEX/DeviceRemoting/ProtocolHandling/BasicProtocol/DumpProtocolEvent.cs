/*
 * Event for a frame whose body starts with the dump code. It keeps its own copy of the body bytes
 * and passes null to the base instead of the shared buffer item.
 */
using System;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol
{
    public class DumpProtocolEvent : BasicProtocolEvent
    {
        private byte[] data;

        public DumpProtocolEvent(IChannel channel,
            Protocol protocol,
            BufferProtocolItem buffer)
            : base(channel, protocol,null)
        {
            // Copies exactly buffer.Length bytes, so the data stays intact when the protocol
            // reuses the same buffer item for the next frame.
            int len = buffer.Length;
            var copy = new byte[len];
            Array.Copy(buffer.Bytes, copy, len);
            this.data = copy;
        }

        public DumpProtocolEvent(Channel.Channel channel,
            Protocol protocol,
            BufferProtocolItem buffer, int iCmd)
            : base(channel, protocol, null)
        {
            int len = buffer.Length;
            var copy = new byte[len];
            Array.Copy(buffer.Bytes, copy, len);
            this.data = copy;
        }

        public byte[] Data => data;
    }
}
