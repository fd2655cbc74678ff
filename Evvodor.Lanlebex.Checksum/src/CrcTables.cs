/*
 * Builds three 256-entry CRC lookup tables, for 32-, 16- and 8-bit registers, once when the class
 * is first used. All three builders run the same loop: the index goes into the register's top byte
 * and is shifted out over eight MSB-first division steps. The remainder becomes that index's
 * entry, so one lookup replaces eight per-bit steps.
 */
namespace Evvodor.Lanlebex.Checksum
{
    /// <summary>
    /// Lookup tables for the table-driven CRC variants, in the unreflected form that
    /// Crc.CalculateWithTable indexes with the register's top byte. Computed from the polynomials.
    /// </summary>
    internal static class CrcTables
    {
        public static readonly uint[] CRC_TABLE_0X04C11DB7 = CreateTable32(0x04C11DB7);
        public static readonly ushort[] CRC_TABLE_0X1021 = CreateTable16(0x1021);
        public static readonly byte[] CRC_TABLE_0X07 = CreateTable8(0x07);

        private static uint[] CreateTable32(uint polynomial)
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var value = i << 24;
                for (var bit = 0; bit < 8; bit++)
                {
                    // When the top bit is set, it is shifted out and the polynomial is folded in.
                    // For index 1 the bit reaches the top after seven shifts and the eighth gives
                    // exactly the polynomial, so table[1] equals it; table[0] is zero.
                    value = (value & 0x80000000) != 0 ? (value << 1) ^ polynomial : value << 1;
                }
                table[i] = value;
            }
            return table;
        }

        private static ushort[] CreateTable16(ushort polynomial)
        {
            var table = new ushort[256];
            for (var i = 0; i < 256; i++)
            {
                var value = (ushort)(i << 8);
                for (var bit = 0; bit < 8; bit++)
                {
                    // The shift yields an int, so the cast drops the bit carried past bit 15, as
                    // uint overflow drops it in the 32-bit builder.
                    value = (value & 0x8000) != 0 ? (ushort)((value << 1) ^ polynomial) : (ushort)(value << 1);
                }
                table[i] = value;
            }
            return table;
        }

        private static byte[] CreateTable8(byte polynomial)
        {
            var table = new byte[256];
            for (var i = 0; i < 256; i++)
            {
                var value = (byte)i;
                for (var bit = 0; bit < 8; bit++)
                {
                    value = (value & 0x80) != 0 ? (byte)((value << 1) ^ polynomial) : (byte)(value << 1);
                }
                table[i] = value;
            }
            return table;
        }
    }
}
