// Stand-in for Android's Uri: parsed or built from its parts, printed as "scheme:part#fragment".
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string text) => new Uri(text);

        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment == null ? string.Empty : "#" + fragment));

        public override string ToString() => _text;
    }
}
