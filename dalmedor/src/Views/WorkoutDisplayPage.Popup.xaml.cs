/*
 * Binds a new WorkoutDisplayViewModel to the page and exposes the "workoutId" query parameter as a
 * property that reads and writes that view model's WorkoutId.
 */
using System;
using dalmedor.Models;
using dalmedor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.SfChart.XForms;

namespace dalmedor.Views
{
    [QueryProperty(nameof(_workoutId), "workoutId")]
    public partial class WorkoutDisplayPage : ContentPage
    {
        public WorkoutDisplayPage ()
        {
            InitializeComponent ();

            // This must come before the _workoutId check below, because the property's getter and
            // setter both cast BindingContext to use it.
            BindingContext = new WorkoutDisplayViewModel (Navigation, ToolbarItems, workoutId: null);

            // Reads WorkoutId back from the view model just created; OpenPopUp runs when it is
            // null or empty.
            if (String.IsNullOrEmpty (_workoutId)) {
                OpenPopUp ();
            }
        }

        public string Activity;
        public string ActivityIcon;

        public string _workoutId {
            set {
                var comparisonViewModel = this.BindingContext as WorkoutDisplayViewModel;
                // A query value of "" is stored as null, while "42" is stored as "42".
                comparisonViewModel.WorkoutId = String.Compare (value, String.Empty) == 0 ? null : value.ToString ();
            }
            get {
                var comparisonViewModel = this.BindingContext as WorkoutDisplayViewModel;
                return comparisonViewModel.WorkoutId;
            }
        }
    }
}
