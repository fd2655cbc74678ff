/*
 * Page for the mute setting. It binds a MuteStateViewModel, keeps it in a field, and shows
 * MuteStateView under a translated title. Appearing and info bar events go straight to that view
 * model. The info bar flag is inverted, so a shown detail sets InfoBarDetailsHidden to false.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions.MuteState
{
    using Common;
    using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
    using Localization;
    using Xamarin.Forms;

    public class MuteState : CockpitBasicPage
    {
        #region Private Variables
        private readonly MuteStateViewModel viewModel;
        #endregion

        #region Constructor

        public MuteState()
        {
            this.viewModel = this.BindViewModel<MuteStateViewModel>();
            this.Title = AppTranslate.Translate("lbl_mute");
            this.MainContentView = new MuteStateView();
        }
        #endregion

        #region Public Functions

        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            this.viewModel.InfoBarDetailsHidden = !isShown;
        }
        #endregion

        #region Protected functions

        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.viewModel.OnAppearing();
        }
        #endregion
    }
}
