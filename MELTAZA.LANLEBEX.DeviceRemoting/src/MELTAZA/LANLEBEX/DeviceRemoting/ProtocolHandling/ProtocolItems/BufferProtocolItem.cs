using System.IO;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems
{
    /// <summary>
    /// A protocol item that collects BufferSize bytes of a frame.
    /// </summary>
    public class BufferProtocolItem
    {
        public int BufferSize { get; set; }

        public MemoryStream Buffer { get; } = new MemoryStream();

        /// <summary>
        /// A copy of the bytes collected so far.
        /// </summary>
        public byte[] Bytes => Buffer.ToArray();

        public int Length => (int)Buffer.Length;

        /// <summary>
        /// Appends the byte and returns Next once BufferSize bytes are held.
        /// </summary>
        public virtual ProtocolControl Receive(byte data)
        {
            Buffer.Position = Buffer.Length;
            Buffer.WriteByte(data);
            return Length >= BufferSize ? ProtocolControl.Next : ProtocolControl.Continue;
        }

        public virtual void Reset()
        {
            Buffer.SetLength(0);
        }
    }
}
