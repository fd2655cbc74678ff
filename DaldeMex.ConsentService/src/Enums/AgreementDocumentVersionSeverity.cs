/*
 * Order fixes the numbers Mandatory 0, Auto 1 and Optional 2; reordering changes them.
 */
namespace DaldeMex.ConsentService.Enums
{
    public enum AgreementDocumentVersionSeverity
    {
        Mandatory,
        Auto,
        Optional
    }
}
