/*
 * Sets up a page that opens with its date picker on the Monday of the current week and exposes a
 * fixed list of four achievements for display. The constructor builds the XAML components first,
 * then sets the date, the title and the achievement list. Setting the list through its property
 * raises a change notification.
 */
using dalmedor.Model;
using dalmedor.Service;
using dalmedor.ViewModels;
using syfc = Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace dalmedor.Views
{
    [QueryProperty(nameof(PlanId), "planId")]
    public partial class PersonalTrainingPlanOverview : ContentPage
    {
        public PersonalTrainingPlanOverview()
        {
            InitializeComponent();

            var monday = GetCurrentWeekMonday();

            // The picker starts on the current week's Monday, not on today's date.
            dateSelector.Date = monday;

            Title = "Personal Training Plan Overview";

            Achievements = CreateAchievements();
            

        }

        private List<PlanAchievement> CreateAchievements()
        {
            var imageUrl = "https://cdn.jpegmini.com/user/images/slider_puffin_before_mobile.jpg";

            var page1 = new PlanAchievement { AchievementTitle = "10 days in a row!", WeekText = "You've completed 10 workouts in a row! This means a celebratory bird visited your plan! You can find it below.", ImageUrl = imageUrl };
            var page2 = new PlanAchievement { AchievementTitle = "20 days in a row!", WeekText = "You've completed 20 workouts in a row! This means a celebratory cake visited your plan! You can find it below.", ImageUrl = imageUrl };
            var page3 = new PlanAchievement { AchievementTitle = "30 days in a row!", WeekText = "You've completed 30 workouts in a row! This means a celebratory footwear visited your plan! You can find it below.", ImageUrl = imageUrl };
            // The fourth entry has empty week text and no image.
            var page4 = new PlanAchievement { AchievementTitle = "Last Active: 5 days ago", WeekText = "", ImageUrl = null };

            return new List<PlanAchievement>() { page1, page2, page3, page4 };
        }

        private List<PlanAchievement> achievements;

        public List<PlanAchievement> Achievements
        {
            get => achievements;
            set
            {
                achievements = value;
                // With no argument, the notification takes the caller's name, so it names
                // Achievements.
                OnPropertyChanged();
            }
        }

        public DateTime GetCurrentWeekMonday()
        {
            // DayOfWeek counts Sunday as 0, so Wednesday gives 3 - 1 = 2, and the result is two
            // days back.
            int offset = DateTime.Today.DayOfWeek - DayOfWeek.Monday;
            // Sunday gives -1. Mapping it to 6 places Sunday in the week that began six days
            // earlier, not the following Monday.
            if (offset == -1)
                offset = 6;
            return DateTime.Today.AddDays(-(offset));
        }
    }
}
