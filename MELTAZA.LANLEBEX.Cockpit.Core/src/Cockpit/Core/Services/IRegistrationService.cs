using System.Collections.Generic;
using System.Threading.Tasks;
using DaldeMex.ConsentService.Dtos;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The user's account: sign-up, login state (kept across restarts), logout and deletion.
	/// </summary>
	public interface IRegistrationService
	{
		/// <summary>
		/// The signed-in user's e-mail, or the last one used; for display only.
		/// </summary>
		string Email { get; }

		/// <summary>
		/// True while a login is kept whose token is valid or could be refreshed.
		/// </summary>
		Task<bool> IsLoggedInAsync();

		Task<bool> WasPreviouslyLoggedInAsync();

		/// <summary>
		/// Signs the user up in the app's language and country with the accepted document
		/// contents, then logs in; AutoLoginFailed when only the login failed.
		/// </summary>
		Task<RegisterResult> RegisterAsync(string email, string password, string firstName, string lastName, List<AgreementDocumentContentDto> acceptedContents);

		/// <summary>
		/// LoginFailed for a wrong e-mail or password, ServiceUnavailable when the service cannot be
		/// reached.
		/// </summary>
		Task<LoginResult> LoginAsync(string email, string password);

		Task LogoutAsync();

		/// <summary>
		/// Deletes the signed-in user's account, which needs the password, and logs out.
		/// </summary>
		Task<bool> DeleteAccountAsync(string password);
	}
}
