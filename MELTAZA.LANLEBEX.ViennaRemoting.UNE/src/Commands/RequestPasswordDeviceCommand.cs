/*
 * Requests the device password with be and returns the reply bytes that follow the echoed command.
 * An error reply throws CommandException, which the base class catches and stores on the task, so
 * awaiting the task throws.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Returns the password required to authenticate against protected devices.
    /// </summary>
    class RequestPasswordDeviceCommand : ErrorAwareDeviceCommand<byte[]>
    {
        public RequestPasswordDeviceCommand(TimeSpan? timeout, System.Threading.CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            Command = "be";
        }

        protected override byte[] OnSuccess(MemoryStream data)
        {
            // Sized from the current position, so it excludes the command bytes matched before
            // this call.
            var result = new byte[data.Length - data.Position];
            data.Read(result, 0, result.Length);
            return result;
        }

        protected override byte[] OnError(MemoryStream data)
        {
            throw new CommandException("RequestPasswordDeviceCommand");
        }
    }
}
