/*
 * Carries the payload of a shortcut trigger together with routing flags. Value holds either a
 * single value or a string-keyed dictionary built by SetValue(key, value), which HasValue and
 * GetValue read. Clone gives the per-option copies that Delegate forwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
namespace Components.UI.Shortcuts
{
    public class ShortcutEventArgs : EventArgs
    {
        /// <summary>
        /// NonSerialized keeps the callback delegate out of serialized output.
        /// </summary>
        [NonSerialized]
        private Action _callback;

        public object Value { get; set; }
        public string ShortcutName { get; set; }
        public string SenderName { get; set; }
        public Key Key { get; set; }
        public bool CreatedByDelegate { get; set; }
        public bool Handled { get; set; }
        public bool Delegated { get; set; }
        public string MirrorHost { get; set; }
        public bool IsLogged { get; set; }
        public ShortcutHandlerPair ShortcutHandlerPair { get; set; }
        
        /// <summary>
        /// Args are logged by default, and both constructors start with an empty MirrorHost.
        /// </summary>
        public ShortcutEventArgs()
        {
            CreatedByDelegate = false;
            Delegated = false;
            MirrorHost = "";
            IsLogged = true;
        }

        public ShortcutEventArgs(string shortcutName, object value)
        {
            CreatedByDelegate = false;
            Delegated = false;
            ShortcutName = shortcutName;
            Value = value;
            MirrorHost = "";
            IsLogged = true;
        }

        public void SetValue(string key, object value)
        {

            // Any Value that is not exactly a Dictionary<string, object> is replaced with a new
            // one, which discards an earlier single value.
            if (Value == null || Value.GetType() != typeof(Dictionary<string, object>))
            {
                Value = new Dictionary<string, object>();
            }
            ((Dictionary<string, object>)Value)[key] = value;
        }

        public void SetValue(object value)
        {
            Value = value;
        }

        public bool HasValue(string keyName)
        {
            if (Value == null)
            {
              
                return false;
            }

            Dictionary<string, object> dictionary = Value as Dictionary<string, object>;
            if (dictionary == null)
            {
             
                return false;
            }

            // A key stored with a null value counts as missing here, while GetValue returns that
            // null.
            return dictionary.ContainsKey(keyName) && dictionary[keyName] != null;
        }

        public object GetValue(string key)
        {
            var dictionary = Value as Dictionary<string, object>;

            if (dictionary != null && dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            return null;
        }

        /// <summary>
        /// Accepts only an exact int or double and reports false otherwise. Convert.ToInt32 rounds
        /// a double to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4, and it throws for
        /// values outside the int range.
        /// </summary>
        public static bool GetValueAsInteger(ShortcutEventArgs e, out int intref)
        {
            intref = 0;
            if (e != null && e.Value != null)
            {
                if (e.Value.GetType() == typeof(int) || e.Value.GetType() == typeof(Double))
                {
                    if (e.Value.GetType() == typeof(double))
                    {
                        intref = Convert.ToInt32(((double)e.Value));
                    }
                    else if (e.Value.GetType() == typeof(int))
                    {
                        intref = (int)e.Value;
                    }
                    else
                    {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Value is assigned, not duplicated, so a dictionary payload is shared with the clone;
        /// Handled and ShortcutHandlerPair are left at their defaults.
        /// </summary>
        public ShortcutEventArgs Clone()
        {
            return new ShortcutEventArgs()
            {
                Key = this.Key,
                ShortcutName = this.ShortcutName,
                SenderName = this.SenderName,
                Value = this.Value,
                CreatedByDelegate = this.CreatedByDelegate,
                Delegated = this.Delegated,
                MirrorHost = this.MirrorHost,
                IsLogged = this.IsLogged,
                Callback = Callback
            };
        }

        public Action Callback
        {
            get { return _callback; }
            set { _callback = value; }
        }

        public override string ToString()
        {
            return this.ShortcutName;
        }
    }
}
