namespace Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer
{
    /// <summary>
    /// The port of a network node that receives a command.
    /// </summary>
    public enum NetworkPort : byte
    {
        ApplicationPort,
        BootloaderPort,
        StreamingDeviceRemotingPort
    }
}
