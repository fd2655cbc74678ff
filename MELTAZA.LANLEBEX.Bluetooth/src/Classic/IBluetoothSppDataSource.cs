using MELTAZA.LANLEBEX.DeviceRemoting;

namespace MELTAZA.LANLEBEX.Bluetooth.Classic
{
    /// <summary>
    /// A device reached over the classic serial port profile.
    /// </summary>
    public interface IBluetoothSppDataSource : IBluetoothDataSource, IVirtualDataSource
    {
    }
}
