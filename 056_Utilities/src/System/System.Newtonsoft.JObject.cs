/*
 * Adds a typed property lookup to JObject that converts the value to T. It returns false instead
 * of throwing when the object is null, the property is missing or conversion fails.
 */
using Newtonsoft.Json.Linq;

namespace System
{
    public static class SystemExtensionMethods
    {
        public static bool TryGetValue<T>(this JObject sender, string propertyName, out T result)
        {
            // Setting result first means every false path leaves it at default.
            result = default!;

            if (sender is null) 
            {
                return false;
            }

            JToken output = null!;
            if (sender.TryGetValue(propertyName, out output))
            {
                try
                {
                    result = output!.ToObject<T>(); return true;
                }
                catch { }
            }

            return false;
        }
    }
}
