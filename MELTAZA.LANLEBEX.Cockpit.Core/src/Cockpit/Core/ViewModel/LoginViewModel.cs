using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Logs the user in with e-mail and password, and leads to the sign-up and the forgotten
	/// password. Logged in, the app shows the account page.
	/// </summary>
	public class LoginViewModel : BasicPageViewModel
	{
		private readonly IRegistrationService registrationService;
		private readonly IOBNavigationService navigationService;
		private string email;
		private string password;
		private string errorText;
		private bool wasPreviouslyLoggedIn;

		public LoginViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IRegistrationService registrationService,
			IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.registrationService = registrationService;
			this.navigationService = navigationService;
			LoginCommand = new RelayCommand(OnLogin);
			SignUpCommand = new RelayCommand(() => navigationService.NavigateTo("SIGN_UP_PAGE"), keepTargetAlive: true);
			ForgotPasswordCommand = new RelayCommand(() => navigationService.NavigateTo("FORGOT_PASSWORD_PAGE"), keepTargetAlive: true);
		}

		public string Email
		{
			get { return email; }
			set { Set(ref email, value); }
		}

		public string Password
		{
			get { return password; }
			set { Set(ref password, value); }
		}

		/// <summary>
		/// Why the last login was refused, null while there is nothing to tell.
		/// </summary>
		public string ErrorText
		{
			get { return errorText; }
			private set { Set(ref errorText, value); }
		}

		/// <summary>
		/// A user who logged in before comes back to the login rather than to the sign-up.
		/// </summary>
		public bool WasPreviouslyLoggedIn
		{
			get { return wasPreviouslyLoggedIn; }
			private set { Set(ref wasPreviouslyLoggedIn, value); }
		}

		public ICommand LoginCommand { get; }

		public ICommand SignUpCommand { get; }

		public ICommand ForgotPasswordCommand { get; }

		/// <summary>
		/// Offers the e-mail used last.
		/// </summary>
		public async Task OnAppearingAsync()
		{
			try
			{
				WasPreviouslyLoggedIn = await registrationService.WasPreviouslyLoggedInAsync();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			if (string.IsNullOrEmpty(Email))
			{
				Email = registrationService.Email;
			}
		}

		public override void OnDisappearing()
		{
			Password = null;
			ErrorText = null;
		}

		private async void OnLogin()
		{
			if (Busy)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(Email) || string.IsNullOrEmpty(Password))
			{
				ErrorText = Translate("err_fields_empty");
				return;
			}
			ErrorText = null;
			Busy = true;
			var result = LoginResult.UnknownError;
			try
			{
				result = await registrationService.LoginAsync(Email.Trim(), Password);
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			Busy = false;
			switch (result)
			{
				case LoginResult.Success:
					Password = null;
					await navigationService.NavigateTo("ACCOUNT_MANAGEMENT_PAGE");
					break;
				case LoginResult.LoginFailed:
					ErrorText = Translate("err_login_failed");
					break;
				default:
					ErrorText = Translate("err_service_unavailable");
					break;
			}
		}
	}
}
