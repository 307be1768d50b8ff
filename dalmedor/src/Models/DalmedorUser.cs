/*
 * Holds one user's profile as plain settable properties and derives display values from them:
 * first name, initials, star-member status and image addresses. Each derived value is recomputed
 * on every read, except ImageSource, which returns an explicitly assigned source when there is
 * one.
 */
using dalmedor.Services;
using dalmedor.Utils;
using System;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class DalmedorUser
    {
        private ImageSource? imageSource;
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Club { get; set; }
        public int Birthyear { get; set; }
        public int Gender { get; set; }
        public string Bio { get; set; }
        public string Goals { get; set; }
        public Image? Avatar { get; set; }
        public bool RegisterHeartrate { get; set; }
        public bool RegisterBorg { get; set; }
        public int anvbild { get; set; }
        public DateTime StarMemberDate { get; set; }
        /// <summary>
        /// True only while StarMemberDate lies after the current local time, so an unset date
        /// (DateTime.MinValue) never counts.
        /// </summary>
        public bool IsStarMember { get => StarMemberDate > DateTime.Now; }

        public bool IsUsed { get; set; }
        public string FirstName
        {
            get 
            {
                return !string.IsNullOrWhiteSpace(Name) ? Name.Split(' ')[0] : "";
            }
        }

        public string Initials
        { 
            get 
            {
                if (string.IsNullOrWhiteSpace(Name))
                    return "";

                // Empty entries are dropped so repeated spaces add no letters: "Anna  Maria Berg"
                // gives "AMB".
                var names = Name.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                var sb = new StringBuilder();
                foreach(var n in names)
                    sb.Append(n[0]);

                return sb.ToString();
            }
        }

        public ICommand ToggleFriend { get; set; }

        public ImageSource ImageSource
        {
            get 
            {
                // A source set through the setter wins; otherwise a new URI source is built on
                // each read from Avatar.Url, or from the Id-based avatar path when there is no
                // avatar or its Url is empty.
                if (imageSource != null)
                    return imageSource;

                return ImageSource.FromUri(new Uri(
                    Avatar == null || string.IsNullOrEmpty(Avatar.Url) 
                    ? $"https://dalmedor.example/Files/avatar_100/avatar_{Id}.jpg" 
                    : Avatar.Url));
            }
            set => imageSource = value;
        }

        public string UserImage
        {
            get 
            {
                // Only anvbild equal to 1 yields an address; any other value gives null.
                if(anvbild == 1)
                    return $"https://www.dalmedor.example/Files/anvbilder/anvbild{Id}.jpg";

                return null;
            }
        }

    }
}
