/*
 * Holds one tracker's settings as WPF dependency properties on a DpSerializer subclass, so each
 * value has a registered default and a change callback: tracking, lock constraints, aspect ratio,
 * crop edges, colour and preview. Every registered property's callback raises DataChanged with
 * that property's old and new values. TrackerEnabled also raises EnableChanged first. A containing
 * list subscribes to DataChanged to react to any edit. PreviewMode is a plain field-backed
 * property, so changing it raises neither event.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Components.UI.Config;
using Components.UI.VideoControls;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Handles the storing of settings for each Tracker
    /// </summary>
    public class TrackerData : DpSerializer
    {
        #region members
        //- public ---------------------------------------------------------------------------
        public EventHandler EnableChanged;
        /// <summary>
        /// Raised after a change to any registered property of this class, carrying the changed
        /// property and its old and new values; every handler added with += is called.
        /// </summary>
        public DependencyPropertyChangedEventHandler DataChanged;
        /// <summary>
        /// The wrappers only forward to GetValue and SetValue, and the defaults and callbacks are
        /// in the registrations below. WPF runs a callback only when the effective value actually
        /// changes, so assigning the current value raises no event.
        /// </summary>
        public bool TrackerEnabled
        {
            get { return (bool)GetValue(TrackerEnabledProperty); }
            set { SetValue(TrackerEnabledProperty, value); }
        }
        /// <summary>
        /// No range is enforced here; the list's XML export writes this value unchanged as the
        /// tolerance_c attribute, and smoothness as the smoothness attribute.
        /// </summary>
        public double TrackerTolerance
        {
            get { return (double)GetValue(TrackerToleranceProperty); }
            set { SetValue(TrackerToleranceProperty, value); }
        }
        public double TrackerSmoothness
        {
            get { return (double)GetValue(TrackerSmoothnessProperty); }
            set { SetValue(TrackerSmoothnessProperty, value); }
        }
        /// <summary>
        /// The lock flags are exported inverted: true here becomes a track_rotation, track_size or
        /// track_aspect value of false.
        /// </summary>
        public bool LockTrackerRotation
        {
            get { return (bool)GetValue(LockTrackerRotationProperty); }
            set { SetValue(LockTrackerRotationProperty, value); }
        }
        public bool LockTrackerScale
        {
            get { return (bool)GetValue(LockTrackerScaleProperty); }
            set { SetValue(LockTrackerScaleProperty, value); }
        }
        public bool LockTrackerAspect
        {
            get { return (bool)GetValue(LockTrackerAspectProperty); }
            set { SetValue(LockTrackerAspectProperty, value); }
        }
        /// <summary>
        /// Kept as a string and written to the XML as is; its starting value depends on which
        /// constructor built the instance.
        /// </summary>
        public string TrackerAspectRatio
        {
            get { return (string)GetValue(TrackerAspectRatioProperty); }
            set { SetValue(TrackerAspectRatioProperty, value); }
        }
        //crop
        public bool CropEnabled
        {
            get { return (bool)GetValue(CropEnabledProperty); }
            set { SetValue(CropEnabledProperty, value); }
        }
        public double CropLeft
        {
            get { return (double)GetValue(CropLeftProperty); }
            set { SetValue(CropLeftProperty, value); }
        }
        public double CropTop
        {
            get { return (double)GetValue(CropTopProperty); }
            set { SetValue(CropTopProperty, value); }
        }
        public double CropRight
        {
            get { return (double)GetValue(CropRightProperty); }
            set { SetValue(CropRightProperty, value); }
        }
        public double CropBottom
        {
            get { return (double)GetValue(CropBottomProperty); }
            set { SetValue(CropBottomProperty, value); }
        }
        /// <summary>
        /// For export each channel byte is divided by 255, so 255 becomes 1 and 0 stays 0.
        /// </summary>
        public System.Windows.Media.Color SelectedColor
        {
            get { return (System.Windows.Media.Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
        /// <summary>
        /// While false, the exported preview attribute is "none" whatever PreviewMode holds.
        /// </summary>
        public bool AutoPreview
        {
            get { return (bool)GetValue(AutoPreviewProperty); }
            set { SetValue(AutoPreviewProperty, value); }
        }
        /// <summary>
        /// Starts as "all" and is lowercased on export only when AutoPreview is true.
        /// </summary>
        private string m_PreviewMode = "all";
        public string PreviewMode // alterantive stand-alone property
        {
            get { return m_PreviewMode; }
            set { m_PreviewMode = value; }
        }
        #endregion

        #region Dependency Properties
        //--      
        public static readonly DependencyProperty TrackerEnabledProperty = DependencyProperty.Register
           (
              "TrackerEnabled",
              typeof(bool),
              typeof(TrackerData),
              new UIPropertyMetadata(false, new PropertyChangedCallback(OnEnableChanged))
           );
        /// <summary>
        /// Callback for TrackerEnabled only. It notifies EnableChanged listeners before DataChanged
        /// listeners, so an EnableChanged handler runs before the generic change notice goes out.
        /// </summary>
        private static void OnEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TrackerData data = d as TrackerData;

            // Each event is null-checked because a tracker may have no subscribers; with none, the
            // new value is stored and nothing is raised.
            if (data.EnableChanged != null)
                data.EnableChanged(data, EventArgs.Empty);

            // hook up for Config save on change
            DependencyPropertyChangedEventArgs args = new DependencyPropertyChangedEventArgs(e.Property, e.OldValue, e.NewValue);
            if (data.DataChanged != null)
                data.DataChanged(data, args);
        }
        /// <summary>
        /// Tolerance and smoothness start from these fixed literals on every new instance until
        /// they are set.
        /// </summary>
        public static readonly DependencyProperty TrackerToleranceProperty = DependencyProperty.Register
           (
              "TrackerTolerance",
              typeof(double),
              typeof(TrackerData),
              new UIPropertyMetadata(0.226190476190476, new PropertyChangedCallback(OnDataChanged))
           );
        public static readonly DependencyProperty TrackerSmoothnessProperty = DependencyProperty.Register
           (
              "TrackerSmoothness",
              typeof(double),
              typeof(TrackerData),
              new UIPropertyMetadata(0.212857142857143, new PropertyChangedCallback(OnDataChanged))
           );
        public static readonly DependencyProperty LockTrackerRotationProperty = DependencyProperty.Register
           (
              "LockTrackerRotation",
              typeof(bool),
              typeof(TrackerData),
              new UIPropertyMetadata(false, new PropertyChangedCallback(OnDataChanged))
           );
        public static readonly DependencyProperty LockTrackerScaleProperty = DependencyProperty.Register
           (
              "LockTrackerScale",
              typeof(bool),
              typeof(TrackerData),
              new UIPropertyMetadata(false, new PropertyChangedCallback(OnDataChanged))
           );
        public static readonly DependencyProperty LockTrackerAspectProperty = DependencyProperty.Register
           (
              "LockTrackerAspect",
              typeof(bool),
              typeof(TrackerData),
              new UIPropertyMetadata(false, new PropertyChangedCallback(OnDataChanged))
           );
        /// <summary>
        /// Instances built with a save name keep this string default; the parameterless constructor
        /// overwrites it with a ratio computed from SwitcherProperties.
        /// </summary>
        public static readonly DependencyProperty TrackerAspectRatioProperty = DependencyProperty.Register
           (
              "TrackerAspectRatio",
              typeof(string),
              typeof(TrackerData),
              new UIPropertyMetadata("1.77777777777778", new PropertyChangedCallback(OnDataChanged))
           );
        //crop props
        public static readonly DependencyProperty CropEnabledProperty = DependencyProperty.Register
           (
              "CropEnabled",
              typeof(bool),
              typeof(TrackerData),
              new UIPropertyMetadata(false, new PropertyChangedCallback(OnDataChanged))
           );
        public static readonly DependencyProperty CropLeftProperty = DependencyProperty.Register
            (
               "CropLeft",
               typeof(double),
               typeof(TrackerData),
               new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnDataChanged))
            );
        public static readonly DependencyProperty CropTopProperty = DependencyProperty.Register
            (
               "CropTop",
               typeof(double),
               typeof(TrackerData),
               new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnDataChanged))
            );
        public static readonly DependencyProperty CropRightProperty = DependencyProperty.Register
            (
               "CropRight",
               typeof(double),
               typeof(TrackerData),
               new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnDataChanged))
            );
        public static readonly DependencyProperty CropBottomProperty = DependencyProperty.Register
            (
               "CropBottom",
               typeof(double),
               typeof(TrackerData),
               new UIPropertyMetadata(0.0, new PropertyChangedCallback(OnDataChanged))
            );
        /// <summary>
        /// Color.FromRgb sets alpha to 255, so the default colour is fully opaque.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register
           (
              "SelectedColor",
              typeof(Color),
              typeof(TrackerData),
              new UIPropertyMetadata(Color.FromRgb(200, 137, 119), new PropertyChangedCallback(OnDataChanged))
           );
        public static readonly DependencyProperty AutoPreviewProperty = DependencyProperty.Register
           (
              "AutoPreview",
              typeof(bool),
              typeof(TrackerData),
              new UIPropertyMetadata(false, new PropertyChangedCallback(OnDataChanged))
           ); 
        //--
        #endregion

        #region operation
        //- constructors -----------------------------------------------------------------
        public TrackerData(string saveName)
           : base(saveName)
        {
           // Assigning the value AutoPreview already has by default does not change the effective
           // value, so no DataChanged is raised during construction.
           AutoPreview = false;
        }
        /// <summary>
        /// Passes no save name to the base and only replaces the aspect ratio default.
        /// </summary>
        public TrackerData()
        {
           // The double casts keep the division fractional: operands 4 and 3 give 1.333... rather
           // than an integer 1. ToString formats with the current culture, so the decimal
           // separator can differ from the period in the registered default.
           TrackerAspectRatio = ((double)SwitcherProperties.AspectRatioX / (double)SwitcherProperties.AspectRatioY).ToString();
        }
        // - private -------------------------------------------------------------------
        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
           // Shared callback for every registered property except TrackerEnabled. It only forwards
           // the property and its old and new values to DataChanged, which is how a containing
           // TrackerDataList learns of edits.
           DependencyPropertyChangedEventArgs args = new DependencyPropertyChangedEventArgs(e.Property, e.OldValue, e.NewValue);
           TrackerData data = d as TrackerData;
           if (data.DataChanged != null)
              data.DataChanged(data, args);
        }
        #endregion
    }




}
