using Newtonsoft.Json;
using ObteZa.Core.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using DaldeMex.Core;
using DaldeMex.Core.Extensions;
using DaldeMex.Core.Interfaces;
using DaldeMex.Core.Models;

namespace DaldeMex.ConsentService
{
    /// <summary>
    /// An ApiClient that can be used to access Consent Service
    /// </summary>
    public class ConsentApiClient : ApiClientBase, IConsentApiClient
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="client"></param>
        /// <param name="apiKeyProvider"></param>
        /// <param name="tokenProvider"></param>
        public ConsentApiClient(HttpClient client, IApiKeyProvider apiKeyProvider, ITokenProvider tokenProvider) : base(client, apiKeyProvider, tokenProvider)
        {
        }

        /// <summary>
        /// Get all agreements from all users, filtered by versionId or documentId
        /// </summary>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <param name="versionId"></param>
        /// <param name="documentId"></param>
        /// <returns></returns>
        public async Task<RestResponse<PagedAgreementsDto>> GetAllAgreementsAsync(int? page, int limit, string versionId, string documentId)
        {
            // Stays null if token retrieval or the request throws; the null is then handed to
            // RestResponse.FromResponseAsync, so every failure surfaces through the returned
            // RestResponse rather than as an exception.
            HttpResponseMessage response = null;

            // Any exception from token acquisition, URL building or the HTTP call is swallowed
            // here, so callers must inspect the RestResponse instead of relying on try/catch
            // around this method.
            try
            {
                // versionId and documentId are added even when null or empty; how they appear in
                // the query depends on ApiClientUtility.BuildQueryString, unlike
                // GetAgreementsAsync which drops empty filters before building.
                var queryParams = new Dictionary<string, string>
                {
                    { "limit", limit.ToString() },
                    { "versionId", versionId },
                    { "documentId", documentId }
                };

                // page is sent only when given, so a null page leaves the choice of page to the
                // service. Example: page 2, limit 50 adds page=2 and limit=50.
                if (page.HasValue)
                    queryParams.Add("page", page.ToString());

                // The token is set on the shared HttpClient before every call, so each request
                // carries a fresh bearer token; concurrent calls on the same client all write this
                // same header.
                client.SetBearerToken(await base.GetAccessToken());

                // Relative endpoint paths are resolved against the HttpClient base address, so
                // that address must be configured by whoever constructs the client.
                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_ALL_AGREEMENTS + ApiClientUtility.BuildQueryString(queryParams));
            }
            catch (Exception)
            {
                // ignore
            }

