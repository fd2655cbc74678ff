using MELTAZA.LANLEBEX.StandardControls;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
    /// <summary>
    /// This class is used to as a subclass of Syncfuson TextInputLayout, that is preset with the visual styles of the other Cockpit Controls.
    /// </summary>
    /// <seealso cref="Syncfusion.XForms.TextInputLayout.SfTextInputLayout"/>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CockpitSfInputLayout : SfTextInputLayout
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CockpitSfInputLayout"/> class.
        /// </summary>
        public CockpitSfInputLayout()
        {
            // Applies the XAML: orange error colour, blue focus colour, no container, and helper,
            // hint and error labels at sizes 12, 20 and 14 in the per-platform Arial family.
            InitializeComponent();
        }
    }
}
