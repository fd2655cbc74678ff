using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// StackLayout that is tapped like a button. A tap is reported as the touch starting, the
    /// click and the touch stopping, in that order, showing BackgroundColorPressed in between.
    /// </summary>
    public class OBClickableStackLayout : StackLayout
    {
        public static readonly BindableProperty BackgroundColorPressedProperty = BindableProperty.Create(nameof(BackgroundColorPressed), typeof(Color), typeof(OBClickableStackLayout), OBCorporateStandards.OboGreyBrown20);

        public event EventHandler Clicked;
        public event EventHandler TouchStarted;
        public event EventHandler TouchStopped;

        public OBClickableStackLayout()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnTapped;
            GestureRecognizers.Add(tap);
        }

        public Color BackgroundColorPressed
        {
            get => (Color)GetValue(BackgroundColorPressedProperty);
            set => SetValue(BackgroundColorPressedProperty, value);
        }

        private void OnTapped(object sender, EventArgs e)
        {
            Color released = BackgroundColor;
            BackgroundColor = BackgroundColorPressed;
            TouchStarted?.Invoke(this, EventArgs.Empty);
            Clicked?.Invoke(this, EventArgs.Empty);
            BackgroundColor = released;
            TouchStopped?.Invoke(this, EventArgs.Empty);
        }
    }
}
