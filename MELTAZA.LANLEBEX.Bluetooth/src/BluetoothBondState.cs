/*
 * Lists the bonding states carried as old and new values in bond-change events.
 */
namespace MELTAZA.LANLEBEX.Bluetooth
{
    public enum BluetoothBondState
    {
        Unknown,
        None,
        Bonding,
        Bonded
    }
}
