using System;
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
	/// One of the user's agreements, which the page is opened with: the current content of its
	/// document, whether it is accepted, and the way to revoke it.
	/// </summary>
	public class GenericConsentViewModel : BasicPageViewModel
	{
		private readonly IConsentHandlingService consentHandlingService;
		private readonly IOBNavigationService navigationService;
		private string documentId;
		private ConsentLayoutViewModel consentLayoutViewModel = new ConsentLayoutViewModel();

		public GenericConsentViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IConsentHandlingService consentHandlingService,
			IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.consentHandlingService = consentHandlingService;
			this.navigationService = navigationService;
			RevokeCommand = new RelayCommand(OnRevoke);
			CancelCommand = new RelayCommand(() => navigationService.GoBack(), keepTargetAlive: true);
		}

		public AgreementDto Agreement { get; set; }

		/// <summary>
		/// The agreement's document; changes each time the page appears, which then shows the
		/// document's pictures.
		/// </summary>
		public string DocumentId
		{
			get { return documentId; }
			private set
			{
				documentId = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// The document, with the agreement's state in its checkbox, which only the revoke changes.
		/// </summary>
		public ConsentLayoutViewModel ConsentLayoutViewModel
		{
			get { return consentLayoutViewModel; }
			private set { Set(ref consentLayoutViewModel, value); }
		}

		public ICommand RevokeCommand { get; }

		public ICommand CancelCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			if (Agreement == null)
			{
				return;
			}
			AgreementDocumentContentDto content = null;
			try
			{
				content = await consentHandlingService.GetCurrentContentAsync(Agreement.AgreementDocumentId);
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			ConsentLayoutViewModel = new ConsentLayoutViewModel
			{
				DocumentId = Agreement.AgreementDocumentId,
				Title = content?.Title ?? Agreement.AgreementDocumentId,
				Description = content?.ShortText,
				AcceptConsentText = Translate("lbl_accept_consent"),
				IsConsentAccepted = Agreement.Status == AgreementStatus.Accepted,
				IsConsentChangeEnabled = false
			};
			DocumentId = Agreement.AgreementDocumentId;
		}

		/// <summary>
		/// The consent service refuses to revoke an agreement that the user cannot withdraw, such as
		/// the terms of use.
		/// </summary>
		private async void OnRevoke()
		{
			if (Busy || Agreement == null)
			{
				return;
			}
			Busy = true;
			var revoked = false;
			try
			{
				revoked = await consentHandlingService.RevokeAsync(Agreement);
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			Busy = false;
			if (!revoked)
			{
				await DialogService.ShowError(Translate("err_consent_not_revocable"), Translate("lbl_error"), Translate("bt_ok"), null);
				return;
			}
			ConsentLayoutViewModel.IsConsentAccepted = false;
			await navigationService.GoBack();
		}
	}
}
