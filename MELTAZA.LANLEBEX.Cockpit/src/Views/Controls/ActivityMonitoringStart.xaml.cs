/*
 * Code-behind for a compiled-XAML content view; its constructor loads the markup layout and adds
 * no other behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityMonitoringStart : ContentView
    {
        public ActivityMonitoringStart()
        {
            InitializeComponent();
        }
    }
}
