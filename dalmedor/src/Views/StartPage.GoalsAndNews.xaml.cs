/*
 * Handles the start page's goals and news sections: it toggles and persists whether the goals list
 * is expanded, shows or hides a goal's detail overlay with its donut drawing, and removes news
 * items while recording their ids in preferences.
 */
using dalmedor.ViewModels;
using System;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class StartPage : ContentPage
    {
        private void ExpandGoals(object sender, EventArgs e)
        {
            GoalsCollection.IsVisible = !GoalsCollection.IsVisible;
            // The icon rests at 0 degrees while the list shows and at 180 while it is hidden.
            GoalsOpenerIcon.RotateXTo(GoalsCollection.IsVisible ? 0 : 180, 250);
            Preferences.Set("IsStartPageGoalsExpanded", GoalsCollection.IsVisible);
        }

        private void GoalDetailsClicked(object sender, EventArgs e)
        {
            var param = ((TappedEventArgs)e).Parameter;
            Models.Goal goal = (Models.Goal)param;
            GoalDetails.BindingContext = goal;
            SkCanvasView.InvalidateSurface();
            // Each open adds this goal's DrawDonut, and GoalDetailsHide removes it for the goal it
            // receives, so opens and hides must pair on the same goal.
            SkCanvasView.PaintSurface += goal.DrawDonut;

            if (!string.IsNullOrWhiteSpace(GoalsCacheDate.Text))
            { 
                GoalDetailsCacheDate.Text = GoalsCacheDate.Text; 
            }

            GoalDetailsFromCache.IsVisible = GoalsFromCache.IsVisible;
            GoalDetails.IsVisible = true;
        }

        private void GoalDetailsHide(object sender, EventArgs e)
        {
            var param = ((TappedEventArgs)e).Parameter;
            Models.Goal goal = (Models.Goal)param;
            SkCanvasView.PaintSurface -= goal.DrawDonut;
            GoalDetails.IsVisible = false;
        }

        private void DeleteNews(object sender, EventArgs e)
        {
            var param = ((TappedEventArgs)e).Parameter;
            // The carousel's selected index picks the removed item; the tap parameter only
            // supplies the stored id.
            int itemToDelete = (int)param;
            ((FeedViewModel)BindingContext).RemoveNews(newsCarousel.SelectedIndex);

            string hiddenNews = Preferences.Get("HiddenNewsIds", string.Empty);
            // Ids accumulate semicolon-joined: from an empty value, hiding 5 then 3 stores ";5"
            // then ";5;3".
            Preferences.Set("HiddenNewsIds", string.Join(";", hiddenNews, itemToDelete.ToString()));
        }
    }
}
