namespace MELTAZA.LANLEBEX.Cockpit.Common
{
    /// <summary>
    /// Base for pages whose main view is a VisibilityAwareContentView: the view hears when the
    /// page appears and disappears, after the base page's own handling.
    /// </summary>
    public abstract class VisibilityReportingCockpitPage : CockpitBasicPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (MainContentView as VisibilityAwareContentView)?.OnPageAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (MainContentView as VisibilityAwareContentView)?.OnPageDisappearing();
        }
    }
}
