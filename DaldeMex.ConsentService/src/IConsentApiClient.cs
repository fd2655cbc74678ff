/*
 * Declares the asynchronous calls of a consent service client for agreements per user and partner,
 * agreement documents, their versions, the contents of each version, and audit logs. Each call
 * except the download-link one returns a RestResponse. It is typed with its payload where one
 * comes back and untyped for deletes. Resources nest, so content calls take a document id and
 * version, and version calls take a document id. The two paged lists take an optional page number
 * and a limit.
 */
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using DaldeMex.Core.Interfaces;
using DaldeMex.Core.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DaldeMex.ConsentService
{
    public interface IConsentApiClient : IApiClientBase
    {
        #region Agreements

        /// <summary>
        /// page is nullable while limit is required; the result holds counts alongside the page of
        /// agreements.
        /// </summary>
        Task<RestResponse<PagedAgreementsDto>> GetAllAgreementsAsync(
            int? page,
            int limit,
            string versionId,
            string documentId);

        /// <summary>
        /// Returns a plain list, not a paged one; categoryId is an int, not the
        /// AgreementDocumentCategory enum.
        /// </summary>
        Task<RestResponse<List<AgreementDto>>> GetAgreementsAsync(string userId,
            string documentId,
            string partnerId,
            int? categoryId);

        /// <summary>
        /// One method covers both adding and updating, and it takes the user id separately from the
        /// dto's own UserId.
        /// </summary>
        Task<RestResponse<AgreementDto>> AddOrUpdateAgreementAsync(
            string userId,
            AgreementDto dto);

        Task<RestResponse<List<AgreementDto>>> GetPartnerAgreementsAsync(
            string partnerId,
            string userId);

        #region Agreement Document Contents

        /// <summary>
        /// The @ prefix lets required, a keyword in newer C#, serve as a parameter name;
        /// documentsToCheck is a single string.
        /// </summary>
        Task<RestResponse<List<AgreementDocumentContentDto>>> GetAgreementContentsForUserAsync(
            string userId,
            string language,
            string documentsToCheck,
            bool @required,
            bool isDraft);

        /// <summary>
        /// Returns an untyped RestResponse, so the result carries no typed payload.
        /// </summary>
        Task<RestResponse> DeleteAgreementAsync(
            string userId,
            string agreementId);

        #endregion

        #endregion

        #region AgreementDocumentContents

        /// <summary>
        /// Lists the contents of one version of a document, addressed by document id and version.
        /// </summary>
        Task<RestResponse<List<AgreementDocumentContentDto>>> GetAllAgreementDocumentContentsAsync(
            string documentId,
            string documentVersion);

        Task<RestResponse<AgreementDocumentContentDto>> AddAgreementDocumentContentAsync(
            string documentId,
            string documentVersion,
            AgreementDocumentContentDto dto);

        /// <summary>
        /// showDraft appears only on this single-content read; the blob calls take no draft flag.
        /// </summary>
        Task<RestResponse<AgreementDocumentContentDto>> GetAgreementDocumentContentAsync(
            string documentId,
            string documentVersion,
            string lang,
            bool showDraft);

        /// <summary>
        ///     Returns a document content of type blob as a stream
        /// </summary>
        Task<RestResponse<Stream>> GetAgreementDocumentContentBlobAsync(
            string documentId,
            string documentVersion,
            string lang);

        /// <summary>
        ///     Returns a download link for a document content of type blob 
        /// </summary>
        string GetAgreementDocumentContentBlobDownloadLinkAsync(
            string documentId,
            string documentVersion,
            string lang);

        /// <summary>
        /// Needs all three ids: the document, the version, and the content id within that version.
        /// </summary>
        Task<RestResponse<AgreementDocumentContentDto>> UpdateAgreementDocumentContentAsync(
            string documentId,
            string documentVersion,
            string documentContentId,
            AgreementDocumentContentDto dto);

        Task<RestResponse> DeleteAgreementDocumentContentAsync(
            string documentId,
            string documentVersion,
            string documentContentId);

        #endregion

        #region Agreement Documents

        /// <summary>
        /// Takes no filter or paging arguments and returns a plain list.
        /// </summary>
        Task<RestResponse<List<AgreementDocumentDto>>> GetAllAgreementDocumentsAsync();

        Task<RestResponse<AgreementDocumentDto>> AddAgreementDocumentAsync(AgreementDocumentDto dto);

        Task<RestResponse<AgreementDocumentDto>> GetAgreementDocumentAsync(string documentId);

        Task<RestResponse<AgreementDocumentDto>> UpdateAgreementDocumentAsync(string documentId,
            AgreementDocumentDto dto);

        Task<RestResponse> DeleteAgreementDocumentAsync(string documentId);

        #region Agreement Document Versions

        /// <summary>
        /// Versions are listed per document, so a document id is required.
        /// </summary>
        Task<RestResponse<List<AgreementDocumentVersionDto>>> GetAllAgreementDocumentVersionsAsync(
            string documentId);

        Task<RestResponse<AgreementDocumentVersionDto>> AddAgreementDocumentVersionAsync(
            string documentId,
            AgreementDocumentVersionDto dto);

        Task<RestResponse<AgreementDocumentVersionDto>> GetAgreementDocumentVersionAsync(
            string documentId,
            string documentVersionId);

        Task<RestResponse<AgreementDocumentVersionDto>> UpdateAgreementDocumentVersionAsync(
            string documentId,
            string documentVersionId,
            AgreementDocumentVersionDto dto);

        Task<RestResponse> DeleteAgreementDocumentVersionAsync(
            string documentId,
            string documentVersionId);

        #endregion

        #endregion
        /// <summary>
        /// With every optional argument omitted, page is null and limit is 100. The user, action,
        /// dates and text search are all null.
        /// </summary>
        Task<RestResponse<PagedAuditLogDto>> GetAuditLogs(int? page = default,
                                                                int limit = 100,
                                                                string userId = null,
                                                                AuditLogAction? actionType = default(AuditLogAction?),
                                                                DateTime? startDate = default(DateTime?),
                                                                DateTime? endDate = default(DateTime?),
                                                                string textSearch = null);
    }
}
