/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DbwMainContentView : ContentView
    {
        public DbwMainContentView()
        {
            // Builds the XAML-declared elements; named ones stay null until this runs.
            InitializeComponent();
        }
    }
}
