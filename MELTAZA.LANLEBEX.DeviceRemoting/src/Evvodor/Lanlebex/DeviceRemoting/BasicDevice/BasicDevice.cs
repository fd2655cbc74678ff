/*
 * Registers a BasicProtocol on the channel and sends commands through the protocol keyed
 * "BASICPROTOCOL". Sending returns false, without sending, when no channel is attached. Received
 * events run through this class's OnProtocolReceived first, which raises BasicProtocolReceived for
 * basic events and then calls the authenticating device's handler. Because
 * AuthenticationProtocolEvent derives from BasicProtocolEvent, an authentication event raises
 * BasicProtocolReceived first and AuthenticationProtocolReceived second.
 */
using Evvodor.Lanlebex.DeviceRemoting.Authentication;
using Evvodor.Lanlebex.DeviceRemoting.BasicDevice;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.BasicProtocol;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.StreamProtocol;
using System;
using System.IO;

namespace Evvodor.Lanlebex.DeviceRemoting.BasicDevice {

	public class BasicDevice : AuthenticatingDevice {

		public delegate void ProtocolReceivedEventHandler(object sender, BasicProtocolEvent ev);

		public event ProtocolReceivedEventHandler BasicProtocolReceived;

		public override void InitializeProtocols(Channel.Channel channel) {

			channel.Protocols.Add(new BasicProtocol());
		}

		/// <summary>
		/// Routes through SendCommand(BasicCommand) so the null-channel check applies; its
		/// true/false result is dropped because this override returns void.
		/// </summary>
		public override void SendCommand(SimpleAuthenticationCommandType authenticatingType, byte[] key) {

			SendCommand(new SimpleAuthenticationCommand(authenticatingType, key));
		}

		[Obsolete("Uses BasicCommand, which is obsolete. Please use the unified evvodor protocol commands such as NetworkLayerCommand or ApplicationLayerCommand")]
		public bool SendCommand(byte command, MemoryStream payload) {

			return SendCommand(new BasicCommand(command, payload));
		}

		[Obsolete("BasicCommand is obsolete. Please use the unified evvodor protocol commands such as NetworkLayerCommand or ApplicationLayerCommand")]
		public bool SendCommand(BasicCommand basicCommand) {

			if (Channel == null) {

				return false;
			}

			((BasicProtocol)Channel.Protocols["BASICPROTOCOL"]).Send(basicCommand);

			return true;
		}

		public bool SendCommandPayload(ICommandPayload payload) {

			if (Channel == null) {

				return false;
			}

			((BasicProtocol)Channel.Protocols["BASICPROTOCOL"]).Send(payload.GetPayload());

			return true;
		}

		protected virtual void OnBasicProtocolReceived(BasicProtocolEvent ev) {

			BasicProtocolReceived?.Invoke(this, ev);
		}

		protected override bool OnProtocolReceived(ProtocolEvent ev) {

			if (ev is BasicProtocolEvent basicProtocolEvent) {

				OnBasicProtocolReceived(basicProtocolEvent);
			}

			return base.OnProtocolReceived(ev);
		}
	}
}
