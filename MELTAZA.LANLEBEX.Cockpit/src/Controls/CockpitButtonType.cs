namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
    /// <summary>
    /// The looks of a CockpitObButton: green filled, white with a green border, or light grey.
    /// </summary>
    public enum CockpitButtonType
    {
        Default,
        GreenBorder,
        Grey
    }
}
