/*
 * A dialog view whose confirm button raises DialogResultAvailable with DialogResult.Ok, letting
 * dialog code that subscribes to the event learn when the user confirms.
 */
using System;
using CommonServiceLocator;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.ImprintInfo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowLicencesDialog : ContentView, IOBDialog
    {
        public ShowLicencesDialog(bool showCloseButton)
        {
            // Must run first so that buttonConfirm exists before its text is set below.
            InitializeComponent();

            // When false, the button keeps whatever text the XAML gives it; this code does not
            // hide it.
            if (showCloseButton)
            {
                buttonConfirm.Text = ServiceLocator.Current.GetInstance<ITranslationService>()
                    .TranslateFromAppDb("bt_ok");
            }
        }

        public void OnDialogResultAvailable(DialogResult result)
        {
            // With no subscribers, the result is simply dropped.
            DialogResultAvailable?.Invoke(result);
        }

        public event DialogResultEventHandler DialogResultAvailable;

        private void OBButton_OnClicked(object sender, EventArgs e)
        {
            // Each click raises Ok again, so repeated taps reach subscribers repeatedly.
            OnDialogResultAvailable(DialogResult.Ok);
        }
    }
}
