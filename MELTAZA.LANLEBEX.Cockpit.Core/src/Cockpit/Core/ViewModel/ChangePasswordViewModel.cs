/*
 * Validates the entered passwords locally, then asks the auth service to change the password and
 * reports the outcome in dialogs. The policy error and the confirmation mismatch are both set
 * before either stops the command, so the page can show both at once. The current password is only
 * checked for emptiness. On success a confirmation message is shown and navigation goes back; on
 * failure the page stays with its entries.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Changes the logged-in user's password: the new one must keep the password policy the page
	/// states, and its confirmation must match it; the auth service refuses a wrong current one.
	/// </summary>
	public class ChangePasswordViewModel : BasicPageViewModel
	{
		/// <summary>
		/// This is MeetsPasswordPolicy's length floor: "abcdefg1" (8 characters) passes and
		/// "abcdef1" (7) fails.
		/// </summary>
		private const int PASSWORD_MIN_LENGTH = 8;

		private readonly IAuthService authService;
		private readonly IOBNavigationService navigationService;
		private string errorTextNewPassword;
		private string errorTextConfirmPassword;
		/// <summary>
		/// Both flags start true so the entries show no error before the first attempt.
		/// </summary>
		private bool newPasswordIsValid = true;
		private bool confirmPasswordIsValid = true;

		public ChangePasswordViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IAuthService authService,
			IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.authService = authService;
			this.navigationService = navigationService;
			ChangePasswordCommand = new RelayCommand(OnChangePassword);
			CancelCommand = new RelayCommand(() => navigationService.GoBack(), keepTargetAlive: true);
		}

		/// <summary>
		/// The page only writes the entries' texts.
		/// </summary>
		public string CurrentPassword { get; set; }

		public string NewPassword { get; set; }

		public string ConfirmPassword { get; set; }

		public string ErrorTextNewPassword
		{
			get { return errorTextNewPassword; }
			private set { Set(ref errorTextNewPassword, value); }
		}

		public string ErrorTextConfirmPassword
		{
			get { return errorTextConfirmPassword; }
			private set { Set(ref errorTextConfirmPassword, value); }
		}

		public bool NewPasswordIsValid
		{
			get { return newPasswordIsValid; }
			private set { Set(ref newPasswordIsValid, value); }
		}

		public bool ConfirmPasswordIsValid
		{
			get { return confirmPasswordIsValid; }
			private set { Set(ref confirmPasswordIsValid, value); }
		}

		public ICommand ChangePasswordCommand { get; }

		public ICommand CancelCommand { get; }

		/// <summary>
		/// The policy that lbl_password_policy states: at least 8 characters, with letters and
		/// digits.
		/// </summary>
		public static bool MeetsPasswordPolicy(string password)
		{
			// Null fails at once. char.IsLetter accepts any Unicode letter, so "passwort1" passes,
			// while "12345678" fails for lacking a letter.
			return password != null && password.Length >= PASSWORD_MIN_LENGTH && password.Any(char.IsLetter) && password.Any(char.IsDigit);
		}

		private async void OnChangePassword()
		{
			if (Busy)
			{
				return;
			}
			NewPasswordIsValid = MeetsPasswordPolicy(NewPassword);
			ErrorTextNewPassword = NewPasswordIsValid ? null : Translate("lbl_password_policy");
			// This is ordinal string equality. With both values null it is true, but a null new
			// password has already failed the policy.
			ConfirmPasswordIsValid = ConfirmPassword == NewPassword;
			ErrorTextConfirmPassword = ConfirmPasswordIsValid ? null : Translate("err_password_mismatch");
			if (!NewPasswordIsValid || !ConfirmPasswordIsValid)
			{
				return;
			}
			// This is checked only after the new password passes, so an empty current password
			// shows a dialog instead of an inline error.
			if (string.IsNullOrEmpty(CurrentPassword))
			{
				await ShowErrorAsync("err_fields_empty");
				return;
			}
			Busy = true;
			string error = null;
			try
			{
				await authService.ChangePassword(CurrentPassword, NewPassword);
			}
			catch (AspException)
			{
				// An AspException from the service is read as a wrong current password; every
				// other exception is reported as the service being unavailable.
				error = "err_password_wrong";
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
				error = "err_service_unavailable";
			}
			// Busy is cleared before any dialog so the page isn't left busy while the user reads
			// it.
			Busy = false;
			if (error != null)
			{
				await ShowErrorAsync(error);
				return;
			}
			await DialogService.ShowMessage(Translate("msg_password_changed"), Translate("title_change_password"), Translate("bt_ok"), null);
			// This is reached only when ChangePassword returned without throwing.
			await navigationService.GoBack();
		}

		private Task ShowErrorAsync(string messageKey)
		{
			return DialogService.ShowError(Translate(messageKey), Translate("lbl_error"), Translate("bt_ok"), null);
		}
	}
}
