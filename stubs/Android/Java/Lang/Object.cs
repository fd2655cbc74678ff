// Stand-in for Java.Lang.Object, the base of every bound Java class (contexts, receivers,
// devices, callbacks).
namespace Java.Lang
{
    public class Object
    {
    }
}
