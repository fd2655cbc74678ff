/*
 * How a user joins an organisation; 0, the default value, matches no member.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthService
{
    public enum OrganisationConnectType
    {
        Member = 1,
        Patient = 2
    }
}
