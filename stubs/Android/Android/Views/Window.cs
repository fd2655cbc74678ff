// Stand-in for Android's Window: nothing is drawn here, so its flags change nothing.
namespace Android.Views
{
    [System.Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    public class Window : Java.Lang.Object
    {
        public void ClearFlags(WindowManagerFlags flags)
        {
        }
    }
}
