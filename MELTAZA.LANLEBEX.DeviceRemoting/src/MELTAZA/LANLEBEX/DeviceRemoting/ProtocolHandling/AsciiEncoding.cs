using System.Text;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// ASCII text of commands, match bytes and passwords.
    /// </summary>
    public static class AsciiEncoding
    {
        public static byte[] GetBytes(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        public static string GetString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
