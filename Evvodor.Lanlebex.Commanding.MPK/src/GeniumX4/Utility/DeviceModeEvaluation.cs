/*
 * Classifies DeviceMode values. Each int overload casts to DeviceMode and delegates, so any
 * integer is accepted and judged by its position in the enum.
 */
using Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Identifiers;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Utility;

public static class DeviceModeEvaluation
{
    public static DeviceMode DisregardImminentOverheatingMode(DeviceMode mode)
    {
        // Subtracts 40 from any mode in the range that IsImminentOverheatingMode tests and returns
        // every other mode unchanged.
        return IsImminentOverheatingMode(mode) ? (DeviceMode)mode - 40 : mode;
    }

    public static int DisregardImminentOverheatingMode(int mode)
    {
        return (int)DisregardImminentOverheatingMode((DeviceMode)mode);
    }

    public static bool IsChargingMode(DeviceMode mode)
    {
        return mode.Equals(DeviceMode.ChargingMode);
    }

    public static bool IsChargingMode(int mode)
    {
        return IsChargingMode((DeviceMode)mode);
    }

    public static bool IsImminentOverheatingMode(DeviceMode mode)
    {
        // Both bounds are inclusive, so the result depends on the enum order between those two
        // members.
        return mode >= DeviceMode.ShutdownInProgressOverheating && mode <= DeviceMode.ChargingModeOverheating;
    }

    public static bool IsImminentOverheatingMode(int mode)
    {
        return IsImminentOverheatingMode((DeviceMode)mode);
    }

    public static bool IsMyMode(DeviceMode mode)
    {
        // Unknown itself is excluded, and DeviceMalfunction is the highest mode included.
        return mode > DeviceMode.Unknown && mode <= DeviceMode.DeviceMalfunction;
    }

    public static bool IsMyMode(int mode)
    {
        return IsMyMode((DeviceMode)mode);
    }
}
