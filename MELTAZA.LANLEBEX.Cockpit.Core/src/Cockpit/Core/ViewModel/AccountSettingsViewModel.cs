using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.Cockpit.Core.ViewModel
{
	/// <summary>
	/// The logged-in user's account settings ("ACCOUNT_SETTINGS_PAGE"): change the password,
	/// delete the account, and the agreements they gave, each opened on the consent page.
	/// </summary>
	public class AccountSettingsViewModel : BasicPageViewModel
	{
		private readonly IConsentHandlingService consentHandlingService;
		private List<AgreementDto> agreements = new List<AgreementDto>();

		public AccountSettingsViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IConsentHandlingService consentHandlingService,
			IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.consentHandlingService = consentHandlingService;
			ChangePasswordCommand = new RelayCommand(() => navigationService.NavigateTo("CHANGE_PASSWORD_PAGE"), keepTargetAlive: true);
			DeleteAccountCommand = new RelayCommand(() => navigationService.NavigateTo("DELETE_ACCOUNT_PAGE"), keepTargetAlive: true);
			OpenAgreementCommand = new RelayCommand<AgreementDto>(agreement => navigationService.NavigateTo("GENERIC_CONSENT_PAGE", agreement), keepTargetAlive: true);
		}

		/// <summary>
		/// The agreements in force, read each time the page appears.
		/// </summary>
		public List<AgreementDto> Agreements
		{
			get { return agreements; }
			private set { Set(ref agreements, value); }
		}

		public ICommand ChangePasswordCommand { get; }

		public ICommand DeleteAccountCommand { get; }

		/// <summary>
		/// Takes the agreement to open.
		/// </summary>
		public ICommand OpenAgreementCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			try
			{
				Agreements = (await consentHandlingService.GetAgreementsAsync()).Where(a => a.Status == AgreementStatus.Accepted).ToList();
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
		}
	}
}
