/*
 * Shows either a portrait or a landscape grid depending on the view's size. Each size allocation
 * compares width and height, records the orientation in a nullable flag, and calls LayoutGrid only
 * when that orientation changes. LayoutGrid fades the chosen grid in over 500 ms, and tablets
 * always get the portrait grid.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.MyModes {
    
    
    /// <summary>
    /// MyModesView
    /// </summary>
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MyModesView : global::Xamarin.Forms.ContentView {
        /// <summary>
        /// Starts null, so the first allocation that is not square always triggers a layout.
        /// </summary>
        private bool? landscape;

        /// <summary>
        /// Initializes a new instance of the MyModesView class.
        /// </summary>
        public MyModesView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// When width equals height, neither branch runs and the flag and grids stay as they were.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            if (width > height) {
                if (landscape != true) {
                    landscape = true;
                    this.LayoutGrid();
                }
            }
            if (height > width) {
                if (landscape != false) {
                    landscape = false;
                    this.LayoutGrid();
                }
            }

        }


        private void LayoutGrid() {
            if (landscape == false || Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet) {
                gridMyModeslandscape.IsVisible = false;
                gridMyModesPortrait.IsVisible = true;
                // Resetting opacity to 0 makes each orientation change fade in from invisible.
                gridMyModesPortrait.Opacity = 0;
                gridMyModesPortrait.FadeTo(1, 500, Easing.CubicIn);
            }
            else {
                gridMyModeslandscape.IsVisible = true;
                gridMyModeslandscape.Opacity = 0;
                gridMyModeslandscape.FadeTo(1, 500, Easing.CubicIn);
                gridMyModesPortrait.IsVisible = false;
            }
        }
    }
}
