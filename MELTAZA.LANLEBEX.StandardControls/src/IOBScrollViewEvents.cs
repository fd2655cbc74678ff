namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Told when the user starts and stops scrolling a view that holds it as its
    /// ParentScrollEventListener.
    /// </summary>
    public interface IOBScrollViewEvents
    {
        void ScrollingStarted();
        void ScrollingStopped();
    }
}
