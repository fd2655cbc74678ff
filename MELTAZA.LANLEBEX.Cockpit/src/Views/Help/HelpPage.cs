/*
 * Builds the root help page by binding HelpViewModel, passing it to a new HelpPageView as binding
 * context, and showing that view as main content under a translated title.
 */
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Help
{
    public class HelpPage: CockpitBasicPage
    {
        public HelpPage()
        {
            var helpViewModel = this.BindViewModel<HelpViewModel>();
            var helpPageView = new HelpPageView
            {
                BindingContext = helpViewModel
            };
            
            this.Title = AppTranslate.Translate("nav_help");

            this.IsRoot = true;
            
            //set main content
            MainContentView = helpPageView;
        }
    }
}
