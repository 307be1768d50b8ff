using System;
using Xamarin.Forms;

namespace dalmedor.Tags
{
    /// <summary>
    /// ContentView whose content is scaled by a pinch, around the point where the pinch started.
    /// The content never shrinks below its normal size.
    /// </summary>
    public class PinchZoom : ContentView
    {
        public PinchZoom()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                Content.AnchorX = e.ScaleOrigin.X;
                Content.AnchorY = e.ScaleOrigin.Y;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // Each update's Scale is relative to the previous update, so it multiplies.
                Content.Scale = Math.Max(1, Content.Scale * e.Scale);
            }
        }
    }
}
