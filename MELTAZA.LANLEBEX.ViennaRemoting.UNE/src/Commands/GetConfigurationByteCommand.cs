/*
 * Runs a caller-chosen command and parameter and returns the first byte of a successful reply as
 * decimal text, so 0x2A becomes "42". An error reply gives an empty string instead of throwing.
 */
using System;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Retrieve 1 byte of data via device command
    /// </summary>
    internal class GetConfigurationByteCommand : ErrorAwareDeviceCommand<string>
    {
        public GetConfigurationByteCommand(string command, byte[] parameter, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = command;
            this.Parameter = parameter;
        }

        protected override string OnSuccess(MemoryStream data)
        {
            var result = new byte[1];
            // If the stream is already at its end, Read fills nothing, and the zero-initialised
            // buffer yields "0".
            data.Read(result, 0, 1);
            return result[0].ToString();
        }

        protected override string OnError(MemoryStream data)
        {
            return string.Empty;
        }
    }
}
