namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard
{
	/// <summary>
	/// The last item of the wizard's device list while the scan runs; the list shows it as the
	/// scanning indicator.
	/// </summary>
	public class DbwListViewProgressIndicator
	{
	}
}
