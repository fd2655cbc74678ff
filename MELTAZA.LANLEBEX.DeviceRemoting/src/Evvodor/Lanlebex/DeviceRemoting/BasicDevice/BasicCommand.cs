/*
 * Represents a command as two header bytes, a primary layer id and a command byte, plus a payload
 * stream. Constructors that take no layer default to FourthPartyMessages. The buffer constructor
 * splits received bytes into the two header bytes and the remaining payload.
 */
using Evvodor.Lanlebex.DeviceRemoting.ProtocolHandling.ProtocolItems;
using System;
using System.IO;
using System.Linq;

namespace Evvodor.Lanlebex.DeviceRemoting.BasicDevice {
	[Obsolete("BasicCommand is obsolete. Please use the unified evvodor protocol commands such as NetworkLayerCommand or ApplicationLayerCommand")]
	public class BasicCommand {

		public const int INDIVIDUAL_PRIMARY_LAYER_COMMAND_END = 251;

		#region constructors

		/// <summary>
		/// Leaves both header bytes at zero and Payload null.
		/// </summary>
		public BasicCommand() { }

		public BasicCommand(byte command) : this(PrimaryLayerIds.FourthPartyMessages, command) { }

		public BasicCommand(byte command, MemoryStream payload) : this(PrimaryLayerIds.FourthPartyMessages, command) {

			Payload = payload;
		}

		public BasicCommand(PrimaryLayerIds primaryLayer, byte command) {

			FirstCommandByte = (byte)primaryLayer;
			SecondCommandByte = command;
		}

		public BasicCommand(PrimaryLayerIds primaryLayer, byte command, MemoryStream payload) : this(primaryLayer, command) {

			Payload = payload;
		}

		/// <summary>
		/// Example: bytes {0x05, 0x01, 0x02, 0x41} give FirstCommandByte 5, SecondCommandByte 1 and
		/// payload {0x02, 0x41}; fewer than two bytes makes the indexing below throw.
		/// </summary>
		public BasicCommand(BufferProtocolItem bufferProtocolItem) {

			var encodedData = bufferProtocolItem.Bytes;

			var data = encodedData.Skip(2).ToArray();

			FirstCommandByte = encodedData[0];
			SecondCommandByte = encodedData[1];

			Payload = new MemoryStream(data);
		}

		#endregion constructors

		#region properties

		public byte FirstCommandByte { get; set; }

		public byte SecondCommandByte { get; set; }

		public MemoryStream Payload { get; set; }

		#endregion properties

		#region public methods

		/// <summary>
		/// Returns only the two header bytes; the payload is not included.
		/// </summary>
		public virtual byte[] GetCommandBytes() { return new byte[2] { FirstCommandByte, SecondCommandByte }; }

		#endregion public methods
	}
}
