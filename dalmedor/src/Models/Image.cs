/*
 * Holds one image record and works out where to load it from: a server-relative uri, raw base64
 * data or an http address.
 */
using dalmedor.Services;
using System;
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class Image
    {
        public int Id { get; set; }
        public string Data { get; set; }
        public string Type { get; set; }
        public string Url { get; set; }
        public LatLong LatLong { get; set; }
        public DateTime Timestamp { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Caption { get; set; }
        public string Link { get; set; }
        public string Uri { get; set; }
        public string ImageUrl
        {
            get
            {
                // A "uri:" prefix is replaced by ApiService.T3Url with exactly one slash between:
                // "uri:a.jpg" and "uri:/a.jpg" both give T3Url + "/a.jpg".
                if(!String.IsNullOrEmpty(Uri) && Uri.StartsWith("uri:"))
                    return $"{ApiService.T3Url}{(Uri[4].Equals('/') ? "" : "/")}{Uri.Substring(4)}";

                if (!String.IsNullOrEmpty(Data))
                {
                    // Data not starting with "http" is taken as base64 and wrapped in a data URI
                    // with Type as the MIME type; with neither source the result is empty.
                    if(Data.IndexOf("http") != 0)
                        return $"data:{Type};base64,{Data}";
                    return Data;
                }

                return "";
            }
        }
        public bool IsCaptionVisible { get => !string.IsNullOrWhiteSpace(Caption); }
        public bool Deleted { get; set; }
        public bool IsDeletable { get; set; } = true;

        public Command ToggleDeleteCommand
        {
            get => new Command(() => Deleted = !Deleted);
        }

    }
}
