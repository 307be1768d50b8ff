/*
 * Shows one image from a URL, given either to the constructor or as the Shell query parameter
 * imageUrl. While the page is visible, it sends a message that allows landscape, and it sends the
 * reverse message when it disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using dalmedor.Tags;
using PanCardView.Extensions;

namespace dalmedor.Views
{
    [QueryProperty("_imageUrl", "imageUrl")]
    public partial class ImageDisplayPage : ContentPage
    {
        int timersRunning = 0;

        /// <summary>
        /// Write-only target for the imageUrl query parameter: Shell sets it after the
        /// parameterless constructor runs, and the image loads then.
        /// </summary>
        public string _imageUrl
        {
            set { LoadImage(value); }
        }

        public string ImageUrl { get; set; }

        public ImageDisplayPage()
        {
            InitializeComponent();
        }

        public ImageDisplayPage(string imageUrl)
        {
            InitializeComponent();

            LoadImage(imageUrl);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(typeof(ContentPage), "AllowLandscape");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send(typeof(ContentPage), "PreventLandscape");
        }

        void LoadImage(string imageUrl)
        {
            ImageUrl = imageUrl;

            TheImage.Source = ImageUrl;
        }

        void ClosePage(object sender, EventArgs e)
        {
            // ".." navigates back one level in the Shell stack.
            Shell.Current.GoToAsync("..");
        }
    }
}
