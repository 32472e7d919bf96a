/*
 * Looks up displays by index through DisplayManager, turns display modes into labels, drops
 * duplicate resolutions and finds which attached displays on matching adapters sit at device
 * indices 0 and 1. Out-of-range indices give null, and missing data gives empty results.
 */
using Framework.UI.Graphics;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace Modules2.Replay.WPF.Utilities
{
    public class DisplayHelper
    {

        /// <summary>
        /// Keys are the mode's ratio written as X:Y and values are the labels shown, so 8:5 appears
        /// as 16:10.
        /// </summary>
        private Dictionary<string, string> DefinedAspectRatios = new Dictionary<string, string>
        {
            {"4:3", "4:3"},
            {"8:5", "16:10"},
            {"16:9", "16:9"}
        };

        public Display GetAttachedDisplay(int displayIndex)
        {
            if (displayIndex < 0 || displayIndex >= DisplayManager.AttachedDisplayCount)
            {
                return null;
            }
            return DisplayManager.AttachedDisplays[displayIndex];
        }

        public Display GetActiveDisplay(int displayIndex)
        {
            if (displayIndex < 0 || displayIndex >= DisplayManager.ActiveDisplayCount)
            {
                return null;
            }
            return DisplayManager.ActiveDisplays[displayIndex];
        }

        /// <summary>
        /// Example: 1920x1200 with ratio 8:5 gives 1920x1200, 16:10, while an unlisted ratio such
        /// as 5:4 gives 1280x1024 with no suffix.
        /// </summary>
        public string GetResolutionDisplayName(DisplayMode displayMode)
        {
            if (displayMode == null)
            {
                return string.Empty;
            }
            string aspectRatioOfDisplayMode = string.Format("{0}:{1}", displayMode.AspectRatioX, displayMode.AspectRatioY);
            return string.Format("{0}x{1}{2}",
                displayMode.Width,
                displayMode.Height,
                DefinedAspectRatios.ContainsKey(aspectRatioOfDisplayMode) ? ", " + DefinedAspectRatios[aspectRatioOfDisplayMode] : string.Empty);
        }

        public DisplayMode[] GetDisplayModes(Display display)
        {
            if (display == null || display.SupportedDisplayModes == null)
            {
                return new DisplayMode[0];
            }
            // Keeps the first mode for each width and height pair, in the order first seen, so two
            // 1920x1080 entries become the first of them.
            return display.SupportedDisplayModes.GroupBy(x => string.Format("{0}x{1}", x.Width, x.Height)).Where(x => x.Count() > 0)
                .Select(x => x.FirstOrDefault()).ToArray();
        }

        /// <summary>
        /// Returns two slots indexed by a display's IndexOnDevice, each holding that display's
        /// position in AttachedDisplays, or null. Only adapters whose name contains the checked
        /// text in any letter case count, and a later match with the same IndexOnDevice overwrites
        /// an earlier one.
        /// </summary>
        public int?[] GetResolutionDisplaysIndecies()
        {
            int?[] result = new int?[2];
            for (int i = 0; i < DisplayManager.AttachedDisplayCount; i++)
            {
                Display item = DisplayManager.AttachedDisplays[i];
                if (item.AdapterName.ToLower().Contains("intel") && item.IndexOnDevice >= 0 && item.IndexOnDevice < 2)
                {
                    result[item.IndexOnDevice] = i;
                }
            }
            return result;
        }
    }
}
