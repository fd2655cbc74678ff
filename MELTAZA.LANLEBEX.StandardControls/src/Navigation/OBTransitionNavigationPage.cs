using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation
{
    /// <summary>
    /// The navigation page of the master-detail Detail; its renderer animates pushes by the pushed
    /// page's TransitionType.
    /// </summary>
    public class OBTransitionNavigationPage : NavigationPage
    {
        public OBTransitionNavigationPage(Page root) : base(root)
        {
        }
    }
}
