/*
 * Builds the "Mer" menu as a list of PageItem entries, each with an icon glyph, a font, a label
 * and a Shell navigation command, and offers a command that refreshes locally cached data. The
 * workout and goals entries, and the cache button, appear only for users whose DalmedorId is
 * greater than 1. UpdateCache asks for confirmation, reloads the selection collection into the
 * cache, removes three stored preferences, then shows a spinner followed by an OK mark for two
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using dalmedor.Models;
using dalmedor.Services;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace dalmedor.ViewModels
{
    public class MoreViewModel : BaseViewModel
    {
        // Class properties
        public List<PageItem> PageItems { get; set; }
        public ImageSource UserAvatar { get; set; }
        public bool IsUpdateCacheVisible { get; set; }
        public bool IsSpinnerVisible { get; set; }
        public bool IsOkVisible { get; set; }


        // Constructor
        public MoreViewModel()
        {
            Title = "Mer";

            List<PageItem> pageItems = new List<PageItem>();

            Person me = Person.GetUser();
            UserAvatar = me.AvatarSource;
            // Uses the same threshold as the extra menu items below.
            IsUpdateCacheVisible = me.DalmedorId > 1;
            IsSpinnerVisible = false;
            IsOkVisible = false;

            if(me.DalmedorId > 1)
            {
                pageItems.Add(new PageItem { Icon = "\uF319", IconFont = "Icons", Text = "Manuellt träningspass", Command = new Command(async () => await Shell.Current.GoToAsync("WorkoutEditPage?workoutId=0")), IsActive = true });
                // pos=1 matches the current-goals position of the goals slider.
                pageItems.Add(new PageItem { Icon = "\uF648", IconFont = "Icons", Text = "Mina mål", Command = new Command(async () => await Shell.Current.GoToAsync("GoalsPage?pos=1")), IsActive = true });
            }

            pageItems.Add(new PageItem { Icon = "\uF46D", IconFont = "Icons", Text = "Träningsprogram", Command = new Command(async () => await Shell.Current.GoToAsync("TrainingPlans")), IsActive = true });

            // This entry has IsSection set and no text or command, and it divides the list into
            // two groups.
            pageItems.Add(new PageItem { Icon = "", Text = "", Command = null, IsActive = true, IsSection = true});

            pageItems.Add(new PageItem { Icon = "\uF2F7", IconFont = "Icons", Text = "Datalagringspolicy", Command = new Command(async () => await Shell.Current.GoToAsync("PrivacyPolicy")), IsActive = true });
            pageItems.Add(new PageItem { Icon = "§", IconFont = "Regular", Text = "Användarvillkor", Command = new Command(async () => await Shell.Current.GoToAsync("TermsPage")), IsActive = true });
            pageItems.Add(new PageItem { Icon = "\uF05A", IconFont = "Icons", Text = "Om appen", Command = new Command(async () => await Shell.Current.GoToAsync("AboutPage")), IsActive = true });
            pageItems.Add(new PageItem { Icon = "\uF82D", IconFont = "Icons", Text = "Kontakt", Command = new Command(async () => await Shell.Current.GoToAsync("ContactPage")), IsActive = true });

            PageItems = pageItems;
        }

        public ICommand UpdateCacheCommand {
            get
            {
                // Returns a new Command on every read.
                return new Command(UpdateCache);
            }
        }

        public async void UpdateCache()
        {
            if (await Application.Current.MainPage.DisplayAlert("Uppdatera cache", "Av prestandaskäl lagras viss data här i telefonen. Det gäller i första hand de val som kan göras när ett träningspass registreras eller redigeras: Skor och annan utrustning, egna träningstyper, rundor samt träningskompisar. Har du ändrat något av detta på dalmedor.example under det senaste dygnet kan telefonens cache behöva uppdateras. Det tar normalt bara några sekunder.", "Uppdatera", "Inte nu"))
            {
                IsSpinnerVisible = true;
                OnPropertyChanged("IsSpinnerVisible");

                // Awaited, so the preferences below are removed only after the new selection
                // collection has been stored.
                CacheService.SetSelectionCollection(await ApiService.GetSelectionCollectionAsync(Person.GetUserDalmedorId()));

                // These stored values are discarded together with the selection cache.
                Preferences.Remove("TodaysTraining");
                Preferences.Remove("HiddenNewsIds");
                Preferences.Remove("News");

                IsSpinnerVisible = false;
                IsOkVisible = true;
                OnPropertyChanged("IsSpinnerVisible");
                OnPropertyChanged("IsOkVisible");

                // Returning false makes the timer fire only once, hiding the OK mark after two
                // seconds.
                Device.StartTimer(TimeSpan.FromSeconds(2), () => {
                    IsOkVisible = false;
                    OnPropertyChanged("IsOkVisible");
                    return false;
                });
            }
        }

        /// <summary>
        /// One menu row; every entry built above sets IsActive to true.
        /// </summary>
        public class PageItem
        {
            public string Icon { get; set; }
            public string IconFont { get; set; }
            public string Text { get; set; }
            public ICommand Command { get; set; }
            public bool IsActive { get; set; }
            public bool IsSection { get; set; }
        }
    }
}
