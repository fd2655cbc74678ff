using System;
using System.Diagnostics;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBAdvancedSlider : TouchView
    {
        ///
        /// OB Color RGB Standards (XF Color)
        ///
        private static readonly Color oboBlue = OBCorporateStandards.GetColorByObColor(OBColor.Blue);
        private static readonly Color oboGrey = OBCorporateStandards.GetColorByObColor(OBColor.Grey);
        private static readonly Color oboGreyBrown20 = OBCorporateStandards.GetColorByObColor(OBColor.GreyBrown20);
        private static readonly Color oboGreyBrown30 = OBCorporateStandards.GetColorByObColor(OBColor.GreyBrown30);

        ///
        /// OB Color RGB Standards (SK Color)
        ///
        private static readonly SKColor oboBlueSk = oboBlue.ToSKColor();
        /// <summary>
        /// These read the XF colors above, so they must stay below them, because static
        /// initializers run in textual order.
        /// </summary>
        private static readonly SKColor oboGreySk = oboGrey.ToSKColor();
        private static readonly SKColor oboGreyBrown20Sk = oboGreyBrown20.ToSKColor();
        private static readonly SKColor oboGreyBrown30Sk = oboGreyBrown30.ToSKColor();

        /// <summary>
        /// One of the strange effects that happens is that the GestureRecognizer would not be reset even though the Touch had already ended.
        /// Because the OnTouchEnded and Move-Methods are triggered constantly in the NativeTouchView-Class (which holds the GestureRecogniser), the "ExternalTouchIsEnded" still gets triggered with every call of OnTouchEnded/Move
        /// Thats why I implemented this boolean in this class. Now, every call of OnTouchEnded doesnt call the external (OBAdvancedSlider) triggers (only once; note: nevern sure if thats a glitch in code or phone)
        /// </summary>
        private static bool OnTouchEndedInProgress = false;

        /// <summary>
        /// 5 [%]
        /// </summary>
        private const float stepHeightPoints = 5.0f;

        /// <summary>
        /// 15 [%]
        /// </summary>
        private const float heightRangeBarPoints = 15.0f;

        /// <summary>
        /// This is set by the hit test on each touch start and cleared on touch end.
        /// </summary>
        public bool SliderMarkerIsTouched { get; private set; } = false;
        /// <summary>
        /// This is 0 until the pixel ratio is found.
        /// </summary>
        private float OffsetSidePixels { get; set; }

        /// <summary>
        /// Attach this propertyto register its representation value of type string.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create("Title", typeof(string), typeof(OBAdvancedSlider), default(string), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public string Title
        {
            set { SetValue(TitleProperty, value); }
            get { return (string)GetValue(TitleProperty); }
        }

        private readonly OBLabel minValueLabel;
        private readonly OBLabel maxValueLabel;
        private readonly OBLabel minCaptionLabel;
        private readonly OBLabel maxCaptionLabel;
        private readonly BoxView sliderBackground;

        /// <summary>
        /// Attach this propertyto register its representation value of type string.
        /// </summary>
        public static readonly BindableProperty RangeMinCaptionProperty =
            BindableProperty.Create("RangeMinCaption", typeof(string), typeof(OBAdvancedSlider), default(string), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public string RangeMinCaption
        {
            set { SetValue(RangeMinCaptionProperty, value); }
            get { return (string)GetValue(RangeMinCaptionProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type string.
        /// </summary>
        public static readonly BindableProperty RangeMaxCaptionProperty =
            BindableProperty.Create("RangeMaxCaption", typeof(string), typeof(OBAdvancedSlider), default(string), BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public string RangeMaxCaption
        {
            set { SetValue(RangeMaxCaptionProperty, value); }
            get { return (string)GetValue(RangeMaxCaptionProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty RangeMinValueProperty =
            BindableProperty.Create("RangeMinValue", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int RangeMinValue
        {
            set { SetValue(RangeMinValueProperty, value); }
            get { return (int)GetValue(RangeMinValueProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty RangeMaxValueProperty =
            BindableProperty.Create("RangeMaxValue", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int RangeMaxValue
        {
            set { SetValue(RangeMaxValueProperty, value); }
            get { return (int)GetValue(RangeMaxValueProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty AdjustedOffsetProperty =
            BindableProperty.Create("AdjustedOffset", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay, null, null, null, CoerceAdjustedOffset);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int AdjustedOffset
        {
            set { SetValue(AdjustedOffsetProperty, value); }
            get { return (int)GetValue(AdjustedOffsetProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty ActualValueProperty =
            BindableProperty.Create("ActualValue", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay, null, null, null, CoerceActualValues);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int ActualValue
        {
            set { SetValue(ActualValueProperty, value); }
            get { return (int)GetValue(ActualValueProperty); }
        }

        private void CoerceActualSliderOffset()
        {
            // The tolerance is cut where it would cross a range end. Example: actual 3, min 0 and
            // low -5 give -3. Actual 95, max 100 and high 10 give 5. The drawn bar does not use
            // these values; it clamps at the ruler ends on its own.
            if (ActualValue - (Math.Abs(SliderLowOffset)) < RangeMinValue)
            {
                ActualSliderLowOffset = RangeMinValue - ActualValue;
            }
            else
            {
                ActualSliderLowOffset = SliderLowOffset;
            }

            if (ActualValue + SliderHighOffset > RangeMaxValue)
            {
                ActualSliderHighOffset = RangeMaxValue - ActualValue;
            }
            else
            {
                ActualSliderHighOffset = SliderHighOffset;
            }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty SliderLowOffsetProperty =
            BindableProperty.Create("SliderLowOffset", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay, null, null, null, CoerceSliderLowOffset);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int SliderLowOffset
        {
            set { SetValue(SliderLowOffsetProperty, value); }
            get { return (int)GetValue(SliderLowOffsetProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty SliderHighOffsetProperty =
            BindableProperty.Create("SliderHighOffset", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay, null, null, null, CoerceSliderHighOffset);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int SliderHighOffset
        {
            set { SetValue(SliderHighOffsetProperty, value); }
            get { return (int)GetValue(SliderHighOffsetProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty ActualSliderHighOffsetProperty =
            BindableProperty.Create("ActualSliderHighOffset", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int ActualSliderHighOffset
        {
            set { SetValue(ActualSliderHighOffsetProperty, value); }
            get { return (int)GetValue(ActualSliderHighOffsetProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty ActualSliderLowOffsetProperty =
            BindableProperty.Create("ActualSliderLowOffset", typeof(int), typeof(OBAdvancedSlider), 0, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int ActualSliderLowOffset
        {
            set { SetValue(ActualSliderLowOffsetProperty, value); }
            get { return (int)GetValue(ActualSliderLowOffsetProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type int.
        /// </summary>
        public static readonly BindableProperty SliderStepValueProperty =
            BindableProperty.Create("SliderStepValue", typeof(int), typeof(OBAdvancedSlider), 1, BindingMode.OneWay, null, null, null, CoerceSliderStepValue);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int SliderStepValue
        {
            set { SetValue(SliderStepValueProperty, value); }
            get { return (int)GetValue(SliderStepValueProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type bool.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create("IsEnabled", typeof(bool), typeof(OBAdvancedSlider), true, BindingMode.OneWay);


        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public bool IsEnabled
        {
            set { SetValue(IsEnabledProperty, value); }
            get { return (bool)GetValue(IsEnabledProperty); }
        }

        /// <summary>
        /// Attach this propertyto register its representation value of type bool.
        /// </summary>
        public static readonly BindableProperty ShowMinMaxValuesProperty =
            BindableProperty.Create("ShowMinMaxValues", typeof(bool), typeof(OBAdvancedSlider), true, BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public bool ShowMinMaxValues
        {
            set { SetValue(ShowMinMaxValuesProperty, value); }
            get { return (bool)GetValue(ShowMinMaxValuesProperty); }
        }

        /// <summary>
        /// Gets or sets whether tick marks are drawn for each step.
        /// </summary>
        public bool ShowSteps { get; set; } = false;

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public string ActualValueUnit { get; set; }

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public bool ShowSliderValue { get; set; } = false;

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public bool ShowMinMaxTicks { get; set; } = false;

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int SliderRulerWidth { get; set; } = 1;

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public int SliderRulerTicksWidth { get; set; } = 1;

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public float SliderMarkerSize { get; set; } = 20.0F;

        /// <summary>
        /// Gets or sets the value of the bindable property.
        /// </summary>
        /// <value>The value of the property.</value>
        public SKColor SliderMarkerSkColor { get; set; } = oboBlueSk;

        private readonly OBLabel sliderTitelLabel;

        ///
        /// The Canvas on which the sliders will be drawn
        ///
        private readonly SKCanvasView sliderRulerAndActualRangeBar;

        ///
        /// Paint attributes for the required slider elements
        ///
        private SKPaint paintSliderDefault;
        private SKPaint paintActualMarker;
        private SKPaint paintSliderRulerNotFilled;
        private SKPaint paintSliderRulerFilled;

        /// <summary>
        /// The actual value [int]
        /// </summary>
        private int actualMarkerValue;

        /// <summary>
        /// Ruler position on the Canvas [float]
        /// </summary>
        private float restCanvasOffsetY;

        /// <summary>
        /// Ratio relating seen points to device pixel [float]
        /// </summary>
        private float pixelToPoints;

        /// <summary>
        /// /radius of the slider required value marker
        /// </summary>
        private float markerRadiusPixels;

        /// <summary>
        /// Touch Point value in pixels relative to canvas on X-Axis
        /// </summary>
        private float sliderMarkerPositionX;

        /// <summary>
        /// Enables or disables the display of the area around the required value; based on SliderLow/High-Offset
        /// </summary>
        private bool sliderRangeBarIsEnabled;
        private SKPaint paintSliderRangeBar;
        private SKPaint paintSliderLabelCenter;
        private SKPaint paintDefaultValueLabel;
        private SKPaint paintActualMarkerLabel;

        /// <summary>
        /// The touch span factor to fully define the MarkerTouchRadius
        /// </summary>
        // 1 = not inclusive markeradius
        // 2 = inclusive markeradius
        public int touchSpanFactor { get; set; } = 2;

        /// <summary>
        /// Instantiates a new instance of OBAdvancedSlider
        /// </summary>
        public OBAdvancedSlider()
        {
            HeightRequest = 200.0;
            BackgroundColor = Color.White;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.FillAndExpand;


            float labelShiftX = 20f * pixelToPoints;
            float labelShiftY = 8.0f * pixelToPoints;

            var labelStyle = new Style(typeof(OBLabel))
            {
                Setters = {
                    new Setter() { Property = OBLabel.HeightRequestProperty, Value = 40 },
                    new Setter() { Property = OBLabel.TextColorProperty, Value = oboGrey },
                    new Setter() { Property = OBLabel.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter() { Property = OBLabel.TypeProperty, Value = OBLabel.LabelType.Standard },
                    new Setter() { Property = OBLabel.LineBreakModeProperty, Value = LineBreakMode.WordWrap },
                }
            };

            Resources = new ResourceDictionary { { "sliderLabelStyle", labelStyle } };

            //instantiate slider labels
            sliderTitelLabel = new OBLabel()
            {
                HeightRequest = 50.0,
                TextColor = oboGrey,
                Margin = new Thickness(0.0, 13.0, 0.0, 0.0),
                Type = OBLabel.LabelType.SubHeadline,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };

            minValueLabel = new OBLabel()
            {
                WidthRequest = 50.0,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TranslationY = labelShiftY, //temp until the sizes work out
                TranslationX = -labelShiftX,
                Style = (Style)Resources["sliderLabelStyle"]
            };

            minCaptionLabel = new OBLabel()
            {
                WidthRequest = 200.0,
                Margin = new Thickness(0.0, 0.0, 0.0, 15.0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End,
                TranslationX = -labelShiftX,
                Style = (Style)Resources["sliderLabelStyle"]
            };

            maxValueLabel = new OBLabel()
            {
                WidthRequest = 50.0,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                TranslationY = labelShiftY, //temp until the sizes work out
                TranslationX = labelShiftX,
                Style = (Style)Resources["sliderLabelStyle"]
            };

            maxCaptionLabel = new OBLabel()
            {
                WidthRequest = 200.0,
                Margin = new Thickness(0, 0, 0, 15),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.End,
                TranslationX = labelShiftX,
                Style = (Style)Resources["sliderLabelStyle"]
            };

            //Instantiate the covering boxview for included and excluded views. - TEMPORARY
            sliderBackground = new BoxView()
            {
                IsVisible = false,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.7
            };

            //Instantiate the slider-Canvas here
            sliderRulerAndActualRangeBar = new SKCanvasView
            {
                AutomationId = "sliderBody"
            };

            // Every invalidation repaints through this handler.
            sliderRulerAndActualRangeBar.PaintSurface += (sender, args) =>
            {
                OnPaintingSliderSurface(args.Surface);
            };

            //Add everything to the grid
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0.0,
                ColumnSpacing = 0.0,
                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // All children share cell 0,0 and stack in add order. The canvas is at the bottom, and
            // sliderBackground is added last so it covers everything when disabled.
            grid.Children.Add(sliderRulerAndActualRangeBar, 0, 0);
            grid.Children.Add(sliderTitelLabel, 0, 0);
            grid.Children.Add(minValueLabel, 0, 0);
            grid.Children.Add(minCaptionLabel, 0, 0);
            grid.Children.Add(maxValueLabel, 0, 0);
            grid.Children.Add(maxCaptionLabel, 0, 0);
            grid.Children.Add(sliderBackground, 0, 0);

            Content = grid;

            // This starts polling for the pixel ratio. The constructor does not wait, so paints
            // and the side margin appear later.
            InitializePixelToPointRatio();
        }

        private async void InitializePixelToPointRatio()
        {
            await InitializePixelToPointRatioTask();
        }

        private async Task InitializePixelToPointRatioTask()
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // Before layout, CanvasSize or Width is not yet usable, so the ratio stays at or below
            // 0.5. The loop polls every 10 ms until a real ratio appears.
            while (pixelToPoints <= 0.5)
            {
                await Task.Delay(10);
                // This is rounded to three decimals. Example: 1080 / 360 gives 3.000.
                pixelToPoints = (float)Math.Round(sliderRulerAndActualRangeBar.CanvasSize.Width / sliderRulerAndActualRangeBar.Width, 3);

                // On timeout the method returns without creating paints or the side offset, and
                // polls again on the next size change of the canvas.
                if (stopWatch.ElapsedMilliseconds > 5000) //5 second timeout
                {
                    stopWatch.Stop();
                    sliderRulerAndActualRangeBar.SizeChanged += OnCanvasSizeChangedRetry;
                    return;
                }
            }
            stopWatch.Stop();

            // Paints read SliderMarkerSkColor and the ruler widths only here. Changes to them
            // after this point are not drawn.
            InitializePaint();

            // This is the side margin in canvas pixels, 1.5 times the marker radius, so the circle
            // stays inside the canvas at both ends. Example: 1.5 * 20 * 3 = 90 px. It is computed
            // once, so a later change to SliderMarkerSize does not move it.
            OffsetSidePixels = Convert.ToSingle(1.5 * SliderMarkerSize * pixelToPoints);

            RedrawSlider();
        }

        private void OnCanvasSizeChangedRetry(object sender, EventArgs e)
        {
            sliderRulerAndActualRangeBar.SizeChanged -= OnCanvasSizeChangedRetry;
            InitializePixelToPointRatio();
        }

        /// <summary>
        /// Event which is raised when the touch-gesture has ended
        /// </summary>
        public event EventHandler TouchEnded;

        /// <summary>
        /// Event which is raised when the touch-gesture has started
        /// </summary>
        public event EventHandler TouchStarted;

        /// <summary>
        /// Delegate which provides the scope for the event of painting the slider
        /// </summary>
        public delegate void PaintedEventHandler(object sender, PaintedEventArgs e);

        /// <summary>
        /// Event which is raised when the slider is painted the slider
        /// </summary>
        public event PaintedEventHandler Painted;

        /// <summary>
        /// Protected declaration of event in the sense of Microsoft C# Provider
        /// </summary>
        /// <param name="e">Event args</param>
        protected virtual void OnPainted(PaintedEventArgs e)
        {
            Painted?.Invoke(this, e);
        }

        /// <summary>
        /// EventArgs for the Painted event
        /// </summary>
        public class PaintedEventArgs : EventArgs
        {
            private readonly int actualValue;

            public PaintedEventArgs(int actualValue)
            {
                this.actualValue = actualValue;
            }

            public int ActualValue
            {
                get { return actualValue; }
            }
        }

        /// <summary>
        /// Call this method to update the OBAdvancedSlider to display actual values;
        /// Trigger this when your View binds to new property values or just changed the values in the actual slider
        /// </summary>
        public void RedrawSlider()
        {
            if (!Equals(actualMarkerValue, ActualValue))
            {
                actualMarkerValue = ActualValue;
            }
            // This syncs the dragged value back to ActualValue, dropping any uncommitted drag
            // position.
            sliderMarkerPositionX = OffsetSidePixels + ConvertToPixels(ActualValue - RangeMinValue);
            sliderRulerAndActualRangeBar?.InvalidateSurface();
        }


        /// <summary>
        /// Inside:
        /// {
        /// Base Implementation initializes the Touch Events
        /// Custom Implementation initializes the Main App, disables Gesture Detection (Menu), triggers if Slider was touched
        /// }
        /// Slider marker will be marked touched if it is enabled and the touch lies within the 2-times-marker radius range
        /// Returns the external TouchStarted EventHandler from Listeners
        /// </summary>
        /// <param name="x">X-Position of the touch relative to the View</param>
        /// <param name="y">Y-Position of the touch relative to the View</param>
        public override void OnTouchStarted(int x, int y)
        {
            // This call also stores the result in SliderMarkerIsTouched, which gates OnMoved and
            // OnTouchEnded.
            var sliderIsTouched = OnSliderMarkerTouched(x, y);
            if (!sliderIsTouched)
                return;

            // The base touch handling runs only for touches that hit the marker. Other touches are
            // ignored completely.
            base.OnTouchStarted(x, y);
            OnTouchEndedInProgress = false; //reset
            ((MasterDetailPage)Application.Current.MainPage).IsGestureEnabled = false;    //disable sidemenu gesture
            // MainPage must be a MasterDetailPage, or the cast above throws. TouchStarted is
            // raised only on a marker hit.
            TouchStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Inside:
        /// {
        /// Base Implementation initializes the end of the Touch Events
        /// Custom Implementation sets the actual value to the displayed value of the slider, re-enables Gesture Detection (Menu), triggers if Slider was released within range
        /// }
        /// marker must have been touched for this override to become valid
        /// Returns the external TouchEnded EventHandler from Listeners
        /// </summary>
        /// <param name="x">X-Position of the touch relative to the View</param>
        /// <param name="y">Y-Position of the touch relative to the View</param>
        public override void OnTouchEnded(int x, int y)
        {
            ((MasterDetailPage)Application.Current.MainPage).IsGestureEnabled = true;     //enable sidemenu gesture
            // The side-menu gesture above is re-enabled even when the touch did not start on the
            // marker.
            if (!SliderMarkerIsTouched)
                return;

            SliderMarkerIsTouched = false;
            base.OnTouchEnded(x, y);

            // The dragged value is committed here. It then passes through the ActualValue
            // coercion, and the property change redraws the slider.
            ActualValue = actualMarkerValue;
            var touchEnded = TouchEnded;
            if (touchEnded != null)
            {
                touchEnded(this, EventArgs.Empty);
                // The flag is set only when a TouchEnded subscriber exists. Without one, Painted
                // keeps reporting the marker value.
                OnTouchEndedInProgress = true;
            }
        }

        ///<summary>
        /// Inside: Adjusts the displayed value of the slider according to the new touch
        /// the marker should have been touched for this method to be valid
        ///</summary>
        /// <param name="x">X Position of the Touch Relative to the View</param>
        /// <param name="y">Y Position of the Touch Relative to the View</param>
        public override void OnMoved(int x, int y)
        {
            if (!SliderMarkerIsTouched)
                return;

            base.OnMoved(x, y);

            // Any drag clears the adjusted offset. Its property change triggers a redraw, which
            // hides the default-value mark.
            if (AdjustedOffset != 0)
                AdjustedOffset = 0;

            //if the touch happened on the slider-area, pass the touch to the slider
            if (x <= sliderRulerAndActualRangeBar.TranslationX || x >= sliderRulerAndActualRangeBar.Width + sliderRulerAndActualRangeBar.TranslationX)
                return;

            int xInt = x - (int)sliderRulerAndActualRangeBar.TranslationX;

            // The view-unit X is converted to canvas pixels with the same ratio the canvas uses.
            double touchX = xInt * sliderRulerAndActualRangeBar.CanvasSize.Width / sliderRulerAndActualRangeBar.Width;

            // This is the number of steps between min and max, using the absolute difference.
            // Example: a range of 0..100 with step 10 gives 10.
            int numberSteps = Math.Abs(RangeMaxValue - RangeMinValue) / SliderStepValue;

            // This is the spacing of the steps in canvas pixels across the ruler, with both side
            // margins excluded. Example: 1080 - 2 * 90 = 900 px over 10 steps gives 90 px.
            float stepPixelDistance = (sliderRulerAndActualRangeBar.CanvasSize.Width - 2.0f * OffsetSidePixels) / numberSteps;

            // tests whether the touch falls within the step distance range
            // if the test yields true, set marker to touched, move it to the next step value
            for (int i = 0; i <= numberSteps; ++i)
            {
                float posStep = OffsetSidePixels + (i * stepPixelDistance);
                // A touch snaps to the step whose position is less than half a step away. Example:
                // with margin 90 and spacing 90, a touch at 500 px matches step 5 at 540 px (40 <
                // 45), giving the value 50.
                if (Math.Abs(posStep - touchX) < stepPixelDistance * 0.5f)
                {
                    // The canvas is redrawn only when the snapped step differs from the current
                    // one, not on every move event.
                    if (Math.Abs(sliderMarkerPositionX - posStep) > 0.01)
                    {
                        sliderMarkerPositionX = posStep;
                        // The dragged value is kept apart from ActualValue until the touch ends.
                        actualMarkerValue = RangeMinValue + (i * SliderStepValue);

                        sliderRulerAndActualRangeBar.InvalidateSurface();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the default OnPropertyChanged method.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TitleProperty.PropertyName)
            {
                sliderTitelLabel.Text = Title;
            }
            else if (propertyName == RangeMinCaptionProperty.PropertyName)
            {
                minCaptionLabel.Text = RangeMinCaption;
            }
            else if (propertyName == RangeMaxCaptionProperty.PropertyName)
            {
                maxCaptionLabel.Text = RangeMaxCaption;
            }
            else if (propertyName == ShowMinMaxValuesProperty.PropertyName)
            {
                // The min and max value labels are hidden together.
                if (ShowMinMaxValues)
                {
                    maxValueLabel.IsVisible = true;
                    minValueLabel.IsVisible = true;
                }
                else
                {
                    maxValueLabel.IsVisible = false;
                    minValueLabel.IsVisible = false;
                }
            }
            else if (propertyName == RangeMinValueProperty.PropertyName)
            {
                // The min and max labels show the raw range ends as text.
                minValueLabel.Text = RangeMinValue.ToString();
            }
            else if (propertyName == RangeMaxValueProperty.PropertyName)
            {
                maxValueLabel.Text = RangeMaxValue.ToString();
            }

            else if (propertyName == SliderLowOffsetProperty.PropertyName || propertyName == SliderHighOffsetProperty.PropertyName)
            {
                // The tolerances are clamped again against the current value. This also enables
                // the range bar.
                CoerceActualSliderOffset();
                sliderRangeBarIsEnabled = true;
            }
            else if (propertyName == IsEnabledProperty.PropertyName)
            {
                // When disabled, a translucent white box covers the control, and the hit test
                // rejects touches.
                sliderBackground.IsVisible = !IsEnabled;
            }
            else if (propertyName == ActualValueProperty.PropertyName)
            {
                // A value change recomputes the clamped tolerances before redrawing.
                CoerceActualSliderOffset();
                RedrawSlider();
            }
            else if (propertyName == AdjustedOffsetProperty.PropertyName)
            {
                // Redrawing shows or hides the default-value mark for the new offset.
                RedrawSlider();
            }
        }

        /// <summary>
        /// Initializes all paint objects and actual marker value.
        /// </summary>
        private void InitializePaint()
        {
            // This guard keeps the paints unset when the ratio never became valid.
            if (pixelToPoints <= 0.5)
                return;

            paintSliderDefault = new SKPaint
            {
                Color = oboGreySk,
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                StrokeWidth = SliderRulerTicksWidth * pixelToPoints
            };

            paintActualMarker = new SKPaint
            {
                IsStroke = false,
                IsAntialias = true,
                Color = SliderMarkerSkColor
            };

            paintSliderRulerFilled = new SKPaint()
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = oboBlueSk,
                StrokeWidth = SliderRulerWidth * pixelToPoints
            };

            paintSliderRulerNotFilled = new SKPaint()
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = oboGreyBrown30Sk,
                StrokeWidth = SliderRulerWidth * pixelToPoints
            };

            paintSliderRangeBar = new SKPaint()
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = oboGreyBrown20Sk
            };

            paintSliderLabelCenter = new SKPaint
            {
                IsStroke = false,
                TextSize = OBCorporateStandards.DefaultLabelFontSize * pixelToPoints,
                IsAntialias = true,
                Color = oboGreySk,
                Typeface = SKTypeface.FromFamilyName("Arial"),
                TextAlign = SKTextAlign.Center
            };

            paintDefaultValueLabel = new SKPaint
            {
                IsStroke = false,
                TextSize = OBCorporateStandards.DefaultLabelFontSize * pixelToPoints,
                IsAntialias = true,
                Color = oboGreyBrown30Sk,
                Typeface = SKTypeface.FromFamilyName("Arial"),
                TextAlign = SKTextAlign.Center
            };

            paintActualMarkerLabel = new SKPaint
            {
                IsStroke = false,
                TextSize = OBCorporateStandards.DefaultLabelFontSize * pixelToPoints,
                FakeBoldText = true,
                IsAntialias = true,
                Color = oboBlueSk,
                Typeface = SKTypeface.FromFamilyName("Arial"),
                TextAlign = SKTextAlign.Center
            };

            if (!Equals(actualMarkerValue, ActualValue))
            {
                actualMarkerValue = ActualValue;
            }
        }

        /// <summary>
        /// Paints the slider based on the defined settings of this class.
        /// This method should be invoked every time a settings changes or required value changes.
        /// </summary>
        /// <param name="sf">The surface on which the slider will be drawn.</param>
        private void OnPaintingSliderSurface(SKSurface sf)
        {
            // Until the ratio is known, the paints are still null, so painting is skipped.
            if (pixelToPoints <= 0.5)
                return;

            if (sf?.Canvas == null)
                return;

            var canvas = sf.Canvas;
            // The whole canvas is cleared each paint because every element is redrawn from state.
            canvas.Clear(SKColors.White);

            int rangeOfRequiredValueMax = RangeMaxValue;
            int rangeOfRequiredValueMin = RangeMinValue;
            int adjustedOffset = AdjustedOffset;
            int stepSize = SliderStepValue;

            // The marker is drawn from the dragged value, not ActualValue, so the marker follows
            // the finger before the value is committed.
            sliderMarkerPositionX = OffsetSidePixels + ConvertToPixels(actualMarkerValue - RangeMinValue);

            markerRadiusPixels = SliderMarkerSize * pixelToPoints;

            // The ruler sits at 65% of the canvas height. The remaining 35% below it is kept for
            // the hit test.
            float canvasOffsetY = Convert.ToSingle(0.65 * canvas.DeviceClipBounds.Height);
            restCanvasOffsetY = Convert.ToSingle(0.35 * canvas.DeviceClipBounds.Height);

            // Half the marker radius, so the min and max ticks are one radius long in total.
            float intervallDeviceHalfWidth = Convert.ToSingle((0.5 * markerRadiusPixels));

            float stepHeight = stepHeightPoints * pixelToPoints;

            float canvasDeviceLength = canvas.DeviceClipBounds.Width - 2.0f * OffsetSidePixels;

            // Labels stack upward from the ruler. The value label sits 5 pt above the marker, and
            // the default-value line reaches one text line plus 8 pt higher.
            float showSliderValueHeight = markerRadiusPixels + 5.0f * pixelToPoints;
            float showDefaultValueHeight = showSliderValueHeight + paintSliderLabelCenter.TextSize + 8.0f * pixelToPoints;

            float bottomOffset = showDefaultValueHeight + 5.0f * pixelToPoints;
            float offsetBottomY = bottomOffset;

            //draw the slider ruler which represents the range of the required value
            if (SliderRulerWidth <= 1)
            {
                canvas.DrawLine(OffsetSidePixels, canvasOffsetY, canvas.DeviceClipBounds.Width - OffsetSidePixels, canvasOffsetY, paintSliderDefault);
            }
            else
            {
                canvas.DrawLine(OffsetSidePixels, canvasOffsetY, sliderMarkerPositionX, canvasOffsetY, paintSliderRulerFilled);
                canvas.DrawLine(sliderMarkerPositionX, canvasOffsetY, canvas.DeviceClipBounds.Width - OffsetSidePixels, canvasOffsetY, paintSliderRulerNotFilled);
            }

            if (ShowMinMaxTicks)
            {
                //draw min and max tick marks
                canvas.DrawLine(OffsetSidePixels, canvasOffsetY - intervallDeviceHalfWidth, OffsetSidePixels, canvasOffsetY + intervallDeviceHalfWidth, paintSliderDefault);

                canvas.DrawLine(OffsetSidePixels + canvasDeviceLength, canvasOffsetY - intervallDeviceHalfWidth, OffsetSidePixels + canvasDeviceLength, canvasOffsetY + intervallDeviceHalfWidth, paintSliderDefault);
            }

            //draw tick marks for each step in the class defined range
            if (ShowSteps)
            {
                // This is the interval count, range / step. Example: 100 / 10 gives 10 intervals.
                var numberIntervalls = (int)Math.Round((double)(rangeOfRequiredValueMax - rangeOfRequiredValueMin) / stepSize);
                float distanceIntervalDevice = (canvas.DeviceClipBounds.Width - 2.0f * OffsetSidePixels) / numberIntervalls;
                // Ticks are drawn only at the inner steps, from 1 to count-1. The two ends are
                // left to the min and max ticks.
                for (int i = 1; i < numberIntervalls; i++)
                {
                    canvas.DrawLine(OffsetSidePixels + i * distanceIntervalDevice, canvasOffsetY - stepHeight, OffsetSidePixels + i * distanceIntervalDevice, canvasOffsetY + stepHeight, paintSliderDefault);
                }
            }

            //draw the mark for the set maximum low and high offsets if allowed to be visualized for the actual value
            string label;
            // This turns on with the first change of either tolerance and is never turned off.
            if (sliderRangeBarIsEnabled)
            {
                // The raw tolerances are used, not the coerced Actual ones. The low one is
                // non-positive, hence Abs.
                float devOffsetLow = ConvertToPixels(Math.Abs(SliderLowOffset));
                float devOffsetHigh = ConvertToPixels(SliderHighOffset);

                float barHeight = heightRangeBarPoints * pixelToPoints;

                // The bar is clamped to the ruler ends so it never runs into the side margins.
                float left = Math.Max(OffsetSidePixels, (sliderMarkerPositionX - devOffsetLow));
                float right = Math.Min(sliderMarkerPositionX + devOffsetHigh, canvasDeviceLength + OffsetSidePixels);
                canvas.DrawRoundRect(SKRect.Create(left, canvasOffsetY - barHeight * 0.5f, right - left, barHeight), 5.0f, 5.0f, paintSliderRangeBar);

                //Draw Default Value on RangeMarker
                if (adjustedOffset != 0)
                {
                    // The default value is the marker value plus the adjusted offset. It is drawn
                    // only while the offset is nonzero.
                    float defaultOffset = OffsetSidePixels + ConvertToPixels(actualMarkerValue + adjustedOffset - rangeOfRequiredValueMin);
                    if (ShowSliderValue)
                    {
                        canvas.DrawLine(defaultOffset, canvasOffsetY, defaultOffset, canvasOffsetY - showDefaultValueHeight, paintDefaultValueLabel);
                        canvas.DrawText((actualMarkerValue + adjustedOffset).ToString(), defaultOffset, canvasOffsetY - bottomOffset, paintDefaultValueLabel);
                    }

                    // When a default-value mark exists, the actual-value label is lifted by
                    // another text line plus 2 pt so the two labels do not overlap.
                    offsetBottomY = bottomOffset + paintDefaultValueLabel.TextSize + 2.0f * pixelToPoints;
                }
            }

            //draw the slider marker
            canvas.DrawCircle(sliderMarkerPositionX, canvasOffsetY, markerRadiusPixels, paintActualMarker);

            // Painted fires on every paint, before the value label is drawn.
            var painted = Painted;
            // After a touch end that had a TouchEnded subscriber, Painted reports 0 instead of the
            // marker value. This lasts until the next accepted touch start clears the flag.
            PaintedEventArgs paintedEventArgs = OnTouchEndedInProgress ? new PaintedEventArgs(0) : new PaintedEventArgs(actualMarkerValue);
            painted?.Invoke(this, paintedEventArgs);

            //Draw actual Value
            if (ShowSliderValue)
            {
                // The unit is appended after a space only when it has visible text.
                label = string.IsNullOrWhiteSpace(ActualValueUnit) ? actualMarkerValue.ToString() : actualMarkerValue.ToString() + " " + ActualValueUnit;
                canvas.DrawText(label, sliderMarkerPositionX, canvasOffsetY - offsetBottomY, paintActualMarkerLabel);
            }
        }

        /// <summary>
        /// Indicates if the slider marker was touched; true if the touch was within the correct periphery
        /// </summary>
        /// <param name="x">X Position of the Touch Relative to the View</param>
        /// <param name="y">Y Position of the Touch Relative to the View</param>
        /// <returns>
        /// Return:
        ///
        /// False if the OBAdvancedSlider is disabled
        ///
        /// True or False dependent on the Touch X and Y Value's distance towards the MarkerRadius touchSpanFactor
        /// </returns>
        private bool OnSliderMarkerTouched(int x, int y)
        {
            // The hit area is a square of half-side touchSpanFactor times the marker radius.
            // Example: a marker size of 20 at a ratio of 3 gives a radius of 60 px, and a factor
            // of 2 gives ±120 px. Before the first paint markerRadiusPixels is 0, so dY is 0 as
            // well.
            float dY = touchSpanFactor * markerRadiusPixels;
            // The marker position is in canvas pixels, so the touch is scaled by pixelToPoints
            // before comparing. The ruler's Y is rebuilt as the full height in pixels minus the
            // 35% strip kept below it. Example: HeightRequest 200 at a ratio of 3 gives 600 - 210
            // = 390, which is 0.65 of 600. This holds only while the canvas height equals
            // HeightRequest times the ratio.
            SliderMarkerIsTouched = IsEnabled && Math.Abs(x * pixelToPoints - sliderMarkerPositionX) <= dY && Math.Abs(y * pixelToPoints - ((HeightRequest * pixelToPoints) - restCanvasOffsetY)) <= dY;
            return SliderMarkerIsTouched;
        }

        /// <summary>
        /// Coerce handler for the ActualValue property.
        /// Ensures that the ActualValue does always lie within the range values.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="value">The values</param>
        private static object CoerceActualValues(BindableObject bindable, object value)
        {
            // The value is clamped against the current range only. A later change of RangeMin or
            // RangeMax does not re-clamp it, and with both still at their default of 0, every
            // value becomes 0. Set the range before ActualValue.
            int actual = (int)value;
            var slider = (OBAdvancedSlider)bindable;
            int min = slider.RangeMinValue;
            int max = slider.RangeMaxValue;

            if (actual <= min)
            {
                actual = min;
            }
            else if (actual >= max)
            {
                actual = max;
            }
            return actual;
        }

        /// <summary>
        /// Coerce handler for the AdjustedOffset property.
        /// Ensures that the AdjustedOffset does always sum up with ActualValue inside the range values.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="value">The values</param>
        private static object CoerceAdjustedOffset(BindableObject bindable, object value)
        {
            int offset = (int)value;
            var slider = (OBAdvancedSlider)bindable;
            int actual = slider.ActualValue;
            int min = slider.RangeMinValue;
            int max = slider.RangeMaxValue;

            // The offset is trimmed so that ActualValue plus the offset stays in range. Example:
            // actual 90, max 100 and offset 20 give 10.
            if ((actual + offset) < min)
            {
                offset = min - actual;
            }
            else if ((actual + offset) > max)
            {
                offset = max - actual;
            }

            return offset;
        }

        /// <summary>
        /// Coerce handler for the SliderLowOffset property.
        /// Ensures that the SliderLowOffset is non-positive.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="value">The values</param>
        private static object CoerceSliderLowOffset(BindableObject bindable, object value)
        {
            var range = (int)value;
            // The low tolerance is held as a non-positive number. Positive input becomes 0.
            if (range > 0)
            {
                range = 0;
            }

            return range;
        }

        /// <summary>
        /// Coerce handler for the SliderHighOffset property.
        /// Ensures that the SliderHighOffset is non-negative.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="value">The values</param>
        private static object CoerceSliderHighOffset(BindableObject bindable, object value)
        {
            var range = (int)value;
            // Negative input for the high tolerance becomes 0.
            if (range < 0)
            {
                range = 0;
            }

            return range;
        }

        /// <summary>
        /// Coerce handler for the SliderStepValue property.
        /// Ensures that the SliderStepValue is non-negative.
        /// </summary>
        /// <param name="bindable">The bindable object.</param>
        /// <param name="value">The values</param>
        private static object CoerceSliderStepValue(BindableObject bindable, object value)
        {
            var steps = (int)value;

            // Zero and negative steps are both stored as 1.
            return steps <= 0 ? 1 : steps;
        }

        /// <summary>
        /// Converts the input value to device pixel.
        /// Is used to display exact value at the corresponding slider by moving a slider marker.
        /// </summary>
        /// <param name="valueIn">The value to be converted to pixel.</param>
        private float ConvertToPixels(int valueIn)
        {
            // This maps value units to pixels across the ruler without its margins. Example: 900
            // px usable over a range of 100 maps 50 to 450 px. CanvasSize is 0 before the first
            // layout, so the result is 0 until then.
            return (sliderRulerAndActualRangeBar.CanvasSize.Width - 2.0f * OffsetSidePixels) * valueIn / (RangeMaxValue - RangeMinValue);
        }
    }
}
