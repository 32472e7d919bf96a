using System;
using Microsoft.Win32;

namespace Framework.UI.Admin.LegacyRegistration
{
    /// <summary>
    /// Helpers of the legacy registration: its error messages, the registry values it keeps and
    /// the mapping of the licence server's answers to registration results.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// A message for the user; a warning lets the product run, an error does not.
        /// </summary>
        public class LegacyError
        {
            private readonly bool m_IsWarning;

            public LegacyError(string title, string message, bool isWarning)
            {
                Title = title;
                Message = message;
                m_IsWarning = isWarning;
            }

            public string Title { get; }
            public string Message { get; }

            public bool IsWarning()
            {
                return m_IsWarning;
            }
        }

        /// <summary>
        /// The licence server's answer as the result of a registration: OK is success, every other
        /// answer is the result of the same name.
        /// </summary>
        public static Context.RegistrationResult MapWelledexErrorToRegistrationResult(ZennoNiaLrsError error)
        {
            switch (error)
            {
                case ZennoNiaLrsError.OK:
                    return Context.RegistrationResult.RegistrationSuccess;
                case ZennoNiaLrsError.ServerUnavailable:
                    return Context.RegistrationResult.RegistrationServerReturnServerUnavailable;
                case ZennoNiaLrsError.NoActiveLicenseForSerial:
                    return Context.RegistrationResult.RegistrationServerReturnNoActiveLicenseForSerial;
                case ZennoNiaLrsError.GracePeriod:
                    return Context.RegistrationResult.RegistrationServerReturnGracePeriod;
                case ZennoNiaLrsError.LicenseNotValidForDevice:
                    return Context.RegistrationResult.RegistrationServerReturnLicenseNotValidForDevice;
                case ZennoNiaLrsError.LibraryError:
                    return Context.RegistrationResult.RegistrationServerReturnLibraryError;
                case ZennoNiaLrsError.SubscriptionExpired:
                    return Context.RegistrationResult.RegistrationServerReturnSubscriptionExpired;
                case ZennoNiaLrsError.RequiresLegacyRegistration:
                    return Context.RegistrationResult.RegistrationServerReturnRequiresLegacyRegistration;
                case ZennoNiaLrsError.RegAndLicCreated:
                    return Context.RegistrationResult.RegistrationServerReturnRegAndLicCreated;
                case ZennoNiaLrsError.InvalidRegistrationData:
                    return Context.RegistrationResult.RegistrationServerReturnInvalidRegistrationData;
                case ZennoNiaLrsError.InvalidSerial:
                    return Context.RegistrationResult.RegistrationServerReturnInvalidSerial;
                default:
                    return Context.RegistrationResult.RegistrationServerReturnUnknownError;
            }
        }

        /// <summary>
        /// The registry values of the legacy registration: the user's details and whether the
        /// licence server has them (the UserInfo key that UserInfoDialogModel keeps), and the
        /// software-only flag of the installation.
        /// </summary>
        public static class RegistryAccess
        {
            public static int? GetIsSoftwareOnlyFlag()
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\Version\"))
                {
                    return key?.GetValue("is_software_only") as int?;
                }
            }

            public static void LoadUserInfo(ref UserInfo userInfo)
            {
                RegistryKey key = UserInfoDialogModel.GetUserInfoRegistryKey();
                if (key == null)
                {
                    return;
                }
                userInfo.FirstName = key.GetValue("FirstName") as string;
                userInfo.LastName = key.GetValue("LastName") as string;
                userInfo.Email = key.GetValue("Email") as string;
                userInfo.CompanyName = key.GetValue("CompanyName") as string;
                userInfo.StreetAddress = key.GetValue("StreetAddress") as string;
                userInfo.StreetAddressLineTwo = key.GetValue("StreetAddressLineTwo") as string;
                userInfo.City = key.GetValue("City") as string;
                userInfo.State = key.GetValue("State") as string;
                userInfo.PostalCode = key.GetValue("PostalCode") as string;
                userInfo.PhoneNumber = key.GetValue("PhoneNumber") as string;
                string countryCode = key.GetValue("CountryCode") as string;
                try
                {
                    userInfo.SelectedCountry = string.IsNullOrEmpty(countryCode) ? null : new System.Globalization.RegionInfo(countryCode);
                }
                catch (ArgumentException)
                {
                    userInfo.SelectedCountry = null;
                }
            }

            public static void SaveUserInfo(UserInfo userInfo)
            {
                RegistryKey key = UserInfoDialogModel.GetUserInfoRegistryKey();
                if (key == null)
                {
                    return;
                }
                key.SetValue("FirstName", userInfo.FirstName ?? "");
                key.SetValue("LastName", userInfo.LastName ?? "");
                key.SetValue("Email", userInfo.Email ?? "");
                key.SetValue("CountryCode", userInfo.SelectedCountry?.TwoLetterISORegionName ?? "");
                key.SetValue("CompanyName", userInfo.CompanyName ?? "");
                key.SetValue("StreetAddress", userInfo.StreetAddress ?? "");
                key.SetValue("StreetAddressLineTwo", userInfo.StreetAddressLineTwo ?? "");
                key.SetValue("City", userInfo.City ?? "");
                key.SetValue("State", userInfo.State ?? "");
                key.SetValue("PostalCode", userInfo.PostalCode ?? "");
                key.SetValue("PhoneNumber", userInfo.PhoneNumber ?? "");
            }

            public static bool HasUserInfoBeenSentToZennoNia()
            {
                return UserInfoDialogModel.HasUserInfoBeenSentToZennoNia();
            }

            public static void ClearHasUserInfoBeenSent()
            {
                UserInfoDialogModel.ClearHasUserInfoBeenSent();
            }

            public static void UpdateUserInfoBeenSentToZennoNia()
            {
                UserInfoDialogModel.GetUserInfoRegistryKey()?.SetValue("SentToZennoNia", 1, RegistryValueKind.DWord);
            }
        }
    }
}
