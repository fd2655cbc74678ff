/*
 * Asks the device for its Bluetooth state, using a command and parameter chosen by the caller. It
 * yields true only when the reply payload reads ON; an error reply yields false.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{

    class GetBluetoothEnabledDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        public GetBluetoothEnabledDeviceCommand(string command, byte[] parameter, TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            Command = command;
            Parameter = parameter;
        }
        protected override bool OnSuccess(MemoryStream data)
        {
            if (data.Length < 5)
            {
               return false;
            }

            byte[] readData = new byte[5];
            data.Read(readData, 0, 5);

            // The indices count from the block after the echoed command bytes, so O and N must be
            // its second and third bytes.
            return readData[1] == 'O' && readData[2] == 'N';
        }
        protected override bool OnError(MemoryStream data)
        {
            return false;
        }
    }
}
