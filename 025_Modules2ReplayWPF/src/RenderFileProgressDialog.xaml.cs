/*
 * Shows a progress dialog while the active playback controller renders the active output's
 * playlist to a file. The constructor hooks the controller's property changes and the HUD's update
 * event, then starts the render. HUD updates widen a progress rectangle in proportion to elapsed
 * project time. When IsRenderingToFile turns false, the bar is filled, ExitCode becomes 1 and the
 * dialog closes. Cleanup (unhooking and EndFileRender) runs only while the controller field is
 * non-null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.IO;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Interaction logic for RenderFileProgressDialog.xaml
	/// </summary>
	public partial class RenderFileProgressDialog : Window
	{
		Storyboard m_manual_storyboard;
		PlaylistModel m_playlist;
		PlaybackController m_pb_controller;
		HeadsUpDisplayModel m_hud;

		public int ExitCode { get; set; }

        public bool ClickAway { get; private set; } = true;

        public RenderFileProgressDialog(MainModel theModel, MainController theController, string path, Boolean clickaway = true)
		{
            if (clickaway == false)
                this.ClickAway = false;

			ExitCode = 0;

			int output_index = theModel.ActiveOutput;
			OutputModel output = theModel.Output(output_index);

			PlaylistModel playlist = output.Playlist;
			HeadsUpDisplayModel hud = output.HUD;
			PlaybackController controller = theController.GetActivePlaya();

			m_pb_controller = controller;
			m_hud = hud;
			m_playlist = playlist;

			this.InitializeComponent();
			string dialog_text = this.Resources["txt_RenderingToFileContent"] as string;
			string filename = System.IO.Path.GetFileName(path);
			dialog_text = String.Format(dialog_text, filename);
			this.Dialog_Text.Text = dialog_text;

			// The handler is attached before the render starts, so a change raised during
			// StartFileRender is not missed.
			controller.PropertyChanged += PropertyChangedNotification_pbc;
			controller.StartFileRender(playlist, path);
			hud.UpdatedEvent += UpdatedEvent_hud;
		}

		/// <summary>
		/// This constructor starts no render and attaches no handlers, so Complete only closes the
		/// window.
		/// </summary>
		public RenderFileProgressDialog()
		{
			ExitCode = 0;
			this.InitializeComponent();
		}

        #region
		void PropertyChangedNotification_pbc(object sender, PropertyChangedEventArgs e)
		{
			if ("IsRenderingToFile" == e.PropertyName && !m_pb_controller.IsRenderingToFile)
			{
				// The bar is forced to full width because the last HUD update may stop short of
				// the project end.
				this.ProgressRect.Width = this.ProgressGrid.ActualWidth;
				ExitCode = 1;
				Complete();
			}
		}

		void UpdatedEvent_hud(object sender, EventArgs e)
		{
			// The first update only records the baseline, so progress is measured from where
			// rendering began rather than from time zero.
			if (m_start_time < 0) // first time called
			{
				m_start_time = m_hud.ProjectTime;
				return;
			}

			double hud_time = m_hud.ProjectTime;
			double end_time = m_hud.ProjectEnd;
			// The guard avoids dividing by zero or producing a negative width. For example, start
			// 10, end 30, now 15 and a grid 400 wide give 0.25 and a width of 100.
			if (end_time > hud_time && hud_time > m_start_time)
			{
				double value = (hud_time - m_start_time) / (end_time - m_start_time);
				int width = (int)(ProgressGrid.ActualWidth * value);
				this.ProgressRect.Width = width;
			}
		}
		#endregion

        /// <summary>
        /// A value of -1 marks that no HUD update has been seen yet.
        /// </summary>
        double m_start_time = -1;

		#region UI Events


		public void Complete()
		{
			if (null != m_pb_controller)
			{
				m_pb_controller.PropertyChanged -= PropertyChangedNotification_pbc;
				m_hud.UpdatedEvent -= UpdatedEvent_hud;
				m_pb_controller.EndFileRender(m_playlist);
				// The controller is nulled so later cleanup does not end the render a second time.
				m_pb_controller = null;
			}
			this.Close();
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			m_manual_storyboard = this.FindResource("Zip Animation") as Storyboard;
			if (null != m_manual_storyboard)
			{
				m_manual_storyboard.Begin();
			}
		}
		
		void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (null != m_pb_controller)
			{
				m_pb_controller.PropertyChanged -= PropertyChangedNotification_pbc;
				m_hud.UpdatedEvent -= UpdatedEvent_hud;
				m_pb_controller.EndFileRender(m_playlist);
			}
			m_playlist = null;
			m_pb_controller = null;
			m_hud = null;
		}

		void OnClick_Cancel(object sender, RoutedEventArgs e)
		{
			Complete();
		}

		void OnLostFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
            // With ClickAway off, losing keyboard focus re-activates the window so it stays in
            // front.
            if (this.ClickAway == false)
            {
                this.Activate();
            }
		}

		#endregion
		
		
		
	}
}
