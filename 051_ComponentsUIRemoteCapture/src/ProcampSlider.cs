/*
 * A Slider that adds two behaviours. Double-clicking the thumb resets Value to Default, or to 0
 * when Default is NaN, using the elements recorded under the mouse on each press of the
 * double-click. Setting MoveToPointOnDrag to true makes the slider treat every mouse move with the
 * left button held as a new left-button press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Framework.UI;

namespace Components.UI.RemoteCapture
{
    public class ProcampSlider : Slider
    {
        public static DependencyProperty MoveToPointOnDragProperty;
        public static DependencyProperty DefaultProperty;
        /// <summary>
        /// Holds the element directly under the mouse for the first and second press of a click
        /// sequence. The index is ClickCount minus one, and the array is cleared after every
        /// double-click.
        /// </summary>
        private IInputElement[] m_MouseDownControl = new IInputElement[2];

        static ProcampSlider()
        {
            PropertyMetadata prop_meta = new UIPropertyMetadata(false, OnMoveToPointOnDragChanged);
            MoveToPointOnDragProperty =
            DependencyProperty.Register("MoveToPointOnDrag", typeof(bool), typeof(ProcampSlider), prop_meta);

            // Default starts as NaN, meaning no default has been set, and the double-click reset
            // then falls back to 0.
            PropertyMetadata default_meta =
                new PropertyMetadata(double.NaN, null);

            DefaultProperty =
                DependencyProperty.Register(
                        name: nameof(Default),
                        propertyType: typeof(double),
                        ownerType: typeof(ProcampSlider),
                        typeMetadata: default_meta);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // Third and later clicks of a fast sequence are not recorded, because only two slots
            // exist.
            if (e.ClickCount <= m_MouseDownControl.Length)
            {
                m_MouseDownControl[e.ClickCount - 1] = Mouse.DirectlyOver;
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            //Reset to the default value when the thumb is double-clicked
            if (m_MouseDownControl[0] == m_MouseDownControl[1] &&
                UiUtils.GetVisualParent<Thumb>(m_MouseDownControl[0] as DependencyObject) != null)
            {
                if (!double.IsNaN(Default))
                {
                    Value = Default;
                }
                else
                {
                    Value = 0.0;
                }
                
            }

            for (int i = 0; i < m_MouseDownControl.Length; ++i)
            {
                m_MouseDownControl[i] = null;
            }
        }

        public bool MoveToPointOnDrag
        {
            get { return (bool)GetValue(MoveToPointOnDragProperty); }
            set { SetValue(MoveToPointOnDragProperty, value); }
        }

        public double Default
        {
            get { return (double)GetValue(DefaultProperty); }
            set { SetValue(DefaultProperty, value); }
        }

        protected static void OnMoveToPointOnDragChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            Slider sliderControl = (Slider)d;

            if ((bool)e.NewValue == true)
            {
                // The synthetic PreviewMouseLeftButtonDown carries the move's source, so the
                // slider handles it as a press at the current pointer position. Nothing is raised
                // while the left button is up.
                sliderControl.MouseMove += (object sender, MouseEventArgs mouseEvent) =>
                {
                    if (mouseEvent.LeftButton == MouseButtonState.Pressed)
                    {
                        sliderControl.RaiseEvent(new MouseButtonEventArgs(mouseEvent.MouseDevice,
                             mouseEvent.Timestamp, MouseButton.Left)
                        {
                            RoutedEvent = Slider.PreviewMouseLeftButtonDownEvent,
                            Source = mouseEvent.Source
                        });
                    }
                };
            }
            
            return;            
        }
    }
}
