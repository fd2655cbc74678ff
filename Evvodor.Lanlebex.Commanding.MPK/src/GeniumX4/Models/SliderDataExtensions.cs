/*
 * Copies each field of a SliderData onto a new base device Slider model one to one, with no
 * conversion, range checks or null handling.
 */
using Evvodor.Lanlebex.Commanding.Slider;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Models;

public static class SliderDataExtensions
{
    public static BaseDevice.Models.Slider ToSlider(this SliderData data)
    {
        return new BaseDevice.Models.Slider
        {
            Act = data.CpoValue,
            Adj = data.UserValue,
            Hig = data.MaximumAdjustValue,
            Low = data.MinimumAdjustValue,
            Max = data.MaximumValue,
            Min = data.MinimumValue,
            Index = data.SliderIndex,
            Stp = data.ValueStepSize,
            Permissions = data.PermissionBitSet,
            Def = data.DefaultValue,
        };
    }
}
