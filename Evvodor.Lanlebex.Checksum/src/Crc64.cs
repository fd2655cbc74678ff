/*
 * Binds the generic CRC engine to a 64 bit ulong register. Every 64 bit definition has a null
 * table, so only the bitwise loop ever runs.
 */
using System;

namespace Evvodor.Lanlebex.Checksum
{
    public class Crc64 : Crc<ulong>
    {
        protected override ulong One { get; } = 1ul;
        protected override byte PolynomialWidth { get; } = 64;
        protected override ulong Zero { get; } = 0ul;

        /// <summary>
        /// There is no parameterless constructor, so an algorithm must be chosen; the enum value
        /// indexes CRC64_DEFINITION directly.
        /// </summary>
        public Crc64(Crc64Algorithm algorithm) : base(CrcDefinitionTables.CRC64_DEFINITION[(int)algorithm]) { }

        protected override ulong And(ulong t1, ulong t2) => t1 & t2;

        /// <summary>
        /// Reached only from the table lookup, which no Crc64 definition selects.
        /// </summary>
        protected override int CastToInt(ulong value) =>
            throw new NotImplementedException(
                "CRC64 does not feature precalculated tables, because the lookup index is integer based and does not support the type ulong.");

        protected override ulong CastToT(byte value) => value;

        protected override bool GreaterThan(ulong t1, ulong t2) => t1 > t2;

        protected override ulong LeftShift(ulong value, int shift) => value << shift;

        protected override ulong Or(ulong t1, ulong t2) => t1 | t2;

        /// <summary>
        /// ulong shifts keep all 64 bits, so the table-free loop can align a byte with LeftShift by
        /// 56.
        /// </summary>
        protected override ulong RightShift(ulong value, int shift) => value >> shift;

        protected override ulong Xor(ulong t1, ulong t2) => t1 ^ t2;
    }

    public enum Crc64Algorithm
    {
        Ecma128 = 0,
        GoIso = 1,
        We = 2,
        Xc = 3
    }
}
