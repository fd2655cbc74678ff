/*
 * Code-behind for a content view compiled from XAML, with no state or logic of its own.
 */
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DbwFinishedView : ContentView
    {
        public DbwFinishedView()
        {
            // Builds the controls declared in the paired XAML; without this call the view would be
            // empty.
            InitializeComponent();
        }
    }
}
