using System;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    /// <summary>
    /// XML text of a serializable settings object (zoom parameters, app lists, crop layouts),
    /// through the part's XmlSerializer helper with no extra known types.
    /// </summary>
    public static class XmlUtil<T> where T : class
    {
        public static string Serialize(T obj)
        {
            return Models.XmlUtil<T>.Serialize(obj, Array.Empty<Type>());
        }

        public static T Deserialize(string data)
        {
            return Models.XmlUtil<T>.Deserialize(data, Array.Empty<Type>());
        }
    }
}
