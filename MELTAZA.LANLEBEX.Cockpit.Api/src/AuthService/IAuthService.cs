/*
 * Declares the client-side account API: login and logout, registration, password reset and change,
 * account deletion, terms text, invitations and organisation membership. It extends
 * IBaseApiClient, so callers can point it at another base URL through ReConfigure. Login and
 * Register report their outcomes as LoginResult and RegisterResult values rather than a plain
 * bool.
 */
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthService
{
    public interface IAuthService : IBaseApiClient
    {
        /// <summary>
        /// Raised with no arguments, so handlers have to ask the service for any user details they
        /// need.
        /// </summary>
        event Action OnUserLogin;
        Task<bool> CheckIsLoggedIn();
        Task<bool> WasPreviouslyLoggedIn();
        Task<string> GetAccessToken();
        Task<LoginResult> Login(string username, string password);
        Task Logout();
        Task<RegisterResult> Register(string username, string password, string firstname, string lastname, string language, string country, string clientName, List<AcceptedAgreementDocument> acceptedAgreementDocuments);
        Task<bool> ResetPassword(string email);
        string Email { get; }
        Task<string> GetCurrentUserId();
        Task<string> GetTermsAndConditionsAsync(string language);
        Task<bool> ChangePassword(string currentPassword, string newPassword);
        Task<List<InvitationDto>> GetInvitationsAsync(bool includeDismissed = false);
        Task <bool> UpdateInvitationAsync(string userId, InvitationDto dto);
        Task<List<OrganisationDto>> GetAssignedOrganisationsAsync();
        Task<bool> RemovePatientFromOrganisationsAsync(string organisationId, string patientId);
        Task<bool> DeleteAccountAsync(string userId, string password);
    }
}
