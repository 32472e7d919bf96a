/*
 * Holds SMTP settings and converts them to and from a single location string. GetExportLocation
 * builds "host:port?key=value&..." only when HasVerifyProperties accepts the settings, and
 * FromExportLocation parses such a string back into a new instance. Email addresses are checked by
 * IsValidEmail, which first maps the domain to ASCII through DomainMapper.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Components.UI.Publishing.Data
{
    public sealed class SMTPData
    {
        #region Public Properties
        public int Port { get; set; }
        public bool UseAuthentication { get; set; }
        public bool EnableSSL { get; set; }
        public string Host { get; set; }
        public string Sender { get; set; }
        public string Recipient { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// All four checks must pass: a non-empty host with a non-zero port, a sender and a
        /// recipient that pass IsValidEmail, and, only when authentication is on, a non-empty
        /// username and password.
        /// </summary>
        public bool HasVerifyProperties()
        {
            bool hostVerified = !string.IsNullOrEmpty(Host) && Port != 0;
            bool senderVerified = IsValidEmail(Sender);
            bool recipientVerified = IsValidEmail(Recipient);
            bool credentialsVerified = !UseAuthentication || (UseAuthentication && (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password)));
            return hostVerified && senderVerified && recipientVerified && credentialsVerified;
        }

        public string GetExportLocation()
        {
            if (HasVerifyProperties())
            {
                // Example: host h, port 25, no authentication and SSL on gives
                // "h:25?sender=...&recipient=...&auth=false&ssl=true", with both addresses
                // percent-escaped. Settings that fail the check give an empty string instead.
                string location = string.Format("{0}:{1}?sender={2}&recipient={3}&auth={4}&ssl={5}", Host, Port, Uri.EscapeDataString(Sender), Uri.EscapeDataString(Recipient), UseAuthentication.ToString().ToLower(), EnableSSL.ToString().ToLower());
                if (UseAuthentication)
                {
                    // Username and password are written as the Base64 of their UTF-8 bytes with
                    // the characters reversed, then escaped, so a Base64 '=' becomes "%3D".
                    // FromExportLocation reverses the characters back before decoding.
                    string encodedUser = new string(Convert.ToBase64String(Encoding.UTF8.GetBytes(Username)).Reverse().ToArray());
                    string encodedPassword = new string(Convert.ToBase64String(Encoding.UTF8.GetBytes(Password)).Reverse().ToArray());
                    location += string.Format("&user={0}&credentials={1}", Uri.EscapeDataString(encodedUser), Uri.EscapeDataString(encodedPassword));
                }
                return location;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false for null, for empty input and for anything that fails either step,
        /// including a regex timeout, whose exception the catch swallows.
        /// </summary>
        private bool IsValidEmail(string value)
        {
            bool isValid = false;
            string inputEmail = value;

            if (string.IsNullOrEmpty(value))
            {
                return isValid;
            }

            try
            {
                // The text from the first '@' to the end is replaced by DomainMapper's result, so
                // an internationalized domain is checked in its ASCII form.
                inputEmail = Regex.Replace(value, "(@)(.+)$", this.DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));

                if (!string.IsNullOrEmpty(inputEmail))
                {
                    const string pattern = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

                    isValid = Regex.IsMatch(inputEmail, pattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                }
            }
            catch { }

            return isValid;
        }

        /// <summary>
        /// Rebuilds the match as the '@' (group 1) plus the domain (group 2) converted by
        /// IdnMapping.GetAscii. If the conversion throws, it returns an empty string; that drops
        /// the domain and leaves no '@', so the address then fails the pattern.
        /// </summary>
        private string DomainMapper(Match match)
        {
            string result = string.Empty;
            var idnMapping = new IdnMapping();
            string domainName = match.Groups[2].Value;

            try
            {
                domainName = idnMapping.GetAscii(domainName);
                result = match.Groups[1].Value + domainName;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Parses a string shaped like GetExportLocation's output. Null or empty input gives an
        /// instance with default values, and missing or malformed parts leave their properties
        /// unset.
        /// </summary>
        public static SMTPData FromExportLocation(string exportLocation)
        {
            SMTPData data = new SMTPData();
            if (!string.IsNullOrEmpty(exportLocation))
            {
                string[] parts = exportLocation.Split('?');
                // The text before the first ':' is the host. A port that is not an integer leaves
                // Port at 0, which HasVerifyProperties rejects.
                string[] sourceSplit = parts[0].Split(':');
                data.Host = sourceSplit[0];
                if (sourceSplit.Length > 1)
                {
                    int port = 0;
                    if (int.TryParse(sourceSplit[1], out port))
                    {
                        data.Port = port;
                    }
                }

                if (parts.Length > 1)
                {
                    string[] query = parts[1].Split('&');
                    foreach (var q in query)
                    {
                        var parameter = q.Split('=');
                        // Parameters without '=' are skipped. Only the text between the first and
                        // second '=' is read; this is enough for values written by
                        // GetExportLocation, where escaping turns '=' into "%3D".
                        if (parameter.Length > 1)
                        {
                            string key = parameter[0];
                            string value = parameter[1];

                            if (string.Compare(key, "sender", true) == 0)
                            {
                                data.Sender = Uri.UnescapeDataString(value);
                            }
                            else if (string.Compare(key, "recipient", true) == 0)
                            {
                                data.Recipient = Uri.UnescapeDataString(value);
                            }
                            else if (string.Compare(key, "auth", true) == 0)
                            {
                                // Flags are true only for the exact lowercase "true" that
                                // GetExportLocation writes. "tls" is also accepted as a key for
                                // the SSL flag.
                                data.UseAuthentication = value.Equals("true");
                            }
                            else if ((string.Compare(key, "tls", true) == 0) || (string.Compare(key, "ssl", true) == 0))
                            {
                                data.EnableSSL = value.Equals("true");
                            }
                            else if (string.Compare(key, "user", true) == 0)
                            {
                                // Undoes the export encoding: unescape, reverse the characters
                                // back, decode the Base64, then read the bytes as UTF-8. Invalid
                                // Base64 makes Convert throw a FormatException out of this method.
                                char[] encodedArr = Uri.UnescapeDataString(value).Reverse().ToArray();
                                byte[] decodedArr = Convert.FromBase64CharArray(encodedArr, 0, encodedArr.Length);
                                data.Username = Uri.UnescapeDataString(Encoding.UTF8.GetString(decodedArr));
                            }
                            else if (string.Compare(key, "credentials", true) == 0)
                            {
                                char[] encodedArr = Uri.UnescapeDataString(value).Reverse().ToArray();
                                byte[] decodedArr = Convert.FromBase64CharArray(encodedArr, 0, encodedArr.Length);
                                data.Password = Uri.UnescapeDataString(Encoding.UTF8.GetString(decodedArr));
                            }
                        }
                    }
                }
            }
            return data;
        }
        #endregion
    }
}
