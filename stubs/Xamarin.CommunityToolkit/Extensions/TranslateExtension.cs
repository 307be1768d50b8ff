// Stand-in for Xamarin.CommunityToolkit.Extensions.TranslateExtension (Xamarin.CommunityToolkit 1.x).
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>
    /// {xct:Translate Key}: a one-way binding to LocalizationResourceManager.Current[Key], so the text
    /// follows the current culture. Needs no service provider (the app calls ProvideValue(null)).
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
            new Binding($"[{Text}]", BindingMode.OneWay, source: LocalizationResourceManager.Current);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
