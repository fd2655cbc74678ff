/*
 * Fetches a raw XML payload from the device. A matching reply yields every byte after the echoed
 * command. An error reply yields an empty array, which callers cannot tell apart from a successful
 * reply with no payload.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command to get XML from device.
    /// </summary>
    class GetXmlDeviceCommand : ErrorAwareDeviceCommand<byte[]>
    {
        public GetXmlDeviceCommand(string command, byte[] parameter, TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            Command = command;
            Parameter = parameter;
        }
        protected override byte[] OnSuccess(MemoryStream data)
        {
            // Position already sits past the matched command bytes, so the length counts only the
            // payload.
            int length = (int)(data.Length - data.Position);
            byte[] readData = new byte[length];
            data.Read(readData, 0, length);
            return readData;
        }
        protected override byte[] OnError(MemoryStream data)
        {
            return new byte[0];
        }
    }
}
