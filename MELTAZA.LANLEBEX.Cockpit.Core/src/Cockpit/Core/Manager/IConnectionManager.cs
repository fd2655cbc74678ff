namespace MELTAZA.LANLEBEX.Cockpit.Core.Manager
{
	/// <summary>
	/// Whether the phone can reach the internet, and with it the web services.
	/// </summary>
	public interface IConnectionManager
	{
		bool IsOnline { get; }
	}
}
