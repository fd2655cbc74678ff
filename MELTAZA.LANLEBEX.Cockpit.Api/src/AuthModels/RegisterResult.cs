namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    /// <summary>
    /// UnknownError is the first member, so a default RegisterResult reads as an unknown failure
    /// rather than success.
    /// </summary>
    public enum RegisterResult
    {
        UnknownError, //Something unknown went wrong
        AlreadyLoggedIn, //Already logged in, register doesn't make sense.
        AutoLoginFailed, //We were not able to automatically log you in, try logging in manually.
        Success, //Registration (and possible login) was succesful.
        ServiceUnavailable, //There was a problem calling the registration service.
        EmailAlreadyInUse //Email is already in use.
    }
}
