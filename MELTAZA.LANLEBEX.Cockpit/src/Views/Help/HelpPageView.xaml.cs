/*
 * Code-behind for the help view: its XAML is compiled at build time and the constructor only loads
 * it.
 */
using MELTAZA.LANLEBEX.Cockpit.Localization;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Help
{
    /// <summary>
    /// Help View
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPageView
    {
        public HelpPageView()
        {
            InitializeComponent();
        }
    }
}
