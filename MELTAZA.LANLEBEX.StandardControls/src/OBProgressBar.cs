/*
 * ProgressBar with a green progress colour, plus a bindable Type that chooses between determinate
 * and indeterminate display.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// ProgressBar that either shows Progress (Determinate) or runs without a known end.
    /// </summary>
    public class OBProgressBar : ProgressBar
    {
        public enum ProgressBarType
        {
            Determinate,
            Indeterminate
        }

        /// <summary>
        /// This class only stores Type and never reads it itself; unset, it stays Determinate.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(ProgressBarType), typeof(OBProgressBar), ProgressBarType.Determinate);

        public ProgressBarType Type
        {
            get => (ProgressBarType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public OBProgressBar()
        {
            ProgressColor = OBCorporateStandards.OboGreen;
        }
    }
}
