/*
 * Shows a consent dialog whose header illustration and background are picked from embedded
 * resources by the bound ConsentLayoutViewModel's DocumentId. The images are refreshed whenever
 * the binding context changes. The accept button reports an OK result only once the view model
 * says consent has been accepted.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericConsentDialog : CockpitDialog
    {
        public GenericConsentDialog()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The 'as' cast yields null for any other context type, or when the context is
            // cleared, and the method then returns without touching the images.
            var viewModel = BindingContext as ConsentLayoutViewModel;

            if (viewModel == null) return;

            SetImage(viewModel.DocumentId);
        }

        void SetImage(string documentId)
        {
            string image = string.Empty;
            string backgroundImage = string.Empty;

            // Ids are matched exactly and case-sensitively, and each case sets a matching
            // illustration and background pair. An id matching no case leaves both names as
            // initialised above.
            switch (documentId)
            {
                case "T_MYOB":
                    image = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_TOU_illustration.png";
                    backgroundImage = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_TOU_background.png";
                    break;
                case "CA_Cockpit_App":
                    image = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_terms_cacockpit_illustration.png";
                    backgroundImage = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_terms_cacockpit_background.png";
                    break;
                case "C_MYOB_Research":
                    image = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_rd_illustration.png";
                    backgroundImage = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_rd_background.png";
                    break;
                case "C_MYOB_Marketing":
                    image = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_marketing_illustration.png";
                    backgroundImage = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_marketing_background.png";
                    break;
            }

            // Both sources are reassigned on every call, so a new context replaces images shown
            // for an earlier document.
            contentHeaderImage.Source = ImageSource.FromResource(image);
            contentHeaderBackground.Source = ImageSource.FromResource(backgroundImage);
        }

        protected override void Accept_OnClicked(object sender, EventArgs e)
        {
            // The direct cast throws if the context is not a ConsentLayoutViewModel. While consent
            // is not accepted, a click raises no result at all.
            if (((ConsentLayoutViewModel)BindingContext).IsConsentAccepted)
            {
                OnDialogResultAvailable(DialogResult.OK);
            }
        }
    }
}
