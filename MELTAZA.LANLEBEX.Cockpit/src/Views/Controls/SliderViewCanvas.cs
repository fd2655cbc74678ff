/*
 * Draws a horizontal ruler for an MSlider onto a SkiaSharp canvas. The ruler has ticks and labels
 * across a window around the slider's actual value, a marker below the line at that value and,
 * optionally, a marker above it at an adjusted value. DrawInit builds the paints and marker paths
 * at the current points-to-pixel scale, then calls SetActual. SetActual sets the lowest, highest
 * and range fields that Draw, DrawLabel, CalculateStepWidth and ValueToX all read. Draw gets the
 * tick spacing from CalculateStepWidth, cached per canvas width, and places the markers through
 * ValueToX.
 */
using System;
using System.Linq;
using MELTAZA.LANLEBEX.StandardControls;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Views.Controls
{
    public class SliderViewCanvas
    {
        private static readonly Color colorGreyBrown60 = OBCorporateStandards.GetColorByObColor(OBColor.GreyBrown60);
        private static readonly Color colorBlue = OBCorporateStandards.GetColorByObColor(OBColor.Blue);
        private static readonly Color colorGrey = OBCorporateStandards.GetColorByObColor(OBColor.Grey);

        private readonly SKColor colorActualMarker = colorGreyBrown60.ToSKColor();
        private readonly SKColor colorAdjustedMarker = colorBlue.ToSKColor();
        private readonly SKColor rulerLineColor = colorGrey.ToSKColor();

        private int actual;
        /// <summary>
        /// Canvas width and tick spacing from the last CalculateStepWidth call; cacheStepWidth
        /// starts at 0, which forces the first calculation.
        /// </summary>
        private int cacheBoundsWidth;
        private int cacheStepWidth;
        private SKPaint currentMarkerPaint;
        private SKPath currentMarkerPath;
        private SKPaint defaultMarkerPaint;
        private SKPath defaultMarkerPath;
        private float digitWidth;
        private int highest;
        private SKPaint labelPaint;
        private SKPaint linePaint;
        private int lowest;
        private float markerLineHeight;
        private float paddingPx;
        /// <summary>
        /// highest minus lowest, set only by SetActual; Draw divides it by slider.Stp to get the
        /// number of ruler steps.
        /// </summary>
        private int range;
        private float rulerLineY;
        private readonly MSlider slider;

        private float pointsToPixel;

        public SliderViewCanvas(MSlider slider, float pointsToPixel)
        {
            // Must be set before DrawInit, whose final SetActual call reads the slider.
            this.slider = slider;
            DrawInit(pointsToPixel);
        }

        public void DrawInit(float newPointsToPixel)
        {
            // Stored first because every DpToPx call below scales by this field.
            pointsToPixel = newPointsToPixel;

            // Create Paint object for labels
            labelPaint = new SKPaint
            {
                IsStroke = false,
                TextSize = OBCorporateStandards.DefaultLabelFontSize * pointsToPixel,
                IsAntialias = true,
                Color = rulerLineColor,
                TextAlign = SKTextAlign.Left,
                Typeface = Device.RuntimePlatform == "iOS"
                    ? SKTypeface.FromFamilyName(OBCorporateStandards.SubHeadlineFontFamilyIOS)
                    : SKTypeface.FromFamilyName("Arial")
            };

            // Try assigning standard font, if invalid
            if (labelPaint.Typeface == null)
                labelPaint.Typeface = Device.RuntimePlatform == "iOS"
                    ? SKTypeface.FromFamilyName(OBCorporateStandards.DefaultHeadlineFontFamily)
                    : SKTypeface.FromFamilyName(OBCorporateStandards.DefaultFontFamily);

            // Create Paint object for ruler drawings
            linePaint = new SKPaint
            {
                IsStroke = true,
                IsAntialias = true,
                Color = colorActualMarker,
                StrokeWidth = 3
            };

            // Create Paint object for marker symbols
            defaultMarkerPaint = new SKPaint
            {
                IsAntialias = true,
                Color = colorActualMarker,
                Style = SKPaintStyle.Fill,
                StrokeWidth = 2
            };
            // Marker for the actual value: its tip is at the origin and its 10 dp wide body
            // extends 10 dp downward, so once translated onto the ruler line it hangs below the
            // line.
            defaultMarkerPath = new SKPath();
            defaultMarkerPath.MoveTo(0, 0);
            defaultMarkerPath.LineTo(DpToPx(5), DpToPx(5));
            defaultMarkerPath.LineTo(DpToPx(5), DpToPx(10));
            defaultMarkerPath.LineTo(DpToPx(-5), DpToPx(10));
            defaultMarkerPath.LineTo(DpToPx(-5), DpToPx(5));
            defaultMarkerPath.Close();

            currentMarkerPaint = new SKPaint
            {
                IsAntialias = true,
                Color = colorAdjustedMarker,
                Style = SKPaintStyle.Fill
            };
            // Marker for the adjusted value, larger and mirrored: its tip is at the origin and its
            // body is 16 dp wide and reaches 16 dp upward, so it sits above the line.
            currentMarkerPath = new SKPath();
            currentMarkerPath.MoveTo(0, 0);
            currentMarkerPath.LineTo(DpToPx(-8), DpToPx(-8));
            currentMarkerPath.LineTo(DpToPx(-8), DpToPx(-16));
            currentMarkerPath.LineTo(DpToPx(8), DpToPx(-16));
            currentMarkerPath.LineTo(DpToPx(8), DpToPx(-8));
            currentMarkerPath.Close();

            // draw values
            rulerLineY = DpToPx(16);
            markerLineHeight = DpToPx(12);

            // padding is left so that the markers are never drawn too close to the border
            // making them partially cut off
            paddingPx = DpToPx(16);

            // One digit's width, the unit CalculateStepWidth uses to estimate label widths without
            // measuring each string.
            digitWidth = labelPaint.MeasureText("0");

            SetActual(slider.Act);
        }

        /// <summary>
        /// Draws nothing, not even a clear, while pointsToPixel is not positive. An adjustedOffset
        /// of int.MinValue means there is no adjusted value; otherwise it is an offset from actual.
        /// </summary>
        public void Draw(SKCanvas canvas, int adjustedOffset)
        {
            // canvas bounds, y unused
            if (pointsToPixel <= 0)
                return;
            canvas.Clear();
            var bounds = canvas.LocalClipBounds;
            // Integer division gives one tick position per slider step: range 30 with Stp 5 gives
            // 6 steps and positions 0 to 6.
            var numSteps = range / slider.Stp;

            var markerBoundsMin = bounds.Left + paddingPx;
            var markerWidth = bounds.Width - 2 * paddingPx;

            var widthInSteps = numSteps;

            // the step width for # in labels could have been cached
            int stepsPerTick;
            // The cached spacing is reused only while the canvas width matches the width it was
            // computed for.
            if (Math.Abs(cacheBoundsWidth - bounds.Width) < 0.001f && cacheStepWidth > 0)
            {
                stepsPerTick = cacheStepWidth;
            }
            else
            {
                stepsPerTick = CalculateStepWidth(widthInSteps, markerWidth);
                cacheStepWidth = stepsPerTick;
                cacheBoundsWidth = (int) bounds.Width;
            }

            // draw line
            canvas.DrawLine(markerBoundsMin, rulerLineY, bounds.Width - paddingPx, rulerLineY, linePaint);

            var step = 0;
            float x;
            while (true)
            {
                x = markerBoundsMin + step * (markerWidth / widthInSteps);
                var tickValue = lowest + step * slider.Stp;

                // draw marker
                canvas.DrawLine(x, rulerLineY - markerLineHeight / 2, x, rulerLineY + markerLineHeight / 2, linePaint);
                // draw label
                DrawLabel(canvas, bounds, x, tickValue);

                // Steps advance by stepsPerTick but are clamped to the last step, so the end of
                // the ruler is ticked and labelled: 10 steps with stepsPerTick 3 give ticks at 0,
                // 3, 6, 9 and 10.
                if (step == widthInSteps)
                    break;
                step += stepsPerTick;
                if (step > widthInSteps)
                    step = widthInSteps;
            }

            // draw actual
            x = ValueToX(markerBoundsMin, markerWidth, actual);
            // Translate moves the origin to the value's point on the line, where the origin-based
            // path is drawn; Restore undoes the move for later drawing.
            canvas.Save();
            canvas.Translate(x, rulerLineY);
            canvas.DrawPath(defaultMarkerPath, defaultMarkerPaint);
            canvas.Restore();

            // draw curValue
            if (adjustedOffset != int.MinValue)
            {
                x = ValueToX(markerBoundsMin, markerWidth, actual + adjustedOffset);
                canvas.Save();
                canvas.Translate(x, rulerLineY);
                canvas.DrawPath(currentMarkerPath, currentMarkerPaint);
                canvas.Restore();
            }
        }

        /// <summary>
        /// Sets the window from actual plus slider.Low to actual plus slider.Hig, clipped to
        /// slider.Min and slider.Max: Min 0, Max 100, Low -20, Hig 20 and actual 10 give lowest 0,
        /// highest 30 and range 30. Nothing is redrawn here.
        /// </summary>
        public void SetActual(int actualValue)
        {
            actual = actualValue;
            lowest = Math.Max(slider.Min, actual + slider.Low);
            highest = Math.Min(slider.Max, actual + slider.Hig);
            range = -lowest + highest;
        }

        private void DrawLabel(SKCanvas canvas, SKRect bounds, float x, int value)
        {
            var text = value.ToString();
            // End ticks may show custom text instead of the number; if lowest equals highest and
            // both labels are set, MaxLabel wins because it is applied second.
            if (value == lowest && slider.MinLabel != null && !slider.MinLabel.Equals(""))
            {
                text = slider.MinLabel;
            }

            if (value == highest && slider.MaxLabel != null && !string.IsNullOrEmpty(slider.MaxLabel))
            {
                text = slider.MaxLabel;
            }

            if (labelPaint.Typeface != null)
            {
                var font = labelPaint.Typeface;

                var glyphForChar = font.GetGlyphs(text);

                // Glyph id 0 marks a character the typeface lacks. The loop tries the system
                // typeface matched to each character in turn and keeps the one that leaves the
                // fewest missing glyphs, stopping once one covers the whole text.
                if (glyphForChar.Any(g => g == 0))
                {
                    var fewestMissingGlyphs = glyphForChar.Count(g => g == 0);
                    var fallback = labelPaint.Typeface;

                    var i = 0;
                    do
                    {
                        var typeface = SKFontManager.Default.MatchCharacter(text[i++]);
                        if (typeface == null)
                            continue;

                        glyphForChar = typeface.GetGlyphs(text);

                        var count = glyphForChar.Count(g => g == 0);

                        if (count < fewestMissingGlyphs)
                        {
                            fallback = typeface;
                            fewestMissingGlyphs = count;
                        }
                    } while (fewestMissingGlyphs > 0 && i < text.Length);

                    // The choice stays on labelPaint, so later labels, in this draw and in
                    // following ones, start from this typeface.
                    labelPaint.Typeface = fallback;
                }
            }

            // determine actual size of label
            var textWidth = labelPaint.MeasureText(text);

            // draw in the middle
            x -= textWidth / 2;

            // do not allow to be drawn off-screen
            if (x < 0)
                x = 0;
            // Together with the check above, this keeps the centred label between 0 and one pixel
            // short of the canvas width; a label wider than the canvas ends up with a negative x.
            if (x + textWidth >= bounds.Width)
                x = bounds.Width - textWidth - 1;

            // Raising the baseline by the descent makes descenders end at the bottom of the
            // canvas.
            canvas.DrawText(text, x, bounds.Bottom - labelPaint.FontMetrics.Descent, labelPaint);
        }

        /// <summary>
        /// Returns how many slider steps lie between labelled ticks. Starting at 1, it adds up the
        /// estimated widths of the labels that spacing would draw and returns the first spacing
        /// whose total fits availableSpace. If none up to drawingSteps fits, it returns
        /// drawingSteps + 1, which Draw clamps so that only the first and last ticks are labelled.
        /// </summary>
        private int CalculateStepWidth(int drawingSteps, float availableSpace)
        {
            var stepsPerVisualStep = 1;

            while (stepsPerVisualStep <= drawingSteps)
            {
                var width = 0;
                var currentMarkerVal = 0;
                while (true)
                {
                    var val = lowest + currentMarkerVal * slider.Stp;
                    // Each label counts its characters, a minus sign included, plus two for
                    // spacing, times one digit width.
                    width += (int) ((val.ToString().Length + 2) * digitWidth);

                    if (width > availableSpace)
                        break;

                    if (currentMarkerVal == drawingSteps)
                        break;

                    // calculate next step
                    currentMarkerVal += stepsPerVisualStep;
                    if (currentMarkerVal > drawingSteps)
                        currentMarkerVal = drawingSteps;
                }

                // if the numbers we are drawing dont exceed our container we are done
                if (width <= availableSpace)
                    break;

                // if the numbers are too wide, redo the calculation for #1 by one
                do
                {
                    // Growth skips spacings that don't divide drawingSteps evenly, unless the
                    // spacing reaches drawingSteps or drawingSteps divided by it falls below 5:
                    // with 12 steps the candidates are 1, 2, 3, 4 and then 5, since 12 / 5 is 2.
                    stepsPerVisualStep++;
                } while (stepsPerVisualStep < drawingSteps // no reminder
                         && drawingSteps % stepsPerVisualStep != 0 && drawingSteps / stepsPerVisualStep >= 5);
            }

            return stepsPerVisualStep;
        }

        private float DpToPx(float dpValue)
        {
            return dpValue * pointsToPixel;
        }

        private float ValueToX(float markerMin, float markerWidth, int value)
        {
            // Both divisions truncate toward zero, snapping the value to a step: with lowest 0,
            // Stp 5 and range 30 over 600 px, value 17 gives pos 3 and x = markerMin + 300.
            var pos = value / slider.Stp - lowest / slider.Stp;
            return markerMin + pos * (markerWidth / (range / slider.Stp));
        }
    }
}
