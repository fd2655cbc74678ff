/*
 * Code-behind for a view compiled from XAML; its constructor only loads that markup.
 */
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DbwPinCodeView
	{
		public DbwPinCodeView()
		{
			InitializeComponent();
		}
	}
}
