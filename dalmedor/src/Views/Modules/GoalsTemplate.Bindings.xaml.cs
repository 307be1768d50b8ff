/*
 * Wires the goals view's controls to data in code, with binding paths resolved against each
 * element's binding context: the period labels, cache notice and goal list use the view model,
 * while the detail and edit controls use a single Goal.
 */
using Xamarin.Forms;
using dalmedor.Models;
using dalmedor.ViewModels.Modules;

namespace dalmedor.Views.Modules
{
    public partial class GoalsTemplate : ContentView
    {
        private void ApplyBindings()
        {
            foreach (var label in new[] { PreviousGoalsLabel, CurrentGoalsLabel, FutureGoalsLabel })
            {
                // Each label gets its own recognizer; the binding names no source, so
                // SliderCommand is looked up on the label's context.
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(GoalsTemplateViewModel.SliderCommand));
                label.GestureRecognizers.Add(tap);
            }

            GoalsFromCache.SetBinding(IsVisibleProperty, nameof(GoalsTemplateViewModel.IsGoalsFromCache));
            GoalsCacheDate.SetBinding(Span.TextProperty, nameof(GoalsTemplateViewModel.GoalsCacheTime));

            GoalsCollection.SetBinding(BindableLayout.ItemsSourceProperty, nameof(GoalsTemplateViewModel.MyGoals));
            // Each generated label takes one item of MyGoals as its context, so Name is read from
            // that Goal.
            BindableLayout.SetItemTemplate(GoalsCollection,
                      new DataTemplate(() =>
                      {
                          var nameLabel = new Label();
                          nameLabel.SetBinding(Label.TextProperty, nameof(Goal.Name));
                          return nameLabel;
                      }));

            GoalDetailsFromCache.SetBinding(IsVisibleProperty, nameof(Goal.IsDataFromCache));

            editName.SetBinding(Entry.TextProperty, nameof(Goal.Name));
            editSelectedSports.SetBinding(IsVisibleProperty, nameof(Goal.IsStarMember));
            editSelectedSport.SetBinding(Picker.ItemsSourceProperty, nameof(Goal.SportNames));
            // The picker's SelectedIndex is a position within SportNames, so SelectedSport is
            // treated as an index into that list.
            editSelectedSport.SetBinding(Picker.SelectedIndexProperty, nameof(Goal.SelectedSport));
        }
    }
}
