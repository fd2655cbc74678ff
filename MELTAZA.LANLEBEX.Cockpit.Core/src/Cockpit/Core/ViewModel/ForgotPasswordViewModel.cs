using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Has the auth service mail the user a link to set a new password, then goes back to the
	/// login.
	/// </summary>
	public class ForgotPasswordViewModel : BasicPageViewModel
	{
		private readonly IAuthService authService;
		private readonly IOBNavigationService navigationService;
		private string email;
		private string errorText;

		public ForgotPasswordViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IAuthService authService,
			IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.authService = authService;
			this.navigationService = navigationService;
			ResetPasswordCommand = new RelayCommand(OnResetPassword);
		}

		public string Email
		{
			get { return email; }
			set { Set(ref email, value); }
		}

		public string ErrorText
		{
			get { return errorText; }
			private set { Set(ref errorText, value); }
		}

		public ICommand ResetPasswordCommand { get; }

		/// <summary>
		/// The service does not tell whether the address is known, so the message does not either.
		/// </summary>
		private async void OnResetPassword()
		{
			if (Busy)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(Email))
			{
				ErrorText = Translate("err_fields_empty");
				return;
			}
			ErrorText = null;
			Busy = true;
			var sent = false;
			try
			{
				sent = await authService.ResetPassword(Email.Trim());
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			Busy = false;
			if (!sent)
			{
				ErrorText = Translate("err_service_unavailable");
				return;
			}
			await DialogService.ShowMessage(Translate("msg_password_reset_sent"), Translate("title_forgot_password"), Translate("bt_ok"), null);
			await navigationService.GoBack();
		}
	}
}
