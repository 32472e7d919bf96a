/*
 * Starts and stops the "LoadingCircle" storyboard resource as the control's Visibility changes.
 * The constructor registers a value-changed listener through DependencyPropertyDescriptor. The
 * handler records whether Begin was called, so Stop runs only after a start.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for LoadingCircle_Control.xaml
    /// </summary>
    public partial class LoadingCircle_Control : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadingCircle_Control"/> class.
        /// </summary>
        public LoadingCircle_Control()
        {
            this.InitializeComponent();

            DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(LoadingCircle_Control)).AddValueChanged(this, DP_VisibilityChanged);


        }

        /// <summary>
        /// Both Hidden and Collapsed count as not visible. Becoming Visible calls Begin again,
        /// which restarts the storyboard from the beginning.
        /// </summary>
        void DP_VisibilityChanged(object sender, EventArgs e)
        {
            Storyboard storyboard = (Storyboard)FindResource("LoadingCircle");
            if (Visibility == Visibility.Visible)
            {
                storyboard.Begin();
                m_IsAnimationPlaying = true;
            }
            else
            {
                if (m_IsAnimationPlaying)
                {
                    storyboard.Stop();
                    m_IsAnimationPlaying = false;
                }
            }
        }

        /// <summary>
        /// Set by Begin and cleared by Stop, so hiding a control that was never shown does not call
        /// Stop on an unstarted storyboard.
        /// </summary>
        private bool m_IsAnimationPlaying;
        
    }
}
