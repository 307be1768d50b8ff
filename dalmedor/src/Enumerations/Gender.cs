/*
 * Gender choices are numbered from zero, so default(Gender) is Female.
 */
namespace dalmedor.Enumerations {
    public enum Gender {
        Female,
        Male,
        Other
    }
}
