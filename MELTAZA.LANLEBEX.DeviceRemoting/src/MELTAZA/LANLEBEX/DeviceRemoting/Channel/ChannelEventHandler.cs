/*
 * Handler shape for channel-provider events; it receives the sender and the affected channel.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    public delegate void ChannelEventHandler(object sender, Channel channel);
}
