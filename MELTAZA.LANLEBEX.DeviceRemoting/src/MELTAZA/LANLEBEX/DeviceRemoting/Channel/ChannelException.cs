/*
 * Pairs an exception with the channel it came from. Channel logs the message of SourceException
 * before raising ChannelExceptionOccurred.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    using System;

    public class ChannelException
    {
        public IChannel RaisingChannel { get; set; }

        public Exception SourceException { get; set; }

        public ChannelException()
        {
        }
    }
}
