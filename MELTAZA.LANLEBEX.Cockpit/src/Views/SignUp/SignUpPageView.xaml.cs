/*
 * Code-behind for the sign-up form that handles keyboard navigation, scrolling and the consent
 * area. Finishing an edit in either platform handler moves focus along first name, last name,
 * email and password, and scrolls to the new field. SignUpPage calls ViewModelPropertyChanged on
 * the main thread. That call toggles the loading indicator, consent stack and consent error label
 * from the view model's flags.
 */
using System;
using System.Runtime.CompilerServices;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.ComponentModel;
using MELTAZA.LANLEBEX.Cockpit.Common;

namespace MELTAZA.LANLEBEX.Cockpit.Views.SignUp
{
    public partial class SignUpPageView : ContentView
    {
        public SignUpPageView()
        {
            InitializeComponent();

            // The consent stack stays hidden until ChangeConsentVisibility is called with
            // isLoading false.
            controlConsentStack.IsVisible = false;
        }


        private void OBButton_OnClicked(object sender, EventArgs e)
        {
          
            SignUpViewModel viewModel = BindingContext as SignUpViewModel;
            if (viewModel != null)
            {
                // The button scrolls the form back to the first-name control only after a failed
                // sign-up.
                if (viewModel.SignUpFailed)
                {
                    controlScrollView.ScrollToAsync(controlFirstName, ScrollToPosition.MakeVisible, true);
                }
            }
        }

        private void IosEntryOnEditFinished(object sender)
        {
            OnEditFinished(sender as OBEntry);
        }

        private void AndroidEntryOnEditFinished(object sender, EventArgs e)
        {
            OnEditFinished(sender as OBEntry);
        }

        private void OnEditFinished(OBEntry sender)
        {
            // Finishing first name moves to last name, last name to email, and email to password.
            // Finishing the password only drops focus, which ends the chain. A null or unknown
            // sender does nothing.
            if (sender == entryFirstName)
                FocusAndScroll(entryLastName);
            else if (sender == entryLastName)
                FocusAndScroll(entryEmail);
            else if (sender == entryEmail)
                FocusAndScroll(entryPassword, controlLayoutPassword);
            else if (sender == entryPassword)
                entryPassword.Unfocus();
        }

        

        private void FocusAndScroll(OBEntry toFocus, View toScroll = null)
        {
            toFocus.Focus();
            // Scrolls to toScroll when it is given, otherwise to the focused entry; the email step
            // passes the password layout.
            View toScrollTo = toScroll ?? toFocus;
            controlScrollView.ScrollToAsync(toScrollTo.X,toScrollTo.Y, true);
        }

        private void EntryOnFocused(object sender, FocusEventArgs e)
        {
            OBEntry obEntry = (OBEntry)(sender);
            //Workaround: we scroll to password layout, not password here because symbol is above entry control.
            if (obEntry == entryPassword)
                controlScrollView.ScrollToAsync(controlLayoutPassword.X, controlLayoutPassword.Y, true);
            else
                controlScrollView.ScrollToAsync(obEntry.X, obEntry.Y, true);
        }

        private async void TapGestureRecognizerOpenPN_OnTapped(object sender, EventArgs e)
        {
           
            // Fades the control to 30% opacity over 200 ms and back, as tap feedback only.
            await controlOpenPn.FadeTo(0.3,200);
            await controlOpenPn.FadeTo(1, 200);
          
        }

        private async void TapGestureRecognizerShowContent_OnTapped(object sender, EventArgs e)
        {
          
            await controlShowContent.FadeTo(0.3, 200);
            await controlShowContent.FadeTo(1, 200);
          
        }

        public void ChangeConsentVisibility(bool isLoading)
        {
            controlActivityIndicator.IsVisible = isLoading;
            controlConsentStack.IsVisible = !isLoading;
            controlScrollView.HeightRequest = 0;

            SignUpViewModel viewModel = BindingContext as SignUpViewModel;
            if (viewModel != null)
            {
                // Pins the checkbox to its current width while its text becomes the current
                // consent's short text, so the new text does not change its width.
                double previousWidth = controlSfCheckBox.Width;
                controlSfCheckBox.Text = viewModel.CurrentConsent.ShortText;
                controlSfCheckBox.WidthRequest = previousWidth;
            }
        }
        public void ViewModelPropertyChanged(SignUpViewModel sender, PropertyChangedEventArgs e)
        {
            // The two checks are independent, and other property names are ignored.
            if (e.PropertyName == nameof(SignUpViewModel.LoadingConsent))
            {
                ChangeConsentVisibility(sender.LoadingConsent);
            }
            if(e.PropertyName == nameof(SignUpViewModel.ConsentLoadFailed))
            {
                controlConsentErrorLabel.IsVisible = sender.ConsentLoadFailed;
            }
        }
    }
}
