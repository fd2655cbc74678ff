/*
 * Carries one user's recorded decision on an agreement document. The decision is pinned to a
 * document version, a content language and a partner and app context. Newtonsoft attributes fix
 * the JSON names, and the consent API client sends and receives it.
 */
using Newtonsoft.Json;
using DaldeMex.ConsentService.Enums;
using System;

namespace DaldeMex.ConsentService.Dtos
{
    public class AgreementDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        [JsonProperty("userId")]
        public Guid UserId { get; set; }
        /// <summary>
        /// Without a JsonProperty attribute, this is written by default under its own C# name,
        /// Status.
        /// </summary>
        public AgreementStatus Status { get; set; }
        [JsonProperty("lastActionDate")]
        public DateTime LastActionDate { get; set; }
        /// <summary>
        /// Unlike the other ids, the document id is a string, not a Guid.
        /// </summary>
        [JsonProperty("documentId")]
        public string AgreementDocumentId { get; set; }
        [JsonProperty("documentVersionId")]
        public Guid AgreementDocumentVersionId { get; set; }
        [JsonProperty("documentContentId")]
        public Guid AgreementDocumentContentId { get; set; }
        [JsonProperty("documentContentLanguage")]
        public string AgreementDocumentContentLanguage { get; set; }
        [JsonProperty("app")]
        public string App { get; set; }
        [JsonProperty("partnerExternalId")]
        public string PartnerExternalId { get; set; }
        [JsonProperty("partnerName")]
        public string PartnerName { get; set; }
        [JsonProperty("partnerType")]
        public PartnerType PartnerType { get; set; }
        /// <summary>
        /// Bound to requiresUpdate, so renaming the property leaves the JSON name unchanged.
        /// </summary>
        [JsonProperty("requiresUpdate")]
        public bool RequiredUpdate { get; set; }
        [JsonProperty("documentCategory")]
        public AgreementDocumentCategory DocumentCategory { get; set; }
        [JsonProperty("isRevokable")]
        public bool IsRevokable { get; set; }
    }
}
