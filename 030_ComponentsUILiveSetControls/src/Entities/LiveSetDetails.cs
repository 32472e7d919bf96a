using System.Linq;
using System.Xml.Linq;

namespace Components.UI.LiveSetControls.Entities
{
    /// <summary>
    /// The &lt;details&gt; of a live set: its names, its presets and its settings.
    /// </summary>
    public class LiveSetDetails
    {
        public LiveSetDetails(XElement details)
        {
            SetName = (string)details?.Attribute("set_name");
            ShotName = (string)details?.Attribute("shot_name");
            Settings = new LiveSetSettings(details?.Element("settings"));
            XElement presets = details?.Element("presets");
            Presets = presets == null
                ? new LiveSetPresetPosition[0]
                : presets.Elements("preset").Select(x => new LiveSetPresetPosition(x)).ToArray();
        }

        public string SetName { get; private set; }

        public string ShotName { get; private set; }

        /// <summary>
        /// In file order; empty when the set has none.
        /// </summary>
        public LiveSetPresetPosition[] Presets { get; private set; }

        public LiveSetSettings Settings { get; private set; }
    }
}
