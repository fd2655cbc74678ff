namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    /// <summary>
    /// Defines the different device types of the UNE device family.
    /// </summary>
    public enum UneDeviceType
    {
        Genium,
        GeniumX3,
        Meridium,
        CLeg,
        Aos,
        CeniorLeg,
        GeniumX4,
        Kenevo,
        CBrace,
        /// <summary>
        /// Listed last, so it takes the highest implicit value rather than 0.
        /// </summary>
        Unknown
    }
}
