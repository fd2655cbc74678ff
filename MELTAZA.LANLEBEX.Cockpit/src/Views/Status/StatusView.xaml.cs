/*
 * Code-behind for a status view whose XAML markup is compiled at build time; construction only
 * loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Views.Controls;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Status
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusView : VisibilityAwareContentView
    {
        public StatusView()
        {
            // Builds the controls declared in the paired XAML, so named elements exist only after
            // this call returns.
            InitializeComponent();
        }
    }
}
