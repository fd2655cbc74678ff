/*
 * Shows a status strip made of a text label, a battery icon with a percentage label, and a
 * connection icon, all driven by bindable properties. Each property-changed callback casts the
 * bindable back to the control. It then either copies the new value onto a label or calls an
 * update method that picks an image from sources loaded once per instance. Setting
 * BatteryIsCharging, or setting ConnectionState to Connecting, starts a thread-pool loop that
 * cycles images on the main thread until its own cancellation token source is cancelled. The
 * running flags keep a second loop from starting while one is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.StandardControls.CompositeControls
{

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OBStatusBar : ContentView
	{
		/// <summary>
		/// True starts the charging animation and false stops it; repeated values do nothing
		/// because both paths check the running flag.
		/// </summary>
		public static readonly BindableProperty BatteryIsChargingProperty = BindableProperty.Create("BatteryIsCharging", typeof(bool), typeof(OBStatusBar), false, BindingMode.TwoWay, null, OnBatteryIsChargingChanged);
		/// <summary>
		/// Stored as given; clamping to 0–100 happens only when the value is shown.
		/// </summary>
		public static readonly BindableProperty BatteryPercentageProperty = BindableProperty.Create("BatteryPercentage", typeof(int), typeof(OBStatusBar), 0, BindingMode.TwoWay, null, OnBatteryPercentageChanged);
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(OBStatusBar), string.Empty, BindingMode.TwoWay, propertyChanged: OnTextChanged);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(OBStatusBar), OBCorporateStandards.OboGrey, BindingMode.TwoWay, propertyChanged: OnTextColorChanged);
		public static readonly BindableProperty TextFontAttributesProperty = BindableProperty.Create("TextFontAttributes", typeof(FontAttributes), typeof(OBStatusBar), OBCorporateStandards.OboFontAttributeNone, BindingMode.TwoWay, propertyChanged: OnTextFontAttributesChanged);
		public static readonly BindableProperty ConnectionStateProperty = BindableProperty.Create("ConnectionState", typeof(StatusBarConnectionState), typeof(OBStatusBar), StatusBarConnectionState.Disconnected, BindingMode.TwoWay, null, OnConnectionStateChanged);
		/// <summary>
		/// Milliseconds passed to Task.Delay between charging frames; there is no change callback,
		/// but the loop reads this value on each pass, so a new value applies from the next frame.
		/// </summary>
		public static readonly BindableProperty ChargingAnimationSpeedProperty = BindableProperty.Create("ChargingAnimationSpeed", typeof(int), typeof(OBStatusBar), 500, BindingMode.TwoWay, null);
		/// <summary>
		/// Milliseconds between connecting frames, read on each pass of the connecting loop in the
		/// same way.
		/// </summary>
		public static readonly BindableProperty ConnectingAnimationSpeedProperty = BindableProperty.Create("ConnectingAnimationSpeed", typeof(int), typeof(OBStatusBar), 500, BindingMode.TwoWay, null);
		
		/// <summary>
		/// Keys are the lowest percentage each icon stands for; the charging loop walks these
		/// entries by position with ElementAt.
		/// </summary>
		private readonly Dictionary<int, ImageSource> batterySources = new Dictionary<int, ImageSource>();
		/// <summary>
		/// Order matters: index 0 is empty, 1 is half and 2 is full; Connected shows index 2 and
		/// the connecting loop starts at 1.
		/// </summary>
		private readonly List<ImageSource> connectionSources = new List<ImageSource>();
		/// <summary>
		/// Kept out of connectionSources so the connecting cycle never shows it.
		/// </summary>
		private ImageSource disconnectedImageSource;

		/// <summary>
		/// A new source is created for each run, so cancelling stops only the loop that received
		/// its token.
		/// </summary>
		private CancellationTokenSource cancellationTokenSourceChargingAnimation;
		private bool chargingAnimationIsRunning;
		private CancellationTokenSource cancellationTokenSourceConnectingAnimation;
		private bool connectingAnimationIsRunning;

		public OBStatusBar()
		{
			// The image collections are filled after the XAML tree is built, and the update
			// methods and loops index into them.
			InitializeComponent();
			LoadBatteryImages();
			LoadConnectionImages();
		}

		private void LoadConnectionImages()
		{
			disconnectedImageSource = Helper.GetImageSourceFromAssembly("Resources.ConnectionState.disconnected.png", typeof(Helper));
			connectionSources.Add(Helper.GetImageSourceFromAssembly("Resources.ConnectionState.connected_empty.png", typeof(Helper)));
			connectionSources.Add(Helper.GetImageSourceFromAssembly("Resources.ConnectionState.connected_half.png", typeof(Helper)));
			connectionSources.Add(Helper.GetImageSourceFromAssembly("Resources.ConnectionState.connected_full.png", typeof(Helper)));
		}

		private void LoadBatteryImages()
		{
			batterySources.Add(0, Helper.GetImageSourceFromAssembly("Resources.BatteryLevel.BatEmpty.png", typeof(Helper)));
			batterySources.Add(20, Helper.GetImageSourceFromAssembly("Resources.BatteryLevel.BatOne.png", typeof(Helper)));
			batterySources.Add(40, Helper.GetImageSourceFromAssembly("Resources.BatteryLevel.BatTwo.png", typeof(Helper)));
			batterySources.Add(60, Helper.GetImageSourceFromAssembly("Resources.BatteryLevel.BatThree.png", typeof(Helper)));
			batterySources.Add(80, Helper.GetImageSourceFromAssembly("Resources.BatteryLevel.BatFour.png", typeof(Helper)));
			batterySources.Add(100, Helper.GetImageSourceFromAssembly("Resources.BatteryLevel.BatFive.png", typeof(Helper)));
		}

		
		/// <summary>
		/// Example: 87 gives the label "87%", fails the 95 test and passes 80, so the key-80 icon
		/// is shown. A value of -5 shows "0%" and the empty icon; 150 shows "100%" and the full
		/// icon.
		/// </summary>
		private void UpdateBatteryPercentage()
		{
			var percentage = BatteryPercentage;

			if (percentage < 0) percentage = 0;
			if (percentage > 100) percentage = 100;
			
			BatteryLabel.Text = $"{percentage}%";

			// The full icon covers 95–100, so the top step is narrower than the 20-point steps
			// below it.
			if (percentage >= 95)
			{
				BatteryImage.Source = batterySources[100];
				return;
			}

			if (percentage >= 80)
			{
				BatteryImage.Source = batterySources[80];
				return;
			}

			if (percentage >= 60)
			{
				BatteryImage.Source = batterySources[60];
				return;
			}

			if (percentage >= 40)
			{
				BatteryImage.Source = batterySources[40];
				return;
			}

			if (percentage >= 20)
			{
				BatteryImage.Source = batterySources[20];
				return;
			}

			BatteryImage.Source = batterySources[0];
		}

		/// <summary>
		/// Connecting leaves the current image in place until the loop's first queued frame
		/// replaces it.
		/// </summary>
		private void UpdateConnectionIcon()
		{
			switch (ConnectionState)
			{
				case StatusBarConnectionState.Disconnected:
					StopConnectingAnimation();
					ConnectionImage.Source = disconnectedImageSource;
					break;
				case StatusBarConnectionState.Connecting:
					StartConnectingAnimation();
					break;
				case StatusBarConnectionState.Connected:
					StopConnectingAnimation();
					ConnectionImage.Source = connectionSources[2];
					break;
			}
		}

		#region BindableProperty Changed

		private static void OnTextChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var control = (OBStatusBar)bindable;
			control.TextLabel.Text = (string)newvalue;
		}

		private static void OnTextColorChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var control = (OBStatusBar)bindable;
			control.TextLabel.TextColor = (Color)newvalue;
		}

		private static void OnTextFontAttributesChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var control = (OBStatusBar)bindable;
			control.TextLabel.FontAttributes = (FontAttributes)newvalue;
		}

		private static void OnBatteryPercentageChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var control = (OBStatusBar)bindable;
			control.UpdateBatteryPercentage();
		}

		private static void OnConnectionStateChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (oldValue == newValue || newValue == null) return;

			var control = (OBStatusBar)bindable;
			control.UpdateConnectionIcon();
		}

		/// <summary>
		/// The new value is unboxed directly, because the property type is bool.
		/// </summary>
		private static void OnBatteryIsChargingChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (OBStatusBar)bindable;
			var isCharging = (bool)newValue;

			if (isCharging) control.StartChargingAnimation();
			else control.StopChargingAnimation();
		}

		#endregion

		#region Charging Animation

		private void StopChargingAnimation()
		{
			if (!chargingAnimationIsRunning) return;
			// Cancelling makes the pending Task.Delay throw, which ends the loop. The flag is
			// cleared at once, so a later start can run with a fresh source while the old loop
			// winds down on its own token.
			cancellationTokenSourceChargingAnimation.Cancel();
			chargingAnimationIsRunning = false;
		}

		private async void StartChargingAnimation()
		{
			if (chargingAnimationIsRunning) return;

			chargingAnimationIsRunning = true;
			cancellationTokenSourceChargingAnimation = new CancellationTokenSource();
			try
			{
				// The await completes only when the loop ends, so this method stays suspended for
				// the whole animation.
				await ChargingAnimation(cancellationTokenSourceChargingAnimation.Token);
			}
			catch
			{
                // Replaces the last animation frame with the icon that matches the current
                // percentage.
                UpdateBatteryPercentage();
			}
		}
		
		#endregion

		#region Connecting Animation

		private async void StartConnectingAnimation()
		{
			if (connectingAnimationIsRunning) return;

			connectingAnimationIsRunning = true;
			cancellationTokenSourceConnectingAnimation = new CancellationTokenSource();
			try
			{
				await ConnectingAnimation(cancellationTokenSourceConnectingAnimation.Token);
			}
			catch (TaskCanceledException)
			{
				// ignored
			}
		}

		private void StopConnectingAnimation()
		{
			if (!connectingAnimationIsRunning) return;
			cancellationTokenSourceConnectingAnimation.Cancel();
			connectingAnimationIsRunning = false;
		}

		#endregion

		#region Animation Methods

		private Task ChargingAnimation(CancellationToken token)
		{
			// The token passed to Task.Run means a source that is already cancelled yields a
			// cancelled task without running the loop.
			var task = Task.Run(async () =>
			{
				var imageIndex = 0;

				while (!token.IsCancellationRequested)
				{
					// The counter is copied so that the queued main-thread lambda shows this
					// pass's frame, not the value after the increment.
					var index = imageIndex;

					// The loop runs on the thread pool, so image changes are queued onto the UI
					// thread.
					Device.BeginInvokeOnMainThread(() =>
					{
						BatteryImage.Source = batterySources.ElementAt(index).Value;
					});

					imageIndex++;
					// With six entries the index runs 0 to 5, and then 6 % 6 wraps it back to the
					// empty icon.
					imageIndex %= batterySources.Count;
					await Task.Delay(ChargingAnimationSpeed, token);
				}

			}, token);

			return task;
		}

		private Task ConnectingAnimation(CancellationToken token)
		{
			var task = Task.Run(async () =>
			{
				// The cycle runs half, full, empty, half and so on, because the modulo of 3 wraps
				// index 2 back to 0.
				var imageIndex = 1;

				while (!token.IsCancellationRequested)
				{
					var index = imageIndex;

					Device.BeginInvokeOnMainThread(() =>
					{
						ConnectionImage.Source = connectionSources[index];
					});

					imageIndex++;
					imageIndex %= connectionSources.Count;
					await Task.Delay(ConnectingAnimationSpeed, token);
				}

			}, token);

			return task;
		}

		#endregion

		/// <summary>
		/// Each wrapper goes through GetValue and SetValue, so setting a property from code fires
		/// the same changed callbacks as a binding.
		/// </summary>
		public bool BatteryIsCharging
		{
			get { return (bool)GetValue(BatteryIsChargingProperty); }
			set { SetValue(BatteryIsChargingProperty, value); }
		}

		public int BatteryPercentage
		{
			get { return (int)GetValue(BatteryPercentageProperty); }
			set { SetValue(BatteryPercentageProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		public FontAttributes TextFontAttributes
		{
			get { return (FontAttributes)GetValue(TextFontAttributesProperty); }
			set { SetValue(TextFontAttributesProperty, value); }
		}

		/// <summary>
		/// Disconnected is the default value, so the connection callback runs only once the state
		/// is set to something else.
		/// </summary>
		public enum StatusBarConnectionState
		{
			Disconnected = 0,
			Connecting = 1,
			Connected = 2
		}

		public StatusBarConnectionState ConnectionState
		{
			get { return (StatusBarConnectionState)GetValue(ConnectionStateProperty); }
			set { SetValue(ConnectionStateProperty, value); }
		}

		public int ChargingAnimationSpeed
		{
			get { return (int)GetValue(ChargingAnimationSpeedProperty); }
			set { SetValue(ChargingAnimationSpeedProperty, value); }
		}

		public int ConnectingAnimationSpeed
		{
			get { return (int)GetValue(ConnectingAnimationSpeedProperty); }
			set { SetValue(ConnectingAnimationSpeedProperty, value); }
		}
	}
}
