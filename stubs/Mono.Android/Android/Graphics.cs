// Stands in for Android.Graphics.Color (Mono.Android): an ARGB colour.
namespace Android.Graphics
{
    public readonly struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public int ToArgb() => argb;

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;

        public static Color Argb(int alpha, int red, int green, int blue) =>
            new Color((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));

        public override string ToString() => $"#{argb:X8}";
    }
}
