/*
 * Stores a 1-, 2- or 4-byte integer in the item's Buffer stream and reads it back through
 * BinaryReader and BinaryWriter, which are little-endian. Flip turns only the 2-byte form into
 * big-endian, by swapping its bytes in FlipInt16 on both read and write.
 */
using System.IO;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems
{
    /// <summary>
    /// A protocol item for sending and receiving an integer value.
    /// </summary>
    public class IntegerProtocolItem : BufferProtocolItem
    {
        public bool Flip { get; set; }

        public int Value
        {
            get
            {
                BinaryReader binaryReader = new BinaryReader(Buffer);
                binaryReader.BaseStream.Position = 0;
                // Any BufferSize other than 1, 2 or 4 reads as 0, and the setter then leaves the
                // buffer empty.
                switch (BufferSize)
                {
                    case 1: return binaryReader.ReadByte();
                    case 2: return FlipInt16(binaryReader.ReadUInt16());
                    case 4: return binaryReader.ReadInt32();
                }
                return 0;
            }

            set
            {
                Buffer.SetLength(0);
                BinaryWriter binaryWriter = new BinaryWriter(Buffer);
                switch (BufferSize)
                {
                    case 1:
                        binaryWriter.Write((byte)value);
                        break;
                    case 2:
                        binaryWriter.Write(FlipInt16((ushort)value));
                        break;
                    case 4:
                        binaryWriter.Write(value);
                        break;
                }
            }
        }

        private byte[] FlipBytes(byte[] bytes,int size)
        {
            var flipBytes = new byte[size];
            for (int i = 0; i < size; i++)
            {
                flipBytes[flipBytes.Length - i - 1] = bytes[i];
            }
            return flipBytes;
        }

        private ushort FlipInt16(ushort data)
        {
            if (!Flip)
                return data;

            // Example with Flip set: 0x0102 is written as 02 01, reversed to 01 02 and read back
            // as 0x0201. The setter's BinaryWriter then stores that as 01 02.
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            BinaryReader reader = new BinaryReader(ms);
            writer.Write(data);
            var flippedBytesArray = FlipBytes(ms.ToArray(), 2);
            ms.SetLength(0);
            writer.Write(flippedBytesArray);
            ms.Position = 0;
            var result = reader.ReadUInt16();
            ms.Dispose();
            return result;
        }

    }
}
