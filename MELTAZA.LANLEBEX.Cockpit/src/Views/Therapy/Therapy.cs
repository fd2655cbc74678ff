/*
 * Root page for therapy, titled with a translated label, whose content is a TherapyView. It binds
 * its view model when constructed and passes info bar visibility changes on to it.
 */
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Common;

using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Therapy
{
    /// <summary>
    /// Page of LANLEBEX Cockpit app.
    /// </summary>
    public class Therapy : VisibilityReportingCockpitPage
    {
        private readonly TherapyViewModel therapyViewModel;

        public Therapy()
        {
            therapyViewModel = this.BindViewModel<TherapyViewModel>();
            Title = AppTranslate.Translate("lbl_training");              
            MainContentView = new TherapyView();
            IsRoot = true;
        }
        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            // The view model tracks the hidden state, so the flag is inverted: isShown true sets
            // InfoBarDetailsHidden to false.
            therapyViewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
