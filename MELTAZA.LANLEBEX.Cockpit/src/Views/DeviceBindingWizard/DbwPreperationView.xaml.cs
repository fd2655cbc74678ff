using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.DeviceBindingWizard
{
    /// <summary>
    /// Device-Binding wizard preperation view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DbwPreperationView : ContentView
    {
        /// <summary>
        /// Device-Binding wizard preperation view constructor.
        /// </summary>
        public DbwPreperationView()
        {
            // Builds the XAML layout; its command bindings resolve against the BindingContext
            // inherited from the parent.
            InitializeComponent();
        }
    }
}
