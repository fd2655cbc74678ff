/*
 * Parses one dump value description from a binary reply. The fields are a 16-bit id, a type byte,
 * a 10-byte name, smallest and largest permissible values whose width depends on that type, and a
 * 10-byte unit. GetDetailedDumpInformationCommand calls FromStream once per record in sequence, so
 * each call must consume exactly one whole record or every later record is misread.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Evvodor.Lanlebex.Commanding.Dump
{
    public class DumpValueDescription
    {
        public DumpDataType DataType { get; set; }

        public int Id { get; set; }

        public double LargestPermissibleValue { get; set; }
        public string Name { get; set; }

        public double SmallestPermissibleValue { get; set; }
        public string Unit { get; set; }

        public static DumpValueDescription FromStream(BinaryReader reader)
        {
            // Initializer assignments run in the order written, which fixes the read order as id,
            // type, then name.
            var dumpValueDescription = new DumpValueDescription
            {
                Id = reader.ReadUInt16(),
                DataType = (DumpDataType) reader.ReadByte(),
                Name = ReadFixedLengthStringAndRemoveZeros(reader, 10)
            };
            // Both bounds use the type just read. An integer type takes 4 bytes each and a float
            // type 8, so a record is 2+1+10+4+4+10 = 31 bytes for integers or 39 bytes for floats.
            dumpValueDescription.SmallestPermissibleValue = ReadValueBasedOnType(reader, dumpValueDescription.DataType);
            dumpValueDescription.LargestPermissibleValue = ReadValueBasedOnType(reader, dumpValueDescription.DataType);
            dumpValueDescription.Unit = ReadFixedLengthStringAndRemoveZeros(reader, 10);
            return dumpValueDescription;
        }

        /// <summary>
        /// Removes every zero byte, not only trailing padding, before decoding as ASCII; for
        /// example, 'A',0,'B',0,… gives "AB".
        /// </summary>
        private static string ReadFixedLengthStringAndRemoveZeros(BinaryReader reader, int length)
        {
            var bytes = reader.ReadBytes(length);
            var cleanBytes = bytes.Where(x => x != 0).ToArray();
            return Encoding.ASCII.GetString(cleanBytes);
        }

        private static double ReadValueBasedOnType(BinaryReader reader, DumpDataType dataType)
        {
            switch (dataType)
            {
                case DumpDataType.UInt8:
                case DumpDataType.UInt16:
                case DumpDataType.UInt32:
                case DumpDataType.Int8:
                case DumpDataType.Int16:
                case DumpDataType.Int32:
                    // Every integer type, whatever its own width, is read as a 4-byte signed
                    // value.
                    return reader.ReadInt32();
                case DumpDataType.Float32:
                case DumpDataType.Float64:
                    // Float32 is read with the same 8-byte double read as Float64.
                    return reader.ReadDouble();
                default:
                    // An unknown type code throws, which aborts the whole record parse.
                    throw new ArgumentOutOfRangeException("dataType", dataType, null);
            }
        }
    }
}
