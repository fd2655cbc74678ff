using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Constants;
using System.IO;
using System.Threading;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Commands
{
    /// <summary>
    /// Command to get the ruleset version of a connected device.
    /// </summary>
	internal class GetRulesetVersionDeviceCommand : SimpleCommand<string>
	{
		public GetRulesetVersionDeviceCommand(System.TimeSpan? timeout, CancellationToken cancellationToken) : base(timeout, cancellationToken)
		{
			Command = CommandCodes.ReadRulesetversion;
		}

		protected override string OnProtocolEventReceived(MemoryStream data)
		{
			var answer = new byte[3];
			data.Read(answer, 0, 3);

			// major version in the high nibble, minor version in the low nibble
			var major = (byte)(answer[2] >> 4);
			var minor = (byte)(answer[2] & 0x0F);

			return major + "." + minor;
		}
	}
}
