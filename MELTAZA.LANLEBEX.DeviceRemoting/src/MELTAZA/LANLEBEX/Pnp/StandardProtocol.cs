/*
 * Frames and unframes command packets for a channel. GetProtocolOutData builds an outgoing frame
 * as match bytes, length, XOR-ed length, transaction id, command, payload and a trailing validator
 * (a 16-bit CRC item by default) computed over everything after the match bytes; Send hands it to
 * the base class. Incoming bytes arrive one at a time through OnByteReceived, and ReadOffline
 * moves a step counter through the same fields in the same order, skipping any item that is null.
 * When a frame validates, ReadOffline builds a StandardProtocolEvent for the parent channel. The
 * step counter, the checked length and the transaction id persist between calls, and receiving is
 * guarded by ProtocolLocker.
 */
namespace MELTAZA.LANLEBEX.Pnp
{
    using System;
    using System.IO;
    using System.Threading;

    using MELTAZA.LANLEBEX.DeviceRemoting;
    using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

    public class StandardProtocol : Protocol
    {
        public const string STANDARDPROTOCOL_ID = "STANDARDPROTOCOL";
        const string STANDARDPROTOCOL_NAME = "Standard-Protocol";

        /// <summary>
        /// Lets one caller at a time into GetProtocolOutData; because a Mutex admits its owning
        /// thread again, the counter next to it is what rejects a nested call on that thread.
        /// </summary>
        private readonly Mutex protocolOutDataMutex = new Mutex();
        private readonly Random transactionGen = new Random((int)DateTime.Now.Ticks);
        private int counter;
        /// <summary>
        /// Command decoded in step 4 and passed into the completion event.
        /// </summary>
        private int iCmd;
        /// <summary>
        /// Receive state, as the next item in the order match (0), length (1), XOR length (2),
        /// transaction id (3), command (4), payload (5), validator (6); 7 means the frame is
        /// complete.
        /// </summary>
        private int iStep;
        /// <summary>
        /// Written into every outgoing frame and compared with the id of each incoming frame.
        /// </summary>
        private uint uiTransactionId;
        /// <summary>
        /// Plain length from LenIn, kept until step 2 checks the XOR copy against it.
        /// </summary>
        private uint unXorSize;
        /// <summary>
        /// Held by Send(int, MemoryStream) while a frame is built and sent, so two threads calling
        /// it send their frames one after the other.
        /// </summary>
        private object protocolOutDataLock = new object();

        public override string Id { get; } = STANDARDPROTOCOL_ID;

        public BufferProtocolItem BufferIn { get; set; }

        public BufferProtocolItem BufferOut { get; set; }

        public IntegerProtocolItem CmdIn { get; set; }

        public IntegerProtocolItem CmdOut { get; set; }

        /// <summary>
        /// Gets the incoming width but sets both directions; returns 0 when CmdIn is null.
        /// </summary>
        public int CommandWidth
        {
            get
            {
                if (this.CmdIn != null)
                {
                    return this.CmdIn.BufferSize;
                }

                return 0;
            }

            set
            {
                if (this.CmdIn != null)
                {
                    this.CmdIn.BufferSize = value;
                }

                if (this.CmdOut == null)
                {
                    return;
                }

                this.CmdOut.BufferSize = value;
            }
        }

        public bool IgnoreInvalidTransactionIds { get; set; }

        public IntegerProtocolItem LenIn { get; set; }

        public IntegerProtocolItem LenOut { get; set; }

        public IntegerProtocolItem LenOutXor { get; set; }

        /// <summary>
        /// Sets the width of all four length items at once; the getter reads LenIn only.
        /// </summary>
        public int LenWidth
        {
            get
            {
                if (this.LenIn != null)
                {
                    return this.LenIn.BufferSize;
                }

                return 0;
            }

            set
            {
                if (this.LenIn != null)
                {
                    this.LenIn.BufferSize = value;
                }

                if (this.LenOut != null)
                {
                    this.LenOut.BufferSize = value;
                }

                if (this.LenOutXor != null)
                {
                    this.LenOutXor.BufferSize = value;
                }

                if (this.LenXorIn == null)
                {
                    return;
                }

                this.LenXorIn.BufferSize = value;
            }
        }

        public IntegerProtocolItem LenXorIn { get; set; }

        /// <summary>
        /// Upper bound for the received length field; a larger value aborts the frame in step 1.
        /// </summary>
        public uint MaxProtocolSize { get; set; } = 65536u;

