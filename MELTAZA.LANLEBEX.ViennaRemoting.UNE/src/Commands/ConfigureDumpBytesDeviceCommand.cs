using System;
using System.Collections.Generic;
using System.IO;

using System.Linq;
using System.Threading;

using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command ID to configure the bytes to dump. 
    /// </summary>
    /// <remarks>
    /// <para> Example Format: di 62 52 00 FF </para>
    /// <para> Bytes to dump: 62, 52 and 00 </para>
    /// <para> EndByte: FF </para >
    /// <para> Default: di FF (only connection data </para >
    /// <para> The device <b>instantly</b> closes the connection after the result (success/error) has been sent.  </para >
    /// </remarks>
    internal class ConfigureDumpBytesDeviceCommand : SimpleCommand<bool>
    {
        public ConfigureDumpBytesDeviceCommand(IEnumerable<byte> parameters, TimeSpan? timeout, CancellationToken cancellationToken)
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.ConfigureDumpBytesCode;
            // The end byte is always appended, so callers pass only the indexes to dump.
            Parameter = parameters.Concat(new [] { CommandCodes.DumpEndByte }).ToArray();
        }

        protected override bool OnProtocolEventReceived(MemoryStream data)
        {
            // Success only when the first reply byte is the ASCII character 'd'.
            return data.ReadByte() == 'd';
        }
    }
}
