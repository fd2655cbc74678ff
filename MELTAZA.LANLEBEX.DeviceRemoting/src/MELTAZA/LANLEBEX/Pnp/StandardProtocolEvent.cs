/*
 * Carries a completed incoming frame to its channel, adding the command number that
 * StandardProtocol decoded.
 */
namespace MELTAZA.LANLEBEX.Pnp
{
    using DeviceRemoting.Channel;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

    public class StandardProtocolEvent : ProtocolEvent
    {
        public StandardProtocolEvent(IChannel channel, Protocol protocol, BufferProtocolItem buffer, int iCmd)
            : base(channel, protocol, buffer)
        {
            this.Cmd = iCmd;
        }

        /// <summary>
        /// Leaves Cmd at its default of 0.
        /// </summary>
        public StandardProtocolEvent(IChannel channel, Protocol protocol, BufferProtocolItem buffer) : base(channel, protocol, buffer)
        {
        }

        public int Cmd { get; }
    }
}