        public override string Name { get; } = STANDARDPROTOCOL_NAME;

        public ByteMatchProtocolItem MatchIn { get; set; }

        /// <summary>
        /// When true, the received length is taken to include the command bytes, and they are
        /// subtracted to get the payload size.
        /// </summary>
        public bool SubtractCommandFromLength { get; set; } = true;

        /// <summary>
        /// When true, the received length is taken to include the validator bytes, and they are
        /// subtracted to get the payload size.
        /// </summary>
        public bool SubtractValidatorFromLength { get; set; } = true;

        public IntegerProtocolItem TransactionIdIn { get; set; }

        public IntegerProtocolItem TransactionIdOut { get; set; }

        /// <summary>
        /// Counts bytes taken by the frame in progress; set to 0 when a byte does not complete the
        /// match and when validation fails.
        /// </summary>
        public long UsedBytes { get; set; }

        public DataValidatorProtocolItem ValidatorIn { get; set; }

        public DataValidatorProtocolItem ValidatorOut { get; set; }

        public StandardProtocol()
        {
            this.InitMeltazaDudProtocol();
        }

        /// <summary>
        /// Counts every byte, then runs the decoder under ProtocolLocker so ResetReceiving cannot
        /// change the step while a byte is being handled; a Complete result is handed to Parent
        /// before it is returned.
        /// </summary>
        public override StreamControl OnByteReceived(IVirtualDataSource sender, byte data)
        {
            this.IncomingByteCount++;
            lock (this.ProtocolLocker)
            {
                StandardProtocolEvent ev;
                StreamControl result = this.ReadOffline(data, out ev);
                if (result == StreamControl.Complete)
                {
                    this.Parent.CompleteProtocolReceived(ev);
                }

                return result;
            }
        }

        /// <summary>
        /// Sends the decoder back to waiting for match bytes.
        /// </summary>
        public override void ResetReceiving()
        {
            lock (this.ProtocolLocker)
            {
                base.ResetReceiving();
                this.iStep = 0;
            }
        }

        public override void Send(MemoryStream data)
        {
            this.Send(0, data);
        }

        /// <summary>
        /// Text goes out as command 0; GetProtocolOutData copies the data with ToArray and Length,
        /// so the stream's position after writing does not matter.
        /// </summary>
        public override void Send(string data)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(AsciiEncoding.GetBytes(data));
            this.Send(0, stream);
        }

