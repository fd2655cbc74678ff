/*
 * Consent page content view with compiled XAML. It exposes its header image and header background
 * as get-only properties, so code that holds the view can reach both images without using the
 * generated fields.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.GenericConsent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericConsentPageView : ContentView
    {
        #region Constructor
        public GenericConsentPageView()
        {
            InitializeComponent();
        }
        #endregion

        #region UI Element Properties
        public Image HeaderImage
        {
            get
            {
                return this.contentHeaderImage;
            }
        }

        public Image HeaderImageBackground
        {
            get
            {
                return this.contentHeaderBackground;
            }
        }
        #endregion
    }
}
