namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Horizontal placement of a text button's text; Start is the same as Left.
    /// </summary>
    public enum OBTextAlignment
    {
        Left,
        Center,
        Start = Left
    }
}
