/*
 * Code-behind for a Xamarin.Forms Shell page that edits a workout. Shell query parameters set PeId
 * and the write-only _workoutId, and the latter's setter builds a WorkoutEditViewModel with
 * whatever PeId holds at that moment, so if PeId arrives later the view model gets the earlier
 * value (0 by default). The UI handlers share the IsDirty flag: edits set it, each load clears it,
 * and closing asks for confirmation only while it is set. Deleting calls ApiService, switches
 * overlays, stores a "RefreshCalendar" preference and navigates back two levels.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using dalmedor.Views;
using dalmedor.Models;
using dalmedor.ViewModels;
using dalmedor.Services;
using dalmedor.Utils;

namespace dalmedor.Views
{
    [QueryProperty(nameof(PeId), "peId")]
    [QueryProperty(nameof(_workoutId), "workoutId")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutEditPage : ContentPage
    {
        public int PeId { get; set; }

        /// <summary>
        /// Has only a setter, so it serves as the target of the "workoutId" query parameter, and
        /// each assignment reloads the page.
        /// </summary>
        public int _workoutId
        {
            set
            {
                this.WorkoutId = value;
                LoadWorkout();
            }
        }

        public int WorkoutId { get; set; }

        public bool IsDirty { get; set; } = false;

        public WorkoutEditPage()
        {
            InitializeComponent();
        }

        void LoadWorkout()
        {

            // Replacing the binding context discards any edits held by the previous view model.
            BindingContext = new WorkoutEditViewModel(this.WorkoutId, this.PeId);

            DistanceUnitsPicker.BindingContext = BindingContext;
            DistanceUnitsPicker.SetBinding(Picker.ItemsSourceProperty, "DistanceUnits");
            // Selects the first distance unit after the items source is bound.
            DistanceUnitsPicker.SelectedIndex = 0;
            IsDirty = false;

        }

        public async void GlobalSettingsClicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Logga ut", "Vill du logga ut?", "Ja", "Nej");
            if (answer)
            {
                Preferences.Remove("User");
                Application.Current.MainPage = new LoginPage();
            }
        }

        public async void CloseClicked(object sender, EventArgs e)
        {
            bool answer = false;
            if (IsDirty)
            {
                // The accept button here means "keep editing", so true keeps the page open; when
                // nothing is dirty, answer stays false and the page closes at once.
                answer = await DisplayAlert("Avbryt?", "Vill du avsluta utan att spara dina ändringar?", "Nej, fortsätt redigera", "Ja, avsluta");
            }
            if (!answer)
            {
                await Shell.Current.GoToAsync("..");
            }
        }

        async void DeleteWorkout(object sender, EventArgs e)
        {
            if (!await DisplayAlert("Vill du verkligen radera passet?", "Detta går inte att ångra", "Ja, radera", "Nej, avbryt"))
            {
                return;
            }

            SpinnerOverlay.IsVisible = true;
            // Synchronous call whose result selects either the success overlay path or the error
            // alert.
            bool isDeleted = ApiService.DeleteWorkout(this.WorkoutId);
            if (isDeleted)
            {
                SpinnerOverlay.IsVisible = false;
                DeletedOverlay.IsVisible = true;
                Preferences.Set("RefreshCalendar", true);
                // The callback returns false, so the timer fires once; "../.." pops two pages
                // after the two-second success overlay.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    Shell.Current.GoToAsync("../..");
                    return false;
                });
            }
            else
            {
                SpinnerOverlay.IsVisible = false;
                await DisplayAlert("Passet kunde inte raderas", null, "OK");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true suppresses the default back handling, and Shell navigation replaces
            // it.
            Shell.Current.GoToAsync("..");
            return true;
        }

        void BorgValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Previously shown value, which is 0 if the label text does not parse.
            int.TryParse(BorgValueLabel.Text, out var borg0);
            int borg = (int)((Slider)sender).Value;
            // The cast truncates, and anything below 6 becomes 0, e.g. 5.9 → 5 → 0, which hides
            // the number through opacity.
            if (borg < 6)
            {
                borg = 0;
            }
            // Updates and the haptic click happen only when the whole number changes, not on every
            // slider movement.
            if (borg != borg0)
            {
                BorgValueLabel.Text = borg.ToString();
                BorgValueLabel.Opacity = borg == 0 ? 0 : 1;
                BorgTextLabel.Text = TextUtils.Translate($"Borg_{borg}");
                HapticFeedback.Perform(HapticFeedbackType.Click);
                IsDirty = true;
            }
        }

        void BorgValueDragComplete(object sender, EventArgs e)
        {
            // Snaps the slider to the displayed integer, e.g. 13.6 → 13.
            int.TryParse(BorgValueLabel.Text, out var borg);
            ((Slider)sender).Value = borg;
        }

        void EquipmentTapped(object sender, EventArgs e)
        {
            // Group index -1 means the collection is treated as ungrouped.
            EquipmentCollection.ScrollTo(0, -1, ScrollToPosition.MakeVisible, true);
            IsDirty = true;
        }

        void FriendTapped(object sender, EventArgs e)
        {
            FriendsCollection.ScrollTo(0, -1, ScrollToPosition.MakeVisible, true);
            IsDirty = true;
        }

        void SetDirty(object sender, EventArgs e)
        {
            IsDirty = true;
        }

        void DeleteImage_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The delete glyph may appear either as the literal XAML entity text or as the decoded
            // character, and both count.
            var isDeletable = button.Text == "&#xf2ed;" || button.Text == "\uF2ED";
            // Toggles between the two glyphs, and the first child of the parent grid dims to 0.2
            // while marked.
            button.Text = isDeletable ? "\uF0E2" : "\uF2ED";
            button.FontSize = isDeletable ? 18 : 22;
            ((VisualElement)((Grid)button.Parent).Children[0]).Opacity = isDeletable ? 0.2 : 1;
        }

        void ToggleMoreFieldsClicked(object sender, EventArgs e)
        {
            // One-way reveal: the button hides itself, and nothing here shows it again.
            MoreFieldsGrid.IsVisible = true;
            ((Button)sender).IsVisible = false;
        }

        void SportPickerOpenClick(object sender, EventArgs e)
        {
            // Focusing the picker opens its selection dialog.
            SportPicker.Focus();
        }

        void WorkoutTypePickerOpenClick(object sender, EventArgs e)
        {
            WorkoutTypePicker.Focus();
        }

        void RoutePickerOpenClick(object sender, EventArgs e)
        {
            RoutePicker.Focus();
        }

    }
}
