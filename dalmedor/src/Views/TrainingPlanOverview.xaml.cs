/*
 * Shows a training plan: assigning PlanId builds the page's view model from that id, handlers open
 * a date picker or an external web page, and CreateImageTemplate supplies a reusable template of
 * images bound to each item's ImageUrl.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using dalmedor.Resources;
using dalmedor.Views;
using dalmedor.Services;
using Xamarin.CommunityToolkit.Extensions;

namespace dalmedor.Views
{
	public partial class TrainingPlanOverview : ContentPage
	{
		Label TitleBar;
		IndicatorView indicatorView;
		DatePicker dateSelector;

		public int PlanId
		{
			// Replaces the whole binding context, so bindings move to the new view model; there is
			// no getter.
			set { BindingContext = new ViewModels.TrainingPlanOverviewViewModel(value); }
		}

		public TrainingPlanOverview()
		{
			InitializeComponent();
		}

		void OpenDateSelector(object sender, System.EventArgs e)
		{
			dateSelector.Focus();
		}

		async void StarInfo(object sender, System.EventArgs e)
		{
			await Xamarin.Essentials.Browser.OpenAsync("https://www.dalmedor.example/Medlemmar/Stjarnmedlemskap.aspx", Xamarin.Essentials.BrowserLaunchMode.External);
		}

		class ImageDataTemplate
		{
			public object[] parentValues;
			public TrainingPlanOverview root;

			public object LoadDataTemplate()
			{
				return CreateImageTemplate().CreateContent();
			}
		}

		internal static DataTemplate CreateImageTemplate()
		{
			return new DataTemplate(() =>
			{
				var image = new Image
				{
					HeightRequest = 140,
					Aspect = Aspect.AspectFit,
					Margin = new Thickness(20, 0)
				};
				// Each bound item must expose ImageUrl, since the binding is resolved by that
				// name.
				image.SetBinding(Image.SourceProperty, "ImageUrl");

				return new ContentView { Content = image };
			});
		}
	}
}
