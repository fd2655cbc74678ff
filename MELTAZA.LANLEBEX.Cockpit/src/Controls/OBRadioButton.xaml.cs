/*
 * Declares the bindable IsChecked and Title properties. IsChecked is nullable and binds two-way,
 * and the drawing half of the class repaints when it changes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OBRadioButton : MELTAZA.LANLEBEX.StandardControls.TouchView
    {
        public static readonly BindableProperty IsCheckedProperty =
           BindableProperty.Create("IsChecked", typeof(bool?), typeof(OBRadioButton), null, BindingMode.TwoWay, propertyChanged: OnIsCheckedChanged);

        public static readonly BindableProperty TitleProperty =
           BindableProperty.Create("Title", typeof(string), typeof(OBRadioButton), null);

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            // Checked fires on every assignment through this setter, even a repeat of the same
            // value; values set by a binding or a direct SetValue skip it and only repaint.
            set { SetValue(IsCheckedProperty, value); Checked?.Invoke(this, new EventArgs()); }
        }
    }
}
