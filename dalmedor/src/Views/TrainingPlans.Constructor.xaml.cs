/*
 * Page code-behind that scrolls its list to the workout plan after the one whose Pos matches the
 * "pos" navigation query value.
 */
using dalmedor.Services;
using dalmedor.Utils;
using dalmedor.ViewModels;
using Syncfusion.SfChart.XForms;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryProperty(nameof(Pos), "pos")]
    public partial class TrainingPlans : ContentPage
    {
        public TrainingPlans()
        {
            InitializeComponent();
        }






        public int Pos
        {
            set
            {
                // An empty plan list or a non-matching BindingContext throws, and the exception is
                // discarded without scrolling.
                try
                {
                    var _context = (TrainingPlansViewModel)BindingContext;
                    // With three plans and a match at index 2, index becomes 3, equal to Count, so
                    // the line below wraps to the first plan.
                    var index = _context.WorkoutPlans.IndexOf(_context.WorkoutPlans.FirstOrDefault(x => x.Pos == value)) + 1;
                    this.Content2.ScrollTo(_context.WorkoutPlans[index < _context.WorkoutPlans.Count ? index : 0]);
                }
                catch { }
            }
        }
    }
}
