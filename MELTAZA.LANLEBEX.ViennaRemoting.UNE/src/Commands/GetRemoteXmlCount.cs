using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Parser;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command to received the count of remote control XML files.
    /// </summary>
    internal class GetRemoteXmlCount : ErrorAwareDeviceCommand<int>
    {
        public GetRemoteXmlCount(TimeSpan? timeout, CancellationToken cancellationToken) 
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.ReadXml12;
            // The parameter asks for the XML file with the counts; the count is parsed from it as
            // an integer, and a value that is not a number throws.
            Parameter = new byte[]
            {
                // Indicates to return an xml file with a count of remote pictures, etc.
                0x01,
                0x00,
                0x00
            };
        }

        protected override int OnSuccess(MemoryStream data)
        {
            // Only the bytes after the current position are read.
            var size = (data.Length - data.Position);
            var bytes = new byte[size];
            data.Read(bytes, 0, (int) size);

            return int.Parse(XmlParser.ParseRemoteFileCount(bytes));
        }

        protected override int OnError(MemoryStream data)
        {
            throw new CommandException(nameof(GetRemoteXmlCount));
        }
    }
}
