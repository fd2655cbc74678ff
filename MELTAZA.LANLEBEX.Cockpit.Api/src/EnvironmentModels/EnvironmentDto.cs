namespace MELTAZA.LANLEBEX.Cockpit.Api.EnvironmentModels
{
    /// <summary>
    /// One environment: the base urls that the clients' ReConfigure and ForceNewHttpClient switch to.
    /// </summary>
    public class EnvironmentDto
    {
        public string Name { get; set; }
        public string AuthServiceBaseUrl { get; set; }
        public string ConsentServiceBaseUrl { get; set; }
        public string DeviceDataServiceBaseUrl { get; set; }
    }
}
