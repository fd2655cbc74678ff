/*
 * Handler shape a data source uses to report its new status; Channel subscribes to it when a
 * Source is assigned.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    public delegate void StatusChangedEventHandler(
        IVirtualDataSource source,
        DataSourceStatus status);
}
