/*
 * Shows one workout, which Shell picks by a URI-escaped "workoutId" query value, along with its
 * owner's name, initials and picture. OnAppearing loads the workout into BindingContext, then
 * loads its owner, and reveals the edit controls when the owner is the signed-in user. Picking an
 * image shows it at once and uploads it. Tapping the owner opens their profile. Setting the
 * workout as a reference saves the current BindingContext to a local JSON file, posts a reference
 * record and navigates back, so it depends on OnAppearing having set the binding first.
 */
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
    [QueryProperty(nameof(WorkoutId), "workoutId")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutDisplayPage : ContentPage
    {
        private string _workoutId;
        /// <summary>
        /// Set to true only in OnAppearing, when the workout's owner matches Globals.user.
        /// </summary>
        public bool currentUserIsOwner = false;


        public string WorkoutId
        {
            get
            {
                return _workoutId;
            }
            set
            {
                // Query values arrive URI-escaped, so "a%20b" is stored as "a b".
                _workoutId = Uri.UnescapeDataString(value);
            }
        }

        public WorkoutDisplayPage()
        {
            InitializeComponent();
        }

        protected async override void OnAppearing()
        {         
            // Without internet access, the page asks to be popped from the navigation stack.
            if (!Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
                Navigation.PopAsync();

            await Task.Delay(50);

            var workout = await API.GetWorkout(_workoutId);
            BindingContext = workout;

            // The workout has to load first, because its UserId is what selects the owner.
            var user = await API.GetUser(workout.UserId);

            // When no user comes back, the owner details stay empty and the edit controls stay
            // hidden.
            if(user != null)
            {

                userImage.Source = API.GetUserImageUrlFromPlayload(user.ImageUrl);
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
            // The image is buffered into bytes so that display and upload can each get their own
            // fresh stream over the same data.
            byte[] imageBytes;
            using (var memoryStream = new MemoryStream())
            {
                await fileStream.CopyToAsync(memoryStream);
                imageBytes = memoryStream.ToArray();
            }

            // The factory builds a new stream on every call, so the source can be read more than
            // once.
            WorkoutImageView.Source = ImageSource.FromStream(() => new MemoryStream(imageBytes));
            WorkoutImageView.Aspect = Aspect.AspectFill;
            WorkoutImageView.Source.Timeout = TimeSpan.FromSeconds(6);

            API.UpdateWorkoutImage(_workoutId, new MemoryStream(imageBytes));
        }


        public async void ShowUser(object sender, EventArgs args)
        {
            // Navigation uses the workout's owner when the tapped element's binding context is a
            // Workout, otherwise the tap's command parameter; any other sender is ignored.
            if ((sender as BindableObject)?.BindingContext is Workout workout)
            {
                await Shell.Current.GoToAsync($"{nameof(OtherUserProfilePage)}?userId={workout.UserId}");
            }
            else if (args is TappedEventArgs tapped && tapped.Parameter != null)
            {
                await Shell.Current.GoToAsync($"{nameof(OtherUserProfilePage)}?userId={tapped.Parameter}");
            }
        }

        public async void SetAsReference(object sender, EventArgs args)
        {
            var referenceConf = new Reference()
            {
                Name = "star.png",
                SavedLocation = Path.Combine(FileSystem.AppDataDirectory, "workout_details.json")
            };

            // Any previously saved workout is removed before the current binding is written.
            if (File.Exists(referenceConf.SavedLocation))
                File.Delete(referenceConf.SavedLocation);

            using (StreamWriter writer = new StreamWriter(referenceConf.SavedLocation))
                writer.Write(JsonConvert.SerializeObject(BindingContext));

            // The reference record is sent as UTF-8 JSON to the current user's references
            // endpoint.
            await API.Post("/users/" + API.GetCurrentUserID() + "/references", new StringContent(JsonConvert.SerializeObject(referenceConf), System.Text.Encoding.UTF8, "application/json"));

            // ".." goes back one level in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }
    }
}
