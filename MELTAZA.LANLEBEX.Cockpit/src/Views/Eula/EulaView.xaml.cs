/*
 * A dialog view whose single button reports an OK result to subscribers of DialogResultAvailable.
 * A constructor flag can swap the button caption for translated text.
 */
using System;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Cockpit.Views.Dialogs;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Eula
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EulaDialog : ContentView, IOBDialog
    {
        public EulaDialog(bool showCloseButton)
        {
            InitializeComponent();

            // When true, the caption is looked up by the key "bt_ok" through the translation
            // service resolved from the service locator. Otherwise the XAML caption stays.
            if (showCloseButton)
                buttonConfirm.Text =
                    ServiceLocator.Current.GetInstance<ITranslationService>().TranslateFromAppDb("bt_ok");
        }

        public event DialogResultEventHandler DialogResultAvailable;

        public void OnDialogResultAvailable(DialogResult result)
        {
            // The null-conditional call makes raising the result with no subscribers do nothing.
            DialogResultAvailable?.Invoke(result);
        }

        void OBButton_OnClicked(object sender, EventArgs e)
        {
            // Reports OK whatever value showCloseButton had.
            OnDialogResultAvailable(DialogResult.OK);
        }
    }
}
