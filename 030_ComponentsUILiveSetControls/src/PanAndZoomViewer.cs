using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Point = System.Windows.Point;
using OffsetPoint = Components.UI.VideoControls.Interfaces.Point;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// Shows its content zoomed and panned to a live set view: the view's scale (0 to 1 along the
    /// zoom range) and stored offset are turned into a zoom factor and a pixel offset by the
    /// Controller, and the content is scaled from its top-left corner, then moved by that offset.
    /// </summary>
    public class PanAndZoomViewer : ContentControl
    {
        private readonly ScaleTransform _scaleTransform = new ScaleTransform(1.0, 1.0);
        private readonly TranslateTransform _translateTransform = new TranslateTransform();
        private readonly TransformGroup _transform = new TransformGroup();

        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            "Controller", typeof(IPanAndZoomController), typeof(PanAndZoomViewer));

        public PanAndZoomViewer()
        {
            _transform.Children.Add(_scaleTransform);
            _transform.Children.Add(_translateTransform);
            ClipToBounds = true;
        }

        /// <summary>
        /// The pan and zoom rules; without one, those of a set-less PanAndZoomController apply.
        /// </summary>
        public IPanAndZoomController Controller
        {
            get => (IPanAndZoomController)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        /// <summary>
        /// Moves the view to offset and scale over miliSeconds (at once for 0).
        /// </summary>
        public void ApplyAnimation(Point offset, double scale, double miliSeconds)
        {
            IPanAndZoomController controller = Controller ?? new PanAndZoomController();
            double zoom = controller.ConvertScale(scale, true);
            OffsetPoint pixels = controller.ConvertOffset(new OffsetPoint(offset.X, offset.Y), zoom, true);

            Duration duration = new Duration(TimeSpan.FromMilliseconds(Math.Max(0, miliSeconds)));
            _scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(zoom, duration));
            _scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(zoom, duration));
            _translateTransform.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(pixels.X, duration));
            _translateTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(pixels.Y, duration));
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (oldContent is UIElement oldElement && oldElement.RenderTransform == _transform)
            {
                oldElement.RenderTransform = Transform.Identity;
            }
            if (newContent is UIElement newElement)
            {
                newElement.RenderTransform = _transform;
            }
        }
    }
}
