/*
 * Loads the welcome view and sets its body text by inserting the translated add-component button
 * label into the start message template.
 */
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Home
{
    public partial class WelcomeHomeView 
    {
        public WelcomeHomeView()
        {
            this.BindViewModel<HomeViewModel>();
            InitializeComponent();
            labelBody.Text = string.Format(AppTranslate.Translate("msg_start"), AppTranslate.Translate("bt_component_add"));
        }
    }
}
