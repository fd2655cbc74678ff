namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// The body weight class chosen in OBMobisControl, in kilograms; None when nothing is chosen.
    /// </summary>
    public enum WeightClass
    {
        None,
        Below75,
        Below100,
        Below125,
        Above125
    }
}
