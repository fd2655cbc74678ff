/*
 * Carries an authentication reply. The constructor passes null to the base class as the buffer and
 * instead parses the given buffer into a SimpleAuthenticationCommand, which it exposes as Command.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Authentication
{
    using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

    public class AuthenticationProtocolEvent : BasicProtocolEvent
    {
        #region Constructors

        public AuthenticationProtocolEvent(IChannel channel, Protocol protocol, BufferProtocolItem buffer)
            : base(channel, protocol, null)
        {
            // Parsing happens during construction, so a buffer shorter than two bytes throws here.
            this.Command = new SimpleAuthenticationCommand(buffer);
        }

        #endregion

        #region Properties
        
        public SimpleAuthenticationCommand Command { get; set; }

        #endregion
    }
}
