/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DbwSimplePinCode : ContentView
    {
        public DbwSimplePinCode()
        {
            // Creates the XAML-defined children, so named elements are null until this runs.
            InitializeComponent();
        }
    }
}
