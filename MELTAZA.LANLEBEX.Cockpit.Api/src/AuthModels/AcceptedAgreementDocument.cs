/*
 * Identifies one agreement document a user accepted, by document id plus version and content
 * Guids.
 */
using System;
namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    public class AcceptedAgreementDocument
    {
        public string AgreementDocumentId { get; set; }
        public Guid AgreementDocumentVersionId { get; set; }
        public Guid AgreementDocumentContentId { get; set; }
    }
}
