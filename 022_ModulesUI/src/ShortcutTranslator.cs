/*
 * Suppresses shortcut events by setting Handled on them. This happens for a name in the plain
 * filter set, for a name and value pair added with a value, or for a stripe's _delegate_flags
 * shortcut whose value hits both masks of one of two mask pairs. The first two sets change at run
 * time, and the third is filled once from GetStripeNames.
 */
using Components.UI.Controls;
using Components.UI.Shortcuts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Modules.UI
{
    public class ShortcutTranslator : Filter
    {
        HashSet<string> _shortCuts2IgnoreAlwaysAndForEva = new HashSet<string>();
        HashSet<string> _Shortcuts2FilterOut = new HashSet<string>();
        Dictionary<string, object> _Shortcuts2FilterOutWithValues = new Dictionary<string, object>();
        public ShortcutTranslator()
        {
            ProductSurfaceDelegate.GetStripeNames().ForEach(strip => _shortCuts2IgnoreAlwaysAndForEva.Add(strip + "_delegate_flags"));
        }

        public void Add2Filter(List<string> list)
        {
            list.ForEach(shortcut => _Shortcuts2FilterOut.Add(shortcut));
        }
        public void RemoveFromFilter(List<string> list)
        {
            list.ForEach(shortcut => _Shortcuts2FilterOut.Remove(shortcut));
        }
        public void Add2Filter(string shortcut, object value)
        {
            // Keeps one value per shortcut, so adding again replaces it. Matching uses Equals on
            // boxed values, so a boxed int 1 does not match a boxed long 1.
            _Shortcuts2FilterOutWithValues.AddOrUpdate(shortcut, value);
        }
        public void RemoveFromFilter(string shortcut)
        {
            _Shortcuts2FilterOutWithValues.Remove(shortcut);
        }

        public override ShortcutEventArgs FilterShortcut(ShortcutEventArgs args)
        {
            // Checks run in order and the first match wins; the same args instance is returned
            // either way.
            if (_Shortcuts2FilterOut.Any(shortcut => args.ShortcutName.FastEquals(shortcut)))
                args.Handled = true;
            else if (args.Value != null && _Shortcuts2FilterOutWithValues.Any(kv => args.ShortcutName.FastEquals(kv.Key) && args.Value.Equals(kv.Value)))
                args.Handled = true;
            else if (_shortCuts2IgnoreAlwaysAndForEva.Any(shortcut => args.ShortcutName.FastEquals(shortcut)))
            {
                // The value must be a boxed int, because unboxing any other type with (int)
                // throws. E.g. a value with a bit in the GetMixEnums mask and a bit in the
                // GetOutEnums mask is handled. Bits in only one mask of each pair let the event
                // pass.
                if (args.Value != null && ((int)args.Value & Modules.UI.ProductSurfaceDelegate.GetMaMEsPrevEnums()) != 0 && ((int)args.Value & Modules.UI.ProductSurfaceDelegate.GetMixOutEnums()) != 0)
                    args.Handled = true;
                else if (args.Value != null && ((int)args.Value & Modules.UI.ProductSurfaceDelegate.GetMixEnums()) != 0 && ((int)args.Value & Modules.UI.ProductSurfaceDelegate.GetOutEnums()) != 0)
                    args.Handled = true;
            }

            return args;
        }

    }
}
