/*
 * Lifecycle states of a Channel. StartAsync and StopAsync ignore calls made while the channel is
 * already in or entering their target state.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    public enum ChannelStatus
    {
        Stopped,
        Starting,
        Started,
        Stopping
    }
}
