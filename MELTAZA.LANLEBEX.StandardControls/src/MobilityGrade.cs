namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// The mobility grade chosen in OBMobisControl; None when nothing is chosen.
    /// </summary>
    public enum MobilityGrade
    {
        None,
        One,
        Two,
        Three,
        Four
    }
}
