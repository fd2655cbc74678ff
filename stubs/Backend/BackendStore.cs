// Stand-in for the web services' databases: users, refresh tokens, organisations, invitations,
// agreement documents and agreements, device data, all held in memory for one run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DaldeMex.ConsentService.Dtos;
using DaldeMex.ConsentService.Enums;
using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
using MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels;

namespace Cockpit.Backend
{
    public class BackendUser
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Language { get; set; }
        public string Country { get; set; }
        public bool DeviceDataConsent { get; set; }
    }

    /// <summary>
    /// A user's link to an organisation; ConnectionType is 1 for a member, 2 for a patient.
    /// </summary>
    public class OrganisationLink
    {
        public Guid OrganisationId { get; set; }
        public Guid UserId { get; set; }
        public int ConnectionType { get; set; }
    }

    /// <summary>
    /// Callers lock the store around every read and write.
    /// </summary>
    public class BackendStore
    {
        public const string APP_NAME = "Cockpit";

        public List<BackendUser> Users { get; } = new List<BackendUser>();
        public Dictionary<string, Guid> RefreshTokens { get; } = new Dictionary<string, Guid>();
        public List<OrganisationDto> Organisations { get; } = new List<OrganisationDto>();
        public List<OrganisationLink> OrganisationLinks { get; } = new List<OrganisationLink>();
        public List<InvitationDto> Invitations { get; } = new List<InvitationDto>();
        public List<AgreementDocumentDto> Documents { get; } = new List<AgreementDocumentDto>();
        public List<AgreementDocumentVersionDto> Versions { get; } = new List<AgreementDocumentVersionDto>();
        public List<AgreementDocumentContentDto> Contents { get; } = new List<AgreementDocumentContentDto>();
        public List<AgreementDto> Agreements { get; } = new List<AgreementDto>();
        public List<AuditLogDto> AuditLogs { get; } = new List<AuditLogDto>();
        public List<DeviceDataModel> DeviceData { get; } = new List<DeviceDataModel>();

        /// <summary>
        /// Text of the consent to upload device data, by language.
        /// </summary>
        public Dictionary<string, string> DeviceDataConsentTexts { get; } = new Dictionary<string, string>
        {
            { "en", "I agree that the app uploads the data of my prosthesis (settings, counters, battery and service dates) to my account." },
            { "de", "Ich stimme zu, dass die App die Daten meiner Prothese (Einstellungen, Zähler, Akku- und Servicedaten) in mein Konto hochlädt." }
        };

        public BackendStore()
        {
            Organisations.Add(new OrganisationDto
            {
                Id = Guid.NewGuid(), Name = "Orthopaedic Clinic", Street = "Main Street", Number = "1", Zip = "10115", City = "Berlin",
                CountryIsoCode = "DE", Email = "clinic@example.org", OwnerName = "Clinic Owner", PublicConnectEnabled = true
            });
            SeedDocument("T_MYOB", AgreementDocumentCategory.Global, AgreementDocumentVersionSeverity.Mandatory, false,
                "Terms of use", "Nutzungsbedingungen", "These terms govern the use of your account.", "Diese Bedingungen regeln die Nutzung Ihres Kontos.");
            SeedDocument("CA_Cockpit_App", AgreementDocumentCategory.Application, AgreementDocumentVersionSeverity.Mandatory, false,
                "Terms of the app", "Bedingungen der App", "These terms govern the use of the app with your prosthesis.", "Diese Bedingungen regeln die Nutzung der App mit Ihrer Prothese.");
            SeedDocument("C_MYOB_Research", AgreementDocumentCategory.Global, AgreementDocumentVersionSeverity.Optional, true,
                "Research and development", "Forschung und Entwicklung", "I agree that my usage data is used to improve products.", "Ich stimme zu, dass meine Nutzungsdaten zur Verbesserung der Produkte genutzt werden.");
            SeedDocument("C_MYOB_Marketing", AgreementDocumentCategory.Global, AgreementDocumentVersionSeverity.Optional, true,
                "Marketing", "Marketing", "I agree to receive news about products and services.", "Ich stimme zu, Neuigkeiten zu Produkten und Diensten zu erhalten.");
        }

        /// <summary>
        /// One published version 1 with an English and a German content; the document blob is the
        /// text as an HTML page.
        /// </summary>
        private void SeedDocument(string id, AgreementDocumentCategory category, AgreementDocumentVersionSeverity severity, bool isRevokable,
            string titleEn, string titleDe, string textEn, string textDe)
        {
            Documents.Add(new AgreementDocumentDto { Id = id, Title = titleEn, Description = textEn, App = APP_NAME, Category = category });
            var version = new AgreementDocumentVersionDto
            {
                Id = Guid.NewGuid(), Title = titleEn, Description = textEn, Version = 1, Severity = severity,
                IsRevokable = isRevokable, AgreementDocumentId = id, Countries = new List<string>()
            };
            Versions.Add(version);
            foreach (var (language, title, text) in new[] { ("en", titleEn, textEn), ("de", titleDe, textDe) })
            {
                Contents.Add(new AgreementDocumentContentDto
                {
                    Id = Guid.NewGuid(), Language = language, Title = title, ShortText = text, DocumentType = AgreementDocumentContentType.Html,
                    HasDocumentBlob = true, DocumentBlobFileName = $"{id}_{language}.html",
                    DocumentBlob = Convert.ToBase64String(Encoding.UTF8.GetBytes($"<html><body><h1>{title}</h1><p>{text}</p></body></html>")),
                    AgreementDocumentId = id, AgreementDocumentVersionId = version.Id, Countries = new List<string>()
                });
            }
        }

        public BackendUser FindUserByEmail(string email)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A version is named by its id or by its number.
        /// </summary>
        public AgreementDocumentVersionDto FindVersion(string documentId, string version)
        {
            return Versions.FirstOrDefault(v => v.AgreementDocumentId == documentId && (v.Id.ToString() == version || v.Version.ToString() == version));
        }

        public AgreementDocumentVersionDto LatestVersion(string documentId, bool includeDrafts)
        {
            return Versions.Where(v => v.AgreementDocumentId == documentId && (includeDrafts || !v.IsDraft)).OrderByDescending(v => v.Version).FirstOrDefault();
        }

        /// <summary>
        /// The content in the language asked for, else the English one.
        /// </summary>
        public AgreementDocumentContentDto FindContent(Guid versionId, string language)
        {
            var contents = Contents.Where(c => c.AgreementDocumentVersionId == versionId).ToList();
            return contents.FirstOrDefault(c => c.Language == language) ?? contents.FirstOrDefault(c => c.Language == "en");
        }

        public void Audit(Guid userId, AuditLogAction action, string eventData)
        {
            AuditLogs.Add(new AuditLogDto { Id = Guid.NewGuid(), UserId = userId, TimeStamp = DateTime.UtcNow, Action = action, EventData = eventData });
        }
    }
}
