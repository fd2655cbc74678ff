namespace MELTAZA.LANLEBEX.Cockpit.Views.OrganisationConsent
{
    using Xamarin.Forms;

    /// <summary>
    /// Page for the OrganisationConsentPageView view
    /// </summary>
    public partial class OrganisationConsentPageView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganisationConsentPageView" /> class
        /// </summary>
        public OrganisationConsentPageView()
        {
            // Loads the layout declared in XAML; its bindings resolve against the view model the
            // page assigns.
            this.InitializeComponent();
        }
    }
}
