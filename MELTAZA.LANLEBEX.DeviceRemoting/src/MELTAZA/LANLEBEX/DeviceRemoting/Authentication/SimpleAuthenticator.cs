/*
 * Authenticates a connected or connecting AuthenticatingDevice by sending a key or token and
 * waiting for the device's next authentication reply. Authenticate attaches a one-shot handler to
 * AuthenticationProtocolReceived before sending. That handler completes a TaskCompletionSource
 * with Success and the returned key as the token, with AddressNotResolvable, or with Failed.
 * Authenticated becomes true after the first successful reply and is not reset here.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Authentication
{
    using System.Text;
    using System.Threading.Tasks;

    using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;

    public class SimpleAuthenticator : IAuthenticator
    {
        #region Fields

        private readonly AuthenticatingDevice parentDevice;

        private const int MAX_KEY_LENGTH = 10;

        #endregion

        public bool Authenticated { get; private set; }

        #region Constructors

        public SimpleAuthenticator(AuthenticatingDevice parentDevice)
        {
            this.parentDevice = parentDevice;
        }

        #endregion

        public Task<AuthenticationResult> Authenticate(string key, bool isToken = false)
        {
            return Authenticate(Encoding.UTF8.GetBytes(key), isToken);
        }

        public Task<AuthenticationResult> Authenticate(byte[] key, bool isToken = false)
        {
           
            TaskCompletionSource<AuthenticationResult> tcs = new TaskCompletionSource<AuthenticationResult>();

            // Any other connection state completes the task at once with DeviceInWrongState and
            // sends nothing.
            if (this.parentDevice.DeviceConnectionState != DeviceConnectionState.Connecting && this.parentDevice.DeviceConnectionState != DeviceConnectionState.Connected)
            {
                tcs.TrySetResult(new AuthenticationResult() { Result = AuthenticationResult.AuthenticationResultType.DeviceInWrongState });
                return tcs.Task;
            }
            
            AuthenticatingDevice.AuthenticationProtocolReceivedEventHandler eventHandler = null;
            // The variable is declared null first so the lambda can refer to itself and
            // unsubscribe. The handler removes itself on the first event raised after
            // subscription, so each call consumes one reply.
            eventHandler = (sender, authenticationProtocolEvent) =>
                               {
                                   this.parentDevice.AuthenticationProtocolReceived -= eventHandler;
                                   if (authenticationProtocolEvent.Command == null || authenticationProtocolEvent.Command.AuthenticationFailed)
                                   {
                                       // The null-conditional operator is needed because this
                                       // branch is also entered when Command is null; that case
                                       // ends as Failed.
                                       if (authenticationProtocolEvent.Command?.CommandType == SimpleAuthenticationCommand.SimpleAuthenticationCommandType.AddressNotResolvable)
                                       {
                                           tcs.TrySetResult(new AuthenticationResult { Result = AuthenticationResult.AuthenticationResultType.AddressNotResolvable });
                                           return;
                                       }
                                       tcs.TrySetResult(new AuthenticationResult { Result = AuthenticationResult.AuthenticationResultType.Failed });
                                       return;
                                   }
                                   // The flag is set before the task completes, so code continuing
                                   // after the await already sees Authenticated as true.
                                   this.Authenticated = true;
 // ReSharper disable once PossibleNullReferenceException
                                   tcs.TrySetResult(new AuthenticationResult { Token = authenticationProtocolEvent.Command.Key, Result = AuthenticationResult.AuthenticationResultType.Success });
                               };

            // Subscribing before sending means a reply that arrives immediately is not missed.
            this.parentDevice.AuthenticationProtocolReceived += eventHandler;

            if (isToken)
            {
                this.parentDevice.SendCommand(SimpleAuthenticationCommand.SimpleAuthenticationCommandType.AuthenticateWithToken, key);
            }
            else
            {
                this.parentDevice.SendCommand(SimpleAuthenticationCommand.SimpleAuthenticationCommandType.AuthenticateWithKey, key);
            }

            // No timeout is applied. If no reply arrives, the task stays pending and the handler
            // stays subscribed.
            return tcs.Task;
        }
    }
}
