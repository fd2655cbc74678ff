// Stand-in for Syncfusion.XForms.TextInputLayout.SfTextInputLayout: a Forms ContentView that
// hosts its input view and holds the colours, container type and label styles set on it.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Filled,
        Outlined,
        None
    }

    public class LabelStyle
    {
        public double FontSize { get; set; }

        public string FontFamily { get; set; }
    }

    /// <summary>
    /// Here the input view is simply the ContentView's Content, and no hint, helper or error text
    /// is drawn. Syncfusion's control takes it through InputView and draws those labels.
    /// </summary>
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty ErrorColorProperty =
            BindableProperty.Create(nameof(ErrorColor), typeof(Color), typeof(SfTextInputLayout), Color.Red);

        public static readonly BindableProperty FocusedColorProperty =
            BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty ContainerTypeProperty =
            BindableProperty.Create(nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.Filled);

        public Color ErrorColor
        {
            get => (Color)GetValue(ErrorColorProperty);
            set => SetValue(ErrorColorProperty, value);
        }

        public Color FocusedColor
        {
            get => (Color)GetValue(FocusedColorProperty);
            set => SetValue(FocusedColorProperty, value);
        }

        public ContainerType ContainerType
        {
            get => (ContainerType)GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }

        public LabelStyle HelperLabelStyle { get; set; } = new LabelStyle();

        public LabelStyle HintLabelStyle { get; set; } = new LabelStyle();

        public LabelStyle ErrorLabelStyle { get; set; } = new LabelStyle();
    }
}
