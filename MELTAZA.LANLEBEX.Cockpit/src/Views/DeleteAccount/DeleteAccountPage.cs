/*
 * Builds the delete-account screen: a view model is obtained from ViewModelBinder for this page,
 * then shown through a content view that shares it.
 */
using Xamarin.Forms;

using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeleteAccount
{
	internal class DeleteAccountPage : CockpitBasicPage
	{
		#region Pulbic Functions

		public DeleteAccountPage ()
		{
			Title = "DeleteAccount";

			DeleteAccountViewModel vm = ViewModelBinder.BindViewModel<DeleteAccountViewModel>(this);

			// Using vm as the BindingContext lets the inner view's bindings reach the page's view
			// model.
			DeleteAccountPageView page = new DeleteAccountPageView { BindingContext = vm };
			MainContentView = page;
		}

		#endregion Pulbic Functions
	} // DeleteAccountPage
}
