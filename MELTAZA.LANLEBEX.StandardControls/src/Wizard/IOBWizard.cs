namespace MELTAZA.LANLEBEX.StandardControls.Wizard
{
    /// <summary>
    /// The wizard a page belongs to, as the page sees it.
    /// </summary>
    public interface IOBWizard
    {
        OBButton BtnNext { get; }
    }
}
