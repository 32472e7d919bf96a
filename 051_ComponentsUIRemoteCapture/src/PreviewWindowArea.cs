/*
 * Measures and arranges a preview area so that it gets a finite height even when its layout offers
 * unlimited height. When it sits in a Grid inside a PreviewWindow, an unbounded height is replaced
 * by the window's ActualHeight minus the fixed heights of the Grid's other rows. Both measure and
 * arrange then pass the size through UiUtils.ConstraintSize.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture
{
    public class PreviewWindowArea : FrameworkElement
    {
        // Adjust height if necessary to account for the extra pixels from the grid compared to on 'Min' setting

        protected override Size MeasureOverride(Size availableSize)
        {
            if (this.Parent is Grid)
            {
                Grid grid = this.Parent as Grid;
                int currentRow = Grid.GetRow(this);
                double totalAbsoluteRowHeight = 0;
                // Only rows with absolute heights are counted, and Auto and star rows add nothing.
                // Example: other rows of 30 and 20 pixels in a 480-pixel PreviewWindow leave 430
                // for this row.
                for (int i = 0; i < grid.RowDefinitions.Count; ++i)
                {
                    if (i != currentRow)
                    {
                        RowDefinition rowDef = grid.RowDefinitions[i];
                        if (rowDef.Height.IsAbsolute)
                        {
                            totalAbsoluteRowHeight += rowDef.Height.Value;
                        }
                    }
                }

                PreviewWindow parent = UiUtils.GetVisualParent<PreviewWindow>(this);
                if (parent != null) //Just in case
                {
                    if (double.IsNaN(availableSize.Height) ||
                        double.IsPositiveInfinity(availableSize.Height))
                    {
                        // Math.Max keeps the height at 0 instead of negative when the fixed rows
                        // are taller than the window.
                        availableSize.Height = Math.Max(parent.ActualHeight - totalAbsoluteRowHeight, 0);
                    }

                }
            }


            Size constrainedSize = UiUtils.ConstraintSize(availableSize, false);
            // A finite available dimension caps the constrained size. A NaN or infinite dimension
            // leaves the constrained value unchanged.
            return new Size()
            {
                Width = !double.IsNaN(availableSize.Width) && !double.IsPositiveInfinity(availableSize.Width) ? Math.Min(constrainedSize.Width, availableSize.Width) : constrainedSize.Width,
                Height = !double.IsNaN(availableSize.Height) && !double.IsPositiveInfinity(availableSize.Height) ? Math.Min(constrainedSize.Height, availableSize.Height) : constrainedSize.Height
            };
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(UiUtils.ConstraintSize(finalSize, false));
        }
    }
}
