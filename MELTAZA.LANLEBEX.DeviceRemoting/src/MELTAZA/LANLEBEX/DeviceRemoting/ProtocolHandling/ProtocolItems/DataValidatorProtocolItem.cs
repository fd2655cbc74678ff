namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems
{
    /// <summary>
    /// Adds an IsValid function to a BufferProtocolItem.
    /// </summary>
    public class DataValidatorProtocolItem : IntegerProtocolItem
    {
        /// <summary>
        /// Width is another name for BufferSize, which also selects how Value is encoded.
        /// </summary>
        public int Width
        {
            get
            {
                return BufferSize;
            }

            set
            {
                BufferSize = value;
            }
        }

        /// <summary>
        /// Accepts every packet unless a subclass overrides it.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        ///  Listens to incomming bytes for validating incoming protocol packet.
        /// </summary>
        public virtual void Listen(byte data)
        {
        }

        public virtual void Post()
        {
        }
    }
}
