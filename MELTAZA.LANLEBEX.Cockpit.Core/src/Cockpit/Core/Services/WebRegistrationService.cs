/*
 * Implements the registration interface on top of the auth service and turns transport and service
 * errors into result values instead of exceptions. Registration maps the accepted agreement
 * contents to document references, and once the account exists it logs in with the same
 * credentials. Account deletion looks up the current user's id first and logs out only after the
 * service confirms the deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DaldeMex.ConsentService.Dtos;
using MELTAZA.LANLEBEX.Cockpit.Api;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthService;
using MELTAZA.LANLEBEX.Core.Trace;

namespace MELTAZA.LANLEBEX.Cockpit.Core.Services
{
	/// <summary>
	/// The account on the web auth service, which keeps the tokens in the app database.
	/// </summary>
	public class WebRegistrationService : IRegistrationService
	{
		private const string LOG_TAG = nameof(WebRegistrationService);
		private const string CLIENT_NAME = "Cockpit";

		private readonly IAuthService authService;
		private readonly ISettingsService settingsService;
		private readonly ITrace trace;

		public WebRegistrationService(IAuthService authService, ISettingsService settingsService, ITrace trace)
		{
			this.authService = authService;
			this.settingsService = settingsService;
			this.trace = trace;
		}

		#region IRegistrationService

		public string Email => authService.Email;

		public Task<bool> IsLoggedInAsync()
		{
			return authService.CheckIsLoggedIn();
		}

		public Task<bool> WasPreviouslyLoggedInAsync()
		{
			return authService.WasPreviouslyLoggedIn();
		}

		public async Task<RegisterResult> RegisterAsync(string email, string password, string firstName, string lastName, List<AgreementDocumentContentDto> acceptedContents)
		{
			// Each accepted content becomes a reference by document, version and content id; an
			// empty list registers with no accepted documents.
			var acceptedDocuments = acceptedContents.Select(content => new AcceptedAgreementDocument
			{
				AgreementDocumentId = content.AgreementDocumentId,
				AgreementDocumentVersionId = content.AgreementDocumentVersionId,
				AgreementDocumentContentId = content.Id
			}).ToList();
			RegisterResult result;
			try
			{
				// Language and country come from the current settings. Only an
				// HttpRequestException is turned into a result here; any other exception reaches
				// the caller.
				result = await authService.Register(email, password, firstName, lastName, settingsService.SelectedLanguage, settingsService.SelectedCountryCode, CLIENT_NAME, acceptedDocuments);
			}
			catch (HttpRequestException e)
			{
				trace.LogException(e, LOG_TAG);
				return RegisterResult.ServiceUnavailable;
			}
			if (result != RegisterResult.Success)
			{
				return result;
			}
			// The account already exists at this point, so a failed login (LoginFailed or
			// ServiceUnavailable) yields AutoLoginFailed rather than a registration error.
			return await LoginAsync(email, password) == LoginResult.Success ? RegisterResult.Success : RegisterResult.AutoLoginFailed;
		}

		public async Task<LoginResult> LoginAsync(string email, string password)
		{
			try
			{
				return await authService.Login(email, password);
			}
			catch (IdentityException)
			{
				// Refused credentials are not logged, unlike the service and transport errors
				// below; any other exception reaches the caller.
				return LoginResult.LoginFailed;
			}
			catch (Exception e) when (e is AspException || e is HttpRequestException)
			{
				trace.LogException(e, LOG_TAG);
				return LoginResult.ServiceUnavailable;
			}
		}

		public Task LogoutAsync()
		{
			return authService.Logout();
		}

		public async Task<bool> DeleteAccountAsync(string password)
		{
			if (!await authService.DeleteAccountAsync(await authService.GetCurrentUserId(), password))
			{
				return false;
			}
			// Logout happens only once deletion succeeded; a false result leaves the session as it
			// was.
			await authService.Logout();
			return true;
		}

		#endregion
	}
}
