using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;

using Core;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail.InfoBar {
    /// <summary>
    /// Class for using the Master-Detail Pattern with all Master-Types.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoBarMaster : ContentView {
        /// <summary>
        /// Event that is triggered when tapped.
        /// </summary>
        public event EventHandler Tapped;
        
        ImageSource _imageNavigationCollapse = null;
        ImageSource _imageNavigationExpand = null;

        bool _collapseOnTap = false;
        bool mIsTouchable = false;
        
        bool mNavigationImageIsVisible = false;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public InfoBarMaster() {
            InitializeComponent();

            slWarningSign.Clicked += SlWarningSign_Clicked;

            // mNavigationImageIsVisible is still false here, so this clears the arrow image; it
            // appears only once NavigationImageIsVisible is set to true.
            NavigationIconAssign(_collapseOnTap);

            // Goes through the setter rather than the field so that slWarningSign is disabled as
            // well.
            IsTouchable = false;
        }

        /// <summary>
        /// Gets or sets the IsTouchable flag
        /// </summary>
        public bool IsTouchable {
            get {
                return mIsTouchable;
            }
            set {
                mIsTouchable = value;
                slWarningSign.IsEnabled = value;
            }
        }

        /// <summary>
        /// Handles the Clicked event for the Warning Sign.
        /// </summary>
        private void SlWarningSign_Clicked(object sender, EventArgs e) {
            // Taps toggle the state and notify listeners only while the bar is touchable.
            if (mIsTouchable ) {
                // The state is toggled before Tapped is raised, so handlers read the new
                // CollapseOnTap value.
                CollapseOnTap = !CollapseOnTap;
                OnInfoBarTapped();
            }
        }

        /// <summary>
        /// Evaluates if the 'tapped'-event is given.
        /// </summary>
        private void OnInfoBarTapped() {
            // With no subscribers a tap changes the state but raises nothing.
            if (Tapped != null) {
                Tapped(this, new EventArgs());
            }
        }

        /// <summary>
        /// Gets or sets the kind of the warning.
        /// </summary>
        public eKindOfObWarning KindOfWarning { get; set; }
        
        /// <summary>
        /// Gets or sets if the InfoBar shall be collapsed after it was tapped.
        /// </summary>
        public bool CollapseOnTap {
            get {
                return _collapseOnTap;
            }
            set {
                // Setting the same value again leaves the divider and arrow untouched. The divider
                // shows only in the expanded state (false), which matches its initial visibility.
                if (_collapseOnTap != value) {
                    separating1.IsVisible = !value;
                    _collapseOnTap = value;
                    NavigationIconAssign(_collapseOnTap);
                }
            }
        }

        /// <summary>
        /// Gets or sets the current text of the InfoBar.
        /// </summary>
        public string Message {
            get {
                return textLabel.Text;
            }
            set {
                textLabel.Text = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the current text-color of the InfoBar's Message.
        /// </summary>
        public Color MessageTextColor { 
            get {
                return textLabel.TextColor;
            }
            set {
                textLabel.TextColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the current text-family of the InfoBar's Message.
        /// </summary>
        public string MessageLabelFontFamily { 
            get {
                return textLabel.FontFamily;
            }
            set {
                textLabel.FontFamily = value;
            }
        }

        /// <summary>
        /// Gets or sets the current text-size of the InfoBar's Message.
        /// </summary>
        public double MessageFontSize { 
            get {
                return textLabel.FontSize;
            }
            set {
                textLabel.FontSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the icon-image of the InfoBar.
        /// </summary>
        public ImageSource Image {
            get {
                return iconImage.Source;
            }
            set {
                iconImage.Source = value;
                // An icon is sized 20x20; without one its size is 0 so it takes no room.
                int ps = (iconImage.Source != null) ? 20 : 0;
                iconImage.WidthRequest = ps;
                iconImage.HeightRequest = ps;
                // The 8-unit left gap between icon and text applies only when an icon is present.
                slTextPadding.Padding = (iconImage.Source != null) ? new Thickness(8,0,0,0) : new Thickness(0);
            }
        }
        /// <summary>
        /// Gets or sets the image which shall be shown when 'CollapseOnTap' is true.
        /// </summary>
        public ImageSource NavigationImageCollapse {
            get {
                return _imageNavigationCollapse;
            }
            set {
                _imageNavigationCollapse = value;
                // The arrow is refreshed only when this image is the one for the current state;
                // otherwise it is just stored for later.
                if (_collapseOnTap) {
                    NavigationIconAssign(_collapseOnTap);
                }
            }
        }
        /// <summary>
        /// Gets or sets the image which shall be shown when 'CollapseOnTap' is false.
        /// </summary>
        public ImageSource NavigationImageExpand {
            get {
                return _imageNavigationExpand;
            }
            set {
                _imageNavigationExpand = value;
                if (!_collapseOnTap) {
                    NavigationIconAssign(_collapseOnTap);
                }
            }
        }

        /// <summary>
        /// Assigns the image depending on the navigation flag.
        /// </summary>
        private void NavigationIconAssign(bool collapseOnTap) {
            if (collapseOnTap) {
                // While the arrow is hidden the source is null, but the stored images are kept, so
                // turning visibility back on restores the right one.
                navigationImage.Source = mNavigationImageIsVisible ? _imageNavigationCollapse : null;
            }
            else {
                navigationImage.Source = mNavigationImageIsVisible ? _imageNavigationExpand : null;
            }
        }
        /// <summary>
        /// Gets or sets if the image is visible at all.
        /// </summary>
        public bool NavigationImageIsVisible {
            get {
                return mNavigationImageIsVisible;
            }
            set {
                mNavigationImageIsVisible = value;
                NavigationIconAssign(_collapseOnTap);
            }
        }

    }
}
