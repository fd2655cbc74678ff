namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// Result of a protocol item taking one byte: Next once the item is full.
    /// </summary>
    public enum ProtocolControl
    {
        Continue,
        Next
    }
}
