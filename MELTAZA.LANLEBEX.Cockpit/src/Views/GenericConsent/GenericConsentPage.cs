/*
 * Shows a modal consent page for one agreement and swaps its header artwork to match that
 * agreement's document. The constructor binds a GenericConsentViewModel and hands it to a
 * GenericConsentPageView as binding context, and the optional agreement argument is stored on that
 * view model. On each appearance the header images are cleared, the view model's OnAppearing runs,
 * and the page listens for property changes until it disappears. When DocumentId changes, the
 * handler maps the id to a pair of embedded image resources and loads both into the view.
 */
using DaldeMex.ConsentService.Dtos;
using MELTAZA.LANLEBEX.Cockpit.Common;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using MELTAZA.LANLEBEX.StandardControls.Navigation;
using System.ComponentModel;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.GenericConsent
{
    internal class GenericConsentPage : CockpitBasicPage
    {
        #region Private

        /// <summary>
        /// Kept in a field so the agreement can be assigned and property changes watched after
        /// construction.
        /// </summary>
        private readonly GenericConsentViewModel consentViewModel;
        private readonly GenericConsentPageView genericConsentPageView;

        #endregion

        #region Public

        public GenericConsentPage()
        {
            this.Title = "GenericConsentPage";

            consentViewModel = this.BindViewModel<GenericConsentViewModel>();
            genericConsentPageView = new GenericConsentPageView { BindingContext = consentViewModel };

            this.TransitionType = TransitionType.Modal;
            MainContentView = genericConsentPageView;
        }

        public GenericConsentPage(object agreement) : this()
        {
            // A null argument, or one that is not an AgreementDto, leaves Agreement null because
            // of the as cast.
            consentViewModel.Agreement = agreement as AgreementDto;
        }
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // There were visual artefacts with images flickering, so we clear the source images and background 
            // before the view model updates them.
            genericConsentPageView.HeaderImage.Source = null;
            genericConsentPageView.HeaderImageBackground.Source = null;

            consentViewModel.OnAppearing();
            // Paired with the unsubscribe in OnDisappearing, so appearing again after a
            // disappearance does not stack handlers.
            consentViewModel.PropertyChanged += ConsentViewModelOnPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            consentViewModel.PropertyChanged -= ConsentViewModelOnPropertyChanged;
        }

        private void ConsentViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(consentViewModel.DocumentId))
            {

                var headerImageSource = string.Empty;
                var headerImageBackgroundSource = string.Empty;
                // Each known document id selects an illustration and a matching background, for
                // example "C_MYOB_Research" selects the dialog_consent_rd pair; any other id keeps
                // the empty names set above.
                switch (consentViewModel.DocumentId)
                {
                    case "T_MYOB":
                        headerImageSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_TOU_illustration.png";
                        headerImageBackgroundSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_TOU_background.png";
                        break;
                    case "CA_Cockpit_App":
                        headerImageSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_terms_cacockpit_illustration.png";
                        headerImageBackgroundSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_terms_cacockpit_background.png";
                        break;
                    case "C_MYOB_Research":
                        headerImageSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_rd_illustration.png";
                        headerImageBackgroundSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_rd_background.png";
                        break;
                    case "C_MYOB_Marketing":
                        headerImageSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_marketing_illustration.png";
                        headerImageBackgroundSource = "MELTAZA.LANLEBEX.Cockpit.Resources.dialog_consent_marketing_background.png";
                        break;
                }

                // Both images are loaded by full embedded resource name, so each string above must
                // match a resource name exactly.
                genericConsentPageView.HeaderImage.Source = ImageSource.FromResource(headerImageSource);
                genericConsentPageView.HeaderImageBackground.Source = ImageSource.FromResource(headerImageBackgroundSource);
            }
        }
    }
}
