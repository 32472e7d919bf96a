/*
 * Copies settings between two StringData objects by reflection. Each public settable property not
 * marked ImportIgnore or XmlIgnore is read from origin and written to destination, so Preset, Slot
 * and the Brush and image objects stay as they are.
 */
using System.Linq;
using System.Reflection;

namespace Components.UI.VideoControls.LivePanel
{
    public static class LivePanelExtensions
    {
        public static void CopyTo(this StringData origin, StringData destination)
        {
            var properties = typeof(StringData)
                .GetProperties()
                .Where(x => x.SetMethod != null
                            && !x.GetCustomAttributes<StringData.ImportIgnore>().Any()
                            &&  !x.GetCustomAttributes<System.Xml.Serialization.XmlIgnoreAttribute>().Any());

            foreach (PropertyInfo prop in properties)
            {
                // A property that throws is skipped, and copying goes on with the rest.
                try
                {
                    object value = prop.GetValue(origin);
                    prop.SetValue(destination, value);
                }
                catch
                {
                    // ignore
                }
            }
        }
    }
}
