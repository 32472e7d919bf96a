/*
 * A WPF user control that shows one live-set preset as a scaled thumbnail, drawn either by a
 * pan-and-zoom viewer or, when IsHoloset is true, by rendering a HolosetPreview "thumbnail" output
 * into a WriteableBitmap. Changes to Scale, Offset, IsHoloset or HolosetPreview all flow into
 * UpdateHolosetPreview. That method re-renders the bitmap only when holoset mode is on, updates
 * are not suspended, and both the bitmap and the output state exist. TransformScale and
 * AspectRatio set the layout scale and derived sizes, and on first render the control adds mouse
 * enter/leave triggers that show and hide the VSEButton element.
 */
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls.Interfaces;
using Point = System.Windows.Point;
using Framework.UI;
using Modules2.Replay.WPF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// Interaction logic for Onyx_LiveSetPreset.xaml
    /// </summary>
    public partial class Onyx_LiveSetPreset : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Scale and Offset share one change callback, so changing either re-renders the holoset
        /// bitmap with both current values; in non-holoset mode the callback returns without
        /// effect.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale", typeof(double), typeof(Onyx_LiveSetPreset), new UIPropertyMetadata(0.0d, DP_ScaleOffsetChanged));
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            "Offset", typeof(Point), typeof(Onyx_LiveSetPreset), new UIPropertyMetadata(new Point(0.0d, 0.0d), DP_ScaleOffsetChanged));

        public static readonly DependencyProperty PreviewScaleProperty = DependencyProperty.Register(
            "PreviewScale", typeof(double), typeof(Onyx_LiveSetPreset), new UIPropertyMetadata(0.0d));
        public static readonly DependencyProperty PreviewOffsetProperty = DependencyProperty.Register(
            "PreviewOffset", typeof(Point), typeof(Onyx_LiveSetPreset), new UIPropertyMetadata(new Point(0.0, 0.0d)));

        public static readonly DependencyProperty IsPlaceHolderProperty = DependencyProperty.Register(
            "IsPlaceHolder", typeof(bool), typeof(Onyx_LiveSetPreset), new UIPropertyMetadata(false));

        /// <summary>
        /// The coerce callback turns any Path assigned while IsHoloset is true into null.
        /// </summary>
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
            "Path", typeof(string), typeof(Onyx_LiveSetPreset), new UIPropertyMetadata(null, null, DP_CoercePath));

        public static readonly DependencyProperty ThumbnailSourceProperty = DependencyProperty.Register(
            "ThumbnailSource", typeof(ImageSource), typeof(Onyx_LiveSetPreset));

        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register(
            "Controller", typeof(IPanAndZoomController), typeof(Onyx_LiveSetPreset));

        public static readonly DependencyProperty HasGearButtonProperty = DependencyProperty.Register(
            "HasGearButton", typeof(bool), typeof(Onyx_LiveSetPreset), new PropertyMetadata(true, null));

        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register(
            "ShowTitle", typeof(bool), typeof(Onyx_LiveSetPreset), new PropertyMetadata(true, null));

        /// <summary>
        /// Set by UI to define the scaling factor of the preset
        /// </summary>
        public static readonly DependencyProperty TransformScaleProperty = DependencyProperty.Register(
            "TransformScale", typeof(double), typeof(Onyx_LiveSetPreset), new PropertyMetadata(0.1225d, DP_TransformScaleChanged));

        /// <summary>
        /// Set by UI to define the scaling factor of the holoset preview (virtual resolution scale)
        /// </summary>
        public static readonly DependencyProperty HolosetScaleProperty = DependencyProperty.Register(
            "HolosetScale", typeof(double), typeof(Onyx_LiveSetPreset), new PropertyMetadata(1d, DP_HolosetScaleChanged));

        /// <summary>
        /// Automatically calculated height required by scaled thumbnail preview
        /// </summary>
        public static readonly DependencyProperty ScaledHeightProperty = DependencyProperty.Register(
            "ScaledHeight", typeof(double), typeof(Onyx_LiveSetPreset), new PropertyMetadata((double)TransformScaleProperty.DefaultMetadata.DefaultValue * 450d));

        /// <summary>
        /// Short name of current preview for display under thumbnail image
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(Onyx_LiveSetPreset), new PropertyMetadata(""));

        /// <summary>
        /// Registered with only a change callback, so the default is false; turning it on renders
        /// the current Scale and Offset into the bitmap at once.
        /// </summary>
        public static readonly DependencyProperty IsHolosetProperty = DependencyProperty.Register(
            "IsHoloset", typeof(bool), typeof(Onyx_LiveSetPreset), new PropertyMetadata(DP_IsHolosetChanged));

        /// <summary>
        /// Setting a preview allocates the thumbnail bitmap if needed and renders into it; see
        /// DP_HolosetPreviewChanged.
        /// </summary>
        public static readonly DependencyProperty HolosetPreviewProperty = DependencyProperty.Register(
            "HolosetPreview", typeof(HolosetPreview), typeof(Onyx_LiveSetPreset), new PropertyMetadata(DP_HolosetPreviewChanged));

        /// <summary>
        /// While true, both UpdateHolosetPreview and DP_HolosetPreviewChanged return early, so
        /// neither bitmap allocation nor rendering happens.
        /// </summary>
        public static readonly DependencyProperty IsHolosetUpdateSuspendedProperty = DependencyProperty.Register(
            "IsHolosetUpdateSuspended", typeof(bool), typeof(Onyx_LiveSetPreset));

        public static readonly DependencyProperty GearButtonMarginProperty = DependencyProperty.Register(
            "GearButtonMargin", typeof(Thickness), typeof(Onyx_LiveSetPreset), new PropertyMetadata(new Thickness(0, 3, 3, 0)));

        /// <summary>
        /// Default 16:9 is also the reference ratio: the height formulas below multiply by (16/9) /
        /// AspectRatio, so the factor is 1 at the default.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty = DependencyProperty.Register(
            "AspectRatio", typeof(double), typeof(Onyx_LiveSetPreset), new PropertyMetadata(16d / 9d, DP_AspectRatioChanged));

        #endregion

        #region Events

        /// <summary>
        /// Raised with this control as sender when the gear button is clicked; the click itself is
        /// marked handled first.
        /// </summary>
        public event EventHandler GearButtonClicked;

        #endregion

        #region Initialization

        /// <summary>
        /// Makes OnRender install the VSEButton triggers once; without it every render pass would
        /// add another enter/leave pair.
        /// </summary>
        private bool _firstRender = true;

        #endregion

        #region Construction

        public Onyx_LiveSetPreset()
        {
            // The handler reads panZoomViewer, which InitializeComponent creates; SizeChanged only
            // fires during layout, after construction has finished.
            SizeChanged += Onyx_LiveSetPreset_SizeChanged;
            InitializeComponent();
        }

        /// <summary>
        /// Derives TransformScale from an explicit Width, else an explicit Height, relative to the
        /// inner viewer's size; if both are NaN (auto-sized), TransformScale is left unchanged.
        /// </summary>
        private void Onyx_LiveSetPreset_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!double.IsNaN(Width))
            {
                // For example, Width 160 with panZoomViewer.Width 800 gives TransformScale 0.2.
                TransformScale = Width / panZoomViewer.Width;
            }
            else if (!double.IsNaN(Height))
            {
                TransformScale = Height / panZoomViewer.Height;
            }
        }

        #endregion

        #region Accessors

        public string Path
        {
            get
            {
                return (string)GetValue(PathProperty);
            }
            set
            {
                SetValue(PathProperty, value);
            }
        }

        public ImageSource ThumbnailSource
        {
            get
            {
                return (ImageSource)GetValue(ThumbnailSourceProperty);
            }
            set
            {
                SetValue(ThumbnailSourceProperty, value);
            }
        }

        public double Scale
        {
            get
            {
                return (double)GetValue(ScaleProperty);
            }
            set
            {
                SetValue(ScaleProperty, value);
            }
        }

        public Point Offset
        {
            get
            {
                return (Point)GetValue(OffsetProperty);
            }
            set
            {
                SetValue(OffsetProperty, value);
            }
        }

        public double PreviewScale
        {
            get
            {
                return (double)GetValue(PreviewScaleProperty);
            }
            set
            {
                SetValue(PreviewScaleProperty, value);
            }
        }

        public Point PreviewOffset
        {
            get
            {
                return (Point)GetValue(PreviewOffsetProperty);
            }
            set
            {
                SetValue(PreviewOffsetProperty, value);
            }
        }

        /// <summary>
        /// In holoset mode the bitmap is rendered synchronously at the given scale and offset, and
        /// miliSeconds is ignored; otherwise the call is forwarded to the pan-and-zoom viewer's
        /// animation.
        /// </summary>
        public void ApplyAnimation(Point offset, double scale, double miliSeconds)
        {
            if(IsHoloset)
            {
                UpdateHolosetPreview(scale, offset);
            }
            else
            {
                panZoomViewer.ApplyAnimation(offset, scale, miliSeconds);
            }
        }

        public bool IsPlaceHolder
        {
            get
            {
                return (bool)GetValue(IsPlaceHolderProperty);
            }
            set
            {
                SetValue(IsPlaceHolderProperty, value);
            }
        }

        public IPanAndZoomController Controller
        {
            get
            {
                return (IPanAndZoomController)GetValue(ControllerProperty);
            }
            set
            {
                SetValue(ControllerProperty, value);
            }
        }

        public bool HasGearButton
        {
            get
            {
                return (bool)GetValue(HasGearButtonProperty);
            }
            set
            {
                SetValue(HasGearButtonProperty, value);
            }
        }

        public bool ShowTitle
        {
            get
            {
                return (bool)GetValue(ShowTitleProperty);
            }
            set
            {
                SetValue(ShowTitleProperty, value);
            }
        }

        public bool IsHoloset
        {
            get
            {
                return (bool)GetValue(IsHolosetProperty);
            }
            set
            {
                SetValue(IsHolosetProperty, value);
            }
        }

        public HolosetPreview HolosetPreview
        {
            get
            {
                return (HolosetPreview)GetValue(HolosetPreviewProperty);
            }
            set
            {
                SetValue(HolosetPreviewProperty, value);
            }
        }

        public double TransformScale
        {
            get
            {
                return (double)GetValue(TransformScaleProperty);
            }
            set
            {
                SetValue(TransformScaleProperty, value);
            }
        }

        public double HolosetScale
        {
            get
            {
                return (double)GetValue(HolosetScaleProperty);
            }
            set
            {
                SetValue(HolosetScaleProperty, value);
            }
        }

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public double ScaledHeight
        {
            get
            {
                return (double)GetValue(ScaledHeightProperty);
            }
            set
            {
                SetValue(ScaledHeightProperty, value);
            }
        }
        
        /// <summary>
        /// Re-runs the HolosetPreview change handler, which allocates the bitmap if it is still
        /// missing and renders at the current Scale and Offset; it does nothing when IsHoloset is
        /// false.
        /// </summary>
        public void RefreshThumbnail()
        {
            if(!IsHoloset)
            {
                return;
            }

            // An empty event args is enough because the handler never reads it.
            DP_HolosetPreviewChanged(this, new DependencyPropertyChangedEventArgs());
        }

        public bool IsHolosetUpdateSuspended
        {
            get
            {
                return (bool)GetValue(IsHolosetUpdateSuspendedProperty);
            }
            set
            {
                SetValue(IsHolosetUpdateSuspendedProperty, value);
            }
        }

        public Thickness GearButtonMargin
        {
            get
            {
                return (Thickness)GetValue(GearButtonMarginProperty);
            }
            set
            {
                SetValue(GearButtonMarginProperty, value);
            }
        }

        public double AspectRatio
        {
            get
            {
                return (double)GetValue(AspectRatioProperty);
            }
            set
            {
                SetValue(AspectRatioProperty, value);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// After the first render, schedules a 200 ms deferred action that adds two event triggers
        /// to the control; later renders skip this.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (!_firstRender) return;

            _firstRender = false;
            DeferredAction.Create(() =>
            {
                DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames
                {
                    BeginTime = TimeSpan.FromMilliseconds(0),
                    Duration = TimeSpan.FromMilliseconds(10000),
                };

                // A single key frame at time 0 sets the opacity immediately and holds it for the
                // 10 s duration.
                doubleAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(1.0, TimeSpan.FromMilliseconds(0)));

                // "VSEButton" must resolve as a named element in this control's name scope when
                // the storyboard begins.
                Storyboard.SetTargetName(doubleAnimation, "VSEButton");
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(UIElement.Opacity)"));


                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(doubleAnimation);

                // Mouse enter shows the button at opacity 1, and the matching mouse-leave trigger
                // below sets it back to 0.
                var eventTrigger = new EventTrigger(MouseEnterEvent);
                eventTrigger.Actions.Add(new BeginStoryboard() { Storyboard = storyboard });
                
                Triggers.Add(eventTrigger);

                doubleAnimation = new DoubleAnimationUsingKeyFrames
                {
                    BeginTime = TimeSpan.FromMilliseconds(0),
                    Duration = TimeSpan.FromMilliseconds(10000),
                };

                doubleAnimation.KeyFrames.Add(new SplineDoubleKeyFrame(0.0, TimeSpan.FromMilliseconds(0)));

                Storyboard.SetTargetName(doubleAnimation, "VSEButton");
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(UIElement.Opacity)"));

                storyboard = new Storyboard();
                storyboard.Children.Add(doubleAnimation);

                eventTrigger = new EventTrigger(MouseLeaveEvent);
                eventTrigger.Actions.Add(new BeginStoryboard() { Storyboard = storyboard });

                Triggers.Add(eventTrigger);
            }).Defer(TimeSpan.FromMilliseconds(200));
        }

        #endregion

        /// <summary>
        /// Marking the routed event handled stops the click from bubbling to ancestors before
        /// subscribers are notified.
        /// </summary>
        private void GearButton_Clicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            GearButtonClicked?.Invoke(this, new EventArgs());
        }

        #region Holoset Handling

        /// <summary>
        /// Renders only when IsHoloset is on, updates are not suspended, a preview is set, the
        /// image holds a WriteableBitmap, and the preview has a "thumbnail" output state; any
        /// missing piece makes this a silent no-op.
        /// </summary>
        private void UpdateHolosetPreview(double scale, Point offset)
        {
            if (!IsHoloset || IsHolosetUpdateSuspended)
            {
                return;
            }

            // The bitmap is allocated in DP_HolosetPreviewChanged; before that the Source is null,
            // so the cast yields null and nothing is drawn.
            var bitmap = holoThumbImage.Source as WriteableBitmap;
            if (HolosetPreview == null || bitmap == null)
            {
                return;
            }

            var outputState = HolosetPreview.GetOutputState("thumbnail");
            if (outputState == null)
            {
                return;
            }

            // Renders synchronously into the existing bitmap, so the image shows the new frame as
            // soon as this returns.
            HolosetPreview.Update(scale, offset, outputState, bitmap, async: false);
        }

        #endregion

        #region Dependency Property Events

        /// <summary>
        /// Applies the value as a uniform layout scale and recomputes ScaledHeight as 450 × (16/9 ÷
        /// AspectRatio) × scale. For example, 0.2 at 16:9 gives 90, and 0.2 at 4:3 gives 450 × 4/3
        /// × 0.2 = 120. The registered default of ScaledHeight, 0.1225 × 450 = 55.125, matches this
        /// formula at the default ratio.
        /// </summary>
        private static void DP_TransformScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Onyx_LiveSetPreset f = d as Onyx_LiveSetPreset;
            // A LayoutTransform, unlike a RenderTransform, makes the parent layout reserve the
            // scaled size.
            f.scalePanel.LayoutTransform = new ScaleTransform((double)e.NewValue, (double)e.NewValue);

            // resize window for scaled element
            f.ScaledHeight = 450d * ((double)AspectRatioProperty.DefaultMetadata.DefaultValue / f.AspectRatio) *
                (double)e.NewValue;
        }

        /// <summary>
        /// Sizes the holoset viewbox from a 98 × 55 base, with the height corrected for aspect
        /// ratio. For example, a scale of 2 gives 196 × 110 at 16:9 and 196 × about 146.7 at 4:3.
        /// </summary>
        private static void DP_HolosetScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as Onyx_LiveSetPreset;

            p.holosetViewbox.Width = 98d * (double)e.NewValue;
            p.holosetViewbox.Height = 55d * ((double)AspectRatioProperty.DefaultMetadata.DefaultValue / p.AspectRatio) *
                (double)e.NewValue;
        }

        /// <summary>
        /// Turning the flag on renders immediately; turning it off hits the IsHoloset guard in
        /// UpdateHolosetPreview and changes nothing.
        /// </summary>
        private static void DP_IsHolosetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as Onyx_LiveSetPreset;
            p.UpdateHolosetPreview(p.Scale, p.Offset);
        }

        /// <summary>
        /// Also called directly by RefreshThumbnail. It allocates the thumbnail bitmap on first
        /// use, then renders the current Scale and Offset into it.
        /// </summary>
        private static void DP_HolosetPreviewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Onyx_LiveSetPreset p = (Onyx_LiveSetPreset)d;

            // With no preview or with updates suspended, neither the buffer nor the image is
            // touched.
            if (p.HolosetPreview == null || p.IsHolosetUpdateSuspended)
            {
                return;
            }

            // The bitmap is allocated only while Source is null, so it keeps the pixel size of the
            // first "thumbnail" output state even if a later preview reports a different size.
            if (p.holoThumbImage.Source == null)
            {
                // Uninitialized. Initialize buffer.
                var outputState = p.HolosetPreview.GetOutputState("thumbnail");
                if (outputState == null)
                {
                    return;
                }

                if (p.holoThumbImage.Source == null)
                {
                    // Bgra32 at 96 DPI makes one bitmap pixel map to one device-independent unit,
                    // sized exactly to the output state.
                    p.holoThumbImage.Source = new WriteableBitmap(
                        pixelWidth: outputState.Width,
                        pixelHeight: outputState.Height,
                        dpiX: 96,
                        dpiY: 96,
                        pixelFormat: PixelFormats.Bgra32,
                        palette: null);
                }
            }

            // Rendering here still depends on IsHoloset, so a preview assigned while IsHoloset is
            // false gets its bitmap allocated but nothing drawn.
            p.UpdateHolosetPreview(p.Scale, p.Offset);
        }

        /// <summary>
        /// Keeps the viewer and preset element widths and derives their heights. For example, a
        /// width of 800 gives a height of 450 at 16:9 and 600 at 4:3. TransformScale and
        /// HolosetScale are not recomputed here; they pick up the new ratio on their next change.
        /// </summary>
        private static void DP_AspectRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Onyx_LiveSetPreset)d;
            p.panZoomViewer.Height = p.panZoomViewer.Width / (double)e.NewValue;
            p.preset.Height = p.preset.Width / (double)e.NewValue;
        }

        /// <summary>
        /// Runs whenever Path is set. Changing IsHoloset does not re-run it, so a Path set before
        /// holoset mode was enabled stays as it was.
        /// </summary>
        private static object DP_CoercePath(DependencyObject d, object baseValue)
        {
            var p = d as Onyx_LiveSetPreset;
            if (!p.IsHoloset)
            {
                return baseValue;
            }

            return null;
        }

        /// <summary>
        /// Shared by Scale and Offset; it passes both current values, not e.NewValue, so the render
        /// always uses the latest pair.
        /// </summary>
        private static void DP_ScaleOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = d as Onyx_LiveSetPreset;
            p.UpdateHolosetPreview(p.Scale, p.Offset);
        }

        #endregion
    }
}
