using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using dalmedor.Resources;
using dalmedor.Views;
using dalmedor.Services;
using Xamarin.CommunityToolkit.Extensions;
using dalmedor.Resources.Extensions.ColorExtensions;

namespace dalmedor.Views
{
	[QueryProperty("PlanId", "planId")]
	public partial class TrainingPlanOverview : ContentPage
	{
		private static DataTemplate CreateImageTemplate()
		{
			// The factory runs once per item, giving each its own Image.
			return new DataTemplate(() =>
			{
				var image = new Image
				{
					HeightRequest = 140,
					Aspect = Aspect.AspectFit,
					Margin = new Thickness(20, 0)
				};
				// The binding path is resolved against each item's BindingContext, so every item
				// in the source needs an ImageUrl property or the image stays empty.
				image.SetBinding(Image.SourceProperty, "ImageUrl");

				return new ContentView { Content = image };
			});
		}
	}
}
