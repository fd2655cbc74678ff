using System.IO;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.BasicDevice;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting
{
    /// <summary>
    /// Device driven by text commands over the basic protocol: the command's ASCII characters are
    /// the command bytes of the frame and the parameter is its payload, so "bd" with { 6 } goes out
    /// as 62 64 06. The device counts as connected as soon as its channel reports Open.
    /// </summary>
    public class ViennaDevice : BasicDevice.BasicDevice, IViennaDevice
    {
        public delegate void ProtocolEventReceivedDelegate(object sender, ProtocolEvent ev);

        /// <summary>
        /// Raised for every frame of the linked channel, after the authentication handling.
        /// </summary>
        public event ProtocolEventReceivedDelegate ViennaProtocolReceived;

        public ViennaDevice()
        {
            AutoLinkChannel = true;
            Authenticator = new SimpleAuthenticator(this);
        }

        public bool SupportsSimpleAuthentication { get; set; }

        /// <summary>
        /// Counts the PIN and token requests the device refused.
        /// </summary>
        public int FailedSimpleAuthentications { get; private set; }

        public bool IsSimpleAuthenticated => Authenticator != null && Authenticator.Authenticated;

        public bool SendCommand(string cmd)
        {
            return SendCommand(cmd, null);
        }

        /// <summary>
        /// Returns false only when no channel is linked.
        /// </summary>
        public bool SendCommand(string cmd, byte[] parameter)
        {
            return SendCommand(new TextCommand(cmd, parameter));
        }

        /// <summary>
        /// The PIN is sent as its UTF-8 bytes. The task completes when the device answers.
        /// </summary>
        public Task<AuthenticationResult> SendPinAsync(string key)
        {
            return AuthenticateAsync(System.Text.Encoding.UTF8.GetBytes(key), false);
        }

        public Task<AuthenticationResult> SendTokenAsync(byte[] token)
        {
            return AuthenticateAsync(token, true);
        }

        private async Task<AuthenticationResult> AuthenticateAsync(byte[] key, bool isToken)
        {
            var result = await Authenticator.Authenticate(key, isToken);
            if (result.Result == AuthenticationResult.AuthenticationResultType.Failed)
            {
                FailedSimpleAuthentications++;
            }
            return result;
        }

        /// <summary>
        /// Claims every basic protocol frame, so a reply on a channel not yet linked links it.
        /// </summary>
        protected override bool OnProtocolReceived(ProtocolEvent ev)
        {
            base.OnProtocolReceived(ev);
            ViennaProtocolReceived?.Invoke(this, ev);
            return ev is BasicProtocolEvent;
        }

        /// <summary>
        /// A command whose command bytes are the characters of its text, one byte each.
        /// </summary>
        private class TextCommand : BasicCommand
        {
            private readonly byte[] commandBytes;

            public TextCommand(string cmd, byte[] parameter)
            {
                commandBytes = AsciiEncoding.GetBytes(cmd);
                Payload = parameter == null ? null : new MemoryStream(parameter);
            }

            public override byte[] GetCommandBytes()
            {
                return commandBytes;
            }
        }
    }
}
