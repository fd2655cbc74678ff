/*
 * Kinds of audited change; AgreementChange is 0 and the default, and Delete is 4.
 */
namespace DaldeMex.ConsentService.Enums
{
    public enum AuditLogAction
    {
        AgreementChange,
        DocumentChange,
        DocumentVersionChange,
        DocumentContentChange,
        Delete
    }
}
