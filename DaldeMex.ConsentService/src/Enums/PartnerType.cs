/*
 * Only one partner kind exists, CpoUser, which is also the default value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DaldeMex.ConsentService.Enums
{
    public enum PartnerType
    {
        CpoUser
    }
}
