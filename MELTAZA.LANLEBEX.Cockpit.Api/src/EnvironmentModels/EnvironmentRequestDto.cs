namespace MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentModels
{
    /// <summary>
    /// Asks for the service urls of one environment, by one of the names the service listed.
    /// </summary>
    public class EnvironmentRequestDto
    {
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string Environment { get; set; }
    }
}
