/*
 * Agreement states; Accepted is 0 and so is the default value of AgreementStatus.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DaldeMex.ConsentService.Enums
{
    public enum AgreementStatus
    {
        Accepted,
        Declined,
        Revoked
    }
}
