// The surfaces the engine's <surface_config> names (TCHDCommand), read by the surface factories.
using System.Collections.Generic;
using System.Linq;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// The control surfaces this product supports: those of the engine's configuration and the
    /// additional older ones of additional_css.xml.
    /// </summary>
    public static class SurfaceConfiguration
    {
        private static readonly object _lock = new object();
        private static List<string> _supportedSurfaces = new List<string>();
        private static List<string> _additionalSupportedSurfaces = new List<string>();

        /// <summary>Set from the product setting while the configuration is read.</summary>
        public static bool AreAllSurfacesSupported { get; set; }

        public static void SetSupportedSurfaces(List<string> surfaces)
        {
            lock (_lock)
                _supportedSurfaces = new List<string>(surfaces ?? new List<string>());
        }

        public static void SetAdditionalSupportedSurfaces(List<string> surfaces)
        {
            lock (_lock)
                _additionalSupportedSurfaces = new List<string>(surfaces ?? new List<string>());
        }

        /// <summary>The supported surfaces, then the additional ones, each name once.</summary>
        public static List<string> GetSupportedSurfaces()
        {
            lock (_lock)
                return _supportedSurfaces.Concat(_additionalSupportedSurfaces).Distinct().ToList();
        }
    }
}
