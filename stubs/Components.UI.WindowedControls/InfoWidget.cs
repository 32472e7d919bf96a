// Stand-in for Components.UI.WindowedControls' InfoWidget: the product's styled information marker is not here.
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A plain control in place of the information marker; its callers place it, show or hide it
    /// and set its text.
    /// </summary>
    public class InfoWidget : Control
    {
        /// <summary>The information the marker gives, shown as its tool tip.</summary>
        public string Text
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }
    }
}
