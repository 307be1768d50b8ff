// Stand-in for the toolkit's converter base (Xamarin.CommunityToolkit 1.x): lets a converter be
// written in XAML as a markup extension ({xct:InvertedBoolConverter}), which yields the converter itself.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.CommunityToolkit.Converters
{
    public abstract class ValueConverterExtension : IMarkupExtension<IValueConverter>
    {
        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => (IValueConverter)this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
