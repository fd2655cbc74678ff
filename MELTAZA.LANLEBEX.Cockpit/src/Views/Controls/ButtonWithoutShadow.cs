/*
 * Makes a content view act as a button by reacting to taps. One tap recognizer, created in the
 * constructor, both runs the bindable Command and raises Clicked handlers, so bindings and event
 * subscribers respond to the same tap.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    public class ButtonWithoutShadow : ContentView
    {

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(propertyName: "Command",
                                    returnType: typeof(ICommand),
                                    declaringType: typeof(ButtonWithoutShadow));
        
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private TapGestureRecognizer tapGestureRecognizer;

        public ButtonWithoutShadow()
        {
            tapGestureRecognizer = new TapGestureRecognizer();
            // With no Command set, this handler does nothing; the command always gets a null
            // parameter.
            tapGestureRecognizer.Tapped += (sender, args) => Command?.Execute(null);
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public event EventHandler Clicked
        {
            // Clicked forwards to the recognizer, so it relies on the constructor having created
            // it first.
            add => tapGestureRecognizer.Tapped += value;
            remove => tapGestureRecognizer.Tapped -= value;
        }
    }
}
