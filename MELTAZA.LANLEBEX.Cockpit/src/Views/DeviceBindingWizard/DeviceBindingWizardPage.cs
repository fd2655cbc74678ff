/*
 * Shows the device binding wizard as a full page. It binds a DbwViewModel, displays it through
 * DbwMainContentView, and hides the back button, burger icon, status bar and info bar. The title
 * and app-resume handlers are attached in OnAppearing and detached in OnDisappearing, so they run
 * only while the page is shown. Menu sliding stays disabled for that span.
 */
using System;
using Xamarin.Forms;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel.DeviceBindingWizard;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Core.Services;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
    public class DeviceBindingWizardPage : CockpitBasicPage
    {
        private readonly DbwViewModel dbwViewModel;
        private readonly ICockpitAppLifeCycleService cockpitAppLifeCycleService;

        public DeviceBindingWizardPage()
        {
            // The same view model instance is handed to the content view, so the page and its
            // content share one state.
            dbwViewModel = ViewModelBinder.BindViewModel<DbwViewModel>(this);
            var dbwMainContentView = new DbwMainContentView { BindingContext = dbwViewModel };

            MainContentView = dbwMainContentView;
            NavigationBar.HideBackButton = true;
            NavigationBar.HideBurgerIcon = true;
            StatusBarContentView = null;

            cockpitAppLifeCycleService = SimpleIoc.Default.GetInstance<ICockpitAppLifeCycleService>();
        }

        protected override bool ShowInfoBar => false;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing before calling the view model's OnAppearing lets any title change raised
            // during that call reach the navigation bar.
            dbwViewModel.NavigationBarTitleChanged += OnNavigationBarTitleChanged;
            dbwViewModel.OnAppearing();
            DisableMenuSliding = true;

            // Menu sliding is forced off again each time the app resumes while this page is shown.
            cockpitAppLifeCycleService.AppEnteringModeResume += CockpitAppLifeCycleServiceCockpitAppEnteringModeResume;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            dbwViewModel.NavigationBarTitleChanged -= OnNavigationBarTitleChanged;
            dbwViewModel.OnDisappearing();
            DisableMenuSliding = false;

            cockpitAppLifeCycleService.AppEnteringModeResume -= CockpitAppLifeCycleServiceCockpitAppEnteringModeResume;
        }

        /// <summary>
        /// Hardware back runs the wizard's cancel command instead. Returning true marks the press
        /// as handled, so Xamarin.Forms does not pop the page itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            dbwViewModel.CancelWizardCommand.Execute(null);
            return true;
        }

        public override void InfoBarDetailIsShown(bool isShown)
        {
            base.InfoBarDetailIsShown(isShown);
            // The view model stores the inverse: isShown true sets InfoBarDetailsHidden to false.
            dbwViewModel.InfoBarDetailsHidden = !isShown;
        }

        private void OnNavigationBarTitleChanged(object sender, EventArgs eventArgs)
        {
            // The event carries no value, so the current Title is read from the view model.
            NavigationBar.Title = dbwViewModel.Title;
        }

        private void CockpitAppLifeCycleServiceCockpitAppEnteringModeResume(object sender, EventArgs e)
        {
            DisableMenuSliding = true;
        }
    }
}
