using Newtonsoft.Json;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class Person
    {
        public int Id { get; set; }
        public int UserTypeId { get; set; }
        public int OrganizationId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public int GenderId { get; set; }
        public string Avatar { get; set; }
        public string Url { get; set; }
        public bool IsOrgContact { get; set; }
        public int DalmedorId { get; set; }
        public string DalmedorToken { get; set; }
        public bool Active { get; set; }
        public string FirstNameLastName
        {
            get 
            {
                return FirstName + " " + LastName;
            }
        }

        public ImageSource AvatarSource
        {
            get 
            {
                // A DalmedorId of 0 or less uses the generic avatar image.
                return ImageSource.FromUri(new Uri(DalmedorId > 0
                    ? $"{Services.ApiService.DalmedorUrl}/Files/avatar_100/avatar_{DalmedorId}.jpg"
                    : Services.ApiService.DalmedorUrl + $"/Images/avatar_n.jpg"));
            }
        }

        /// <summary>
        /// Reads the user stored as JSON under "User". When nothing is stored it returns an empty
        /// Person, so DalmedorId is 0.
        /// </summary>
        public static Person GetUser()
        {
            var userJson = Preferences.Get("User", "");
            if (!string.IsNullOrEmpty(userJson))
            {
                return JsonConvert.DeserializeObject<Person>(userJson);
            }
            else
            {
                return new Person();
            }
        }

        public static int GetUserDalmedorId()
        {
            var user = GetUser();
            return user.DalmedorId;
        }

        /// <summary>
        /// Tells whoever listens ("GoalsUpdated") that the user's goals have changed.
        /// </summary>
        public static void TriggerGoalsUpade()
        {
            MessagingCenter.Send<object>(typeof(Person), "GoalsUpdated");
        }
    }
}
