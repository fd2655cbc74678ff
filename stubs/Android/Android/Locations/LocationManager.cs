// Stand-in for Android's LocationManager: location is switched on.
namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public bool IsProviderEnabled(string provider) => true;
    }
}
