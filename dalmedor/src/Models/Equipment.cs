/*
 * Describes a piece of sports equipment owned by a person, with usage totals, display helpers and
 * two static mappings from a sport number to an equipment type. The two mappings use different
 * sport numberings, so a caller must pick the one that matches where its number came from.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class Equipment
    {
        public int Id { get; set; }
        public EquipmentType EquipmentType { get; set; }
        public int PersonId { get; set; }
        public string Name { get; set; }
        public Image Image { get; set; }
        public int Weight { get; set; }
        public DateTime StartDate { get; set; }
        public int StartDistance { get; set; }
        public int EndDistance { get; set; }
        public float TotalDistance { get; set; }
        public float TotalTime { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// The N0 format rounds to a whole number and adds the current culture's group separators,
        /// so 1234.6 becomes "1,235 km" under an English culture.
        /// </summary>
        public string DisplayDistance => $"\uF340 {TotalDistance:N0} km";

        /// <summary>
        /// Falls back to an address built from PersonId and Id when Image is null or its Url is
        /// empty. new Uri throws if the chosen string is not an absolute URI.
        /// </summary>
        public ImageSource ImageSource =>
            ImageSource.FromUri(new Uri((Image == null || string.IsNullOrEmpty(Image.Url))
                ? $"https://www.runclub.example/files/equipment/eq_{PersonId}_{Id}.jpg"
                : Image.Url));

        public bool IsUsed { get; set; }

        public ICommand ToggleEquipment { get; set; }

        public Equipment()
        {
        }

        /// <summary>
        /// Any unlisted number falls through default to Shoe. For example, 3 returns Shoe, 2
        /// returns Bike and 4 returns Ski.
        /// </summary>
        public static EquipmentType GetEquipmentTypeForSport(int sport)
        {
            switch (sport)
            {
                default:
                case 1:
                    return EquipmentType.Shoe;
                case 2:
                    return EquipmentType.Bike;
                case 4:
                    return EquipmentType.Ski;
            }
        }

        /// <summary>
        /// In this numbering 3 and 4 mean Ski and 5 to 7 mean Bike. Every other value, including 2,
        /// returns Shoe.
        /// </summary>
        public static EquipmentType GetEquipmentTypeForDalmedorSport(int sport)
        {
            switch (sport)
            {
                default:
                case 0:
                    return EquipmentType.Shoe;
                case 5:
                case 6:
                case 7:
                    return EquipmentType.Bike;
                case 3:
                case 4:
                    return EquipmentType.Ski;
            }
        }
    }
}
