using Xamarin.Essentials;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Manager
{
	/// <summary>
	/// The phone's network access as the platform reports it.
	/// </summary>
	public class ConnectionManager : IConnectionManager
	{
		public bool IsOnline => Connectivity.NetworkAccess == NetworkAccess.Internet;
	}
}
