/*
 * Content view of the sleep mode page; its constructor only loads the layout, and it adds no
 * members of its own.
 */
namespace MELTAZA.LANLEBEX.Cockpit.Views.Functions.SleepMode
{
    using Core.Services;
    using Core.ViewModel;
    using Localization;
    using StandardControls.Controls;
    using StandardControls.Data;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class SleepModeView : ContentView
    {
        public SleepModeView()
        {
            this.InitializeComponent();
        }
    }
}
