// Stand-in for SkiaSharp.Extended.Svg.SKSvg: loads an SVG document into an SKPicture, handing
// the parsing and drawing on to Svg.Skia.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private readonly global::Svg.Skia.SKSvg svg = new global::Svg.Skia.SKSvg();

        public SKPicture Picture => svg.Picture;

        public SKPicture Load(Stream stream)
        {
            return svg.Load(stream);
        }
    }
}
