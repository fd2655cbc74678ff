/*
 * Binds the generic CRC engine to an 8 bit byte register and lists ten 8 bit variants, each
 * selected by its enum index.
 */
namespace Evvodor.Lanlebex.Checksum
{
    public class Crc8 : Crc<byte>
    {
        public Crc8() : this(Crc8Algorithm.Default) { }
        /// <summary>
        /// The enum value indexes CRC8_DEFINITION directly, so both lists must stay in the same
        /// order; only Default has a lookup table.
        /// </summary>
        public Crc8(Crc8Algorithm algorithm) : base(CrcDefinitionTables.CRC8_DEFINITION[(int)algorithm]) { }
        protected override byte One { get; } = 1;
        /// <summary>
        /// Width 8 makes the input-alignment and table-offset shifts in the base class zero.
        /// </summary>
        protected override byte PolynomialWidth { get; } = 8;
        protected override byte Zero { get; } = 0;

        protected override byte And(byte t1, byte t2) => (byte)(t1 & t2);

        protected override int CastToInt(byte value) => value;

        protected override byte CastToT(byte value) => value;

        protected override bool GreaterThan(byte t1, byte t2) => t1 > t2;

        /// <summary>
        /// The cast drops the bit pushed into bit 8, which discards the register's top bit.
        /// </summary>
        protected override byte LeftShift(byte value, int shift) => (byte)(value << shift);

        protected override byte Or(byte t1, byte t2) => (byte)(t1 | t2);

        protected override byte RightShift(byte value, int shift) => (byte)(value >> shift);

        protected override byte Xor(byte t1, byte t2) => (byte)(t1 ^ t2);
    }

    public enum Crc8Algorithm
    {
        Default = 0,
        Cdma2000 = 1,
        Darc = 2,
        DvbS2 = 3,
        Ebu = 4,
        Icode = 5,
        Itu = 6,
        Maxim = 7,
        Rohc = 8,
        Wcdma = 9
    }
}
