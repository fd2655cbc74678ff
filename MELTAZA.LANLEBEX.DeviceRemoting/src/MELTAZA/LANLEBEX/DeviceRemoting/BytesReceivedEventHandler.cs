namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    /// <summary>
    /// Represents the method that will handle the BytesReceivedEvent of a
    /// VirtualDataSource class.
    /// </summary>
    /// <param name="sender">
    /// The source of the event. 
    /// </param>
    /// <param name="bytes">
    /// The receive data as a buffer of bytes.
    /// </param>
    public delegate void BytesReceivedEventHandler(IVirtualDataSource sender, byte[] bytes, uint uiSize);
}
