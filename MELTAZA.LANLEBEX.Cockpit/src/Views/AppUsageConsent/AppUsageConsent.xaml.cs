/*
 * Xamarin.Forms consent dialog that reports DialogResult.OK to DialogResultAvailable subscribers
 * when Accept is clicked, but only once the bound view model marks consent as accepted.
 */
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.AppUsageConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppUsageConsent : IOBDialog
    {
        public AppUsageConsent()
        {
            InitializeComponent();
        }

        public event DialogResultEventHandler DialogResultAvailable;

        public void OnDialogResultAvailable(DialogResult result)
        {
            // With no subscribers, the result is dropped silently.
            this.DialogResultAvailable?.Invoke(result);
        }

        private void Accept_OnClicked(object sender, EventArgs e)
        {
            // The cast requires BindingContext to be an AppUsageConsentViewModel; without accepted
            // consent, no result is raised.
            if (((AppUsageConsentViewModel)this.BindingContext).IsConsentAccepted)
            {
                this.OnDialogResultAvailable(DialogResult.OK);
            }
        }
    }
}
