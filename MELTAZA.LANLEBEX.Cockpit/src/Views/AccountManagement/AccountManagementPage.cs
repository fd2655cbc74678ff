/*
 * Builds the account page in code and binds it to AccountManagementViewModel. Visibility follows
 * IsLoggedIn: the e-mail label and the account settings and log out buttons show while logged in.
 * The log in and sign up buttons show while logged out, through InverseBoolConverter. Each
 * button's command is bound by name to a command property of the view model. When the page
 * appears, the view model's OnAppearing runs after the base page's own handling.
 */
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Converter;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.AccountManagement
{
    /// <summary>
    /// Account page of the menu: log in or sign up, or, once logged in, the user's e-mail, the
    /// account settings and log out.
    /// </summary>
    public class AccountManagementPage : CockpitBasicPage
    {
        private readonly AccountManagementViewModel accountManagementViewModel;

        public AccountManagementPage()
        {
            // The view model is kept in a field so OnAppearing can call it; the bindings below
            // name properties of this type.
            accountManagementViewModel = this.BindViewModel<AccountManagementViewModel>();

            var email = new OBLabel { Type = OBLabel.LabelType.Body };
            // Both the text and the visibility come from the view model, so the e-mail shows only
            // while IsLoggedIn is true.
            email.SetBinding(Label.TextProperty, nameof(AccountManagementViewModel.Email));
            email.SetBinding(IsVisibleProperty, nameof(AccountManagementViewModel.IsLoggedIn));

            Title = AppTranslate.Translate("nav_account_management");
            IsRoot = true;
            MainContentView = new ContentView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10, 20, 10, 20),
                    Children =
                    {
                        new OBLabel { Type = OBLabel.LabelType.Header, Text = AppTranslate.Translate("nav_account_management") },
                        email,
                        CommandButton("nav_login", nameof(AccountManagementViewModel.LoginCommand), false),
                        CommandButton("nav_signup", nameof(AccountManagementViewModel.SignUpCommand), false),
                        CommandButton("nav_account_settings", nameof(AccountManagementViewModel.AccountSettingsCommand), true),
                        CommandButton("bt_logout", nameof(AccountManagementViewModel.LogoutCommand), true)
                    }
                }
            };
        }

        /// <summary>
        /// A button shown only while logged in, or only while logged out.
        /// </summary>
        private static OBButton CommandButton(string textKey, string command, bool whenLoggedIn)
        {
            var button = new OBButton { Text = AppTranslate.Translate(textKey) };
            button.SetBinding(Button.CommandProperty, command);
            // With no converter, the button is visible exactly when IsLoggedIn is true. The
            // inverse converter shows it only while IsLoggedIn is false, so each button belongs to
            // one of the two states.
            button.SetBinding(IsVisibleProperty, nameof(AccountManagementViewModel.IsLoggedIn), converter: whenLoggedIn ? null : new InverseBoolConverter());
            return button;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs each time the page appears, after the base page's own handling.
            accountManagementViewModel.OnAppearing();
        }
    }
}
