/*
 * A Xamarin.Forms view whose layout comes from its compiled XAML markup, built when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceBar : ContentView
    {
        public DeviceBar()
        {
            // Creates the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
