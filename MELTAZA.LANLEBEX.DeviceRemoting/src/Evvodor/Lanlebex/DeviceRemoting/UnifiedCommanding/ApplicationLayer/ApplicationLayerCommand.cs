using System.IO;
using Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer;

namespace Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.ApplicationLayer
{
    /// <summary>
    /// A command of the unified protocol: two command bytes and a payload, sent to a node and
    /// port, answered by a status byte and the command's content.
    /// </summary>
    public abstract class ApplicationLayerCommand
    {
        /// <summary>
        /// The status byte of a reply that carries the command's content.
        /// </summary>
        public const byte SUCCESS_STATUS = 0;

        public virtual byte PrimaryCommandByte { get; set; }

        public virtual byte SecondaryCommandByte { get; set; }

        public NetworkNode Target { get; set; } = NetworkNode.Lanlebex;

        public NetworkPort TargetPort { get; set; } = NetworkPort.ApplicationPort;

        /// <summary>
        /// The status byte of the last reply read.
        /// </summary>
        public byte ResponseStatus { get; set; }

        /// <summary>
        /// Writes the command bytes; subclasses append their parameters after calling the base.
        /// </summary>
        public virtual void CreatePayload(BinaryWriter writer)
        {
            writer.Write(PrimaryCommandByte);
            writer.Write(SecondaryCommandByte);
        }

        /// <summary>
        /// Reads the command's content that follows a success status.
        /// </summary>
        public virtual void ReadSuccessContent(BinaryReader reader)
        {
        }

        /// <summary>
        /// Reads a reply (command bytes, status, content); the content is read only on success.
        /// </summary>
        public bool ReadFromProtocolPayload(MemoryStream payload)
        {
            var reader = new BinaryReader(payload);
            if (reader.ReadByte() != PrimaryCommandByte || reader.ReadByte() != SecondaryCommandByte)
            {
                return false;
            }
            ResponseStatus = reader.ReadByte();
            if (ResponseStatus != SUCCESS_STATUS)
            {
                return false;
            }
            ReadSuccessContent(reader);
            return true;
        }
    }
}
