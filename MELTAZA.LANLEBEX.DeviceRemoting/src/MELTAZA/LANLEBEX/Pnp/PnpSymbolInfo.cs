/*
 * Models the device's symbol table: each item describes one named value array by id, element type
 * and element count, and holds its current values as a typed array in Data.
 * PnpSymbolInfo.Deserialize parses a whole table reply into items linked back to the device and to
 * the table. Each item reads its own descriptor, and Reset then allocates a zero-filled array of
 * the declared type and count. DeserializeData and SerializeData handle the id-and-values layout
 * used by all-symbol-data replies and write commands, and Double converts any numeric type to
 * doubles.
 */
using System.IO;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

namespace MELTAZA.LANLEBEX.Pnp
{
    public class PnpSymbolInfoItem
    {
        public PnpDataType TypeOfValue { get; set; }
        public ushort SymbolId { get; set; }
        public string SymbolName { get; set; }
        public ushort Count { get; set; }
        public byte SizeOfType { get; set; }
        private bool bAutoSend;

        /// <summary>
        /// Stores the flag, then asks the device to send the change unless this setter is already
        /// inside that call. LastEnableAutoSendSource breaks the loop in which the device's
        /// EnableAutoSendForSymbols sets this property back on the same item. Device must be set,
        /// since the call goes through it.
        /// </summary>
        public bool EnableAutoSend
        {
            get { return bAutoSend; }
            set
            {
                bAutoSend = value;

                if (LastEnableAutoSendSource) return;
                try
                {
                    LastEnableAutoSendSource = true;
                    Device.EnableAutoSendForSymbol(SymbolId, value);
                }
                finally
                {
                    LastEnableAutoSendSource = false;
                }
            }
        }
        public bool LastEnableAutoSendSource { get; set; }
        public PnpDevice Device { get; set; }
        public object Data { get; set; }
        /// <summary>
        /// True when the first element, converted to double, is above zero, so an Int16 value of 3
        /// gives true and -1 gives false. The setter writes 1 or 0 into the first byte and so needs
        /// Data to be a byte array.
        /// </summary>
        public bool Bool
        {
            get { return Double[0] > 0; }
            set
            {
                Byte[0] = (byte)(value ? 1 : 0);
            }
        }

        public byte[] Byte
        {
            get { return (byte[])Data; }
            set
            {
                Data = value;
            }
        }

        /// <summary>
        /// Builds a new array of Count doubles by converting each element of the typed view that
        /// matches TypeOfValue; Byte and String both convert raw bytes. For Double the stored array
        /// itself is returned, so writes into it change Data, and an unknown type gives null. Data
        /// must hold at least Count elements.
        /// </summary>
        public double[] Double
        {
            get
            {
                switch (TypeOfValue)
                {
                    case PnpDataType.Byte:
                        {
                            var rVal = new double[Count];
                            for (int i = 0; i < rVal.Length; i++)
                            {
                                rVal[i] = System.Convert.ToDouble(Byte[i]);
                            }
                            return rVal;
                        }
                    case PnpDataType.String:
                        {
                            var rVal = new double[Count];
                            for (int i = 0; i < rVal.Length; i++)
                            {
                                rVal[i] = System.Convert.ToDouble(Byte[i]);
                            }
                            return rVal;
                        }
                    case PnpDataType.Int16:
                        {
                            var rVal = new double[Count];
                            for (int i = 0; i < rVal.Length; i++)
                            {
                                rVal[i] = System.Convert.ToDouble(Int16[i]);
                            }
                            return rVal;
                        }
                    case PnpDataType.UInt16:
                        {
                            var rVal = new double[Count];
                            for (int i = 0; i < rVal.Length; i++)
                            {
                                rVal[i] = System.Convert.ToDouble(UInt16[i]);
                            }
                            return rVal;
                        }
                    case PnpDataType.Int32:
                        {
                            var rVal = new double[Count];
                            for (int i = 0; i < rVal.Length; i++)
                            {
                                rVal[i] = System.Convert.ToDouble(Int32[i]);
                            }
                            return rVal;
                        }
                    case PnpDataType.UInt32:
                        {
                            var rVal = new double[Count];
                            for (int i = 0; i < rVal.Length; i++)
                            {
                                rVal[i] = System.Convert.ToDouble(UInt32[i]);
                            }
                            return rVal;
                        }
                    case PnpDataType.Single:
                        {
                            var rVal = new double[Count];
                            for (int i = 0; i < rVal.Length; i++)
                            {
                                rVal[i] = System.Convert.ToDouble(Single[i]);
                            }
                            return rVal;
                        }
                    case PnpDataType.Double:
                        {
                            return (double[])Data;
                        }
                    default:
                        return null;
                }
            }
        }

