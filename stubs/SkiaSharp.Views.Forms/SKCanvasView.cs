// Stand-in for SkiaSharp.Views.Forms.SKCanvasView: a Forms view whose InvalidateSurface paints,
// through PaintSurface, into a real SkiaSharp raster surface of the view's size.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// The size in pixels of the surface last painted; one pixel a unit.
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Paints at once on the calling thread; a view not yet laid out has no surface and is
        /// not painted.
        /// </summary>
        public void InvalidateSurface()
        {
            int width = (int)Math.Ceiling(Width);
            int height = (int)Math.Ceiling(Height);
            if (width <= 0 || height <= 0)
            {
                return;
            }
            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(width, height);
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }
}
