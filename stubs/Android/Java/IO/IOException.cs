// Stand-in for Java.IO.IOException as the bound Android calls throw it (a failed or closed
// Bluetooth socket).
namespace Java.IO
{
    public class IOException : System.Exception
    {
        public IOException(string message)
            : base(message)
        {
        }
    }
}