        public bool HasData => Data != null;

        /// <summary>
        /// These typed views cast Data directly, so reading one that does not match the stored
        /// array type throws InvalidCastException.
        /// </summary>
        public short[] Int16 => (short[])Data;

        public int[] Int32 => (int[])Data;

        public object Tag { get; set; }
        public PnpSymbolInfo SymbolInfo { get; set; }

        public ushort[] UInt16 => (ushort[])Data;

        public uint[] UInt32 => (uint[])Data;

        public float[] Single => (float[])Data;

        /// <summary>
        /// Decodes the whole byte array held in Data.
        /// </summary>
        public string String => AsciiEncoding.GetString((byte[])Data);

        /// <summary>
        /// Reads one 19-byte descriptor: a 2-byte id, a 10-byte name with trailing zero characters
        /// trimmed, a 1-byte type, a 1-byte element size, a 2-byte count, a 1-byte autosend flag
        /// and 2 skipped bytes. The flag goes into the backing field so that no command is sent,
        /// and Reset then sizes Data for the new type and count.
        /// </summary>
        public void Deserialize(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            SymbolId = reader.ReadUInt16();
            SymbolName = AsciiEncoding.GetString(reader.ReadBytes(10)).TrimEnd((char)0);
            TypeOfValue = (PnpDataType)reader.ReadSByte();
            SizeOfType = (byte)reader.ReadSByte();
            Count = reader.ReadUInt16();
            bAutoSend = reader.ReadSByte() == 1;
            reader.ReadUInt16();
            Reset();
        }
        /// <summary>
        /// Reads Count elements of the declared type in BinaryReader's little-endian order and
        /// replaces Data with a new array. Byte and String take Count raw bytes, which can be fewer
        /// if the stream ends early. An unrecognized type reads nothing and leaves both Data and
        /// the stream position unchanged.
        /// </summary>
        public virtual void DeserializeData(BinaryReader reader)
        {
            switch (TypeOfValue)
            {
                case PnpDataType.UInt16:
                    {
                        var data = new ushort[Count];
                        for (int i = 0; i < Count; i++)
                        {
                            data[i] = reader.ReadUInt16();
                        }
                        Data = data;
                        return;
                    }
                case PnpDataType.Int16:
                    {
                        var data = new short[Count];
                        for (int i = 0; i < Count; i++)
                        {
                            data[i] = reader.ReadInt16();
                        }
                        Data = data;
                        return;
                    }
                case PnpDataType.UInt32:
                    {
                        var data = new uint[Count];
                        for (int i = 0; i < Count; i++)
                        {
                            data[i] = reader.ReadUInt32();
                        }
                        Data = data;
                        return;
                    }
                case PnpDataType.Int32:
                    {
                        var data = new int[Count];
                        for (int i = 0; i < Count; i++)
                        {
                            data[i] = reader.ReadInt32();
                        }
                        Data = data;
                        return;
                    }
                case PnpDataType.Byte:
                    {
                        Data = reader.ReadBytes(Count);
                        return;
                    }
                case PnpDataType.String:
                    {
                        Data = reader.ReadBytes(Count);
                        return;
                    }
                case PnpDataType.Single:
                    {
                        var data = new float[Count];
                        for (int i = 0; i < Count; i++)
                        {
                            data[i] = reader.ReadSingle();
                        }
                        Data = data;
                        return;
                    }
                case PnpDataType.Double:
                    {
                        var data = new double[Count];
                        for (int i = 0; i < Count; i++)
                        {
                            data[i] = reader.ReadDouble();
                        }
                        Data = data;
                        return;
                    }
            }
        }

