/*
 * Plain event for a received basic-protocol frame. It passes the channel, protocol and body buffer
 * straight to ProtocolEvent and adds nothing.
 */
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol
{
    public class BasicProtocolEvent : ProtocolEvent
    {
        public BasicProtocolEvent(IChannel channel, Protocol protocol, BufferProtocolItem buffer)
            : base(channel, protocol, buffer)
        {}
    }
}
