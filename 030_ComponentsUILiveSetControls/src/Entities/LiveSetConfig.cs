using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Components.UI.LiveSetControls.Entities
{
    /// <summary>
    /// A live set file (.LiveSet), read from its XML (the layout is this build's own):
    /// <code>
    /// &lt;liveset version="5.0" holoset="false" sources="2"&gt;
    ///   &lt;details set_name="Default" shot_name="2 Layer"&gt;
    ///     &lt;settings max_scale="5"/&gt;
    ///     &lt;presets&gt;&lt;preset scale="0" offset_x="0" offset_y="0"/&gt;...&lt;/presets&gt;
    ///   &lt;/details&gt;
    ///   &lt;ui start_scale="1" start_offset_x="0" start_offset_y="0" end_offset_x="0" end_offset_y="0"/&gt;
    /// &lt;/liveset&gt;
    /// </code>
    /// Numbers use the invariant culture; text that is not a number throws FormatException.
    /// </summary>
    public class LiveSetConfig
    {
        public const string RootElementName = "liveset";

        /// <summary>
        /// Reads the file at path; a missing file, bad XML or another root element throws.
        /// </summary>
        public static LiveSetConfig Load(string path)
        {
            return new LiveSetConfig(path, XElement.Load(path));
        }

        public LiveSetConfig(string filePath, XElement root)
        {
            if (root == null || root.Name != RootElementName)
            {
                throw new InvalidDataException("Not a live set: the root element must be <" + RootElementName + ">.");
            }

            FilePath = filePath;
            Version = (string)root.Attribute("version");
            IsHoloset = (bool?)root.Attribute("holoset") ?? false;
            SourcesCount = (int?)root.Attribute("sources") ?? 2;

            // Live Set 3 features (free pan, own zoom limits) came with version 3 of the file;
            // version 2 sets and sets without a version follow the start/end offsets of <ui>.
            HasLiveSet3Features = double.TryParse(Version, NumberStyles.Float, CultureInfo.InvariantCulture, out double version) && version >= 3;

            Details = new LiveSetDetails(root.Element("details"));
            XElement ui = root.Element("ui");
            UI = ui == null ? null : new LiveSetUI(ui);
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// The version text as written in the file, or null when it has none.
        /// </summary>
        public string Version { get; private set; }

        public bool IsHoloset { get; private set; }

        public bool HasLiveSet3Features { get; private set; }

        /// <summary>
        /// How many video sources the set composes (2 when the file does not say).
        /// </summary>
        public int SourcesCount { get; private set; }

        /// <summary>
        /// Never null: a file without &lt;details&gt; has no names, no presets and the default
        /// maximum scale.
        /// </summary>
        public LiveSetDetails Details { get; private set; }

        /// <summary>
        /// Null when the file has no &lt;ui&gt; element.
        /// </summary>
        public LiveSetUI UI { get; private set; }
    }
}
