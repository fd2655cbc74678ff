/*
 * Code-behind for a XAML-compiled view, derived from a visibility-aware base, with no logic beyond
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Therapy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TherapyView : Common.VisibilityAwareContentView
    {
        public TherapyView()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent ();
        }
    }
}
