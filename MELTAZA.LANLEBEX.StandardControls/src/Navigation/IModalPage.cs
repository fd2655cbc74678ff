namespace MELTAZA.LANLEBEX.StandardControls.Navigation
{
    /// <summary>
    /// Marks a page that OBNavigationService pushes onto the modal stack.
    /// </summary>
    public interface IModalPage
    {
    }
}
