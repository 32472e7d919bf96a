/*
 * Code-behind for a video format panel that checks the frame rate whenever its data context
 * becomes a VideoFormatController. If the session allows only certain frame rates, it moves the
 * controller's current format onto one of them in place.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using System;
using System.Linq;
using System.Collections.Immutable;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteStreaming.Controls
{
    /// <summary>
    /// Interaction logic for VideoFormatPanel.xaml
    /// </summary>
    public partial class VideoFormatPanel : UserControl
    {
        #region Public Methods
        public VideoFormatPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The handler is attached after base initialization, so a data context set before this
        /// point is not checked; only later changes are.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            
            this.DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region Private Methods

        private void OnFrameSizeLostFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext.GetType() == typeof(StreamingVideoFormat))
            {
                StreamingVideoFormat format = (StreamingVideoFormat)DataContext;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is VideoFormatController)
            {
                VideoFormatController controller = (VideoFormatController)DataContext;
                // Corrects only when the session restricts frame rates (non-empty list) and the
                // current rate is not among them; an empty list leaves any rate in place.
                if ((controller.CurrentFormat.SessionFramerates.Count > 0) && (!controller.CurrentFormat.SessionFramerates.Contains(controller.CurrentFormat.Framerate)))
                {
                    // Picks the fastest allowed rate: with allowed 25, 29.97 and 50 and a current
                    // rate of 60, the result is 50.
                    VideoFramerate newFramerate = controller.CurrentFormat.SessionFramerates.OrderByDescending(frameRate => frameRate.DecimalValue).FirstOrDefault();
                    if (newFramerate != null)
                    {
                        controller.CurrentFormat.Framerate = newFramerate;
                    }
                }
            }
        }

        #endregion
    }
}
