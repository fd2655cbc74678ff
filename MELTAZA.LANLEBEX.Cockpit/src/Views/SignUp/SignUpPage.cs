/*
 * Sign-up page that binds a SignUpViewModel and gives the same instance to a SignUpPageView as its
 * binding context. It forwards the view model's property changes to that view. The handler is
 * attached in OnAppearing and detached in OnDisappearing, so changes reach the view only while the
 * page is shown.
 */
using System.ComponentModel;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.SignUp
{
    public class SignUpPage : CockpitBasicPage
    {
        private readonly SignUpViewModel signUpViewModel;
        private readonly SignUpPageView signUpPageView;

        public SignUpPage()
        {
            signUpViewModel = ViewModelBinder.BindViewModel<SignUpViewModel>(this);
            signUpPageView = new SignUpPageView { BindingContext = signUpViewModel };

            TransitionType = TransitionType.SlideModal;
            Title = AppTranslate.Translate("nav_signup");
            
            MainContentView =  signUpPageView;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing before the view model's OnAppearing call lets any change raised during
            // that call reach the view.
            signUpViewModel.PropertyChanged += SignUpViewModelOnPropertyChanged;
            signUpViewModel.OnAppearing();

            // The page counts as a root only when the view model reports no earlier login.
            IsRoot = !signUpViewModel.WasPreviouslyLoggedIn;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            signUpViewModel.OnDisappearing();

            signUpViewModel.PropertyChanged -= SignUpViewModelOnPropertyChanged;
        }

        private void SignUpViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // View updates run on the main thread, whatever thread raised the event.
            Device.BeginInvokeOnMainThread(() => {
                signUpPageView.ViewModelPropertyChanged((SignUpViewModel)sender, e);
            });
         
        }
    }
}
