/*
 * Applies the "pos" query parameter and handles the edit button. The parameter picks one of two
 * tab states for the title, slider, tab labels and filter picker. The edit button loads a record
 * by the button's StyleId and shows it in a modal report page.
 */
using dalmedor.Classes;
using dalmedor.Modules.AlertNotification;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PanCardView;
using Syncfusion.SfChart.XForms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace dalmedor.Views
{
    [QueryProperty("Pos", "pos")]
    public partial class TrainingPlans : ContentPage
    {
        private int pos;
        /// <summary>
        /// Shell navigation sets this through the QueryProperty mapping. Only 0 and 1 change the
        /// view; any other value is stored but leaves the controls as they were.
        /// </summary>
        public int Pos
        {
            set
            {
                pos = value;

                if (pos == 0)
                {
                    TitleBar.Text = "Kommande defekter";
                    Slider.Margin = new Thickness(4, -5, 0, 0);
                    MyProgramsLabel.TextColor = dalmedor.Resources.StartPage.TextColorBlack;
                    AllProgramsLabel.TextColor = dalmedor.Resources.StartPage.TextColorDarkGray;
                    FilterPicker.Title = "Upcoming sprints";
                }
                else if (pos == 1)
                {
                    TitleBar.Text = "Pågående defekter";
                    Slider.Margin = new Thickness(373, -5, 0, 0);
                    MyProgramsLabel.TextColor = dalmedor.Resources.StartPage.TextColorDarkGray;
                    AllProgramsLabel.TextColor = dalmedor.Resources.StartPage.TextColorBlack;
                    FilterPicker.Title = "Active sprints";
                }
            }
        }

        private async void onEditBtnClicked(object sender, EventArgs e)
        {
            // The StyleId must parse as an integer, or Convert.ToInt32 throws FormatException; a
            // null StyleId becomes 0.
            var walkAbout = await App.ApiClient.GetWalkAbout(Convert.ToInt32(((Button)(sender)).StyleId));
            await Navigation.PushModalAsync(new WalkAboutReport(walkAbout));
        }
    }
}
