/*
 * ChannelStatusChange carries one source status report from a Channel to subscribers: the raising
 * channel, the data source that reported it and the new status. Channel.SourceStatusChanged fills
 * all three properties and queues the object, and the status listener later hands it to
 * OnStatusChange and the StatusChange event. Each setter raises PropertyChanged with its own
 * property name, even when the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evvodor.Lanlebex.DeviceRemoting.Annotations;

namespace Evvodor.Lanlebex.DeviceRemoting.Channel
{
    /// <summary>
    ///     Channel status change class
    /// </summary>
    public class ChannelStatusChange : INotifyPropertyChanged
    {
        private Channel raisingChannel;
        private IVirtualDataSource source;
        private DataSourceStatus sourceStatus;

        public Channel RaisingChannel
        {
            get => raisingChannel;
            set
            {
                raisingChannel = value;
                OnPropertyChanged();
            }
        }

        public IVirtualDataSource Source
        {
            get => source;
            set
            {
                source = value;
                OnPropertyChanged();
            }
        }

        public DataSourceStatus SourceStatus
        {
            get => sourceStatus;
            set
            {
                sourceStatus = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
