/*
 * Statuses that a data source reports through StatusChanged; Channel keeps the latest in
 * SourceStatus, starting at Unavailable.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    public enum DataSourceStatus
    {
        Connected, 
        Lost, 
        Closed,
        Open,
        Opening, 
        OpenFailed, 
        Unavailable, 
        Available,
        Unauthorized,
        Unsupported
    }
}
