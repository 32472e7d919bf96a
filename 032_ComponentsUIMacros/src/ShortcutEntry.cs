using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Components.UI.Macros
{
    public sealed class ShortcutEntry : BaseNotifier
    {
        public const uint MAX_DELAY = 500u;

        /// <summary>
        /// Read once when the type is first used; changing the setting later has no effect until
        /// the process restarts.
        /// </summary>
        private static readonly bool _supportsMacroVars = (FrameWork.Versions.CLR.Access.Setting("/features/macro_variables").Equals("true", StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// Gets and sets the relative time code.
        /// This is the number of milliseconds, relative to the start of the playback, that
        /// this entry should be fired.
        /// </summary>
        public double TimeCode
        {
            get
            {
                var getValue = (double)0;

                lock (SyncObject)
                    getValue = _TimeCode;

                return getValue;
            }
            set
            {
                var current = this.TimeCode;
                lock (SyncObject)
                    _TimeCode = value;

                if (ForceNotification || (this.TimeCode != current))
                    NotifyPropertyChanged("TimeCode");
            }
        }
        /// <summary>
        /// Gets and sets an indicator of whether the command (entry) is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get { return this._isSelected; }
            set { this._isSelected = value; }
        }
        /// <summary>
        /// Gets and sets if the Scheduled time is going to be an absolute after
        /// running the macro.
        /// </summary>
        public bool IsAbsTime { get; set; }
        /// <summary>
        /// A timestamp that this entry should be fired at.
        /// If this is not None, then this will override the value of the TimeCode
        /// property during processing.
        /// </summary>
        public DateTime AbsDateTime
        {
            get
            {
                var getValue = DateTime.MinValue;

                lock (SyncObject)
                    getValue = _AbsDateTime;

                return getValue;
            }
            set
            {
                var current = this.AbsDateTime;
                lock (SyncObject)
                    _AbsDateTime = value;

                if (ForceNotification || (this.AbsDateTime != current))
                    NotifyPropertyChanged("AbsDateTime");
            }
        }

        public bool IsRelativeTimeSpan { get; set; }
        /// <summary>
        /// A timestamp offset in milliseconds that this entry should be fired at.
        /// If this is not None, then this will override the value of the TimeCode
        /// property during processing.
        /// </summary>
        public TimeSpan RelativeTimeSpan
        {
            get
            {
                var getValue = new TimeSpan(0);

                lock (SyncObject)
                    getValue = _RelativeTimeSpan;

                return getValue;
            }
            set
            {
                var current = this.RelativeTimeSpan;
                lock (SyncObject)
                    _RelativeTimeSpan = value;

                if (ForceNotification || (this.RelativeTimeSpan != current))
                    NotifyPropertyChanged("RelativeTimeSpan");
            }
        }
        /// <summary>
        /// Gets and sets the name associated with this shortcut entry.
        /// This is the 'name' attribute within the actual shortcut element.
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
                var current = this.Key;

                lock (SyncObject)
                    _Key = value;

                if (ForceNotification || (this.Key != current))
                {
                    NotifyPropertyChanged("Key");
                    // IsInterupt is derived from Key, so bindings to it must be told whenever Key
                    // changes.
                    NotifyPropertyChanged("IsInterupt");
                }
            }
        }
        /// <summary>
        /// Gets and sets the value associated with this shortcut entry.
        /// This is the 'value' attribute within the actual shortcut element.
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

                lock (SyncObject)
                    _Value = this.PerformValueFixup(value);

                if (ForceNotification || (this.Value != current))
                    NotifyPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Gets and sets if this entry is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                var getIt = false;

                lock (SyncObject)
                    getIt = _IsEnabled;

                // Unlike most properties here, IsSelected has no lock and raises no change
                // notification.
                return getIt;
            }
            set
            {
                var current = this.IsEnabled;

                lock (SyncObject)
                    _IsEnabled = value;

                if (ForceNotification || (this.IsEnabled != current))
                    NotifyPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// Returns true if the action is one that will halt or pause the macro playback until it is
        /// manually resumed.
        /// </summary>
        public bool IsInterupt => ((Key == "#waitforcontinue") || (Key == "#pause"));
        /// <summary>
        /// A collection of additional shortcuts used as parameters. Typically these are the more global
        /// macro commands which have multiple specific parameters that need to be set before being executed.
        /// </summary>
        public ObservableCollection<ShortcutArg> EntryCollection { get; private set; }
        #region Constructors
        public ShortcutEntry()
        {
            // These go through the setters, so Value passes the fixup and notifications fire
            // during construction.
            TimeCode = 0;
            IsEnabled = true;
            Key = string.Empty;
            Value = string.Empty;
            EntryCollection = [];
            IsRelativeTimeSpan = false;
            IsAbsTime = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the entry information for this entry as an XML shortcut element.
        /// </summary>
        /// <returns></returns>
        public string GetShortcut(string sender, ref Dictionary<string, string> localVars)
        {
            var shortcut = new XElement("shortcut");

            // Variable substitution happens only when the feature setting is on and a handler
            // exists; otherwise the raw Key and Value are written unchanged.
            if (_supportsMacroVars && ConfigurationManager.DatalinkHandler != null)
            {
                shortcut.Add(
                        new XAttribute("sender", sender),
                        new XAttribute("name", ConfigurationManager.DatalinkHandler.UpdateVariables(this.Key.Trim(), ref localVars))
                    );

                // The variable is stored before the value attribute below is substituted, so the
                // value of the command that sets it already sees the updated dictionary.
                if (Key.ToLower().CompareTo("set_local_var") == 0)
                {
                    MacroVariables.SetVariable(Value, ref localVars, false);
                }
                else if (Key.ToLower().CompareTo("set_global_var") == 0)
                {
                    MacroVariables.SetVariable(Value, ref localVars, true);
                }

                if (!string.IsNullOrEmpty(this.Value))
                    shortcut.Add(new XAttribute("value", ConfigurationManager.DatalinkHandler.UpdateVariables(this.Value, ref localVars)));

                if (EntryCollection != null)
                {
                    foreach (var arg in this.EntryCollection)
                    {
                        if (string.IsNullOrEmpty(arg.Key))
                            continue;

                        var entry = new XElement("entry", new XAttribute("key", arg.Key));

                        if (!string.IsNullOrEmpty(arg.Value))
                            entry.Add(new XAttribute("value", ConfigurationManager.DatalinkHandler.UpdateVariables(arg.Value, ref localVars)));

                        shortcut.Add(entry);
                    }
                }

                // Any play_macro_by command forwards every current local variable as an extra
                // entry, after the entry's own arguments, so duplicate keys can appear.
                if ((Key.ToLower().StartsWith("play_macro_by")) && (localVars.Count > 0))
                {
                    foreach (var kvp in localVars)
                    {
                        var entry = new XElement("entry", new XAttribute("key", kvp.Key));
                        if (!string.IsNullOrEmpty(kvp.Value))
                            entry.Add(new XAttribute("value", ConfigurationManager.DatalinkHandler.UpdateVariables(kvp.Value, ref localVars)));
                        shortcut.Add(entry);
                    }
                }
            }
            else
            {
                shortcut.Add(
                        new XAttribute("sender", sender),
                        new XAttribute("name", this.Key.Trim())
                    );

                if (!string.IsNullOrEmpty(this.Value))
                    shortcut.Add(new XAttribute("value", this.Value));

                if (EntryCollection != null)
                {
                    foreach (var arg in this.EntryCollection)
                    {
                        if (string.IsNullOrEmpty(arg.Key))
                            continue;

                        var entry = new XElement("entry", new XAttribute("key", arg.Key));

                        if (!string.IsNullOrEmpty(arg.Value))
                            entry.Add(new XAttribute("value", arg.Value));

                        shortcut.Add(entry);
                    }
                }
            }

            // Returns a single shortcut element as text; entries with an empty key are never
            // emitted.
            return shortcut.ToString(SaveOptions.None);
        }
        /// <summary>
        /// Gets an XML element with this entry's state.
        /// </summary>
        /// <returns></returns>
        public XElement GetObjectData()
        {
            var entry = new XElement("command");

            // Zero or negative time codes are omitted, so a reload treats a missing time as zero;
            // "0.#0" keeps two decimals, e.g. 1234.5 gives "1234.50".
            if (this.TimeCode > 0)
                entry.Add(new XAttribute("time", string.Format("{0:0.#0}", this.TimeCode)));
            if (!this.IsEnabled)
                entry.Add(new XAttribute("enabled", "false"));
            if (!string.IsNullOrEmpty(this.Key))
                entry.Add(new XAttribute("key", this.Key));
            if (!string.IsNullOrEmpty(this.Value))
                entry.Add(new XAttribute("value", this.Value));

            // Always written, unlike the other flags, because IsSelected defaults to true.
            entry.Add(new XAttribute("selected", this.IsSelected));

            // Absolute and relative times are written only when their flags are set, so stored
            // values without the flag are lost on save.
            if (this.IsAbsTime)
            {
                entry.Add(new XAttribute("is_abs_time", IsAbsTime));
                entry.Add(new XAttribute("abs_time", this.AbsDateTime));
            }

            if (this.IsRelativeTimeSpan)
            {
                entry.Add(new XAttribute("is_rel_time", this.IsRelativeTimeSpan));
                entry.Add(new XAttribute("rel_time", this.RelativeTimeSpan));
            }

            if (this.EntryCollection != null)
            {
                foreach (var arg in this.EntryCollection)
                {
                    if (string.IsNullOrEmpty(arg.Key))
                        continue;

                    var argEntry = new XElement("entry",
                            new XAttribute("key", arg.Key)
                        );

                    if (!string.IsNullOrEmpty(arg.Value))
                        argEntry.Add(new XAttribute("value", arg.Value));

                    entry.Add(argEntry);
                }
            }

            return entry;
        }
        /// <summary>
        /// Returns the Newtonsoft Json version of this ShortcutEntry object.
        /// Used for exporting macros in json format.
        /// </summary>
        /// <param name="lastTime"></param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject GetJsonObject(ref double lastTime)
        {
            dynamic obj = new Newtonsoft.Json.Linq.JObject();
            obj.name = string.IsNullOrEmpty(Key) ? "" : Key;
            obj.value = string.IsNullOrEmpty(Value) ? "" : Value;

            // Delay is the gap from the previous command, clamped at zero when time codes go
            // backwards; e.g. TimeCode 1500 after lastTime 1200 gives 300. lastTime is passed by
            // ref but not updated here, so the caller must advance it.
            var delay = Math.Max(0, TimeCode - lastTime);

            // Rounded to five places and written as text with at least one decimal, e.g. 300
            // becomes "300.0".
            obj.delay = $"{Math.Round(delay, 5):0.0####}";

            obj.fields = new Newtonsoft.Json.Linq.JArray();

            // Arguments with an empty value are skipped in JSON, unlike the XML output, which
            // keeps the key alone.
            foreach (var arg in this.EntryCollection)
            {
                if (!string.IsNullOrEmpty(arg.Key) && !string.IsNullOrEmpty(arg.Value))
                {
                    obj.fields.Add(new Newtonsoft.Json.Linq.JObject
                    {
                        ["key"] = arg.Key,
                        ["value"] = arg.Value
                    });
                }
            }

            return obj;
        }
        /// <summary>
        /// This will attempt to create a ShortcutEntry object from an XML shortcut element.
        /// If the element is not valid or cannot be parsed, then this will return null.
        /// </summary>
        /// <param name="shortcut">The XML shortcut element to parse.</param>
        /// <returns></returns>
        public static ShortcutEntry Create(string shortcut)
        {
            if (string.IsNullOrEmpty(shortcut)) { return null; }

            try
            {
                var newEntry = new ShortcutEntry();

                var shortcutElement = XElement.Parse(shortcut);
                // Only name, value, enabled and child entry elements are read; time and the
                // absolute or relative time fields are not restored here.
                if (shortcutElement != null)
                {
                    var nameAttribute = shortcutElement.Attribute("name");
                    var valueAttribute = shortcutElement.Attribute("value");
                    var enabledAttribute = shortcutElement.Attribute("enabled");

                    var argElements = shortcutElement.Elements();

                    if (nameAttribute != null)
                        newEntry.Key = nameAttribute.Value;
                    if (valueAttribute != null)
                        newEntry.Value = valueAttribute.Value;
                    if (enabledAttribute != null)
                    {
                        // An enabled attribute that is not a valid bool is treated as enabled.
                        if (bool.TryParse(enabledAttribute.Value, out var value))
                            newEntry.IsEnabled = value;
                        else
                            newEntry.IsEnabled = true;
                    }

                    if (argElements != null)
                    {
                        // Every child element is examined whatever its name; only those with a
                        // non-empty key attribute become arguments.
                        foreach (var entryElement in argElements)
                        {
                            var arg = new ShortcutArg();
                            var tempValue = entryElement.Attribute("value");
                            var keyAttribute = entryElement.Attribute("key");

                            if ((keyAttribute != null) && (!string.IsNullOrEmpty(keyAttribute.Value)))
                            {
                                if ((tempValue != null) && (!string.IsNullOrEmpty(tempValue.Value)))
                                    arg.Value = tempValue.Value;

                                arg.Key = keyAttribute.Value;
                                newEntry.EntryCollection.Add(arg);
                            }
                        }
                    }
                }

                return newEntry;
            }
            catch { }

            // Malformed XML or any other exception yields null instead of throwing.
            return null;
        }
        #endregion

        #region Private/Protected Methods
        /// <summary>
        /// Ensures the incoming value is valid by removing any non-printable characters
        /// other than line feed and carriage return.
        /// </summary>
        /// <param name="newValue">The new value to check.</param>
        /// <returns></returns>
        private string PerformValueFixup(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
                return string.Empty;

            var builder = new System.Text.StringBuilder(newValue.Length + 1);

            lock (this.SyncObject)
            {
                foreach (var ch in newValue)
                {
                    if (char.IsControl(ch) && (ch != '\r') && (ch != '\n'))
                        continue;

                    builder.Append(ch);
                }
            }

            return builder.ToString();
        }
        #endregion

        #region Private Members
        private double _TimeCode;
        private bool _IsEnabled;
        private string _Key;
        private string _Value;
        private bool _isSelected = true;
        private DateTime _AbsDateTime = DateTime.MinValue;
        private TimeSpan _RelativeTimeSpan = new TimeSpan(0);

        #endregion
    } // End of class ShortcutEntry.
} // End of namespace.
