/*
 * A Xamarin.Forms slider that snaps each new value to the nearest multiple of StepValue. It also
 * exposes a TouchUpOrCancel event, which outside code raises by calling FireTouchUp.
 */
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBVerticalSlider : Slider
    {
        public OBVerticalSlider()
        {
            this.ValueChanged += OBVerticalSlider_ValueChanged;
        }

        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(nameof(StepValue), typeof(double), typeof(OBVerticalSlider), 0.0, BindingMode.OneWay);
        public double StepValue
        {
            get { return (double)GetValue(StepValueProperty); }
            set { SetValue(StepValueProperty, value); }
        }


        public event EventHandler TouchUpOrCancel;

        public void FireTouchUp()
        {
            OnTouchUpOrCancel();
        }

        protected virtual void OnTouchUpOrCancel()
        {
            EventHandler eventHandler = TouchUpOrCancel;
            eventHandler?.Invoke(this, EventArgs.Empty);
        }

        void OBVerticalSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // A StepValue of zero (the default) or less turns snapping off.
            if(StepValue > 0.0)
            {
                // Example: StepValue 0.25 and NewValue 0.6 gives 2.4 steps, rounded to 2, so Value
                // becomes 0.5. That assignment raises ValueChanged again and yields 0.5 once more.
                // Math.Round rounds midpoints to even, so 2.5 steps becomes 2.
                var steps = Math.Round(e.NewValue / StepValue);
                this.Value = steps * StepValue;
            }
        }
    }
}
