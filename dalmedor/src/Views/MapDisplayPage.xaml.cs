/*
 * Shows a recorded activity's route on a map with start, finish and optional distance markers. The
 * activity id arrives through either the constructor or the Shell "activityId" query. Both paths
 * end in LoadActivity, which fills Locations and the shared track polyline that SetKmMarkers
 * reuses later. The lap buttons slide a selector panel in and out and pass their CommandParameter
 * to SetKmMarkers as a distance in kilometres.
 */
using System;
using System.Collections.Generic;
using dalmedor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryProperty(nameof(_activityId), "activityId")]
    public partial class MapDisplayPage : ContentPage
    {
        /// <summary>
        /// Raw locations, including zero points, kept for SetKmMarkers; null until LoadActivity
        /// runs.
        /// </summary>
        List<Location> Locations;

        /// <summary>
        /// Shell sets this write-only property from the query string, and setting it loads the
        /// activity at once.
        /// </summary>
        public int _activityId { set { LoadActivity(value); } }

        public int ActivityId { get; set; }

        /// <summary>
        /// The one polyline on the page, holding only non-zero points; its first and last points
        /// become the start and finish pins.
        /// </summary>
        Polyline track = new Polyline
        {
            StrokeColor = Color.FromHex("ff60d7"),
            StrokeWidth = 3,
        };

        public MapDisplayPage()
        {
            InitializeComponent();
            
        }

        public MapDisplayPage(int activityId)
        {
            InitializeComponent();
            LoadActivity(activityId);
        }

        void LoadActivity(int activityId)
        {
            ActivityId = activityId;

            Locations = ApiService.GetLocations(activityId);

            // The bounds start inverted, so the first valid point sets both the minimum and the
            // maximum.
            var latmin = 90d;
            var latmax = -90d;
            var lonmin = 180d;
            var lonmax = -180d;

            foreach (var location in Locations)
            {
                var position = new Position(location.Latitude, location.Longitude);
                // A point at exactly (0,0) is treated as having no fix and is left out of the
                // track and the bounds.
                if (location.Latitude != 0 || location.Longitude != 0)
                {
                    track.Geopath.Add(position);

                    if (location.Latitude < latmin)
                        latmin = location.Latitude;
                    if (location.Latitude > latmax)
                        latmax = location.Latitude;

                    if (location.Longitude < lonmin)
                        lonmin = location.Longitude;
                    if (location.Longitude > lonmax)
                        lonmax = location.Longitude;
                }
            }

            map.MapElements.Add(track);

            if (track.Geopath.Count > 0)
            {
                map.Pins.Add(new Pin
                {
                    Label = "Start",
                    Position = track.Geopath[0],
                    Type = PinType.SearchResult,
                });

                map.Pins.Add(new Pin
                {
                    Label = "Mål",
                    Position = track.Geopath[track.Geopath.Count - 1],
                    Type = PinType.SearchResult,
                });
            }

            // The radius is 0.6 of the larger of the box's width and height, measured along its
            // southern and western edges. A box 2 km wide and 1 km tall gives a radius of 1.2 km.
            var center = new Position((latmin + latmax) / 2, (lonmin + lonmax) / 2);
            var lat = Distance.FromKilometers(
                Math.Max(
                    Distance.BetweenPositions(new Position(latmin, lonmin), new Position(latmin, lonmax)).Kilometers, 
                    Distance.BetweenPositions(new Position(latmin, lonmin), new Position(latmax, lonmin)).Kilometers
                ) * 0.6
            );

            map.MoveToRegion(MapSpan.FromCenterAndRadius(center, lat));
        }


        public async void SetKmMarkers(double lapDist)
        {
            // Clearing also removes the start and finish pins, which is why they are added again
            // below.
            map.Pins.Clear();

            if (lapDist == 0 || track.Geopath.Count == 0) {
                await LapInfo.FadeTo(0, 250);
                LapInfo.IsVisible = false;
                return;
            }

            map.Pins.Add(new Pin
            {
                Label = "Start",
                Position = track.Geopath[0],
                Type = PinType.SearchResult,
            });

            map.Pins.Add(new Pin
            {
                Label = "Mål",
                Position = track.Geopath[track.Geopath.Count - 1],
                Type = PinType.SearchResult,
            });

            // prevPos starts at latitude zero, so the first point adds no distance. A
            // zero-latitude point also breaks the sum for the segment that follows it.
            var prevPos = new Position(0, 0);

            double kmCount = 0;
            double kmSet = lapDist;

            foreach (var location in Locations)
            {
                var position = new Position (location.Latitude, location.Longitude);
                if (position.Latitude != 0 && prevPos.Latitude != 0)
                {
                    kmCount += Distance.BetweenPositions(prevPos, position).Kilometers;
                    // Each point can place only one marker. With lapDist 1, a kmCount reaching
                    // 1.05 pins "1 km" and moves the target to 2.
                    if (kmCount > kmSet) {
                        // The label shows time since the first location, formatted as H:mm:ss by
                        // turning the tick difference into a DateTimeOffset.
                        map.Pins.Add(new Pin
                        {
                            Label = string.Format("{0} km • {1:H:mm:ss}", kmSet, new DateTimeOffset(location.Timestamp.Ticks - Locations[0].Timestamp.Ticks, TimeSpan.Zero)),
                            Position = position,
                            Type = PinType.Generic,
                        });

                        kmSet += lapDist;
                    }
                }
                prevPos = position;
            }


            LapInfo.IsVisible = true;
            await LapInfo.FadeTo(1, 250);
        }


        public async void CloseClicked(Object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }

        void ToggleMarkerSelector(Object sender, EventArgs e) {
            // Slides the selector into view. SetLapMarkers moves it back off-screen to x -100.
            LapMarkersSelector.TranslateTo(10, 35, 250);
        }

        void SetLapMarkers(Object sender, EventArgs e) {
            // A CommandParameter that cannot be parsed as a number leaves the markers unchanged. A
            // value of 0 removes them.
            if (double.TryParse((sender as Button).CommandParameter.ToString(), out var val)) {
                SetKmMarkers(val);
            }

            LapMarkersSelector.TranslateTo(-100, 35, 250);
        }

    }
}
