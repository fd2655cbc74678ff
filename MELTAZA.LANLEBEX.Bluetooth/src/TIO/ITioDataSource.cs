/*
 * TIO data source that adds advertisement text and a settable signal strength.
 */
using MELTAZA.LANLEBEX.DeviceRemoting;

namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public interface ITioDataSource : IBluetoothDataSource, IVirtualDataSource
    {
        string Advertisement { get; }
        int Rssi { get; set; }
    }
}
