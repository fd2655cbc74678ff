using Newtonsoft.Json;
using DaldeMex.ConsentService.Enums;

namespace DaldeMex.ConsentService.Dtos
{
    /// <summary>
    /// Top-level agreement document; its string Id is what the documentId path segments and query
    /// filters refer to.
    /// </summary>
    public class AgreementDocumentDto
    {
        #region Public Properties

        /// <summary>
        /// Unique and meaningful id. This ID will be used in your app to get the agreements for, or create a new agreement.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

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
        /// Parameter that can be filtered, for example if you want to get the agreements only for your app, not all apps.
        /// </summary>
        [JsonProperty("app")]
        public string App { get; set; }

        /// <summary>
        /// Category of this agreement
        /// </summary>
        [JsonProperty("category")]
        public AgreementDocumentCategory Category { get; set; }

        #endregion
    }
}
