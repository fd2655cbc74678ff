namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    /// <summary>
    /// Represents the method that will handle the BytesSent event of a data source, raised once
    /// the bytes have been handed to the link.
    /// </summary>
    /// <param name="sender">
    /// The source of the event. 
    /// </param>
    /// <param name="bytes">
    /// The sent data as a buffer of bytes; only the first uiSize bytes were sent.
    /// </param>
    public delegate void BytesSentEventHandler(IVirtualDataSource sender, byte[] bytes, uint uiSize);
}
