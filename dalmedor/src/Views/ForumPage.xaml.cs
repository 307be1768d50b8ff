/*
 * Code-behind for a forum page with three tabs chosen by a slider: latest threads (Pos 0), the
 * user's threads (1) and categories (2). The chosen tab is saved in Preferences under
 * "forumSliderPos", and each tab switch, settings change or regained connection builds a new
 * ForumViewModel as the binding context. NoInternetAvailable is refreshed on construction, on each
 * appearance and on connectivity events, and InternetTestOK checks it before navigating or
 * composing. A slide-up editor overlay takes a title, text and category for a new thread, and a
 * settings panel writes its switches through CacheService.
 */
using PanCardView;

using Newtonsoft.Json;

using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;

using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.ViewModels;
using dalmedor.Services;

namespace dalmedor.Views
{
	public partial class ForumPage : ContentPage
	{
		/// <summary>
		/// Current tab index (0, 1 or 2), read by SetBindingContext and DisplayItem and changed
		/// only after the slider animation finishes.
		/// </summary>
		int Pos;
		public int DalmedorUserId { get; set; }
		private List<SwipeView> swipeViews { get; set; }
		bool NoInternetAvailable { get; set; }
		ForumSettings forumSettings { get; set; }
		public bool IsSettingsVisible { get; set; }

		/// <summary>
		/// Image picked for the new thread, or null when there is none.
		/// </summary>
		public FileResult Photo { get; set; }
		/// <summary>
		/// When true at OnAppearing, the editor and overlay are left as they are for that one
		/// appearance, and the flag is then cleared.
		/// </summary>
		public bool IsCameraActive { get; set; }


		public ForumPage()
		{
			// The signed-in user is stored as Person JSON, and only its DalmedorId is kept.
			var UserJson = Preferences.Get("User", "");
			if (String.IsNullOrEmpty(UserJson))
			{
				// No user signed in yet ... open login page
				Application.Current.MainPage = new LoginPage();
				// Returning here skips InitializeComponent, the binding context and the
				// connectivity subscription.
				return;
			}
			var user = JsonConvert.DeserializeObject<Person>(UserJson);
			DalmedorUserId = user.DalmedorId;

			forumSettings = CacheService.GetForumSettings();

			InitializeComponent();
			// Each category cell is built by CategoryTemplate, which is given this page as root.
			Categories.ItemTemplate = new DataTemplate(new CategoryTemplate { root = this }.LoadDataTemplate);

			Pos = Preferences.Get("forumSliderPos", 0);
			LatestThreadsLabel.FontFamily = Pos == 0 ? "Bold" : "Regular";
			MyThreadsLabel.FontFamily = Pos == 1 ? "Bold" : "Regular";
			CategoriesLabel.FontFamily = Pos == 2 ? "Bold" : "Regular";
			// Slider moves 100 units per tab, so Pos 2 places it at 200.
			Slider.TranslationX = 100 * Pos;

			IsSettingsVisible = false;

			swipeViews = new List<SwipeView>();

			SetBindingContext();

			// Check internet access
			NoInternetAvailable = Connectivity.NetworkAccess != NetworkAccess.Internet;
			Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
			SetInternetVisibilty(NoInternetAvailable);
		}

		private async void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
		{
			NoInternetAvailable = e.NetworkAccess != NetworkAccess.Internet;
			SetInternetVisibilty(NoInternetAvailable);
			if (!NoInternetAvailable)
			{
				// Wait for connection to settle to avoid timing errors
				await Task.Delay(5000);
				SetBindingContext();
			}
		}

        /// <summary>
        /// The Categories tab uses its own container. Every call creates a new view model from the
        /// current Pos and forumSettings, so the lists are reloaded.
        /// </summary>
        void SetBindingContext()
        {
			ForumContainer.IsVisible = Pos != 2;
			CategoriesContainer.IsVisible = Pos == 2;
			BindingContext = new ForumViewModel(Pos, forumSettings);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (!IsCameraActive)
            {
				SpinnerOverlay.IsVisible = false;
				// Moves the editor a full display height down, off screen. ComposeNewForumThread
				// slides it back to 10.
				CommentEditor.TranslationY = App.DisplayHeightPx;
				CommentOverlay.IsVisible = false;
				NewForumThreadButton.IsEnabled = true;
			}
			IsCameraActive = false;

			NoInternetAvailable = Connectivity.NetworkAccess != NetworkAccess.Internet;
			SetInternetVisibilty(NoInternetAvailable);
		}

