/*
 * Code-behind for a XAML content view that only loads its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class RegistrationFailedView : ContentView
    {
        public RegistrationFailedView()
        {
            InitializeComponent();
        }
    }
}
