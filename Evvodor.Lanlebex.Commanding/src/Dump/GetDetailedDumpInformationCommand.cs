/*
 * Asks the Lanlebex node for descriptions of its dump values and parses the reply: a 16-bit count
 * followed by that many records, each read by DumpValueDescription.FromStream.
 */
using System.Collections.Generic;
using System.IO;

namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class GetDetailedDumpInformationCommand : DumpBaseCommand
    {
        private const byte GET_DETAILED_DUMP_INFO_COMMAND_SECONDARY_BYTE = 118;

        public override byte SecondaryCommandByte { get; set; } = GET_DETAILED_DUMP_INFO_COMMAND_SECONDARY_BYTE;

        public List<DumpValueDescription> DumpValueDescriptions { get; set; } = new List<DumpValueDescription>();

        public override void ReadSuccessContent(BinaryReader reader)
        {
            // A count of 0 leaves the list as it is. Results are appended, so reusing an instance
            // adds to the earlier descriptions.
            var dumpValueDescriptionCount = reader.ReadUInt16();

            for (var i = 0; i < dumpValueDescriptionCount; i++)
                    DumpValueDescriptions.Add(DumpValueDescription.FromStream(reader));
        }
    }
}
