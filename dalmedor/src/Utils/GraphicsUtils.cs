/*
 * An empty class with only a parameterless constructor.
 */
using Xamarin.Forms;

namespace dalmedor.Utils
{
    public class GraphicsUtils
    {
        public GraphicsUtils()
        {
        }
    }
}
