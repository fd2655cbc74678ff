/*
 * Asks for the charging state using the same battery code as the percentage query but parameter
 * 0x08, then reads two success bytes: a device error code and a symbol id. Both go into a
 * DeviceChargingCommandResult; a device error reply throws CommandException.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Sends the command to get the device charging.
    /// </summary>
    internal class GetDeviceChargingDeviceCommand : ErrorAwareDeviceCommand<DeviceChargingCommandResult>
    {
        private const int BatteryChargingSymbolId = 5;

        public GetDeviceChargingDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken) 
            : base(timeout, cancellationToken)
        {
            Command = CommandCodes.Battery;
            Parameter = new byte[] { 0x08 };
        }

        protected override DeviceChargingCommandResult OnSuccess(MemoryStream data)
        {
            var commandResult = new DeviceChargingCommandResult();

            var deviceErrorCode = data.ReadByte();

            // Zero needs no store because the result already defaults to 0, which DeviceErrorState
            // reports as Ok.
            if (deviceErrorCode != 0)
            {
                commandResult.DeviceErrorCode = (byte)deviceErrorCode;
            }

            var deviceResultCode = data.ReadByte();
            
            // Only symbol id 5 means charging; any other value, including -1 from an exhausted
            // stream, gives false.
            commandResult.IsCharging = deviceResultCode == BatteryChargingSymbolId;

            return commandResult;
        }

        protected override DeviceChargingCommandResult OnError(MemoryStream data)
        {
           throw new CommandException(nameof(GetDeviceChargingDeviceCommand));
        }
    }
}
