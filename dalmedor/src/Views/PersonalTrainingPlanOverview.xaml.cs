/*
 * Builds the training plan overview page entirely in code, and the route's planId creates a view
 * model that becomes the binding source for the page's controls. Content is shown once IsReady is
 * true, with a spinner until then. The change button focuses a hidden date picker whose
 * DateSelected event, converted to the new date, runs DateSelectedCommand. Two overlays, each
 * shown while its view model flag is true, report an update or a deletion.
 */
using dalmedor.Converters;
using dalmedor.Services;
using dalmedor.ViewModels;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CompareConverter = Xamarin.CommunityToolkit.Converters.CompareConverter;
using iOSDatePicker = Xamarin.Forms.PlatformConfiguration.iOSSpecific.DatePicker;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace dalmedor.Views
{
    [QueryProperty(nameof(PlanId), "planId")]
    public partial class PersonalTrainingPlanOverview : ContentPage
    {
        Label TitleBar;
        IndicatorView indicatorView;
        DatePicker dateSelector;

        /// <summary>
        /// Set-only: each assignment builds a fresh view model for that id and replaces
        /// BindingContext, so every binding re-resolves.
        /// </summary>
        public int PlanId
        {
            set { BindingContext = new PersonalTrainingPlanOverviewViewModel(value); }
        }

        public PersonalTrainingPlanOverview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focusing the zero-height picker opens it; dateSelector exists only after
        /// InitializeComponent has run.
        /// </summary>
        void OpenDateSelector(object sender, System.EventArgs e)
        {
            dateSelector.Focus();
        }

        private object LoadImageTemplate()
        {
            return TrainingPlanOverview.CreateImageTemplate().CreateContent();
        }

        /// <summary>
        /// Children added later to layoutGrid draw on top, so the picker, spinner and overlays
        /// cover the scroll view. The carousel shows when the plan has any image, and its indicator
        /// only with two or more.
        /// </summary>
        private void InitializeComponent()
        {
            var intToBool = new IntToBoolConverter();
            var notBool = new NotBoolConverter();
            var htmlToUnicode = new HtmlToUnicode();
            var dateSelected = new DateSelectedConverter();
            var intOne = 1;

            Resources = new ResourceDictionary
            {
                { "intToBool", intToBool },
                { "notBool", notBool },
                { "htmlToUnicode", htmlToUnicode },
                { "dateSelected", dateSelected },
                { "intOne", intOne }
            };

            SetValue(iOSPage.UseSafeAreaProperty, true);
            Shell.SetNavBarHasShadow(this, false);
            Shell.SetTabBarIsVisible(this, false);
            BackgroundColor = Color.White;

            TitleBar = new Label
            {
                Style = (Style)Application.Current.Resources["SubPageTitle"]
            };
            TitleBar.SetBinding(Label.TextProperty, "PersonalTrainingPlan.Plan.Name");
            Shell.SetTitleView(this, TitleBar);

            // Image carousel with its page indicator
            indicatorView = new IndicatorView
            {
                Margin = new Thickness(0, 10, 0, 0),
                IndicatorColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 10,
                VerticalOptions = LayoutOptions.Center
            };
            indicatorView.SetDynamicResource(IndicatorView.SelectedIndicatorColorProperty, "Accent");
            indicatorView.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                "PersonalTrainingPlan.Plan.Images.Count",
                converter: new CompareConverter
                {
                    ComparingValue = intOne,
                    ComparisonOperator = CompareConverter.OperatorType.Greater
                }));

            var imageCarousel = new CarouselView
            {
                HeightRequest = 140,
                MinimumHeightRequest = 140,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Loop = false,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 0,
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    SnapPointsType = SnapPointsType.MandatorySingle
                },
                ItemTemplate = new DataTemplate(LoadImageTemplate)
            };
            imageCarousel.SetBinding(ItemsView.ItemsSourceProperty, "PersonalTrainingPlan.Plan.Images");
            imageCarousel.IndicatorView = indicatorView;

            var imagesLayout = new StackLayout
            {
                Margin = new Thickness(-20, 0, -20, 20)
            };
            imagesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("PersonalTrainingPlan.Plan.Images.Count", converter: intToBool));
            imagesLayout.Children.Add(imageCarousel);
            imagesLayout.Children.Add(indicatorView);

            var descriptionLabel = new Label
            {
                FontSize = 15,
                Margin = new Thickness(0, 0, 0, 10)
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("PersonalTrainingPlan.Plan.DescriptionText", converter: htmlToUnicode));

            // Goal
            var goalLayout = CreateInfoRow();
            goalLayout.SetBinding(VisualElement.IsVisibleProperty, "PersonalTrainingPlan.Plan.TargetFinishTime");

            var goalCaption = new Label { FontSize = 14 };
            goalCaption.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_Goal"));
            goalLayout.Children.Add(goalCaption);

            var goalDistance = new Label { FontSize = 14 };
            goalDistance.SetBinding(Label.TextProperty, new Binding("PersonalTrainingPlan.Plan.DisplayDistance", stringFormat: ": {0}"));
            goalLayout.Children.Add(goalDistance);

            var goalTime = new Label { FontSize = 14 };
            goalTime.SetBinding(Label.TextProperty, new Binding("PersonalTrainingPlan.Plan.DisplayTime", stringFormat: " under {0}"));
            goalTime.SetBinding(VisualElement.IsVisibleProperty, "PersonalTrainingPlan.Plan.DisplayTime");
            goalLayout.Children.Add(goalTime);

            // Duration
            var durationLayout = CreateInfoRow();

            var durationCaption = new Label { FontSize = 14 };
            durationCaption.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_Duration"));
            durationLayout.Children.Add(durationCaption);

            var durationValue = new Label { FontSize = 14 };
            durationValue.SetBinding(Label.TextProperty, new Binding("PersonalTrainingPlan.Plan.DisplayDuration", stringFormat: ": {0}"));
            durationLayout.Children.Add(durationValue);

            // Start date
            var startDateLayout = CreateInfoRow();

            var startDateCaption = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center
            };
            startDateCaption.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_StartDate"));
            startDateLayout.Children.Add(startDateCaption);

            var startDateValue = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center
            };
            startDateValue.SetBinding(Label.TextProperty, new Binding("StartDate", stringFormat: ": {0:%d MMMM yyyy}"));
            startDateLayout.Children.Add(startDateValue);

            var changeDateButton = new Button
            {
                Style = (Style)Application.Current.Resources["ButtonSecondary"],
                FontSize = 14,
                HeightRequest = 24,
                MinimumHeightRequest = 24,
                CornerRadius = 12,
                Padding = new Thickness(15, 0),
                Margin = new Thickness(10, -5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(changeDateButton, 1);
            changeDateButton.SetBinding(Button.TextProperty, Translate("Button_TrainingPlan_Change"));
            changeDateButton.Clicked += OpenDateSelector;
            changeDateButton.SetBinding(VisualElement.IsVisibleProperty, "IsDateChangeAllowed");
            startDateLayout.Children.Add(changeDateButton);

            // End date
            var endDateLayout = CreateInfoRow();

            var endDateCaption = new Label { FontSize = 14 };
            endDateCaption.SetBinding(Label.TextProperty, Translate("Label_TrainingPlan_EndDate"));
            endDateLayout.Children.Add(endDateCaption);

            var endDateValue = new Label { FontSize = 14 };
            endDateValue.SetBinding(Label.TextProperty, new Binding("EndDate", stringFormat: ": {0:%d MMMM yyyy}"));
            endDateLayout.Children.Add(endDateValue);

            var changeDateInfo = new Label
            {
                FontFamily = "Light",
                FontSize = 12
            };
            changeDateInfo.SetBinding(Label.TextProperty, Translate("Text_TrainingPlan_ChangeDateInfo"));
            changeDateInfo.SetBinding(VisualElement.IsVisibleProperty, "IsChangeDateInfoVisible");

            var currentWeekButton = new Button
            {
                Style = (Style)Application.Current.Resources["ButtonPrimary"],
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(25, 0),
                Margin = new Thickness(0, 20, 0, 0)
            };
            currentWeekButton.SetBinding(Button.TextProperty, Translate("Button_TrainingPlan_CurrentWeek"));
            currentWeekButton.SetBinding(Button.CommandProperty, "ShowCurrentWeekCommand");

            var leaveButton = new Button
            {
                FontFamily = "Regular",
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(25, 0),
                TextColor = Color.Red,
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 20, 0, 0)
            };
            leaveButton.SetBinding(Button.TextProperty, Translate("Button_TrainingPlan_Leave"));
            leaveButton.SetBinding(Button.CommandProperty, "DeletePersonalTrainingPlan");

            var contentLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(20)
            };
            contentLayout.Children.Add(imagesLayout);
            contentLayout.Children.Add(descriptionLabel);
            contentLayout.Children.Add(goalLayout);
            contentLayout.Children.Add(durationLayout);
            contentLayout.Children.Add(startDateLayout);
            contentLayout.Children.Add(endDateLayout);
            contentLayout.Children.Add(changeDateInfo);
            contentLayout.Children.Add(currentWeekButton);
            contentLayout.Children.Add(leaveButton);

            var scrollView = new ScrollView
            {
                Content = contentLayout
            };
            scrollView.SetBinding(VisualElement.IsVisibleProperty, "IsReady");

            // Hidden date picker opened from the change button
            dateSelector = new DatePicker
            {
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 0
            };
            dateSelector.SetBinding(DatePicker.DateProperty, "StartDate");
            dateSelector.SetValue(iOSDatePicker.UpdateModeProperty, Xamarin.Forms.PlatformConfiguration.iOSSpecific.UpdateMode.WhenFinished);

            var dateSelectedBehavior = new EventToCommandBehavior
            {
                EventName = "DateSelected",
                EventArgsConverter = dateSelected
            };
            dateSelectedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "DateSelectedCommand");
            dateSelector.Behaviors.Add(dateSelectedBehavior);

            // Loading indicator
            var loadingIndicator = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["Primary"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReady", converter: notBool) { FallbackValue = false });

            var indicatorScale = new OnPlatform<double> { Default = 1 };
            indicatorScale.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = 1.5 });
            loadingIndicator.Scale = indicatorScale;

            var updatedOverlay = CreateStatusOverlay("\uF058", Color.LightGreen, "Ok_TrainingPlan_Updated", "IsUpdatedVisible");
            var deletedOverlay = CreateStatusOverlay("\uF057", Color.DarkRed, "Ok_TrainingPlan_Deleted", "IsDeletedVisible");

            var layoutGrid = new Grid();
            layoutGrid.Children.Add(scrollView);
            layoutGrid.Children.Add(dateSelector);
            layoutGrid.Children.Add(loadingIndicator);
            layoutGrid.Children.Add(updatedOverlay);
            layoutGrid.Children.Add(deletedOverlay);

            Content = layoutGrid;
        }

        private static StackLayout CreateInfoRow()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 5)
            };
        }

        private static ContentView CreateStatusOverlay(string icon, Color iconColor, string textKey, string visibilityPath)
        {
            var iconLabel = new Label
            {
                Text = icon,
                TextColor = iconColor,
                FontFamily = "Icons",
                FontSize = 72,
                HorizontalOptions = LayoutOptions.Center
            };

            var messageLabel = new Label
            {
                FontFamily = "Bold",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 0)
            };
            messageLabel.SetBinding(Label.TextProperty, Translate(textKey));

            var messageLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };
            messageLayout.Children.Add(iconLabel);
            messageLayout.Children.Add(messageLabel);

            var messageFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 25f,
                BackgroundColor = Color.White,
                HeightRequest = 200,
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = messageLayout
            };

            var overlay = new ContentView
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 0.4),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = messageFrame
            };
            // FallbackValue false keeps the overlay hidden while visibilityPath cannot be
            // resolved.
            overlay.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath) { FallbackValue = false });

            return overlay;
        }

        /// <summary>
        /// Asks a TranslateExtension for the binding of key, passing no service provider.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
