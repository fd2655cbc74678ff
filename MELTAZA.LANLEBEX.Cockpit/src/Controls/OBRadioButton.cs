/*
 * Draws a custom radio button on a Skia canvas and handles its touches. Unchecked, it shows a
 * green ring; checked, it shows a filled green disc with a white tick. A change to IsChecked
 * reaches HandleIsCheckedChanged through the static callback, and that method redraws the canvas.
 * OnTouchStarted records where a touch began, and OnMoved compares later positions against it to
 * tell vertical scrolling apart from a tap.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using MELTAZA.LANLEBEX.StandardControls;

namespace MELTAZA.LANLEBEX.Cockpit.Controls
{
    public partial class OBRadioButton : TouchView
    {
        public Object Tag { get; set; }
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }

        /// <summary>
        /// This is the propertyChanged callback registered for IsCheckedProperty.
        /// </summary>
        static void OnIsCheckedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as OBRadioButton)?.HandleIsCheckedChanged();
        }

        void HandleIsCheckedChanged()
        {
            contentCanvasView.InvalidateSurface();
        }

        public event EventHandler Clicked;
        public event EventHandler Checked;

        /// <summary>
        /// Set on each touch start and read by OnMoved.
        /// </summary>
        Point startPoint;
        /// <summary>
        /// The circle radius in canvas pixels; the tick coordinates are scaled from it.
        /// </summary>
        private int radius = 30;
        private const double TOUCH_SCROLL_OFFSET = 5;

        public OBRadioButton()
        {
            InitializeComponent();
        }

        public override void OnMoved(int x, int y)
        {
            // Only vertical drift counts. For a start at y=100, a move to y=104 (4 ≤ 5) is
            // ignored, while a move to y=107 (7 > 5) forwards the move and then ends the touch
            // through the base class.
            if (Math.Abs(startPoint.Y - y) > TOUCH_SCROLL_OFFSET)
            {
                base.OnMoved(x, y);
                base.OnTouchEnded(x, y);
            }
        }

        public override void OnTouchStarted(int x, int y)
        {
            startPoint = new Point(x, y);
            base.OnTouchStarted(x, y);
        }

        void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = Color.FromHex("91AD41").ToSKColor(),
                StrokeWidth = 3,
                IsAntialias = true
            };

            // IsChecked is nullable, so null draws the same as false.
            if (this.IsChecked == true)
            {
                paint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = Color.FromHex("91AD41").ToSKColor(),
                    StrokeWidth = 1,
                    IsAntialias = true
                };
            }

            // Each repaint starts from an empty surface, so switching from checked to unchecked
            // leaves no tick behind.
            canvas.Clear();
            canvas.DrawCircle(info.Width / 2f, info.Height / 2f, radius, paint);

            if (this.IsChecked == true)
            {
                var strokePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = Color.White.ToSKColor(),
                    StrokeWidth = 5,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeJoin = SKStrokeJoin.Round,
                    IsAntialias = true
                };

                var path = new SKPath();

                // The three tick points are offsets from the centre. For radius 30 and centre
                // (50,50), they are (32,50), (47,63.5) and (68,38).
                path.MoveTo((float)(0.5 * info.Width) - 0.6f * radius, 0.5f * info.Height);
                path.LineTo((float)(0.5 * info.Width) - 0.1f * radius, 0.5f * info.Height + 0.45f * radius);
                path.LineTo((float)(0.5 * info.Width) + 0.6f * radius, 0.5f * info.Height - 0.4f * radius);

                canvas.DrawPath(path, strokePaint);
            }
        }
    }
}
