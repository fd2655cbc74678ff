/*
 * Extends the virtual device so it can send simple authentication commands and surface received
 * authentication events. The string overload of SendCommand encodes the key as UTF-8 and passes it
 * to the byte overload. The byte overload wraps the key in a SimpleAuthenticationCommand and sends
 * it through the protocol registered under "BASICPROTOCOL" on the device's channel. Incoming
 * protocol events pass through OnProtocolReceived, which raises AuthenticationProtocolReceived for
 * authentication events and then always defers to the base handler.
 */
using Evvodor.Lanlebex.DeviceRemoting.Authentication;
using Evvodor.Lanlebex.DeviceRemoting.BasicDevice;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.BasicProtocol;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.StreamProtocol;
using Evvodor.Lanlebex.DeviceRemoting.VirtualDevice;
using System;

namespace Evvodor.Lanlebex.DeviceRemoting.Authentication {

	public class AuthenticatingDevice : VirtualDevice.VirtualDevice {

		#region protocol events

		public delegate void AuthenticationProtocolReceivedEventHandler(object sender, AuthenticationProtocolEvent protocolEvent);

		public event AuthenticationProtocolReceivedEventHandler AuthenticationProtocolReceived;

		#endregion protocol events

		#region public properties

		public IAuthenticator Authenticator { get; set; }

		#endregion public properties

		#region public methods

		public virtual void SendCommand(SimpleAuthenticationCommandType authenticatingType, String key) {

			SendCommand(authenticatingType, System.Text.Encoding.UTF8.GetBytes(key));
		}

		/// <summary>
		/// The looked-up protocol is cast to BasicProtocol, so the channel must hold one under that
		/// key; BasicDevice overrides this method to add a null-channel check.
		/// </summary>
		public virtual void SendCommand(SimpleAuthenticationCommandType authenticatingType, byte[] key) {

			((BasicProtocol)Channel.Protocols["BASICPROTOCOL"]).Send(new SimpleAuthenticationCommand(authenticatingType, key));
		}

		protected virtual void OnAuthenticationProtocolReceived(AuthenticationProtocolEvent protocolevent) {

			AuthenticationProtocolReceived?.Invoke(this, protocolevent);
		}

		protected override bool OnProtocolReceived(ProtocolEvent ev) {

			if (ev is AuthenticationProtocolEvent authenticationProtocolEvent) {

				OnAuthenticationProtocolReceived(authenticationProtocolEvent);
			}

			return base.OnProtocolReceived(ev);
		}

		#endregion public methods
	}
}
