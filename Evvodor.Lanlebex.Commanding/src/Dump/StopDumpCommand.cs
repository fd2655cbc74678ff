/*
 * Stops dumping; it adds only secondary byte 0x65 to the dump base command's defaults.
 */
namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class StopDumpCommand : DumpBaseCommand
    {
        private const byte STOP_DUMP_COMMAND_SECONDARY_BYTE = 0x65;

        public override byte SecondaryCommandByte { get; set; } = STOP_DUMP_COMMAND_SECONDARY_BYTE;
    }
}
