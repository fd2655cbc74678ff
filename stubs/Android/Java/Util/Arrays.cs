// Stand-in for java.util.Arrays: the one helper the scan-record parser calls.
using System;

namespace Java.Util
{
    public static class Arrays
    {
        /// <summary>
        /// Copies original[from..to); past the end the copy is padded with zeros, as in Java.
        /// </summary>
        public static byte[] CopyOfRange(byte[] original, int from, int to)
        {
            var copy = new byte[to - from];
            Array.Copy(original, from, copy, 0, Math.Min(to, original.Length) - from);
            return copy;
        }
    }
}
