using System;
using System.Runtime.CompilerServices;

namespace Evvodor.Lanlebex.Commanding.MPK.BaseDevice.Models
{
    /// <summary>
    /// Ordering compares every field in turn, so CompareTo returns 0 only when all fields are
    /// equal.
    /// </summary>
    public class Slider : IComparable<Slider>
    {
        /// <summary>
        ///  Defines the current value that is active. Work as actual value or bool value.
        ///  This value is based on actual device readings.
        /// </summary>
        public int Act { get; set; }

        /// <summary>
        ///  Defines the current Adjustment value. Work as actual value or bool value.
        /// </summary>
        public int Adj { get; set; }

        /// <summary>
        /// Defines the unique slider code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        ///  Defines the current Default value that is active. Work as actual value or bool value.
        /// </summary>
        public int Def { get; set; }

        /// <summary>
        ///  Defines the physical high limit of slider.
        /// </summary>
        public int Hig { get; set; }

        // Slider index
        public int Index { get; set; }

        /// <summary>
        ///  Defines the physical low limit of slider.
        /// </summary>
        public int Low { get; set; }

        // Maximum value that is allowed for this Slider. This value defines an upper limitation.
        public int Max { get; set; }

        // Label for maximum slider value
        public string MaxLabel { get; set; }

        // Minimum value that is allowed for this Slider. This value defines a lower limitation
        public int Min { get; set; }

        // Label for minimum slider value
        public string MinLabel { get; set; }

        /// <summary>
        /// Defines whether the slider is allowed to adjust it's own value or not.
        /// </summary>
        public bool Modifiable { get; set; }

        // Defines the short name of the specified Slider.
        public string Name { get; set; }

        // Defines the kind of Slider.
        public int Permissions { get; set; }

        // Defines the Preset Bit number for this Slider. A value between 0 - 31 defines the preset number for this slider. A value of -1 defines that this Slider is globally available and not dependent from presets.
        public int Preset { get; set; }

        /// <summary>
        /// Defines the state the slider is in. Stp 0 is the first state, Slider 1 the second and so on.
        /// </summary>
        public int Stp { get; set; }

        /// <summary>
        ///  Defines the type or the kind of slider.
        ///  0 - Normal slider
        ///  1 - Factory slider
        ///  2 - Life cycle
        ///  3 - Embedded ID step
        ///  4 - Preset ID step
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Label for the slider's current value.
        /// </summary>
        public string UnitLabel { get; set; }

        public int CompareTo(Slider other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            // Any instance sorts after null.
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            var comparison = Act.CompareTo(other.Act);
            if (comparison != 0) return comparison;
            comparison = Adj.CompareTo(other.Adj);
            if (comparison != 0) return comparison;
            comparison = string.Compare(Code, other.Code, StringComparison.Ordinal);
            if (comparison != 0) return comparison;
            comparison = Def.CompareTo(other.Def);
            if (comparison != 0) return comparison;
            comparison = Hig.CompareTo(other.Hig);
            if (comparison != 0) return comparison;
            comparison = Index.CompareTo(other.Index);
            if (comparison != 0) return comparison;
            comparison = Low.CompareTo(other.Low);
            if (comparison != 0) return comparison;
            comparison = Max.CompareTo(other.Max);
            if (comparison != 0) return comparison;
            comparison = string.Compare(MaxLabel, other.MaxLabel, StringComparison.Ordinal);
            if (comparison != 0) return comparison;
            comparison = Min.CompareTo(other.Min);
            if (comparison != 0) return comparison;
            comparison = string.Compare(MinLabel, other.MinLabel, StringComparison.Ordinal);
            if (comparison != 0) return comparison;
            comparison = Modifiable.CompareTo(other.Modifiable);
            if (comparison != 0) return comparison;
            comparison = string.Compare(Name, other.Name, StringComparison.Ordinal);
            if (comparison != 0) return comparison;
            comparison = Permissions.CompareTo(other.Permissions);
            if (comparison != 0) return comparison;
            comparison = Preset.CompareTo(other.Preset);
            if (comparison != 0) return comparison;
            comparison = Stp.CompareTo(other.Stp);
            if (comparison != 0) return comparison;
            comparison = Type.CompareTo(other.Type);
            if (comparison != 0) return comparison;
            return string.Compare(UnitLabel, other.UnitLabel, StringComparison.Ordinal);
        }
    }

