/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from its XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard.DbwDeviceList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DbwDeviceListView : ContentView
    {
        public DbwDeviceListView()
        {
            // Builds the XAML-declared content; the view stays empty without this call.
            InitializeComponent();
        }
    }
}
