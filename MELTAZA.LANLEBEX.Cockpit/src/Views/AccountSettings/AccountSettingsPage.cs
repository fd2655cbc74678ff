/*
 * Builds the account settings page in code against AccountSettingsViewModel. Two buttons are bound
 * to its password change and account deletion commands, and a list shows the consents. The list
 * binds to Agreements and shows each item's AgreementDocumentId in a TextCell. Tapping an item
 * runs OpenAgreementCommand with that item as the parameter. When the page appears, the view
 * model's OnAppearing runs after the base page's.
 */
using DaldeMex.ConsentService.Dtos;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.AccountSettings
{
    /// <summary>
    /// The logged-in user's settings: change the password, delete the account, and the consents
    /// given, each opened on the consent page when tapped.
    /// </summary>
    public class AccountSettingsPage : CockpitBasicPage
    {
        private readonly AccountSettingsViewModel accountSettingsViewModel;

        public AccountSettingsPage()
        {
            accountSettingsViewModel = this.BindViewModel<AccountSettingsViewModel>();

            var changePassword = new OBButton { Text = AppTranslate.Translate("title_change_password") };
            changePassword.SetBinding(Button.CommandProperty, nameof(AccountSettingsViewModel.ChangePasswordCommand));
            var deleteAccount = new OBButton { Text = AppTranslate.Translate("title_delete_account") };
            deleteAccount.SetBinding(Button.CommandProperty, nameof(AccountSettingsViewModel.DeleteAccountCommand));

            var agreements = new ListView { ItemTemplate = new DataTemplate(typeof(TextCell)) };
            // The template binding is evaluated against each item, so the path names a property of
            // AgreementDto, not of the view model.
            agreements.ItemTemplate.SetBinding(TextCell.TextProperty, nameof(AgreementDto.AgreementDocumentId));
            agreements.SetBinding(ListView.ItemsSourceProperty, nameof(AccountSettingsViewModel.Agreements));
            // ItemTapped is an event, so it is handled in code. The command is taken from the kept
            // view model and executed with the tapped item, without a CanExecute check.
            agreements.ItemTapped += (sender, e) => accountSettingsViewModel.OpenAgreementCommand.Execute(e.Item);

            Title = AppTranslate.Translate("nav_account_settings");
            MainContentView = new ContentView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10, 20, 10, 20),
                    Children =
                    {
                        new OBLabel { Type = OBLabel.LabelType.Header, Text = AppTranslate.Translate("nav_account_settings") },
                        changePassword,
                        deleteAccount,
                        new OBLabel { Type = OBLabel.LabelType.SubTitle, Text = AppTranslate.Translate("lbl_consents") },
                        agreements
                    }
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            accountSettingsViewModel.OnAppearing();
        }
    }
}
