namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// An ordinary, indented menu entry or a bold headline flush left.
    /// </summary>
    public enum OBMenuCellStyle
    {
        Default,
        Headline
    }
}
