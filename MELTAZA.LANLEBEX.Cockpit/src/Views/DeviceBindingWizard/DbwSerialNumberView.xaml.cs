/*
 * Content view whose layout comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DbwSerialNumberView : ContentView
	{
		public DbwSerialNumberView()
		{
			// Without this call, the controls declared in the XAML are never created.
			InitializeComponent();
		}
	}
}
