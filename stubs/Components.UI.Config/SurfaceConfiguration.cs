// Replacement for Components.UI.Config's SurfaceConfiguration, written from its callers.
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// The control surfaces that the session supports: the engine's surface_config names them
    /// (022's TCHDCommand), and a file of aged surfaces can add more; the surface delegates ask
    /// for the list.
    /// </summary>
    public static class SurfaceConfiguration
    {
        private static readonly object s_Lock = new object();
        private static List<string> s_SupportedSurfaces = new List<string>();
        private static List<string> s_AdditionalSupportedSurfaces = new List<string>();

        /// <summary>Every surface is supported, whatever the lists say (the advanced audio configuration).</summary>
        public static bool AreAllSurfacesSupported { get; set; }

        public static void SetSupportedSurfaces(List<string> surfaces)
        {
            lock (s_Lock)
            {
                s_SupportedSurfaces = new List<string>(surfaces ?? new List<string>());
            }
        }

        public static void SetAdditionalSupportedSurfaces(List<string> surfaces)
        {
            lock (s_Lock)
            {
                s_AdditionalSupportedSurfaces = new List<string>(surfaces ?? new List<string>());
            }
        }

        /// <summary>The supported surfaces, the additional ones after them, each once.</summary>
        public static List<string> GetSupportedSurfaces()
        {
            lock (s_Lock)
            {
                return s_SupportedSurfaces.Concat(s_AdditionalSupportedSurfaces).Distinct().ToList();
            }
        }
    }
}
