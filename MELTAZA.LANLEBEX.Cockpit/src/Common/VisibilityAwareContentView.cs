using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Common
{
    /// <summary>
    /// Main view of a VisibilityReportingCockpitPage. It hands the page's appearing and
    /// disappearing on to its view model, which reads the device while the view is shown.
    /// </summary>
    public class VisibilityAwareContentView : ContentView
    {
        public void OnPageAppearing()
        {
            (BindingContext as BasicPageViewModel)?.OnAppearing();
        }

        public void OnPageDisappearing()
        {
            (BindingContext as BasicPageViewModel)?.OnDisappearing();
        }
    }
}
