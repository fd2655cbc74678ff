namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    using System.Threading.Tasks;

    /// <summary>
    /// Byte transport behind a Channel. Channel subscribes to both events when the source is
    /// assigned.
    /// </summary>
    public interface IVirtualDataSource
    {
        /// <summary>
        /// Occurs when bytes are received.
        /// </summary>
        event BytesReceivedEventHandler BytesReceived;

        /// <summary>
        /// Channel queues these changes and re-raises them on its own listener thread.
        /// </summary>
        event StatusChangedEventHandler StatusChanged;

        /// <summary>
        /// A unique name of the data channel/connection
        /// </summary>
        string Name { get; set; }

        object Parameter { get; set; }

        void SendBytes(byte[] bytes, uint uiSize);

        Task StartAsync();

        Task StopAsync();
    }
}
