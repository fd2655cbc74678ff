/*
 * Immutable description of one CRC variant. It holds the polynomial without its top term, the
 * start value, the final XOR and the reflection flags. It may also hold a 256-entry lookup table;
 * when that is null, the bitwise loop is used.
 */
namespace Evvodor.Lanlebex.Checksum
{
    internal readonly struct CrcDefinition<T>
    where T : unmanaged
    {
        public CrcDefinition(T polynomial, T initValue, T xorOutputValue, bool reflectInput, bool reflectOutput, T[] crcTable) {
            Polynomial = polynomial;
            InitValue = initValue;
            XorOutputValue = xorOutputValue;
            ReflectInput = reflectInput;
            ReflectOutput = reflectOutput;
            CrcTable = crcTable;
        }

        public T Polynomial { get; }

        public T InitValue { get; }

        public T XorOutputValue { get; }

        public bool ReflectInput { get; }

        public bool ReflectOutput { get; }

        public T[] CrcTable { get; }
    }
}
