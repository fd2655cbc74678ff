/*
 * ChannelContainer gathers channels from registered channel providers. Registering a provider
 * attaches handlers to its ChannelProvided and ChannelCollapsed events, which add a channel to
 * Channels or remove it, ignoring duplicates and unknown channels. Unregistering detaches those
 * handlers, and both calls return false when nothing changed. UnusedChannels and
 * StopAllUnAcceptedChannels act on the channels whose Accepted flag is false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.Annotations;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ChannelContainer
{
    public class ChannelContainer : INotifyPropertyChanged
    {
        private readonly List<IChannelProvider> channelProvider = new List<IChannelProvider>();

        public ChannelContainer()
        {           
        }

        /// <summary>
        /// Builds a new list on every read, so it is a snapshot that later Accepted or collection
        /// changes do not update.
        /// </summary>
        public List<Channel.Channel> UnusedChannels =>
            Channels.Values.Where(x => !x.Accepted).ToList();

        public ChannelCollection Channels { get; } = new ChannelCollection();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool RegisterChannelProvider(IChannelProvider newChannelProvider)
        {
            bool success = false;

            // The Contains check keeps each provider's handlers attached only once, judged by the
            // provider's equality.
            if (!channelProvider.Contains(newChannelProvider))
            {
                channelProvider.Add(newChannelProvider);
                newChannelProvider.ChannelProvided += channelProvider_ChannelProvided;
                newChannelProvider.ChannelCollapsed += channelProvider_ChannelCollapsed;
                success = true;
            }

            return success;
        }

        /// <summary>
        /// Being async void, it returns at its first await, and callers cannot wait for the stops,
        /// which run concurrently and are joined by Task.WhenAll.
        /// </summary>
        public async void StopAllUnAcceptedChannels()
        {
            List<Task> t = new List<Task>();

            foreach (Channel.Channel channel in Channels.Values)
            {
                if (!channel.Accepted)
                    t.Add(channel.StopAsync());
            }

            await Task.WhenAll(t);
        }

        public bool UnregisterChannelProvider(IChannelProvider registeredChannelProvider)
        {
            bool success = false;

            if (channelProvider.Contains(registeredChannelProvider))
            {
                registeredChannelProvider.ChannelProvided -= channelProvider_ChannelProvided;
                registeredChannelProvider.ChannelCollapsed -= channelProvider_ChannelCollapsed;
                channelProvider.Remove(registeredChannelProvider);
                success = true;
            }

            return success;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void channelProvider_ChannelCollapsed(object sender, Channel.Channel channel)
        {
            if (Channels.Contains(channel))
            {
                Channels.Remove(channel);
            }
        }

        private void channelProvider_ChannelProvided(object sender, Channel.Channel channel)
        {
            if (!Channels.Contains(channel))
            {
                Channels.Add(channel);
            }
        }
    }
}
