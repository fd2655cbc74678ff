/*
 * Finishing the password entry runs the login command of the bound view model, so BindingContext
 * must be a LoginViewModel.
 */
using System;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Login
{
	public partial class LoginPageView : ContentView
	{
		public LoginPageView()
		{
			InitializeComponent();
		}

		private void EntryPassword_OnCompleted(object sender, EventArgs e)
		{
			var loginViewModel = (LoginViewModel)BindingContext;
			loginViewModel.LoginCommand.Execute(null);
		}
	}
}
