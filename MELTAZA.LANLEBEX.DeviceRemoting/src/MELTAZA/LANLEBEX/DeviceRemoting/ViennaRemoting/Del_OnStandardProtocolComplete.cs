/*
 * Delegate for a completed standard protocol; it passes an integer command and its data as a
 * stream.
 */
using System.IO;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting
{
    public delegate void Del_OnStandardProtocolComplete(int iCmd, MemoryStream data);
}
