/*
 * Wraps an incoming buffer as an authentication event: the base event gets null in place of the
 * buffer, and the constructor parses the buffer into Command instead, so the decoded command is
 * the only view of the bytes kept here.
 */
using Evvodor.Lanlebex.DeviceRemoting.BasicDevice;
using Evvodor.Lanlebex.DeviceRemoting.Channel;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.BasicProtocol;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.ProtocolItems;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.StreamProtocol;

namespace Evvodor.Lanlebex.DeviceRemoting.Authentication {
	public class AuthenticationProtocolEvent : BasicProtocolEvent {

		public SimpleAuthenticationCommand Command { get; set; }

		public AuthenticationProtocolEvent(IChannel channel, Protocol protocol, BufferProtocolItem buffer) : base(channel, protocol, null) {

			Command = new SimpleAuthenticationCommand(buffer);
		}
	}
}
