namespace MELTAZA.LANLEBEX.Cockpit.Api.AuthModels
{
    /// <summary>
    /// How data sharing with the user was granted. The int value is sent as the connectionType
    /// query; an organisation holds the user as its patient, as in OrganisationConnectType.
    /// </summary>
    public enum SharingPermissionSourceModel
    {
        Organisation = 2
    }
}
