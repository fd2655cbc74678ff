/*
 * Manages a user's session against the authentication server. It signs in with a password grant,
 * keeps the returned tokens and the email in the persistence service, and swaps an expired access
 * token for a new one using the refresh token. It then sends the current access token as an auth
 * header on account, invitation and organisation calls. All methods share the in-memory tokens
 * field, but GetAccessToken reloads it from storage on every call, so the stored copy is what
 * counts. Login and the password methods report failures by throwing exceptions; the other methods
 * return false, null or empty lists instead.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JWT;
using JWT.Serializers;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.Persistence;
using MELTAZA.LANLEBEX.Cockpit.Api.RestService;
using MELTAZA.LANLEBEX.Cockpit.Api.Utility;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using MELTAZA.LANLEBEX.Core.Trace;
using DaldeMex.Core;
using DaldeMex.Core.Models;

namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthService
{
    public class AuthenticationService : BaseApiClient, IAuthService
    {
        // SCHEMA
        // Keys that we store the data with.
        private const string TOKEN_PERSISTENCE_KEY = "AuthToken";
        private const string EMAIL_PERSISTENCE_KEY = "Email";
        /// <summary>
        /// Stored as the text of a bool. In this class it is written only by Login and is never
        /// cleared.
        /// </summary>
        private const string PREVIOUSLY_LOGGED_IN_KEY = "PreviouslyLoggedIn";

        /// <summary>
        /// Tokens received by authentication service.
        /// </summary>
        private TokenModel tokens;

        private readonly IPersistenceService persistenceService;
        private readonly IAuthenticationConfig authenticationConfig;
        private readonly ITrace traceService;

        /// <summary>
        /// Creates its own rest client from the factory and points it at BaseUrl, so every config
        /// path resolves against the authentication server. restClient is not declared in this
        /// class, so it comes from BaseApiClient.
        /// </summary>
        public AuthenticationService(IRestClientFactory restClientFactory, IPersistenceService persistenceService, IAuthenticationConfig authenticationConfig, ITrace traceService) : base(restClientFactory)
        {
            restClient = restClientFactory.CreateRestClient();
            restClient.SetUp(authenticationConfig.BaseUrl);
            this.persistenceService = persistenceService;
            this.authenticationConfig = authenticationConfig;
            this.traceService = traceService;
        }

        /// <summary>
        /// Raised only at the end of a successful password Login, after the tokens, email and
        /// previously-logged-in flag are saved. A token refresh or a registration does not raise
        /// it.
        /// </summary>
        public event Action OnUserLogin;

        #region Tokens Storage

        /// <summary>
        /// Replaces the in-memory tokens with the stored JSON. A missing or empty entry, such as
        /// after Logout stores null, sets tokens to null, and callers treat that as logged out.
        /// </summary>
        private async Task LoadTokens()
        {
            var loadedTokensJsonString = await persistenceService.LoadAsync(TOKEN_PERSISTENCE_KEY);
            if (string.IsNullOrEmpty(loadedTokensJsonString))
            {
                tokens = null;
                return;
            }
            tokens = JsonConvert.DeserializeObject<TokenModel>(loadedTokensJsonString);
        }
        /// <summary>
        /// Writes the current tokens as JSON under the token key. It runs right after a login or
        /// refresh replaces tokens, so the next LoadTokens sees the new values.
        /// </summary>
        private async Task SaveTokens()
        {
            string serializedTokens = JsonConvert.SerializeObject(tokens);
            await persistenceService.SaveAsync(TOKEN_PERSISTENCE_KEY, serializedTokens);
        }

        #endregion

        /// <summary>
        /// Email of the current user, or null. Use this ONLY for informational purposes. (i.e. pre-fill login text boxes).
        /// </summary>
        public string Email { get; private set; }

        /// <summary>
        /// Login and SaveEmail write this value. Register sets Email in memory only, so a later
        /// load can overwrite that with whatever was stored.
        /// </summary>
        private async Task LoadEmail()
        {
            this.Email = await this.persistenceService.LoadAsync(EMAIL_PERSISTENCE_KEY);
        }
        private async Task SaveEmail()
        {
            await this.persistenceService.SaveAsync(EMAIL_PERSISTENCE_KEY, this.Email);
        }

        /// <summary>
        /// Check whether the user is currently logged-in successfully.
        /// </summary>
        /// <returns>true, if the user is logged-in and authenticated.</returns>
        public async Task<bool> CheckIsLoggedIn()
        {
            // load user name if we haven't done so.
            if (string.IsNullOrEmpty(Email))
            {
                // Email is loaded only while it is empty, so a value already set by Login or
                // Register is kept.
                await LoadEmail();
            }

            // load tokens and return accordingly.
            if (tokens == null)
            {
                // Tokens are loaded only when none are in memory. After that, a token that is
                // unexpired counts as logged in; an expired one leads to GetAccessToken, which
                // reloads and tries a refresh, and succeeds only if the refresh returns a token.
                await LoadTokens();
            }
            // Is user logged-in?
            if (tokens == null)
            {
                return false;
            }
            // Check if tokens are okay or try to refresh tokens.
            return (!tokens.IsExpired() || !string.IsNullOrEmpty(await GetAccessToken()));
        }


        /// <summary>
        /// Reads the flag that Login stores as "True". A missing or unparsable value makes TryParse
        /// leave result false.
        /// </summary>
        public async Task<bool> WasPreviouslyLoggedIn()
        {
            bool.TryParse(await this.persistenceService.LoadAsync(PREVIOUSLY_LOGGED_IN_KEY), out var result);
            return result;
        }

        /// <summary>
        /// Login into service using username and password.
        /// </summary>
        /// <param name="username">Email address of the user.</param>
        /// <param name="password">Password of the user.</param>
        /// <returns>LoginResult with status.</returns>
        public async Task<LoginResult> Login(string username, string password)
        {
            // Password grant form: the client credentials from the config plus the user's
            // credentials, posted form-url-encoded to SignInPath.
            Dictionary<string, string> formData = new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "client_id", authenticationConfig.ClientId },
                    { "client_secret", authenticationConfig.ClientSecret },
                    { "username", username },
                    { "password", password }
                };
            RestResponse response = await restClient.PostAsync(authenticationConfig.SignInPath, new FormUrlEncodedContent(formData));

            if (response.IsSuccessStatusCode)
            {
                var result = JsonConvert.DeserializeObject<TokenModel>(response.Body);
                if (result != null)
                {
                    // The server gives a lifetime in seconds, and this turns it into an absolute
                    // local time that IsExpired can compare with DateTime.Now. Example: expires_in
                    // 3600 received at 10:00 gives ExpireDate 11:00, and any call after 11:00 goes
                    // through the refresh path.
                    result.ExpireDate = DateTime.Now.AddSeconds(result.Expires);
                    tokens = result;
                    // The tokens are saved first, then the email and the previously-logged-in
                    // flag, and all three before OnUserLogin fires, so handlers can already read
                    // the stored session.
                    await SaveTokens();
                    Email = username;
                    await SaveEmail();

                    // Remember that we logged in successfully.
                    await persistenceService.SaveAsync(PREVIOUSLY_LOGGED_IN_KEY, true.ToString());

                    OnUserLogin?.Invoke();
                    return LoginResult.Success;
                }
                else
                {
                    // A success status whose body deserializes to null is still reported as an
                    // identity failure.
                    throw new IdentityException(response.StatusCode, response.Body);
                }
            }
            // A 503 is reported separately as AspException; every other failure status becomes an
            // IdentityException carrying the status and body.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                throw new AspException(response.StatusCode);
            }

            throw new IdentityException(response.StatusCode, response.Body);
        }

        public async Task<RegisterResult> Register(string username, string password, string firstname, string lastname, string language, string country, string clientName, List<AcceptedAgreementDocument> acceptedAgreementDocuments)
        {
            // Registration returns without sending a request while a session exists.
            // CheckIsLoggedIn may itself post a refresh request when the stored token has expired.
            if (await CheckIsLoggedIn())
            {
                // You need to log out first.
                return RegisterResult.AlreadyLoggedIn;
            }


            // The arguments follow RegisterRequest's constructor order, where clientName comes
            // third, not this method's parameter order.
            var jsonContent = JsonConvert.SerializeObject(new RegisterRequest(username, password, clientName, firstname, lastname, language, country, acceptedAgreementDocuments));
            StringContent content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            RestResponse response = await restClient.PostAsync(authenticationConfig.RegisterPath, content);

            if (response.IsSuccessStatusCode)
            {
                // Email is set in memory only. It is not saved and no tokens are obtained, so the
                // user still has to call Login.
                Email = username;
                return RegisterResult.Success;
            }
            // Duplicate emails are detected from the server's message text: a 400 whose lowercased
            // body contains "user name is already taken" maps to EmailAlreadyInUse. Any other 400
            // falls through to UnknownError.
            if (response.StatusCode == HttpStatusCode.BadRequest && !string.IsNullOrEmpty(response.Body) && response.Body.ToLower().Contains("user name is already taken"))
            {
                return RegisterResult.EmailAlreadyInUse;
            }
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                return RegisterResult.ServiceUnavailable;
            }
            return RegisterResult.UnknownError;
        }


        /// <summary>
        /// Reset password of a user by his Email
        /// </summary>
        /// <param name="email">Email of the user to reset password for.</param>
        /// <returns>false if request failed.</returns>
        public async Task<bool> ResetPassword(string email)
        {
            // The body is a JSON object with a single Email property, built through JObject.
            var jsonToken = JObject.FromObject(new { Email = email }).ToString();
            var content = new StringContent(jsonToken, Encoding.UTF8, "application/json");
            RestResponse response = await restClient.PostAsync(authenticationConfig.ResetPasswordPath, content);
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            // Only a 503 throws, as a WebException with ConnectFailure; every other failure status
            // returns false.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                throw new WebException("Service Unavailable", WebExceptionStatus.ConnectFailure);
            }
            return false;
        }

        /// <summary>
        /// Change Password of a user by providing the current password and a new one.
        /// </summary>
        /// <returns>true if password has been changed successfully</returns>
        public async Task<bool> ChangePassword(string currentPassword, string newPassword)
        {
            // The PUT uses the current access token, refreshed first if it has expired.
            var accessToken = await GetAccessToken();
            var header = HttpUtility.BuildAuthHeader(accessToken);
            var jsonToken = JObject.FromObject(new { CurrentPassword = currentPassword, NewPassword = newPassword }).ToString();
            var content = new StringContent(jsonToken, Encoding.UTF8, "application/json");
            RestResponse response = await restClient.PutAsync(authenticationConfig.ChangePasswordPath, content, header);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            // A 503 throws a ConnectFailure WebException, a 400 throws an AspException carrying
            // the server's body, and any other failure throws an UnknownError WebException. The
            // method never returns false.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                throw new WebException("Service Unavailable", WebExceptionStatus.ConnectFailure);
            }
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                throw new AspException(response.StatusCode, response.Body);
            }
            throw new WebException("Unknown Error", WebExceptionStatus.UnknownError);
        }

        /// <summary>
        /// Gets the users current Id (SUB).
        /// </summary>
        public async Task<string> GetCurrentUserId()
        {
            try
            {
                // The access token is a JWT. Its payload is decoded into a claim dictionary, and
                // the "sub" claim is returned as the user id.
                var token = await GetAccessToken();
                IDictionary<string, object> values = new JwtDecoder(new JsonNetSerializer(), new JwtBase64UrlEncoder()).DecodeToObject<Dictionary<string, object>>(token);
                if (values == null)
                {
                    return "";
                }
                return values["sub"].ToString();
            }
            catch (Exception)
            {
                // Any failure, such as an empty token when logged out or a missing "sub" claim,
                // gives an empty string rather than an exception.
                return "";
            }
        }

        /// <summary>
        /// Get the Terms and Conditions for the given language.
        /// </summary>
        /// <returns>The terms and conditions if langauge is available.</returns>
        public async Task<string> GetTermsAndConditionsAsync(string language)
        {
            var accessToken = await GetAccessToken();
            var header = HttpUtility.BuildAuthHeader(accessToken);
            // The language becomes the last path segment; for example, "de" gives
            // /v1/account/terms/de.
            var relativeUri = authenticationConfig.GetTermsAndConditionsPath + "/" + language;
            RestResponse response = await restClient.GetAsync(relativeUri, header);

            // The raw response body is returned without deserializing it; any failure status gives
            // null.
            if (response.IsSuccessStatusCode)
            {
                return response.Body;
            }
            // Otherwise return null
            return null;
        }

        /// <summary>
        /// Returns current access token.
        /// </summary>
        /// <returns>Access token or empty string if token could not be retrieved or refreshed.</returns> 
        public async Task<string> GetAccessToken()
        {
            // Always reloads from storage, overwriting the in-memory tokens, so this sees whatever
            // Login, a refresh or Logout last saved.
            await LoadTokens();
            if (tokens == null)
            {
                return string.Empty;
            }
            // An unexpired token is returned without any network call.
            if (!tokens.IsExpired())
            {
                return tokens.AccessToken;
            }
            // The refresh posts to the same token endpoint, using the refresh_token grant and the
            // stored refresh token.
            Dictionary<string, string> formData = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", authenticationConfig.ClientId },
                { "client_secret", authenticationConfig.ClientSecret },
                { "refresh_token", tokens.RefreshToken }
            };

            // Get the new access token using refresh token.
            RestResponse response = await restClient.PostAsync(authenticationConfig.SignInPath, new FormUrlEncodedContent(formData));
            if (response.IsSuccessStatusCode)
            {
                var result = JsonConvert.DeserializeObject<TokenModel>(response.Body);
                if (result != null)
                {
                    // The expiry is computed as in Login, and the whole TokenModel is replaced by
                    // the response, so its refresh token is the one used next time.
                    result.ExpireDate = DateTime.Now.AddSeconds(result.Expires);
                    tokens = result;
                    await SaveTokens();
                    return tokens.AccessToken;
                }
            }
            // A failed refresh returns an empty string but leaves the expired tokens stored, so
            // the next call tries the refresh again.
            return string.Empty;
        }

        /// <summary>
        /// Clears the stored token and email and their in-memory copies, and leaves
        /// PREVIOUSLY_LOGGED_IN_KEY untouched. No server call is made; the tokens are only
        /// forgotten locally.
        /// </summary>
        public async Task Logout()
        {
            await persistenceService.SaveAsync(TOKEN_PERSISTENCE_KEY, null);
            await persistenceService.SaveAsync(EMAIL_PERSISTENCE_KEY, null);
            tokens = null;
            Email = string.Empty;
        }

        /// <summary>
        /// Gets all invitations for the currently signed in user.
        /// </summary>
        /// <param name="includeDismissed">Indicates if the result should return dismissed invitations.</param>
        /// <returns>List of Invitations</returns>
        public async Task<List<InvitationDto>> GetInvitationsAsync(bool includeDismissed = false)
        {
            // Errors never reach the caller: a failure status gives an empty list, and an
            // exception is logged through the trace service before an empty list is returned.
            try
            {
                var accessToken = await GetAccessToken();
                var header = HttpUtility.BuildAuthHeader(accessToken);

                // bool.ToString gives "True" or "False", which is sent as the includeDismissed
                // query value.
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>
                {
                    { "includeDismissed", includeDismissed.ToString() }
                };

                RestResponse response = await restClient.GetAsync(authenticationConfig.GetInvitationsPath + ApiClientUtility.BuildQueryString(keyValuePairs), header);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<List<InvitationDto>>(response.Body);
                }
                return new List<InvitationDto>();
            }
            catch (Exception e)
            {
                traceService.LogException(e);
                return new List<InvitationDto>();
            }
        }

        /// <summary>
        /// Gets all organisations in which the user is assigned.
        /// </summary>
        /// <returns>List of Organisations</returns>
        public async Task<List<OrganisationDto>> GetAssignedOrganisationsAsync()
        {
            // Handles errors the same way as GetInvitationsAsync: a failure status or a logged
            // exception gives an empty list.
            try
            {
                var accessToken = await GetAccessToken();
                var header = HttpUtility.BuildAuthHeader(accessToken);

                // The connection type is sent as the integer value of the enum member, not its
                // name.
                Dictionary<string, string> keyValuePairs = new Dictionary<string, string>
                {
                    { "connectionType", ((int)SharingPermissionSourceModel.Organisation).ToString() }
                };

                RestResponse response = await restClient.GetAsync(authenticationConfig.AssignedOrganisationsPath + ApiClientUtility.BuildQueryString(keyValuePairs), header);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<List<OrganisationDto>>(response.Body);
                }
                return new List<OrganisationDto>();
            }
            catch (Exception e)
            {
                traceService.LogException(e);
                return new List<OrganisationDto>();
            }
        }

        /// <summary>
        /// Updates an Invitation as accepted, rejected or dismissed.
        /// </summary>
        /// <param name="userId">The users Id</param>
        /// <param name="dto">The invitation which should be updated.</param>
        public async Task<bool> UpdateInvitationAsync(string userId, InvitationDto dto)
        {
            try
            {
                var accessToken = await GetAccessToken();
                var header = HttpUtility.BuildAuthHeader(accessToken);
                var jsonContent = JsonConvert.SerializeObject(dto);
                var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                // The whole invitation DTO, including its state and Dismissed flag, is PUT to the
                // path with {userId} replaced. The reply body is ignored; only success or failure
                // is returned.
                RestResponse response = await restClient.PutAsync(authenticationConfig.UpdateInvitationsPath.Replace("{userId}", userId), content, header);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                traceService.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Removes a patient from the organisation (actually member gets removed).
        /// </summary>
        /// <param name="organisationId">The Organisation Id</param>
        /// <param name="patientId">The Id of the patient</param>
        /// <returns>True if the removal was successful</returns>
        public async Task<bool> RemovePatientFromOrganisationsAsync(string organisationId, string patientId)
        {
            try
            {
                var accessToken = await GetAccessToken();
                var header = HttpUtility.BuildAuthHeader(accessToken);

                // Both placeholders are filled by Replace, and this DELETE carries no body. Any
                // failure status or logged exception returns false.
                RestResponse response = await restClient.DeleteAsync(authenticationConfig.RemovePatientFromOrganisationsPath.Replace("{id}", organisationId).Replace("{patientId}", patientId), null, header);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                traceService.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Delete the account of the user. This action is not reversable.
        /// </summary>
        /// <param name="password">The current password of the user for security reasons.</param>
        public async Task<bool> DeleteAccountAsync(string userId, string password)
        {
            try
            {
                var accessToken = await GetAccessToken();
                var header = HttpUtility.BuildAuthHeader(accessToken);
                // Unlike the other DELETE, this one sends a JSON body holding the password, built
                // from DeleteAccountDto.
                var jsonContent = JsonConvert.SerializeObject(new DeleteAccountDto() {Password = password });
                var content = new StringContent(jsonContent, Encoding.UTF8, "application/json");

                // The user id goes into the path. On success this method does not clear the local
                // tokens or email.
                RestResponse response = await restClient.DeleteAsync(authenticationConfig.DeleteAccountPath.Replace("{userId}", userId), content, header);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                traceService.LogException(e);
                return false;
            }
        }

    }
}
