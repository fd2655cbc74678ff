// Stand-in for Android's Bundle: the saved state handed to OnCreate.
namespace Android.OS
{
    public class Bundle
    {
    }
}
