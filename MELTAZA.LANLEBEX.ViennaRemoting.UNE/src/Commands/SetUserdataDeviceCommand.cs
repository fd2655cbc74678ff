/*
 * Writes user data with the uv command as a 32-byte block built from today's local date and padded
 * app and user names. GetUserDataCommand reads the same layout back. Success and error replies map
 * to true and false.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Data;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Sets user data for writing XML to device
    /// </summary>
    internal class SetUserdataDeviceCommand : ErrorAwareDeviceCommand<bool>
    {
        public SetUserdataDeviceCommand(string userName, string appName, TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "uv";
            this.Parameter = CreateParams(userName, appName);
        }

        private byte[] CreateParams(string userName, string appName)
        {
            // Layout: bytes 0-1 hold day and month, 2-3 the low year bytes, 4-7 zero, 8-17 the app
            // name and 18-31 the user name.
            var dataBytes = new byte[32];
            var date = DateTime.Now;
            // Appending spaces and then cutting forces exactly 10 or 14 characters, so "App" gains
            // seven spaces and a null name becomes all spaces.
            appName = (appName + "          ").Substring(0, 10);
            userName = (userName + "              ").Substring(0, 14);

            var name = appName.TextToBytes();
            var u = userName.TextToBytes();
            // Only the two lowest of the four year bytes are stored, in machine byte order.
            var year = BitConverter.GetBytes(date.Year);
            dataBytes[0] = Convert.ToByte(date.Day);
            dataBytes[1] = Convert.ToByte(date.Month);
            dataBytes[2] = year[0];
            dataBytes[3] = year[1];
            dataBytes[4] = 0;
            dataBytes[5] = 0;
            dataBytes[6] = 0;
            dataBytes[7] = 0;
            Array.Copy(name, 0, dataBytes, 8, name.Length);
            Array.Copy(u, 0, dataBytes, 18, u.Length);
            return dataBytes;
        }

        protected override bool OnSuccess(MemoryStream data)
        {
            return true;
        }

        protected override bool OnError(MemoryStream data)
        {
            return false;
        }
    }
}
