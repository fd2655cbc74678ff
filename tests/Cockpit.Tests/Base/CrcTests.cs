/*
 * Checks the Crc8, Crc16, Crc32 and Crc64 classes. Each theory row builds one algorithm variant,
 * feeds the nine check bytes through PutBytes and compares Checksum with the expected value. A new
 * instance per row keeps the rows independent, and a last fact checks incremental input and Reset.
 */
using System.Text;
using Evvodor.Lanlebex.Checksum;
using Xunit;

namespace Cockpit.Tests.Base
{
    /// <summary>
    /// Every variant against its published check value, the CRC of ASCII "123456789".
    /// </summary>
    public class CrcTests
    {
        /// <summary>
        /// ASCII yields one byte per digit, nine bytes in all.
        /// </summary>
        private static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

        /// <summary>
        /// Itu and Maxim share the value 0xA1, so these rows alone cannot tell the two variants
        /// apart. Values come in as int and are cast at the assert, since the attribute literals
        /// are int.
        /// </summary>
        [Theory]
        [InlineData(Crc8Algorithm.Default, 0xF4)]
        [InlineData(Crc8Algorithm.Cdma2000, 0xDA)]
        [InlineData(Crc8Algorithm.Darc, 0x15)]
        [InlineData(Crc8Algorithm.DvbS2, 0xBC)]
        [InlineData(Crc8Algorithm.Ebu, 0x97)]
        [InlineData(Crc8Algorithm.Icode, 0x7E)]
        [InlineData(Crc8Algorithm.Itu, 0xA1)]
        [InlineData(Crc8Algorithm.Maxim, 0xA1)]
        [InlineData(Crc8Algorithm.Rohc, 0xD0)]
        [InlineData(Crc8Algorithm.Wcdma, 0x25)]
        public void Crc8MatchesCheckValue(Crc8Algorithm algorithm, int expected)
        {
            var crc = new Crc8(algorithm);
            crc.PutBytes(Check);
            Assert.Equal((byte)expected, crc.Checksum);
        }

        [Theory]
        [InlineData(Crc16Algorithm.Xmodem, 0x31C3)]
        [InlineData(Crc16Algorithm.CcittFalse, 0x29B1)]
        [InlineData(Crc16Algorithm.CcittTrue, 0x2189)]
        [InlineData(Crc16Algorithm.Arc, 0xBB3D)]
        [InlineData(Crc16Algorithm.Dnp, 0xEA82)]
        [InlineData(Crc16Algorithm.Usb, 0xB4C8)]
        [InlineData(Crc16Algorithm.DectR, 0x007E)]
        [InlineData(Crc16Algorithm.DectX, 0x007F)]
        public void Crc16MatchesCheckValue(Crc16Algorithm algorithm, int expected)
        {
            var crc = new Crc16(algorithm);
            crc.PutBytes(Check);
            Assert.Equal((ushort)expected, crc.Checksum);
        }

        /// <summary>
        /// Literals above int.MaxValue, such as 0xCBF43926, are uint in C#, so this theory takes
        /// uint directly instead of casting an int.
        /// </summary>
        [Theory]
        [InlineData(Crc32Algorithm.Default, 0xCBF43926)]
        [InlineData(Crc32Algorithm.Bzip2, 0xFC891918)]
        [InlineData(Crc32Algorithm.Crc32C, 0xE3069283)]
        [InlineData(Crc32Algorithm.Crc32D, 0x87315576)]
        [InlineData(Crc32Algorithm.Mpeg2, 0x0376E6E7)]
        [InlineData(Crc32Algorithm.Posix, 0x765E7680)]
        [InlineData(Crc32Algorithm.Crc32Q, 0x3010BF7F)]
        [InlineData(Crc32Algorithm.JamCrc, 0x340BC6D9)]
        [InlineData(Crc32Algorithm.Xfer, 0xBD0BE338)]
        public void Crc32MatchesCheckValue(Crc32Algorithm algorithm, uint expected)
        {
            var crc = new Crc32(algorithm);
            crc.PutBytes(Check);
            Assert.Equal(expected, crc.Checksum);
        }

        [Theory]
        [InlineData(Crc64Algorithm.Ecma128, 0x6C40DF5F0B497347)]
        [InlineData(Crc64Algorithm.GoIso, 0xB90956C775A41001)]
        [InlineData(Crc64Algorithm.We, 0x62EC59E3F1A4F00A)]
        [InlineData(Crc64Algorithm.Xc, 0x995DC9BBDF1939FA)]
        public void Crc64MatchesCheckValue(Crc64Algorithm algorithm, ulong expected)
        {
            var crc = new Crc64(algorithm);
            crc.PutBytes(Check);
            Assert.Equal(expected, crc.Checksum);
        }

        /// <summary>
        /// Feeding 1234, then the single byte 5, then 6789 must give the same 0x29B1 as the nine
        /// bytes at once, so the state carries across calls. After Reset the same input gives it
        /// again, which holds only if Reset restores the starting register.
        /// </summary>
        [Fact]
        public void PiecesEqualWholeAndResetRestartsFromInit()
        {
            var crc = new Crc16(Crc16Algorithm.CcittFalse);
            crc.PutBytes(Encoding.ASCII.GetBytes("1234"));
            crc.PutByte((byte)'5');
            crc.PutBytes(Encoding.ASCII.GetBytes("6789"));
            Assert.Equal(0x29B1, crc.Checksum);

            crc.Reset();
            crc.PutBytes(Check);
            Assert.Equal(0x29B1, crc.Checksum);
        }
    }
}
