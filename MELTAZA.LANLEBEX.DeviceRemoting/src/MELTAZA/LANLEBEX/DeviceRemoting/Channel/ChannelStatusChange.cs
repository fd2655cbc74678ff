/*
 * Describes one change of a data source's status. The change travels from Channel's source
 * callback through the status queue to StatusChange subscribers, and it names the source, the new
 * status and the channel that raised it. Every property setter raises PropertyChanged, even when
 * the value is unchanged.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using Annotations;

    public class ChannelStatusChange : INotifyPropertyChanged
    {
        
        #region Constructors

        public ChannelStatusChange()
        {
        }

        #endregion

        #region Fields

        private Channel raisingChannel;
        private IVirtualDataSource source;
        private DataSourceStatus sourceStatus;
        
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public Channel RaisingChannel
        {
            get
            {
                return this.raisingChannel;
            }
            set
            {
                this.raisingChannel = value;
                this.OnPropertyChanged();
            }
        }

        public IVirtualDataSource Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
                this.OnPropertyChanged();
            }
        }

        public DataSourceStatus SourceStatus
        {
            get
            {
                return this.sourceStatus;
            }
            set
            {
                this.sourceStatus = value;
                this.OnPropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters need not pass it. The
        /// event is raised on whatever thread sets the property.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
