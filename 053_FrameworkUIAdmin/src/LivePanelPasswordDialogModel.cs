/*
 * View model for a dialog that turns a web panel password file on or off. The constructor picks
 * the file path from the running program's folder and records whether the file exists.
 * PasswordEnabled and NewPassword drive IsOkEnabled through change notifications. Ok then deletes
 * the file or writes a hashed credential line, and closes the templated dialog.
 */
namespace Framework.UI.Admin
{
    using System;
    using System.ComponentModel;
    using System.Text;
    using Framework.UI.Commands;
    using System.IO;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;


    public class LivePanelPasswordDialogModel : DialogModel, INotifyPropertyChanged
    {        
        /// <summary>
        /// {0} is the brand and {1} is the product name, both chosen in the constructor.
        /// </summary>
        const string BasePath = "C:\\ProgramData\\{0}\\{1}\\Configuration\\web_passwords";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The install folder name chooses the product and brand that make up the password file
        /// path. Checks run in order, so the first match wins. For example, a folder containing
        /// "3Play" gives C:\ProgramData\ZennoNia\3Play\Configuration\web_passwords.
        /// </summary>
        public LivePanelPasswordDialogModel() : base()
        {
            // These defaults apply when none of the known names is found in the path.
            string productname = "IxteZo";
            string brand = "ZennoNia";

            DirectoryInfo codeFolderInfo = new DirectoryInfo(Path.GetDirectoryName(
                System.Reflection.Assembly.GetEntryAssembly().Location));
            // Contains tests the whole directory path, so a name in any parent folder also
            // matches.
            if (codeFolderInfo.FullName.Contains("VMC1"))
            {
                productname = "VMC1";
            }
            else if (codeFolderInfo.FullName.Contains("3Play"))
            {
                productname = "3Play";
            }
            else if (codeFolderInfo.FullName.Contains("HLC"))
            {
                productname = "HLC";
            }
            else if (codeFolderInfo.FullName.Contains("Verdi"))
            {
                productname = "Verdi";
                brand = "Selroto";
            }
            else if (codeFolderInfo.FullName.Contains("Vectar"))
            {
                productname = "Vectar";
                brand = "Selroto";
            }
            _PasswordFilePath = string.Format(BasePath, brand, productname);
            // The dialog starts with the password switched on exactly when the file already
            // exists.
            PasswordEnabled = File.Exists(_PasswordFilePath);

        }
        bool _PasswordEnabled;
        string _PasswordFilePath;

        public bool PasswordEnabled
        {
            get { return _PasswordEnabled; }
            // Only IsOkEnabled is announced on change, because the enable state feeds that value.
            set
            {
                if (PasswordEnabled != value)
                {
                    _PasswordEnabled = value;
                    NotifyPropertyChanged("IsOkEnabled");
                }
            }
        }


        string _NewPassword = "";

        public string NewPassword
        {
            get { return _NewPassword; }
            set
            {
                if (_NewPassword != value)
                {
                    _NewPassword = value;
                    NotifyPropertyChanged("IsOkEnabled");
                }
            }
        }

        /// <summary>
        /// True when the password is switched off, or when it is switched on with a non-empty new
        /// password. Switched on with an empty password gives false.
        /// </summary>
        public bool IsOkEnabled
        {
            get
            {
                return (!PasswordEnabled || !string.IsNullOrEmpty(NewPassword));
            }
        }

        public override void Ok()
        {
            // Turning the password off removes an existing file. A failure is reported in a
            // message box, and the dialog still closes.
            if (!_PasswordEnabled && File.Exists(_PasswordFilePath))
            {
                try
                {
                    File.Delete(_PasswordFilePath);
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Failed to remove old password. Please reboot and try again.");
                }
            }
            else if (_PasswordEnabled && !string.IsNullOrEmpty(NewPassword))
            {
                // The machine's DNS domain name becomes the middle field. It can be empty, which
                // gives for example admin::secret as the hashed text.
                string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                string md5password = CreateMD5(string.Format("admin:{0}:{1}", domain, NewPassword));

                
                try
                {
                    // The file holds one line of the form admin:domain:hash, with the hex hash in
                    // lower case.
                    File.WriteAllText(_PasswordFilePath,
                    string.Format("admin:{0}:{1}", domain, md5password.ToLower()));
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Failed to write to password file. Please reboot and try again.");
                }
            }
            // Both the model and the hosting dialog get a true result before the dialog closes,
            // whatever happened above.
            this.DialogResult = true;
            this.TemplatedDialog.DialogResult = true;
            this.TemplatedDialog?.Close();            
        }

        /// <summary>
        /// Closes the hosting dialog without setting any result.
        /// </summary>
        public override void Close()
        {   
            this.TemplatedDialog?.Close();
        }

        public override void Cancel()
        {
            this.DialogResult = false;
            this.TemplatedDialog.DialogResult = false;
            this.TemplatedDialog?.Close();
        }

        /// <summary>
        /// The copy's constructor recomputes the file path and its default enable state, and the
        /// current values then overwrite them.
        /// </summary>
        public override object Clone()
        {
            LivePanelPasswordDialogModel result = new LivePanelPasswordDialogModel();
            result.NewPassword = NewPassword;
            result.PasswordEnabled = PasswordEnabled;
            return result;
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(String property)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Returns the MD5 of the ASCII bytes of input as 32 upper-case hex characters, two per
        /// byte. Characters outside ASCII become question marks before hashing.
        /// </summary>
        protected static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
