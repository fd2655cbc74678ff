/*
 * Builds the change-password page by binding a view model and showing a view that uses it as
 * binding context.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ChangePassword
{
    public class ChangePasswordPage : CockpitBasicPage
    {
        public ChangePasswordPage()
        {
            Title = "ChangePassword";
            // ViewModelBinder receives the page itself, and the view model it returns is handed to
            // the view below.
            ChangePasswordViewModel viewModel = ViewModelBinder.BindViewModel<ChangePasswordViewModel>(this);
            ChangePasswordPageView mainView = new ChangePasswordPageView { BindingContext = viewModel };
            MainContentView = mainView;
        }
    }
}
