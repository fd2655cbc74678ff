/*
 * Lists the adapter power states that adapter state-change events report.
 */
namespace MELTAZA.LANLEBEX.Bluetooth
{
    public enum BluetoothAdapterState
    {
        Unknown,
        PoweredOff,
        PoweredOn
    }
}
