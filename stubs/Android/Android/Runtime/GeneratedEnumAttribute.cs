// Stand-in for Android.Runtime's binding attributes and resource-id fix-up.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Android rewrites library resource ids to the app's at start; here the ids stay as
        /// generated.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
