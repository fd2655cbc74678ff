// Stand-in for Android's IParcelable: objects an Intent carries as extras.
namespace Android.OS
{
    public interface IParcelable
    {
    }
}
