// Stand-in for Android's Context: access to the app's environment.
namespace Android.Content
{
    public class Context
    {
    }
}
