/*
 * Page for deep sleep mode. It binds a SleepModeViewModel, sets a translated title and the
 * SleepModeView content, and turns on DeepSleepModeSupport. Both overrides reach the view model
 * through BindingContext and do nothing if it is null or of another type. A shown info bar detail
 * sets InfoBarDetailsHidden to false.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions.SleepMode
{
    using Common;
    using Core.ViewModel;
    using Localization;
    using Xamarin.Forms;

    public class SleepMode : CockpitBasicPage
    {
        #region Constructor
        public SleepMode()
        {
            this.BindViewModel<SleepModeViewModel>();

            this.Title = AppTranslate.Translate("lbl_deep_sleep");
            this.MainContentView = new SleepModeView();

            this.DeepSleepModeSupport = true;
        }
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!(this.BindingContext is SleepModeViewModel viewModel))
            {
                return;
            }

            viewModel.OnAppearing();
        }
        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            var viewModel = this.BindingContext as SleepModeViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
