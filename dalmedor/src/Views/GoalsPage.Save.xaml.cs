/*
 * Validates and saves the goal bound to the edit card's button. Missing fields are highlighted and
 * the card shakes. Otherwise the goal is sent to ApiService, the list reloads on success and the
 * editor closes. The button stays disabled while this runs.
 */
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.ViewModels;
using PanCardView.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
	public partial class GoalsPage : ContentPage
	{
		public async void GoalSaveClicked(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			button.IsEnabled = false;

			var goal = button.CommandParameter as Goal;

			// A goal needs a name, at least one id in DalmedorIds, a known GoalType and a nonzero
			// TargetValue.
			if (goal.DalmedorIds == null || goal.DalmedorIds.Count == 0 || goal.GoalType == Enumerations.GoalType.Unknown || goal.TargetValue == 0 || string.IsNullOrWhiteSpace(goal.Name))
			{
				editName.BackgroundColor = string.IsNullOrWhiteSpace(goal.Name) ? Color.LightPink : Color.Transparent;
				editSelectedSport.BackgroundColor = goal.DalmedorIds == null || goal.DalmedorIds.Count == 0 ? Color.LightPink : Color.Transparent;
				editSelectedSports.BackgroundColor = goal.DalmedorIds == null || goal.DalmedorIds.Count == 0 ? Color.LightPink : Color.Transparent;
				editTargetValue.BackgroundColor = goal.TargetValue == 0 ? Color.LightPink : Color.Transparent;
				editGoalType.BackgroundColor = goal.GoalType == Enumerations.GoalType.Unknown ? Color.LightPink : Color.Transparent;

				// The shake tilts the card to 5 degrees, then makes six 80 ms swings alternating
				// between -5 and 5, then returns to 0.
				await GoalEditCard.RotateTo(5, 40, Easing.CubicInOut);
				for (int i = 0; i < 6; i++)
					await GoalEditCard.RotateTo(i % 2 == 0 ? -5 : 5, 80, Easing.CubicInOut);
				await GoalEditCard.RotateTo(0, 40, Easing.CubicInOut);
				button.IsEnabled = true;
				return;
			}

			// Dates are converted to local time only for goals whose Id is 0.
			if (goal.Id == 0)
			{
				goal.DateFrom = goal.DateFrom.ToLocalTime();
				goal.DateTo = goal.DateTo.ToLocalTime();
			}

			if (await ApiService.SetGoalAsync(goal))
				(BindingContext as GoalsViewModel).GetGoals();

			// The editor closes even when SetGoalAsync returns false.
			GoalEditHideClicked(null, null);

			button.IsEnabled = true;
		}
	}
}
