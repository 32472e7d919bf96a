/*
 * Manages the add-on feature licences kept in a JSON file under the all-users profile folder: on
 * construction it re-checks every stored serial, and it lets the user register a new serial from
 * the dialog. CheckOnInstalledFeatures and Register both call
 * ZennoNiaSubscriptionCheck.GetDaysLeft with the hardware IDs from PluginFeature.HardwareId, one
 * at a time. On success they write an unlock code, the serial and an encrypted expiry time into
 * _jsonObject. When the server cannot confirm a licence, CheckOnInstalledFeatures falls back to
 * decrypting that stored expiry. Every change is written with SaveToJson and then read back with
 * LoadFromJson, so the in-memory object always reflects what is on disk, and one static lock
 * serialises all file access.
 */
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Input;
using System.Xml.Linq;
using Framework.UI.Commands;
using Components.UI.WindowedControls;
using FrameWork.Versions.Base.CLR;
using System.ComponentModel;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Dialog model behind the feature-registration window. Constructing it reads the licence file,
    /// may show dialogs and rewrites the file, so every new instance, including one made by Clone,
    /// repeats the full licence check.
    /// </summary>
    public class FeatureRegistration : DialogModel, INotifyPropertyChanged
    {
        /// <summary>
        /// One entry in the renewal warning that CheckOnInstalledFeatures collects for features
        /// that have 15 days or fewer left or are in a grace period.
        /// </summary>
        protected struct ExpiredFeature
        {
            public string FeatureName { get; set; }
            /// <summary>
            /// True when the licence check reported GracePeriod. The warning then says the
            /// subscription has run out instead of giving a day count.
            /// </summary>
            public bool GracePeriod { get; set; }
            public int DaysLeft { get; set; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static, so the combined renewal warning is shown at most once per process, however many
        /// instances are created.
        /// </summary>
        protected static bool _hasWarnedAboutSubscriptions = false;
        /// <summary>
        /// Shared by every instance so that reads and writes of the one JSON file never overlap
        /// inside this process.
        /// </summary>
        protected static object _jsonFileLock = new object();

        /// <summary>
        /// Picks the data folder from AllUsersProfile, falling back to C:\ProgramData when the
        /// variable is empty. It then runs the full licence check at once, so the installed-feature
        /// lists are filled before the dialog binds to them.
        /// </summary>
        public FeatureRegistration()
        {
            string programDataPath = @"C:\ProgramData";
            string allUsersDataPath = Environment.GetEnvironmentVariable("AllUsersProfile");
            if (string.IsNullOrEmpty(allUsersDataPath))
                allUsersDataPath = programDataPath;

            _jsonPath = Path.Combine(allUsersDataPath, @"ZennoNia\Features\zennonia-features.v1.json");
            CheckOnInstalledFeatures();
        }

        private string _EnteredSerial;
        /// <summary>
        /// Raises PropertyChanged only when the text actually changes, so setting the same serial
        /// twice does not notify the view.
        /// </summary>
        public string EnteredSerial
        {
            get { return _EnteredSerial; }
            set
            {
                if (_EnteredSerial != value)
                {
                    _EnteredSerial = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(EnteredSerial)));
                }
            }
        }

        /// <summary>
        /// When false, Register refuses serials that start with any entry in premiumAccessPrefixes.
        /// </summary>
        public bool AllowPremiumAccess { get; set; } = true;

        /// <summary>
        /// Full path of the licence file, fixed in the constructor and used by SaveToJson and
        /// LoadFromJson.
        /// </summary>
        protected string _jsonPath;
        /// <summary>
        /// In-memory licence data, keyed by feature ID. Each entry may hold unlock, serial,
        /// display_name, persistence (the encrypted expiry ticks) and expiry_notified (the strings
        /// "true" or "false").
        /// </summary>
        protected JObject _jsonObject;

        /// <summary>
        /// Tuples of display name, serial and days left. They are appended by
        /// CheckOnInstalledFeatures, which skips a serial that is already listed, and are read by
        /// FeatureListString.
        /// </summary>
        private List<(string, string, int)> _CurrentlyInstalledFeatures = new List<(string, string, int)>();
        private List<string> _CurrentlyInstalledFeatureIds = new List<string>();

        public List<(string, string, int)> CurrentlyInstalledFeatures
        {
            get
            {
                return _CurrentlyInstalledFeatures;
            }
            set
            {
                _CurrentlyInstalledFeatures = value;
            }
        }
        public List<string> CurrentlyInstalledFeatureIds
        {
            get
            {
                return _CurrentlyInstalledFeatureIds;
            }
            set
            {
                _CurrentlyInstalledFeatureIds = value;
            }
        }
        /// <summary>
        /// Matches IDs case-insensitively, so "Feat1" and "FEAT1" count as the same installed
        /// feature.
        /// </summary>
        public bool IsFeatureInstalled(string featureId)
        {
            return CurrentlyInstalledFeatureIds.Any(id => string.Equals(featureId, id, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsThereAtLeastOneFeature
        {
            get
            {
                return _CurrentlyInstalledFeatures.Count > 0;
            }
        }

        /// <summary>
        /// Builds one line per installed feature. For example, ("Alpha", "AB12", 10) gives "Alpha
        /// (AB12) 10 days left\n", and an empty serial drops the parenthesised part. An empty list
        /// gives an empty string.
        /// </summary>
        public string FeatureListString
        {
            get
            {
                string listString = "";
                foreach (var item in CurrentlyInstalledFeatures)
                {
                    string featureName = item.Item1;
                    string serialString = item.Item2;
                    int daysLeft = item.Item3;
                    listString += featureName;
                    if (!string.IsNullOrEmpty(serialString))
                    {
                        listString += " (";
                        listString += serialString;
                        listString += ")";
                    }
                    listString += String.Format(" {0} days left", (daysLeft).ToString());
                    listString += "\n";
                }
                return listString;
            }
        }

        
        /// <summary>
        /// Serial prefixes that belong to whole products rather than features. Register rejects any
        /// entered serial that starts with one of them, using a plain StartsWith comparison.
        /// </summary>
        private readonly string[] ProductSerials = new string[]
        {
            "01AF1", "01AFP", "01AFS", "01DFP", "01DFS", "01DFW", "01EFP", "01EFS", "01ZZ1",
            "02AF1", "02AFP", "02AFS", "02DFP", "02DFS", "02DFW", "02EFP", "02zz1",
            "08AF1", "08AFP", "08AFS", "08DFP", "08DFS", "08DFW", "08EFP", "08EFS", "08ZZ1", "08LFS", "08LZ1",
            "61A11", "61D11", "61ZZZ",
            "68A11", "68D11", "68L11", "68L12",
            "81AF1", "81DF1", "81EF1", "81PPP",
            "88AF1", "88DF1", "88EF1", "88PP1",
            "8NN01",
            "8NU01", "8NU0E", "8NUB1", "8NUUE",
            "8PN01",
            "8PU01", "8PU0E", "8PUB1", "8PUUE",
            "8PLB1", "8PLUE",
            "9FUF1", "9FUU1",
            "9MUF1", "9MUU1",
            "9NUF1",
            "9MLU1", "9MLU2",
            "NA204", "NA205", "NA206", "NA304", "NA305", "NA306", "NB104", "NB105", "NB106", "NA708", "NA709", "NC105",
            "NA201", "NA202", "NA203", "NA700", "NA712", "NC712",
            "NA301", "NA302", "NA303", "NA713", "NA714", "NC714",
            "NA507", "NA508", "NA509", "NA704", "NA705", "NC705",
            "NA517", "NA518", "NA519", "NA710", "NA711", "NC711",
            "NA104", "NA105", "NA106", "NA706", "NA707", "NC707",
            "NC800",
            "NC80S",
            "NC801",
            "NC802", "NC803", "NC804", "NC805", "NC806",
            "NA504", "NA505", "NA506",
            "NA501", "NA502", "NA503",
            "NA907", "NA908", "NA909", "NA917", "NA918", "NA919",
            "K1AF1", "K8AF1", "K1LF1", "K8LF1", "71UF1", "72UF1", "71LF1", "72LF1", "M1AF1", "M8AF1", "M1LF1", "M8LF1",
            "NA114", "NA115", "NA116", "NA904", "NA905", "NA906", "NA119", "NA120", "NA121", "NA801", "NA802", "NA803", "NA805", "NA804", "NA117", "VS100", "NA118", "NA998",
            "VS4000", "NA999", "NA994", "NA995", "NA996", "NC1IN", "NA997", "NA9A6", "NC1IO", "NA9A7", "NA9A8", "NA9A9",
            "NIP00", "NIP01",
            "NTIP1", "NTIP2", "NTIP3", "NTIP4",
            "NSP01", "MDS1",
            "NSP02", "PLV01",
            "HLC100", "PLV02",
            "LHEFE",
            "PND01", "PND02", "PND03", "PND04", "PND05",
            "FPR00", "FPR01", "FPR02", "FPR03", "FPR04", "FPR05",
            "FPR10", "FPR11", "FPR12", "FPR13", "FPR14", "FPR15",
            "FPR20", "FPR21", "FPR22", "FPR23", "FPR24", "FPR25",
            "FPR30", "FPR31", "FPR32", "FPR33", "FPR34", "FPR35",
            "FPR40", "FPR41", "FPR42", "FPR43", "FPR44", "FPR45",
            "FPR50", "FPR51", "FPR52", "FPR53", "FPR54", "FPR55",
            "VSP01", "VSP02", "VSP03", "VSP04", "VSP05", "VSP06", "VSP07", "VSP08", "VSP09", "VSP10", "VSP11", "VSP12"
        };

        /// <summary>
        /// Serial prefixes that Register refuses when AllowPremiumAccess is false.
        /// </summary>
        private readonly string[] premiumAccessPrefixes = new string[]
        {
            "NSA01", "NSM01", "NS201", "NS202", "NS501", "NS502", "ND601", "NSP99"
        };

        #region Template Commands

        /// <summary>
        /// UseShellExecute must be true so the address is opened by the system's default handler
        /// rather than started as an executable.
        /// </summary>
        public void VisitStore()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(@"https://store.zennonia.com")
            {
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }

        /// <summary>
        /// Each read returns a new DelegateCommand bound to VisitStore. The command holds no state
        /// of its own.
        /// </summary>
        public ICommand VisitStoreCommand
        {
            get { return new DelegateCommand(VisitStore); }
        }


        public ICommand ContinueCommand
        {
            get { return new DelegateCommand(Continue); }
        }

        public ICommand KeyboardOptionsCommand
        {
            get { return new DelegateCommand(KeyboardOptions); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Re-validates every stored feature, refreshes its unlock code and expiry, and fills the
        /// installed lists. It also queues entries that cannot be validated for removal, shows
        /// expiry and renewal dialogs, and then saves and reloads the file.
        /// </summary>
        public void CheckOnInstalledFeatures()
        {
            LoadFromJson();

            // Keys to delete once the loop ends. They cannot be removed during the loop, because
            // it enumerates a copy of _jsonObject that must stay unchanged.
            List<string> marauders = new List<string>();
            List<ExpiredFeature> expiredFeatures = new List<ExpiredFeature>();
            // Iterating a copy lets the body add, update and later remove entries in _jsonObject
            // without breaking the enumeration. It also means item.Value keeps the values as they
            // were loaded.
            foreach (var item in new JObject(_jsonObject))
            {
                bool cont = false;
                int hardwareIterator = 0;
                // Repeats the check for one entry with the next hardware ID while the server
                // answers LicenseNotValidForDevice and another ID exists. An empty HardwareId(i +
                // 1) is treated as the end of the list.
                do
                {
                    string hardwareKey = FrameWork.Versions.Base.CLR.PluginFeature.HardwareId(hardwareIterator);
                    string nextHardwareKey = FrameWork.Versions.Base.CLR.PluginFeature.HardwareId(hardwareIterator + 1);

                    cont = false;
                    string itemKey = item.Key;
                    string displayName = (string)item.Value["display_name"];
                    string persistedSerialKey = (string)item.Value["persistence"];
                    string serial = (string)item.Value["serial"];
                    int daysLeft = -1;
                    var error = ZennoNiaLrsError.UnknownError;
                    string errorMessage = null;
                    // An entry without a serial or key is never sent to the server. It is marked
                    // InvalidSerial, which leads to the offline fallback below.
                    if (!string.IsNullOrEmpty(serial) && !string.IsNullOrEmpty(itemKey))
                    {
                        try
                        {
                            string message;
                            string id;
                            string featureName;
                            // The server may return a different feature ID or display name. Those
                            // replace the stored key and name for the rest of this pass.
                            daysLeft = ZennoNiaSubscriptionCheck.GetDaysLeft(serial, hardwareKey, out error, out message, out id, out featureName);
                            if (!string.IsNullOrEmpty(id))
                                itemKey = id;
                            if (!string.IsNullOrEmpty(featureName))
                                displayName = featureName;
                            if (!string.IsNullOrEmpty(message))
                            {
                                try
                                {
                                    XElement xml = XElement.Parse(message);
                                    // The error text is the "error" child of the XML message, with
                                    // its first letter upper-cased, so "invalid serial" becomes
                                    // "Invalid serial". Text that is not XML gives the fixed
                                    // format message instead.
                                    errorMessage = xml.Element("error") == null ? "Error Message was in an unexpected format" : xml.Element("error").Value;
                                    if (!string.IsNullOrEmpty(errorMessage))
                                        errorMessage = errorMessage[0].ToString().ToUpper() + errorMessage.Substring(1);
                                }
                                catch
                                {
                                    errorMessage = "Error Message was in an unexpected format";
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        error = ZennoNiaLrsError.InvalidSerial;
                    }
                    
                    if (string.IsNullOrEmpty(itemKey))
                        error = ZennoNiaLrsError.UnknownError;
                    // Device mismatch: the loop tries the next hardware ID. Only when none is left
                    // does the entry fall through to the other branches as a failure.
                    if (error == ZennoNiaLrsError.LicenseNotValidForDevice && !string.IsNullOrEmpty(nextHardwareKey))
                    {
                        hardwareIterator++;
                        cont = true;
                    }
                    else if (error == ZennoNiaLrsError.OK || error == ZennoNiaLrsError.GracePeriod)
                    {
                        // Only a positive day count refreshes the stored data. A successful check
                        // with zero days leaves the entry as it is.
                        if(daysLeft > 0)
                        {
                            //check if it's in the json already
                            string unlockStr = "";

                            // The expiry is stored as absolute DateTime ticks, so the offline
                            // fallback can later work out the days remaining without the server.
                            // For example, Now plus 30 days is saved as that moment's tick count
                            // in decimal.
                            DateTime expiryDateTime = DateTime.Now.AddDays(daysLeft);
                            if (expiryDateTime.Ticks <= 0)
                            {
                                unlockStr = PluginFeature.UnlockCode(itemKey + "_expired", hardwareKey);
                            }
                            else
                            {
                                unlockStr = PluginFeature.UnlockCode(itemKey, hardwareKey);
                            }

                            string valueStr = expiryDateTime.Ticks.ToString();
                            string key1 = hardwareKey;
                            string key2 = itemKey;
                            // Doubles the feature ID until it has at least 19 characters, enough
                            // to cover a decimal tick string. For example, "feat1" (5) becomes 10
                            // and then 20 characters. PerformEncryption returns null if any key is
                            // shorter than the value.
                            while (key2.Length < 19)
                                key2 += key2;

                            string encryptedStr = PerformEncryption(EncryptionOperation.Encrypt, valueStr, key1, key2);

                            // Updates an existing entry in place. A missing key means the server
                            // returned an ID that is not in the file yet, so a new entry is
                            // created under that ID.
                            if (_jsonObject[itemKey] != null)
                            {
                                _jsonObject[itemKey]["unlock"] = unlockStr;
                                _jsonObject[itemKey]["serial"] = serial;
                                _jsonObject[itemKey]["persistence"] = encryptedStr;
                            }
                            else
                            {
                                JObject entry = new JObject();

                                entry.Add("unlock", unlockStr);
                                entry.Add("serial", serial);
                                if (!string.IsNullOrEmpty(displayName))
                                    entry.Add("display_name", displayName);
                                entry.Add("persistence", encryptedStr);
                                _jsonObject.Add(itemKey, entry);
                                OpenMsgBox("Feature Enabled", "\"" + displayName + "\" successfully enabled.");

                                // When the server renamed the feature, the entry under the old key
                                // is queued for deletion so that only the entry under the new ID
                                // survives.
                                if (item.Key != itemKey)
                                    marauders.Add(item.Key);
                            }
                        }
                    }
                    else if (error == ZennoNiaLrsError.SubscriptionExpired)
                    {
                        //there's no time left on the subscription. this may be free time that will run out, 
                        //or a subscription feature that ran out time and was unable to perform a license check
                        daysLeft = -1;
                    }
                    else
                    {
                        //new feature encountered, but no serial?
                        if (string.IsNullOrEmpty(persistedSerialKey))
                        {
                            // No persisted expiry means there is nothing to fall back on, so the
                            // entry is queued for removal.
                            marauders.Add(item.Key);
                            continue;
                        }
                        
                        // Pads the key exactly as it was padded when the value was encrypted, so
                        // the same key stream is produced on decryption.
                        string key = itemKey;
                        while (key.Length < 19)
                            key += key;
                        bool persistenceCoded = false;
                        int hardwareKeyIterator = 0;
                        bool encodingSuccessful = false;
                        string decodedString = null;
                        do
                        {
                            persistenceCoded = false;
                            string hardwareKeyStr = FrameWork.Versions.Base.CLR.PluginFeature.HardwareId(hardwareKeyIterator);
                            string nextHardwareKeyStr = FrameWork.Versions.Base.CLR.PluginFeature.HardwareId(hardwareKeyIterator + 1);
                            // A stored expiry is a string of digits. Decrypting with the wrong
                            // hardware ID usually yields letters, which moves the loop on to the
                            // next ID.
                            decodedString = PerformEncryption(EncryptionOperation.Decrypt, persistedSerialKey, hardwareKeyStr, key);

                            bool nonDigitDetected = false;
                            foreach (char c in decodedString)
                            {
                                if (!char.IsDigit(c))
                                {
                                    nonDigitDetected = true;
                                    break;
                                }
                            }
                            if (nonDigitDetected)
                            {
                                if (!string.IsNullOrEmpty(nextHardwareKeyStr))
                                {
                                    hardwareKeyIterator++;
                                    persistenceCoded = true;
                                }
                            }
                            else
                            {
                                encodingSuccessful = true;
                                break;
                            }
                        }
                        while (persistenceCoded);

                        // When no hardware ID yields a digit-only result, the entry is queued for
                        // removal and the outer do-loop for this entry ends.
                        if (!encodingSuccessful)
                        {
                            marauders.Add(item.Key);
                            break;
                        }
                        // Days left are the difference between the stored expiry ticks and now,
                        // truncated toward zero by the int cast. For example, 2.9 days becomes 2,
                        // and an expiry half a day ago gives 0 rather than a negative number.
                        daysLeft = (int)TimeSpan.FromTicks(long.Parse(decodedString) - DateTime.Now.Ticks).TotalDays;
                    }

                    // Expiry is handled in two steps. The first run after expiry shows a renewal
                    // message and sets expiry_notified. A later run, seeing "true" in the loaded
                    // value, replaces the unlock code with the one made for the "_expired" key.
                    if (daysLeft < 0)
                    {
                        if (!string.Equals((string)item.Value["expiry_notified"], "true"))
                        {
                            string directions = $"Your subscription to \"{displayName}\" has run out.\n";
                            directions += "\nPlease contact your ZennoNia representative to renew your subscriptions or go to: https://store.zennonia.com/ .";
                            OpenMsgBox("Please Renew", directions);

                            _jsonObject[itemKey]["expiry_notified"] = "true";
                        }
                        else
                        {
                            //shut it down
                            string unlockStr = PluginFeature.UnlockCode(itemKey + "_expired", hardwareKey);

                            if (_jsonObject[itemKey] != null)
                            {
                                _jsonObject[itemKey]["unlock"] = unlockStr;
                            }
                        }
                    }
                    else
                    {
                        // A current licence clears the notified flag, so a future expiry shows the
                        // renewal message again.
                        _jsonObject[itemKey]["expiry_notified"] = "false";

                        // Features with 15 days or fewer, including 0, go into the single combined
                        // warning shown after the loop.
                        if (daysLeft <= 15)
                        {
                            expiredFeatures.Add(new ExpiredFeature() { FeatureName = displayName, GracePeriod = error == ZennoNiaLrsError.GracePeriod, DaysLeft = daysLeft });
                        }

                        // Uses the name and key from the loaded entry, not the server's
                        // replacements. A serial already in CurrentlyInstalledFeatures is not
                        // listed twice.
                        if (!cont && daysLeft >= 0)
                        {
                            string fName = (string)item.Value["display_name"];
                            string id = item.Key;

                            if (!string.Equals((string)item.Value["expiry_notified"], "true"))
                            {
                                if (!string.IsNullOrEmpty(fName) && !CurrentlyInstalledFeatures.Any(feature => feature.Item2 == serial))
                                    CurrentlyInstalledFeatures.Add((fName, serial, daysLeft));
                                if (!string.IsNullOrEmpty(id) && !CurrentlyInstalledFeatureIds.Contains(fName))
                                    CurrentlyInstalledFeatureIds.Add(id);
                            }
                        }
                    }
                } while (cont);
            }

            // Notifies the view only after the loop, once the installed lists are complete, so the
            // two bound properties are re-read once per check.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("FeatureListString"));
                PropertyChanged(this, new PropertyChangedEventArgs("IsThereAtLeastOneFeature"));
            }

            foreach (string key in marauders)
                _jsonObject.Remove(key);

            // Builds one message listing every feature near or past expiry. A grace-period feature
            // says it has run out; the others give their days, singular for exactly 1.
            if(!_hasWarnedAboutSubscriptions)
            {
                if(expiredFeatures.Count() > 0)
                {
                    string directions = "";
                    foreach(ExpiredFeature feature in expiredFeatures)
                    {
                        if(feature.GracePeriod)
                            directions += $"Your subscription to \"{feature.FeatureName}\" has run out.\n";
                        else
                            directions += $"Your subscription to \"{feature.FeatureName}\" has {feature.DaysLeft} day{(feature.DaysLeft == 1 ? "" : "s")} remaining.\n";
                    }

                    directions += "\nPlease contact your ZennoNia representative to renew your subscriptions or go to: https://store.zennonia.com/.";

                    OpenMsgBox("Please Renew", directions);
                    _hasWarnedAboutSubscriptions = true;
                }
            }

            // Saves all changes, including removals and notified flags, then reloads so
            // _jsonObject matches the file. If the write failed, the reload restores what is still
            // on disk.
            SaveToJson();
            LoadFromJson();
        }

        /// <summary>
        /// Creates the folder first so a first run can write the file. A failed write shows a
        /// dialog rather than throwing.
        /// </summary>
        public void SaveToJson()
        {
            lock (_jsonFileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_jsonPath));
                try
                {
                    File.WriteAllText(_jsonPath, _jsonObject.ToString());
                }
                catch
                {
                    OpenMsgBox("Save Failed", "Failed to write feature data to disk, please reenter serial number.");
                }
            }
        }

        /// <summary>
        /// Always leaves _jsonObject non-null. A missing file is created as {}. An unreadable or
        /// unparsable file is overwritten with {}, discarding its contents, and if even that fails
        /// an empty object is used in memory only.
        /// </summary>
        private void LoadFromJson()
        {
            lock (_jsonFileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_jsonPath));
                if (!File.Exists(_jsonPath))
                    File.WriteAllText(_jsonPath, @"{}");
            }

            // The existence check and the read use separate locks, so the file is released between
            // them.
            try
            {
                lock (_jsonFileLock)
                {
                    string jsonStr = File.ReadAllText(_jsonPath);
                    _jsonObject = JObject.Parse(jsonStr);
                }
            }
            catch
            {
                try
                {
                    lock (_jsonFileLock)
                    {
                        File.WriteAllText(_jsonPath, @"{}");
                        string jsonStr = File.ReadAllText(_jsonPath);
                        _jsonObject = JObject.Parse(jsonStr);
                    }
                }
                catch
                {
                    _jsonObject = new JObject();
                }
            }
        }

        /// <summary>
        /// Target of ContinueCommand. It discards Register's result.
        /// </summary>
        public void Continue()
        {
            Register();
        }

        /// <summary>
        /// Validates EnteredSerial locally, asks the server, and on success stores the feature. It
        /// returns true only when a new or refreshed entry has been saved. Every failure shows a
        /// dialog and returns false.
        /// </summary>
        public bool Register()
        {
            bool cont = false;
            int hardwareIterator = 0;
            // Retries with the next hardware ID while the server answers LicenseNotValidForDevice
            // and another ID exists, the same order CheckOnInstalledFeatures uses.
            do
            {
                cont = false;
                if (string.IsNullOrEmpty(EnteredSerial))
                {
                    OpenMsgBox("Requires Serial", "Please enter a ZennoNia feature serial number.");
                    return false;
                }
                // Prefix checks are ordinal-free StartsWith calls with the default comparison. A
                // serial starting "01AF1" is refused as a product serial before any server call.
                if (ProductSerials.Any(pSerial => EnteredSerial.StartsWith(pSerial)))
                {
                    OpenMsgBox("Product Serial", "ZennoNia product serials may not be registered as features. Please install and run that product in order to enter this serial number.");
                    return false;
                }
                if (!AllowPremiumAccess && premiumAccessPrefixes.Any(pSerial => EnteredSerial.StartsWith(pSerial)))
                {
                    OpenMsgBox("Product Serial", "Premium Access is not compatible with this device.");
                    return false;
                }

                int daysLeft = 0;
                // Starts as LibraryError, which selects the library-error message unless
                // GetDaysLeft reports another result.
                ZennoNiaLrsError error = ZennoNiaLrsError.LibraryError;
                string errorMessage = null;
                string persistedSerialKey = null;
                string featureName = null;

                string str = FrameWork.Versions.Base.CLR.PluginFeature.HardwareId(hardwareIterator);
                string nextOverrideHardwareStr = FrameWork.Versions.Base.CLR.PluginFeature.HardwareId(hardwareIterator + 1);

                // Shows the wait cursor during the blocking server call. It is reset after the
                // try/catch, so it is cleared even when the call throws.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                try
                {
                    string message;
                    // Here the returned ID arrives in persistedSerialKey and becomes the JSON key
                    // for the feature.
                    daysLeft = ZennoNiaSubscriptionCheck.GetDaysLeft(EnteredSerial, str, out error, out message, out persistedSerialKey, out featureName);
                    if (!string.IsNullOrEmpty(message))
                    {
                        try
                        {
                            XElement xml = XElement.Parse(message);
                            errorMessage = xml.Element("error") == null ? "Error Message was in an unexpected format" : (string)xml.Element("error");
                            if (!string.IsNullOrEmpty(errorMessage))
                                errorMessage = errorMessage[0].ToString().ToUpper() + errorMessage.Substring(1);
                        }
                        catch
                        {
                            errorMessage = "Error Message was in an unexpected format";
                        }
                    }
                }
                catch
                {

                }
                System.Windows.Input.Mouse.OverrideCursor = null;

                if (error == ZennoNiaLrsError.LicenseNotValidForDevice)
                {
                    if (!string.IsNullOrEmpty(nextOverrideHardwareStr)) //there's another machine to try
                    {
                        hardwareIterator++;
                        cont = true;
                    }
                    else
                    {
                        OpenMsgBox("Conflict", "Serial number already registered to another machine. Please contact ZennoNia customer support. http://www.zennonia.com/contact-us.html");
                    }
                }
                else if (error == ZennoNiaLrsError.SubscriptionExpired)
                {
                    OpenMsgBox("Subscription Expired", "This feature has no time remaining on its subscription. Please check your account at https://store.zennonia.com/ or contact your ZennoNia representative.");
                }
                else if (error == ZennoNiaLrsError.ServerUnavailable || error == ZennoNiaLrsError.RequiresLegacyRegistration || error == ZennoNiaLrsError.UnknownError)
                {
                    OpenMsgBox("ZennoNia Server Connection Failed", "ZennoNia server cannot be reached. Registering new features requires an internet connection. Please check your network connection and system clock or contact ZennoNia customer support. http://www.zennonia.com/contact-us.html .");
                }
                else if (error == ZennoNiaLrsError.LibraryError)
                {
                    OpenMsgBox("Library Error - Registration", "Error calling registration libraries. Please contact ZennoNia customer support. http://www.zennonia.com/contact-us.html .");
                }
                else if (error == ZennoNiaLrsError.NoActiveLicenseForSerial)
                {
                    OpenMsgBox("License not found", "Feature License not found for this serial number. Please reenter or contact ZennoNia customer support. http://www.zennonia.com/contact-us.html");
                }
                else if (error == ZennoNiaLrsError.OK || error == ZennoNiaLrsError.GracePeriod)
                {
                    //no feature was found
                    if (string.IsNullOrEmpty(persistedSerialKey))
                    {
                        OpenMsgBox("No Feature Found", "No ZennoNia Feature found attached to this serial number. This may be the serial number for a ZennoNia Product. Please register your product with Product Registration provided on startup.");
                    }
                    //no time was left
                    else if (daysLeft <= 0)
                    {
                        OpenMsgBox("No Time Left", "No time left on this subscription. Please visit https://store.zennonia.com to refill your subscription, or contact your ZennoNia representative or customer support. http://www.zennonia.com/contact-us.html");
                    }
                    else
                    {
                        string unlockStr = "";

                        // Stores the expiry and unlock code the same way CheckOnInstalledFeatures
                        // does, so that method can later decrypt and refresh this entry.
                        DateTime expiryDateTime = DateTime.Now.AddDays(daysLeft);
                        if (expiryDateTime.Ticks <= 0)
                        {
                            unlockStr = PluginFeature.UnlockCode(persistedSerialKey + "_expired", str);
                        }
                        else
                        {
                            unlockStr = PluginFeature.UnlockCode(persistedSerialKey, str);
                        }

                        string valueStr = expiryDateTime.Ticks.ToString();
                        string key1 = str;
                        string key2 = persistedSerialKey;
                        while (key2.Length < 19)
                            key2 += key2;

                        string encryptedStr = PerformEncryption(EncryptionOperation.Encrypt, valueStr, key1, key2);

                        // Registering a serial for a feature that is already stored refreshes its
                        // unlock, serial and expiry instead of adding a duplicate.
                        if (_jsonObject[persistedSerialKey] != null)
                        {
                            _jsonObject[persistedSerialKey]["unlock"] = unlockStr;
                            _jsonObject[persistedSerialKey]["serial"] = EnteredSerial;
                            _jsonObject[persistedSerialKey]["persistence"] = encryptedStr;
                            OpenMsgBox("Feature already installed", "This feature, \"" + featureName + "\" is already installed. License information has been refreshed.");
                        }
                        else
                        {
                            JObject entry = new JObject();

                            entry.Add("unlock", unlockStr);
                            entry.Add("serial", EnteredSerial);
                            if (!string.IsNullOrEmpty(featureName))
                                entry.Add("display_name", featureName);
                            entry.Add("persistence", encryptedStr);
                            _jsonObject.Add(persistedSerialKey, entry);
                            OpenMsgBox("Feature Enabled", "\"" + featureName + "\" successfully enabled.");
                        }

                        // Saves and reloads immediately so the new entry is on disk before the
                        // method reports success.
                        SaveToJson();
                        LoadFromJson();
                        return true;
                    }
                }
                else
                {
                    OpenMsgBox("License Error", "There was an error checking your serial. Please contact ZennoNia customer support. http://www.zennonia.com/contact-us.html");
                }
            } while (cont);
            return false;
        }

        /// <summary>
        /// Returns a new instance rather than a copy. Its constructor runs the licence check again
        /// and reloads the file.
        /// </summary>
        public override object Clone()
        {
            return new FeatureRegistration();
        }

        #endregion

        #region Private Methods

        private enum EncryptionOperation
        {
            Decrypt,
            Encrypt
        }


        /// <summary>
        /// Decrypts or Encrypts value string with keyStrs
        /// </summary>
        /// <param name="operation">whether encrypting or decrypting</param>
        /// <param name="valueStr">value string to decrypt or encrypt, should only contain numbers and letters</param>
        /// <param name="keyStrs">keys, each at least as long as the value string</param>
        /// <returns>the resulting string, or null if a key is shorter than the value</returns>
        private string PerformEncryption(EncryptionOperation operation, string valueStr, params string[] keyStrs)
        {
            foreach (string keyStr in keyStrs)
            {
                // Every key is indexed at each position of the value, so any shorter key returns
                // null before the loop.
                if (keyStr.Length < valueStr.Length)
                    return null;
            }

            // Running offset: the negated sum of the plaintext values so far, wrapped into 0 to
            // 35. It starts at 0, so the first character is shifted only by the keys.
            int previousModulused = 0;
            StringBuilder resultStr = new StringBuilder();
            for (int i = 0; i < valueStr.Length; i++)
            {
                int total = 0;
                int decodedChar = 0;

                if (char.IsDigit(valueStr[i]))
                {
                    decodedChar = valueStr[i] - '0';
                }
                else if (char.IsLetter(valueStr[i]))
                {
                    decodedChar = (char.ToUpper(valueStr[i]) - 'A' + 10);
                }
                total = decodedChar;

                // Encryption adds the offset before updating it with the plaintext value. In the
                // example, the first character 1 leaves the offset at -1, which wraps to 35, and
                // the second character gets 2 + 35 + 4 = 41, which wraps to 5.
                if (operation == EncryptionOperation.Encrypt) //encrypt
                {
                    total += previousModulused;

                    previousModulused -= decodedChar;
                    while (previousModulused > 0x23)
                        previousModulused -= 0x24;
                    while (previousModulused < 0x00)
                        previousModulused += 0x24;
                }

                foreach (string keyStr in keyStrs)
                {
                    int key = 0;
                    if (char.IsDigit(keyStr[i]))
                    {
                        key = keyStr[i] - '0';
                    }
                    if (char.IsLetter(keyStr[i]))
                        key = (char.ToUpper(keyStr[i]) - 'A' + 10);
                    if (operation == EncryptionOperation.Encrypt) //encrypt
                        total += key;
                    else //decrypt
                        total -= key;
                }

                // Decryption removes the keys and the offset, leaving the plaintext value, and
                // then updates the offset with that value. This reproduces the same chain the
                // encryption built.
                if (operation == EncryptionOperation.Decrypt) //decrypt
                {
                    total -= previousModulused;
                    previousModulused -= total;
                    while (previousModulused > 0x23)
                        previousModulused -= 0x24;
                    while (previousModulused < 0x00)
                        previousModulused += 0x24;
                }

                // Wraps the total into the range 0 to 35. For example, 41 becomes 5 and -34
                // becomes 2, so the result is one base-36 digit.
                while (total > 35)
                    total -= 36;
                while (total < 0)
                    total += 36;

                if (total < 10)
                    resultStr.Append((char)('0' + total));
                else
                    resultStr.Append((char)('A' + total - 10));
            }

            return resultStr.ToString();
        }

        /// <summary>
        /// Builds the dialog inside the delegate passed to NetUtilities.InvokeIfNecessary. It is
        /// parented to TemplatedDialog when that is set, otherwise to the application's main
        /// window, which is the case during construction.
        /// </summary>
        private void OpenMsgBox(string title, string message)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                MessageDialogModel dialog = new MessageDialogModel(title, message);
                if (TemplatedDialog == null)
                    OpenDialog(dialog, System.Windows.Application.Current.MainWindow);
                else
                    OpenDialog(dialog, TemplatedDialog);
            });
        }

        /// <summary>
        /// Target of KeyboardOptionsCommand. It passes "control" and "input.dll" to
        /// SystemUtilities.RunCommandLine.
        /// </summary>
        private void KeyboardOptions()
        {
            SystemUtilities.RunCommandLine("control", "input.dll");
        }

        #endregion
    }
}
