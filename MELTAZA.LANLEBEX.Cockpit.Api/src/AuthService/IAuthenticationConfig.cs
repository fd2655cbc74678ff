/*
 * Supplies the base URL, the client id and secret, and a relative path for endpoints such as
 * sign-in, registration, password reset, invitations, organisation links and account deletion.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthService
{
    public interface IAuthenticationConfig
    {
        string BaseUrl { get; }
        string ChangePasswordPath { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string ProfilePath { get; }
        string RegisterPath { get; }
        string ResetPasswordPath { get; }
        string SignInPath { get; }
        string GetTermsAndConditionsPath { get; }
        string GetInvitationsPath { get; }
        string UpdateInvitationsPath { get; }
        string AssignedOrganisationsPath { get; }
        string RemovePatientFromOrganisationsPath { get; }
        string DeleteAccountPath { get; }
    }
}
