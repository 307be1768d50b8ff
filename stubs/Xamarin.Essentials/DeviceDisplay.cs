// Stands in for the phone's screen (Xamarin.Essentials DeviceDisplay): a fixed phone screen held
// upright, 1080 x 2340 pixels at density 2.75.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75, DisplayRotation.Rotation0);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Density = density;
            Rotation = rotation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayRotation Rotation { get; }
    }

    public enum DisplayRotation
    {
        Rotation0
    }
}
