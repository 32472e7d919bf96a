/*
 * Sets a UniformGrid's row count from the number of visible children, using MinColumns and capping
 * the result at MaxRows. The calculation runs once, when the panel is loaded. Children added,
 * hidden or collapsed later, and later changes to either property, do not recompute Rows.
 */
using System.Windows;
using System.Windows.Controls;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    public class FlowLayout : System.Windows.Controls.Primitives.UniformGrid
    {
        public static readonly DependencyProperty MinColumnsProperty = DependencyProperty.Register("MinColumns", typeof(int), typeof(FlowLayout),
            new FrameworkPropertyMetadata(0, PropertyChangedCallBack));

        public static readonly DependencyProperty MaxRowsProperty = DependencyProperty.Register("MaxRows", typeof(int), typeof(FlowLayout),
            new FrameworkPropertyMetadata(1, PropertyChangedCallBack));

        private static void PropertyChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }

        public int MinColumns
        {
            get { return (int)GetValue(MinColumnsProperty); }
            set { SetValue(MinColumnsProperty, value); }
        }

        public int MaxRows
        {
            get { return (int)GetValue(MaxRowsProperty); }
            set { SetValue(MaxRowsProperty, value); }
        }

        public FlowLayout()
        {
            Loaded += FlowLayout_Loaded;
        }

        private void FlowLayout_Loaded(object sender, RoutedEventArgs e)
        {
            // Hidden children still count, because only Collapsed ones give up their cell.
            int i = 0;
            // determine how many visible children there are, exclude collapsed children
            foreach (object child in InternalChildren)
            {
                if (((UIElement)child).Visibility != Visibility.Collapsed)
                {
                    i++;
                }
            }

            // Integer division gives, for example, 5 visible children with MinColumns 2 as 1 + 5/3
            // = 2 rows; with MinColumns 0 it becomes 1 + 5 = 6 rows before the cap.
            int rows = 1 + (i / (MinColumns + 1));
            // With the default MaxRows of 1, the result is always a single row.
            if (rows > MaxRows)
            {
                rows = MaxRows;
            }

            Rows = rows;
        }
    }
}
