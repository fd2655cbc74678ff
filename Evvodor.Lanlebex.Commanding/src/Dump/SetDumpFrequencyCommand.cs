/*
 * Sets the dump frequency, capped at 10000, and sends it as a four-byte integer after the base
 * payload.
 */
namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class SetDumpFrequencyCommand : DumpBaseCommand
    {
        private const int MAX_FREQUENCY = 10000;
        private const byte SET_DUMP_FREQUENCY_COMMAND_SECONDARY_BYTE = 0x66;

        private int frequency;

        public override byte SecondaryCommandByte { get; set; } = SET_DUMP_FREQUENCY_COMMAND_SECONDARY_BYTE;

        public int Frequency
        {
            get { return frequency; }
            set
            {
                frequency = value;
                // Only an upper bound is applied; for example, 12000 is stored as 10000, while 500
                // stays 500.
                if (frequency > MAX_FREQUENCY) frequency = MAX_FREQUENCY;
            }
        }

        public override void CreatePayload(System.IO.BinaryWriter writer)
        {
            base.CreatePayload(writer);
            // Writes the backing field, already capped, as a little-endian Int32.
            writer.Write(frequency);
        }
    }
}