		void SetInternetVisibilty(bool unvailable)
		{
			ForumWrapper.IsEnabled = !unvailable;
			NoInternetInfoBox.IsVisible = unvailable;
			NoInternetInfo_Forum.IsVisible = unvailable;
			CategoriesWrapper.IsEnabled = !unvailable;
		}
		public async void GlobalSettingsClicked(object sender, EventArgs e)
		{
			await App.GlobalSettingsClicked();
		}

		public async void SliderTapped(object sender, EventArgs e)
        {
			// CommandParameter is a string. If parsing fails, pos is 0 and the latest-threads tab
			// is chosen.
			int.TryParse((string)((TapGestureRecognizer)((Frame)sender).GestureRecognizers[0]).CommandParameter, out int pos);
			if (pos == Pos)
				return;
			LatestThreadsLabel.FontFamily = pos == 0 ? "Bold" : "Regular";
			MyThreadsLabel.FontFamily = pos == 1 ? "Bold" : "Regular";
			CategoriesLabel.FontFamily = pos == 2 ? "Bold" : "Regular";
			// Duration grows with the tab distance: going from 0 to 2 takes 150 × 2 = 300 ms.
			await Slider.TranslateTo(100 * pos, 0, (uint)(150 * Math.Abs(Pos - pos)), Easing.CubicInOut);
			Pos = pos;
			Preferences.Set("forumSliderPos", pos);

			SetBindingContext();
		}

		async public void DisplayItem(object sender, EventArgs e)
        {
			if (!InternetTestOK())
				return;

			// CommandParameter holds a boxed int, which is a thread id on tabs 0 and 1 and a
			// category id on tab 2. Any other Pos navigates nowhere.
			int threadId = (int)((TapGestureRecognizer)((StackLayout)sender).GestureRecognizers[0]).CommandParameter;
			switch (Pos)
			{
				case 0:     //  New
				case 1:     //  My
					// count is sent empty because this item carries no post count, while
					// DisplayThread sends one.
					await Shell.Current.GoToAsync(string.Format("{0}?id={1}&count=", nameof(ForumThreadPage), threadId));
					break;
				case 2:     //  Categories
					await Shell.Current.GoToAsync(string.Format("{0}?id={1}", nameof(ForumCategoryPage), threadId));
					break;
			}
		}

		async public void DisplayThread(object sender, EventArgs e)
		{
			if (!InternetTestOK())
				return;

			var forumThread = (ForumThread)((TapGestureRecognizer)((StackLayout)sender).GestureRecognizers[0]).CommandParameter;
			await Shell.Current.GoToAsync(string.Format("{0}?id={1}&count={2}", nameof(ForumThreadPage), forumThread.Id, forumThread.PostCount));
		}

		async public void DisplayCategory(object sender, EventArgs e)
		{
			if (!InternetTestOK())
				return;

			var category = (ForumCategory)((TapGestureRecognizer)((StackLayout)sender).GestureRecognizers[0]).CommandParameter;
			await Shell.Current.GoToAsync(string.Format("{0}?id={1}", nameof(ForumCategoryPage), category.Id));
		}


		async void ComposeNewForumThread(object sender, EventArgs e)
		{
			// Any exception from haptics is ignored, so composing goes on without it.
			try { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }

			if (!InternetTestOK())
				return;

			NewForumThreadButton.IsEnabled = false;
			CommentOverlay.Opacity = 0;
			CommentOverlay.IsVisible = true;
			CommentEditor.IsVisible = true;
			// The fade is not awaited, so it runs alongside the editor slide.
			CommentOverlay.FadeTo(1, 400);
			await CommentEditor.TranslateTo(0, 10, 300, Easing.CubicOut);
		}

