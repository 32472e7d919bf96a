using System.Text;

namespace Components.UI.Macros
{
    public sealed class ShortcutArg : BaseNotifier
    {
        #region Public Properties
        /// <summary>
        /// Gets and sets the second part of the argument.
        /// It is an associated attribute name which will have a value (if any) that will be placed
        /// in the 'Value' property below.
        /// </summary>
        public string Key
        {
            get
            {
                var getValue = string.Empty;

                lock (SyncObject)
                    getValue = _Key;

                return getValue;
            }
            set
            {
                // The old value is read before the write so notification fires only on a real
                // change, unless ForceNotification is set.
                var current = this.Key;

                lock (SyncObject)
                    _Key = value;

                if (ForceNotification || (this.Key != current))
                    NotifyPropertyChanged("Key");
            }
        }
        /// <summary>
        /// Gets and sets the first part of the argument.
        /// This is the name of the attribute (i.e., the -key-) that will be going along with the Value property below.
        /// </summary>
        public string Value
        {
            get
            {
                var getValue = string.Empty;

                lock (SyncObject)
                    getValue = _Value;

                return getValue;
            }
            set
            {
                var current = this.Value;

                // Incoming text is filtered before storing, so the getter can return something
                // different from what was assigned.
                lock (SyncObject)
                    _Value = this.PerformValueFixup(value);

                if (ForceNotification || (this.Value != current))
                    NotifyPropertyChanged("Value");
            }
        }
        #endregion

        #region Constructors
        public ShortcutArg() :
            this(string.Empty, string.Empty)
        { }
        public ShortcutArg(string key) :
            this(key, string.Empty)
        { }
        public ShortcutArg(string key, string value)
        {
            // Constructors write the fields directly, bypassing the fixup and change notification,
            // so control characters passed here are kept.
            _Key = key;
            _Value = value;
        }
        #endregion

        #region Support
        /// <summary>
        /// Removes invalid characters from the new value.
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private string PerformValueFixup(string newValue)
        {
            // Null and empty both become an empty string, so Value is never null after a set.
            if (string.IsNullOrEmpty(newValue)) { return string.Empty; }

            var builder = new StringBuilder(newValue.Length + 1); // 1 for the possible null terminal for a C++ string (but should not really be necessary for a C# Xml thing).

            lock (this.SyncObject)
            {
                foreach (var ch in newValue)
                {
                    // Control characters are dropped except carriage return and line feed, so
                    // multi-line values survive; for example "a\tb\n" becomes "ab\n".
                    if (char.IsControl(ch) && (ch != '\r') && (ch != '\n'))
                        continue;

                    builder.Append(ch);
                }
            }

            return builder.ToString();
        }
        #endregion

        #region Private Members
        private string _Key;
        private string _Value;
        #endregion
    } // End of class ShortcutArg.
} // End of namespace
