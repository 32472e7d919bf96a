/*
 * Exposes the named parts of a preview window's markup to the PreviewWindow base through
 * overridden read-only properties. The constructor looks each part up once, after
 * InitializeComponent has built the tree. The preview area falls back to the control itself. The
 * HUD grid, gear toggle and the two gear storyboards stay null when the markup or resources lack
 * them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Modules2.Replay.WPF
{
	public partial class InputVideoPreview : PreviewWindow
	{
		FrameworkElement m_PreviewArea;
		FrameworkElement m_HudArea;
		ToggleButton m_ConfigurationButton;
		Storyboard m_MouseEnterStoryboard;
		Storyboard m_MouseLeaveStoryboard;

		public InputVideoPreview()
		{
			this.InitializeComponent();

			m_PreviewArea = FindName("PreviewGrid") as FrameworkElement;
			// The fallback means PreviewArea is never null, unlike the other looked-up parts.
			if ( m_PreviewArea == null )
				m_PreviewArea = this;

			m_HudArea = FindName("HudGrid") as FrameworkElement;

			m_ConfigurationButton = FindName("ConfigGearToggleButton") as ToggleButton;

			m_MouseEnterStoryboard = TryFindResource("MouseEnter_Gear") as Storyboard;
			m_MouseLeaveStoryboard = TryFindResource("MouseExit_Gear") as Storyboard;

			SetSubControlEvents();
		}

		#region Properties

		public override FrameworkElement PreviewArea
		{
			get { return m_PreviewArea; }
		}

		public int PlaybackPreviewNum { get; set; }
		public bool ActAsPlaybackPreview { get; set; }
		#endregion Properties

		#region Methods

		public override FrameworkElement HudArea
		{
			get { return m_HudArea; }
		}

		public override ToggleButton ConfigurationButton
		{
			get { return m_ConfigurationButton; }
		}

		public override Storyboard MouseEnterStoryboard
		{
			get { return m_MouseEnterStoryboard; }
		}

		public override Storyboard MouseLeaveStoryboard
		{
			get { return m_MouseLeaveStoryboard; }
		}

		/// <summary>
		/// Appends to the caller's list without clearing it, and always reports true.
		/// </summary>
		public override bool GetCollapsibleControls(List<string> names)
		{
			string[] controlNames = { "DisplayNameControl", "DisplayNameControlText" };
			names.AddRange(controlNames);
			return true;
		}
		#endregion Methods
	}
}
