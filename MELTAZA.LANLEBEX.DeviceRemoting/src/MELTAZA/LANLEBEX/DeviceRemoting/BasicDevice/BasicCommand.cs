/*
 * Models a device command as two header bytes plus an optional payload stream. The header bytes
 * are a primary-layer id and a command byte. Outgoing commands are built from a layer and a
 * command, and the layer defaults to ApplicationStart when only a command byte is given. Incoming
 * commands are split from a BufferProtocolItem, and everything after its first two bytes becomes
 * the payload stream.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.BasicDevice
{
    using System.IO;
    using System.Linq;

    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

    public class BasicCommand
    {
        public const int INDIVIDUAL_PRIMARY_LAYER_COMMAND_END = 251;

        public enum PrimaryLayerCommands : byte
        {
            DumbCommand = 100,

            GetDriverName = 0xFE,

            GetSoftwareVersion = 0xFF,
        }

        public enum PrimaryLayerIds : byte
        {
            SimpleAuthentication = 1,
            SecureAuthentication = 2,
            SequenceTracker = 3,
            DeviceControl = 4,
            Bsl = 5,
            Fota = 6,
            DriverManager = 7,
            DataLogging = 8,

            ApplicationStart = 128
        }

        public byte FirstCommandByte { get; set; }

        public byte SecondCommandByte { get; set; }

        public MemoryStream Payload { get; set; }
        
        /// <summary>
        /// Returns only the two header bytes; the payload is not included.
        /// </summary>
        public virtual byte[] GetCommandBytes()
        {
            return new[] { this.FirstCommandByte, this.SecondCommandByte };
        }

        public BasicCommand()
        {
        }

        public BasicCommand(byte command) : this(PrimaryLayerIds.ApplicationStart, command)
        {
        }

        public BasicCommand(byte command, MemoryStream payload) : this(PrimaryLayerIds.ApplicationStart, command)
        {
            this.Payload = payload;
        }

        public BasicCommand(PrimaryLayerIds primaryLayer, byte command)
        {
            this.FirstCommandByte = (byte)primaryLayer;
            this.SecondCommandByte = command;
        }

        public BasicCommand(PrimaryLayerIds primaryLayer, byte command, MemoryStream payload)
            : this(primaryLayer, command)
        {
            this.Payload = payload;
        }

        /// <summary>
        /// The buffer must hold at least two bytes, because both header bytes are indexed directly.
        /// A buffer of exactly two bytes yields an empty payload stream.
        /// </summary>
        public BasicCommand(BufferProtocolItem bufferProtocolItem)
        {
            byte[] bufferProtocolbytes = bufferProtocolItem.Bytes;
            byte[] bytesLessPrefix = bufferProtocolbytes.Skip(2).ToArray();

            this.FirstCommandByte = bufferProtocolbytes[0];
            this.SecondCommandByte = bufferProtocolbytes[1];
            this.Payload = new MemoryStream(bytesLessPrefix);
        }
    }
}