		async void CommentSendClicked(object sender, EventArgs e)
		{
			if (!InternetTestOK())
				return;

			// Title is checked before text. Each failure shows an alert and puts focus back on the
			// empty field.
			if (string.IsNullOrWhiteSpace(ThreadTitle.Text))
			{
				await Application.Current.MainPage.DisplayAlert("Rubrik saknas", "Du måste ange en rubrik för forumtråden", "OK");
				ThreadTitle.Focus();
				return;
			}
			if (string.IsNullOrWhiteSpace(CommentInput.Text))
			{
				await Application.Current.MainPage.DisplayAlert("Text saknas", "Du måste skriva något", "OK");
				CommentInput.Focus();
				return;
			}

            ShowSpinner("Sparar inlägget...");

			// CreateNewForumThread runs once, 25 ms later on the UI timer. Meanwhile the spinner
			// request is queued and CommentCloseClicked starts closing the editor.
			Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
				{
					CreateNewForumThread(sender, e);
					return false;
				});

			CommentCloseClicked(sender, e);
		}

		/// <summary>
		/// Also restores the category picker, which CategorySelected had swapped for the change
		/// button.
		/// </summary>
		async void CommentCloseClicked(object sender, EventArgs e)
		{
			NewForumThreadButton.IsEnabled = true;
			CommentInput.Unfocus();
			CommentOverlay.FadeTo(0, 400);
			await CommentEditor.TranslateTo(0, App.DisplayHeightPx, 300, Easing.SinIn);
			CommentOverlay.IsVisible = false;
			CommentEditor.IsVisible = false;
			CategoryPicker.IsVisible = true;
			ChangeCategory.IsVisible = false;
		}

		bool InternetTestOK()
		{
			// Shows an orange notice for 5 seconds instead of an alert and tells the caller to
			// stop.
			if (NoInternetAvailable)
			{
				ShowConfirmation("", Color.DarkOrange, "Denna funktion kräver internetanslutning", 5);
				return false;
			}
			return true;
		}

		void ShowSpinner(string text = null)
		{
			// Changes run on the main thread, so this can be called from background code.
			Device.BeginInvokeOnMainThread(() =>
			{
				SpinnerText.Text = text;
				SpinnerText.IsVisible = (!String.IsNullOrEmpty(text));
				SpinnerOverlay.IsVisible = true;
			});
		}

