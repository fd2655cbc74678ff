namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    /// <summary>
    /// Type for <see cref="Slider"/>.
    /// </summary>
    public enum SliderType
    {
        Range = 0,
        RangeTemp = 1,
        /// <summary>
        /// The values are not contiguous, so they may be matched against codes from the device.
        /// </summary>
        Sleep = 8
    }
}
