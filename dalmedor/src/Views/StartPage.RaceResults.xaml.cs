/*
 * Builds in code the view shown after a race: a centred label that binds the race name, distance
 * and time into one sentence, and a button for the result list. Converters and styles come from
 * FindResource, which checks the page's resources first and then the application's.
 */
using Xamarin.Forms;

namespace dalmedor.Views
{
	public partial class StartPage : ContentPage
	{
		private sealed partial class RaceResultTemplate
		{
			/// <summary>
			/// The returned layout takes its binding context from wherever it is used, so that
			/// context must expose RaceName, TotalMeters, TotalSeconds and ResultListUrl.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var layout = new StackLayout();

				var resultLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.Center,
					LineHeight = 1.4
				};

				var formattedText = new FormattedString();

				formattedText.Spans.Add(new Span { Text = "Du klarade\n", FontSize = 18 });

				var raceNameSpan = new Span { FontSize = 22, FontFamily = "Bold", LineHeight = 1.2 };
				raceNameSpan.SetBinding(Span.TextProperty, new Binding("RaceName"));
				formattedText.Spans.Add(raceNameSpan);

				// A newline at font size 1 breaks the line after the race name while adding almost
				// no height.
				formattedText.Spans.Add(new Span { Text = "\n", FontSize = 1 });

				var distanceSpan = new Span();
				// If "metersToKm" is not found, the null converter leaves the raw meters value
				// unconverted.
				distanceSpan.SetBinding(Span.TextProperty, new Binding("TotalMeters", converter: (IValueConverter)FindResource("metersToKm")));
				distanceSpan.FontSize = 18;
				distanceSpan.FontFamily = "Bold";
				formattedText.Spans.Add(distanceSpan);

				formattedText.Spans.Add(new Span { Text = " på ", FontSize = 18 });

				var timeSpan = new Span();
				timeSpan.SetBinding(Span.TextProperty, new Binding("TotalSeconds", converter: (IValueConverter)FindResource("secondsToTimeString")));
				timeSpan.FontSize = 18;
				timeSpan.FontFamily = "Bold";
				formattedText.Spans.Add(timeSpan);

				formattedText.Spans.Add(new Span { Text = ". Bra jobbat! ", FontSize = 18 });

				resultLabel.FormattedText = formattedText;
				layout.Children.Add(resultLabel);

				var resultListButton = new Button
				{
					Text = "Visa resultatlista",
					Style = (Style)FindResource("ButtonYes"),
					WidthRequest = 220,
					Margin = new Thickness(0, 20, 0, 10),
					HorizontalOptions = LayoutOptions.Center
				};
				// The page's handler gets the button as sender, and the bound ResultListUrl sits
				// in its CommandParameter.
				resultListButton.Clicked += root.OnResultListClicked;
				resultListButton.SetBinding(Button.CommandParameterProperty, new Binding("ResultListUrl"));
				layout.Children.Add(resultListButton);

				return layout;
			}

			private object FindResource(string key)
			{
				object value;
				// A key found in both places resolves to the page's value, and a key found in
				// neither returns null.
				if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
					return value;
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
					return value;
				return null;
			}
		}
	}
}
