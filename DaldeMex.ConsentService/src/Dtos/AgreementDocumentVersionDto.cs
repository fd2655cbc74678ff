using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DaldeMex.ConsentService.Enums;

namespace DaldeMex.ConsentService.Dtos
{
    /// <summary>
    /// One version of an agreement document; AgreementDocumentId links it back to its parent's
    /// string Id, while its own Id is a Guid.
    /// </summary>
    public class AgreementDocumentVersionDto
    {
        #region Public Properties

        /// <summary>
        /// Unique ID for this document version
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Default title of the agreement. This title is not supposed to be visible to the user. It will be used as last resort fallback in case no localization of this content could be found.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Default description of the agreement. If you want to provide multi-language support, please use the "api/v1/documents/{title}/Contents" endpoints to create localized content.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Version number of the document
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        /// <summary>
        /// Severity code of the document version. Drafts will always be considered "minor" since they are not visible and not supposed to be taken seriously.
        /// </summary>
        [JsonProperty("severity")]
        public AgreementDocumentVersionSeverity Severity { get; set; }

        /// <summary>
        /// Indicates whether this document version is still a draft (true) or already published (false)
        /// </summary>
        [JsonProperty("isDraft")]
        public bool IsDraft { get; set; }

        /// <summary>
        /// Indicates whether a consent which was given to this version is revokable
        /// </summary>
        [JsonProperty("isRevokable")]
        public bool IsRevokable { get; set; }

        /// <summary>
        /// ID of the agreement document for which this version is
        /// </summary>
        [JsonProperty("documentId")]
        public string AgreementDocumentId { get; set; }

        /// <summary>
        /// Indicates whether this documents existing contents can be edited. 
        /// </summary>
        [JsonProperty("isEditable")]
        public bool IsEditable { get; set; }

        /// <summary>
        /// De-Serialized countries list
        /// </summary>
        [JsonProperty("countries")]
        public List<string> Countries { get; set; }

        /// <summary>
        /// If this is set, the privacy notice will link to the latest public privacy notice of the this document with the specified ID.
        /// </summary>
        [JsonProperty("privacyReferenceDocumentId")]
        public string PrivacyReferenceDocumentId { get; set; }

        #endregion
    }
}
