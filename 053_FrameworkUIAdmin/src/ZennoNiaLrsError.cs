namespace Framework.UI.Admin
{
    /// <summary>
    /// Values are explicit integers, so renumbering or inserting members changes how stored or
    /// exchanged codes are read.
    /// </summary>
    public enum ZennoNiaLrsError : int
    {
        ServerUnavailable = 0,

        NoActiveLicenseForSerial = 1,

        GracePeriod = 2,

        LicenseNotValidForDevice = 3,

        UnknownError = 4,

        LibraryError = 5,

        SubscriptionExpired = 6,

        RequiresLegacyRegistration = 7,

        RegAndLicCreated = 8,

        InvalidRegistrationData = 9,

        InvalidSerial = 10,

        OK = 11,

        None = 12,


        // 029's names for the two replies on which the registration is cleared and its timeout
        // set to 0 (035's LicenseNotValidForDevice and SubscriptionExpired).
        LRS_INVALID_PARAM = LicenseNotValidForDevice,

        LRS_SERVER_ERR = SubscriptionExpired,

        // 046's names: the registration is cleared on the first, its timeout set to 0 on the second.
        A_NLA_LICENSE_SERVER_FAILED_TO_VALIDATE = LicenseNotValidForDevice,

        NLA_SERVER_HAS_NO_RECORD_OF_SERIAL = NoActiveLicenseForSerial,

        // 035's names: the registration is cleared on the first, its timeout set to 0 on the second.
        LRS_SERIALNUMBER = LicenseNotValidForDevice,

        LRS_NO_SUBSCRIPTION_ERROR = SubscriptionExpired,

        // 014's names: a serial bound to another machine clears the registration, a serial for
        // another product expires it.
        InvalidHardwareId = LicenseNotValidForDevice,

        InvalidProductID = SubscriptionExpired
    }
}
