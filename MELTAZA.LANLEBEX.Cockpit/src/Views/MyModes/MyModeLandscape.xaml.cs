/*
 * Shows one mode tile that runs the parent's mode-selection command when tapped and shrinks while
 * pressed. The tap, and the press feedback of scaling to 0.85 over 50 ms and back to 1 over 200
 * ms, happen only when the bound IMyMode is available.
 */
using System;
using MELTAZA.LANLEBEX.Cockpit.Core.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.MyModes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyModeLandscape : ContentView
    {
        public MyModeLandscape()
        {
            InitializeComponent();
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            // The command is taken from the parent's binding context, not this view's own, so a
            // parent without a MyModesViewModel makes the click do nothing.
            var viewModel = Parent.BindingContext as MyModesViewModel;
            if (viewModel == null || !IsMyModeAvailable())
            {
                return;
            }

            // The tile's own bound mode is passed as the command parameter.
            viewModel.MyModeSelectedCommand.Execute(BindingContext);
        }

        private async void OBClickableStackLayout_OnTouchStarted(object sender, EventArgs e)
        {
            this.CancelAnimations();
            if (IsMyModeAvailable())
            {
                await gridMyModes.ScaleTo(0.85, 50, Easing.CubicOut);
            }
        }

        private async void OBClickableStackLayout_OnTouchStopped(object sender, EventArgs e)
        {
            this.CancelAnimations();
            if (IsMyModeAvailable())
            {
                await gridMyModes.ScaleTo(1, 200, Easing.CubicOut);
            }
        }

        private bool IsMyModeAvailable()
        {
            var myMode = BindingContext as IMyMode;
            // A missing binding context, or one that isn't an IMyMode, counts as unavailable.
            return myMode != null && myMode.IsAvailable;
        }
    }
}
