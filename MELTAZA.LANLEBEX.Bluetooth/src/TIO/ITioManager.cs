/*
 * TIO manager that adds a DeviceUpdated event using the discovery handler signature.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public interface ITioManager : IBluetoothManager
    {
        event BluetoothDataSourceDiscoveredEventHandler DeviceUpdated;
    }
}
