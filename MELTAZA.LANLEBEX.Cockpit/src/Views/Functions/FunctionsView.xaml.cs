/*
 * Content view of the functions page; its constructor only loads its layout.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class FunctionsView : ContentView
    {
        public FunctionsView()
        {
            this.InitializeComponent();
        }
    }
}
