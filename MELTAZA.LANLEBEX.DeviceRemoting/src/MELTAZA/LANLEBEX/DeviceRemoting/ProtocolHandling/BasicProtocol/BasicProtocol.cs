/*
 * Frames and unframes messages of the basic device protocol. A frame is a 2-byte length, its
 * bitwise complement, a body of command bytes plus payload, and a 2-byte CRC16 over the body only;
 * the length counts the body plus the CRC. OnByteReceived runs a four-step state machine over
 * ItemsIn, one byte per call, and hands each finished frame to Parent as a typed event. Send
 * builds an outgoing frame through GetProtocolOutData from the ItemsOut items. Receiving state is
 * guarded by ProtocolLocker and cleared through ResetReceiving.
 */
using System;
using System.Threading;
using System.IO;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.BasicDevice;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;
using MELTAZA.LANLEBEX.DeviceRemoting.Main;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol
{
    public class BasicProtocol : Protocol
    {
        public const int MAX_PROT_SIZE_DEVICE_SEARCH = 65535;
        public const int MAX_PROT_SIZE_CONNECTED = 65535;

        public const string BASICPROTOCOL_ID = "BASICPROTOCOL";
        private const string BASICPROTOCOL_NAME = "Basic-Protocol";

        #region PROTOCOL RECEIVING ITEMS

        private readonly IntegerProtocolItem len;
        private readonly IntegerProtocolItem lenXor;
        private readonly BufferProtocolItem buffer;
        private readonly DataValidatorProtocolItem validator;
        private const int CRC16_DEFAULT_WIDTH = 2;

        #endregion

        #region PROTOCOL SENDING ITEMS

        private readonly Mutex protocolOutDataMutex = new Mutex();
        private readonly object protocolOutDataLock = new object();

        private readonly IntegerProtocolItem lenOut;
        private readonly IntegerProtocolItem lenOutXor;

        //command and/or device data
        private readonly BufferProtocolItem bufferOut;

        private readonly DataValidatorProtocolItem validatorOut;

        #endregion

        #region STATEMACHINE

        /// <summary>
        /// Index into ItemsIn of the item being filled: 0 is the length, 1 the complement, 2 the
        /// body and 3 the CRC. Reaching ItemsIn.Count means a whole frame has arrived.
        /// </summary>
        private int currentStepInReceivingStatemachine;
        /// <summary>
        /// True once a frame start has been accepted, so later bytes of the length field skip the
        /// start check.
        /// </summary>
        private bool aquire;

        #endregion STATEMACHINE

        public override string Name { get; } = BASICPROTOCOL_NAME;
        public override string Id { get; } = BASICPROTOCOL_ID;

        /// <summary>
        ///     Defines the basic protocol frame.
        /// </summary>
        public BasicProtocol()
        {
            len = new IntegerProtocolItem { BufferSize = 2 };
            lenXor = new IntegerProtocolItem { BufferSize = 2 };
            buffer = new BufferProtocolItem();
            // Only the incoming validator sets Flip, which makes its 2-byte Value big-endian. The
            // length items and the outgoing validator stay little-endian.
            validator = new Crc16DataValidatorProtocolItem(MAX_PROT_SIZE_CONNECTED) { Width = CRC16_DEFAULT_WIDTH, Flip = true };
            ItemsIn.Clear();
            ItemsIn.Add(len);
            ItemsIn.Add(lenXor);
            ItemsIn.Add(buffer);
            ItemsIn.Add(validator);

            lenOut = new IntegerProtocolItem { BufferSize = 2 };
            lenOutXor = new IntegerProtocolItem { BufferSize = 2 };
            bufferOut = new BufferProtocolItem();
            validatorOut = new Crc16DataValidatorProtocolItem(MAX_PROT_SIZE_CONNECTED){ Width = CRC16_DEFAULT_WIDTH, Flip = false};

            ItemsOut.Clear();
            ItemsOut.Add(lenOut);
            ItemsOut.Add(lenOutXor);
            ItemsOut.Add(bufferOut);
            ItemsOut.Add(validatorOut);
        }

        public DataValidatorProtocolItem ValidatorIn => validator;
        public BufferProtocolItem BufferIn => buffer;
        public IntegerProtocolItem LenIn => len;
        public IntegerProtocolItem LenInXor => lenXor;

        public DataValidatorProtocolItem ValidatorOut => validatorOut;
        public BufferProtocolItem BufferOut => bufferOut;
        public IntegerProtocolItem LenOut => lenOut;
        public IntegerProtocolItem LenOutXor => lenOutXor;

        /// <summary>
        /// When true, the default, frames whose body starts with the dump code 100 are raised as a
        /// plain BasicProtocolEvent instead of a DumpProtocolEvent.
        /// </summary>
        private bool dumpDirectReceive = true;

        public bool DumpDirectReceive
        {
            get { return dumpDirectReceive; }
            set { this.dumpDirectReceive = value; }
        }

        public override StreamControl OnByteReceived(IVirtualDataSource sender, byte data)
        {
            if (!Enabled)
                return StreamControl.None;

            IncomingByteCount++;

            lock (ProtocolLocker)
            {
                bool passData = false;
                StreamControl result = StreamControl.None;

                switch (currentStepInReceivingStatemachine)
                {
                    case 0:
                        if (!aquire)
                        {
                            // While idle, a byte of 0, 1 or 2 is dropped. A larger byte starts
                            // acquisition and also becomes the first length byte.
                            if (data > 2)
                            {
                                // Acquire is returned only on this starting byte; later bytes
                                // return None until the frame completes or aborts.
                                result = StreamControl.Acquire;
                                aquire = true;
                            }
                            else
                            {
                                return StreamControl.None;
                            }
                        }

                        if (len.Receive(data) == ProtocolControl.Next)
                        {
                                currentStepInReceivingStatemachine++;
                        }
                        break;

                    case 1:
                        if (lenXor.Receive(data) == ProtocolControl.Next)
                        {
                            // Complement check: a length of 6 (0x0006) must come with 0xFFF9. On a
                            // mismatch the machine restarts and the caller gets Abort.
                            UInt16 length = (UInt16)(len.Value);
                            UInt16 expectedLengthXor = (UInt16)~length;
                            UInt16 receivedLengthXor = (UInt16)lenXor.Value;


                            if (expectedLengthXor == receivedLengthXor)
                            {
                                // The body excludes the CRC, so a length of 6 gives a 4-byte body
                                // followed by 2 CRC bytes.
                                buffer.BufferSize = len.Value - CRC16_DEFAULT_WIDTH; // Minus CRC bytes
                                currentStepInReceivingStatemachine++;

                            }
                            else
                            {
                                currentStepInReceivingStatemachine = 0;
                                aquire = false;
                                //checksum error
                                return StreamControl.Abort;
                            }
                        }
                        break;
                    case 2:
                        // Only body bytes are fed to the validator. This matches the sender, which
                        // computes the CRC from just after the length fields.
                        passData = true;
                        if (buffer.Receive(data) == ProtocolControl.Next)
                        {
                            currentStepInReceivingStatemachine++;
                        }
                        break;

                    case 3:
                        if (validator.Receive(data) == ProtocolControl.Next)
                        {
                            currentStepInReceivingStatemachine++;
                        }
                        break;
                }

                if (passData)
                    validator.Listen(data);

                // State is reset before validation, so the next byte starts a new frame whether
                // this one passes or fails.
                if (currentStepInReceivingStatemachine == ItemsIn.Count)
                {
                    passData = false;
                    currentStepInReceivingStatemachine = 0;
                    aquire = false;


                    if (!validator.IsValid())
                    {
                        // A failed CRC is reported to Parent as an ErrorProtocolEvent with no
                        // buffer, and the caller gets Abort.
                        IncomingProtocolErrorCount++;

                        var e = new ErrorProtocolEvent(this.Parent, this, null);
                        Parent?.CompleteProtocolReceived(e);

                        return StreamControl.Abort;
                    }

                    // The first body byte picks the event type. 100 gives a dump event only when
                    // DumpDirectReceive is false and the body has more than one byte. 1 gives an
                    // authentication event. Any other value gives a plain event.
                    BasicProtocolEvent e1;

                    //Dump = 100
                    if( buffer.Bytes[0] == 100 && !dumpDirectReceive && buffer.Length > 1 )
                        e1 = new DumpProtocolEvent(this.Parent, this, buffer);
                    //Authentication = 1
                    else if( buffer.Bytes[0] == 1 )
                        e1 = new AuthenticationProtocolEvent(this.Parent, this, buffer);
                    else
                        e1 = new BasicProtocolEvent(this.Parent, this, buffer);
                   
                    Parent?.CompleteProtocolReceived(e1);
                    
                    return StreamControl.Complete;
                }
                return result;
            }
        }


        public void Send(BasicCommand command)
        {
            lock (protocolOutDataLock)
            {
                // A command without payload is sent with an empty stream, so the frame holds just
                // the command bytes.
                var buffer = command.Payload ?? new MemoryStream();
                var protocolData = GetProtocolOutData(command, buffer);
                Send(protocolData);
                protocolData.Dispose();
            }
        }

        public override void ResetReceiving()
        {
            // Takes the same lock as OnByteReceived, so a reset never lands in the middle of
            // processing a byte.
            lock (ProtocolLocker)
            {
                base.ResetReceiving();
                currentStepInReceivingStatemachine = 0;
                aquire = false;
            }
        }

        private MemoryStream GetProtocolOutData(BasicCommand command, MemoryStream playloadData)
        {
            protocolOutDataMutex.WaitOne();
            try
            {
                // Only payload bytes are counted here; command bytes, length fields and CRC are
                // not.
                OutgoingPayloadBytesCount += playloadData.Length;

                MemoryStream sendBuffer = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(sendBuffer);

                var commandBytes = command.GetCommandBytes();

                // Example: 1 command byte and 3 payload bytes give dataLen 4 + 2 CRC = 6. It is
                // written as 06 00, then its complement 0xFFF9 as F9 FF.
                int dataLen = (int) (playloadData.Length + commandBytes.Length);

                if (ValidatorOut != null)
                    dataLen += ValidatorOut.Width;

                if (LenOut != null)
                {
                    LenOut.Value = dataLen;
                    sendBuffer.Write(LenOut.Bytes, 0, LenOut.BufferSize);
                }

                if (LenOutXor != null)
                {
                    LenOutXor.Value = dataLen ^ 0xFFFF;
                    sendBuffer.Write(LenOutXor.Bytes, 0, LenOutXor.BufferSize);
                }

                // Marks where the body starts, so the CRC below covers only the command and
                // payload bytes.
                int posOfCrcStart = (int)sendBuffer.Position;

                sendBuffer.Write(commandBytes, 0, commandBytes.Length);
                sendBuffer.Write(playloadData.ToArray(), 0, (int) playloadData.Length);

                binaryWriter.Flush();

                if (ValidatorOut != null)
                {
                    var bytes = sendBuffer.ToArray();
                    // Each body byte is fed to the validator, Post finishes the checksum, and its
                    // Width bytes are appended after the body. The stream is returned with
                    // Position at its end.
                    for (int i = posOfCrcStart; i < sendBuffer.Length; i++)
                    {
                        ValidatorOut.Listen(bytes[i]);
                    }
                    ValidatorOut.Post();
                    sendBuffer.Write(ValidatorOut.Bytes, 0, ValidatorOut.Width);
                }

                return sendBuffer;
            }
            finally
            {
                protocolOutDataMutex.ReleaseMutex();
            }
        }
    }
}
