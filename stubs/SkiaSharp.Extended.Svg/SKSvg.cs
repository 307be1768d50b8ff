// Stand-in for the SkiaSharp.Extended.Svg package (SKSvg): hands the SVG on to Svg.Skia.
using System.IO;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        private readonly global::Svg.Skia.SKSvg svg = new global::Svg.Skia.SKSvg();

        // The picture drawn from the last loaded SVG (null before Load).
        public SKPicture Picture => svg.Picture;

        // The bounds of the picture: Svg.Skia has already mapped the document's viewBox onto them.
        public SKRect ViewBox => svg.Picture?.CullRect ?? SKRect.Empty;

        public SKPicture Load(Stream stream)
        {
            return svg.Load(stream);
        }
    }
}
