/*
 * Registration states have Unknown at zero, and the others follow consecutively.
 */
namespace dalmedor.Enumerations
{
    public enum RegistrationStatus
    {
        Unknown = 0,
        Active,
        Forwarded,
        Inactive
    }
}
