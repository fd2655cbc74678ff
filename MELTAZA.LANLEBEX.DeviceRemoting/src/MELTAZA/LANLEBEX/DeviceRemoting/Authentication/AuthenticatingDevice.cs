/*
 * Adds an authentication path to the virtual device. Each received protocol event that is an
 * AuthenticationProtocolEvent is raised through AuthenticationProtocolReceived before the base
 * handler runs. SendCommand wraps a key or token in a SimpleAuthenticationCommand and sends it
 * through the channel protocol registered under "BASICPROTOCOL". SimpleAuthenticator subscribes to
 * the event to pair each reply with its request.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Authentication
{
    using System.Text;

    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol;
    using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;

    public class AuthenticatingDevice : VirtualDevice
    {
        #region Delegates

        public delegate void AuthenticationProtocolReceivedEventHandler(object sender, AuthenticationProtocolEvent protocolEvent);

        #endregion

        #region Events

        public event AuthenticationProtocolReceivedEventHandler AuthenticationProtocolReceived;

        #endregion

        #region Properties

        public IAuthenticator Authenticator { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The authentication event is raised first, and then the base handler still runs. The
        /// event therefore reaches both paths, and the base result is returned unchanged.
        /// </summary>
        protected override bool OnProtocolReceived(ProtocolEvent ev)
        {
            if (ev is AuthenticationProtocolEvent)
            {
                this.OnAuthenticationProtocolReceived((AuthenticationProtocolEvent)ev);
            }
            return base.OnProtocolReceived(ev);
        }

        protected virtual void OnAuthenticationProtocolReceived(AuthenticationProtocolEvent protocolevent)
        {
            this.AuthenticationProtocolReceived?.Invoke(this, protocolevent);
        }

        public virtual void SendCommand(SimpleAuthenticationCommand.SimpleAuthenticationCommandType authenticatingType, string key)
        {
            // The string is encoded as UTF-8 and passed on through a virtual call. A subclass that
            // overrides the byte overload, such as BasicDevice, also changes what this overload
            // sends.
            this.SendCommand(authenticatingType, Encoding.UTF8.GetBytes(key));
        }

        public virtual void SendCommand(SimpleAuthenticationCommand.SimpleAuthenticationCommandType authenticatingType, byte[] key)
        {
            ((BasicProtocol) this.Channel.Protocols["BASICPROTOCOL"]).Send(new SimpleAuthenticationCommand(authenticatingType, key));
        }

        #endregion
    }
}
