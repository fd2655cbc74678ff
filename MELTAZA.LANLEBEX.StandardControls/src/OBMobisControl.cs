/*
 * Draws a mobility grade and a weight class as two SVG layers on one SkiaSharp canvas and lets the
 * user set both by touch. Ten pictures are loaded from embedded resources at construction. The
 * change callbacks of the two bindable properties pick one picture per layer, and each picture
 * setter redraws the canvas. Painting scales both layers by one factor and records what share of
 * the view the picture covers. The touch handlers use those shares to split the covered area into
 * a top row of four grade zones and a bottom row of four weight zones.
 */
using System;
using System.IO;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class OBMobisControl : TouchView
    {
        public static readonly BindableProperty MobilityGradeProperty = BindableProperty.Create("MobilityGrade", typeof(MobilityGrade), typeof(OBMobisControl), MobilityGrade.None, propertyChanged:MobilityGrade_PropertyChanged);


        
        /// <summary>
        /// This runs only when the value actually changes. A value outside the five cases leaves
        /// GradeSvg as it was.
        /// </summary>
        private static void MobilityGrade_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (OBMobisControl)bindable;

            var value = (MobilityGrade)newValue;

            switch (value)
            {
                case MobilityGrade.None:
                    control.GradeSvg = control.mobisEmptyGradeSvg;
                    break;
                case MobilityGrade.One:
                    control.GradeSvg = control.mobisGradeOneSvg;
                    break;
                case MobilityGrade.Two:
                    control.GradeSvg = control.mobisGradeTwoSvg;
                    break;
                case MobilityGrade.Three:
                    control.GradeSvg = control.mobisGradeThreeSvg;
                    break;
                case MobilityGrade.Four:
                    control.GradeSvg = control.mobisGradeFourSvg;
                    break;
            }
        }

        public MobilityGrade MobilityGrade
        {
            get => (MobilityGrade)GetValue(MobilityGradeProperty);
            set => SetValue(MobilityGradeProperty, value);
        }

        public static readonly BindableProperty WeightClassProperty = BindableProperty.Create("WeightClass", typeof(WeightClass), typeof(OBMobisControl), WeightClass.None, propertyChanged:WeightClass_PropertyChanged);

        private static void WeightClass_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (OBMobisControl)bindable;

            var value = (WeightClass)newValue;

            switch (value)
            {
                case WeightClass.None:
                    control.WeightSvg = control.mobisEmptyWeightSvg;
                    break;
                case WeightClass.Below75:
                    control.WeightSvg = control.mobisWeight75Svg;
                    break;
                case WeightClass.Below100:
                    control.WeightSvg = control.mobisWeight100Svg;
                    break;
                case WeightClass.Below125:
                    control.WeightSvg = control.mobisWeight125Svg;
                    break;
                case WeightClass.Above125:
                    // Above125 shows the picture loaded from mobis_weight_150.svg.
                    control.WeightSvg = control.mobisWeight150Svg;
                    break;
            }
        }

        public WeightClass WeightClass
        {
            get => (WeightClass)GetValue(WeightClassProperty);
            set => SetValue(WeightClassProperty, value);
        }

        private SKSvg gradeSvg;

        private SKSvg GradeSvg
        {
            get => gradeSvg;
            set
            {
                // Reference comparison: assigning the picture already shown skips the redraw. The
                // setter needs canvas to exist, so the constructor creates it first.
                if(gradeSvg == value)
                    return;
                
                gradeSvg = value;
                canvas.InvalidateSurface();
            }
        }

        private SKSvg weightSvg;

        private SKSvg WeightSvg
        {
            get => weightSvg;
            set
            {
                if(weightSvg == value)
                    return;
                
                weightSvg = value;
                canvas.InvalidateSurface();
            }
        }

        private SKCanvasView canvas;

        /// <summary>
        /// Filled once by LoadImages. The properties only swap references among these fields, so no
        /// SVG is parsed after construction.
        /// </summary>
        private readonly SKSvg mobisEmptyGradeSvg = new SKSvg();
        private readonly SKSvg mobisGradeOneSvg = new SKSvg();
        private readonly SKSvg mobisGradeTwoSvg = new SKSvg();
        private readonly SKSvg mobisGradeThreeSvg = new SKSvg();
        private readonly SKSvg mobisGradeFourSvg = new SKSvg();
        
        private readonly SKSvg mobisEmptyWeightSvg = new SKSvg();
        private readonly SKSvg mobisWeight75Svg = new SKSvg();
        private readonly SKSvg mobisWeight100Svg = new SKSvg();
        private readonly SKSvg mobisWeight125Svg = new SKSvg();
        private readonly SKSvg mobisWeight150Svg = new SKSvg();

        /// <summary>
        /// The share, 0 to 1, of the view's width and height that the drawn picture covers. Both
        /// stay 0 until the first paint sets them, and the touch zone maths divides by them.
        /// </summary>
        private double coveredWidthByImage = 0;
        private double coveredHeightByImage = 0;
        
        public OBMobisControl()
        {
            // Order matters here. The canvas must exist before the GradeSvg and WeightSvg
            // assignments, whose setters call InvalidateSurface, and LoadImages must run first to
            // parse the pictures. The explicit assignments are needed because the None defaults
            // never raise a change callback.
            canvas = new SKCanvasView();
            
            LoadImages();

            GradeSvg = mobisEmptyGradeSvg;
            WeightSvg = mobisEmptyWeightSvg;

            canvas.PaintSurface += CanvasOnPaintSurface;

            Content = canvas;
        }
        
        private void LoadImages()
        {
            // Each resource is read with Helper.GetFileFromAssembly and typeof(Helper), wrapped in
            // a new MemoryStream and parsed into its own SKSvg.
            var stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_empty_grade.svg", typeof(Helper)));
            mobisEmptyGradeSvg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_grade_one.svg", typeof(Helper)));
            mobisGradeOneSvg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_grade_two.svg", typeof(Helper)));
            mobisGradeTwoSvg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_grade_three.svg", typeof(Helper)));
            mobisGradeThreeSvg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_grade_four.svg", typeof(Helper)));
            mobisGradeFourSvg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_empty_weight.svg", typeof(Helper)));
            mobisEmptyWeightSvg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_weight_75.svg", typeof(Helper)));
            mobisWeight75Svg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_weight_100.svg", typeof(Helper)));
            mobisWeight100Svg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_weight_125.svg", typeof(Helper)));
            mobisWeight125Svg.Load(stream);
            
            stream = new MemoryStream(Helper.GetFileFromAssembly("Resources.Mobis.mobis_weight_150.svg", typeof(Helper)));
            mobisWeight150Svg.Load(stream);
        }
        
        private void CanvasOnPaintSurface(object sender, SKPaintSurfaceEventArgs skPaintSurfaceEventArgs)
        {
            var canvas = skPaintSurfaceEventArgs.Surface.Canvas;
	        
            // The surface is cleared on every paint, then both layers are drawn at the same place,
            // grade first, so the weight layer lies on top.
            canvas.Clear(BackgroundColor.ToSKColor());

            // Only the empty-grade picture's bounds set the scale, and all pictures are drawn with
            // it. Example: a 300 by 200 pixel surface and a 100 by 50 picture give canvasSize 200,
            // imageSize 100 and scale 2.
            var canvasSize = Math.Min(skPaintSurfaceEventArgs.Info.Width, skPaintSurfaceEventArgs.Info.Height);
            var imageSize = Math.Max(mobisEmptyGradeSvg.Picture.CullRect.Width, mobisEmptyGradeSvg.Picture.CullRect.Height);
            var scale = canvasSize / imageSize;
            
            var matrix = SKMatrix.MakeScale(scale, scale);
            
            // A square picture fills a square of side min(width, height) at the top left. Example:
            // 300 by 200 gives coveredHeightByImage 1 and coveredWidthByImage 200 / 300, about
            // 0.667. Because these are ratios, they apply equally to the view's Width and Height
            // in layout units.
            if (skPaintSurfaceEventArgs.Info.Width < skPaintSurfaceEventArgs.Info.Height)
            {
	            coveredWidthByImage = 1;
	            coveredHeightByImage = (double)skPaintSurfaceEventArgs.Info.Width / skPaintSurfaceEventArgs.Info.Height;
            }
            else
            {
	            coveredHeightByImage = 1;
	            coveredWidthByImage = (double)skPaintSurfaceEventArgs.Info.Height / skPaintSurfaceEventArgs.Info.Width;
            }
            
            canvas.DrawPicture(GradeSvg.Picture, ref matrix);
            canvas.DrawPicture(WeightSvg.Picture, ref matrix);
        }

        /// <summary>
        /// Set in OnTouchStarted and read by OnMoved and OnTouchEnded. touchHasLeftStartZone stays
        /// true for the rest of the gesture, even if the finger comes back.
        /// </summary>
        private int touchZoneAtTouchStart;
        private bool touchHasLeftStartZone = false;

        private MobilityGrade gradeBeforeTouchEvent;
        private WeightClass weightClassBeforeTouchEvent;
        
        /// <summary>
        /// Maps a point to zones 1 to 8 over the covered area: 1 to 4 left to right in the top
        /// half, 5 to 8 in the bottom half, each column a quarter wide. Example: a 300 by 200 view
        /// with coveredWidthByImage 0.667 and a touch at (120, 150) gives percWidth 0.6 and
        /// percHeight 0.75, so zone 7. Points right of the covered area fall in column 4 or 8.
        /// </summary>
        private int GetTouchZoneForTouchPoint(int x, int y)
        {
	        var percWidth = x / (coveredWidthByImage * Width);
	        var percHeight = y / (coveredHeightByImage * Height);

	        if (percHeight < 0.5)
	        {
		        if (percWidth < 0.25)
		        {
			        return 1;
		        }
		        else if(percWidth < 0.5)
		        {
			        return 2;
		        }
		        else if (percWidth < 0.75)
		        {
			        return 3;
		        }
		        else return 4;
	        }
	        else
	        {
		        if (percWidth < 0.25)
		        {
			        return 5;
		        }
		        else if(percWidth < 0.5)
		        {
			        return 6;
		        }
		        else if (percWidth < 0.75)
		        {
			        return 7;
		        }
		        else return 8;
	        }
        }

        public override void OnTouchStarted(int x, int y)
        {
	        base.OnTouchStarted(x, y);

	        // The values are saved before anything changes so OnTouchEnded can recognise a tap on
	        // the current selection. The touch then applies at once.
	        touchHasLeftStartZone = false;
	        touchZoneAtTouchStart = GetTouchZoneForTouchPoint(x, y);
	        weightClassBeforeTouchEvent = WeightClass;
	        gradeBeforeTouchEvent = MobilityGrade;
	        
	        SetImageForTouchPoint(x, y);
        }

        public override void OnMoved(int x, int y)
        {
	        base.OnMoved(x, y);

	        // Crossing the middle line switches which property is written, so one drag can change
	        // both grade and weight.
	        var currentTouchZone = GetTouchZoneForTouchPoint(x, y);

	        if (currentTouchZone != touchZoneAtTouchStart)
	        {
		        touchHasLeftStartZone = true;
	        }
	        
	        SetImageForTouchPoint(x, y);
        }

        public override void OnTouchEnded(int x, int y)
        {
	        base.OnTouchEnded(x, y);

	        // Same row test as in GetTouchZoneForTouchPoint, so the row agrees with the zone.
	        var percHeight = y / (coveredHeightByImage * Height);

	        // Clears the value only for a tap that stays in one zone on the value already
	        // selected. Example: grade Two and a tap on zone 2. Start sets Two again, the saved
	        // value is Two, so the grade becomes None. A tap on zone 3 sets Three, which differs
	        // from the saved Two, so Three stays.
	        if (touchZoneAtTouchStart == GetTouchZoneForTouchPoint(x, y))
	        {
		        if (percHeight < 0.5)
		        {
			        if (GetMobilityGradeForTouchZone(GetTouchZoneForTouchPoint(x, y)) == gradeBeforeTouchEvent && !touchHasLeftStartZone)
			        {
				        MobilityGrade = MobilityGrade.None;
			        }
		        }
		        else
		        {
			        if (GetWeightClassForTouchZone(GetTouchZoneForTouchPoint(x, y)) == weightClassBeforeTouchEvent && !touchHasLeftStartZone)
			        {
				        WeightClass = WeightClass.None;
			        }
		        }
	        }
        }

        /// <summary>
        /// Only zones 5 to 8 name a class. SetImageForTouchPoint calls this only for bottom-row
        /// points, which always lie in 5 to 8.
        /// </summary>
        private WeightClass GetWeightClassForTouchZone(int touchZone)
        {
	        switch (touchZone)
	        {
		        case 5:
			        return WeightClass.Below75;
		        case 6:
			        return WeightClass.Below100;
		        case 7:
			        return WeightClass.Below125;
		        case 8:
			        return WeightClass.Above125;
	        }

	        return WeightClass.None;
        }

        private MobilityGrade GetMobilityGradeForTouchZone(int touchZone)
        {
	        switch (touchZone)
	        {
		        case 1:
			        return MobilityGrade.One;
		        case 2:
			        return MobilityGrade.Two;
		        case 3:
			        return MobilityGrade.Three;
		        case 4:
			        return MobilityGrade.Four;
	        }
	        
	        return MobilityGrade.None;
        }

        /// <summary>
        /// Writes the bindable properties, whose change callbacks swap the picture and redraw.
        /// Writing the value already held raises no callback.
        /// </summary>
        private void SetImageForTouchPoint(int x, int y)
        {
	        var percHeight = y / (coveredHeightByImage *Height);
	        
	        var touchZone = GetTouchZoneForTouchPoint(x, y);

	        if (percHeight < 0.5)
	        {
		        MobilityGrade = GetMobilityGradeForTouchZone(touchZone);
	        }
	        else
	        {
		        WeightClass = GetWeightClassForTouchZone(touchZone);
	        }
        }
    }
}
