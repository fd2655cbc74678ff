using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer;

namespace Evvodor.Lanlebex.Commanding.Dump
{
    /// <summary>
    /// Common base for dump commands. All of them share primary byte 0x64 and default to the Lanlebex
    /// node's application port.
    /// </summary>
    public abstract class DumpBaseCommand : ApplicationLayerCommand
    {
        private const byte DUMP_COMMAND_PRIMARY_BYTE = 0x64;

        public override byte PrimaryCommandByte { get; set; } = DUMP_COMMAND_PRIMARY_BYTE;

        /// <summary>
        /// Subclasses may change TargetPort in their own constructors; the base constructor runs
        /// first.
        /// </summary>
        protected DumpBaseCommand()
        {
            Target = NetworkNode.Lanlebex;
            TargetPort = NetworkPort.ApplicationPort;
        }
    }
}
