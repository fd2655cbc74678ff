using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The account page of the menu ("ACCOUNT_MANAGEMENT_PAGE"): logged out, it leads to the login
	/// and the sign-up; logged in, it shows the user's e-mail and leads to the account settings
	/// and the logout. The first time it appears after a login, it asks the user to accept the
	/// documents whose new versions they have not accepted yet, and reminds them of a pending
	/// invitation to share their data.
	/// </summary>
	public class AccountManagementViewModel : BasicPageViewModel
	{
		private readonly IRegistrationService registrationService;
		private readonly IConsentHandlingService consentHandlingService;
		private readonly IOBNavigationService navigationService;
		private bool isLoggedIn;
		private string email;
		private bool pendingAsked;

		public AccountManagementViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IRegistrationService registrationService,
			IConsentHandlingService consentHandlingService, IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.registrationService = registrationService;
			this.consentHandlingService = consentHandlingService;
			this.navigationService = navigationService;
			LoginCommand = new RelayCommand(() => navigationService.NavigateTo("LOGIN_PAGE"), keepTargetAlive: true);
			SignUpCommand = new RelayCommand(() => navigationService.NavigateTo("SIGN_UP_PAGE"), keepTargetAlive: true);
			AccountSettingsCommand = new RelayCommand(() => navigationService.NavigateTo("ACCOUNT_SETTINGS_PAGE"), keepTargetAlive: true);
			LogoutCommand = new RelayCommand(OnLogout);
		}

		public bool IsLoggedIn
		{
			get { return isLoggedIn; }
			private set { Set(ref isLoggedIn, value); }
		}

		/// <summary>
		/// The logged-in user's e-mail, null while logged out.
		/// </summary>
		public string Email
		{
			get { return email; }
			private set { Set(ref email, value); }
		}

		public ICommand LoginCommand { get; }

		public ICommand SignUpCommand { get; }

		public ICommand AccountSettingsCommand { get; }

		public ICommand LogoutCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			try
			{
				IsLoggedIn = await registrationService.IsLoggedInAsync();
				Email = IsLoggedIn ? registrationService.Email : null;
				if (!IsLoggedIn)
				{
					pendingAsked = false;
				}
				else if (!pendingAsked)
				{
					pendingAsked = true;
					await AskPendingAsync();
				}
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}

		/// <summary>
		/// Each document is accepted in its dialog ("GenericConsentDialog"); the reminder
		/// ("InvitationDialog") names the inviting organisation and, accepted, opens the invitation.
		/// </summary>
		private async Task AskPendingAsync()
		{
			foreach (var content in await consentHandlingService.GetPendingUpdatesAsync())
			{
				var consent = new ConsentLayoutViewModel
				{
					DocumentId = content.AgreementDocumentId,
					Title = content.Title,
					Description = content.ShortText,
					AcceptConsentText = Translate("lbl_accept_consent")
				};
				if (await DialogService.ShowCustomDialogWithViewModel("GenericConsentDialog", consent) == DialogResult.OK && consent.IsConsentAccepted)
				{
					await consentHandlingService.AcceptAsync(content);
				}
			}
			foreach (var invitation in await consentHandlingService.GetPendingInvitationsAsync())
			{
				if (await DialogService.ShowCustomDialog("InvitationDialog", invitation.Organisation?.Name) == DialogResult.Yes)
				{
					await navigationService.NavigateTo("DATA_SHARING_AGREEMENT_PAGE", invitation);
					return;
				}
			}
		}

		private async void OnLogout()
		{
			try
			{
				await registrationService.LogoutAsync();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			IsLoggedIn = false;
			Email = null;
			pendingAsked = false;
		}
	}
}
