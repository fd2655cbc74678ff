/*
 * Code-behind for a compiled XAML view with no logic beyond loading its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class DbwLoadingDataView : ContentView
	{
		public DbwLoadingDataView ()
		{
			// Builds the controls declared in the paired XAML; without it the view stays empty.
			InitializeComponent ();
		}
	}
}
