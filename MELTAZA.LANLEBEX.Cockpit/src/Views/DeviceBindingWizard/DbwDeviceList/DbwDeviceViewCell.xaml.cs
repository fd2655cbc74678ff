/*
 * Code-behind for a list cell; the constructor only calls InitializeComponent, which builds the
 * layout and bindings declared in the XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.StandardControls;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard.DbwDeviceList
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DbwDeviceViewCell : ViewCell
	{
		public DbwDeviceViewCell()
		{
			InitializeComponent();
		}
	}
} // MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard.DbwDeviceList
