/*
 * Adds a timelapse click handler to the TrainingPlans page, whose XAML is compiled and whose Pos
 * property receives the Shell navigation query value "pos".
 */
using dalmedor.Models;
using dalmedor.Services;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Pos), "pos")]

    public partial class TrainingPlans : ContentPage
    {

        void OnTimelapseClicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
