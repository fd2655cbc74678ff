/*
 * Holds a device's plug-and-play record and converts it to and from a versioned binary layout.
 * Deserialize reads the structure version byte first and uses it to decide which fields exist and
 * how wide the version fields are, then reads the fixed-width ASCII text blocks, cutting each at
 * its first NUL. With all set, it also reads two interrupt vector tables and records the byte
 * counts that BootInfoMemSize adds up. Serialize writes the same fixed fields in the same order
 * and pads text with zeros, but writes no tables and no BootDisable. The DeviceInformation
 * property copies most of these values to and from a separate DeviceInformation object.
 */
namespace MELTAZA.LANLEBEX.Pnp
{
    using System;
    using System.IO;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

    public class PnpDeviceInfo
    {
        /// <summary>
        /// Byte widths of the fixed text blocks; Deserialize and Serialize both use them, so
        /// changing one changes the layout on both sides.
        /// </summary>
        public const int CLASSID_LENGTH = 10;

        public const int DEVICEID_LENGTH = 10;

        public const int PASSWORD_LENGTH = 10;

        public const int PROGRAMMER_LENGTH = 10;

        public const int SERIAL_LENGTH = 15;

        /// <summary>
        /// Highest layout version Deserialize reads; a higher version byte sets Error to
        /// DeviceToNew and returns after storing StructureVersion, leaving every other member as it
        /// was.
        /// </summary>
        public const int STRUCTURE_VERSION = 7;

        public const int VENDOR_LENGTH = 10;

        private string deviceClassId;

        private string deviceId;

        private string programmer;

        private string serial;

        private string vendorId;

        public byte AllowReadCommand { get; set; }

        /// <summary>
        /// Filled only by Deserialize with all set and a version of 7 or more; Serialize never
        /// writes it.
        /// </summary>
        public ushort BootDisable;

        public ushort BootInfoMemSize
        {
            get
            {
                // Sums the two lengths recorded during a full Deserialize.
                return (ushort)(this.InterruptTableSize + this.StructureSize);
            }
        }

        public byte BootStrapVersion { get; set; }

        public Version BootVersion { get; set; } = new Version(0, 0);

        public byte BslCommand { get; set; }

        public string DeviceClassId
        {
            get
            {
                return this.deviceClassId;
            }
        }

        public string DeviceId
        {
            get
            {
                return this.deviceId;
            }
        }

        public DeviceInformation DeviceInformation
        {
            get
            {
                // Builds a new object on every read, so edits to the returned object are not
                // stored here unless it is assigned back through the setter.
                return new DeviceInformation
                {
                    DeviceClassId = this.DeviceClassId,
                    DeviceId = this.DeviceId,
                    VendorId = this.VendorId,
                    Programmer = this.Programmer,
                    SerialNumber = this.Serial,
                    HardwareVersion = this.HardwareVersion,
                    SoftwareVersion = this.ProgVersion,
                    BootVersion = this.BootVersion,
                    Crc16 = this.FlashCrc
                };
            }

            // Copies eight values back; Crc16 is not taken, so FlashCrc keeps its current value.
            set
            {
                this.deviceClassId = value.DeviceClassId;
                this.deviceId      = value.DeviceId;
                this.vendorId      = value.VendorId;
                this.programmer    = value.Programmer;
                this.serial        = value.SerialNumber;
                this.ProgVersion   = value.SoftwareVersion;
                this.HardwareVersion = value.HardwareVersion;
                this.BootVersion = value.BootVersion;
            }
        }

        /// <summary>
        /// Read and written only for structure version 6 or more; a fresh instance holds two zero
        /// bytes.
        /// </summary>
        public byte[] FlashCrc { get; private set; } = new byte[2];

        public Version HardwareVersion { get; set; } = new Version(0, 0);

        public PnpError Error { get; set; }

        /// <summary>
        /// Null until Deserialize runs with all set; it then holds two tables with the same
        /// VectorTableSize.
        /// </summary>
        public InterruptTable[] InterruptTables { get; private set; }

        public ushort InterruptTableSize { get; set; }

        public string PassWord { get; set; }

        public string Programmer
        {
            get
            {
                return this.programmer;
            }
        }

        public string Serial
        {
            get
            {
                return this.serial;
            }
        }

        public ushort StructureSize { get; set; }

        public byte StructureVersion { get; set; }

        public string VendorId
        {
            get
            {
                return this.vendorId;
            }
        }