        /// <summary>
        /// Replaces Data with a zero-filled array of Count elements of the declared type; an
        /// unrecognized type keeps the old Data.
        /// </summary>
        public void Reset()
        {
            switch (TypeOfValue)
            {
                case PnpDataType.UInt16:
                    {
                        Data = new ushort[Count];
                        return;
                    }
                case PnpDataType.Int16:
                    {
                        Data = new short[Count];
                        return;
                    }
                case PnpDataType.UInt32:
                    {
                        Data = new uint[Count];
                        return;
                    }
                case PnpDataType.Int32:
                    {
                        Data = new int[Count];
                        return;
                    }
                case PnpDataType.Byte:
                    {
                        Data = new byte[Count];
                        return;
                    }
                case PnpDataType.String:
                    {
                        Data = new byte[Count];
                        return;
                    }
                case PnpDataType.Single:
                    {
                        Data = new float[Count];
                        return;
                    }
                case PnpDataType.Double:
                    {
                        Data = new double[Count];
                        return;
                    }
            }
        }
        /// <summary>
        /// Writes the two-byte id followed by Count elements, the same layout DeserializeData
        /// expects after the id; a UInt16 symbol with count 2 takes 2 + 4 = 6 bytes. String writes
        /// the whole byte array regardless of Count, and an unrecognized type writes only the id.
        /// </summary>
        public virtual void SerializeData(BinaryWriter writer)
        {
            writer.Write(SymbolId);
            switch (TypeOfValue)
            {
                case PnpDataType.UInt16:
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            writer.Write(UInt16[i]);
                        }
                        return;
                    }
                case PnpDataType.Int16:
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            writer.Write(Int16[i]);
                        }
                        return;
                    }
                case PnpDataType.UInt32:
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            writer.Write(UInt32[i]);
                        }
                        return;
                    }
                case PnpDataType.Int32:
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            writer.Write(Int32[i]);
                        }
                        return;
                    }
                case PnpDataType.Byte:
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            writer.Write(Byte[i]);
                        }
                        return;
                    }
                case PnpDataType.String:
                    {
                        writer.Write(Byte);
                        return;
                    }
                case PnpDataType.Single:
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            writer.Write(Single[i]);
                        }
                        return;
                    }
                case PnpDataType.Double:
                    {
                        for (int i = 0; i < Count; i++)
                        {
                            writer.Write(Double[i]);
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Sends this item's current values to the device; Device must be set.
        /// </summary>
        public void Update()
        {
            Device.UpdateVar(this);
        }
    }

    /// <summary>
    /// Holds the parsed symbol table for one device. Device must be assigned before Deserialize so
    /// that each item receives it.
    /// </summary>
    public class PnpSymbolInfo
    {
        public PnpDevice Device { get; set; }
        private readonly PnpSymbolInfoItemCollection items = new PnpSymbolInfoItemCollection();
        public PnpSymbolInfoItemCollection Symbols => items;

        /// <summary>
        /// Rewinds to the start, skips 2 bytes, reads the symbol count and skips 2 more, then reads
        /// that many descriptors, so 3 symbols take 6 + 3 × 19 = 63 bytes. Each item reads from the
        /// same stream, so each descriptor starts where the previous one ended.
        /// </summary>
        public void Deserialize(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream) { BaseStream = { Position = 0 } };
            reader.ReadBytes(2);
            var symbols = (int)reader.ReadUInt16();
            reader.ReadUInt16();

            items.Clear();
            for (var i = 0; i < symbols; i++)
            {
                PnpSymbolInfoItem item = new PnpSymbolInfoItem();
                item.Deserialize(stream);
                item.Device = Device;
                item.SymbolInfo = this;
                items.Add(item);
            }
        }
    }
}
