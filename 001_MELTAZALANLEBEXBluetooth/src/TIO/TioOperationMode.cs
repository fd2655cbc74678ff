namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    /// <summary>
    /// The values are explicit and are compared to raw numbers by TioHelper.
    /// </summary>
    public enum TioOperationMode
    {
        BondingOnly = 0,
        Functional = 1,
        BondableFunctional = 16
    }
}
