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
	/// An organisation's invitation to share the user's data, which the page is opened with. The
	/// user accepts it once they agreed to the sharing, or declines it; cancelling leaves it
	/// pending.
	/// </summary>
	public class OrganisationConsentViewModel : BasicPageViewModel
	{
		private readonly IConsentHandlingService consentHandlingService;
		private readonly IOBNavigationService navigationService;
		private ConsentLayoutViewModel consentLayoutViewModel = new ConsentLayoutViewModel();
		private InvitationDto invitation;

		public OrganisationConsentViewModel(ICockpitDeviceService deviceService, ICockpitDevicePollingService devicePollingService,
			IOBDialogService dialogService, ITranslationService translationService, IConsentHandlingService consentHandlingService,
			IOBNavigationService navigationService)
			: base(deviceService, devicePollingService, dialogService, translationService)
		{
			this.consentHandlingService = consentHandlingService;
			this.navigationService = navigationService;
			AcceptCommand = new RelayCommand(() => Answer(accept: true));
			DeclineCommand = new RelayCommand(() => Answer(accept: false));
			CancelCommand = new RelayCommand(() => navigationService.GoBack(), keepTargetAlive: true);
		}

		/// <summary>
		/// Set by the page after it is bound, so its change is announced.
		/// </summary>
		public InvitationDto Invitation
		{
			get { return invitation; }
			set { Set(ref invitation, value); }
		}

		/// <summary>
		/// The organisation, its invitation's text, and the checkbox that agrees to the sharing.
		/// </summary>
		public ConsentLayoutViewModel ConsentLayoutViewModel
		{
			get { return consentLayoutViewModel; }
			private set { Set(ref consentLayoutViewModel, value); }
		}

		public ICommand AcceptCommand { get; }

		public ICommand DeclineCommand { get; }

		public ICommand CancelCommand { get; }

		public override async Task OnAppearing()
		{
			await base.OnAppearing();
			var organisation = Invitation?.Organisation?.Name;
			ConsentLayoutViewModel = new ConsentLayoutViewModel
			{
				Title = organisation,
				Description = Invitation?.Text,
				AcceptConsentText = string.Format(Translate("lbl_share_data_with"), organisation)
			};
		}

		private async void Answer(bool accept)
		{
			if (Busy || Invitation == null || (accept && !ConsentLayoutViewModel.IsConsentAccepted))
			{
				return;
			}
			Busy = true;
			var answered = false;
			try
			{
				answered = await consentHandlingService.AnswerInvitationAsync(Invitation, accept);
			}
			catch (Exception e)
			{
				TrackAsyncVoidException(e);
			}
			Busy = false;
			if (!answered)
			{
				await DialogService.ShowError(Translate("err_service_unavailable"), Translate("lbl_error"), Translate("bt_ok"), null);
				return;
			}
			await navigationService.GoBack();
		}
	}
}
