/*
 * Computes a CRC over bytes that may arrive across several calls. The running register is kept in
 * _checksum, and the finished value is republished through Checksum after each call. Arithmetic on
 * T goes through abstract operators that each width-specific subclass supplies, so the same loops
 * serve 8, 16, 32 and 64 bit registers. CalcChecksum uses a bitwise loop when the definition has
 * no table and a byte-at-a-time lookup otherwise. GetChecksum then applies output reflection and
 * the final XOR to a copy, leaving the register untouched so later input continues from it.
 */
using System;
using System.Collections.Generic;

namespace Evvodor.Lanlebex.Checksum
{
    /// <summary>
    /// Abstract definition of a crc algorithm. Any instance of a concrete crc class is only able to calculate one crc algorithm.
    /// </summary>
    public abstract class Crc<T>
    where T : unmanaged
    {
        internal const byte BITS_PER_BYTE = 8;
        private readonly CrcDefinition<T> _definition;
        /// <summary>
        /// Raw register, never reflected or XORed with the output value; it is reset to InitValue
        /// by the constructor and Reset.
        /// </summary>
        private T _checksum;

        public T Checksum { get; private set; }

        protected abstract T One { get; }

        protected abstract byte PolynomialWidth { get; }

        protected abstract T Zero { get; }

        protected abstract T And(T t1, T t2);

        protected abstract int CastToInt(T value);

        protected abstract T CastToT(byte value);

        protected abstract bool GreaterThan(T t1, T t2);

        protected abstract T LeftShift(T value, int shift);

        protected abstract T Or(T t1, T t2);

        protected abstract T RightShift(T value, int shift);

        protected abstract T Xor(T t1, T t2);

        internal Crc(CrcDefinition<T> definition)
        {
            _definition = definition;
            _checksum = _definition.InitValue;
        }

        public void PutByte(byte data)
        {
            CalcChecksum(new[] { data });
        }

        public void PutBytes(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            CalcChecksum(data);
        }

        /// <summary>
        /// Reset the checksum to CRCs initial value.
        /// </summary>
        public void Reset()
        {
            _checksum = _definition.InitValue;
            // Checksum reads 0 after Reset and before any input, rather than the finished value of
            // an empty message; the next Put call recomputes it.
            Checksum = default;
        }

        private void CalcChecksum(params byte[] bytes)
        {
            // A null CrcTable selects the bitwise loop; both paths advance the same raw register,
            // and an empty array leaves it unchanged.
            _checksum = _definition.CrcTable == null
                ? CalculateWithoutTable(bytes, _checksum)
                : CalculateWithTable(bytes, _checksum);
            Checksum = GetChecksum(_checksum);
        }

        private T CalculateWithoutTable(IReadOnlyList<byte> bytes, T checksum)
        {
            for (var counter = 0; counter < bytes.Count; counter++)
            {
                var currentByte = CastToT(bytes[counter]);
                if (_definition.ReflectInput)
                {
                    currentByte = Reflect(currentByte, BITS_PER_BYTE);
                }
                // Aligns the input byte with the top of the register before the eight division
                // steps: shift 8 for a 16 bit CRC, 0 for an 8 bit one.
                checksum = Xor(checksum, LeftShift(currentByte, PolynomialWidth - BITS_PER_BYTE));

                for (byte bit = BITS_PER_BYTE; bit > 0; bit--)
                {
                    // Shifting out a set top bit drops the implicit x^width term, so Polynomial
                    // holds only the lower terms. Example with width 8, polynomial 0x07 and
                    // register 0: byte 0x01 is shifted seven times to 0x80, and the eighth step
                    // gives 0x00 ^ 0x07 = 0x07.
                    if (GreaterThan(And(checksum, GetMostSignificantBit()), Zero))
                    {
                        checksum = Xor(LeftShift(checksum, 1), _definition.Polynomial);
                    }
                    else
                    {
                        checksum = LeftShift(checksum, 1);
                    }
                }
            }

            return checksum;
        }

        private T CalculateWithTable(IReadOnlyList<byte> bytes, T checksum)
        {
            for (var counter = 0; counter < bytes.Count; counter++)
            {
                var currentByte = CastToT(bytes[counter]);
                var tableKey = _definition.ReflectInput ? Reflect(currentByte, BITS_PER_BYTE) : currentByte;

                // The index is the input byte XOR the register's top byte, so it stays within 0 to
                // 255 and the table needs 256 entries. For an 8 bit CRC the shift is 0 and
                // LeftShift by 8 yields 0, leaving just table[register ^ byte].
                var tableValueOffset = RightShift(checksum, PolynomialWidth - BITS_PER_BYTE);
                var tableIndex = Xor(tableKey, tableValueOffset);

                checksum = Xor(_definition.CrcTable[CastToInt(tableIndex)], LeftShift(checksum, BITS_PER_BYTE));
            }

            return checksum;
        }

        private T GetChecksum(T checksum)
        {
            // Reflection here spans the whole register width, unlike the 8 bit reflection of input
            // bytes.
            return Xor(_definition.ReflectOutput ? Reflect(checksum, PolynomialWidth) : checksum,
                _definition.XorOutputValue);
        }

        private T GetMostSignificantBit()
        {
            return LeftShift(One, PolynomialWidth - 1);
        }

        private T Reflect(T data, byte width)
        {
            var reflectedData = Zero;
            // A width above the register width returns Zero. Example: Reflect(0x03, 8) moves bits
            // 0 and 1 to bits 7 and 6, giving 0xC0.
            if (width <= PolynomialWidth)
            {
                for (byte bit = 0; bit < width; bit++)
                {
                    if (GreaterThan(And(data, One), Zero))
                    {
                        reflectedData = Or(reflectedData, LeftShift(One, (width - 1) - bit));
                    }

                    data = RightShift(data, 1);
                }
            }

            return reflectedData;
        }
    }
}
