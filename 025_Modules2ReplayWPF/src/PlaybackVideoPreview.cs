/*
 * Preview window whose preview area is the PreviewGrid element when the XAML defines one, and the
 * control itself otherwise.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.ComponentModel.Design;
using Components.UI.Macros;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Interaction logic for PlaybackVideoPreview.xaml
	/// </summary>
	public partial class PlaybackVideoPreview : PreviewWindow
	{
		private FrameworkElement m_PreviewArea;

		public PlaybackVideoPreview()
		{
			InitializeComponent();

			// FindName returns null when no element has that name, hence the fallback to the whole
			// control.
			m_PreviewArea = FindName("PreviewGrid") as FrameworkElement;
			if (m_PreviewArea == null)
			{
				m_PreviewArea = this;
			}

			SetSubControlEvents();
		}
		
		public int PlaybackNum { get; set; }

		public override FrameworkElement PreviewArea
		{
			get
			{
				return m_PreviewArea;
			}
		}
	}
}
