/*
 * Wraps an inner Entry and an OBLabel for error text in a StackLayout with no spacing. The entry's
 * text, placeholder, password flag and keyboard are exposed as this control's own bindable
 * properties, which the inner controls bind to, and typing flows back to Text through a two-way
 * binding. The error label's visibility is recomputed whenever ErrorText or IsValid changes.
 * Completing the inner entry raises Completed and then focuses NextEntry's inner entry, so entries
 * can be chained through a form.
 */
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Entry with an error text below it. The error shows while IsValid is false and ErrorText is
    /// not empty. Completing the entry raises Completed and moves the focus to NextEntry.
    /// </summary>
    public class OBFloatingEntry : ContentView
    {
        /// <summary>
        /// Two-way by default, so a binding from a view model receives what the user types once it
        /// reaches Text through the inner entry's two-way binding.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(OBFloatingEntry), null, BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(OBFloatingEntry), null);
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(OBFloatingEntry), false);
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(OBFloatingEntry), Keyboard.Default);
        /// <summary>
        /// ErrorText and IsValid share OnErrorChanged because the label's visibility depends on
        /// both.
        /// </summary>
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(OBFloatingEntry), null, propertyChanged: OnErrorChanged);
        /// <summary>
        /// Bound to the label's MaxLines; the default keeps the error text to one line.
        /// </summary>
        public static readonly BindableProperty ErrorTextLineCountProperty = BindableProperty.Create(nameof(ErrorTextLineCount), typeof(int), typeof(OBFloatingEntry), 1);
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(OBFloatingEntry), true, propertyChanged: OnErrorChanged);
        /// <summary>
        /// Null ends the chain: completing this entry then moves the focus nowhere.
        /// </summary>
        public static readonly BindableProperty NextEntryProperty = BindableProperty.Create(nameof(NextEntry), typeof(OBFloatingEntry), typeof(OBFloatingEntry), null);

        private readonly Entry entry;
        private readonly OBLabel errorLabel;

        public event EventHandler Completed;

        public OBFloatingEntry()
        {
            entry = new Entry();
            // Every binding here uses this control as its source, so the inner controls follow its
            // properties whatever BindingContext the page hands down.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
            entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
            // Completed is raised before the focus moves. NextEntry's entry field is private to
            // that other instance, which C# allows to be accessed within the same class.
            entry.Completed += (sender, e) =>
            {
                Completed?.Invoke(this, EventArgs.Empty);
                NextEntry?.entry.Focus();
            };

            // Starts hidden because OnErrorChanged runs only on changes, and the defaults (IsValid
            // true, ErrorText null) never raise one.
            errorLabel = new OBLabel { Type = OBLabel.LabelType.WarningText, IsVisible = false };
            errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));
            errorLabel.SetBinding(Label.MaxLinesProperty, new Binding(nameof(ErrorTextLineCount), source: this));

            Content = new StackLayout { Spacing = 0, Children = { entry, errorLabel } };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public int ErrorTextLineCount
        {
            get => (int)GetValue(ErrorTextLineCountProperty);
            set => SetValue(ErrorTextLineCountProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public OBFloatingEntry NextEntry
        {
            get => (OBFloatingEntry)GetValue(NextEntryProperty);
            set => SetValue(NextEntryProperty, value);
        }

        /// <summary>
        /// This control, for a binding that hands it on as another entry's NextEntry.
        /// </summary>
        public OBFloatingEntry Self => this;

        /// <summary>
        /// For example, IsValid false with ErrorText "Required" shows the label. Setting IsValid
        /// back to true hides it again but keeps the text. IsValid false with an empty ErrorText
        /// keeps the label hidden.
        /// </summary>
        private static void OnErrorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (OBFloatingEntry)bindable;
            control.errorLabel.IsVisible = !control.IsValid && !string.IsNullOrEmpty(control.ErrorText);
        }
    }
}
