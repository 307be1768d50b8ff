/*
 * Validates the Goal bound to the tapped save button, sends a valid goal through ApiService and
 * reloads the view model's goals on success; an invalid goal gets each failing field tinted pink
 * and the edit card shaken.
 */
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.ViewModels;
using dalmedor.ViewModels.Modules;
using System;
using Xamarin.Forms;

namespace dalmedor.Views.Modules
{
    [QueryProperty(nameof(Pos), "pos")]
    public partial class GoalsTemplate : ContentView
    {
        async void OnSaveClicked(Object sender, System.EventArgs e)
        {
            var button = (Button)sender;
            // The button's CommandParameter must hold a Goal, or the cast throws.
            var t = (Goal)button.CommandParameter;

            // A null DalmedorIds makes the null-conditional count comparison false, so a null list
            // fails validation like an empty one.
            if (t.DalmedorIds?.Count > 0 && t.GoalType != Goal.GoalTypeEnum.None && t.TargetValue != 0 && !string.IsNullOrWhiteSpace(t.Name))
            {
                if (await ApiService.SetGoalAsync(t))
                {
                    ((GoalsViewModel)BindingContext).GetGoals();
                }
                // Runs whether or not the save succeeded.
                GoalEditHideClicked(null, null);
            } else
            {
                editName.BackgroundColor = string.IsNullOrWhiteSpace(t.Name) ? Color.LightPink : Color.Transparent;
                // Both sport pickers use the same check.
                editSelectedSport.BackgroundColor = t.DalmedorIds == null || t.DalmedorIds.Count == 0 ? Color.LightPink : Color.Transparent;
                editSelectedSports.BackgroundColor = t.DalmedorIds == null || t.DalmedorIds.Count == 0 ? Color.LightPink : Color.Transparent;
                editTargetValue.BackgroundColor = t.TargetValue == 0 ? Color.LightPink : Color.Transparent;
                editGoalType.BackgroundColor = t.GoalType == Goal.GoalTypeEnum.None ? Color.LightPink : Color.Transparent;

                // Shake: tilt to 5°, six 80 ms swings alternating -5°/5°, then 0°, about 560 ms
                // total.
                await GoalEditCard.RotateTo(5, 40, Easing.CubicInOut);
                for (int i = 0; i < 6; i++)
                    await GoalEditCard.RotateTo(i % 2 == 0 ? -5 : 5, 80, Easing.CubicInOut);
                await GoalEditCard.RotateTo(0, 40, Easing.CubicInOut);
            }
        }
    }
}
