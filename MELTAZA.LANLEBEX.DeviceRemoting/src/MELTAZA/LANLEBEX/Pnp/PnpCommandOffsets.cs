/*
 * Base numbers marking where each command group's codes begin.
 */
namespace MELTAZA.LANLEBEX.Pnp
{
	public enum PnpCommandOffsets
	{
		MemCtlCmdOffset = 100,
		ObSimCmdOffset = 200,
		RtLoggerCmdOffset = 1200,
		ZmdCmdOffset = 1400,
		/// <summary>
		/// Same value as PnpCmd.CommandOffset.
		/// </summary>
		AppCmdOffset = 1500
	}
}
