/*
 * Builds a content view from its XAML, which the XamlCompilation attribute compiles at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MELTAZA.LANLEBEX.Cockpit.Common;
using static Xamarin.Forms.Xaml.XamlCompilationOptions;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Settings
{
    [XamlCompilation(Compile)]
    public partial class SettingsView : VisibilityAwareContentView
    {

        public SettingsView()
        {
            // Named XAML elements stay null until this call returns, so code touching them must
            // come after it.
            InitializeComponent();
        }

    }
}
