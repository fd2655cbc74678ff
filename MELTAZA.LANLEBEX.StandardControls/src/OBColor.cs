namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// The corporate palette, turned into colours by OBCorporateStandards.GetColorByObColor. Blue
    /// is first, so 0 is Blue.
    /// </summary>
    public enum OBColor
    {
        Blue,
        Dark,
        Green,
        Grey,
        GreyBrown20,
        GreyBrown30,
        GreyBrown60,
        Lime,
        Orange,

        /// <summary>
        /// The names a text button's ColorStyle takes in XAML: the main action in blue, a minor
        /// one in grey and a link in lime.
        /// </summary>
        Primary = Blue,
        Secondary = Grey,
        Link = Lime
    }
}
