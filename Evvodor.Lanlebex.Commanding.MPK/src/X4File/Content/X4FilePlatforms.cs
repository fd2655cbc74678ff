/*
 * Two enums, one for operating system and one for app. Each member carries the protobuf name it
 * maps to, and zero is Undefined in each, the value protobuf gives an enum field that was never
 * set.
 */
namespace Evvodor.Lanlebex.Commanding.MPK.X4File.Content
{
    public enum OS
    {
        [Google.Protobuf.Reflection.OriginalName("OS_UNDEFINED")] Undefined = 0,
        [Google.Protobuf.Reflection.OriginalName("OS_DROID")] Droid = 1,
        [Google.Protobuf.Reflection.OriginalName("OS_IOS")] Ios = 2,
        [Google.Protobuf.Reflection.OriginalName("OS_WIN")] Win = 3,
    }

    public enum App
    {
        [Google.Protobuf.Reflection.OriginalName("APP_UNDEFINED")] Undefined = 0,
        [Google.Protobuf.Reflection.OriginalName("APP_LLBA")] Llba = 1,
        [Google.Protobuf.Reflection.OriginalName("APP_COCKPIT")] Cockpit = 2,
    }
}
