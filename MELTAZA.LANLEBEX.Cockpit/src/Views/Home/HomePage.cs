/*
 * Builds the root welcome page: a WelcomeHomeView bound to HomeViewModel, with no status bar and
 * no back button. Each appearance is forwarded to the view model after the base page's handling.
 */
using Xamarin.Forms;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Views.Home;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Home
{
    public class HomePage: CockpitBasicPage
    {
        readonly HomeViewModel homeViewModel;

        public HomePage()
        {
            this.IsRoot = true;

            this.homeViewModel = this.BindViewModel<HomeViewModel>();

            // set main view
            var mainContent = new WelcomeHomeView
            {
                BindingContext = homeViewModel
            };
            MainContentView = mainContent;
            
            // Status bar not need here
            this.StatusBarContentView = null;
            
            // title in status bar
            var translationService = SimpleIoc.Default.GetInstance<ITranslationService>();
            // The title comes from the ITranslationService resolved from the SimpleIoc container
            // via TranslateFromAppDb, unlike the AppTranslate lookups on the other pages.
            this.Title = translationService.TranslateFromAppDb("nav_welcome");
            
            this.NavigationBar.HideBackButton = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            homeViewModel.OnAppearing();
        }

    }
}
