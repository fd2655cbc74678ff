/*
 * Reads the app's four agreement documents and the signed-in user's agreements from the consent
 * API client, and reads and answers data-sharing invitations through the auth service. Each call
 * made for the user first awaits the current user id from the auth service. Document contents are
 * asked for in the settings' selected language, or "en" while none is chosen. Agreement and update
 * queries turn a missing response body into an empty list, and a document with no published
 * version into null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldeMex.ConsentService;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's agreements on the consent service and the invitations on the auth service, as
	/// the signed-in user.
	/// </summary>
	public class ConsentHandlingService : IConsentHandlingService
	{
		public const string TERMS_OF_USE_DOCUMENT_ID = "T_MYOB";
		public const string APP_TERMS_DOCUMENT_ID = "CA_Cockpit_App";
		public const string RESEARCH_CONSENT_DOCUMENT_ID = "C_MYOB_Research";
		public const string MARKETING_CONSENT_DOCUMENT_ID = "C_MYOB_Marketing";

		/// <summary>
		/// Only agreements whose document id is in this array are returned by GetAgreementsAsync.
		/// Its ids are also joined into the pending-update query.
		/// </summary>
		public static readonly string[] DOCUMENT_IDS =
		{
			TERMS_OF_USE_DOCUMENT_ID, APP_TERMS_DOCUMENT_ID, RESEARCH_CONSENT_DOCUMENT_ID, MARKETING_CONSENT_DOCUMENT_ID
		};

		private const string DEFAULT_LANGUAGE = "en";

		private readonly IConsentApiClient consentApiClient;
		private readonly IAuthService authService;
		private readonly ISettingsService settingsService;

		public ConsentHandlingService(IConsentApiClient consentApiClient, IAuthService authService, ISettingsService settingsService)
		{
			this.consentApiClient = consentApiClient;
			this.authService = authService;
			this.settingsService = settingsService;
		}

		/// <summary>
		/// Read on every call, so a language change in the settings applies to the next request.
		/// Null and "" both fall back to "en".
		/// </summary>
		private string Language => string.IsNullOrEmpty(settingsService.SelectedLanguage) ? DEFAULT_LANGUAGE : settingsService.SelectedLanguage;

		#region IConsentHandlingService

		public async Task<AgreementDocumentContentDto> GetCurrentContentAsync(string documentId)
		{
			var versions = (await consentApiClient.GetAllAgreementDocumentVersionsAsync(documentId)).Content;
			// Drafts are skipped, and the highest Version of the rest wins: with versions 1, 2 and
			// a draft 3, version 2 is used. Null when the list is missing or holds only drafts.
			var version = versions?.Where(v => !v.IsDraft).OrderBy(v => v.Version).LastOrDefault();
			if (version == null)
			{
				return null;
			}
			return (await consentApiClient.GetAgreementDocumentContentAsync(documentId, version.Id.ToString(), Language, false)).Content;
		}

		public async Task<List<AgreementDto>> GetAgreementsAsync()
		{
			var agreements = (await consentApiClient.GetAgreementsAsync(await authService.GetCurrentUserId(), null, null, null)).Content;
			// The match uses default string equality, so ids that differ only in case are dropped.
			// A missing body gives an empty list, not null.
			return agreements?.Where(a => DOCUMENT_IDS.Contains(a.AgreementDocumentId)).ToList() ?? new List<AgreementDto>();
		}

		public async Task<bool> AcceptAsync(AgreementDocumentContentDto content)
		{
			// A new Accepted agreement that points at exactly this content: its document, version,
			// content id and language. A null content throws here.
			var agreement = new AgreementDto
			{
				Status = AgreementStatus.Accepted,
				AgreementDocumentId = content.AgreementDocumentId,
				AgreementDocumentVersionId = content.AgreementDocumentVersionId,
				AgreementDocumentContentId = content.Id,
				AgreementDocumentContentLanguage = content.Language
			};
			return (await consentApiClient.AddOrUpdateAgreementAsync(await authService.GetCurrentUserId(), agreement)).IsSuccessStatusCode;
		}

		public async Task<bool> RevokeAsync(AgreementDto agreement)
		{
			// The caller's object is changed before sending. It stays Revoked even when the server
			// refuses and false is returned.
			agreement.Status = AgreementStatus.Revoked;
			return (await consentApiClient.AddOrUpdateAgreementAsync(await authService.GetCurrentUserId(), agreement)).IsSuccessStatusCode;
		}

		public async Task<List<AgreementDocumentContentDto>> GetPendingUpdatesAsync()
		{
			// The ids go as one comma-separated string:
			// "T_MYOB,CA_Cockpit_App,C_MYOB_Research,C_MYOB_Marketing".
			var response = await consentApiClient.GetAgreementContentsForUserAsync(await authService.GetCurrentUserId(), Language, string.Join(",", DOCUMENT_IDS), true, false);
			return response.Content ?? new List<AgreementDocumentContentDto>();
		}

		public async Task<List<InvitationDto>> GetPendingInvitationsAsync()
		{
			return (await authService.GetInvitationsAsync()).Where(i => i.InvitationState == InvitationState.Pending).ToList();
		}

		public async Task<bool> AnswerInvitationAsync(InvitationDto invitation, bool accept)
		{
			// As with revoking, the passed invitation keeps its new state even if the update
			// fails.
			invitation.InvitationState = accept ? InvitationState.Accepted : InvitationState.Rejected;
			return await authService.UpdateInvitationAsync(await authService.GetCurrentUserId(), invitation);
		}

		#endregion
	}
}
