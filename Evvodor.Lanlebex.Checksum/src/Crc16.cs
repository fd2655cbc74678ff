/*
 * Binds the generic CRC engine to a 16 bit ushort register and lists the selectable 16 bit
 * variants, each chosen by its enum index.
 */
namespace Evvodor.Lanlebex.Checksum
{
    public class Crc16 : Crc<ushort>
    {
        /// <summary>
        /// Without an argument it uses Arc, entry 3 of the definition array.
        /// </summary>
        public Crc16() : this(Crc16Algorithm.Arc) {}

        /// <summary>
        /// The enum value is used directly as an array index, so Crc16Algorithm order must match
        /// CRC16_DEFINITION; a value outside 0 to 7 throws IndexOutOfRangeException.
        /// </summary>
        public Crc16(Crc16Algorithm algorithm) : base(CrcDefinitionTables.CRC16_DEFINITION[(int)algorithm]) {}

        protected override ushort One { get; } = 1;
        protected override byte PolynomialWidth { get; } = 16;
        protected override ushort Zero { get; } = 0;

        protected override ushort And(ushort t1, ushort t2) => (ushort)(t1 & t2);

        protected override int CastToInt(ushort value) => value;

        protected override ushort CastToT(byte value) => value;

        protected override bool GreaterThan(ushort t1, ushort t2) => t1 > t2;

        /// <summary>
        /// ushort operands are promoted to int for the shift, so the cast drops bits pushed above
        /// bit 15, which the engine relies on to discard the top bit.
        /// </summary>
        protected override ushort LeftShift(ushort value, int shift) => (ushort)(value << shift);

        protected override ushort Or(ushort t1, ushort t2) => (ushort)(t1 | t2);

        protected override ushort RightShift(ushort value, int shift) => (ushort)(value >> shift);

        protected override ushort Xor(ushort t1, ushort t2) => (ushort)(t1 ^ t2);
    }

    public enum Crc16Algorithm
    {
        Xmodem = 0,
        CcittFalse = 1,
        CcittTrue = 2,
        Arc = 3,
        Dnp = 4,
        Usb = 5,
        DectR = 6,
        DectX = 7
    }
}
