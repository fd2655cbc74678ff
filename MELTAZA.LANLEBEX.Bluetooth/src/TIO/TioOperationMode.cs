namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    /// <summary>
    /// The values are explicit and are compared to raw numbers by TioHelper.
    /// </summary>
    public enum TioOperationMode
    {
        /// <summary>
        /// No advertisement has told the mode yet.
        /// </summary>
        Unknown = -1,
        BondingOnly = 0,
        Functional = 1,
        BondableFunctional = 16
    }
}
