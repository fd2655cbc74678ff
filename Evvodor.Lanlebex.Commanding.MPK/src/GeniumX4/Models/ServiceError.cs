/*
 * Service error codes: negative values -3 to -1, then 0 and 3 through 11, with 1 and 2 unassigned.
 */
namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Models
{
    public enum ServiceError
    {
        NextMaintenanceIsDue = -3,
        MaintenanceDateIsReached = -2,
        Unknown = -1,
        TotalStepsAreReached = 0,
        HydraulicTemperature = 3,
        ForceOnHydraulicAtKneeAngle = 4,
        Hyperextension = 5,
        Overheating = 6,
        LongOverheating = 7,
        HighAxialLoad = 8,
        ForcePeaksOnHydraulics = 9,
        TubeAdapterOverload = 10,
        HighFlexion = 11
    }
}
