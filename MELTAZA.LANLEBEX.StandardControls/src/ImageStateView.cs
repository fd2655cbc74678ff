/*
 * Shows one of two images stacked in an AbsoluteLayout and switches between them when the enabled
 * state is set. The two sources are exposed as properties, and the IsEnabled setter keeps exactly
 * one image visible.
 */
using System.Runtime;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public  class ImageStateView : AbsoluteLayout
    {
        /// <summary>
        /// Both images cover the whole layout, so the visible one always takes the full area.
        /// </summary>
        private readonly Image enabledImage;
        private readonly Image disabledImage;
        public ImageSource EnabledSource { get => enabledImage.Source;
            set => enabledImage.Source = value; }
        public ImageSource DisabledSource { get => disabledImage.Source;
            set => disabledImage.Source = value; }

       /// <summary>
       /// Declared with new, this hides VisualElement.IsEnabled. The images swap only when the
       /// property is set through an ImageStateView reference, not through a base-type reference or
       /// the bindable IsEnabledProperty.
       /// </summary>
       public new  bool IsEnabled
        {
            get => base.IsEnabled;
            set
            {
                base.IsEnabled = value;
                if (value)
                {
                    enabledImage.IsVisible = true;
                    disabledImage.IsVisible = false;
                }
                else
                {
                    disabledImage.IsVisible = true;
                    enabledImage.IsVisible = false;
                }
            }
        }

        public ImageStateView()
        {
           enabledImage = new Image
            {
               Aspect = Aspect.AspectFit,
               BackgroundColor = Color.Transparent,
               VerticalOptions = LayoutOptions.FillAndExpand,
               HorizontalOptions = LayoutOptions.FillAndExpand
           };
            // Proportional bounds of 0,0,1,1 with all flags set stretch the image over the entire
            // layout, whatever its size.
            AbsoluteLayout.SetLayoutBounds(enabledImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(enabledImage, AbsoluteLayoutFlags.All);

            // Starts hidden to match the default enabled state, until IsEnabled is set to false.
            disabledImage = new Image
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(disabledImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(disabledImage, AbsoluteLayoutFlags.All);

            Children.Add(enabledImage);
            Children.Add(disabledImage);

            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
