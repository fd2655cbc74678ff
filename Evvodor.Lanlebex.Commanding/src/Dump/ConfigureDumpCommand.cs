/*
 * Sends the list of dump value ids to select, under the dump primary byte from DumpBaseCommand and
 * secondary byte 73.
 */
using System.Collections.Generic;

namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class ConfigureDumpCommand : DumpBaseCommand
    {
        private const byte CONFIGURE_DUMP_COMMAND_SECONDARY_BYTE = 73;

        public override byte SecondaryCommandByte { get; set; } = CONFIGURE_DUMP_COMMAND_SECONDARY_BYTE;

        public List<int> DumpValueIds { get; set; }

        public override void CreatePayload(System.IO.BinaryWriter writer)
        {
            base.CreatePayload(writer);
            // Each id is written as a two-byte value; in an unchecked context, for example, 70000
            // becomes 4464 (70000 − 65536). A null list throws here.
            foreach (var dumpValueId in DumpValueIds)
                writer.Write((ushort) dumpValueId);

            // END CODE (this means end of all ids)
            writer.Write((byte)0xFF);
            writer.Write((byte)0xFF);
        }
    }
}
