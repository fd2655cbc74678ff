#if EMULATOR_CLIENT_X4
using System.Diagnostics.CodeAnalysis;


namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Identifiers
{
    [ExcludeFromCodeCoverage]
    public static class SliderIds
    {
        public const string ACHIEVABLE_STANCE_FUNCTION_SLIDER = "SL_STPFLEX";
        public const string AMPUTATION_SIDE_SLIDER = "SL_AMPSIDE";
        public const string AMPUTATION_TYPE_SLIDER = "SL_AMPLEVEL";
        public const string BILATERAL_SLIDER = "SL_BILATERAL";
        public const string BODY_WEIGHT_SLIDER = "SL_BODYWEIGHT";
        public const string CYCLING_FUNCTION_SLIDER = "SL_ENCYC";
        public const string DECELERATING_STEPS_DETECTION_DEACTIVATION_SLIDER = "SL_TESTKMCRIT";
        public const string DESCENT_TYPE_SLIDER = "SL_LATESUPPORT";
        public const string DYNAMIC_BACKWARDS_WALKING_SLIDER = "SL_DYNBACKWALK";
        public const string FOOT_SIZE_SLIDER = "SL_FOOTSIZE";
        public const string FOOT_TYPE_SLIDER = "DSL_FOOTTYPE";
        public const string HEEL_HEIGHT_SLIDER = "DSL_HEELHEIGHT";
        public const string HIP_FLEXION_SLIDER = "DSL_HIPFLEXION";
        public const string INCLINATION_SIMULATION_SLIDER = "SL_TESTSLOPE";
        public const string KNEE_GROUND_SLIDER = "SL_KNEEGRND";
        public const string KNEE_TO_ADAPTER_SLIDER = "SL_KNEEDMS";
        public const string LOCKED_STANCE_PHASE_SLIDER = "SL_ENSTPLOCK";
        public const string MYMODE_3XBOUNCE_SHORTCUT_SLIDER = "SL_3XBOUNCE";
        public const string MYMODE_4XBOUNCE_SHORTCUT_SLIDER = "SL_4XBOUNCE";
        public const string MYMODE_BASIC_EXTENSION_RESISTANCE_SLIDER = "SL_MMEXTBASE";
        public const string MYMODE_BASIC_FLEXION_RESISTANCE_SLIDER = "SL_MMFLEXBASE";
        public const string MYMODE_BRAKE_KNEE_SLIDER = "SL_MMENBK";
        public const string MYMODE_EMBEDDED_ID = "MM_EID";
        public const string MYMODE_EXTENSION_LOCKING_ANGLE_SLIDER = "SL_MMEXTANGLE";
        public const string MYMODE_FLEXION_LOCKING_ANGLE_SLIDER = "SL_MMFLEXANGLE";
        public const string MYMODE_FLEXION_RESISTANCE_INCREASE_SLIDER = "SL_MMFLEXEND";
        public const string MYMODE_FLEXION_TYPE_SLIDER = "SL_MMFLEXTYPE";
        public const string MYMODE_PRESET_ID = "MM_PID";
        public const string MYMODE_SWING_PHASE_INITIATION_SLIDER = "SL_MMENSWP";
        public const string PITCH_SLIDER = "SL_PITCH";
        public const string PREFLEX_FUNCTION_SLIDER = "SL_ENPREFLEX";
        public const string SAFETYMODE_FLEXION_SLIDER = "SL_SFTYFLEXION";
        public const string SITDOWN_FUNCTION_SLIDER = "SL_SITDOWNTYPE";
        public const string SITTING_FUNCTION_SLIDER = "SL_SITTYPE";
        public const string STAIRS_AND_OBSTACLES_SLIDER = "SL_ENSTAIRS";
        public const string STANCE_FLEXION_SLIDER = "SL_SFR";
        public const string STANCE_FUNCTION_SLIDER = "SL_ENSTANCE";
        public const string STANCE_TYPE_SLIDER = "SL_STANCETYPE";
        public const string START_TO_WALK_FUNCTION_SLIDER = "SL_ENSTARTTOWALK";
        public const string SUPPORTED_UPHILL_WALKING_SLIDER = "SL_ENUPHILL";
        public const string SWING_ANGLE_SLIDER = "SL_SWINGANGLE";
        public const string SWING_RELEASE_FEEDBACK_SLIDER = "SL_ENSRF";
        public const string UNSET = "";
        public const string VOLUME_SLIDER = "SL_VOLUME";
        public const string WALKING_DOWN_RAMPS_OR_STAIRS_FUNCTION_SLIDER = "SL_EARLYSUPPORT";
        public const string WAYCALC_CRITERIA_DEACTIVATION_SLIDER = "SL_TESTINVALID";

        public static System.Collections.Generic.List<string> PresetSliders { get; } = new System.Collections.Generic.List<string>
            {
                STANCE_FLEXION_SLIDER,
                SAFETYMODE_FLEXION_SLIDER,
                SWING_ANGLE_SLIDER,
                STAIRS_AND_OBSTACLES_SLIDER,
                WALKING_DOWN_RAMPS_OR_STAIRS_FUNCTION_SLIDER,
                PREFLEX_FUNCTION_SLIDER,
                STANCE_TYPE_SLIDER,
                STANCE_FUNCTION_SLIDER,
                SITDOWN_FUNCTION_SLIDER,
                SITTING_FUNCTION_SLIDER,
                CYCLING_FUNCTION_SLIDER,
                ACHIEVABLE_STANCE_FUNCTION_SLIDER,
                DESCENT_TYPE_SLIDER,
                LOCKED_STANCE_PHASE_SLIDER,
                START_TO_WALK_FUNCTION_SLIDER,
                SWING_RELEASE_FEEDBACK_SLIDER,
                SUPPORTED_UPHILL_WALKING_SLIDER,
                DYNAMIC_BACKWARDS_WALKING_SLIDER,
            };

        public static class Delimiters
        {
            public const string MYMODE = "SL_MM";
            public const string NON_DEVICE_SLIDER = "DSL_";
        }
    }
}
#endif
