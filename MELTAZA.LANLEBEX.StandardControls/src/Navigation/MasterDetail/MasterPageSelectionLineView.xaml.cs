/*
 * Represents one side-menu entry wrapped around the XAML-defined OBTextButton btnSelectionLine.
 * Its enabled state drives the button's color and IsEnabled. A tap anywhere on the line, or a
 * click on the button, raises SelectionLineTapped only while the line is enabled. MasterPage
 * subscribes to that event and relays scroll starts through this view to the button's listener.
 */
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    public partial class MasterPageSelectionLineView : StackLayout
    {
        public string PageKey { get; set; }
        public object Parameter { get; set; }

        /// <summary>
        /// Backing field; the setter below only touches the button when the value actually changes.
        /// </summary>
        private bool lineIsEnabled = true;

        public bool LineIsEnabled
        {
            get => lineIsEnabled;
            set
            {
                if (lineIsEnabled != value)
                {
                    lineIsEnabled = value;
                    // Blue marks an enabled line and grey a disabled one.
                    btnSelectionLine.ColorStyle = lineIsEnabled ? OBColor.Blue : OBColor.Grey;
                    btnSelectionLine.IsEnabled = lineIsEnabled;
                }
            }
        }

        public bool LineIsVisible
        {
            // Visibility here is the button's; MasterPageSectionIsVisible instead hides the line
            // layout itself.
            get => btnSelectionLine.IsVisible;
            set => btnSelectionLine.IsVisible = value;
        }

        public MasterPageSelectionLineView()
        {
            InitializeComponent();

            btnSelectionLine.FontStyle = OBTextButton.ObTextButtonFontStyle.Georgia;
            btnSelectionLine.FontSize = 20;
            btnSelectionLine.FontAttributes = FontAttributes.None;
            btnSelectionLine.ColorStyle = OBColor.Grey;
            btnSelectionLine.HeightRequest = 40;
            btnSelectionLine.TextAlignment = OBTextAlignment.Left;

            // The tap recognizer covers the whole layout and the click covers the button; both go
            // to the same handler.
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            GestureRecognizers.Add(tgr);
            tgr.Tapped += Tgr_Tapped;

            btnSelectionLine.Clicked += Tgr_Tapped;
        }

        public event EventHandler SelectionLineTapped;

        public OBTextButton Button => btnSelectionLine;

        public string Title
        {
            get => btnSelectionLine.Text;
            set => btnSelectionLine.Text = value;
        }

        private void Tgr_Tapped(object sender, EventArgs e)
        {
            // The event's sender is always this line, whichever source fired, so MasterPage can
            // read its PageKey and Parameter.
            if (LineIsEnabled && SelectionLineTapped != null)
            {
                SelectionLineTapped(this, new EventArgs());
            }
        }

        public void PassFurtherScrollViewEvent_ScrollingStarted()
        {
            // Nothing is relayed when the button has no listener.
            if (btnSelectionLine.ParentScrollEventListener != null)
            {
                btnSelectionLine.ParentScrollEventListener.ScrollingStarted();
            }
        }

        public void PassFurtherScrollViewEvent_ScrollingStopped()
        {
            if (btnSelectionLine.ParentScrollEventListener != null)
            {
                btnSelectionLine.ParentScrollEventListener.ScrollingStopped();
            }
        }
    }
}
