using System.Windows;
using System.Xml.Linq;

namespace Components.UI.LiveSetControls.Entities
{
    /// <summary>
    /// The &lt;ui&gt; of a live set: where the zoom starts and, for sets without Live Set 3
    /// features, the offsets the pan follows from the smallest to the largest zoom.
    /// </summary>
    public class LiveSetUI
    {
        public LiveSetUI(XElement ui)
        {
            StartScale = (double?)ui.Attribute("start_scale") ?? 1.0;
            StartOffsetX = (double?)ui.Attribute("start_offset_x");
            StartOffsetY = (double?)ui.Attribute("start_offset_y");
            EndOffsetX = (double?)ui.Attribute("end_offset_x");
            EndOffsetY = (double?)ui.Attribute("end_offset_y");
        }

        public double StartScale { get; private set; }

        /// <summary>
        /// An offset is given when both of its coordinates are; otherwise it is null.
        /// </summary>
        public double? StartOffsetX { get; private set; }
        public double? StartOffsetY { get; private set; }
        public double? EndOffsetX { get; private set; }
        public double? EndOffsetY { get; private set; }

        public Point? StartOffset => StartOffsetX.HasValue && StartOffsetY.HasValue ? new Point(StartOffsetX.Value, StartOffsetY.Value) : (Point?)null;

        public Point? EndOffset => EndOffsetX.HasValue && EndOffsetY.HasValue ? new Point(EndOffsetX.Value, EndOffsetY.Value) : (Point?)null;
    }
}