        public Version ProgVersion { get; set; } = new Version(0, 0);

        /// <summary>
        /// Each table occupies VectorTableSize bytes in the stream: the vector bytes followed by a
        /// two-byte reset vector.
        /// </summary>
        public class InterruptTable
        {
            public ushort ResetVector { get; set; }

            public byte[] Vectors { get; set; }

            public int VectorTableSize { get; set; }

            /// <summary>
            /// VectorTableSize must be set first; a value below 2 gives ReadBytes a negative count,
            /// which BinaryReader rejects with ArgumentOutOfRangeException. With 30, 28 vector
            /// bytes are read and then ResetVector as a little-endian ushort.
            /// </summary>
            public void Deserialize(BinaryReader reader)
            {
                this.Vectors = reader.ReadBytes(this.VectorTableSize - 2);
                this.ResetVector = reader.ReadUInt16();
            }
        }

        /// <summary>
        /// Reads only the fixed structure, so InterruptTables and InterruptTableSize keep their
        /// previous values.
        /// </summary>
        public void Deserialize(MemoryStream stream)
        {
            this.Deserialize(stream, false);
        }

        /// <summary>
        /// Always reads from position 0, whatever the stream's current position. At the end of the
        /// stream ReadByte and ReadUInt16 throw EndOfStreamException, while ReadBytes returns fewer
        /// bytes than asked.
        /// </summary>
        public void Deserialize(MemoryStream stream, bool all)
        {
            BinaryReader reader = new BinaryReader(stream);
            reader.BaseStream.Position = 0L;
            byte version = reader.ReadByte();
            this.StructureVersion = version;
            if (version > STRUCTURE_VERSION)
            {
                this.Error = PnpError.DeviceToNew;
                return;
            }

            // Versions 3 and below store each version as two bytes (major, minor); later versions
            // use three bytes, and ProgVersion gets a revision of 0.
            if (this.StructureVersion <= 3)
            {
                this.ProgVersion     = new Version(reader.ReadByte(), reader.ReadByte());
                this.HardwareVersion = new Version(reader.ReadByte(), reader.ReadByte());
            }
            else
            {
                this.ProgVersion     = new Version(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), 0);
                this.HardwareVersion = new Version(reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            }

            this.BootStrapVersion = reader.ReadByte();
            // BootVersion only exists from version 7; for older layouts it keeps its previous
            // value.
            if (this.StructureVersion >= 7)
            {
                this.BootVersion = new Version(reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            }

            // Each text block is cut at its first NUL, so the zero padding that Serialize adds is
            // dropped on reading.
            this.vendorId = AsciiEncoding.GetString(reader.ReadBytes(VENDOR_LENGTH));
            this.RemoveZero(ref this.vendorId);
            this.deviceClassId = AsciiEncoding.GetString(reader.ReadBytes(CLASSID_LENGTH));
            this.RemoveZero(ref this.deviceClassId);
            this.deviceId = AsciiEncoding.GetString(reader.ReadBytes(DEVICEID_LENGTH));
            this.RemoveZero(ref this.deviceId);
            this.programmer = AsciiEncoding.GetString(reader.ReadBytes(PROGRAMMER_LENGTH));
            this.RemoveZero(ref this.programmer);
            this.serial = AsciiEncoding.GetString(reader.ReadBytes(SERIAL_LENGTH));
            this.RemoveZero(ref this.serial);
            byte[] bytes = reader.ReadBytes(PASSWORD_LENGTH);
            this.PassWord = AsciiEncoding.GetString(bytes);
            // Unlike RemoveZero, Trim with one default char strips NULs only at both ends, so
            // "AB\0C\0\0" becomes "AB\0C" and not "AB".
            this.PassWord = this.PassWord.Trim(new char[1]);
            this.BslCommand = reader.ReadByte();
            if (this.StructureVersion >= 7)
            {
                this.AllowReadCommand = reader.ReadByte();
            }

            if (this.StructureVersion >= 6)
            {
                this.FlashCrc = reader.ReadBytes(2);
            }

            // Byte count of the fixed structure: 72 for versions up to 3 (1+2+2+1+65 text+1) and
            // 80 for version 7 (1+3+3+1+3+65+1+1+2).
            this.StructureSize = (ushort)stream.Position;
            if (!all)
                return;
            this.InterruptTables = new InterruptTable[2];
            this.InterruptTables[0] = new InterruptTable();
            this.InterruptTables[1] = new InterruptTable();
            // Versions 4 and below have no size byte and use 30-byte tables; later versions read
            // one size byte that both tables share, and that byte is counted in
            // InterruptTableSize.
            if (this.StructureVersion <= 4)
            {
                this.InterruptTables[0].VectorTableSize = 30;
                this.InterruptTables[1].VectorTableSize = 30;
            }
            else
            {
                this.InterruptTables[0].VectorTableSize = reader.ReadByte();
                this.InterruptTables[1].VectorTableSize = this.InterruptTables[0].VectorTableSize;
            }

            // Example for version 7 with a size byte of 30: InterruptTableSize is 1+30+30 = 61, so
            // BootInfoMemSize is 80+61 = 141.
            this.InterruptTables[0].Deserialize(reader);
            this.InterruptTables[1].Deserialize(reader);
            // Recorded before BootDisable is read, so the two BootDisable bytes are not counted in
            // BootInfoMemSize; the structure before the tables is not counted either.
            this.InterruptTableSize = (ushort)(stream.Position - this.StructureSize);
            if (this.StructureVersion >= 7)
            {
                this.BootDisable = reader.ReadUInt16();
            }
        }

        /// <summary>
        /// Writes at the stream's current position, using the same field order and version rules
        /// that Deserialize reads, and covers only the fields that StructureSize counts. Every
        /// string field must be non-null, because WriteString reads its Length.
        /// </summary>
        public void Serialize(MemoryStream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(this.StructureVersion);
            
            if (this.StructureVersion <= 3)
            {
                this.WriterVersionFloat(writer, this.ProgVersion);
                this.WriterVersionFloat(writer, this.HardwareVersion);
            }
            else
            {
                // A default Version(0,0) has Build -1, which the byte cast in WriterVersionFloat2
                // writes as 255.
                this.WriterVersionFloat2(writer, this.ProgVersion);
                this.WriterVersionFloat2(writer, this.HardwareVersion);
            }

            writer.Write(this.BootStrapVersion);
            if (this.StructureVersion >= 7)
            {
                this.WriterVersionFloat2(writer, this.BootVersion);
            }

            this.WriteString(writer, this.vendorId, VENDOR_LENGTH);
            this.WriteString(writer, this.deviceClassId, CLASSID_LENGTH);
            this.WriteString(writer, this.deviceId, DEVICEID_LENGTH);
            this.WriteString(writer, this.programmer, PROGRAMMER_LENGTH);
            this.WriteString(writer, this.serial, SERIAL_LENGTH);
            this.WriteString(writer, this.PassWord, PASSWORD_LENGTH);
            writer.Write(this.BslCommand);
            if (this.StructureVersion >= 7)
            {
                writer.Write(this.AllowReadCommand);
            }

            // Versions below 6 end after BslCommand; otherwise the whole FlashCrc array is
            // written.
            if (this.StructureVersion < 6)
                return;
            writer.Write(this.FlashCrc);
        }

        /// <summary>
        /// Cuts the string at its first NUL, so "ABC\0\0" becomes "ABC"; a string with no NUL is
        /// left unchanged.
        /// </summary>
        private void RemoveZero(ref string s)
        {
            int index = s.IndexOf('\0');
            if (index == -1)
            {
                return;
            }

            s = s.Remove(index, s.Length - index);
        }

        /// <summary>
        /// Two-byte form for versions 3 and below; each component is cast to byte, so values above
        /// 255 keep only their low 8 bits.
        /// </summary>
        private void WriterVersionFloat(BinaryWriter writer, Version v)
        {
            writer.Write((byte)v.Major);
            writer.Write((byte)v.Minor);
        }

        /// <summary>
        /// Three-byte form for version 4 and up; Revision is not written.
        /// </summary>
        private void WriterVersionFloat2(BinaryWriter writer, Version v)
        {
            writer.Write((byte)v.Major);
            writer.Write((byte)v.Minor);
            writer.Write((byte)v.Build);
        }

        /// <summary>
        /// Writes the string's characters and pads with zeros up to len. A string longer than len
        /// is cut to len characters.
        /// </summary>
        private void WriteString(BinaryWriter writer, string s, int len)
        {
            int count = Math.Min(s.Length, len);
            writer.Write(AsciiEncoding.GetBytes(s), 0, count);
            for (int i = count; i < len; i++)
            {
                writer.Write((byte)0);
            }
        }
    }
}
