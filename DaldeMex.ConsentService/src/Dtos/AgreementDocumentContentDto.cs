using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DaldeMex.ConsentService.Enums;

namespace DaldeMex.ConsentService.Dtos
{
	/// <summary>
	/// Localized content of one document version in one language; it is the body for adding and
	/// updating contents and the result of content reads.
	/// </summary>
	public class AgreementDocumentContentDto
	{
        #region Public Properties

        /// <summary>
        /// Unique id for this agreement document content
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Language for this entry
        /// </summary>
        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// Title for the document version
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Short text for the document version
        /// </summary>
        [JsonProperty("shortText")]
        public string ShortText { get; set; }

        /// <summary>
        /// Flag indicating if a binary blob content exists for this language
        /// </summary>
        [JsonProperty("hasDocumentBlob")]
        public bool HasDocumentBlob { get; set; }

        /// <summary>
        /// If a document blob is associated with this content, it has the following filename
        /// </summary>
        [JsonProperty("documentBlobFileName")]
        public string DocumentBlobFileName { get; set; }

        /// <summary>
        /// If a document blob is associated with this content, this property will contain the base64 string for it
        /// </summary>
        [JsonProperty("documentBlob")]
        public string DocumentBlob { get; set; }

        /// <summary>
        /// Content type either text or pdf
        /// </summary>
        [JsonProperty("documentType")]
        public AgreementDocumentContentType DocumentType { get; set; }

        /// <summary>
        /// Detailed description about usage of data
        /// </summary>
        [JsonProperty("collectedDataText")]
        public string CollectedDataText { get; set; }

        /// <summary>
        /// Example: You give your content to show us some nice images.
        /// </summary>
        [JsonProperty("agreementContextText")]
        public string AgreementContextText { get; set; }

        /// <summary>
        /// Example: During some time in the future, you may get some more notifications.
        /// </summary>
        [JsonProperty("updateInformationText")]
        public string UpdateInformationText { get; set; }

        /// <summary>
        /// Warning for the user about the consequences of revoking an agreement.
        /// </summary>
        [JsonProperty("revokeWarningText")]
        public string RevokeWarningText { get; set; }

        /// <summary>
        /// Privacy notice including links to privacy policies and agreement tips
        /// </summary>
        [JsonProperty("privacyNotice")]
        public string PrivacyNotice { get; set; }

        /// <summary>
        /// Document ID linked to the global privacy reference which will show up in privacy notice as separate link
        /// </summary>
        [JsonProperty("privacyNoticeDocumentId")]
        public string PrivacyNoticeDocumentId { get; set; }

        /// <summary>
        /// ID of the agreement document
        /// </summary>
        [JsonProperty("documentId")]
        public string AgreementDocumentId { get; set; }

        /// <summary>
        /// ID of the agreement document version
        /// </summary>
        [JsonProperty("documentVersionId")]
        public Guid AgreementDocumentVersionId { get; set; }

        /// <summary>
        /// Indicates whether this document version is editable
        /// </summary>
        [JsonProperty("isEditable")]
        public bool IsEditable { get; set; }

        /// <summary>
        /// Indicates whether this update is an update for an existing agreement
        /// </summary>
        [JsonProperty("isUpdate")]
        public bool IsUpdate { get; set; }

        /// <summary>
        /// De-Serialized countries list
        /// </summary>
        [JsonProperty("countries")]
        public List<string> Countries { get; set; }

        #endregion
    }
}
