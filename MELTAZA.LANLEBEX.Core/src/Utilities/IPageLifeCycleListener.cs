namespace MELTAZA.LANLEBEX.Core.Utilities
{
    /// <summary>
    /// Manage callback logic for a page.
    /// </summary>
    public interface IPageLifeCycleListener
    {
        /// <summary>
        /// Invoked when a page is appearing on the screen.
        /// </summary>
        void OnAppearing();

        /// <summary>
        /// Invoked when a page is going to disappear.
        /// </summary>
        void OnDisappearing();
    }
}
