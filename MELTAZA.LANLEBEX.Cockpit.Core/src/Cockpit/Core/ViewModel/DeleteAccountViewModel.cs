/*
 * Asks the registration service to delete the account with the password the user typed. A failure
 * shows as a translated error under the password field, and success clears the password and opens
 * the account management page. Busy blocks a second request while one runs. OnDisappearing resets
 * the field and its error, so the page starts clean each time it appears. Cancel simply goes back.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Deletes the logged-in user's account once they confirm it with their password; the user
	/// is logged out and the app shows the account page.
	/// </summary>
	public class DeleteAccountViewModel : BasicPageViewModel
	{
		private readonly IRegistrationService registrationService;
		private readonly IOBNavigationService navigationService;
		private string password;
		private string errorTextPassword;
		private bool passwordIsValid = true;

		public DeleteAccountViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IRegistrationService registrationService,
			IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.registrationService = registrationService;
			this.navigationService = navigationService;
			DeleteAccountCommand = new RelayCommand(OnDeleteAccount);
			// keepTargetAlive keeps the lambda alive, because MvvmLight's RelayCommand otherwise
			// holds its action only by a weak reference.
			CancelCommand = new RelayCommand(() => navigationService.GoBack(), keepTargetAlive: true);
		}

		public string Password
		{
			get { return password; }
			set { Set(ref password, value); }
		}

		public string ErrorTextPassword
		{
			get { return errorTextPassword; }
			private set { Set(ref errorTextPassword, value); }
		}

		public bool PasswordIsValid
		{
			get { return passwordIsValid; }
			private set { Set(ref passwordIsValid, value); }
		}

		public ICommand DeleteAccountCommand { get; }

		public ICommand CancelCommand { get; }

		public override void OnDisappearing()
		{
			Password = null;
			PasswordIsValid = true;
			ErrorTextPassword = null;
		}

		/// <summary>
		/// The service refuses a wrong password without saying why, as it does when it cannot be
		/// reached.
		/// </summary>
		private async void OnDeleteAccount()
		{
			if (Busy)
			{
				return;
			}
			// A null error key means success from here on. An empty password gives
			// "err_fields_empty" and skips the service call entirely.
			var error = string.IsNullOrEmpty(Password) ? "err_fields_empty" : null;
			if (error == null)
			{
				Busy = true;
				try
				{
					// A false result from the service becomes "err_password_wrong". An exception
					// becomes "err_service_unavailable" in the catch below.
					error = await registrationService.DeleteAccountAsync(Password) ? null : "err_password_wrong";
				}
				catch (Exception e)
				{
					TrackAsyncVoidException(e);
					error = "err_service_unavailable";
				}
				// Busy is cleared on every path, because the catch swallows any exception from the
				// call.
				Busy = false;
			}
			PasswordIsValid = error == null;
			ErrorTextPassword = error == null ? null : Translate(error);
			if (error == null)
			{
				Password = null;
				await navigationService.NavigateTo("ACCOUNT_MANAGEMENT_PAGE");
			}
		}
	}
}
