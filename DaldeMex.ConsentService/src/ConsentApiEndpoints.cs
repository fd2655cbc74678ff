namespace DaldeMex.ConsentService
{
    /// <summary>
    /// API endpoints for ConsentService
    /// </summary>
    public class ConsentApiEndpoints
    {
        /// <summary>
        /// Create or update an agreement
        /// </summary>
        public const string ADD_OR_UPDATE_AGREEMENT = "api/v1/agreements/{userId}";

        /// <summary>
        /// GET all agreements from all users, filtered by versionId or documentId
        /// </summary>
        public const string GET_ALL_AGREEMENTS = "api/v1/agreements";

        /// <summary>
        /// GET all agreements of a user
        /// </summary>
        public const string GET_AGREEMENTS = "api/v1/agreements/{userId}";

        /// <summary>
        /// GET all agreements for each PartnerTermsAndConditions
        /// </summary>
        public const string GET_PARTNER_AGREEMENTS = "api/v1/agreements/partner/{partnerId}";

        /// <summary>
        /// GET all agreement document contents for the update for a given user
        /// </summary>
        public const string GET_AGREEMENT_CONTENTS_FOR_USER = "api/v1/agreements/{userId}/contents/{language}/checkupdates";

        /// <summary>
        /// Deletes an agreement
        /// </summary>
        public const string DELETE_AGREEMENT = "api/v1/agreements/{userId}/{agreementId}";

        /// <summary>
        /// GET all agreement document contents for the specified document and version
        /// </summary>
        public const string GET_ALL_AGREEMENT_DOCUMENT_CONTENTS = "/api/v1/documents/{documentId}/versions/{documentVersion}/contents";

        /// <summary>
        /// POST a new agreement document content description to the specified document and version.
        /// </summary>
        public const string ADD_AGREEMENT_DOCUMENT_CONTENTS = "/api/v1/documents/{documentId}/versions/{documentVersion}/contents";

        /// <summary>
        /// GET an agreement document content description for the specified document, version, language
        /// </summary>
        public const string GET_AGREEMENT_DOCUMENT_CONTENT = "/api/v1/documents/{documentId}/versions/{documentVersion}/contents/{lang}";

        /// <summary>
        /// GET the agreement document content BLOB data in the given language from the specified document and version.
        /// </summary>
        public const string GET_AGREEMENT_DOCUMENT_CONTENT_BLOB = "/api/v1/documents/{documentId}/versions/{documentVersion}/contents/{lang}/blob";

        /// <summary>
        /// PUT an existing agreement document content description with the following ID.
        /// </summary>
        public const string UPDATE_AGREEMENT_DOCUMENT_CONTENT = "/api/v1/documents/{documentId}/versions/{documentVersion}/contents/{documentContentId}";

        /// <summary>
        /// DELETE an existing agreement document content description in the given language from the specified document and version.
        /// </summary>
        public const string DELETE_AGREEMENT_DOCUMENT_CONTENT = "/api/v1/documents/{documentId}/versions/{documentVersion}/contents/{documentContentId}";

        /// <summary>
        /// GET all agreement documents
        /// </summary>
        public const string GET_ALL_AGREEMENT_DOCUMENTS = "/api/v1/documents";

        /// <summary>
        /// POST a new agreement document
        /// </summary>
        public const string ADD_AGREEMENT_DOCUMENT = "/api/v1/documents";

        /// <summary>
        /// GET an agreement document
        /// </summary>
        public const string GET_AGREEMENT_DOCUMENT = "/api/v1/documents/{documentId}";

        /// <summary>
        /// PUT updates an existing agreement document
        /// </summary>
        public const string UPDATE_AGREEMENT_DOCUMENT = "/api/v1/documents/{documentId}";

        /// <summary>
        /// DELETE an existing agreement document
        /// </summary>
        public const string DELETE_AGREEMENT_DOCUMENT = "/api/v1/documents/{documentId}";

        /// <summary>
        /// GET all agreement document versions for the specified document
        /// </summary>
        public const string GET_ALL_AGREEMENT_DOCUMENT_VERSIONS = "/api/v1/documents/{documentId}/versions";

        /// <summary>
        /// POST a new agreement document version
        /// </summary>
        public const string ADD_AGREEMENT_DOCUMENT_VERSION = "/api/v1/documents/{documentId}/versions";

        /// <summary>
        /// GET an agreement document version
        /// </summary>
        public const string GET_AGREEMENT_DOCUMENT_VERSION = "/api/v1/documents/{documentId}/versions/{documentVersionId}";

        /// <summary>
        /// PUT updates an existing agreement document version
        /// </summary>
        public const string UPDATE_AGREEMENT_DOCUMENT_VERSION = "/api/v1/documents/{documentId}/versions/{documentVersionId}";

        /// <summary>
        /// DELETE an existing agreement document version
        /// </summary>
        public const string DELETE_AGREEMENT_DOCUMENT_VERSION = "/api/v1/documents/{documentId}/versions/{documentVersionId}";

        /// <summary>
        /// GET all audit log entries filtered by userId, actionType and / or a given time range.
        /// </summary>
        public const string GET_AUDIT_LOGS = "/api/v1/auditlogs";
    }
}
