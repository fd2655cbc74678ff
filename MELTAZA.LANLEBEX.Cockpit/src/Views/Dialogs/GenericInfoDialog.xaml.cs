/*
 * Adds nothing beyond loading its compiled XAML layout, so any dialog behaviour it has comes from
 * its CockpitDialog base.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericInfoDialog : CockpitDialog
    {
        public GenericInfoDialog()
        {
            InitializeComponent();
        }
    }
}
