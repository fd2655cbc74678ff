/*
 * Signature shared by events that hand over one discovered or updated Bluetooth data source.
 */
namespace MELTAZA.LANLEBEX.Bluetooth
{
    public delegate void BluetoothDataSourceDiscoveredEventHandler(object sender, IBluetoothDataSource device);
}
