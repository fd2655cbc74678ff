/*
 * Supplies the authentication server's base address, the client credentials and the relative
 * endpoint paths as fixed constants behind IAuthenticationConfig. AuthenticationService reads
 * these values for its requests. ClientId and ClientSecret go into each token form post, and the
 * paths are resolved against BaseUrl by the rest client. Nothing is computed here; each property
 * returns its constant.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthService
{
    public class AuthenticationConfig : IAuthenticationConfig
    {
        private const string TEST_CLIENT_ID = "YOUR_CLIENT_ID";
        private const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// The same path serves both the password grant in Login and the refresh_token grant in
        /// GetAccessToken.
        /// </summary>
        private const string SIGN_IN_PATH = "connect/token";
        private const string GET_TERMS_AND_CONDITIONS_PATH = "/v1/account/terms";
        private const string REGISTER_PATH = "api/v2/account/register";
        private const string RESET_PASSWORD_PATH = "/v1/account/forgetpassword";
        private const string PROFILE_PATH = "api/v1/manage/profile/me";
        private const string CHANGE_PASSWORD_PATH = "/v1/account/changepassword";
        private const string PROFILE_IMAGE_UPLOAD_PATH = "api/v1/manage/profile/me/image";
        private const string GET_INVITATIONS_PATH = "/api/v2/Invitations";
        /// <summary>
        /// Placeholders in braces are filled by string Replace in AuthenticationService, so
        /// {userId}, {id} and {patientId} must keep exactly this spelling.
        /// </summary>
        private const string UPDATE_INVITATION_PATH = "/api/v2/Invitations/action/{userId}";
        private const string ASSIGNED_ORGANISATIONS_PATH = "/api/v2/Organisations";
        private const string REMOVE_PATIENT_FROM_ORGANISATION_PATH = "/api/v2/Organisations/{id}/patients/{patientId}";
        private const string DELETE_ACCOUNT_PATH = "/api/v2/Account/{userId}";

        /// Entry point for all AuthenticationService calls.
        public string BaseUrl => ApiUrls.AuthServiceBaseUrl;

        public string ClientId => TEST_CLIENT_ID;
        public string ClientSecret => CLIENT_SECRET;
        public string SignInPath => SIGN_IN_PATH;
        public string GetTermsAndConditionsPath => GET_TERMS_AND_CONDITIONS_PATH;
        public string GetInvitationsPath => GET_INVITATIONS_PATH;
        public string UpdateInvitationsPath => UPDATE_INVITATION_PATH;
        public string AssignedOrganisationsPath => ASSIGNED_ORGANISATIONS_PATH;
        public string RemovePatientFromOrganisationsPath => REMOVE_PATIENT_FROM_ORGANISATION_PATH;
        public string DeleteAccountPath => DELETE_ACCOUNT_PATH;
        public string RegisterPath => REGISTER_PATH;
        public string ResetPasswordPath => RESET_PASSWORD_PATH;
        public string ProfilePath => PROFILE_PATH;
        public string ChangePasswordPath => CHANGE_PASSWORD_PATH;
        public string ProfileImageUploadPath => PROFILE_IMAGE_UPLOAD_PATH;
    }
}
