using System;
using System.Linq;
using System.Threading;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Confirms a finished XML write to the device
    /// </summary>
    internal class ConfirmXMlWriteDeviceCommand : DeviceCommand<bool>
    {
        /// <summary>
        /// Sends a single zero parameter byte to confirm the finished upload.
        /// </summary>
        public ConfirmXMlWriteDeviceCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "bx";
            this.Parameter = new byte[1] { 0x00 };
        }

        /// <summary>
        /// Called whenever a ProtocolEvent has been received on the DataChannel. In this case we parse the data to get thd value
        /// </summary>
        /// <param name="ev">The ProtocolEvent we received</param>
        public override bool OnProtocolEventReceived(ProtocolEvent ev)
        {
            // Ignores events after the result is set, so a late reply cannot overwrite it.
            if (Finished) return false;
            try
            {
                // All consumes bytes one by one and stops at the first mismatch, so the echoed
                // command text must open the reply for it to be accepted.
                if (this.Command.TextToBytes().All(t => t == ev.Data.ReadByte()))
                {
                    int actual = ev.Data.ReadByte();
                    // A status byte of 0 means success; any other value, or -1 for a missing byte,
                    // yields false.
                    TaskCompletionSource.TrySetResult(actual == 0);
                    // Returns true only for a reply that matched this command.
                    return true;
                }
            }
            catch (Exception e)
            {
                TaskCompletionSource.TrySetException(e);
            }
            return false;
        }
    }
}
