/*
 * A portrait tile for a single mode. Tapping it passes the tile's binding context to the parent
 * modes view model's selection command. Touching it shrinks the grid, and releasing it restores
 * the grid. All three actions happen only when the bound mode reports itself available.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.MyModes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyModePortrait : ContentView
    {
        public MyModePortrait()
        {
            InitializeComponent();
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            // The tap is ignored unless the parent's binding context is the modes view model.
            if (Parent?.BindingContext is Core.ViewModel.MyModesViewModel myModesViewModel)
            {
                if (IsMyModeAvailable())
                {
                    myModesViewModel.MyModeSelectedCommand.Execute(BindingContext);
                }
            }
        }

        private async void OBClickableStackLayout_OnTouchStarted(object sender, EventArgs e)
        {
            // Stops any running scale so a quick press and release don't overlap.
            this.CancelAnimations();
            if (IsMyModeAvailable())
            {
                // Shrinks the grid to 85% over 50 ms, and touch stop restores it to full size.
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
            // A null context, or one that isn't a mode, counts as unavailable.
            if (BindingContext is Core.ViewModel.IMyMode myMode)
            {
                return myMode.IsAvailable;
            }

            return false;
        }
    }
}
