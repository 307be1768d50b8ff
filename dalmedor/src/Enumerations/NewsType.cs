/*
 * News message categories are numbered from zero, with Unknown as the default.
 */
namespace dalmedor.Enumerations {
    public enum NewsType {
        Unknown,
        DalmedorNews,
        Information,
        Warning,
        Error
    }
}
