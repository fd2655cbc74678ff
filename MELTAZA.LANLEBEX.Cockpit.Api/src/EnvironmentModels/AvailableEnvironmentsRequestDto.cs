namespace MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentModels
{
    /// <summary>
    /// Asks which environments (sets of service urls) the service offers to this app version.
    /// </summary>
    public class AvailableEnvironmentsRequestDto
    {
        public string AppName { get; set; }
        public string AppVersion { get; set; }
    }
}
