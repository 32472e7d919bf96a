namespace Framework.Licensing;
public interface ILicenseVerifier {
    /// <summary>
    /// Both calls return only true or false.
    /// </summary>
    bool SupportsLegacyRegistration();
    bool ValidLicensesExist(bool debugMode = false, bool showExpirationPopup = true);
}