    public static class SliderExtensions
    {
        public enum Permissions
        {
            /// <summary>
            /// 144 is 128 plus 16, the basic-mode flag combined with the CPO-only value.
            /// </summary>
            CpoAndEndUserInMyMode = 144,
            OnlyCpo = 16,
            CpoAndEndUserInBasicMode = 128
        }

        public static Slider Clone(this Slider slider)
        {
            return (slider == null) ? null : new Slider
            {
                Act = slider.Act,
                Adj = slider.Adj,
                Code = slider.Code,
                Def = slider.Def,
                Hig = slider.Hig,
                Index = slider.Index,
                Low = slider.Low,
                Max = slider.Max,
                MaxLabel = slider.MaxLabel,
                Min = slider.Min,
                MinLabel = slider.MinLabel,
                Modifiable = slider.Modifiable,
                Name = slider.Name,
                Permissions = slider.Permissions,
                Preset = slider.Preset,
                Stp = slider.Stp,
                Type = slider.Type,
                UnitLabel = slider.UnitLabel
            };
        }

        public static bool GetMyModePermissionForUser(this Slider slider)
        {
            // Exact equality, not a bit test, so any other mix of flags counts as no permission.
            return slider.Permissions == (int)Permissions.CpoAndEndUserInMyMode;
        }

        public static bool GetPermissionForUser(this Slider slider)
        {
            return slider.Permissions == (int)Permissions.CpoAndEndUserInBasicMode;
        }

        public static bool GetValueAsBool(this Slider slider)
        {
            // short.MaxValue marks a factory default here and reads as false even though it is
            // positive.
            return slider.Act > 0 && slider.Act != short.MaxValue;
        }

        public static bool HasSameOffsetValue(this Slider slider, int value)
        {
            return slider.Adj == value;
        }

        public static bool HasSameValue(this Slider slider, int value)
        {
            return slider.Act == value;
        }

        /// <summary>
        /// Only 1 matches true; other positive values that GetValueAsBool treats as true do not.
        /// </summary>
        public static bool HasSameValue(this Slider slider, bool value)
        {
            var valueAsInt = value ? 1 : 0;
            return slider.Act == valueAsInt;
        }

        public static bool IsFactoryDefault(this Slider slider)
        {
            // A factory default is stored as Act equal to short.MaxValue, 32767.
            return slider.Act == short.MaxValue;
        }
        public static bool IsSame(this Slider slider, Slider other)
        {
            // Equivalent to full field equality, because CompareTo checks every field.
            return slider.CompareTo(other) == 0;
        }

        public static void SetMyModePermissionForUser(this Slider slider, bool sliderEnabled)
        {
            // Turning the flag off drops to CPO only and never restores the basic-mode value.
            slider.Permissions = sliderEnabled
                ? (int)Permissions.CpoAndEndUserInMyMode
                : (int)Permissions.OnlyCpo;
        }

        public static void SetPermissionForUser(this Slider slider, Permissions permission)
        {
            slider.Permissions = (int)permission;
        }

        public static void SetValueAsBool(this Slider slider, bool value)
        {
            slider.Act = value ? 1 : 0;
        }

        public static bool Validate(this Slider slider)
        {
            if (slider == null) return false;

            // Min and Max are inclusive; with Min 0 and Max 10, both 0 and 10 are valid.
            return !(slider.Act < slider.Min || slider.Act > slider.Max);
        }

        public static bool Validate(this Slider slider, int actual)
        {
            if (slider == null) return false;

            return !(actual < slider.Min || actual > slider.Max);
        }

        public static bool Validate(this Slider slider, string actual)
        {
            // Text that does not parse as an int fails, as does a null slider through the int
            // overload.
            if (int.TryParse(actual, out var parsedValue))
            {
                return slider.Validate(parsedValue);
            }

            return false;
        }
    }
}
