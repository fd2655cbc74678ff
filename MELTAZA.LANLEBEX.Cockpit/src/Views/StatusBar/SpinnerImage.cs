using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Cockpit.Core.Services;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.StatusBar
{
	/// <summary>
	/// Image that spins in full turns while Animate is true, holding back Source changes until the
	/// spin stops.
	/// </summary>
	class SpinnerImage : Image
	{
		public static readonly BindableProperty AnimateProperty =
			BindableProperty.Create("Animate", typeof(bool), typeof(SpinnerImage), default(bool), BindingMode.TwoWay);

		/// Whether to animate the image.
		public bool Animate
		{
			get { return (bool)GetValue(AnimateProperty); }
			set { SetValue(AnimateProperty, value); }
		}

		// IMPORTANT: Because the target Image will have modified
		// its Source property (it doesn't have its own bindable
		// property), this will break binding.
		// Workaround: cache the new source and once we're done with
		// the rotation/animation, apply the changes manually.
		private bool isRotating;

		private bool delayImageUpdate;

		protected override void OnPropertyChanged(string propertyName = null)
		{
			switch (propertyName)
			{
				case nameof(Source):
					{
						// While not rotating, Source changes pass straight through to the base
						// handler.
						if (!isRotating)
						{
							break;
						}
						// Swallows the notification and remembers it so UpdateImage can raise it
						// after the loop ends.
						delayImageUpdate = true;
						return;
					}

				case nameof(Animate):
					// Raised on both true and false; RotateImage returns at once unless Animate is
					// true and no loop is already running.
					RotateImage();
					break;
			}

			base.OnPropertyChanged(propertyName);
		}

		async void RotateImage()
		{
            try
            {
				// The isRotating check keeps a second toggle from starting a parallel loop.
				if (!Animate || Source == null || isRotating)
					return;

                isRotating = true;
                // Animate is read once per turn, so setting it false stops the spin only after the
                // current turn finishes.
                while (Animate)
                {
                    // Perform one rotation
                    // Give extra time for the animation to complete
                    await Task.WhenAll(
                        this.RotateTo(360, 1000),
                    Task.Delay(1000));
                    // Resets to 0 so the next RotateTo(360) is a full turn again rather than a
                    // no-op.
                    Rotation = 0;
                }

                isRotating = false;
                // Replays any Source change that arrived during rotation.
                UpdateImage();
			}
            catch (Exception e)
            {
                // Exceptions are logged because an async void method would otherwise let them
                // escape to the caller's context.
                UserMetrics.TrackException(e, new Dictionary<string, string>
                {
					{"async-void","SpinnerImage"}
                });
            }
		}

		void UpdateImage()
		{
			if (!delayImageUpdate)
				return;

			// Calls the base handler directly so the override does not swallow this notification
			// again.
			base.OnPropertyChanged(nameof(Source));
			delayImageUpdate = false;
		}
	}
}
