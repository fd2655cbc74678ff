namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// How a busy page is shown: Loading with the spinner and the busy text, CustomLoading with
	/// neither, so the page can show its own.
	/// </summary>
	public enum KindOfBusyState
	{
		Loading,
		CustomLoading
	}
}
