/*
 * Holds the drawing-tool settings as WPF dependency properties, so that they can be bound, styled
 * and observed. The settings are the tool mode, whether shapes are filled, the dash pattern of the
 * selection marquee, three extra colors, a shadow flag and an image source. Each CLR property
 * reads and writes its registered dependency property through GetValue and SetValue. Only ToolMode
 * has a change callback, which copies each new value into the public _toolMode field.
 */
global using Brushes = System.Windows.Media.Brushes;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldeZo
{
    public class JaldeZoTools : DependencyObject
    {
        #region Fields
        /// <summary>
        /// Only OnToolModeChanged writes this field. It is not set from the registered default, so
        /// until ToolMode first changes it holds default(ToolModes). Assigning the field directly
        /// does not update ToolMode.
        /// </summary>
        public ToolModes _toolMode;

        // declaring dependency properties
        public static readonly System.Windows.DependencyProperty ToolModeProperty =
            System.Windows.DependencyProperty.Register("ToolMode", typeof(ToolModes), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(ToolModes.Draw, OnToolModeChanged));
        /// <summary>
        /// Defaults to false, so shapes are not filled until this is set.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FillShapesProperty =
            System.Windows.DependencyProperty.Register("FillShapes", typeof(bool), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(false));
        /// <summary>
        /// The default pattern {2} is created once here in the metadata, and every instance that
        /// keeps the default uses it. WPF measures dash lengths in multiples of the stroke
        /// thickness.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MarqueeStrokeDashArrayProperty =
            System.Windows.DependencyProperty.Register("MarqueeStrokeDashArray", typeof(System.Windows.Media.DoubleCollection), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(new System.Windows.Media.DoubleCollection() { 2 }));
        /// <summary>
        /// FromRgb sets alpha to 255, so all three extra colors default to opaque white.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AltColor1Property =
            System.Windows.DependencyProperty.Register("AltColor1", typeof(System.Windows.Media.Color), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(System.Windows.Media.Color.FromRgb(255, 255, 255)));
        public static readonly System.Windows.DependencyProperty AltColor2Property =
            System.Windows.DependencyProperty.Register("AltColor2", typeof(System.Windows.Media.Color), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(System.Windows.Media.Color.FromRgb(255, 255, 255)));
        public static readonly System.Windows.DependencyProperty AltColor3Property =
            System.Windows.DependencyProperty.Register("AltColor3", typeof(System.Windows.Media.Color), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(System.Windows.Media.Color.FromRgb(255, 255, 255)));
        /// <summary>
        /// Defaults to false, so the shadow is off until this is set.
        /// </summary>
        public static readonly System.Windows.DependencyProperty HasShadowProperty =
            System.Windows.DependencyProperty.Register("HasShadow", typeof(bool), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(false));
        /// <summary>
        /// Defaults to null, meaning no image until one is set.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ImageSourceProperty =
            System.Windows.DependencyProperty.Register("ImageSource", typeof(System.Windows.Media.ImageSource), typeof(JaldeZoTools),
              new System.Windows.PropertyMetadata(null));
        #endregion
        #region Properties
        // 'wrapper' getter/setter
        public ToolModes ToolMode
        {
            // Returns the effective value, which is the registered default Draw if nothing has
            // been set.
            get { return (ToolModes)GetValue(ToolModeProperty); }
            set { SetValue(ToolModeProperty, value); }
        }
        // make the shapes fill them selves with colors
        public bool FillShapes
        {
            get { return (bool)GetValue(FillShapesProperty); }
            set { SetValue(FillShapesProperty, value); }
        }
        // the dash array for the selection rectangle stroke
        public DoubleCollection MarqueeStrokeDashArray
        {
            get { return (DoubleCollection)GetValue(MarqueeStrokeDashArrayProperty); }
            set { SetValue(MarqueeStrokeDashArrayProperty, value); }
        }
        // the first extra color
        public System.Windows.Media.Color AltColor1
        {
            get { return (System.Windows.Media.Color)GetValue(AltColor1Property); }
            set { SetValue(AltColor1Property, value); }
        }
        // the second extra color
        public System.Windows.Media.Color AltColor2
        {
            get { return (System.Windows.Media.Color)GetValue(AltColor2Property); }
            set { SetValue(AltColor2Property, value); }
        }
        // the third extra color
        public System.Windows.Media.Color AltColor3
        {
            get { return (System.Windows.Media.Color)GetValue(AltColor3Property); }
            set { SetValue(AltColor3Property, value); }
        }
        // is shadow on
        public bool HasShadow
        {
            get { return (bool)GetValue(HasShadowProperty); }
            set { SetValue(HasShadowProperty, value); }
        }
        // image source
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// All initial state comes from the metadata defaults registered above.
        /// </summary>
        public JaldeZoTools()
        {
        }
        #endregion
        #region Events
        /// <summary>
        /// WPF calls this only when the effective value of ToolMode actually changes, not for the
        /// initial default.
        /// </summary>
        private static void OnToolModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = d as JaldeZoTools;
            // Ignores the change if the target object is not a JaldeZoTools.
            if (me is null) return;
            me._toolMode = (ToolModes)e.NewValue;
        }
        #endregion
    }
}
