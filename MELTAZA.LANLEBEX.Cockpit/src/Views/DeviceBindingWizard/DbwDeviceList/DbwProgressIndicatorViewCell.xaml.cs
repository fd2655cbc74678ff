/*
 * Code-behind for a list cell whose visual tree is declared in XAML, compiled at build time, and
 * created when the constructor calls InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.StandardControls;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard.DbwDeviceList
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DbwProgressIndicatorViewCell : ViewCell
	{
		public DbwProgressIndicatorViewCell()
		{
			InitializeComponent();
		}
	}
} // MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard.DbwDeviceList
