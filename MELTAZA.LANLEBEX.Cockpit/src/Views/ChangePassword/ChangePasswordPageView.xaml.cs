/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ChangePassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPageView : ContentView
    {
        public ChangePasswordPageView()
        {
            // Builds the XAML-declared elements, so named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
