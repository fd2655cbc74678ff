using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Used to authenticate the connected UNE device.
    /// </summary>
    internal class AuthenticateDeviceCommand : StandardBooleanDeviceCommand
    {
        private readonly Action updateAuthenticationProperty;

        /// <summary>
        /// The callback runs only when authentication succeeds, before the base result is returned.
        /// </summary>
        public AuthenticateDeviceCommand(string command, byte[] parameter, TimeSpan? timeout, CancellationToken cancellationToken, Action updateAuthenticationProperty)
            : base(command, parameter, timeout, cancellationToken)
        {
            this.updateAuthenticationProperty = updateAuthenticationProperty;
        }

        protected override bool OnSuccess(MemoryStream data)
        {
            // Updates the authentication property to indicate the actually state.
            this.updateAuthenticationProperty();

            return base.OnSuccess(data);
        }
    }
}
