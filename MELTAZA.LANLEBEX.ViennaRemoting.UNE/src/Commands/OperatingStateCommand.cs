/*
 * Reads the device's operating state with the bs command. As a SimpleCommand, it resolves on the
 * first non-null event it gets, without matching the reply against bs.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{

    /// <summary>
    /// Command to get the device's operating state
    /// </summary>
    class OperatingStateCommand : SimpleCommand<OperatingState>
    {
        internal OperatingStateCommand(TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            Command = "bs";
        }
        protected override OperatingState OnProtocolEventReceived(MemoryStream data)
        {
            OperatingState result = new OperatingState();
            result.OptionalData = new byte[2];
            data.Position = 2;     // Jump to Err data byte
            result.ErrorState = DataConverter.GetDeviceErrorStateByCode((byte)data.ReadByte());
            // ReadByte returns -1 past the end of the stream, so a reply shorter than four bytes
            // leaves OpState at -1.
            result.OpState = data.ReadByte();
            data.Read(result.OptionalData, 0, 2);
            // Rewinds the event stream so that any later reader of the same data starts at the
            // beginning.
            data.Position = 0;
            return result;
        }
    }
}
