using System.Windows;
using System.Xml.Linq;

namespace Components.UI.LiveSetControls.Entities
{
    /// <summary>
    /// One &lt;preset scale offset_x offset_y/&gt; of a live set; missing values are 0.
    /// </summary>
    public class LiveSetPresetPosition
    {
        public LiveSetPresetPosition(XElement preset)
        {
            Scale = (double?)preset.Attribute("scale") ?? 0;
            OffsetX = (double?)preset.Attribute("offset_x") ?? 0;
            OffsetY = (double?)preset.Attribute("offset_y") ?? 0;
        }

        public double Scale { get; private set; }

        public double OffsetX { get; private set; }

        public double OffsetY { get; private set; }

        public Point Offset => new Point(OffsetX, OffsetY);
    }
}
