namespace MELTAZA.LANLEBEX.Cockpit.Views.OrganisationConsent
{
    using MELTAZA.LANLEBEX.Cockpit.Api.AuthModels;
    using MELTAZA.LANLEBEX.Cockpit.Common;
    using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
    using MELTAZA.LANLEBEX.StandardControls.Navigation;
    using Xamarin.Forms;

    /// <summary>
    /// Page for the Organisation Consent
    /// </summary>
    public class OrganisationConsentPage : CockpitBasicPage
    {
        /// <summary>
        /// The respective OrganisationConsentViewModel for this page
        /// </summary>
        private readonly OrganisationConsentViewModel organisationConsentViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrganisationConsentPage" /> class
        /// </summary>
        public OrganisationConsentPage()
        {
            this.Title = string.Empty;
            // The view model must be bound before the content view is built, because it becomes
            // that view's binding context.
            this.organisationConsentViewModel = ViewModelBinder.BindViewModel<OrganisationConsentViewModel>(this);
            var content = new OrganisationConsentPageView
            {
                BindingContext = this.organisationConsentViewModel
            };

            this.TransitionType = TransitionType.FlipLeftToRight;
            this.MainContentView = content;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrganisationConsentPage" /> class
        /// </summary>
        /// <param name="invitation">to be used with the view model</param>
        public OrganisationConsentPage(object invitation)
            : this()
        {
            // Any argument that is not an InvitationDto, including null, leaves Invitation null
            // rather than throwing. The view model already exists here because this() runs first.
            this.organisationConsentViewModel.Invitation = invitation as InvitationDto;
        }

        /// <summary>
        /// When the page appears
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model is notified only after the base page has run its own appearing logic.
            this.organisationConsentViewModel.OnAppearing();
        }
    }
}
