/*
 * View model for a dialog that collects a first name, last name and email. It moves those fields
 * to and from a registry key, compares and copies them, and supplies localized button labels. Its
 * validate command checks the email and then the two names, and on success sets a true result and
 * closes the templated dialog.
 */
namespace Framework.UI.Admin
{
    using System;
    using Framework.UI.Commands;
    using System.Windows.Input;
    using System.Windows;
    using Framework.UI.Localization;
    using Microsoft.Win32;
    using System.Text.RegularExpressions;


    public class MarketoUserInfoDialogModel : DialogModel
    {
        public MarketoUserInfoDialogModel() : base()
        {
        }

        string _FirstName;

        public string FirstName
        {
            get { return _FirstName; }
            set { _FirstName = value; }
        }

        string _LastName;

        public string LastName
        {
            get { return _LastName; }
            set { _LastName = value; }
        }

        string _Email;

        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }

        /// <summary>
        /// EditMode starts false and is compared in Equals.
        /// </summary>
        bool _EditMode = false;

        public bool EditMode
        {
            get { return _EditMode; }
            set { _EditMode = value; }
        }

        /// <summary>
        /// Looked up from the localized string resources on each read.
        /// </summary>
        public string OkButtonLabel
        {
            get { return LocalizedString.GetStringResource("OK"); }
        }

        public string CancelButtonLabel
        {
            get { return LocalizedString.GetStringResource("Cancel"); }
        }

        /// <summary>
        /// Null fields are written as empty strings, so each value is stored as a string.
        /// </summary>
        public void SaveToRegistry(RegistryKey regKey)
        {
            regKey.SetValue("FirstName", FirstName == null ? "" : FirstName);
            regKey.SetValue("LastName", LastName == null ? "" : LastName);
            regKey.SetValue("Email", Email == null ? "" : Email);
        }

        /// <summary>
        /// Missing values read back as empty strings, while a value stored with a non-string type
        /// becomes null through the as cast.
        /// </summary>
        public void LoadFromRegistry(RegistryKey regKey)
        {
            FirstName = regKey.GetValue("FirstName", "") as string;
            LastName = regKey.GetValue("LastName", "") as string;
            Email = regKey.GetValue("Email", "") as string;
        }

        /// <summary>
        /// Compares against a UserInfoDialogModel field by field, plus EditMode. String comparison
        /// is ordinal, and two nulls count as equal.
        /// </summary>
        public bool Equals(UserInfoDialogModel compareTo)
        {
            return string.Equals(FirstName, compareTo.FirstName)
                && string.Equals(LastName, compareTo.LastName)
                && string.Equals(Email, compareTo.Email)
                && EditMode.Equals(compareTo.EditMode);
        }

        /// <summary>
        /// Copies the three text fields into a new model.
        /// </summary>
        public override object Clone()
        {
            MarketoUserInfoDialogModel model = new MarketoUserInfoDialogModel();
            model.FirstName = FirstName;
            model.LastName = LastName;
            model.Email = Email;
            return model;
        }

        /// <summary>
        /// Here we validate user input
        /// </summary>
        public ICommand ValidateAndContinueCommand
        {
            get
            {
                return new DelegateCommand(ValidateAndContinue);
            }
        }
        public void ValidateAndContinue()
        {
            // Checks run in the order email, first name, last name. The first failure shows its
            // message and returns, leaving the dialog open.
            if (!HasValidEmail)
            {
                MessageBox.Show("Email address invalid.");
                return;
            }

            // IsNullOrWhiteSpace rejects null, empty and whitespace-only names such as "  ".
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrWhiteSpace(FirstName))
            {
                MessageBox.Show("First name invalid.");
                return;
            }

            if (string.IsNullOrEmpty(LastName) || string.IsNullOrWhiteSpace(LastName))
            {
                MessageBox.Show("Last name invalid");
                return;
            }
            // Form is valid so proceed...
            DialogResult = true;
            // The model's result is set even when no templated dialog is attached.
            if (TemplatedDialog != null)
                TemplatedDialog.DialogResult = true;
            TemplatedDialog?.Close();
        }

        public bool HasValidEmail
        {
            get
            {
                // Use a regular expression to check the Email
                string PatternEmail = "[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";
                Regex PatternCheckEmail = new Regex(PatternEmail, RegexOptions.IgnoreCase);
                return Email != null && PatternCheckEmail.IsMatch(Email);
            }
        }
    }
}
