using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// MELTAZA device command interface.
    /// </summary>
    public interface IDeviceCommand
    {

        /// <summary>
        /// Returns true when the event was consumed as this command's reply.
        /// </summary>
        bool OnProtocolEventReceived(ProtocolEvent ev);

        /// <summary>
        /// The command to execute.
        /// </summary>
        string Command
        {
            get;
            set;
        }

        /// <summary>
        /// The parameter required by the command to execute.
        /// </summary>
        byte[] Parameter
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether the command already finished or not.
        /// </summary>
        bool Finished
        {
            // Once true, further events are rejected by the command implementations.
            get;
        }
    }
}
