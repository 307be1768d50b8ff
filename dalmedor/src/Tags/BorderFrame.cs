/*
 * A Frame subclass that adds two bindable properties, a shadow color and a border width, each with
 * a CLR wrapper over GetValue and SetValue; this class stores them but does no drawing with them
 * itself.
 */
using Xamarin.Forms;

namespace dalmedor.Tags
{
    public class BorderFrame : Frame
    {
        /// <summary>
        /// Frames that never set ShadowColor read Color.Transparent.
        /// </summary>
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create("ShadowColor", typeof(Color), typeof(BorderFrame), Color.Transparent);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(float), typeof(BorderFrame), null);

        public Color ShadowColor
        {
            get
            {
                return (Color)GetValue(ShadowColorProperty);
            }
            set
            {
                SetValue(ShadowColorProperty, value);
            }
        }
        public float BorderWidth
        {
            get
            {
                return (float)GetValue(BorderWidthProperty);
            }
            set
            {
                SetValue(BorderWidthProperty, value);
            }
        }
        public BorderFrame()
        {
        }
    }
}
