/*
 * Registers each dialog view type under a string key with the app's dialog service, so a dialog
 * can be shown later by its key. The service is resolved through the common service locator, so
 * this has to run after that container is set up.
 */
using MELTAZA.LANLEBEX.Cockpit.Views.AppUsageConsent;
using MELTAZA.LANLEBEX.Cockpit.Views.Dialogs;
using MELTAZA.LANLEBEX.Cockpit.Views.Eula;
using MELTAZA.LANLEBEX.Cockpit.Views.ImprintInfo;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Services;
using System;
using CommonServiceLocator;

namespace MELTAZA.LANLEBEX.Cockpit.Services
{
    public class DialogConfiguration
    {
        public static void InitializeDialogs()
        {
            // The as-cast gives null when the registered IOBDialogService is a different
            // implementation, and that null becomes an InvalidCastException rather than a null
            // dereference on the first registration.
            var obDialogService = (CommonServiceLocator.ServiceLocator.Current.GetInstance<IOBDialogService>() as OBDialogService);
            if (obDialogService is null)
            {
                throw new InvalidCastException("Expected an OBDialogService.");
            }

            obDialogService.RegisterDialog("eulaDialog", typeof(EulaDialog));
            obDialogService.RegisterDialog("licencesDialog", typeof(ShowLicencesDialog));
            obDialogService.RegisterDialog("InvitationDialog", typeof(InvitationPendingReminderDialog));
            obDialogService.RegisterDialog("NewFeaturesDialog", typeof(NewFeaturesDialog));
            obDialogService.RegisterDialog("ImageDialog", typeof(ImageDialog));
            obDialogService.RegisterDialog("APPConsentDialog", typeof(AppUsageConsent));
            obDialogService.RegisterDialog("InputDialog", typeof(OBDialogInputView));
            obDialogService.RegisterDialog("GenericConsentDialog", typeof(GenericConsentDialog));
            obDialogService.RegisterDialog("GenericInfoDialog", typeof(GenericInfoDialog));
            obDialogService.RegisterDialog("OrganisationInvitationConsenDialog", typeof(OrganisationDialog));
        }
    }
}
