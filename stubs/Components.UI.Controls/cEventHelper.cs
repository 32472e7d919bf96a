// Replacement for Components.UI.Controls' cEventHelper, written from its callers.
using System;
using System.Reflection;

namespace Components.UI.Controls
{
    public static class cEventHelper
    {
        /// <summary>
        /// Drops every handler attached to the object's own (field-backed) events, on its type and
        /// each base type, so that nothing it raised keeps its subscribers alive.
        /// </summary>
        public static void RemoveAllEventHandlers(object target)
        {
            if (target == null)
                return;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (EventInfo info in type.GetEvents(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    FieldInfo field = type.GetField(info.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                        field.SetValue(target, null);
                }
            }
        }
    }
}
