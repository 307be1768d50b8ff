/*
 * Shows a race-finish screen: Shell navigation sets the "raceId" query value, the setter resolves
 * which race to show and binds a RaceFinishViewModel, and GoBack returns with zeroed query values.
 */
using System;
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views {
    [QueryProperty(nameof(RaceId), "raceId")]
    public partial class RaceFinishPage : ContentPage {

        public int RaceId {
            set {
                SetRace(value);
            }
        }

        public RaceFinishPage() {
            InitializeComponent();
        }

        public async void GoBack(object sender, EventArgs e) {
            // ".." pops one page and passes regId=0 and testDistance=0 to it.
            await Shell.Current.GoToAsync("..?regId=0&testDistance=0");
        }

        private void SetRace(int raceId) {
            Registration registration = CacheService.GetRegistration();
            // A cached registration Id of -1 binds race 0, ignoring the passed id.
            if ((registration?.Id ?? 0) == -1) {
                BindingContext = new RaceFinishViewModel(0);
                return;
            }
            // Falls back from the query value, to the cached registration's RaceId, to an API
            // lookup by the cached result's RegistrationId.
            if(raceId == 0) {
                raceId = registration?.RaceId ?? 0;
                if(raceId == 0) {
                    SendingResult sr = ApiService.GetRegistration(CacheService.GetResult()?.RegistrationId ?? 0);
                    raceId = sr?.RaceId ?? 0;
                }
            }
            BindingContext = new RaceFinishViewModel(raceId);
        }

    }
}
