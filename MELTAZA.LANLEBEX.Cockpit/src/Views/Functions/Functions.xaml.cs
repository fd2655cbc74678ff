/*
 * Root page of the functions area. It keeps the bound FunctionsViewModel and passes appearing and
 * info bar events to it. It also copies the view model's Busy flag into the page's own busy state.
 * Busy changes arrive through PropertyChanged and are applied on the UI thread through the
 * dispatcher service.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions
{
    using System.ComponentModel;
    using Common;
    using GalaSoft.MvvmLight.Ioc;
    using MELTAZA.LANLEBEX.Core.Services;
    using Core.ViewModel.FunctionView;
    using Localization;
    using Views.StatusBar;
    using Xamarin.Forms;

    public class Functions : CockpitBasicPage
    {
        #region Private Variables
        private readonly FunctionsViewModel viewModel;
        #endregion
        #region Constructor
        public Functions()
        {
            this.viewModel = this.BindViewModel<FunctionsViewModel>();
            // Lets Busy changes in the view model reach the page, which then shows
            // BusyIndicationText; see ViewModelPropertyChanged.
            this.viewModel.PropertyChanged += this.ViewModelPropertyChanged;
            this.Title = AppTranslate.Translate("nav_functions");
            this.MainContentView = new FunctionsView();
            this.StatusBarContentView = new StatusBarView();
            this.BusyIndicationText = AppTranslate.Translate("busy_reading");

            this.DeepSleepModeSupport = true;

            IsRoot = true;
        }
        #endregion

        #region Protected functions

        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.viewModel.OnAppearing();
        }

        #endregion

        #region "Event Handler"

        /// <summary>
        /// This gets called when properties in the viewmodel are changed.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event may be raised on any thread, so the name check and the assignment run on
            // the UI thread through the dispatcher. Every property name other than "Busy" is
            // ignored.
            SimpleIoc.Default.GetInstance<IDispatcherService>().InvokeOnUiThread(() =>
            {
                if (e.PropertyName == "Busy")
                {
                    this.Busy = this.viewModel.Busy;
                }
            });
        }
        #endregion
        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            this.viewModel.InfoBarDetailsHidden = !isShown;
        }
    }
}
