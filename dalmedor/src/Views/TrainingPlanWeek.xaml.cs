/*
 * Shows one week of a training plan, choosing its view model from the Shell query values "week"
 * and "planId": week 0 gives the plan-wide model, and any other week gives the personal one.
 * Tapping an entry opens its details page. A per-entry button opens an action sheet whose choices
 * depend on whether the entry is done, GPS-enabled or linked to a logged workout.
 */
using System;
using dalmedor.Models.TrainingPlans;
using dalmedor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Week), "week")]
    [QueryProperty(nameof(PlanId), "planId")]
    public partial class TrainingPlanWeek : ContentPage
    {
		int week;
		int? planId;
		public int Week {
			get => week;
			set {
				week = value;
				// The view model is only rebuilt here once planId has arrived; until then the
				// PlanId setter builds it using whatever Week holds.
				if (planId.HasValue)
					SetBindingContext(planId.Value, week);
			}
		}

		/// <summary>
		/// Shell applies query properties in no fixed order, so if "planId" arrives before "week",
		/// Week is still 0 and the non-personal view model is built until "week" arrives and rebuilds it.
		/// </summary>
		public int PlanId {
			set { planId = value; SetBindingContext(value, Week); }
		}

		public TrainingPlanWeek()
        {
            InitializeComponent();
        }

		void SetBindingContext(int planId, int week)
		{
			// Week 0 means no personal week was given, so the plan-wide view model is used.
			if (week == 0)
			{
				BindingContext = new TrainingPlanWeekViewModel(planId, week);
			}
			else {
				BindingContext = new PersonalTrainingPlanWeekViewModel(planId, week);
			}
		}
		async void TrainingPlanDetailsClicked(object sender, EventArgs e)
		{
			var entityId = 0;
			var planId = 0;
			var week = 0;
			// The tapped item's type decides which ids are read. A TrainingPlanEntity leaves week
			// at 0, and any other parameter type still navigates with all three ids at 0.
			if (((TappedEventArgs)e).Parameter is PersonalTrainingPlanEntity)
			{
				var pe = (PersonalTrainingPlanEntity)((TappedEventArgs)e).Parameter;
				entityId = pe.TrainingPlanEntityId;
				planId = pe.PersonalTrainingPlanId;
				week = pe.WeekNumber;
			} else if (((TappedEventArgs)e).Parameter is TrainingPlanEntity)
			{
				var pe = (TrainingPlanEntity)((TappedEventArgs)e).Parameter;
				entityId = pe.Id;
				planId = pe.TrainingPlanId;
			}
			await Shell.Current.GoToAsync($"{nameof(TrainingPlanDetails)}?entityId={entityId}&planId={planId}&week={week}");
		}

		async void TrainingPlanMenuClicked(object sender, EventArgs e)
		{
			// The button's CommandParameter must be a PersonalTrainingPlanEntity, or this cast
			// throws.
			var pe = (PersonalTrainingPlanEntity)((Button)sender).CommandParameter;
			// Choices whose condition fails are passed as null and omitted, so a done entry with
			// WorkoutIdDalmedor 5 shows only "Visa ditt träningspass". Cancel or dismissal falls
			// to default.
			string action = await Shell.Current.DisplayActionSheet(pe.Title, "Avbryt", null, (!pe.IsDone && pe.IsGpsEnabled) ? "Logga med GPS" : null, (!pe.IsDone) ? "Registrera manuellt" : null, (pe.IsDone && pe.WorkoutIdDalmedor>0) ? "Visa ditt träningspass" : null);
			switch (action)
			{
				case "Logga med GPS":
					await Shell.Current.GoToAsync($"GpsPage?peId={pe.Id}");
					break;
				case "Registrera manuellt":
					await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId=0&peId={pe.Id}");
					break;
				case "Visa ditt träningspass":
					await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={pe.WorkoutIdDalmedor}");
					break;
				case "Koppla till befintligt pass":
					await Shell.Current.DisplayAlert("Kommer snart!", null, "OK");
					break;
				case "Ej genomfört":
					await Shell.Current.DisplayAlert("Ej genomfört pass", "Vill du ta bort markeringen som visar att detta planerade pass är genomfört?" + ((pe.WorkoutIdDalmedor>0) ? " Ditt registrerade pass kommer fortfarande att finnas kvar i din träningsdagbok." : ""), "Ja, ta bort markeringen", "Nej, behåll markeringen");
					break;
				default:
					break;
			}

		}
	}
}
