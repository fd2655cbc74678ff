/*
 * Defines the contract for a remotely controlled device that is reached over a channel. It covers
 * connecting and disconnecting, either through async methods or bindable commands, and reports
 * progress through DeviceConnectionState and its change event. It sets keep-alive checking through
 * a check method and two intervals. It supports simple authentication by PIN or token, each
 * returning an AuthenticationResult. It sends string commands with optional byte parameters, and
 * it raises events for received protocol messages, authentication messages and property changes.
 */
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ChannelContainer;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting
{
    public interface IViennaDevice
    {
        /// <summary>
        /// The delegate type is nested in the concrete ViennaDevice class, so this contract depends
        /// on that class.
        /// </summary>
        event ViennaDevice.ProtocolEventReceivedDelegate ViennaProtocolReceived;

        #region Authentication related properties

        bool SupportsSimpleAuthentication { get; set; }
        /// <summary>
        /// Only getters are declared, so callers can read the failure count and authenticated flag
        /// but only the implementation changes them.
        /// </summary>
        int FailedSimpleAuthentications { get; }
        bool IsSimpleAuthenticated { get; }

        IAuthenticator Authenticator { get; set; }

        #endregion Authentication related properties

        #region Commands

        /// <summary>
        /// Toggle and connect take the channel as the command parameter, while disconnect needs
        /// none.
        /// </summary>
        RelayCommand<Channel.Channel> ToggleConnectionCommand { get;  }
        RelayCommand<Channel.Channel> ConnectCommand { get;  }
        RelayCommand DisconnectCommand { get;  }

        #endregion Commands

        VirtualDevice.VirtualDevice ParentDevice { get; set; }
        DeviceConnectionState DeviceConnectionState { get; set; }
        bool AutoLinkChannel { get; set; }
        bool IsSubDevice { get; set; }
        VirtualSubDeviceCollection SubDevices { get; }
        CheckAliveMethod CheckAliveMethod { get; set; }
        bool AutoDeviceTimeoutDetection { get; set; }
        bool Connected { get; }
        ChannelContainer.ChannelContainer ChannelContainer { get; set; }
        /// <summary>
        /// Channel is exposed through the IChannel abstraction, while DedicatedChannel gives the
        /// concrete Channel type.
        /// </summary>
        IChannel Channel { get; }
        Channel.Channel DedicatedChannel { get; }
        TimeSpan SendAliveInterval { get; set; }
        TimeSpan AliveTimeoutInterval { get; set; }

        #region methods

        Task<AuthenticationResult> SendPinAsync(string key);
        Task<AuthenticationResult> SendTokenAsync(byte[] token);

        void InitializeProtocols(Channel.Channel channel);

        /// <summary>
        /// The string-command overloads report their outcome as a bool, while the authentication
        /// overloads below return nothing.
        /// </summary>
        bool SendCommand(string cmd);
        bool SendCommand(string cmd, byte[] parameter);

        /// <summary>
        /// The two authentication overloads differ only in whether the key is passed as text or as
        /// raw bytes.
        /// </summary>
        void SendCommand(SimpleAuthenticationCommand.SimpleAuthenticationCommandType authenticatingType, string key);
        void SendCommand(SimpleAuthenticationCommand.SimpleAuthenticationCommandType authenticatingType, byte[] key);
        #endregion methods

        #region events
        event AuthenticatingDevice.AuthenticationProtocolReceivedEventHandler AuthenticationProtocolReceived;
        event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Handlers receive the VirtualDevice sender rather than this interface, per the shared
        /// delegate.
        /// </summary>
        event DeviceConnectionStateChangedEventHandler DeviceConnectionStateChanged;
        #endregion events

        /// <summary>
        /// The channel argument defaults to null, so callers may connect without naming one.
        /// </summary>
        Task ConnectAsync(Channel.Channel channel = null);
        Task DisconnectAsync();
    }
}
