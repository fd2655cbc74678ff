/*
 * Declares the contract of a remotely controlled device: connecting and disconnecting over a
 * channel, sending string or byte commands, simple authentication by PIN or token, alive checking
 * with configurable intervals, and a parent/sub-device hierarchy. Callers observe changes through
 * four events covering authentication protocols, connection state, property changes and Vienna
 * protocol messages.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Evvodor.Lanlebex.DeviceRemoting.Authentication;
using Evvodor.Lanlebex.DeviceRemoting.Channel;
using Evvodor.Lanlebex.DeviceRemoting.ChannelContainer;
using Evvodor.Lanlebex.DeviceRemoting.VirtualDevice;

namespace Evvodor.Lanlebex.DeviceRemoting.ViennaRemoting {
	public interface IViennaDevice {
		event AuthenticatingDevice.AuthenticationProtocolReceivedEventHandler AuthenticationProtocolReceived;

		event VirtualDevice.DeviceConnectionStateChangedEventHandler
			DeviceConnectionStateChanged;

		event PropertyChangedEventHandler PropertyChanged;
		event ViennaDevice.ProtocolEventReceivedDelegate ViennaProtocolReceived;

		TimeSpan
			AliveTimeoutInterval {
			get; set; }

		IAuthenticator
			Authenticator { get; set; }

		bool
			AutoDeviceTimeoutDetection { get; set; }

		bool
			AutoLinkChannel { get; set; }

		IChannel
			Channel { get; }

		ChannelContainer.ChannelContainer ChannelContainer {
			get; set;
		}

		/// <summary>
		/// Takes None, WhenNeeded or Continous from the CheckAliveMethod enum.
		/// </summary>
		CheckAliveMethod
			CheckAliveMethod { get; set; }

		bool Connected { get; }

		Channel.Channel DedicatedChannel {
			get;
		}

		/// <summary>
		/// Readable and writable; per the enum, only Connected means full communication.
		/// </summary>
		DeviceConnectionState DeviceConnectionState {
			get; set;
		}

		int FailedSimpleAuthentications { get; }

		bool IsSimpleAuthenticated { get; }

		bool IsSubDevice { get; set; }

		VirtualDevice.VirtualDevice ParentDevice {
			get;
			set;
		}

		TimeSpan
			SendAliveInterval { get; set; }

		VirtualSubDeviceCollection
			SubDevices { get; }

		bool
			SupportsSimpleAuthentication { get; set; }

		/// <summary>
		/// The channel argument defaults to null, so callers may connect without passing one.
		/// </summary>
		Task ConnectAsync(Channel.Channel channel = null);

		Task DisconnectAsync();

		void InitializeProtocols(
			Channel.Channel channel);

		bool SendCommand(
			string cmd);

		bool SendCommand(string cmd,
			byte[] parameter);

		/// <summary>
		/// Unlike the string-command overloads, the authentication overloads report no success
		/// value.
		/// </summary>
		void SendCommand(SimpleAuthenticationCommandType authenticatingType,
			string key);

		void SendCommand(SimpleAuthenticationCommandType authenticatingType,
			byte[] key);

		Task<AuthenticationResult> SendPinAsync(string key);

		Task<AuthenticationResult> SendTokenAsync(byte[] token);
	}
}
