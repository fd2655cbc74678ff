using System.Collections.Generic;
using System.Threading.Tasks;
using DaldeMex.ConsentService.Dtos;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The app's agreement documents (see the document ids on <see cref="ConsentHandlingService"/>)
	/// in the app's language, the signed-in user's agreements to them, and the organisations'
	/// invitations to share data.
	/// </summary>
	public interface IConsentHandlingService
	{
		/// <summary>
		/// The content of the document's latest published version in the app's language, or in
		/// English where that has none; null when it could not be read.
		/// </summary>
		Task<AgreementDocumentContentDto> GetCurrentContentAsync(string documentId);

		/// <summary>
		/// The signed-in user's agreements to the app's documents.
		/// </summary>
		Task<List<AgreementDto>> GetAgreementsAsync();

		/// <summary>
		/// The signed-in user accepts the content's version of its document.
		/// </summary>
		Task<bool> AcceptAsync(AgreementDocumentContentDto content);

		/// <summary>
		/// False when the server refuses, as for an agreement that cannot be revoked.
		/// </summary>
		Task<bool> RevokeAsync(AgreementDto agreement);

		/// <summary>
		/// The contents of the mandatory documents whose latest version the signed-in user has not
		/// accepted yet; IsUpdate marks those where an earlier version was accepted.
		/// </summary>
		Task<List<AgreementDocumentContentDto>> GetPendingUpdatesAsync();

		Task<List<InvitationDto>> GetPendingInvitationsAsync();

		/// <summary>
		/// Accepts or declines the invitation for the signed-in user.
		/// </summary>
		Task<bool> AnswerInvitationAsync(InvitationDto invitation, bool accept);
	}
}
