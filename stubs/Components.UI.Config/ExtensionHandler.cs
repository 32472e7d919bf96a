// Replacement for Components.UI.Config's table of file extensions (ExtensionHandler), written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// The file extensions of each kind of media, read from the product's extensions file:
    /// &lt;extensions&gt;&lt;filter type="MediaBrowserVideoClips" extensions=".mov;.mp4"/&gt;...
    /// (an element per kind; extensions lower case with their dot, separated by ';'). The file's
    /// layout is this build's own.
    /// </summary>
    public class ExtensionHandler
    {
        public enum FilterType
        {
            Unknown,
            MediaBrowserVideoClips,
            MediaBrowserStills,
            MediaBrowserAudioClips,
            MediaBrowserTitles,
            MediaBrowserPanels,
            MediaBrowserOther,
            xdGFX,
            MDocs,
            MediaBrowserDevered,
            MediaBrowserAux,
            MediaBrowserRecents,
            MediaBrowserAny,
            MediaBrowserMasterClipLinkProjects,
            MediaBrowserCGProjects,
            Visual,
            Stream,
            Snippets,
            Projects,
            Memory,
            Macros,
            Library,
            Backgrounds,
            Animations,
            Alpha,
            Actions,
            // The launchers' names for kinds above (039; 052's audio folders too).
            Video = MediaBrowserVideoClips,
            Audio = MediaBrowserAudioClips,
            Stills = MediaBrowserStills,
            Image = MediaBrowserStills,
            Images = MediaBrowserStills,
            Title = MediaBrowserTitles,
            PSD = Actions + 1,
            IxteZo,
            Effects,
            Mask,
            // The kinds a frame buffer accepts by drop (040; Image is the stills above).
            Animation,
            Media,
            MotionBlend,
            Url,
            // The FlexDual media browser's names for kinds above (022).
            GStill = MediaBrowserStills,
            GVideo = MediaBrowserVideoClips,
            GAudio = MediaBrowserAudioClips
        }

        private static readonly ExtensionHandler ms_instance = new ExtensionHandler();

        private readonly object m_lock = new object();
        private readonly Dictionary<FilterType, List<string>> m_extensions = new Dictionary<FilterType, List<string>>();

        public static ExtensionHandler GetExtensionHandler()
        {
            return ms_instance;
        }

        /// <summary>
        /// Reads the extensions file; the kinds it lists replace what was read before. An element
        /// whose type names no FilterType is skipped.
        /// </summary>
        public void ParseExtensionsXML(string path)
        {
            XElement root = XElement.Load(path);
            lock (m_lock)
            {
                foreach (XElement filter in root.Elements("filter"))
                {
                    if (!Enum.TryParse((string)filter.Attribute("type"), out FilterType type))
                    {
                        continue;
                    }
                    var extensions = new List<string>();
                    foreach (string extension in ((string)filter.Attribute("extensions") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string ext = extension.Trim().ToLowerInvariant();
                        if (ext.Length > 0 && !extensions.Contains(ext))
                        {
                            extensions.Add(ext);
                        }
                    }
                    m_extensions[type] = extensions;
                }
            }
        }

        /// <summary>
        /// The first kind (in the order above) whose extensions hold the extension (with its dot,
        /// any case); Unknown when none does.
        /// </summary>
        public FilterType GetExtensionType(string extension)
        {
            string ext = (extension ?? "").Trim().ToLowerInvariant();
            lock (m_lock)
            {
                foreach (FilterType type in Enum.GetValues(typeof(FilterType)))
                {
                    if (m_extensions.TryGetValue(type, out List<string> extensions) && extensions.Contains(ext))
                    {
                        return type;
                    }
                }
            }
            return FilterType.Unknown;
        }

        /// <summary>
        /// A new list of the kind's extensions (the caller may change it); empty when the file
        /// listed none for it.
        /// </summary>
        public ArrayList GetExtensions(FilterType type)
        {
            lock (m_lock)
            {
                return m_extensions.TryGetValue(type, out List<string> extensions) ? new ArrayList(extensions) : new ArrayList();
            }
        }
    }
}
