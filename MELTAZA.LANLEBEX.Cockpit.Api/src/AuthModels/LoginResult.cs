/*
 * Login outcomes; UnknownError comes first, so it is the default value.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    public enum LoginResult
    {
        UnknownError,
        LoginCancelled,
        LoginFailed,
        Success,
        ServiceUnavailable
    }
}
