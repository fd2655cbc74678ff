/*
 * Builds a slider control from Xamarin.Forms parts: a title label, a reset button, decrease and
 * increase image buttons, and a SkiaSharp canvas for the ruler. Bindable properties bring in the
 * range, offsets, labels and three ICommands. On every paint, the ruler values are copied into an
 * MSlider and handed to a new SliderViewCanvas, and some property changes invalidate the canvas to
 * force that paint. Taps pass a Busy check and the command's CanExecute before Execute, while each
 * command's CanExecuteChanged event updates how the buttons look. After construction, a polling
 * loop works out the canvas pixel-per-point ratio so that drawing can use it.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

using MELTAZA.LANLEBEX.Cockpit.Localization;
using MELTAZA.LANLEBEX.StandardControls;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Forms;

using Task = System.Threading.Tasks.Task;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    /// <summary>
    ///     define class SliderView to show a slider.
    /// </summary>
    public class SliderView : ContentView
    {
        #region Fields

        /// <summary>
        /// These are static, so they load once and every SliderView shares them; the unavailable
        /// state is shown only through opacity in UpdateBoundaries, not by a different image.
        /// </summary>
        private static readonly ImageSource sourceButtonDecreaseEnabled = Helper.GetImageSourceFromAssembly("Resources.ic_decrease.png", typeof(App));
        private static readonly ImageSource sourceButtonIncreaseEnabled = Helper.GetImageSourceFromAssembly("Resources.ic_increase.png", typeof(App));

        #endregion Fields

        #region Properties

        /// <summary>
        /// A change writes straight into the label text, so the title label follows this property
        /// without a separate binding.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(SliderView), default(string),
                propertyChanged: (bindable, oldValue, newValue) => { (bindable as SliderView).sliderTitelLabel.Text = (string)newValue; });

        public static readonly BindableProperty OutOfRangeProperty =
            BindableProperty.Create("OutOfRange", typeof(bool), typeof(SliderView), false);

        /// <summary>
        /// Read only when the ruler paints; a change to this value alone does not invalidate the
        /// canvas, unlike RangeMaxValue and ActualMarkerOffset, so it shows up at the next paint
        /// caused by something else.
        /// </summary>
        public static readonly BindableProperty RangeMinValueProperty =
            BindableProperty.Create("RangeMinValue", typeof(int), typeof(SliderView), default(int));

        /// <summary>
        /// A change invalidates the ruler so that the new maximum gets drawn; equal old and new
        /// values return early, so no paint is queued.
        /// </summary>
        public static readonly BindableProperty RangeMaxValueProperty =
            BindableProperty.Create("RangeMaxValue", typeof(int), typeof(SliderView), default(int),
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if ((int)oldValue == (int)newValue)
                    {
                        return;
                    }

                    (bindable as SliderView).Redraw();
                });

        /// <summary>
        /// Same early return as RangeMaxValue: only a real change of the marker offset queues a
        /// repaint.
        /// </summary>
        public static readonly BindableProperty ActualMarkerOffsetProperty =
            BindableProperty.Create("ActualMarkerOffset", typeof(int), typeof(SliderView), default(int),
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if ((int)oldValue == (int)newValue)
                    {
                        return;
                    }

                    (bindable as SliderView).Redraw();
                });

        public static readonly BindableProperty MinLabelProperty =
            BindableProperty.Create("MinLabel", typeof(string), typeof(SliderView), default(string));

        public static readonly BindableProperty MaxLabelProperty =
            BindableProperty.Create("MaxLabel", typeof(string), typeof(SliderView), default(string));

        /// <summary>
        /// The value is a string parsed with bool.TryParse, so "True" or "false" set visibility,
        /// while null or anything unparseable, such as "yes", leaves result false and hides the
        /// view.
        /// </summary>
        public static readonly BindableProperty IsVisibleToUserProperty =
            BindableProperty.Create("IsVisibleToUser", typeof(string), typeof(SliderView), default(string),
                propertyChanged: (bindable, value, newValue) =>
                {
                    var obj = bindable as SliderView;
                    bool.TryParse((string)newValue, out bool result);
                    obj.IsVisible = result;
                });

        /// <summary>
        /// Every change first refreshes the button states, then repaints only when the high and low
        /// offsets differ. With both at their default 0, for example, the difference is 0 and
        /// nothing is redrawn.
        /// </summary>
        public static readonly BindableProperty AdjustedMarkerOffsetProperty =
            BindableProperty.Create("AdjustedMarkerOffset", typeof(int), typeof(SliderView), default(int),
                propertyChanged: (bindable, oldValue, newValue) =>
               {
                   var obj = (bindable as SliderView);
                   obj.UpdateBoundaries();
                   if (obj.SliderHighOffset - obj.SliderLowOffset != 0)
                   {
                       obj.Redraw();
                   }
               });

        /// <summary>
        /// The low, high and step offsets, like the min and max labels, trigger no repaint
        /// themselves and are only copied into MSlider during the next paint.
        /// </summary>
        public static readonly BindableProperty SliderLowOffsetProperty =
            BindableProperty.Create("SliderLowOffset", typeof(int), typeof(SliderView), default(int));

        public static readonly BindableProperty SliderHighOffsetProperty =
            BindableProperty.Create("SliderHighOffset", typeof(int), typeof(SliderView), default(int));

        public static readonly BindableProperty SliderStepValueProperty =
            BindableProperty.Create("SliderStepValue", typeof(int), typeof(SliderView), default(int));

        public static readonly BindableProperty BusyProperty =
            BindableProperty.Create("Busy", typeof(bool), typeof(SliderView), default(bool));

        /// <summary>
        /// Setting Code derives the child controls' automation ids from it, as described at
        /// SetAutomationIds.
        /// </summary>
        public static readonly BindableProperty CodeProperty =
            BindableProperty.Create("Code", typeof(string), typeof(SliderView), default(string),
                propertyChanged: (bindable, value, newValue) => (bindable as SliderView)?.SetAutomationIds((string)newValue));

        /// <summary>
        /// Assigning a non-null command refreshes the button states at once and subscribes to its
        /// CanExecuteChanged event; assigning null leaves the button states as they were. The
        /// increase and reset commands below work the same way.
        /// </summary>
        public static readonly BindableProperty DecreaseButtonClickedProperty =
            BindableProperty.Create("DecreaseButtonClicked", typeof(ICommand), typeof(SliderView), default(ICommand),
                propertyChanged: (bindable, value, newValue) =>
                {
                    var sliderView = bindable as SliderView;
                    var command = newValue as ICommand;
                    if (sliderView != null)
                    {
                        sliderView.SetCommandCanExecuteChangedListener(command);
                    }
                });

        public static readonly BindableProperty IncreaseButtonClickedProperty =
           BindableProperty.Create("IncreaseButtonClicked", typeof(ICommand), typeof(SliderView), default(ICommand),
               propertyChanged: (bindable, value, newValue) =>
               {
                   var sliderView = bindable as SliderView;
                   var command = newValue as ICommand;
                   if (sliderView != null)
                   {
                       sliderView.SetCommandCanExecuteChangedListener(command);
                   }
               });

        public static readonly BindableProperty ResetButtonClickedProperty =
          BindableProperty.Create("ResetButtonClicked", typeof(ICommand), typeof(SliderView), default(ICommand),
              propertyChanged: (bindable, value, newValue) =>
              {
                  var sliderView = bindable as SliderView;
                  var command = newValue as ICommand;
                  if (sliderView != null)
                  {
                      sliderView.SetCommandCanExecuteChangedListener(command);
                  }
              });

        public ICommand DecreaseButtonClicked
        {
            get => (ICommand)GetValue(DecreaseButtonClickedProperty);
            set => SetValue(DecreaseButtonClickedProperty, value);
        }

        public ICommand IncreaseButtonClicked
        {
            get => (ICommand)GetValue(IncreaseButtonClickedProperty);
            set => SetValue(IncreaseButtonClickedProperty, value);
        }

        public ICommand ResetButtonClicked
        {
            get => (ICommand)GetValue(ResetButtonClickedProperty);
            set => SetValue(ResetButtonClickedProperty, value);
        }

        public string Code
        {
            get => (string)GetValue(CodeProperty);
            set => SetValue(CodeProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool OutOfRange
        {
            get => (bool)GetValue(OutOfRangeProperty);
            set => SetValue(OutOfRangeProperty, value);
        }

        public int RangeMinValue
        {
            get => (int)GetValue(RangeMinValueProperty);
            set => SetValue(RangeMinValueProperty, value);
        }

        public string MinLabel
        {
            get => (string)GetValue(MinLabelProperty);
            set => SetValue(MinLabelProperty, value);
        }

        public string MaxLabel
        {
            get => (string)GetValue(MaxLabelProperty);
            set => SetValue(MaxLabelProperty, value);
        }

        public int RangeMaxValue
        {
            get => (int)GetValue(RangeMaxValueProperty);
            set => SetValue(RangeMaxValueProperty, value);
        }

        public int ActualMarkerOffset
        {
            get => (int)GetValue(ActualMarkerOffsetProperty);
            set => SetValue(ActualMarkerOffsetProperty, value);
        }

        public int AdjustedMarkerOffset
        {
            get => (int)GetValue(AdjustedMarkerOffsetProperty);
            set => SetValue(AdjustedMarkerOffsetProperty, value);
        }

        public int SliderLowOffset
        {
            get => (int)GetValue(SliderLowOffsetProperty);
            set => SetValue(SliderLowOffsetProperty, value);
        }

        public int SliderHighOffset
        {
            get => (int)GetValue(SliderHighOffsetProperty);
            set => SetValue(SliderHighOffsetProperty, value);
        }

        public int SliderStepValue
        {
            get => (int)GetValue(SliderStepValueProperty);
            set => SetValue(SliderStepValueProperty, value);
        }

        public bool Busy
        {
            get => (bool)GetValue(BusyProperty);
            set => SetValue(BusyProperty, value);
        }

        public bool IsVisibleToUser
        {
            get => (bool)GetValue(IsVisibleToUserProperty);
            set => SetValue(IsVisibleToUserProperty, value);
        }
        #endregion Properties

        /// <summary>
        /// Each id is written only while the control's id is still empty, so the first call fixes
        /// them. Code "Temp" gives, for example, "Temp_sliderCaption" and "Temp_sliderBtnAsc", and
        /// later Code changes leave those ids in place. A null value still produces non-empty ids
        /// such as "_sliderCaption".
        /// </summary>
        public void SetAutomationIds(string value)
        {
            if (string.IsNullOrEmpty(sliderTitelLabel.AutomationId))
            {
                sliderTitelLabel.AutomationId = value + "_sliderCaption";
            }

            if (string.IsNullOrEmpty(standardButton.AutomationId))
            {
                standardButton.AutomationId = value + "_sliderBtnDefault";
            }

            if (string.IsNullOrEmpty(decreaseButton.AutomationId))
            {
                decreaseButton.AutomationId = value + "_sliderBtnDesc";
            }

            if (string.IsNullOrEmpty(increaseButton.AutomationId))
            {
                increaseButton.AutomationId = value + "_sliderBtnAsc";
            }

            if (string.IsNullOrEmpty(sliderRuler.AutomationId))
            {
                sliderRuler.AutomationId = value + "_sliderControl";
            }
        }

        /// <summary>
        /// Called by each of the three command properties. UpdateBoundaries runs once right away so
        /// the buttons match the new command's current CanExecute, then again each time the command
        /// raises CanExecuteChanged.
        /// </summary>
        private void SetCommandCanExecuteChangedListener(ICommand command)
        {
            if (command != null)
            {
                UpdateBoundaries();
                command.CanExecuteChanged += (a, e) => this.UpdateBoundaries();
            }
        }

        private readonly Image decreaseButton;
        private readonly Image increaseButton;
        private readonly OBButton standardButton;
        private readonly OBLabel sliderTitelLabel;
        private readonly SKCanvasView sliderRuler;

        /// <summary>
        /// Replaced with a new instance on every paint, so it is null until the first paint has
        /// happened.
        /// </summary>
        private SliderViewCanvas sliderViewCanvas;

        /// <summary>
        /// The -1 start value keeps DetermineScaleFactor polling until a real ratio of at least 1
        /// has been measured.
        /// </summary>
        private float pointsToPixel = -1;

        public SliderView()
        {
            // The fixed height of 200 is what the grid rows below share out: the title row takes
            // what it needs, and the rest is split 1:2 between the button row and the ruler row.
            HeightRequest = 200;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            sliderTitelLabel = new OBLabel
            {
                Type = OBLabel.LabelType.SectionHeader,
                FontSize = 20,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = OBCorporateStandards.GetColorByObColor(OBColor.Dark),
            };
            decreaseButton = new Image
            {
                WidthRequest = 72,
                HeightRequest = 42,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Source = sourceButtonDecreaseEnabled
            };
            increaseButton = new Image
            {
                WidthRequest = 72,
                HeightRequest = 42,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Source = sourceButtonIncreaseEnabled
            };
            // Starts disabled and is enabled only once UpdateBoundaries finds a reset command
            // whose CanExecute returns true.
            standardButton = new OBButton
            {
                IsEnabled = false,
                Text = AppTranslate.Translate("bt_default"),
                HorizontalOptions = LayoutOptions.Start
            };

            sliderRuler = new SKCanvasView
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50
            };
            // Fires whenever the canvas is invalidated through Redraw, and the handler rebuilds
            // the drawing from the current property values.
            sliderRuler.PaintSurface += (sender, args) => SliderRulerPaintSurface(args.Surface);

            // Row 0 holds the title across all columns, row 1 holds the reset button in the wide
            // 5-star column with decrease and increase in the two 1-star columns, and row 2 holds
            // the ruler across all three columns.
            var content = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                            new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
                       },
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)  },
                       }
            };

            content.Children.Add(sliderTitelLabel);
            content.Children.Add(decreaseButton);
            content.Children.Add(increaseButton);
            content.Children.Add(standardButton);
            content.Children.Add(sliderRuler);

            Grid.SetRow(sliderTitelLabel, 0);
            Grid.SetColumn(sliderTitelLabel, 0);
            Grid.SetColumnSpan(sliderTitelLabel, 3);

            Grid.SetRow(decreaseButton, 1);
            Grid.SetColumn(decreaseButton, 1);

            Grid.SetRow(increaseButton, 1);
            Grid.SetColumn(increaseButton, 2);

            Grid.SetRow(standardButton, 1);
            Grid.SetColumn(standardButton, 0);

            Grid.SetRow(sliderRuler, 2);
            Grid.SetColumn(sliderRuler, 0);
            Grid.SetColumnSpan(sliderRuler, 3);

            Content = content;

            // The decrease and increase controls are plain images, so taps reach the handlers only
            // through these recognizers; the images stay tappable even when dimmed, and the
            // handlers check CanExecute themselves.
            var onDecreasedTapGestureRecognizer = new TapGestureRecognizer();
            var onIncreasedTapGestureRecognizer = new TapGestureRecognizer();

            decreaseButton.GestureRecognizers.Add(onDecreasedTapGestureRecognizer);
            increaseButton.GestureRecognizers.Add(onIncreasedTapGestureRecognizer);

            onDecreasedTapGestureRecognizer.Tapped += OnDecreasedTapped;
            onIncreasedTapGestureRecognizer.Tapped += OnIncreasedTapped;

            standardButton.Clicked += OnStandardButtonClicked;

            // Because the method is async void, its first await hands control back and the
            // constructor finishes while polling goes on.
            DetermineScaleFactor();
        }

        /// <summary>
        ///     This solution ensures the scale factor to be there at first painting
        /// </summary>
        private async void DetermineScaleFactor()
        {
            // The stopwatch caps the polling at 5000 ms, so a ruler that never gets laid out
            // cannot keep the loop running indefinitely.
            var sw = new Stopwatch();

            sw.Start();
            while (pointsToPixel < 1)
            {
                await Task.Delay(10);
                // The ratio of canvas pixels to layout width, rounded to three decimals; a
                // 1080-pixel canvas on a view 360 wide gives 3.0. Before layout the ratio is below
                // 1, so the loop keeps waiting in 10 ms steps.
                pointsToPixel = (float)Math.Round(sliderRuler.CanvasSize.Width / sliderRuler.Width, 3);
                // On timeout the method returns without DrawInit or Redraw, leaving pointsToPixel
                // at the last value it computed.
                if (sw.ElapsedMilliseconds > 5000) // max waiting time
                {
                    sw.Stop();
                    return;
                }
            }

            sw.Stop();

            // sliderViewCanvas exists only if a paint has already run, so DrawInit reaches it only
            // then; the following Redraw in any case queues a paint that builds a new canvas with
            // the measured ratio.
            sliderViewCanvas?.DrawInit(pointsToPixel);
            Redraw();
        }

        /// <summary>
        /// The canvas may be missing during a paint, so the method returns early and draws nothing.
        /// </summary>
        private void SliderRulerPaintSurface(SKSurface sf)
        {
            if (sf?.Canvas == null)
            {
                return;
            }

            // Takes a snapshot of the bindable values at paint time, so the drawing always
            // reflects the property values that hold at that moment.
            var sliderValue = new MSlider
            {
                Min = RangeMinValue,
                Max = RangeMaxValue,
                Low = SliderLowOffset,
                Hig = SliderHighOffset,
                Stp = SliderStepValue,
                Act = ActualMarkerOffset,
                MinLabel = MinLabel,
                MaxLabel = MaxLabel
            };

            // The adjusted marker offset is not put into MSlider but is passed to Draw separately.
            sliderViewCanvas = new SliderViewCanvas(sliderValue, pointsToPixel);
            sliderViewCanvas.Draw(sf.Canvas, AdjustedMarkerOffset);
        }

        /// <summary>
        /// The reset button is enabled only when its command exists and CanExecute(null) returns
        /// true. The decrease and increase images follow the same test but only change opacity
        /// between 0.3 and 1.
        /// </summary>
        private void UpdateBoundaries()
        {
            if (ResetButtonClicked == null || !ResetButtonClicked.CanExecute(null))
            {
                standardButton.IsEnabled = false;
            }
            else
            {
                standardButton.IsEnabled = true;
            }

            // A missing command counts as unavailable, so the image is dimmed to 0.3.
            if (DecreaseButtonClicked == null || !DecreaseButtonClicked.CanExecute(null))
            {
                decreaseButton.Source = sourceButtonDecreaseEnabled;
                decreaseButton.Opacity = 0.3;
            }
            else
            {
                decreaseButton.Source = sourceButtonDecreaseEnabled;
                decreaseButton.Opacity = 1;
            }

            if (IncreaseButtonClicked == null || !IncreaseButtonClicked.CanExecute(null))
            {
                increaseButton.Source = sourceButtonIncreaseEnabled;
                increaseButton.Opacity = 0.3;
            }
            else
            {
                increaseButton.Source = sourceButtonIncreaseEnabled;
                increaseButton.Opacity = 1;
            }
        }

        /// <summary>
        /// While Busy is true, the tap is dropped entirely, and the command is executed only if it
        /// exists and CanExecute(null) returns true at the moment of the tap.
        /// </summary>
        private void OnDecreasedTapped(object sender, EventArgs args)
        {
            if (Busy)
            {
                return;
            }

            if (DecreaseButtonClicked?.CanExecute(null) == true)
            {
                DecreaseButtonClicked?.Execute(null);
            }
        }

        /// <summary>
        /// Same Busy and CanExecute gating as the decrease tap, applied to the increase command.
        /// </summary>
        private void OnIncreasedTapped(object sender, EventArgs args)
        {
            if (Busy)
            {
                return;
            }

            if (IncreaseButtonClicked?.CanExecute(null) == true)
            {
                IncreaseButtonClicked?.Execute(null);
            }
        }

        /// <summary>
        /// The reset button is gated twice: IsEnabled set by UpdateBoundaries, and this Busy and
        /// CanExecute check at click time.
        /// </summary>
        private void OnStandardButtonClicked(object sender, EventArgs e)
        {
            if (Busy)
            {
                return;
            }

            if (ResetButtonClicked?.CanExecute(null) == true)
            {
                ResetButtonClicked?.Execute(null);
            }
        }

        /// <summary>
        /// Invalidating only queues a repaint; the drawing itself happens in
        /// SliderRulerPaintSurface.
        /// </summary>
        private void Redraw()
        {
            sliderRuler?.InvalidateSurface();
        }
    } // end class SliderView

    /// <summary>
    /// Plain value holder that SliderRulerPaintSurface fills from the view's properties on every
    /// paint and passes to the SliderViewCanvas constructor.
    /// </summary>
    public class MSlider
    {
        /// <summary>
        /// Filled as follows: Stp from SliderStepValue, Act from ActualMarkerOffset, Min from
        /// RangeMinValue, Low from SliderLowOffset, Max from RangeMaxValue and Hig from
        /// SliderHighOffset.
        /// </summary>
        public int Stp { get; set; }
        public int Act { get; set; }
        public int Min { get; set; }
        public int Low { get; set; }
        public int Max { get; set; }
        public int Hig { get; set; }
        public string MinLabel { get; set; }
        public string MaxLabel { get; set; }
    } // end class MSlider
}
