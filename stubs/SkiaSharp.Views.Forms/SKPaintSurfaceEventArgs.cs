// Stand-in for the SkiaSharp.Views.Forms package (SKPaintSurfaceEventArgs).
using System;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// Hands PaintSurface handlers the surface and its image info.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
