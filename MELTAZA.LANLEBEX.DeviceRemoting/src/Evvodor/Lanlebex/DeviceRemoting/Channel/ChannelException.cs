/*
 * Holds a channel with the exception it raised; this type does not itself derive from Exception.
 */
using System;

namespace Evvodor.Lanlebex.DeviceRemoting.Channel {

	public class ChannelException {

		public IChannel RaisingChannel { get; set; }

		public Exception SourceException { get; set; }
	}
}
