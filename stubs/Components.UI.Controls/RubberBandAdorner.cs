// Stand-in for Components.UI.Controls' rubber-band adorner: the product's styled controls are not here.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Components.UI.Controls
{
    /// <summary>
    /// Draws the selection rectangle <see cref="select_rect"/> over the adorned element.
    /// </summary>
    public class RubberBandAdorner : Adorner
    {
        public Rect select_rect;

        public RubberBandAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, new Pen(SystemColors.HighlightBrush, 1.0), select_rect);
        }
    }
}
