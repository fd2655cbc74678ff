/*
 * Builds the login screen by binding a LoginViewModel to the page and giving it to a LoginPageView
 * as its binding context. The page forwards its appearing and disappearing events to that view
 * model.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Login
{
	public class LoginPage : CockpitBasicPage
	{
		private readonly LoginViewModel loginViewModel;

		public LoginPage()
		{
			loginViewModel = ViewModelBinder.BindViewModel<LoginViewModel>(this);
			LoginPageView loginPageView = new LoginPageView { BindingContext = loginViewModel };
			Title = AppTranslate.Translate("nav_login");

			NavigationBar.HideBackButton = true;
			MainContentView = loginPageView;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// Call OnAppearing of the basic page view model manually.
			loginViewModel.OnAppearing();

			await loginViewModel.OnAppearingAsync();
			// This is set only after the awaited call, so the page is root only when the view
			// model reports an earlier login.
			IsRoot = loginViewModel.WasPreviouslyLoggedIn;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			loginViewModel?.OnDisappearing();
		}
	}
}
