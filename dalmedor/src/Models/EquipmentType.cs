/*
 * Equipment kinds have None at zero, and the rest follow consecutively.
 */
namespace dalmedor.Models
{
    public enum EquipmentType
    {
        None = 0,
        Shoe,
        Ski,
        Bike,
        Other
    }
}
