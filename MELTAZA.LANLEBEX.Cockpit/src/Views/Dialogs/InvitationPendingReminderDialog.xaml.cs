/*
 * Shows a reminder that an invitation is pending and lets the user accept it or put it off,
 * turning each button click into a DialogResult raised through DialogResultAvailable. The
 * parameterized constructor fills the translated texts only after the parameterless one has built
 * the controls.
 */
using System;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvitationPendingReminderDialog : ContentView, IOBDialog
    {
        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so the labels exist before their
        /// texts are set; a non-string parameter makes the cast throw.
        /// </summary>
        public InvitationPendingReminderDialog(object parameter) : this()
        {
            var homeServerUrl = (string)parameter;

            this.labelHeadline.Text = AppTranslate.Translate("lbl_invite_pending");
            this.labelMessage.Text = AppTranslate.Translate("lbl_invited_by") + " " + homeServerUrl;
            this.buttonOk.Text = AppTranslate.Translate("btn_accept_invitation");
        }

        public InvitationPendingReminderDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With no subscriber the result is dropped.
        /// </summary>
        public void OnDialogResultAvailable(DialogResult result)
        {
            DialogResultAvailable?.Invoke(result);
        }

        public event DialogResultEventHandler DialogResultAvailable;

        void OkButton_OnClicked(object sender, EventArgs e)
        {
            // Accepting reports Yes.
            OnDialogResultAvailable(DialogResult.Yes);
        }

        void RemindMeLaterButton_OnClicked(object sender, EventArgs e)
        {
            // Postponing reports No, so callers cannot tell it from a refusal.
            OnDialogResultAvailable(DialogResult.No);
        }
    }
}