		void ShowConfirmation(string icon, Color iconColor, string text = null, double duration = 2)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				ConfirmationIcon.Text = icon;
				ConfirmationIcon.TextColor = iconColor;
				ConfirmationText.Text = text;
				ConfirmationText.IsVisible = (!String.IsNullOrEmpty(text));
				ConfirmOverlay.IsVisible = true;
			});
			// Hides the overlay after duration seconds (2 by default). CloseOverlay can hide it
			// sooner.
			Device.StartTimer(System.TimeSpan.FromSeconds(duration), () =>
			{
				ConfirmOverlay.IsVisible = false;
				return false;
			});
		}

		void CloseOverlay(object sender, EventArgs e)
		{
			ConfirmOverlay.IsVisible = false;
		}

		void ScrollToTop(object sender, EventArgs e)
		{
			// Both lists are scrolled because either one may be the visible tab.
			Forum.ScrollTo(0, position: ScrollToPosition.MakeVisible, animate: true);
			Categories.ScrollTo(0, position: ScrollToPosition.MakeVisible, animate: true);
		}

		async void StarInfo(object sender, EventArgs e)
		{
			await Browser.OpenAsync("https://www.runnersite.example/Medlemmar/Stjarnmedlemskap.aspx", BrowserLaunchMode.External);
		}

		async void StarOnlyInfo(object sender, EventArgs e)
		{
			await Application.Current.MainPage.DisplayAlert("Bara för stjärnmedlemmar", "Denna funktion är endast tillgänglig för stjärnmedlemmar. Läs mer om stjärnmedlemskap på www.runnersite.example/stjarnmedlem", "OK");
		}

		void ShowUser(object sender, EventArgs e)
		{
			int userId = (int)((TapGestureRecognizer)((View)sender).GestureRecognizers[0]).CommandParameter;
			// Ids below 2 open no user page.
			if (userId < 2)
				return;

			Shell.Current.GoToAsync(string.Format("{0}?userId={1}", nameof(UserPage), userId));
		}

		public void OnSettingsToggleEvent(object sender, EventArgs e)
		{
			ShowSettings();
		}

		/// <summary>
		/// Toggles the panel. The overlay stays visible during a fade-out and is hidden only after
		/// the awaited title scale finishes. The frame rests at 25 when open and at 305 when
		/// closed.
		/// </summary>
		async void ShowSettings()
		{
			var visible = !IsSettingsVisible;
			SettingsOverlay.Opacity = visible ? 0 : 1;
			SettingsOverlay.IsVisible = true;
			SettingsOverlay.FadeTo(visible ? 1 : 0, 250);
			SettingsFrame.TranslateTo(0, visible ? 25 : 305, 250);
			SettingsTitle.FontFamily = visible ? "Aleo" : "Light";
			await SettingsTitle.ScaleTo(visible ? 1.0 : 0.75, 250);
			SettingsOverlay.IsVisible = visible;
			SettingsOpener.IsVisible = !visible;
			SettingsCloser.IsVisible = visible;
			IsSettingsVisible = visible;
		}

		void OnHideReadThreadsToggled(object sender, ToggledEventArgs e)
		{
			// These three filters rebind straight away, so the lists reload with the new setting.
			forumSettings.HideReadThreads = ((Switch)sender).IsToggled;
			CacheService.SetForumSettings(forumSettings);
			SetBindingContext();
		}

		void OnHideLastThreadsToggled(object sender, ToggledEventArgs e)
		{
			// Saved as the inverse of the switch: switched on means HideLastThreads is false.
			forumSettings.HideLastThreads = !((Switch)sender).IsToggled;
			CacheService.SetForumSettings(forumSettings);
			SetBindingContext();
		}

		void OnHideBuyAndSellToggled(object sender, ToggledEventArgs e)
		{
			forumSettings.HideBuyAndSell = ((Switch)sender).IsToggled;
			CacheService.SetForumSettings(forumSettings);
			SetBindingContext();
		}

		void OnSortDescendingToggled(object sender, ToggledEventArgs e)
		{
			// The sort switches only save the setting. It takes effect at the next
			// SetBindingContext.
			forumSettings.SortDescending = ((Switch)sender).IsToggled;
			CacheService.SetForumSettings(forumSettings);
		}

		void OnSortHierarchicalToggled(object sender, ToggledEventArgs e)
		{
			forumSettings.SortHierarchical = ((Switch)sender).IsToggled;
			CacheService.SetForumSettings(forumSettings);
		}

		async Task LoadPhotoAsync(FileResult photo)
		{
			// canceled
			if (photo == null)
			{
				CommentImageContainer.IsVisible = false;
				CommentImageDelete.IsVisible = false;
				Photo = null;
				return;
			}
			Photo = photo;

			// Display image
			Stream stream = await Photo.OpenReadAsync();
			// The bytes are copied once so the FromStream factory can make a new stream each time
			// the image is loaded. A MemoryStream is converted directly.
			byte[] bytes = (stream is MemoryStream) ? ((MemoryStream)stream).ToArray() : ReadFully(stream);
			CommentImage.Source = ImageSource.FromStream(() => new MemoryStream(bytes));

			CommentImageContainer.IsVisible = true;

			CommentImageDelete.IsVisible = true;
		}

		/// <summary>
		/// Copies from the stream's current position to its end into a new array.
		/// </summary>
		private byte[] ReadFully(System.IO.Stream input)
		{
			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				input.CopyTo(ms);
				return ms.ToArray();
			}
		}

		void OnImageDeleteClick(object sender, EventArgs e)
		{
			Photo = null;
			CommentImage.Source = null;
			CommentImageContainer.IsVisible = false;
			CommentImageDelete.IsVisible = false;
		}

		/// <summary>
		/// After a category is chosen, the picker is swapped for a button that brings it back.
		/// </summary>
		void CategorySelected(object sender, EventArgs e)
		{
			CategoryPicker.IsVisible = false;
			ChangeCategory.IsVisible = true;
		}

		void ChangeCategoryClicked(object sender, EventArgs e)
		{
			CategoryPicker.IsVisible = true;
			ChangeCategory.IsVisible = false;
		}
    }
}
