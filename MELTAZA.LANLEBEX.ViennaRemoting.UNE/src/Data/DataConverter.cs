using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using System;
using System.IO;
using System.Text;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data
{
    /// <summary>
    /// Static helpers that convert hex strings, text, pictograms, reply streams and error codes.
    /// </summary>
    public static class DataConverter
    {
        /// <summary>
        /// Converts an 8 bit hex string to its integer value. E.g. "0080" => 128
        /// Accepted input values of the provided hex string are 0000 to 00FF
        /// </summary>
        /// <param name="hexString">8 bit hex string value</param>
        /// <returns>The parsed integer</returns>
        public static int Unsigned8BitHexToInt(string hexString)
        {
            // Parsed as Int16, so strings such as "FFFF" become -1 and are rejected by the range
            // check below.
            var value = Convert.ToInt16(hexString, 16);
            if (value >= 0 && value <= 255)
            {
                return value;
            }

            throw new OverflowException("Value must be between 0 and FF");
        }

        /// <summary>
        /// Converts a 16 bit hex string to its integer value. E.g. "8000" => -32768
        /// </summary>
        /// <param name="hexString">16 bit hex string value</param>
        /// <returns>The parsed integer</returns>
        public static int Signed16BitHexToInt(string hexString)
        {
            // Values of 8000 and above become negative; more than four hex digits make Convert
            // throw an OverflowException.
            return Convert.ToInt16(hexString, 16);
        }

        /// <summary>
        /// Converts a 16 bit hex byte array to its integer value. E.g. [ 0x80, 0x00 ] => -32768
        /// </summary>
        /// <param name="hexBytes">16 bit hex byte array value representation</param>
        /// <returns>The parsed integer</returns>
        public static int Signed16BitHexToInt(byte[] hexBytes)
        {
            // The bytes are ASCII hex characters, not a binary value: the four bytes "FFEC" give
            // -20.
            return Signed16BitHexToInt(BytesToText(hexBytes, false));
        }

        /// <summary>
        /// Converts an int value to its 16 bit hex string representation. E.g. -32768 => "8000"
        /// </summary>
        /// <param name="value">Int value</param>
        /// <returns>The hex string</returns>
        public static string IntToSigned16BitHex(int value)
        {
            const int lowerBound = -32768;
            const int upperBound = 32767;
            if (value < lowerBound || value > upperBound)
            {
                throw new OverflowException($"Value must be between {lowerBound} and {upperBound}");
            }

            // Casting to short writes negative numbers as two's complement, so -1 becomes "FFFF".
            return ((short)value).ToString("X4");
        }

        /// <summary>
        /// Converts a 16 bit hex string to its integer value. E.g. "8000" => 32768
        /// </summary>
        /// <param name="hexString">16 hex string value</param>
        /// <returns>The parsed integer</returns>
        public static int Unsigned16BitHexToInt(string hexString)
        {
            return Convert.ToUInt16(hexString, 16);
        }

        /// <summary>
        /// Converts a string to a byte array with the selected encoding (default: Windows-1252)
        /// </summary>
        /// <param name="text">String to convert</param>
        /// <param name="utfEncoding">If false, Windows-1252 encoding will be used, else UTF8</param>
        /// <returns>The byte array</returns>
	    public static byte[] TextToBytes(this string text, bool utfEncoding = false)
        {
            if (!utfEncoding)
            {
                // The Windows-1252 encoding has to be available at run time, or GetEncoding
                // throws.
                return Encoding.GetEncoding("Windows-1252").GetBytes(text);
            }

            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Converts a byte array to a string with the selected encoding (default: Windows-1252)
        /// </summary>
        /// <param name="text">byte array to convert</param>
        /// <param name="utfEncoding">If false, Windows-1252 encoding will be used, else UTF8</param>
        /// <returns>The string</returns>
        public static string BytesToText(byte[] text, bool utfEncoding)
        {
            if (!utfEncoding)
            {
                return Encoding.GetEncoding("Windows-1252").GetString(text, 0, text.Length);
            }

            return Encoding.UTF8.GetString(text, 0, text.Length);
        }

        /// <summary>
        /// Converts a string with a 16 bit hex representation to a byte array
        /// E.g. "8000" => [ 0x80, 0x00 ]
        /// </summary>
        /// <param name="hexString">16 hex string value</param>
        /// <returns>The byte array</returns>
	    public static byte[] HexStringToBytes(string hexString)
        {
            // Each pair of characters becomes one byte; a trailing odd character is ignored, and a
            // pair that is not hex throws.
            var returnArray = new byte[hexString.Length / 2];
            for (int i = 0; i < returnArray.Length; i++)
            {
                returnArray[i] = (byte)Unsigned8BitHexToInt(hexString.Substring(i * 2, 2));
            }
            return returnArray;
        }

        /// <summary>
        /// The layout is width, height, then column bytes in bands of eight rows, with bit 0 as the
        /// top row of the band. Any malformed or short input returns null.
        /// </summary>
        public static PictogramImage PictogramFromBytes(byte[] bytes)
        {
            try
            {
                var toReturn = new PictogramImage
                {
                    Width = bytes[0],
                    Height = bytes[1],
                    Data = new byte[bytes[1]][]
                };
                for (int row = 0; row < toReturn.Height; row++)
                {
                    toReturn.Data[row] = new byte[toReturn.Width];
                }

                for (int rowGroup = 0; rowGroup < toReturn.Height; rowGroup += 8)
                {
                    for (int column = 0; column < toReturn.Width; column++)
                    {
                        // Band b starts at offset 2 + b*width, e.g. width 16 puts the second band
                        // at 18.
                        byte data = bytes[2 + (rowGroup / 8 * toReturn.Width) + column];
                        for (int i = 0; i < 8; i++)
                        {
                            if (rowGroup + i < toReturn.Height)
                            {
                                // Parses a single row in the column
                                int mask = data & (1 << i);
                                toReturn.Data[rowGroup + i][column] = mask == 0 ? (byte)0 : (byte)1;
                            }
                        }
                    }

                }
                return toReturn;
            }
            catch (Exception) { // No pictogram
                return null;
            }
        }

        /// <summary>
        /// Skips ignoredBytes from the current position and copies at most maximumBufferSize of the
        /// rest; 0 means no limit. Returns null when the stream is no longer than ignoredBytes.
        /// </summary>
        public static byte[] MemoryStreamToByteBuffer(this MemoryStream memstream, int ignoredBytes, UInt32 maximumBufferSize)
        {
            byte[] returnBytes = null;
            if (memstream.Length > ignoredBytes)
            {
                //Cut off command / parameter echo
                //Cut off bytes at the end
                var toCopyLength = memstream.Length - ignoredBytes;
                if (maximumBufferSize > 0 && toCopyLength > maximumBufferSize)
                {
                    toCopyLength = maximumBufferSize;
                }

                returnBytes = new byte[toCopyLength];

                for (var i = 0; i < (ignoredBytes + toCopyLength); i++)
                {
                    // A read past the end returns -1, which the cast turns into 0xFF.
                    var readByte = (byte)memstream.ReadByte();
                    if (i >= ignoredBytes)
                    { //skip over the commands echo
                        returnBytes[i - ignoredBytes] = readByte;
                    }
                }
            }

            return returnBytes;
        }

        /// <summary>
        /// 0 is Ok, 1 is Warning, 2 to 127 is Error, and 128 to 255 is SeriousError.
        /// </summary>
        public static DeviceErrorState GetDeviceErrorStateByCode(byte deviceErrorCode)
        {
            if (deviceErrorCode == 0)
            {
                return DeviceErrorState.Ok;
            }

            if (deviceErrorCode >= 128)
            {
                return DeviceErrorState.SeriousError;
            }

            if (deviceErrorCode >= 2)
            {
                return DeviceErrorState.Error;
            }

            return DeviceErrorState.Warning;
        }
    }
}
