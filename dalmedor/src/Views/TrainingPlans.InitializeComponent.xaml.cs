/*
 * Builds the training plans page in code: a tab switch, a filter button and two bound plan lists
 * sharing one grid row, with resources resolved through StaticResource.
 */
using System;
using System.Collections.Generic;
using dalmedor.Converters;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace dalmedor.Views
{
	[QueryProperty("Pos", "pos")]
	public partial class TrainingPlans : ContentPage
	{
		private void InitializeComponent()
		{
			Resources = new ResourceDictionary
			{
				{ "intToBool", new IntToBoolConverter() },
				{ "zeroToBool", new ZeroToBoolConverter() },
				{ "notBool", new NotBoolConverter() },
				{ "stringToBool", new StringToBoolConverter() },
				{ "sportIconFromId", new SportIconFromId() },
				{ "dateToWeekNumber", new DateToWeekNumber() },
				{ "metersToKm", new MetersToKmConverter() },
				{ "secondsToTimeString", new SecondsToTimeString() },
				{ "minutesToTimeString", new MinutesToTimeString() },
				{ "colorFromHex", new ColorFromHex() },
				{ "colorFromDalmedorId", new ColorFromDalmedorId() },
				{ "colorFromBorgValue", new ColorFromBorgValue() },
				{ "fadedColor", new FadedColor() },
				{ "htmlToUnicode", new HtmlToUnicode() },
				{ "intZero", 0 },
			};

			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			Shell.SetNavBarHasShadow(this, false);
			Shell.SetTabBarIsVisible(this, false);
			BackgroundColor = Color.White;

			TitleBar = new Label
			{
				Text = "Träningsprogram",
				Style = (Style)StaticResource("SubPageTitle"),
			};
			Shell.SetTitleView(this, TitleBar);

			var root = new Grid
			{
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 0,
			};
			root.RowDefinitions.Add(new RowDefinition { Height = 38 });
			root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			// Tab switch between "my programs" and "all programs"
			var tabFrame = new Frame
			{
				Padding = new Thickness(2),
				Margin = new Thickness(0),
				BackgroundColor = Color.FromHex("#EEEEEE"),
				BorderColor = Color.FromHex("#DDDDDD"),
				CornerRadius = 8,
				HasShadow = false,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};

			var tabGrid = new Grid
			{
				ColumnSpacing = 0,
				HeightRequest = 24,
			};
			Grid.SetRow(tabGrid, 0);
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 110 });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 1 });
			tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 110 });

			var divider = new BoxView
			{
				BackgroundColor = Color.FromHex("#CCCCCC"),
				Margin = new Thickness(0, 4),
			};
			Grid.SetColumn(divider, 1);
			tabGrid.Children.Add(divider);

			Slider = new Frame
			{
				Padding = new Thickness(0),
				BackgroundColor = Color.White,
				CornerRadius = 5,
				HasShadow = false,
				WidthRequest = 112,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			Grid.SetColumn(Slider, 0);
			Grid.SetColumnSpan(Slider, 3);
			tabGrid.Children.Add(Slider);

			var myProgramsTab = new Frame
			{
				Padding = new Thickness(0),
				BackgroundColor = Color.Transparent,
				HasShadow = false,
				VerticalOptions = LayoutOptions.Center,
			};
			Grid.SetColumn(myProgramsTab, 0);
			var myProgramsTap = new TapGestureRecognizer { CommandParameter = "0" };
			myProgramsTap.Tapped += MyProgramsTapped;
			myProgramsTap.SetBinding(TapGestureRecognizer.CommandProperty, "SliderCommand");
			myProgramsTab.GestureRecognizers.Add(myProgramsTap);
			MyProgramsLabel = new Label
			{
				Text = "Mina program",
				FontSize = 14,
				FontFamily = "Bold",
				MaxLines = 1,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			myProgramsTab.Content = MyProgramsLabel;
			tabGrid.Children.Add(myProgramsTab);

			var allProgramsTab = new Frame
			{
				Padding = new Thickness(0),
				BackgroundColor = Color.Transparent,
				HasShadow = false,
				VerticalOptions = LayoutOptions.Center,
			};
			Grid.SetColumn(allProgramsTab, 2);
			var allProgramsTap = new TapGestureRecognizer { CommandParameter = "1" };
			allProgramsTap.Tapped += AllProgramsTapped;
			allProgramsTap.SetBinding(TapGestureRecognizer.CommandProperty, "SliderCommand");
			allProgramsTab.GestureRecognizers.Add(allProgramsTap);
			AllProgramsLabel = new Label
			{
				Text = "Alla program",
				FontSize = 14,
				FontFamily = "Regular",
				MaxLines = 1,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};
			allProgramsTab.Content = AllProgramsLabel;
			tabGrid.Children.Add(allProgramsTab);

			tabFrame.Content = tabGrid;
			root.Children.Add(tabFrame);

			// Filter button with a marker when a filter is active
			var filterGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
			};
			filterGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAllPlansVisible") { FallbackValue = "False" });

			var filterButton = new Button
			{
				Text = "\uF0B0",
				TextColor = Color.FromHex("#333333"),
				FontFamily = "Icons",
				FontSize = 13,
				Padding = new Thickness(0, 3, 0, 0),
				WidthRequest = 26,
				HeightRequest = 26,
				BackgroundColor = Color.White,
				BorderColor = Color.FromHex("#AAAAAA"),
				BorderWidth = 1,
				CornerRadius = 13,
				Margin = new Thickness(0, 0, 10, 0),
			};
			filterButton.Clicked += OnFilterClicked;
			filterGrid.Children.Add(filterButton);

			var filterMarker = new Frame
			{
				HeightRequest = 12,
				WidthRequest = 12,
				CornerRadius = 6,
				BackgroundColor = Color.Red,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(0, -3, 5, 0),
			};
			var filterActiveConverter = new CompareConverter
			{
				ComparingValue = (IComparable)StaticResource("intZero"),
				ComparisonOperator = CompareConverter.OperatorType.Greater,
			};
			filterMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding("FilterPickerIndex", converter: filterActiveConverter) { FallbackValue = "False" });
			filterGrid.Children.Add(filterMarker);

			root.Children.Add(filterGrid);

			var separator = new BoxView
			{
				BackgroundColor = (Color)StaticResource("Border"),
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 1,
			};
			root.Children.Add(separator);

			// My training plans
			var myPlansView = new ContentView();
			Grid.SetRow(myPlansView, 1);
			myPlansView.SetBinding(VisualElement.IsVisibleProperty, "IsMyPlansVisible");

			var refreshView = new RefreshView
			{
				RefreshColor = (Color)StaticResource("Primary"),
			};
			refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsProgramsRefreshing");
			refreshView.SetBinding(RefreshView.CommandProperty, "RefreshProgramsCommand");
			refreshView.SetBinding(VisualElement.IsEnabledProperty, "IsProgramsRefreshEnabled");

			var myPlansList = new CollectionView();
			myPlansList.SetBinding(ItemsView.ItemsSourceProperty, "MyTrainingPlans");

			var myPlanTemplate = new DataTemplate();
			var myPlanTemplateLoader = new MyPlansItemTemplate
			{
				parentValues = new object[] { myPlanTemplate, myPlansList, refreshView, myPlansView, root, this },
				root = this,
			};
			((IDataTemplate)myPlanTemplate).LoadTemplate = myPlanTemplateLoader.LoadDataTemplate;
			myPlansList.ItemTemplate = myPlanTemplate;

			var myPlansEmpty = new StackLayout();
			myPlansEmpty.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: (IValueConverter)StaticResource("notBool")) { FallbackValue = "False" });

			var noPlansLabel = new Label
			{
				Text = "Du har inga pågående träningsprogram",
				TextColor = (Color)StaticResource("TextMedium"),
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(40),
			};
			myPlansEmpty.Children.Add(noPlansLabel);

			var showAllButton = new Button
			{
				Text = "Visa tillgängliga program",
				Style = (Style)StaticResource("ButtonPrimary"),
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(20, 0),
				CommandParameter = "1",
			};
			showAllButton.Clicked += AllProgramsTapped;
			showAllButton.SetBinding(Button.CommandProperty, "SliderCommand");
			myPlansEmpty.Children.Add(showAllButton);

			myPlansList.EmptyView = myPlansEmpty;
			refreshView.Content = myPlansList;
			myPlansView.Content = refreshView;
			root.Children.Add(myPlansView);

			// All training plans
			var allPlansList = new CollectionView
			{
				Margin = new Thickness(0, -1, 0, 1),
			};
			Grid.SetRow(allPlansList, 1);
			allPlansList.SetBinding(ItemsView.ItemsSourceProperty, "AllTrainingPlans");
			allPlansList.SetBinding(VisualElement.IsVisibleProperty, "IsAllPlansVisible");

			var allPlanTemplate = new DataTemplate();
			var allPlanTemplateLoader = new AllPlansItemTemplate
			{
				parentValues = new object[] { allPlanTemplate, allPlansList, root, this },
				root = this,
			};
			((IDataTemplate)allPlanTemplate).LoadTemplate = allPlanTemplateLoader.LoadDataTemplate;
			allPlansList.ItemTemplate = allPlanTemplate;

			var allPlansEmpty = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			NoHits = new Label
			{
				Text = "Inga träningsprogram hittades med detta filter",
				FontFamily = "Light",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(20, 0, 20, 200),
			};
			NoHits.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: (IValueConverter)StaticResource("notBool")) { FallbackValue = "False" });
			allPlansEmpty.Children.Add(NoHits);

			allPlansList.EmptyView = allPlansEmpty;
			root.Children.Add(allPlansList);

			// Loading indicator
			var loadingIndicator = new ActivityIndicator
			{
				Color = (Color)StaticResource("Primary"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 0, 100),
			};
			Grid.SetRow(loadingIndicator, 1);
			loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
			var indicatorScale = new OnPlatform<double> { Default = 1 };
			indicatorScale.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "1.5" });
			loadingIndicator.Scale = indicatorScale;
			root.Children.Add(loadingIndicator);

			// Hidden picker opened by the filter button
			FilterPicker = new Picker
			{
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 0,
			};
			FilterPicker.SetBinding(Picker.ItemsSourceProperty, "FilterPickerItems");
			FilterPicker.SetBinding(Picker.SelectedIndexProperty, "FilterPickerIndex");
			var filterSelectedBehavior = new EventToCommandBehavior
			{
				EventName = "SelectedIndexChanged",
			};
			filterSelectedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "FilterSelectedCommand");
			FilterPicker.Behaviors.Add(filterSelectedBehavior);
			root.Children.Add(FilterPicker);

			Content = root;
		}

		private object StaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			// Keys missing from the page, such as "Primary", fall back to application resources; a
			// key absent from both throws.
			return Application.Current.Resources[key];
		}
	}
}
