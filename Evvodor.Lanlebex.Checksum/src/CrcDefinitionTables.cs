/*
 * Holds one definition array per register width. Each position is the index that the matching enum
 * value selects, so inserting or reordering entries changes which variant an enum name produces.
 * Variants sharing a polynomial reuse the same table array.
 */
namespace Evvodor.Lanlebex.Checksum
{
    internal static class CrcDefinitionTables
    {
        /// <summary>
        /// Entries 0, 1, 4, 5 and 7 share polynomial 0x04C11DB7 and its table, differing only in
        /// init, final XOR and reflection. For empty input, entry 0 gives 0xFFFFFFFF XOR 0xFFFFFFFF
        /// = 0, while entry 4, with no final XOR, gives 0xFFFFFFFF.
        /// </summary>
        public static readonly CrcDefinition<uint>[] CRC32_DEFINITION = new[]
        {
            new CrcDefinition<uint>(0x04C11DB7, 0xFFFFFFFF, 0xFFFFFFFF, true, true, CrcTables.CRC_TABLE_0X04C11DB7), //default
            new CrcDefinition<uint>(0x04C11DB7, 0xFFFFFFFF, 0xFFFFFFFF, false, false, CrcTables.CRC_TABLE_0X04C11DB7), //bzip2
            new CrcDefinition<uint>(0x1EDC6F41, 0xFFFFFFFF, 0xFFFFFFFF, true, true, null), //crc32c
            new CrcDefinition<uint>(0xA833982B, 0xFFFFFFFF, 0xFFFFFFFF, true, true, null), //crc32d
            new CrcDefinition<uint>(0x04C11DB7, 0xFFFFFFFF, 0x00000000, false, false, CrcTables.CRC_TABLE_0X04C11DB7), //mpeg2
            new CrcDefinition<uint>(0x04C11DB7, 0x00000000, 0xFFFFFFFF, false, false, CrcTables.CRC_TABLE_0X04C11DB7), //posix
            new CrcDefinition<uint>(0x814141AB, 0x00000000, 0x00000000, false, false, null), //crc32q
            new CrcDefinition<uint>(0x04C11DB7, 0xFFFFFFFF, 0x00000000, true, true, CrcTables.CRC_TABLE_0X04C11DB7), //jamcrc
            new CrcDefinition<uint>(0x000000AF, 0x00000000, 0x00000000, false, false, null), //xfer
        };

        /// <summary>
        /// Only the three 0x1021 entries carry a table. Entry 2 reflects, which the table path
        /// handles by reflecting each input byte before lookup. Entry 6 differs from entry 7 only
        /// in its final XOR, so empty input yields 0x0001 versus 0x0000.
        /// </summary>
        public static readonly CrcDefinition<ushort>[] CRC16_DEFINITION = new[]
        {
            new CrcDefinition<ushort>(0x1021, 0x0000, 0x0000, false, false, CrcTables.CRC_TABLE_0X1021), //xmodem
            new CrcDefinition<ushort>(0x1021, 0xFFFF, 0x0000, false, false, CrcTables.CRC_TABLE_0X1021), //ccitt_false
            new CrcDefinition<ushort>(0x1021, 0x0000, 0x0000, true, true, CrcTables.CRC_TABLE_0X1021), //ccitt_true
            new CrcDefinition<ushort>(0x8005, 0x0000, 0x0000, true, true, null), //arc
            new CrcDefinition<ushort>(0x3D65, 0x0000, 0xFFFF, true, true, null), //dnp
            new CrcDefinition<ushort>(0x8005, 0xFFFF, 0xFFFF, true, true, null), //usb
            new CrcDefinition<ushort>(0x0589, 0x0000, 0x0001, false, false, null), //dect_r
            new CrcDefinition<ushort>(0x0589, 0x0000, 0x0000, false, false, null) //dect_x
        };

        /// <summary>
        /// Only entry 0 has a table; entries 6 and 8 use the same polynomial 0x07 but run the
        /// bitwise loop.
        /// </summary>
        public static readonly CrcDefinition<byte>[] CRC8_DEFINITION = new[]
        {
            new CrcDefinition<byte>(0x07, 0x00, 0x00, false, false, CrcTables.CRC_TABLE_0X07), //default
            new CrcDefinition<byte>(0x9B, 0xFF, 0x00, false, false, null), //cdma2000
            new CrcDefinition<byte>(0x39, 0x00, 0x00, true, true, null), //darc
            new CrcDefinition<byte>(0xD5, 0x00, 0x00, false, false, null), //dvb_s2
            new CrcDefinition<byte>(0x1D, 0xFF, 0x00, true, true, null), //ebu
            new CrcDefinition<byte>(0x1D, 0xFD, 0x00, false, false, null), //icode
            new CrcDefinition<byte>(0x07, 0x00, 0x55, false, false, null), //itu
            new CrcDefinition<byte>(0x31, 0x00, 0x00, true, true, null), //maxim
            new CrcDefinition<byte>(0x07, 0xff, 0x00, true, true, null), //rohc
            new CrcDefinition<byte>(0x9B, 0x00, 0x00, true, true, null) //wcdma
        };

        /// <summary>
        /// All four entries pass a null table, which keeps Crc64 away from CastToInt.
        /// </summary>
        public static readonly CrcDefinition<ulong>[] CRC64_DEFINITION = new[]
        {
            new CrcDefinition<ulong>(0x42f0e1eba9ea3693, 0x0000000000000000, 0x0000000000000000, false, false, null), //ecma_128
            new CrcDefinition<ulong>(0x000000000000001b, 0xFFFFFFFFFFFFFFFF, 0xFFFFFFFFFFFFFFFF, true, true, null), //go_iso
            new CrcDefinition<ulong>(0x42f0e1eba9ea3693, 0xFFFFFFFFFFFFFFFF, 0xFFFFFFFFFFFFFFFF, false, false, null), //we
            new CrcDefinition<ulong>(0x42f0e1eba9ea3693, 0xFFFFFFFFFFFFFFFF, 0xFFFFFFFFFFFFFFFF, true, true, null), //xc
        };
    }
}
