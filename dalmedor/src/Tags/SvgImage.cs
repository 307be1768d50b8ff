using System;
using System.IO;
using SkiaSharp.Extended.Svg;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace dalmedor.Tags
{
    /// <summary>
    /// Shows an SVG embedded in the assembly as a manifest resource, scaled to fit and centered in
    /// a borderless, transparent, zero-padding Frame. The frame's only content is a SkiaSharp
    /// canvas view. Setting ResourceId invalidates that canvas, and its PaintSurface handler
    /// reloads and parses the SVG every time it draws, so nothing parsed is kept between paints.
    /// </summary>
    public class SvgImage : Frame
    {
        private readonly SKCanvasView _canvasView;

        public static readonly BindableProperty ResourceIdProperty
            = BindableProperty.Create("ResourceId", typeof(string), typeof(SvgImage), propertyChanged: RedrawCanvas);

        public SvgImage()
        {
            _canvasView = new SKCanvasView();

            Padding = new Thickness(0);
            BackgroundColor = Color.Transparent; // Transparent to avoid issue of Android graphics somehow changing colors if png is paintbrushed over svg-image.
            HasShadow = false;
            Content = _canvasView;
            _canvasView.PaintSurface += CanvasViewOnPaintSurface;
        }

        public string ResourceId
        {
            get
            {
                return (string)GetValue(ResourceIdProperty);
            }
            set
            {
                SetValue(ResourceIdProperty, value);
            }
        }

        /// <summary>
        /// Bindable property callbacks are static and receive the owner, so the cast finds the
        /// instance; a non-SvgImage owner is skipped.
        /// </summary>
        static void RedrawCanvas(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as SvgImage)?._canvasView.InvalidateSurface();
        }

        private void CanvasViewOnPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            // Names that are empty or don't end in ".svg" leave the canvas just cleared.
            if (string.IsNullOrEmpty(ResourceId) || !ResourceId.EndsWith(".svg"))
                return;

            // The resource is looked up in the assembly of the runtime type, so ResourceId must be
            // that assembly's full manifest resource name.
            using (Stream stream = GetType().Assembly.GetManifestResourceStream(ResourceId))
            {
                SKSvg svg = new SKSvg();
                svg.Load(stream);

                SKImageInfo info = args.Info;
                // Transforms act on the picture in reverse order: it is shifted so its viewbox
                // center sits at the origin, scaled uniformly, then moved to the canvas center.
                // For example, a 200×100 canvas and a 50×50 viewbox give ratios 4 and 2, so the
                // ratio is 2 and the picture fills a centered 100×100 area.
                canvas.Translate(info.Width / 2f, info.Height / 2f);
                SKRect bounds = svg.ViewBox;
                float xRatio = info.Width / bounds.Width;
                float yRatio = info.Height / bounds.Height;
                float ratio = Math.Min(xRatio, yRatio);
                canvas.Scale(ratio);
                canvas.Translate(-bounds.MidX, -bounds.MidY);

                canvas.DrawPicture(svg.Picture, null);
            }
        }
    }
}
