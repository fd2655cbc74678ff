/*
 * Builds and parses the simple authentication command. Its first two bytes are the
 * SimpleAuthentication layer id and command byte 0x01, and its payload starts with a type or
 * status byte followed by key bytes. Outgoing commands write the type and then the key. Incoming
 * commands read the first byte and are marked failed when it is 0x00 or AddressNotResolvable;
 * otherwise the rest of the payload is copied into Key.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Authentication
{
    using System.IO;

    using MELTAZA.LANLEBEX.DeviceRemoting.BasicDevice;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.ProtocolItems;

    public class SimpleAuthenticationCommand : BasicCommand
    {
        #region Fields
        
        private const byte DENIED_DEFAULT_VALUE = 0x00;

        private const byte SIMPLE_AUTHENTICATION_COMMAND = 0x01;

        #endregion

        #region Enums

        public enum SimpleAuthenticationCommandType: byte
        {
            // Real status value is default 0x00
            AuthenticateWithKey = 0x01,
            AuthenticateWithToken = 0x2,
            // Result sent when the address in the authentication command cannot be resolved
            AddressNotResolvable = 0x0a
        }

        #endregion

        public SimpleAuthenticationCommandType CommandType { get; set; }

        public byte[] Key { get; set; }

        public bool AuthenticationFailed { get; set; }

        /// <summary>
        /// Builds only the header: Payload stays null, and CommandType is not taken from the
        /// argument.
        /// </summary>
        public SimpleAuthenticationCommand(SimpleAuthenticationCommandType command) : base(PrimaryLayerIds.SimpleAuthentication, SIMPLE_AUTHENTICATION_COMMAND)
        {
        }


        public SimpleAuthenticationCommand(SimpleAuthenticationCommandType command, byte[] key) : base(PrimaryLayerIds.SimpleAuthentication, SIMPLE_AUTHENTICATION_COMMAND)
        {
            MemoryStream payload = new MemoryStream();

            payload.WriteByte((byte)command);
            payload.Write(key, 0, key.Length);
            this.Payload = payload;
        }

        public SimpleAuthenticationCommand(BufferProtocolItem bufferProtocolItem) : base(bufferProtocolItem)
        {
            int status = this.Payload.ReadByte();

            this.CommandType = (SimpleAuthenticationCommandType)(byte)status;

            // Status 0x00 is the device's denial value and has no enum member, so it is compared
            // as a raw int.
            if (status == DENIED_DEFAULT_VALUE || this.CommandType == SimpleAuthenticationCommandType.AddressNotResolvable)
            {
                this.AuthenticationFailed = true;
            }
            else
            {
                // Key is everything after the status byte: a 5-byte payload gives a 4-byte key.
                int length = (int)(this.Payload.Length - 1);
                this.Key = new byte[length];
                this.Payload.Read(this.Key, 0, length);
            }

            // Rewinding lets later readers of Payload see the whole payload again, including the
            // status byte.
            this.Payload.Position = 0;
        }

    }
}
