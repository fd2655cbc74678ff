/*
 * Lets the user submit the forgot-password entry from the keyboard.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ForgotPassword
{
    public partial class ForgotPasswordPageView : ContentView
    {
        public ForgotPasswordPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the bound view model's reset command with a null parameter, and throws if the
        /// context has another type.
        /// </summary>
        void OBFloatingEntry_OnCompleted(object sender, EventArgs e)
        {
            ((Core.ViewModel.ForgotPasswordViewModel)BindingContext).ResetPasswordCommand.Execute(null);
        }
    }
}
