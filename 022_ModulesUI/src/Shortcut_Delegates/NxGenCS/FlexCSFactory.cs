/*
 * Picks and builds a surface object for an id. It returns FlexCS when that surface is supported
 * and the requested type is empty or flexcs, and FlexDual only when that surface is supported and
 * asked for by name; otherwise it returns null.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using System;
using System.Linq;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public static class FlexCSFactory
    {
        public static IFlexCS Build(String id, String surfaceName = "", String surfaceType = "")
        {
            if (SurfaceConfiguration.GetSupportedSurfaces().Any(surface => ControlsHelper.FastEquals(surface, "flexcs", true)))
                if (String.IsNullOrEmpty(surfaceType) || ControlsHelper.FastEquals(surfaceType, "flexcs"))
                {
                    return new NxGenCS(id) { SurfaceName = surfaceName, SurfaceType = surfaceType };
                }
            if (SurfaceConfiguration.GetSupportedSurfaces().Any(surface => ControlsHelper.FastEquals(surface, "flexdual", true)))
                if (ControlsHelper.FastEquals(surfaceType, "flexdual"))
                {
                    return new FlexPro.FlexDual(id) { SurfaceName = surfaceName, SurfaceType = surfaceType };
                }
            // Reached when surfaceType is "flexdual" but that surface is not supported, or when
            // the type names neither surface, so callers get null.
            return null;
        }
    }
}
