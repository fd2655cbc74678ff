/*
 * Names the connection kinds a Bluetooth data source reports through ConnectionType.
 */
namespace MELTAZA.LANLEBEX.Bluetooth
{
    public enum BluetoothDataType
    {
        Spp,
        TerminalIo
    }
}
