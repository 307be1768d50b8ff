using dalmedor.Models;
using dalmedor.Services;
using dalmedor.Settings;
using dalmedor.Util;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryProperty(nameof(_workoutId), "workoutId")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutDisplayPage : ContentPage
    {
        private string _workoutId;
        public bool currentUserIsOwner = false;


        public string WorkoutId
        {
            get
            {
                return _workoutId;
            }
            set
            {
                _workoutId = Uri.UnescapeDataString(value);
            }
        }

        public WorkoutDisplayPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {         
            // The page is popped when there is no full internet access, because every step below
            // depends on API calls.
            if (!Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                Navigation.PopAsync();

            await Task.Delay(50);

            // The workout is set as the binding context before the owner lookup, so the page's
            // bindings fill in even when the user request returns null.
            var workout = await API.GetWorkout(_workoutId);
            BindingContext = workout;

            // When no user comes back, the owner-only buttons stay hidden and the name and
            // initials are left as they are.
            var user = await API.GetUser(workout.UserId);

            if(user != null)
            {

                userImage.Source = API.GetUserImageUrlFromPlayload(user.ImageUrl);
                // Only the workout's owner sees the photo and reference buttons; this page's owner
                // flag is set only here.
                if (user.Id == Globals.user.Id)
                {
                    ESButton.IsVisible = true;
                    addPictureButton.IsVisible = true;
                    currentUserIsOwner = true;
                }




                userInitials.Text = user.Initials;
                userName.Text = user.Name + " " + user.Surname;

            }
        }

        public async void EditImageClicked(object sender, EventArgs args)
        {
            Stream fileStream = await ImageSelector.FileStreamFromCameraOrGallery();

            WorkoutImageView.Source = ImageSource.FromStream(() => fileStream);
            WorkoutImageView.Aspect = Aspect.AspectFill;
            WorkoutImageView.Source.Timeout = TimeSpan.FromSeconds(6);

            API.UpdateWorkoutImage(_workoutId, fileStream);
        }


        public async void ShowUser(object sender, EventArgs args)
        {
            // Navigation happens only when the tapped element's binding context is a Workout; any
            // other sender is ignored.
            if ((sender as BindableObject)?.BindingContext is Workout workout)
            {
                await Shell.Current.GoToAsync($"{nameof(OtherUserProfilePage)}?userId={workout.UserId}");
            }
        }

        public async void SetAsReference(object sender, EventArgs args)
        {
            // The reference always has the same file name and saved location, so saving a new
            // reference replaces the previous one.
            var referenceConf = new Reference()
            {
                Name = "star.png",
                SavedLocation = Path.Combine(FileSystem.AppDataDirectory, "workout_details.json")
            };

            // The existing file is deleted first, so the new JSON is the only content in it.
            if (File.Exists(referenceConf.SavedLocation))
                File.Delete(referenceConf.SavedLocation);

            // This writes the current binding context, which is the workout loaded in OnAppearing,
            // so saving before that load finishes writes whatever the context holds at that
            // moment.
            using (StreamWriter writer = new StreamWriter(referenceConf.SavedLocation))
                writer.Write(JsonConvert.SerializeObject(BindingContext));

            // The local file is written before the post, so the file exists by the time the server
            // records the reference.
            await API.Post("/users/" + API.GetCurrentUserID() + "/references", new StringContent(JsonConvert.SerializeObject(referenceConf), System.Text.Encoding.UTF8, "application/json"));

            // Goes back one level once the reference has been posted.
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Row layout: a 50-unit avatar on the left and a name label filling the rest of the row.
        /// </summary>
        private DataTemplate CreateUserRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Margin = new Thickness(0, 5)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                grid.Children.Add(CreateUserAvatar());

                var nameLabel = new Label
                {
                    FontFamily = "Regular",
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", converter: GetResourceConverter("htmlToUnicode")));
                grid.Children.Add(nameLabel);

                return grid;
            });
        }

        /// <summary>
        /// Tile layout: a 50-unit avatar with a single-line first name below it. The -5 side
        /// margins let the name run a little wider than the 50-unit column.
        /// </summary>
        private DataTemplate CreateUserTileTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Margin = new Thickness(0)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

                grid.Children.Add(CreateUserAvatar());

                var firstNameLabel = new Label
                {
                    FontFamily = "Regular",
                    FontSize = 12,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.NoWrap,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(-5, 5, -5, 15)
                };
                Grid.SetRow(firstNameLabel, 1);
                firstNameLabel.SetBinding(Label.TextProperty, new Binding("FirstName", converter: GetResourceConverter("htmlToUnicode")));
                grid.Children.Add(firstNameLabel);

                return grid;
            });
        }

        private AvatarView CreateUserAvatar()
        {
            var avatar = new AvatarView
            {
                Color = Color.FromHex("#999999"),
                TextColor = Color.White,
                FontFamily = "Light",
                Size = 50
            };
            // Items bound to these templates need Initials, ImageSource and Id properties.
            avatar.SetBinding(AvatarView.TextProperty, "Initials");
            avatar.SetBinding(AvatarView.SourceProperty, "ImageSource");

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += ShowUser;
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
            avatar.GestureRecognizers.Add(tapGesture);

            return avatar;
        }

        /// <summary>
        /// The page's own resources are searched before the application's. A key that is missing or
        /// not a converter gives null, and the binding then runs without a converter.
        /// </summary>
        private IValueConverter GetResourceConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;

            return null;
        }
    }
}
