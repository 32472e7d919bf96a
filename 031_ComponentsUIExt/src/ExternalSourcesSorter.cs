using System;
using System.Collections;

namespace Components.UI.Ext
{
    /// <summary>
    /// Orders source models for the grouped source menus: the local category first, then by
    /// category, subcategory and label, ignoring case. Items that are not source models keep their
    /// place relative to each other.
    /// </summary>
    public class ExternalSourcesSorter : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = x as ExternalSourceModel;
            var b = y as ExternalSourceModel;
            if (a == null || b == null)
                return (a == null ? 1 : 0) - (b == null ? 1 : 0);

            string local = Framework.UI.Localization.LocalizedString.GetStringResource("Local");
            bool aLocal = string.Equals(a.DisplayCategory, local, StringComparison.OrdinalIgnoreCase);
            bool bLocal = string.Equals(b.DisplayCategory, local, StringComparison.OrdinalIgnoreCase);
            if (aLocal != bLocal)
                return aLocal ? -1 : 1;

            int result = string.Compare(a.DisplayCategory, b.DisplayCategory, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
                result = string.Compare(a.SubDisplayCategory, b.SubDisplayCategory, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
                result = string.Compare(a.DisplayItemLabel, b.DisplayItemLabel, StringComparison.OrdinalIgnoreCase);
            return result;
        }
    }
}