        /// <summary>
        /// Builds one complete frame in a new stream. With the defaults (3 match bytes, 2-byte
        /// lengths, 4-byte id, 2-byte command, 2-byte CRC) and 10 payload bytes, dataSize is
        /// 10+2+4+2 = 18 and the frame is 3+2+2+4+2+10+2 = 25 bytes.
        /// </summary>
        public MemoryStream GetProtocolOutData(int outCmd, MemoryStream data)
        {
            this.protocolOutDataMutex.WaitOne();
            try
            {
                if (this.counter > 0)
                {
                    throw new Exception();
                }

                this.counter++;
                this.OutgoingPayloadBytesCount += data.Length;
                MemoryStream stream = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(stream);
                if (this.MatchIn != null)
                {
                    writer.Write(this.MatchIn.MatchBytes);
                }

                // Marks where the checksum starts, so it covers the lengths, id, command and
                // payload but not the match bytes.
                long validatorPosition = stream.Position;
                int dataSize = (int)data.Length;
                if (this.CmdOut != null)
                {
                    dataSize += this.CmdOut.BufferSize;
                }

                if (this.TransactionIdOut != null)
                {
                    dataSize += this.TransactionIdOut.BufferSize;
                }

                if (this.ValidatorOut != null)
                {
                    dataSize += this.ValidatorOut.Width;
                }
                
                if (this.LenOut != null)
                {
                    this.LenOut.Value = dataSize;
                    stream.Write(this.LenOut.Bytes, 0, this.LenOut.BufferSize);
                }

                if (this.LenOutXor != null)
                {
                    // The XOR copy lets the receiver check the length: for 18 it is 18 ^ 0xAAAA =
                    // 0xAAB8.
                    this.LenOutXor.Value = dataSize ^ '\uaaaa';
                    stream.Write(this.LenOutXor.Bytes, 0, this.LenOutXor.BufferSize);
                }

                if (this.TransactionIdOut != null)
                {
                    // BinaryWriter writes the uint as four little-endian bytes whatever
                    // TransactionIdOut's BufferSize is; that size is used only in the length.
                    writer.Write(this.uiTransactionId);
                }

                if (this.CmdOut != null)
                {
                    this.CmdOut.Value = outCmd;
                    stream.Write(this.CmdOut.Bytes, 0, this.CmdOut.BufferSize);
                }

                stream.Write(data.ToArray(), 0, (int)data.Length);
                // Flushed before ToArray so all written bytes are in the stream when the checksum
                // is computed.
                writer.Flush();
                
                if (this.ValidatorOut != null)
                {
                    byte[] buf = stream.ToArray();
                    for (int i = (int)validatorPosition; i < stream.Length; i++)
                    {
                        this.ValidatorOut.Listen(buf[i]);
                    }

                    // After the covered bytes go through Listen and then Post, Width bytes of
                    // ValidatorOut.Bytes are appended as the trailer.
                    this.ValidatorOut.Post();

                    stream.Write(this.ValidatorOut.Bytes, 0, this.ValidatorOut.Width);
                }

                return stream;
            }
            finally
            {
                this.counter--;
                this.protocolOutDataMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Feeds one received byte into the step machine. It returns None while outside a frame,
        /// Acquire while a frame is in progress, Abort when a check fails (the step goes back to
        /// 0), and Complete with ev set once the last item is done and validation passes. An absent
        /// item sets readMore, which advances the step and runs the switch again with the same
        /// byte.
        /// </summary>
        public StreamControl ReadOffline(byte data, out StandardProtocolEvent ev)
        {
            ev = null;
            bool readMore = true;
            // Cleared when the byte belongs to the validator itself, so the checksum bytes are not
            // fed into the checksum.
            bool doValidatorIn = true;
            while (readMore)
            {
                readMore = false;
                switch (this.iStep)
                {
                    case 0:
                        if (this.MatchIn == null)
                        {
                            readMore = true;
                            break;
                        }

                        // The return here means match bytes never reach Listen, and the validator
                        // is reset so each frame's checksum starts fresh.
                        if (this.MatchIn.Receive(data) == ProtocolControl.Next)
                        {
                            this.iStep += 1;
                            this.UsedBytes += this.MatchIn.MatchBytes.Length;
                            this.ValidatorIn.Reset();
                            return StreamControl.Acquire;
                        }

                        this.UsedBytes = 0L;
                        return StreamControl.None;
                    case 1:
                        if (this.LenIn == null)
                        {
                            readMore = true;
                            break;
                        }

                        this.UsedBytes += 1L;
                        if (this.LenIn.Receive(data) != ProtocolControl.Next)
                        {
                            break;
                        }

                        this.iStep += 1;
                        // Example with the defaults and 10 payload bytes: the sender's length is
                        // 18.
                        this.unXorSize = (uint)this.LenIn.Value;
                        if (this.unXorSize > this.MaxProtocolSize)
                        {
                            this.iStep = 0;
                            return StreamControl.Abort;
                        }

                        // Without an XOR copy the payload size is set here, and the extra
                        // increment skips step 2. Command and validator widths are subtracted when
                        // their flags are set, but the transaction id width is not; a zero length
                        // with no command aborts.
                        if (this.LenXorIn == null)
                        {
                            if (this.CmdIn == null && this.unXorSize == 0U)
                            {
                                this.iStep = 0;
                                return StreamControl.Abort;
                            }

                            uint lenHeaderSize = 0U;
                            if (this.CmdIn != null && this.SubtractCommandFromLength)
                            {
                                lenHeaderSize += (uint)this.CmdIn.BufferSize;
                            }

                            if (this.ValidatorIn != null && this.SubtractValidatorFromLength)
                            {
                                lenHeaderSize += (uint)this.ValidatorIn.Width;
                            }

                            // A length smaller than the header bytes it must include aborts
                            // instead of letting the uint subtraction wrap.
                            if (this.unXorSize < lenHeaderSize)
                            {
                                this.iStep = 0;
                                return StreamControl.Abort;
                            }

                            this.unXorSize -= lenHeaderSize;
                            this.BufferIn.BufferSize = (int)this.unXorSize;
                            this.iStep = this.iStep + 1;
                        }

                        break;
                    case 2:
                        if (this.LenXorIn == null)
                        {
                            readMore = true;
                            break;
                        }

                        this.UsedBytes += 1L;
                        if (this.LenXorIn.Receive(data) != ProtocolControl.Next)
                        {
                            break;
                        }

                        this.iStep = this.iStep + 1;
                        // Example: a received 0xAAB8 ^ 0xAAAAAAAA = 0xAAAA0012; the mask for a
                        // 2-byte field is 0xFFFF, which leaves 0x12 = 18, and that must equal the
                        // plain length.
                        uint xorSize = (uint)this.LenXorIn.Value;
                        xorSize ^= 0xAAAAAAAAu;
                        uint mask = 0U;
                        for (int i = 0; i < this.LenXorIn.BufferSize; i += 1)
                        {
                            mask |= 255u << (i * 8);
                        }

                        xorSize &= mask;
                        if (this.unXorSize != xorSize)
                        {
                            this.iStep = 0;
                            this.IncomingProtocolErrorCount += 1L;
                            return StreamControl.Abort;
                        }

                        // Here the transaction id width is subtracted too: with the defaults, 18 -
                        // (2+4+2) = 10 payload bytes.
                        uint xorHeaderSize = 0U;
                        if (this.CmdIn != null && this.SubtractCommandFromLength)
                        {
                            xorHeaderSize += (uint)this.CmdIn.BufferSize;
                        }

                        if (this.TransactionIdIn != null)
                        {
                            xorHeaderSize += (uint)this.TransactionIdIn.BufferSize;
                        }

                        if (this.ValidatorIn != null && this.SubtractValidatorFromLength)
                        {
                            xorHeaderSize += (uint)this.ValidatorIn.Width;
                        }

                        if (xorSize < xorHeaderSize)
                        {
                            this.iStep = 0;
                            this.IncomingProtocolErrorCount += 1L;
                            return StreamControl.Abort;
                        }

                        xorSize -= xorHeaderSize;
                        this.BufferIn.BufferSize = (int)xorSize;
                        break;
                    case 3:
                        if (this.TransactionIdIn == null)
                        {
                            readMore = true;
                            break;
                        }

                        this.UsedBytes += 1L;
                        if (this.TransactionIdIn.Receive(data) != ProtocolControl.Next)
                        {
                            break;
                        }

                        this.iStep = this.iStep + 1;
                        // With IgnoreInvalidTransactionIds false, a frame is accepted only if it
                        // carries the id last set by SetTransactionId, SetRandomTransactId or
                        // ResetList.
                        if (!this.IgnoreInvalidTransactionIds && this.uiTransactionId != this.TransactionIdIn.Value)
                        {
                            this.iStep = 0;
                            return StreamControl.Abort;
                        }

                        break;
                    case 4:
                        if (this.CmdIn == null)
                        {
                            readMore = true;
                            break;
                        }

                        this.UsedBytes += 1L;
                        if (this.CmdIn.Receive(data) != ProtocolControl.Next)
                        {
                            break;
                        }

                        this.iStep = this.iStep + 1;
                        this.iCmd = this.CmdIn.Value;
                        break;
                    case 5:
                        // An empty payload takes no byte; with a validator, readMore moves on to
                        // step 6 with the same byte.
                        if (this.BufferIn.BufferSize == 0)
                        {
                            if (this.ValidatorIn == null)
                            {
                                this.iStep = this.iStep + 1;
                            }
                            else
                            {
                                readMore = true;
                            }

                            break;
                        }

                        this.UsedBytes += 1L;
                        if (this.BufferIn.Receive(data) != ProtocolControl.Next)
                        {
                            break;
                        }

                        // Without a validator the extra increment goes straight to 7, so the frame
                        // completes on this byte.
                        this.iStep = this.iStep + 1;
                        if (this.ValidatorIn == null)
                        {
                            this.iStep = this.iStep + 1;
                        }

                        break;
                    case 6:
                        if (this.ValidatorIn != null)
                        {
                            this.UsedBytes += 1L;
                            doValidatorIn = false;
                            if (this.ValidatorIn.Receive(data) == ProtocolControl.Next)
                            {
                                this.iStep = this.iStep + 1;
                            }
                        }

                        break;
                }

                // An absent item advances the step and loops; otherwise the byte is added to the
                // incoming checksum unless step 6 took it as a validator byte or no validator is
                // set.
                if (readMore)
                {
                    this.iStep += 1;
                }
                else if (this.ValidatorIn != null && doValidatorIn)
                {
                    this.ValidatorIn.Listen(data);
                }

                // ResetList puts seven entries in ItemsIn, so reaching 7 means every step is done.
                // The step is reset before validation, so an invalid frame also starts over at the
                // match.
                if (this.iStep == ItemsIn.Count)
                {
                    this.iStep = 0;
                    if (this.ValidatorIn != null && !this.ValidatorIn.IsValid())
                    {
                        this.UsedBytes = 0L;
                        this.IncomingProtocolErrorCount += 1L;
                        return StreamControl.Abort;
                    }

                    this.IncomingProtocolCount += 1L;
                    this.IncomingPayloadBytesCount += this.BufferIn.BufferSize;
                    // The event is given the BufferIn item and the command from step 4.
                    ev = new StandardProtocolEvent(this.Parent, this, this.BufferIn, this.iCmd);
                    return StreamControl.Complete;
                }
            }

            // Reached when a byte was taken in without finishing the frame.
            return StreamControl.Acquire;
        }

        public void Send(int command)
        {
            MemoryStream stream = new MemoryStream();
            this.Send(command, stream);
        }

        /// <summary>
        /// The frame is built and sent inside protocolOutDataLock, then disposed after base.Send
        /// returns.
        /// </summary>
        public void Send(int command, MemoryStream data)
        {
            lock (this.protocolOutDataLock)
            {
                MemoryStream out_pi = this.GetProtocolOutData(command, data);
                base.Send(out_pi);
                out_pi.Dispose();
            }
        }

        /// <summary>
        /// Draws a new id from the generator seeded with the construction time.
        /// </summary>
        public void SetRandomTransactId()
        {
            this.uiTransactionId = (uint)this.transactionGen.Next();
        }

        public void SetTransactionId(uint id)
        {
            this.uiTransactionId = id;
        }

        /// <summary>
        /// The order of entries here is not the order of the receive steps; in ReadOffline only
        /// ItemsIn.Count is used. Also sets the transaction id to 1.
        /// </summary>
        protected void ResetList()
        {
            ItemsIn.Clear();
            ItemsIn.Add(this.ValidatorIn);
            ItemsIn.Add(this.MatchIn);
            ItemsIn.Add(this.BufferIn);
            ItemsIn.Add(this.LenIn);
            ItemsIn.Add(this.LenXorIn);
            ItemsIn.Add(this.TransactionIdIn);
            ItemsIn.Add(this.CmdIn);
            ItemsOut.Clear();
            this.uiTransactionId = 1u;
            ItemsOut.Add(this.ValidatorOut);
            ItemsOut.Add(this.BufferOut);
            ItemsOut.Add(this.LenOut);
            ItemsOut.Add(this.LenOutXor);
            ItemsOut.Add(this.TransactionIdOut);
            ItemsOut.Add(this.CmdOut);
        }

        /// <summary>
        /// Default setup: match bytes from "STA"; 2-byte length, XOR length and command; 4-byte
        /// transaction ids; and 2-byte CRC validators in both directions.
        /// </summary>
        private void InitMeltazaDudProtocol()
        {
            this.ValidatorIn = new Crc16DataValidatorProtocolItem(0)
                                {
                                    Width = 2
                                };
            
            this.MatchIn     = new ByteMatchProtocolItem();
            this.MatchIn.SetMatchBytes("STA");
            
            this.BufferIn    = new BufferProtocolItem();

            this.LenIn = new IntegerProtocolItem
                         {
                             BufferSize = 2
                         };

            this.LenXorIn = new IntegerProtocolItem
                            {
                                BufferSize = 2
                            };

            this.CmdIn = new IntegerProtocolItem
                         {
                             BufferSize = 2
                         };

            this.TransactionIdIn = new IntegerProtocolItem
                                   {
                                       BufferSize = 4
                                   };

            this.TransactionIdOut = new IntegerProtocolItem
                                    {
                                        BufferSize = 4
                                    };

            // ResetList, called last, overwrites this random id with 1, so a new instance uses 1
            // until one of the setters is called.
            this.uiTransactionId = (uint)this.transactionGen.Next();
            this.ValidatorOut = new Crc16DataValidatorProtocolItem(0)
                                {
                                    Width = 2
                                };

            this.BufferOut = new BufferProtocolItem();
            this.LenOut = new IntegerProtocolItem
                          {
                              BufferSize = 2
                          };

            this.LenOutXor = new IntegerProtocolItem
                             {
                                 BufferSize = 2
                             };

            this.CmdOut = new IntegerProtocolItem
                          {
                              BufferSize = 2
                          };

            this.ResetList();
        }
    }
}
