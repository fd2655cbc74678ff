using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DaldeMex.ConsentService.Dtos;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// Signs a new user up with their name, e-mail and password, and their acceptance of the
	/// current terms of use, which the page loads from the consent service in the app's language.
	/// Signed up, the user is logged in and the app shows the account page.
	/// </summary>
	public class SignUpViewModel : BasicPageViewModel
	{
		private readonly IRegistrationService registrationService;
		private readonly IConsentHandlingService consentHandlingService;
		private readonly IOBNavigationService navigationService;
		private string firstName;
		private string lastName;
		private string email;
		private string password;
		private bool isConsentAccepted;
		private string errorText;
		private bool signUpFailed;
		private bool loadingConsent;
		private bool consentLoadFailed;
		private AgreementDocumentContentDto currentConsent = new AgreementDocumentContentDto();
		private bool wasPreviouslyLoggedIn;

		public SignUpViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IRegistrationService registrationService,
			IConsentHandlingService consentHandlingService, IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.registrationService = registrationService;
			this.consentHandlingService = consentHandlingService;
			this.navigationService = navigationService;
			SignUpCommand = new RelayCommand(OnSignUp);
		}

		public string FirstName
		{
			get { return firstName; }
			set { Set(ref firstName, value); }
		}

		public string LastName
		{
			get { return lastName; }
			set { Set(ref lastName, value); }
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
		/// The checkbox that accepts <see cref="CurrentConsent"/>.
		/// </summary>
		public bool IsConsentAccepted
		{
			get { return isConsentAccepted; }
			set { Set(ref isConsentAccepted, value); }
		}

		/// <summary>
		/// The terms of use to accept; empty, never null, until they are loaded.
		/// </summary>
		public AgreementDocumentContentDto CurrentConsent
		{
			get { return currentConsent; }
			private set { Set(ref currentConsent, value); }
		}

		public bool LoadingConsent
		{
			get { return loadingConsent; }
			private set { Set(ref loadingConsent, value); }
		}

		public bool ConsentLoadFailed
		{
			get { return consentLoadFailed; }
			private set { Set(ref consentLoadFailed, value); }
		}

		/// <summary>
		/// Set as soon as the sign-up is refused, before the command's work is awaited, so the page
		/// can scroll to the fields.
		/// </summary>
		public bool SignUpFailed
		{
			get { return signUpFailed; }
			private set { Set(ref signUpFailed, value); }
		}

		public string ErrorText
		{
			get { return errorText; }
			private set { Set(ref errorText, value); }
		}

		public bool WasPreviouslyLoggedIn
		{
			get { return wasPreviouslyLoggedIn; }
			private set { Set(ref wasPreviouslyLoggedIn, value); }
		}

		public ICommand SignUpCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			try
			{
				WasPreviouslyLoggedIn = await registrationService.WasPreviouslyLoggedInAsync();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			await LoadConsentAsync();
		}

		public override void OnDisappearing()
		{
			Password = null;
			ErrorText = null;
			SignUpFailed = false;
		}

		/// <summary>
		/// The consent is set before loading ends, since the page reads it then.
		/// </summary>
		private async Task LoadConsentAsync()
		{
			LoadingConsent = true;
			AgreementDocumentContentDto consent = null;
			try
			{
				consent = await consentHandlingService.GetCurrentContentAsync(ConsentHandlingService.TERMS_OF_USE_DOCUMENT_ID);
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			CurrentConsent = consent ?? new AgreementDocumentContentDto();
			ConsentLoadFailed = consent == null;
			LoadingConsent = false;
		}

		private async void OnSignUp()
		{
			if (Busy)
			{
				return;
			}
			ErrorText = Validate();
			SignUpFailed = ErrorText != null;
			if (SignUpFailed)
			{
				return;
			}
			Busy = true;
			var result = RegisterResult.UnknownError;
			try
			{
				result = await registrationService.RegisterAsync(Email.Trim(), Password, FirstName.Trim(), LastName.Trim(),
					new List<AgreementDocumentContentDto> { CurrentConsent });
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			Busy = false;
			switch (result)
			{
				case RegisterResult.Success:
					Password = null;
					await navigationService.NavigateTo("ACCOUNT_MANAGEMENT_PAGE");
					return;
				case RegisterResult.AutoLoginFailed:
					await navigationService.NavigateTo("LOGIN_PAGE");
					return;
				case RegisterResult.EmailAlreadyInUse:
					ErrorText = Translate("err_email_taken");
					break;
				default:
					ErrorText = Translate("err_service_unavailable");
					break;
			}
			SignUpFailed = true;
		}

		/// <summary>
		/// The error text of the first rule the fields break, null when they keep them all.
		/// </summary>
		private string Validate()
		{
			if (new[] { FirstName, LastName, Email, Password }.Any(string.IsNullOrWhiteSpace))
			{
				return Translate("err_fields_empty");
			}
			if (!ChangePasswordViewModel.MeetsPasswordPolicy(Password))
			{
				return Translate("lbl_password_policy");
			}
			if (ConsentLoadFailed || !IsConsentAccepted)
			{
				return Translate("err_consent_required");
			}
			return null;
		}
	}
}
