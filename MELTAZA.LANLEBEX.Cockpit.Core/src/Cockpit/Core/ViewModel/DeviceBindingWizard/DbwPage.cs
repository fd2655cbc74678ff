namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard
{
	/// <summary>
	/// The pages of the device binding wizard; the views show the one whose name the active page
	/// has.
	/// </summary>
	public enum DbwPage
	{
		Preperation,
		DeviceList,
		SerialNumber,
		RegistrationFailed,
		PinCode,
		SimplePinCode,
		LoadingData,
		Finished
	}
}
