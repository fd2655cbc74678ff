/*
 * Binds the generic CRC engine to a 32 bit uint register and lists nine 32 bit variants, each
 * chosen by its enum index.
 */
namespace Evvodor.Lanlebex.Checksum
{
    public class Crc32 : Crc<uint>
    {
        public Crc32() : this(Crc32Algorithm.Default) {}

        /// <summary>
        /// The enum value indexes CRC32_DEFINITION directly, so both must keep the same order; an
        /// out-of-range value throws IndexOutOfRangeException.
        /// </summary>
        public Crc32(Crc32Algorithm algorithm) : base(CrcDefinitionTables.CRC32_DEFINITION[(int)algorithm]) {}

        protected override uint One { get; } = 1u;
        protected override byte PolynomialWidth { get; } = 32;
        protected override uint Zero { get; } = 0u;

        protected override uint And(uint t1, uint t2) => t1 & t2;

        /// <summary>
        /// Only the table path calls this, with indices from 0 to 255, so the cast to int cannot
        /// overflow.
        /// </summary>
        protected override int CastToInt(uint value) => (int)value;

        protected override uint CastToT(byte value) => value;

        protected override bool GreaterThan(uint t1, uint t2) => t1 > t2;

        /// <summary>
        /// uint shifts discard bits above bit 31 without needing a cast.
        /// </summary>
        protected override uint LeftShift(uint value, int shift) => value << shift;

        protected override uint Or(uint t1, uint t2) => t1 | t2;

        protected override uint RightShift(uint value, int shift) => value >> shift;

        protected override uint Xor(uint t1, uint t2) => t1 ^ t2;
    }

    public enum Crc32Algorithm
    {
        Default = 0,
        Bzip2 = 1,
        Crc32C = 2,
        Crc32D = 3,
        Mpeg2 = 4,
        Posix = 5,
        Crc32Q = 6,
        JamCrc = 7,
        Xfer = 8
    }
}
