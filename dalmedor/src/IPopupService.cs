namespace dalmedor {
    /// <summary>
    /// Platform code asks the user for the sensor permissions and hears when a permission answer
    /// came back (MainActivity.OnRequestPermissionsResult).
    /// </summary>
    public interface IPopupService {
        void AskForPermissions ();
        void ApprovedPermission ();
    }
}
