/*
 * Loads one training plan entity by id and turns its videos, then its images, into carousel items
 * in that order. It sizes the carousel from the longest item text. The constructor starts the load
 * without awaiting it, and id 0 leaves an empty carousel with height 0.
 */
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using System.Collections.ObjectModel;
using System;

namespace dalmedor.ViewModels
{
    public class TrainingPlanDetailsViewModel : BaseViewModel
    {
        public TrainingPlanEntity TrainingDetails { get; set; }
        public ObservableCollection<CarouselItem> CarouselItems { get; set; }
        public double CarouselHeight { get; set; }

        public TrainingPlanDetailsViewModel(int id)
        {
            CarouselItems = new ObservableCollection<CarouselItem>();
            CarouselHeight = 0;

            GetTrainingDetails(id);
        }

        private async void GetTrainingDetails(int id)
        {
            if (id == 0)
            {
                return;
            }

            var tpe = await ApiService.GetTrainingPlanEntityAsync(id);

            var maxTextLength = 0;

            foreach (var v in tpe.Videos)
            {
                var ci = new CarouselItem
                {
                    ImageUrl = v.ThumbUrl,
                    Name = v.Name,
                    Caption = v.Caption,
                    Text = v.Description,
                    Link = v.VideoUrl,
                    IsVideo = true
                };
                // CarouselItems is an ObservableCollection, so each Add already notifies the view;
                // the later notification re-signals the same instance.
                CarouselItems.Add(ci);
                if (ci.Text != null && ci.Text.Length > maxTextLength)
                {
                    maxTextLength = ci.Text.Length;
                }
            }
            foreach (var i in tpe.Images)
            {
                var ci = new CarouselItem() { ImageUrl = i.ImageUrl, Name = i.Name, Caption = i.Caption, Text = i.Text, Link = i.Link, IsVideo = false };
                CarouselItems.Add(ci);
                if (ci.Text != null && ci.Text.Length > maxTextLength)
                {
                    maxTextLength = ci.Text.Length;
                }
            }

            // Height is 0 with no items, 120 when no item has text, else 30 per whole 50
            // characters of the longest text plus 150. Example: 120 characters gives 120 / 50 = 2
            // in integer division, so 2 * 30 + 150 = 210.
            CarouselHeight = CarouselItems.Count > 0 ? (maxTextLength > 0 ? maxTextLength / 50 * 30 + 150 : 120) : 0 ;
            TrainingDetails = tpe;
            OnPropertyChanged(nameof(TrainingDetails));
            OnPropertyChanged(nameof(CarouselHeight));
            OnPropertyChanged(nameof(CarouselItems));
        }
    }
}
