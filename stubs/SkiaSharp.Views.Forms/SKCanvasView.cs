// Stand-in for the SkiaSharp.Views.Forms package (SKCanvasView): paints a real SKSurface, shows nothing.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        // Paints on the main thread, as a phone does after the call returns, on a new surface of
        // the view's size: its laid-out size, else its requested size, at least 1x1.
        public void InvalidateSurface()
        {
            Device.BeginInvokeOnMainThread(Paint);
        }

        private void Paint()
        {
            var info = new SKImageInfo(Pixels(Width, WidthRequest), Pixels(Height, HeightRequest));
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        private static int Pixels(double size, double request)
        {
            var value = size > 0 ? size : request;
            return Math.Max(1, (int)Math.Ceiling(value));
        }
    }
}
