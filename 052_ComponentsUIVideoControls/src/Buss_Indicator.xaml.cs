/*
 * A user control that exposes three independent flags, IsFX, IsPreview and IsProgram, as
 * dependency properties, each false by default, for its markup to bind to. The code keeps no
 * relation between them, so any number of them may be true at once.
 */
using System.Windows;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for Buss_Indicator.xaml
    /// </summary>
    public partial class Bus_Indicator : System.Windows.Controls.UserControl
    {
        #region The IsPreview/IsFX/IsProgram pattern
        
        /// <summary>
        /// The static constructor runs before any instance is built or static field is read, so the
        /// three fields below are assigned before the wrappers use them.
        /// </summary>
        static Bus_Indicator()
        {
            PropertyMetadata isFXPropertyMetadata = new PropertyMetadata(false);
            IsFXProperty = DependencyProperty.Register("IsFX", typeof(bool), typeof(Bus_Indicator), isFXPropertyMetadata);

            PropertyMetadata isPreviewPropertyMetadata = new PropertyMetadata(false);
            IsPreviewProperty = DependencyProperty.Register("IsPreview", typeof(bool), typeof(Bus_Indicator), isPreviewPropertyMetadata);

            PropertyMetadata isProgramPropertyMetadata = new PropertyMetadata(false);
            IsProgramProperty = DependencyProperty.Register("IsProgram", typeof(bool), typeof(Bus_Indicator), isProgramPropertyMetadata);
        }

        public static DependencyProperty IsFXProperty;
        public static DependencyProperty IsPreviewProperty;
        public static DependencyProperty IsProgramProperty;

        public bool IsFX
        {
            get { return (bool)GetValue(IsFXProperty); }
            set { SetValue(IsFXProperty, value); }
        }

        public bool IsPreview
        {
            get { return (bool)GetValue(IsPreviewProperty); }
            set { SetValue(IsPreviewProperty, value); }
        }
        
        public bool IsProgram
        {
            get { return (bool)GetValue(IsProgramProperty); }
            set { SetValue(IsProgramProperty, value); }
        }

        #endregion

        /// <summary>
        /// Only loads the markup; all state lives in the three dependency properties.
        /// </summary>
        public Bus_Indicator()
        {
            InitializeComponent();
        }
        
    }
}
