// Stand-in for Components.UI.Controls' VUVisual: the product's shared WPF controls are not here.
using System.Collections.Generic;
using System.Windows;

namespace Components.UI.Controls
{
    /// <summary>
    /// The drawing of a VU meter's bars; the stand-in keeps the levels set on it and draws nothing.
    /// </summary>
    public class VUVisual : FrameworkElement
    {
        private readonly Dictionary<int, double> m_levels = new Dictionary<int, double>();
        private bool m_dirty;

        /// <summary>
        /// The number of bars the cover is split into.
        /// </summary>
        public int NumChannels { get; set; } = 1;

        /// <summary>
        /// The width of one bar, in pixels.
        /// </summary>
        public double VuWidth { get; set; }

        /// <summary>
        /// Sets the covered part (0 to 1) of a bar.
        /// </summary>
        public void SetVu(int index, double value)
        {
            if (!m_levels.TryGetValue(index, out double old) || old != value)
            {
                m_levels[index] = value;
                m_dirty = true;
            }
        }

        /// <summary>
        /// Redraws after a change: 1 when there was one, else 0.
        /// </summary>
        public int RenderRectangle()
        {
            if (!m_dirty)
                return 0;
            m_dirty = false;
            InvalidateVisual();
            return 1;
        }
    }
}
