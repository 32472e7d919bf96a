/*
 * Describes the value type of a shortcut's state: either a plain type, or Dictionary<string,
 * object> with per-key entry types, which the dynamic form starts as an empty map.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Shortcuts
{
    public class ShortcutType
    {
        public ShortcutType(System.Type type)
        {
            this.Type = type;
            IsDynamicDictionary = false;
        }

        public ShortcutType(Dictionary<string, System.Type> types)
        {
            this.Type = typeof(Dictionary<string, object>);
            // The given map is copied, so later changes to the caller's dictionary do not reach
            // this instance.
            this.DictionaryTypes = types.ToDictionary(entry => entry.Key, entry => entry.Value);
            IsDynamicDictionary = false;
        }

        public ShortcutType(bool isDynamic)
        {
            IsDynamicDictionary = isDynamic;
            this.Type = typeof(Dictionary<string, object>);
            this.DictionaryTypes = new Dictionary<string, System.Type>();
        }

        public Dictionary<string, Type> DictionaryTypes
        {
            get;
            set;
        }

        public Type Type
        {
            get;
            set;
        }

        public bool IsDynamicDictionary
        {
            get;
            set;
        }
    }
}
