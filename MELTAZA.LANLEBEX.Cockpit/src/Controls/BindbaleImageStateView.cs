/*
 * Shows one of two stacked images depending on the view's IsEnabled state. Both images fill the
 * whole layout, and a PropertyChanged handler switches which one is visible whenever IsEnabled
 * changes. The two image sources are plain properties that forward to the inner images.
 */
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
	public class BindbaleImageStateView : AbsoluteLayout
	{
		private readonly Image enabledImage;
		private readonly Image disabledImage;

		public BindbaleImageStateView()
		{
			enabledImage = new Image
			{
				Aspect = Aspect.AspectFit,
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// Proportional bounds (0,0,1,1) with AbsoluteLayoutFlags.All stretch the image over
			// the entire layout, so the two images overlap exactly.
			SetLayoutBounds(enabledImage, new Rectangle(0, 0, 1, 1));
			SetLayoutFlags(enabledImage, AbsoluteLayoutFlags.All);

			disabledImage = new Image
			{
				Aspect = Aspect.AspectFit,
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false
			};
			SetLayoutBounds(disabledImage, new Rectangle(0, 0, 1, 1));
			SetLayoutFlags(disabledImage, AbsoluteLayoutFlags.All);

			Children.Add(enabledImage);
			Children.Add(disabledImage);

			VerticalOptions = LayoutOptions.FillAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;

			// Only IsEnabled changes are acted on, so until the first change the visibility comes
			// from the IsVisible values set above.
			PropertyChanged += HandlePropertyChanged;
		}

        public ImageSource DisabledSource
        {
            get => disabledImage.Source;
            set => disabledImage.Source = value;
        }

		public ImageSource EnabledSource
        {
            get => enabledImage.Source;
            set => enabledImage.Source = value;
        }

		/// <summary>
		/// Each call leaves exactly one of the two images visible.
		/// </summary>
		private void HandleIsEnableChanged()
		{
			if (IsEnabled)
			{
				enabledImage.IsVisible = true;
				disabledImage.IsVisible = false;
				return;
			}

			disabledImage.IsVisible = true;
			enabledImage.IsVisible = false;
		}

		private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IsEnabled))
			{
				HandleIsEnableChanged();
			}
		}
	}
}
