/*
 * Contract for a source of channels. It announces channels that are provided or that collapse, and
 * it can be asked, with cancellation, for a channel matching a ChannelFilter.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IChannelProvider
    {
        event ChannelEventHandler ChannelCollapsed;

        event ChannelEventHandler ChannelProvided;

        Task<Channel> RequestSpecificChannel(ChannelFilter filter, CancellationToken token = new CancellationToken());

        void Start();
    }
}
