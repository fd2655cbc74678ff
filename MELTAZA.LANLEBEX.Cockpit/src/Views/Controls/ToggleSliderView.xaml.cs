/*
 * Exposes a title, a toggled state and a visibility flag as bindable properties, so pages can set
 * or bind them. The CLR properties only read and write the bindable store, and the XAML markup is
 * built in the constructor.
 */
using MELTAZA.LANLEBEX.StandardControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToggleSliderView : ContentView
    {
        /// <summary>
        /// The default value is null, so Title stays unset until a page assigns or binds it.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title),
                                                                                        typeof(string),
                                                                                        typeof(ToggleSliderView),
                                                                                        null);

        /// <summary>
        /// TwoWay by default, so a change of IsToggled made inside the control flows back to the
        /// bound source without the binding asking for it.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled),
                                                                                    typeof(bool),
                                                                                    typeof(ToggleSliderView),
                                                                                    null,
                                                                                    BindingMode.TwoWay);

        /// <summary>
        /// Uses the default one-way mode, so values flow only from the bound source into this
        /// control.
        /// </summary>
        public static readonly BindableProperty IsVisibleToUserProperty = BindableProperty.Create(nameof(IsVisibleToUser),
                                                                                    typeof(bool),
                                                                                    typeof(ToggleSliderView),
                                                                                    null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public bool IsVisibleToUser
        {
            get => (bool)GetValue(IsVisibleToUserProperty);
            set => SetValue(IsVisibleToUserProperty, value);
        }

        public ToggleSliderView()
        {
            // Builds the child elements declared in the XAML part; they do not exist before this
            // call.
            InitializeComponent();
        }
    }
}
