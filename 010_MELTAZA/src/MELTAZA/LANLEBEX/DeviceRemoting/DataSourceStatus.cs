namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    /// <summary>
    /// Reported through StatusChanged. Channel assumes Unavailable until the first report arrives.
    /// </summary>
    public enum DataSourceStatus
    {
        Connected, 
        Lost, 
        Closed,
        Opening, 
        OpenFailed, 
        Unavailable, 
        Available,
        Unauthorized,
        Unsupported
    }
}
