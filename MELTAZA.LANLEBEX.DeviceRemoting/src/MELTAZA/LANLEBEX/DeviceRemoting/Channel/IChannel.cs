/*
 * Contract that a Channel exposes to devices and protocols. It covers the lifecycle, status,
 * byte-buffer setting, registered protocols and source, plus the entry points used to queue
 * finished protocol events and errors.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    using System.ComponentModel;
    using System.Threading.Tasks;

    using MELTAZA.LANLEBEX.DeviceRemoting.Helpers;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;

    public interface IChannel
    {
        #region Public Events

        event Channel.ChannelAcceptedEventHandler ChannelAccepted;

        event Channel.ChannelExceptionOccurredEventHandler     ChannelExceptionOccurred;

        event PropertyChangedEventHandler PropertyChanged;

        event Channel.ProtocolReceivedEventHandler ProtocolReceived;

        event Channel.ChannelStatusChangeEventHandler StatusChange;

        #endregion

        #region Public Properties

        DataSourceStatus SourceStatus { get; }

        ChannelStatus ChannelStatus { get; set; }

        bool Accepted { get; set; }

        /// <summary>
        /// 0 parses each received chunk alone; a positive value keeps up to that many bytes between
        /// chunks.
        /// </summary>
        int BufferSize { get; set; }

        ObservableConcurrentQueue<string> ChannelLog { get; set; }

        ProtocolCollection Protocols { get; }

        IVirtualDataSource Source { get; set; }

        object Tag { get; set; }
        
        int UnusedBytes { get; }
        
        #endregion
        
        #region Public Methods and Operators
        
        Task StartAsync();
        
        Task StopAsync();

        /// <summary>
        /// Queues a finished protocol event for delivery through ProtocolReceived on the channel's
        /// listener thread.
        /// </summary>
        void CompleteProtocolReceived(ProtocolEvent ev);

        void RaiseChannelException(ChannelException ex);

        void ResetChannel();

        void ResetProtocols();

        #endregion
    }
}
