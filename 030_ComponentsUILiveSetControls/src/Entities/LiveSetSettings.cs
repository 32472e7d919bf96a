using System.Xml.Linq;

namespace Components.UI.LiveSetControls.Entities
{
    /// <summary>
    /// The &lt;settings&gt; of a live set.
    /// </summary>
    public class LiveSetSettings
    {
        public LiveSetSettings(XElement settings)
        {
            MaxScale = (double?)settings?.Attribute("max_scale") ?? LiveSetModel.DefaultMaximumScale;
        }

        /// <summary>
        /// The largest zoom of the set (LiveSetModel.DefaultMaximumScale when the file does not
        /// say).
        /// </summary>
        public double MaxScale { get; private set; }
    }
}
