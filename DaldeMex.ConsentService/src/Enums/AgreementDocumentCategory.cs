/*
 * Member order fixes the numeric values: Global 0, Application 1, InterUser 2.
 */
namespace DaldeMex.ConsentService.Enums
{
    public enum AgreementDocumentCategory
    {
        Global,
        Application,
        InterUser
    }
}
