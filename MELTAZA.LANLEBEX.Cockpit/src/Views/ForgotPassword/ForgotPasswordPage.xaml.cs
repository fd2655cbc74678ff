/*
 * Builds the forgot-password page. The constructor gets a view model from ViewModelBinder for this
 * page and gives it to a new ForgotPasswordPageView as its BindingContext. That view is then shown
 * as the page's main content, under a fixed, untranslated title.
 */
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ForgotPassword
{
    /// <summary>
    /// Page shown when the user has forgotten the password.
    /// </summary>
    public class ForgotPasswordPage : Common.CockpitBasicPage
    {
        #region Constructor
        /// <summary>
        ///     Constructor
        /// </summary>
        public ForgotPasswordPage() : base()
        {
            this.Title = "ForgotPassword";
            ForgotPasswordViewModel viewmodel = ViewModelBinder.BindViewModel<ForgotPasswordViewModel>(this);
            ForgotPasswordPageView view = new ForgotPasswordPageView { BindingContext = viewmodel };
            this.MainContentView = view;     
        }
        #endregion
    }
}
