namespace MELTAZA.LANLEBEX.StandardControls.Navigation
{
    /// <summary>
    /// How a page is brought in; None pushes it without animation.
    /// </summary>
    public enum TransitionType
    {
        None,
        Modal,
        SlideModal,
        FlipLeftToRight
    }
}
