namespace MELTAZA.LANLEBEX.DeviceRemoting.Main
{
    // BasicProtocol imports this namespace; none of the types it uses are left in it.
}
