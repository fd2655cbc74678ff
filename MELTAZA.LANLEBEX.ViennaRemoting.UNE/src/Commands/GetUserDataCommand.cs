/*
 * Reads stored user data with the uu command and unpacks a fixed layout: day, month, a two-byte
 * year, four ignored bytes, a ten-byte app name, then a fourteen-byte user name. An error reply
 * gives null.
 */
using System;
using System.IO;
using System.Threading;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions;
using System.Text;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// read user data from device
    /// </summary>
    internal class GetUserDataCommand : ErrorAwareDeviceCommand<UserData>
    {
        public GetUserDataCommand(TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
        {
            this.Command = "uu";
        }

        protected override UserData OnSuccess(MemoryStream data)
        {
            int day = data.ReadByte();
            int month = data.ReadByte();
            // The two year bytes are decoded in machine byte order, which matches how
            // SetUserdataDeviceCommand writes them with BitConverter.GetBytes.
            short year = BitConverter.ToInt16(new byte[] { (byte)data.ReadByte(), (byte)data.ReadByte() }, 0);
            // These four bytes are read and discarded; SetUserdataDeviceCommand writes zeros at
            // the same positions.
            data.ReadByte();
            data.ReadByte();
            data.ReadByte();
            data.ReadByte();
            var appName = new byte[10];
            data.Read(appName, 0, 10);
            var UserName = new byte[14];
            data.Read(UserName, 0, 14);
            // The names are decoded as ASCII with their padding kept. An impossible day, month or
            // year makes the DateTime constructor throw.
            return new UserData(new DateTime(year, month, day), Encoding.ASCII.GetString(UserName), Encoding.ASCII.GetString(appName));
        }

        protected override UserData OnError(MemoryStream data)
        {
            return null;
        }
    }
}
