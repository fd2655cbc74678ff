using System;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    /// <summary>
    /// Dialog to display organisation consents.
    /// </summary>
    public partial class OrganisationDialog : CockpitDialog
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganisationDialog"/> class.
        /// </summary>
        public OrganisationDialog()
        {
            InitializeComponent();
        }
        #endregion


        #region Event Handlers
        /// <summary>
        /// Accept button clicked.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        protected override void Accept_OnClicked(object sender, EventArgs e)
        {
            // The cast assumes the binding context is a ConsentLayoutViewModel, so any other or
            // null context throws here. Without consent given, the click is ignored and the dialog
            // stays open.
            if (((ConsentLayoutViewModel)BindingContext).IsConsentAccepted)
            {
                OnDialogResultAvailable(DialogResult.Accepted);
            }
        }

        /// <summary>
        /// Cross (close button) clicked.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        protected void Cross_OnClicked(object sender, EventArgs e)
        {
            // Reports Canceled whatever the consent state, so closing never counts as acceptance.
            OnDialogResultAvailable(DialogResult.Canceled);
        }
        #endregion
    }
}
