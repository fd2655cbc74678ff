/*
 * Builds and parses the simple authentication command under the SimpleAuthentication layer with a
 * fixed second command byte; its payload is one command-type byte followed by the key bytes.
 */
using Evvodor.Lanlebex.DeviceRemoting.BasicDevice;
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.ProtocolItems;
using System.IO;

namespace Evvodor.Lanlebex.DeviceRemoting.Authentication {
	public class SimpleAuthenticationCommand : BasicCommand {

		private const byte DENIED_DEFAULT_VALUE = 0x00;

		private const byte SIMPLE_AUTHENTICATION_COMMAND = 0x01;

		#region constructors

		public SimpleAuthenticationCommand(SimpleAuthenticationCommandType command) : base(PrimaryLayerIds.SimpleAuthentication, SIMPLE_AUTHENTICATION_COMMAND) { }

		/// <summary>
		/// Example: command type 2 with key {0xAA, 0xBB} gives payload {0x02, 0xAA, 0xBB}, and the
		/// stream is left positioned at its end after writing.
		/// </summary>
		public SimpleAuthenticationCommand(SimpleAuthenticationCommandType command, byte[] key) : base(PrimaryLayerIds.SimpleAuthentication, SIMPLE_AUTHENTICATION_COMMAND) {

			var memoryStream = new MemoryStream();

			memoryStream.WriteByte((byte)command);
			memoryStream.Write(key, 0, key.Length);

			Payload = memoryStream;
		}

		public SimpleAuthenticationCommand(BufferProtocolItem bufferProtocolItem) : base(bufferProtocolItem) {

			var result = Payload.ReadByte();

			CommandType = (SimpleAuthenticationCommandType)(byte)result;

			// A zero type byte or AddressNotResolvable marks failure, and Key stays null in that
			// case.
			if (result == DENIED_DEFAULT_VALUE || CommandType == SimpleAuthenticationCommandType.AddressNotResolvable) {

				AuthenticationFailed = true;
			}
			else {

				// Key takes every payload byte after the type byte, so a 3-byte payload gives a
				// 2-byte key.
				var i = (int)(Payload.Length - 1);

				Key = new byte[i];

				Payload.Read(Key, 0, i);
			}

			// Rewinds so that later readers of Payload start at the type byte again.
			Payload.Position = 0;
		}

		#endregion constructors

		#region public properties

		public bool AuthenticationFailed { get; set; }

		public SimpleAuthenticationCommandType CommandType { get; set; }

		public byte[] Key { get; set; }

		#endregion public properties
	}
}
