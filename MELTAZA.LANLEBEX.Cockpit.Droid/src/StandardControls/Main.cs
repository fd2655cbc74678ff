// Stands in for the Android half of the standard controls (MELTAZA.LANLEBEX.StandardControls),
// which registers their renderers with Xamarin.Forms. This machine draws nothing (the launcher
// reads the pages as text), so there is nothing to register.
namespace MELTAZA.LANLEBEX.StandardControls.Droid
{
    public static class Main
    {
        public static void Init()
        {
        }
    }
}
