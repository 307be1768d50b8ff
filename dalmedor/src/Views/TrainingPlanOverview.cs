/*
 * Builds the training plan page in code: plan details, buttons and a loading spinner switched by
 * IsReady, plus a zero-height date picker whose picked date reaches DateSelectedCommand as local
 * time.
 */
using dalmedor.Converters;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace dalmedor.Views
{
    [QueryProperty(nameof(PlanId), "planId")]
    public partial class TrainingPlanOverview : ContentPage
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "intToBool", new dalmedor.Converters.IntToBoolConverter() },
                { "stringToBool", new StringToBoolConverter() },
                { "notBool", new NotBoolConverter() },
                { "htmlToUnicode", new HtmlToUnicode() },
                { "dateSelected", new DateSelectedConverter() },
                { "intOne", 1 },
            };

            SetValue(iOSSpecific.Page.UseSafeAreaProperty, true);
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetTabBarIsVisible(this, false);
            BackgroundColor = Color.White;
            Shell.SetBackgroundColor(this, Color.White);

            // Title bar
            TitleBar = new Label
            {
                Style = (Style)FindStaticResource("SubPageTitle"),
            };
            TitleBar.SetBinding(Label.TextProperty, "TrainingPlan.Name");
            Shell.SetTitleView(this, TitleBar);

            var grid = new Grid();

            var scrollView = new ScrollView();
            scrollView.SetBinding(VisualElement.IsVisibleProperty, "IsReady");

            var contentLayout = new StackLayout
            {
                Spacing = 5,
                Margin = new Thickness(20),
            };

            // Images
            var imagesLayout = new StackLayout
            {
                Margin = new Thickness(-20, 0, -20, 15),
            };
            imagesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrainingPlan.Images.Count", converter: (IValueConverter)Resources["intToBool"]));

            indicatorView = new IndicatorView
            {
                Margin = new Thickness(0, 0, 0, 10),
                IndicatorColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center,
            };

            var imagesCarousel = new CarouselView
            {
                HeightRequest = 140,
                MinimumHeightRequest = 140,
                IndicatorView = indicatorView,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Loop = false,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 0,
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    SnapPointsType = SnapPointsType.MandatorySingle,
                },
            };
            imagesCarousel.SetBinding(ItemsView.ItemsSourceProperty, "TrainingPlan.Images");

            var imageTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)imageTemplate).LoadTemplate = new ImageDataTemplate
            {
                parentValues = new object[] { imageTemplate, imagesCarousel, imagesLayout, contentLayout, scrollView, grid, this },
                root = this,
            }.LoadDataTemplate;
            imagesCarousel.ItemTemplate = imageTemplate;
            imagesLayout.Children.Add(imagesCarousel);

            indicatorView.SetDynamicResource(IndicatorView.SelectedIndicatorColorProperty, "Accent");
            var moreThanOneImage = new CompareConverter
            {
                ComparingValue = (IComparable)Resources["intOne"],
                ComparisonOperator = CompareConverter<object>.OperatorType.Greater,
            };
            indicatorView.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrainingPlan.Images.Count", converter: moreThanOneImage));
            imagesLayout.Children.Add(indicatorView);
            contentLayout.Children.Add(imagesLayout);

            // Description
            var descriptionLabel = new Label
            {
                FontSize = 16,
                Margin = new Thickness(0, 0, 0, 10),
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("TrainingPlan.DescriptionText", converter: (IValueConverter)Resources["htmlToUnicode"]));
            contentLayout.Children.Add(descriptionLabel);

            // Goal
            var goalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 5),
            };
            goalLayout.SetBinding(VisualElement.IsVisibleProperty, "TrainingPlan.TargetFinishTime");

            var goalLabel = new Label { FontSize = 14 };
            goalLabel.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_Goal"));
            goalLayout.Children.Add(goalLabel);

            var distanceLabel = new Label { FontSize = 14 };
            distanceLabel.SetBinding(Label.TextProperty, new Binding("TrainingPlan.DisplayDistance", stringFormat: ": {0}"));
            goalLayout.Children.Add(distanceLabel);

            var timeLabel = new Label { FontSize = 14 };
            timeLabel.SetBinding(Label.TextProperty, new Binding("TrainingPlan.DisplayTime", stringFormat: " under {0}"));
            timeLabel.SetBinding(VisualElement.IsVisibleProperty, "TrainingPlan.DisplayTime");
            goalLayout.Children.Add(timeLabel);
            contentLayout.Children.Add(goalLayout);

            // Duration
            var durationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 5),
            };

            var durationTitleLabel = new Label { FontSize = 14 };
            durationTitleLabel.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_Duration"));
            durationLayout.Children.Add(durationTitleLabel);

            var durationLabel = new Label { FontSize = 14 };
            durationLabel.SetBinding(Label.TextProperty, new Binding("TrainingPlan.DisplayDuration", stringFormat: ": {0}"));
            durationLayout.Children.Add(durationLabel);
            contentLayout.Children.Add(durationLayout);

            // Start date
            var startDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 5),
            };

            var startDateTitleLabel = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
            };
            startDateTitleLabel.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_StartDate"));
            startDateLayout.Children.Add(startDateTitleLabel);

            var startDateLabel = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
            };
            startDateLabel.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: ": {0:%d MMMM yyyy}"));
            startDateLayout.Children.Add(startDateLabel);

            var changeDateButton = new Button
            {
                Style = (Style)FindStaticResource("ButtonSecondary"),
                FontSize = 14,
                HeightRequest = 24,
                MinimumHeightRequest = 24,
                CornerRadius = 12,
                Padding = new Thickness(15, 0),
                Margin = new Thickness(10, -5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            Grid.SetColumn(changeDateButton, 1);
            changeDateButton.SetBinding(Button.TextProperty, Translate("Button_TrainingPlan_Change"));
            changeDateButton.Clicked += OpenDateSelector;
            changeDateButton.SetBinding(VisualElement.IsVisibleProperty, "IsDateChangeAllowed");
            startDateLayout.Children.Add(changeDateButton);
            contentLayout.Children.Add(startDateLayout);

            // End date
            var endDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 5),
            };

            var endDateTitleLabel = new Label { FontSize = 14 };
            endDateTitleLabel.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_EndDate"));
            endDateLayout.Children.Add(endDateTitleLabel);

            var endDateLabel = new Label { FontSize = 14 };
            endDateLabel.SetBinding(Label.TextProperty, new Binding("EndDate", stringFormat: ": {0:%d MMMM yyyy}"));
            endDateLayout.Children.Add(endDateLabel);
            contentLayout.Children.Add(endDateLayout);

            // Price and discount
            var priceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
            };
            priceLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrainingPlan.DisplayPrice", converter: new IsNotNullOrEmptyConverter()));

            var priceLabel = new Label { FontSize = 14 };
            priceLabel.SetBinding(Label.TextProperty, new Binding("TrainingPlan.DisplayPrice", stringFormat: "Pris: {0}"));
            priceLayout.Children.Add(priceLabel);

            var discountLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
            };
            discountLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrainingPlan.DisplayDiscount", converter: new IsNotNullOrEmptyConverter()));

            var starInfoTap = new TapGestureRecognizer();
            starInfoTap.Tapped += StarInfo;
            discountLayout.GestureRecognizers.Add(starInfoTap);

            var discountSpan = new Span { FontSize = 14 };
            discountSpan.SetBinding(Span.TextProperty, new Binding("TrainingPlan.DisplayDiscount", stringFormat: " – {0} för"));

            var starMembersSpan = new Span
            {
                Text = " stjärnmedlemmar",
                TextColor = (Color)FindStaticResource("TextLink"),
                FontSize = 14,
            };

            var discountText = new FormattedString();
            discountText.Spans.Add(discountSpan);
            discountText.Spans.Add(starMembersSpan);

            var discountLabel = new Label { FormattedText = discountText };
            discountLayout.Children.Add(discountLabel);

            var starImage = new Image
            {
                Source = "star.png",
                HeightRequest = 20,
                WidthRequest = 20,
            };
            discountLayout.Children.Add(starImage);
            priceLayout.Children.Add(discountLayout);
            contentLayout.Children.Add(priceLayout);

            // Actions
            var sampleWeekButton = new Button
            {
                Style = (Style)FindStaticResource("ButtonSecondary"),
                BorderWidth = 0,
                FontSize = 16,
                Padding = new Thickness(20, 0),
                Margin = new Thickness(0, 20),
            };
            sampleWeekButton.SetBinding(Button.TextProperty, Translate("Button_TrainingPlan_SampleWeek"));
            sampleWeekButton.SetBinding(Button.CommandProperty, "ShowExampleCommand");
            contentLayout.Children.Add(sampleWeekButton);

            var buyButton = new Button
            {
                Style = (Style)FindStaticResource("ButtonPrimary"),
                Padding = new Thickness(40, 0),
            };
            buyButton.SetBinding(Button.TextProperty, Translate("Button_TrainingPlan_Buy"));
            buyButton.SetBinding(Button.CommandProperty, "BuyPlanCommand");
            buyButton.SetBinding(VisualElement.IsVisibleProperty, "IsBuyButtonVisible");
            contentLayout.Children.Add(buyButton);

            var followButton = new Button
            {
                Style = (Style)FindStaticResource("ButtonPrimary"),
                Padding = new Thickness(40, 0),
            };
            followButton.SetBinding(Button.TextProperty, Translate("Button_TrainingPlan_Follow"));
            followButton.SetBinding(Button.CommandProperty, "BuyPlanCommand");
            followButton.SetBinding(VisualElement.IsVisibleProperty, "IsFollowButtonVisible");
            contentLayout.Children.Add(followButton);

            var followingLabel = new Label
            {
                FontFamily = "Bold",
                FontSize = 16,
                HeightRequest = 48,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            followingLabel.SetBinding(Label.TextProperty, Translate("Text_TrainingPlan_Following"));
            followingLabel.SetBinding(VisualElement.IsVisibleProperty, "IsFollowingVisible");
            contentLayout.Children.Add(followingLabel);

            var buyInfoLabel = new Label
            {
                FontFamily = "Light",
                FontSize = 12,
                Margin = new Thickness(0, 30, 0, 0),
            };
            buyInfoLabel.SetBinding(Label.TextProperty, Translate("Text_TrainingPlan_BuyInfo"));
            buyInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TrainingPlan.IsFreeOfCharge", converter: (IValueConverter)Resources["notBool"]));
            contentLayout.Children.Add(buyInfoLabel);

            var followInfoLabel = new Label
            {
                FontFamily = "Light",
                FontSize = 12,
                Margin = new Thickness(0, 30, 0, 0),
            };
            followInfoLabel.SetBinding(Label.TextProperty, Translate("Text_TrainingPlan_FollowInfo"));
            followInfoLabel.SetBinding(VisualElement.IsVisibleProperty, "TrainingPlan.IsFreeOfCharge");
            contentLayout.Children.Add(followInfoLabel);

            scrollView.Content = contentLayout;
            grid.Children.Add(scrollView);

            // Hidden date selector
            dateSelector = new DatePicker
            {
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 0,
            };
            dateSelector.SetBinding(DatePicker.DateProperty, "StartDate");
            dateSelector.SetValue(iOSSpecific.DatePicker.UpdateModeProperty, iOSSpecific.UpdateMode.WhenFinished);

            var dateSelectedBehavior = new EventToCommandBehavior
            {
                EventName = "DateSelected",
                EventArgsConverter = (IValueConverter)Resources["dateSelected"],
            };
            dateSelectedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "DateSelectedCommand");
            dateSelector.Behaviors.Add(dateSelectedBehavior);
            grid.Children.Add(dateSelector);

            // Loading indicator
            var loadingIndicator = new ActivityIndicator
            {
                Color = (Color)FindStaticResource("Primary"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReady", converter: (IValueConverter)Resources["notBool"]) { FallbackValue = "False" });

            var indicatorScale = new OnPlatform<double> { Default = 1 };
            indicatorScale.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "1.5" });
            loadingIndicator.Scale = indicatorScale;
            grid.Children.Add(loadingIndicator);

            Content = grid;
        }

        /// <summary>
        /// Page resources are checked first, then application resources, where a missing key
        /// throws.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
