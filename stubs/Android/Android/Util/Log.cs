// Stand-in for Android's Log (logcat): lines go to Log.Writer, standard error unless set.
using System.IO;

namespace Android.Util
{
    public static class Log
    {
        public static TextWriter Writer { get; set; } = System.Console.Error;

        public static int Info(string tag, string msg) => Println("I", tag, msg);

        public static int Warn(string tag, string msg) => Println("W", tag, msg);

        public static int Error(string tag, string msg) => Println("E", tag, msg);

        private static int Println(string priority, string tag, string msg)
        {
            var line = priority + "/" + tag + ": " + msg;
            lock (Writer)
            {
                Writer.WriteLine(line);
            }
            // Characters, not the bytes Android's Log returns.
            return line.Length;
        }
    }
}
