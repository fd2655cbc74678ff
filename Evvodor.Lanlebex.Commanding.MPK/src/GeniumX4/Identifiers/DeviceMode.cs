/*
 * Lists numeric device mode codes in groups: plain modes 0 to 7, overheating variants 40 to 47,
 * safety modes 80 to 95, and special states 100 to 106.
 */
namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Identifiers
{
    public enum DeviceMode
    {
        /// <summary>
        /// -1 lies below every other code.
        /// </summary>
        None = -1,
        BasicMode = 0,
        MyMode1 = 1,
        MyMode2 = 2,
        MyMode3 = 3,
        MyMode4 = 4,
        MyMode5 = 5,
        AlignmentMode = 6,
        SimulatedSafetyMode = 7,

        /// <summary>
        /// Each code here is its plain mode plus 40; for example, MyMode3 is 3, so its overheating
        /// variant is 43.
        /// </summary>
        ImminentOverheatingInBasicMode = 40,
        ImminentOverheatingInMyMode1 = 41,
        ImminentOverheatingInMyMode2 = 42,
        ImminentOverheatingInMyMode3 = 43,
        ImminentOverheatingInMyMode4 = 44,
        ImminentOverheatingInMyMode5 = 45,
        ImminentOverheatingInAlignmentMode = 46,
        ImminentOverheatingInSimulatedSafetyMode = 47,
        /// <summary>
        /// 55 lies past the last named variant, 47, so the codes 48 to 54 have no names.
        /// </summary>
        LastImminentOverheatingMode = 55,

        SafetyMode80 = 80,
        SafetyMode81 = 81,
        SafetyMode82 = 82,
        SafetyMode83 = 83,
        SafetyMode84 = 84,
        SafetyMode85 = 85,
        SafetyMode86 = 86,
        SafetyMode87 = 87,
        SafetyMode88 = 88,
        SafetyMode89 = 89,
        SafetyMode90 = 90,
        SafetyMode91 = 91,
        SafetyMode92 = 92,
        SafetyMode93 = 93,
        SafetyMode94 = 94,
        SafetyMode95 = 95,
        OldOverheating = 100,
        EmbeddedSafetyMode = 101,
        ChargingMode = 102,
        BatteryEmptyMode = 103,
        OverheatingMode = 104,
        Startup = 105,
        DeepSleep = 106,
        
        /// <summary>
        /// 1000 lies far above every other code.
        /// </summary>
        UnknownMode = 1000,
    }
}
