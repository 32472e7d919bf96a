// Components.UI.Controls' VUVisual, the product's own control, written from its callers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Components.UI.Controls
{
    /// <summary>
    /// The cover over a VU meter's bars: bar i (VuWidth wide, side by side from the left) is covered
    /// from the top by the part SetVu gave it, so the uncovered part below shows the level. A cover
    /// wider than tall is a horizontal meter: its bars (VuWidth high, stacked from the top) are
    /// covered from the right, so the uncovered part on the left shows the level.
    /// RenderRectangle draws again what changed.
    /// </summary>
    public class VUVisual : FrameworkElement
    {
        private static readonly Brush s_Cover = CreateCover();

        private readonly Dictionary<int, double> m_levels = new Dictionary<int, double>();
        private bool m_dirty;

        /// <summary>
        /// The number of bars the cover is split into.
        /// </summary>
        public int NumChannels { get; set; } = 1;

        /// <summary>
        /// The width of one bar, in pixels (0: the width split evenly between the bars).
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

        protected override void OnRender(DrawingContext drawingContext)
        {
            bool horizontal = ActualWidth > ActualHeight;
            double length = horizontal ? ActualWidth : ActualHeight;
            double barWidth = VuWidth > 0 ? VuWidth : (horizontal ? ActualHeight : ActualWidth) / System.Math.Max(1, NumChannels);
            foreach (KeyValuePair<int, double> level in m_levels)
            {
                if (level.Key < 0 || level.Key >= NumChannels)
                    continue;
                double covered = System.Math.Max(0.0, System.Math.Min(1.0, level.Value)) * length;
                drawingContext.DrawRectangle(s_Cover, null, horizontal
                    ? new Rect(length - covered, level.Key * barWidth, covered, barWidth)
                    : new Rect(level.Key * barWidth, 0, barWidth, covered));
            }
        }

        private static Brush CreateCover()
        {
            var brush = new SolidColorBrush(Color.FromArgb(0xC0, 0, 0, 0));
            brush.Freeze();
            return brush;
        }
    }
}
