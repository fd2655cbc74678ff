#if DEVICE_CLIENT_X4
using Evvodor.Lanlebex.DeviceRemoting.Authentication;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evvodor.Lanlebex.Commanding.MPK.BaseDevice
{
    using AuthenticationCommand = SimpleAuthenticationCommand;

    public class SimpleAuthenticator : IAuthenticator, IDisposable
    {
        private readonly AuthenticatingDevice _parentDevice;

        public SimpleAuthenticator(AuthenticatingDevice parentDevice)
        {
            _parentDevice = parentDevice ?? throw new NotSupportedException("The SimpleAuthenticator needs a valid instance of an authenticating device");
            _parentDevice.DeviceConnectionStateChanged += ParentDevice_DeviceConnectionStateChanged;
        }

        public async Task<AuthenticationResult> AuthenticateAsync(byte[] key, bool isToken = false, int millisecondsTimeout = 3000)
        {
            Authenticated = false;
            var resultTcs = new TaskCompletionSource<AuthenticationResult>();

            if (_parentDevice.DeviceConnectionState != Lanlebex.DeviceRemoting.VirtualDevice.DeviceConnectionState.Connecting
                && _parentDevice.DeviceConnectionState != Lanlebex.DeviceRemoting.VirtualDevice.DeviceConnectionState.Connected)
            {
                resultTcs.TrySetResult(new AuthenticationResult { Result = AuthenticationResultType.DeviceNotReady });
                return await resultTcs.Task;
            }

            AuthenticatingDevice.AuthenticationProtocolReceivedEventHandler protocolReceivedHandler = null;
            protocolReceivedHandler = (sender, authenticationProtocolEvent) =>
            {
                _parentDevice.AuthenticationProtocolReceived -= protocolReceivedHandler;

                if (authenticationProtocolEvent.Command == null
                    || authenticationProtocolEvent.Command.AuthenticationFailed)
                {
                    if (authenticationProtocolEvent.Command is AuthenticationCommand command
                        && command.CommandType == SimpleAuthenticationCommandType.LogoutResponse)
                    {
                        resultTcs.TrySetResult(new AuthenticationResult { Result = AuthenticationResultType.NotLoggedOut });
                    }
                    else
                    {
                        resultTcs.TrySetResult(new AuthenticationResult { Result = AuthenticationResultType.AuthenticationFailed });
                    }

                    return;
                }

                Authenticated = true;
                resultTcs.TrySetResult(new AuthenticationResult { Token = authenticationProtocolEvent.Command.Key, Result = AuthenticationResultType.Success });

            };
            _parentDevice.AuthenticationProtocolReceived += protocolReceivedHandler;

            var timeoutTokenSource = new CancellationTokenSource(millisecondsTimeout);
            timeoutTokenSource.Token.Register(() =>
            {
                _parentDevice.AuthenticationProtocolReceived -= protocolReceivedHandler;
                resultTcs.TrySetResult(new AuthenticationResult { Result = AuthenticationResultType.Timeout });
            });

            if (isToken)
            {
                _parentDevice.SendCommand(SimpleAuthenticationCommandType.LoginRequestWithToken, key);
            }
            else
            {
                _parentDevice.SendCommand(SimpleAuthenticationCommandType.LoginRequestWithPayload, key);
            }


            return await resultTcs.Task;
        }

        public bool Authenticated { get; private set; }

        public void Dispose()
        {
            _parentDevice.DeviceConnectionStateChanged -= ParentDevice_DeviceConnectionStateChanged;
        }

        private void ParentDevice_DeviceConnectionStateChanged(Lanlebex.DeviceRemoting.VirtualDevice.VirtualDevice sender, Lanlebex.DeviceRemoting.VirtualDevice.DeviceConnectionState state)
        {
            if (state != Lanlebex.DeviceRemoting.VirtualDevice.DeviceConnectionState.Disconnected)
            {
                return;
            }

            Authenticated = false;
        }
    }
}
#endif
