// Stand-in for AndroidX's ContextCompat: asks the context.
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Android.Content.Context context, string permission) =>
            context.CheckSelfPermission(permission);
    }
}
