using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Framework.UI.Admin.LegacyRegistration
{
    /// <summary>
    /// The customer's details that the legacy registration sends with the serial number.
    /// </summary>
    public class UserInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string CompanyName { get; set; }
        public string StreetAddress { get; set; }
        public string StreetAddressLineTwo { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public RegionInfo SelectedCountry { get; set; }
        public bool AcceptedPrivacyPolicy { get; set; }

        /// <summary>
        /// The address reads back as itself when parsed as a mail address.
        /// </summary>
        public bool HasValidEmail
        {
            get
            {
                try
                {
                    return new System.Net.Mail.MailAddress(Email).Address == Email;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Every field that the registration needs is there, in the order that
        /// Context.ValidateUserInfo reports them; with requirePrivacyPolicy the privacy policy must
        /// also be accepted.
        /// </summary>
        public bool IsValid(bool requirePrivacyPolicy)
        {
            return HasValidEmail
                && SelectedCountry != null
                && !string.IsNullOrEmpty(StreetAddress)
                && !string.IsNullOrEmpty(State)
                && !string.IsNullOrEmpty(City)
                && !string.IsNullOrEmpty(PostalCode)
                && IsValidPhoneNumber()
                && !string.IsNullOrEmpty(FirstName)
                && !string.IsNullOrEmpty(LastName)
                && (!requirePrivacyPolicy || AcceptedPrivacyPolicy);
        }

        public bool IsValidPhoneNumber()
        {
            return IsValidPhoneNumber(PhoneNumber);
        }

        /// <summary>
        /// A phone number has at least seven digits; other characters (spaces, dashes, brackets)
        /// are not counted, as in UserInfoDialogModel.
        /// </summary>
        public static bool IsValidPhoneNumber(string phoneNumber)
        {
            return phoneNumber != null && phoneNumber.Count(char.IsDigit) >= 7;
        }

        /// <summary>
        /// The countries to choose from: the United States first, then the others by English name.
        /// </summary>
        public static List<RegionInfo> GenerateCountryList()
        {
            return new UserInfoDialogModel().CountryList;
        }
    }
}
