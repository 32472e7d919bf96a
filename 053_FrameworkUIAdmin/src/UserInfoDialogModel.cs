/*
 * Holds a user's contact and address details for a dialog. It also holds a list of countries built
 * from the installed specific cultures, with US first and selected by default. LoadFromRegistry
 * and SaveToRegistry move the details between the model and a per-machine registry key, and Clone
 * and Equals let a caller edit a copy and then tell whether any stored field changed.
 * OpenDialogAndSendUserInfo ties these together: it loads the stored details, shows an editable
 * clone and, on confirmation, saves and submits them on a background task while a wait dialog is
 * shown. Two DWORD flags in the same key record which destinations have accepted the details, and
 * a missing or cleared flag forces a resend even when nothing changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Components.UI.WindowedControls;
using Framework.UI;
using FrameWork.Debug.CLR;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Microsoft.Win32;

namespace Framework.UI.Admin
{
    public class UserInfoDialogModel : DialogModel
    {
        /// <summary>
        /// LCIDs that the constructor skips before it builds any RegionInfo; they are compared
        /// against CultureInfo.LCID.
        /// </summary>
        protected const int LOCALE_CUSTOM_DEFAULT = 0x0c00;
        protected const int LOCALE_CUSTOM_UNSPECIFIED = 0x1000;
        /// <summary>
        /// SaveToRegistry and Equals both dereference this, so it must be non-null before either
        /// runs; the constructor sets it to the US entry.
        /// </summary>
        private RegionInfo _SelectedCountry;
        private string _Serial;
        private string _ProductId;
        private string _FirstName;
        private string _LastName;
        private string _Email;
        private string _CompanyName;
        private string _StreetAddress;
        private string _StreetAddressLineTwo;
        private string _City;
        private string _State;
        private string _PostalCode;
        private string _PhoneNumber;
        private bool _EditMode;
        /// <summary>
        /// Each instance builds its own list in the constructor, clones included, so a selection is
        /// carried between instances by ISO code rather than by reference.
        /// </summary>
        private List<RegionInfo> _CountryList;

        /// <summary>
        /// Walks every specific culture and keeps one RegionInfo per region, because several
        /// cultures map to one region; for example, en-CA and fr-CA both give CA, and
        /// RegionInfo.Equals compares region names, so Contains drops the second one.
        /// </summary>
        public UserInfoDialogModel()
        {
            _CountryList = new List<RegionInfo>();
            CultureInfo[] cis = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            RegionInfo ri_US = null;
            foreach (CultureInfo ci in cis)
            {
                // The two custom-locale LCIDs are filtered out here, before any RegionInfo is
                // constructed from them.
                if (ci.LCID != LOCALE_CUSTOM_DEFAULT && ci.LCID != LOCALE_CUSTOM_UNSPECIFIED)
                {
                    RegionInfo country = null;
                    // RegionInfo(int) throws for an LCID that the system cannot map to a region,
                    // and such cultures are simply left out of the list.
                    try
                    {
                        country = new RegionInfo(ci.LCID);
                    }
                    catch
                    {
                        // Operating system does not recognize the LCID as a region
                        country = null;
                    }

                    if (country != null)
                    {
                        // Save the US country off for special handling since we want US at the top of the list.
                        if (country.TwoLetterISORegionName == "US")
                        {
                            ri_US = country;
                            // continue keeps US out of the list that gets sorted; it is put back
                            // at the head after sorting.
                            continue;   // go to next region
                        }

                        if (!_CountryList.Contains(country))
                        {
                            _CountryList.Add(country);
                        }
                    }
                }
            }
            // Sorting by English name first and then inserting at index 0 gives the order US
            // followed by every other region from A to Z.
            _CountryList = _CountryList.OrderBy(rinfo => rinfo.EnglishName).ToList<RegionInfo>();
            _CountryList.Insert(0, ri_US);
            // This default stays in place unless LoadFromRegistry or Clone finds a matching ISO
            // code.
            this.SelectedCountry = ri_US;
        }

        public RegionInfo SelectedCountry
        {
            get { return _SelectedCountry; }
            set { _SelectedCountry = value; }
        }

        public string Serial
        {
            get { return _Serial; }
            set { _Serial = value; }
        }
        public string ProductId
        {
            get { return _ProductId; }
            set { _ProductId = value; }
        }

        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }

        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; }
        }

        public string StreetAddress
        {
            get { return _StreetAddress; }
            set { _StreetAddress = value; }
        }

        public string StreetAddressLineTwo
        {
            get { return _StreetAddressLineTwo; }
            set { _StreetAddressLineTwo = value; }
        }

        public string City
        {
            get { return _City; }
            set { _City = value; }
        }

        public string State
        {
            get { return _State; }
            set { _State = value; }
        }

        public string PostalCode
        {
            get { return _PostalCode; }
            set { _PostalCode = value; }
        }

        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set { _PhoneNumber = value; }
        }

        /// <summary>
        /// Chooses the button captions below: true gives OK and Cancel, false gives Continue and
        /// Exit. OpenDialogAndSendUserInfo always opens the dialog with it set to true.
        /// </summary>
        public bool EditMode
        {
            get { return _EditMode; }
            set { _EditMode = value; }
        }

        public string OkButtonLabel
        {
            get { return _EditMode ? LocalizedString.GetStringResource("OK") : LocalizedString.GetStringResource("Continue"); }
        }

        public string CancelButtonLabel
        {
            get { return _EditMode ? LocalizedString.GetStringResource("Cancel") : LocalizedString.GetStringResource("Exit"); }
        }

        /// <summary>
        /// Writes each address field as a string value and stores the country as its two-letter ISO
        /// code. Null becomes an empty string because RegistryKey.SetValue throws on a null value,
        /// so a later load reads back "" where the model held null. Serial, ProductId and EditMode
        /// are not written.
        /// </summary>
        public void SaveToRegistry(RegistryKey regKey)
        {
            regKey.SetValue("FirstName", FirstName ?? "");
            regKey.SetValue("LastName", LastName ?? "");
            regKey.SetValue("Email", Email ?? "");
            regKey.SetValue("CountryCode", SelectedCountry.TwoLetterISORegionName ?? "");
            regKey.SetValue("CompanyName", CompanyName ?? "");
            regKey.SetValue("StreetAddress", StreetAddress ?? "");
            regKey.SetValue("StreetAddressLineTwo", StreetAddressLineTwo ?? "");
            regKey.SetValue("City", City ?? "");
            regKey.SetValue("State", State ?? "");
            regKey.SetValue("PostalCode", PostalCode ?? "");
            regKey.SetValue("PhoneNumber", PhoneNumber ?? "");
        }

        public void LoadFromRegistry(RegistryKey regKey)
        {
            // Reads the same value names that SaveToRegistry writes; a missing value, or one of a
            // non-string kind, becomes null through the as cast.
            this.FirstName = regKey.GetValue("FirstName") as string;
            this.LastName = regKey.GetValue("LastName") as string;
            this.Email = regKey.GetValue("Email") as string;
            this.CompanyName = regKey.GetValue("CompanyName") as string;
            this.StreetAddress = regKey.GetValue("StreetAddress") as string;
            this.StreetAddressLineTwo = regKey.GetValue("StreetAddressLineTwo") as string;
            this.City = regKey.GetValue("City") as string;
            this.State = regKey.GetValue("State") as string;
            this.PostalCode = regKey.GetValue("PostalCode") as string;
            this.PhoneNumber = regKey.GetValue("PhoneNumber") as string;
            // The stored code is matched against this instance's own list; a missing or unknown
            // code leaves the current selection (US after construction) unchanged.
            string countryCode = regKey.GetValue("CountryCode") as string;
            RegionInfo ri_selected = CountryList.Where(country => country.TwoLetterISORegionName == countryCode).FirstOrDefault();
            if (ri_selected != null) this.SelectedCountry = ri_selected;
        }

        public List<RegionInfo> CountryList
        {
            get { return _CountryList; }
        }


        /// <summary>
        /// Compares every field that SaveToRegistry persists, plus EditMode, with ordinal string
        /// equality; Serial and ProductId are ignored. It is an overload, not an override of
        /// object.Equals, so == and collections do not use it. compareTo and both SelectedCountry
        /// values must be non-null, and a field that is null on one side and "" on the other counts
        /// as different.
        /// </summary>
        public bool Equals(UserInfoDialogModel compareTo)
        {
            return string.Equals(this.FirstName, compareTo.FirstName) &&
                string.Equals(this.LastName, compareTo.LastName) &&
                string.Equals(this.Email, compareTo.Email) &&
                string.Equals(this.SelectedCountry.TwoLetterISORegionName, compareTo.SelectedCountry.TwoLetterISORegionName) &&
                string.Equals(this.CompanyName, compareTo.CompanyName) &&
                string.Equals(this.StreetAddress, compareTo.StreetAddress) &&
                string.Equals(this.StreetAddressLineTwo, compareTo.StreetAddressLineTwo) &&
                string.Equals(this.City, compareTo.City) &&
                string.Equals(this.State, compareTo.State) &&
                string.Equals(this.PostalCode, compareTo.PostalCode) &&
                string.Equals(this.PhoneNumber, compareTo.PhoneNumber) &&
                this.EditMode == compareTo.EditMode;
        }

        /// <summary>
        /// Copies the editable fields and EditMode into a fresh model; Serial and ProductId are not
        /// copied.
        /// </summary>
        public override object Clone()
        {
            UserInfoDialogModel ui = new UserInfoDialogModel()
            {
                FirstName = this.FirstName,
                LastName = this.LastName,
                Email = this.Email,
                CompanyName = this.CompanyName,
                StreetAddress = this.StreetAddress,
                StreetAddressLineTwo = this.StreetAddressLineTwo,
                City = this.City,
                State = this.State,
                PostalCode = this.PostalCode,
                PhoneNumber = this.PhoneNumber,
                EditMode = this.EditMode
            };
            // The clone has its own country list, so the selection is resolved again by ISO code
            // to that list's element; with no current selection, or no match, the clone keeps US.
            if (SelectedCountry != null)
            {
                RegionInfo ri_selected = ui.CountryList.Where(country => country.TwoLetterISORegionName == this.SelectedCountry.TwoLetterISORegionName).FirstOrDefault();
                if (ri_selected != null) ui.SelectedCountry = ri_selected;
            }
            return ui;
        }

        public System.Windows.Input.ICommand ValidateAndContinueCommand
        {
            // Every read builds a new DelegateCommand that runs ValidateAndContinue.
            get { return new Framework.UI.Commands.DelegateCommand(ValidateAndContinue); }
        }

        /// <summary>
        /// Returns false at the first failing rule, without showing any message. The rules are a
        /// valid email; a non-empty street address, state, city and postal code; a phone number
        /// with at least seven digits; and non-empty first and last names. CompanyName is not
        /// checked here.
        /// </summary>
        public bool IsValid()
        {
            if (!HasValidEmail)
            {
                return false;
            }
            if (string.IsNullOrEmpty(this.StreetAddress) || string.IsNullOrEmpty(this.State) || string.IsNullOrEmpty(this.City) || string.IsNullOrEmpty(this.PostalCode))
            {
                return false;
            }
            // Only digits are counted and other characters are ignored: "12-34-567" has 7 digits
            // and passes, "123-456" has 6 and fails, and null fails.
            if (this.PhoneNumber == null || this.PhoneNumber.Where(c => char.IsDigit(c)).Count() < 7)
            {
                return false;
            }
            if (string.IsNullOrEmpty(this.FirstName) || string.IsNullOrEmpty(this.LastName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the checks in order. The first failure shows its message and returns with
        /// DialogResult untouched, so the dialog stays open. Unlike IsValid, it requires
        /// CompanyName and does not check the first or last name.
        /// </summary>
        public void ValidateAndContinue()
        {
            if (!HasValidEmail)
            {
                System.Windows.MessageBox.Show("Email address invalid.");
                return;
            }
            if (string.IsNullOrEmpty(this.CompanyName))
            {
                System.Windows.MessageBox.Show("Company Name Required.");
                return;
            }
            if (string.IsNullOrEmpty(this.StreetAddress) || string.IsNullOrEmpty(this.State) || string.IsNullOrEmpty(this.City) || string.IsNullOrEmpty(this.PostalCode))
            {
                System.Windows.MessageBox.Show("Complete Address Required.");
                return;
            }
            if (this.PhoneNumber == null || this.PhoneNumber.Where(c => char.IsDigit(c)).Count() < 7)
            {
                System.Windows.MessageBox.Show("Phone Number Required.");
                return;
            }
            // On success the result is set on the model first; when a templated dialog hosts the
            // model, it is also set on that window, which is then closed.
            // OpenDialogAndSendUserInfo reads the model's DialogResult.
            this.DialogResult = true;
            if( this.TemplatedDialog != null ) this.TemplatedDialog.DialogResult = true;
            if( this.TemplatedDialog != null ) this.TemplatedDialog.Close();
        }

        /// <summary>
        /// True only when MailAddress parses Email and its Address equals the input exactly. Null,
        /// empty or malformed input makes the constructor throw, which gives false. A display-name
        /// form (a name followed by an address in angle brackets) parses, but its Address drops the
        /// name, so it also gives false.
        /// </summary>
        public bool HasValidEmail
        {
            get
            {
                try
                {
                    var addr = new System.Net.Mail.MailAddress(this.Email);
                    return addr.Address == this.Email;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool HasValidName
        {
            get
            {
                try
                {
                    var addr = new System.Net.Mail.MailAddress(this.Email);
                    return addr.Address == this.Email;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets both sent flags to 0 so the next confirmed dialog resends even if nothing changed;
        /// nothing happens when no key is returned.
        /// </summary>
        public static void ClearHasUserInfoBeenSent()
        {
            RegistryKey regKey = GetUserInfoRegistryKey();
            if (regKey != null)
            {
                regKey.SetValue("SentToZennoNia", 0, RegistryValueKind.DWord);
                regKey.SetValue("SentToBrivavan", 0, RegistryValueKind.DWord);
            }
        }
        public static bool HasUserInfoBeenSentToBrivavan()
        {
            RegistryKey regKey = GetUserInfoRegistryKey();
            int? value = null;
            if (regKey != null)
            {
                // A DWORD reads back as a boxed int; a missing value, or one stored as another
                // kind, gives null through as int? and so counts as not sent. Only a value above 0
                // counts as sent.
                value = regKey.GetValue("SentToBrivavan") as int?;
            }
            return value.HasValue && value.Value > 0;
        }
        public static bool HasUserInfoBeenSentToZennoNia()
        {
            RegistryKey regKey = GetUserInfoRegistryKey();
            int? value = null;
            if (regKey != null)
            {
                // Same rule as the other flag: missing, non-integer or 0 counts as not sent.
                value = regKey.GetValue("SentToZennoNia") as int?;
            }
            return value.HasValue && value.Value > 0;
        }

        /// <summary>
        /// Shows the dialog and sends the details when they changed or when either service has not
        /// yet accepted them. The loop reopens the dialog only when Brivavan reports an invalid email.
        /// </summary>
        public static void OpenDialogAndSendUserInfo(string SerialNumber, string HardwareId, UserInfoDestination destination, Window owner = null)
        {
            // One key is opened for the whole call and serves both to load the baseline and,
            // inside the background task, to save the details and set the flags.
            RegistryKey userInfoKey = GetUserInfoRegistryKey();

            bool openDialog = true;
            while (openDialog)
            {
                // The baseline is reloaded on each pass, so a reopened dialog shows what the
                // previous pass saved.
                var oldInfo = new UserInfoDialogModel() { EditMode = true };
                oldInfo.LoadFromRegistry(userInfoKey);

                // Cleared before the dialog is shown, so cancelling, and any task outcome other
                // than an email rejection, ends the loop.
                openDialog = false;
                // The dialog edits a clone, so oldInfo stays as the stored state for the change
                // check and supplies the previous email for the send.
                UserInfoDialogModel newInfo = (UserInfoDialogModel)oldInfo.Clone();
                newInfo = DialogModel.OpenDialog(newInfo, owner) as UserInfoDialogModel;
                if (newInfo != null)
                {
                    if (newInfo.DialogResult.GetValueOrDefault(false) == true)
                    {
                        // Sends when any persisted field changed, or when either sent flag is
                        // missing or 0; both flags are checked whatever destination was requested.
                        // Otherwise confirming does nothing more.
                        if (!newInfo.Equals(oldInfo) ||
                            !HasUserInfoBeenSentToBrivavan() ||
                            !HasUserInfoBeenSentToZennoNia()
                           )
                        {
                            // The wait cursor and wait dialog cover the background work; the task
                            // undoes both through the dispatcher when it finishes.
                            Mouse.OverrideCursor = Cursors.Wait;
                            var waitDialog = new WaitDialogModel(LocalizedString.GetStringResource("PleaseWait"), LocalizedString.GetStringResource("PleaseWaitEllipsis"));
                            // The registry save happens before either send, so the entered details
                            // stay stored even if every send fails.
                            Task.Run(() =>
                            {
                                try
                                {
                                    // Save info to registry
                                    //
                                    newInfo.SaveToRegistry(userInfoKey);

                                    // Send to ZennoNia
                                    //
                                    if (destination == UserInfoDestination.ZennoNia || destination == UserInfoDestination.All)
                                    {
                                        string responseData;
                                        ZennoNiaLrsError err = ZennoNiaLrsError.OK;
                                        ZennoNiaSubscriptionCheck.SendUserInfo(SerialNumber, HardwareId, newInfo, out err, out responseData);
                                        // The flag becomes 1 only on success; on failure it is
                                        // left as it was and the error is only logged.
                                        if (err == ZennoNiaLrsError.OK)
                                        {
                                            userInfoKey.SetValue("SentToZennoNia", 1, RegistryValueKind.DWord);
                                        }
                                        else
                                        {
                                            DebugOut.FrameworkDebugOutput("Error sending User Information to ZennoNia: " + err.ToString());
                                        }
                                    }

                                    // Send to Brivavan
                                    //
                                    if (destination == UserInfoDestination.Brivavan || destination == UserInfoDestination.All)
                                    {
                                        var err = BrivavanReg.BrivavanRegError.NoError;
                                        // This send receives the previously stored email as well
                                        // as the new details.
                                        err = BrivavanReg.SendUserInfo(SerialNumber, HardwareId, newInfo, oldInfo.Email);
                                        if (err == BrivavanReg.BrivavanRegError.NoError)
                                        {
                                            userInfoKey.SetValue("SentToBrivavan", 1, RegistryValueKind.DWord);
                                        }
                                        else
                                        {
                                            DebugOut.FrameworkDebugOutput("Error sending User Information to Brivavan: " + err.ToString());

                                            // Cleared explicitly so that a Brivavan failure after an
                                            // earlier success still triggers a resend next time.
                                            userInfoKey.SetValue("SentToBrivavan", 0, RegistryValueKind.DWord);

                                            if (err == BrivavanReg.BrivavanRegError.EmailInvalid)
                                            {
                                                System.Windows.Forms.MessageBox.Show("Email address invalid.");
                                                // Set before the dispatcher call that dismisses the
                                                // wait dialog, so the flag is already true when the
                                                // outer loop checks its condition.
                                                openDialog = true;
                                            }
                                            else if (err == BrivavanReg.BrivavanRegError.BrivavanInstallNotFound)
                                            {
                                                System.Windows.Forms.MessageBox.Show("Failed to find Brivavan Engine installation. Please reinstall, or contact ZennoNia customer support. http://www.support.example/contact-us.html");
                                            }
                                            else if (err == BrivavanReg.BrivavanRegError.MissingField)
                                            {
                                                System.Windows.Forms.MessageBox.Show("Brivavan server reports the user info data is incomplete. Please update the software, or contact ZennoNia customer support. http://www.support.example/contact-us.html");
                                            }
                                            else
                                            {
                                                System.Windows.Forms.MessageBox.Show("Failed to download Brivavan license. Please contact ZennoNia customer support. http://www.support.example/contact-us.html");
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    // Any exception from the save or a send is only logged; flags
                                    // past the point of failure stay as they were, and the wait
                                    // dialog is still dismissed below.
                                    DebugOut.FrameworkDebugOutput("Unexpected error sending User Information to ZennoNia or Brivavan.");
                                }
                                // Runs after the try/catch on every path and on the UI thread,
                                // which owns the wait dialog and the cursor override.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            waitDialog.Ok();
                                            Mouse.OverrideCursor = null;
                                        }); ;
                            });
                            // The wait dialog is shown after the task has started, and
                            // waitDialog.Ok at the end of the task dismisses it.
                            DialogModel.OpenDialog(waitDialog);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the UserInfo key under HKEY_LOCAL_MACHINE for writing. If opening fails or the key
        /// is missing, it creates the key with read-write subtree checking and the ZennoNia registry
        /// security.
        /// </summary>
        public static RegistryKey GetUserInfoRegistryKey()
        {
            const string key = @"Software\ZennoNia\UserInfo";

            RegistryKey subKey = null;
            // Opening the key for writing can throw, for example when the process lacks write
            // rights on the machine hive; that case is handled the same way as a missing key.
            try
            {
                subKey = Registry.LocalMachine.OpenSubKey(key, true);
            }
            catch
            {
                subKey = null;
            }
            if (subKey == null)
            {
                // CreateSubKey opens the key when it exists and creates it otherwise, so this one
                // call covers both a failed open and a missing key; any exception it raises
                // reaches the caller.
                subKey = Registry.LocalMachine.CreateSubKey(key,
                    RegistryKeyPermissionCheck.ReadWriteSubTree,
                    ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
            }
            return subKey;
        }
    }
}