            // Runs outside the try block, so an exception thrown while reading or deserializing
            // the response is not swallowed.
            return await RestResponse.FromResponseAsync<PagedAgreementsDto>(response);
        }

        /// <summary>
        /// Get all agreements of a user.
        /// If documentId is specified, only the agreements for that document will be returned.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="documentId"></param>
        /// <param name="partnerId"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public async Task<RestResponse<List<AgreementDto>>> GetAgreementsAsync(string userId, string documentId, string partnerId, int? categoryId)
        {
            HttpResponseMessage response = null;

            try
            {
                // Only non-empty filters are added, so empty strings and a null categoryId are
                // left out of the query rather than sent as blank values.
                var queryParams = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(documentId))
                    queryParams.Add("documentId", documentId);
                if (!string.IsNullOrEmpty(partnerId))
                    queryParams.Add("partnerId", partnerId);
                // categoryId is an int?, so ToString gives its plain number, for example 3 becomes
                // "3".
                if (categoryId != null)
                    queryParams.Add("categoryId", categoryId.ToString());

                client.SetBearerToken(await base.GetAccessToken());

                // userId is inserted into the path without escaping; a value containing "/" or "?"
                // would change the requested route.
                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_AGREEMENTS.Replace("{userId}", userId) + ApiClientUtility.BuildQueryString(queryParams));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<List<AgreementDto>>(response);
        }

        /// <summary>
        /// Create a new or update an existing agreement of a certain user.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDto>> AddOrUpdateAgreementAsync(string userId, AgreementDto dto)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // PUT to the user's agreements path; the same route with GET lists agreements, so
                // the HTTP verb alone selects create-or-update.
                response = await client.PutAsJsonAsync(ConsentApiEndpoints.ADD_OR_UPDATE_AGREEMENT.Replace("{userId}", userId), dto);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDto>(response);
        }

        /// <summary>
        /// Get a users agreements for a given partner.
        /// In case userId is null, only documents of category "PartnerTermsAndConditions" are fetched.
        /// </summary>
        /// <param name="partnerId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<RestResponse<List<AgreementDto>>> GetPartnerAgreementsAsync(string partnerId, string userId)
        {
            HttpResponseMessage response = null;

            try
            {
                // userId is always added, even when null, which per the summary above asks the
                // service for partner terms documents only.
                var queryParams = new Dictionary<string, string>
                {
                    { "userId", userId }
                };

                client.SetBearerToken(await base.GetAccessToken());

                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_PARTNER_AGREEMENTS.Replace("{partnerId}", partnerId) + ApiClientUtility.BuildQueryString(queryParams));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<List<AgreementDto>>(response);
        }

        /// <summary>
        /// Get all agreement document contents needed to update for a given user for every agreement of category "PartnerTermsAndConditions"
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="language"></param>
        /// <param name="documentsToCheck"></param>
        /// <param name="required"></param>
        /// <param name="isDraft"></param>
        /// <returns></returns>
        public async Task<RestResponse<List<AgreementDocumentContentDto>>> GetAgreementContentsForUserAsync(string userId, string language, string documentsToCheck, bool required, bool isDraft)
        {
            HttpResponseMessage response = null;

            try
            {
                // Booleans are sent as bool.ToString(), giving "True" or "False" with a capital
                // letter, so the service must accept that casing.
                var queryParams = new Dictionary<string, string>
                {
                    { "required", required.ToString() },
                    { "isDraft", isDraft.ToString() },
                };

                // documentsToCheck is passed as a single string and is sent only when non-empty.
                if (!string.IsNullOrEmpty(documentsToCheck))
                    queryParams.Add("documentsToCheck", documentsToCheck);

                client.SetBearerToken(await base.GetAccessToken());

                // Both userId and language are placed unescaped into the path, so a language tag
                // such as "en-US" must not contain reserved characters.
                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_AGREEMENT_CONTENTS_FOR_USER.Replace("{userId}", userId).Replace("{language}", language) + ApiClientUtility.BuildQueryString(queryParams));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<List<AgreementDocumentContentDto>>(response);
        }

        /// <summary>
        /// Deletes an existing agreement of a certain user.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="agreementId"></param>
        /// <returns></returns>
        public async Task<RestResponse> DeleteAgreementAsync(string userId, string agreementId)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // Both segments are required; a null userId or agreementId makes String.Replace
                // throw, which the catch swallows, leaving a null response.
                response = await client.DeleteExtendedAsync(ConsentApiEndpoints.DELETE_AGREEMENT.Replace("{userId}", userId).Replace("{agreementId}", agreementId));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync(response);
        }

        /// <summary>
        /// Gets all agreement document contents for the specified document and version
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersion"></param>
        /// <returns></returns>
        public async Task<RestResponse<List<AgreementDocumentContentDto>>> GetAllAgreementDocumentContentsAsync(string documentId, string documentVersion)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // The documentVersion segment is substituted into the "{documentVersion}"
                // placeholder, unlike the version endpoints, which use "{documentVersionId}".
                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_ALL_AGREEMENT_DOCUMENT_CONTENTS.Replace("{documentId}", documentId).Replace("{documentVersion}", documentVersion));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<List<AgreementDocumentContentDto>>(response);
        }

        /// <summary>
        /// Adds a new agreement document content description to the specified document and version.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentContentDto>> AddAgreementDocumentContentAsync(string documentId, string documentVersion, AgreementDocumentContentDto dto)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // POST to the same path that GET uses for listing contents; only the verb
                // distinguishes listing from adding.
                response = await client.PostAsJsonAsync(ConsentApiEndpoints.ADD_AGREEMENT_DOCUMENT_CONTENTS.Replace("{documentId}", documentId).Replace("{documentVersion}", documentVersion), dto);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentContentDto>(response);
        }

        /// <summary>
        /// Gets an agreement document content description for the specified document, version, language
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="lang"></param>
        /// <param name="showDraft"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentContentDto>> GetAgreementDocumentContentAsync(string documentId, string documentVersion, string lang, bool showDraft)
        {
            HttpResponseMessage response = null;

            try
            {
                // showDraft is always sent, as "True" or "False".
                var queryParams = new Dictionary<string, string>
                {
                    { "showDraft", showDraft.ToString() }
                };

                client.SetBearerToken(await base.GetAccessToken());

                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_AGREEMENT_DOCUMENT_CONTENT.Replace("{documentId}", documentId).Replace("{documentVersion}", documentVersion).Replace("{lang}", lang) + ApiClientUtility.BuildQueryString(queryParams));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentContentDto>(response);
        }

        /// <summary>
        /// Gets the agreement document content blob data in the given language from the specified document and version.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public async Task<RestResponse<Stream>> GetAgreementDocumentContentBlobAsync(string documentId, string documentVersion, string lang)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // The response body is returned as a stream rather than deserialized, so the
                // caller reads the blob bytes and is responsible for disposing them.
                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_AGREEMENT_DOCUMENT_CONTENT_BLOB.Replace("{documentId}", documentId).Replace("{documentVersion}", documentVersion).Replace("{lang}", lang));
            }
            catch (Exception)
            {
                // ignore
            }

            // Uses the stream variant so binary content is not parsed as JSON.
            return await RestResponse.FromResponseAsStreamAsync(response);
        }

        /// <summary>
        /// Returns a relative link to the content blob of the specified agreement document content, version and language to allow client-side downloads without
        /// exposing the bearer token.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public string GetAgreementDocumentContentBlobDownloadLinkAsync(string documentId, string documentVersion, string lang)
        {
            // Not async and sends no request, so no bearer token is attached; the link is relative
            // and uses the same template as the authenticated blob endpoint.
            return ConsentApiEndpoints.GET_AGREEMENT_DOCUMENT_CONTENT_BLOB.Replace("{documentId}", documentId).Replace("{documentVersion}", documentVersion).Replace("{lang}", lang);
        }

        /// <summary>
        /// Updates an agreement document content description with the following ID.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="documentContentId"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentContentDto>> UpdateAgreementDocumentContentAsync(string documentId, string documentVersion, string documentContentId, AgreementDocumentContentDto dto)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // Contents are addressed here by documentContentId, while the GET above addresses
                // them by lang in the same path position.
                response = await client.PutAsJsonAsync(ConsentApiEndpoints.UPDATE_AGREEMENT_DOCUMENT_CONTENT.Replace("{documentId}", documentId).Replace("{documentVersion}", documentVersion).Replace("{documentContentId}", documentContentId), dto);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentContentDto>(response);
        }

        /// <summary>
        /// Deletes an existing agreement document content description in the given language from the specified document and version.
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersion"></param>
        /// <param name="documentContentId"></param>
        /// <returns></returns>
        public async Task<RestResponse> DeleteAgreementDocumentContentAsync(string documentId, string documentVersion, string documentContentId)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // Shares its route with the update call; only the DELETE verb differs.
                response = await client.DeleteExtendedAsync(ConsentApiEndpoints.DELETE_AGREEMENT_DOCUMENT_CONTENT.Replace("{documentId}", documentId).Replace("{documentVersion}", documentVersion).Replace("{documentContentId}", documentContentId));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync(response);
        }

        /// <summary>
        /// Gets all agreement documents
        /// </summary>
        /// <returns></returns>
        public async Task<RestResponse<List<AgreementDocumentDto>>> GetAllAgreementDocumentsAsync()
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // Takes no path or query arguments, so this call fetches the whole document list
                // in one response.
                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_ALL_AGREEMENT_DOCUMENTS);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<List<AgreementDocumentDto>>(response);
        }

        /// <summary>
        /// Adds a new agreement document
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentDto>> AddAgreementDocumentAsync(AgreementDocumentDto dto)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // POST and GET share the documents path; the verb decides between create and list.
                response = await client.PostAsJsonAsync(ConsentApiEndpoints.ADD_AGREEMENT_DOCUMENT, dto);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentDto>(response);
        }

        /// <summary>
        /// Gets an agreement document
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentDto>> GetAgreementDocumentAsync(string documentId)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_AGREEMENT_DOCUMENT.Replace("{documentId}", documentId));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentDto>(response);
        }

        /// <summary>
        /// Updates an existing agreement document
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentDto>> UpdateAgreementDocumentAsync(string documentId, AgreementDocumentDto dto)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // documentId is taken from the path, so its relation to any Id set on the dto is
                // decided by the service.
                response = await client.PutAsJsonAsync(ConsentApiEndpoints.UPDATE_AGREEMENT_DOCUMENT.Replace("{documentId}", documentId), dto);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentDto>(response);
        }

        /// <summary>
        /// Deletes an existing agreement document
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        public async Task<RestResponse> DeleteAgreementDocumentAsync(string documentId)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                response = await client.DeleteExtendedAsync(ConsentApiEndpoints.DELETE_AGREEMENT_DOCUMENT.Replace("{documentId}", documentId));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync(response);
        }

        /// <summary>
        /// Gets all agreement document versions for the specified document
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        public async Task<RestResponse<List<AgreementDocumentVersionDto>>> GetAllAgreementDocumentVersionsAsync(string documentId)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_ALL_AGREEMENT_DOCUMENT_VERSIONS.Replace("{documentId}", documentId));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<List<AgreementDocumentVersionDto>>(response);
        }

        /// <summary>
        /// Adds a new agreement document version
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentVersionDto>> AddAgreementDocumentVersionAsync(string documentId, AgreementDocumentVersionDto dto)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // The new version is posted under its parent documentId; the AgreementDocumentId
                // inside the dto is sent as given.
                response = await client.PostAsJsonAsync(ConsentApiEndpoints.ADD_AGREEMENT_DOCUMENT_VERSION.Replace("{documentId}", documentId), dto);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentVersionDto>(response);
        }

        /// <summary>
        /// Gets an agreement document version
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersionId"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentVersionDto>> GetAgreementDocumentVersionAsync(string documentId, string documentVersionId)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_AGREEMENT_DOCUMENT_VERSION.Replace("{documentId}", documentId).Replace("{documentVersionId}", documentVersionId));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentVersionDto>(response);
        }

        /// <summary>
        /// Updates an existing agreement document version
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersionId"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public async Task<RestResponse<AgreementDocumentVersionDto>> UpdateAgreementDocumentVersionAsync(string documentId, string documentVersionId, AgreementDocumentVersionDto dto)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                response = await client.PutAsJsonAsync(ConsentApiEndpoints.UPDATE_AGREEMENT_DOCUMENT_VERSION.Replace("{documentId}", documentId).Replace("{documentVersionId}", documentVersionId), dto);
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<AgreementDocumentVersionDto>(response);
        }

        /// <summary>
        /// Deletes an existing agreement document version
        /// </summary>
        /// <param name="documentId"></param>
        /// <param name="documentVersionId"></param>
        /// <returns></returns>
        public async Task<RestResponse> DeleteAgreementDocumentVersionAsync(string documentId, string documentVersionId)
        {
            HttpResponseMessage response = null;

            try
            {
                client.SetBearerToken(await base.GetAccessToken());

                // A version is addressed by documentId and documentVersionId; a null in either
                // causes Replace to throw, which ends in a null response.
                response = await client.DeleteExtendedAsync(ConsentApiEndpoints.DELETE_AGREEMENT_DOCUMENT_VERSION.Replace("{documentId}", documentId).Replace("{documentVersionId}", documentVersionId));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync(response);
        }

        /// <summary>
        /// Gets all audit log entries filtered by userId, actionType and / or a given time range.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="limit"></param>
        /// <param name="userId"></param>
        /// <param name="actionType"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="textSearch"></param>
        /// <returns></returns>
        public async Task<RestResponse<PagedAuditLogDto>> GetAuditLogs(int? page = null, int limit = 100, string userId = null, AuditLogAction? actionType = null, DateTime? startDate = null, DateTime? endDate = null, string textSearch = null)
        {
            HttpResponseMessage response = null;

            try
            {
                // limit is always sent and defaults to 100; every other filter is optional.
                var queryParams = new Dictionary<string, string>
                {
                    { "limit", limit.ToString() },
                };
                // Optional filters are added only when present, so omitted arguments do not
                // restrict the log query.
                if (page.HasValue == true)
                    queryParams.Add("page", page.ToString());
                if (string.IsNullOrEmpty(userId) == false)
                    queryParams.Add("userId", userId);
                if (actionType.HasValue == true)
                    queryParams.Add("actionType", actionType.Value.ToString());
                // Dates are formatted with the invariant culture, so the text sent does not
                // depend on the machine's culture settings.
                if (startDate.HasValue == true)
                    queryParams.Add("startDate", startDate.Value.ToString(CultureInfo.InvariantCulture));
                if (endDate.HasValue == true)
                    queryParams.Add("endDate", endDate.Value.ToString(CultureInfo.InvariantCulture));
                if (string.IsNullOrEmpty(textSearch) == false)
                    queryParams.Add("textSearch", textSearch);
                
           
                // Placed after the query is built and before the request, like every other method,
                // so the header is current when the request goes out.
                client.SetBearerToken(await base.GetAccessToken());

                response = await client.GetExtendedAsync(ConsentApiEndpoints.GET_AUDIT_LOGS + ApiClientUtility.BuildQueryString(queryParams));
            }
            catch (Exception)
            {
                // ignore
            }

            return await RestResponse.FromResponseAsync<PagedAuditLogDto>(response);
        }

    }

}
