/*
 * Code-behind for a help video player that divides one video into slides at the time codes passed
 * to the constructor. This window is its own DataContext, so the XAML binds to its dependency
 * properties for size, expansion state, video URI and slide flags. Slide navigation works out the
 * current slide from the media position and seeks to a neighbouring time code. Play state is
 * tracked in m_isPlaying and mirrored on the toggle button. Escape closes the window and sets the
 * static _Closing flag, which the launcher's key-up handler reads.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;

namespace Components.UI.VideoControls.GlobalHelp;

/// <summary>HelpPlayerWindow.xaml</summary>

public partial class HelpPlayerWindow : Window, IComponentConnector
{
	/// <summary>
	/// The default size of 1380×775 applies until the full-screen toggle replaces it.
	/// </summary>
	public static readonly DependencyProperty PlayerWindowWidthProperty = DependencyProperty.Register("PlayerWindowWidth", typeof(double), typeof(HelpPlayerWindow), new PropertyMetadata(1380.0));

	public static readonly DependencyProperty PlayerWindowHeightProperty = DependencyProperty.Register("PlayerWindowHeight", typeof(double), typeof(HelpPlayerWindow), new PropertyMetadata(775.0));

	public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(HelpPlayerWindow), new PropertyMetadata(false));

	public static readonly DependencyProperty HelpVideoUriProperty = DependencyProperty.Register("HelpVideoUri", typeof(Uri), typeof(HelpPlayerWindow), new PropertyMetadata(null));

	public static readonly DependencyProperty HasNextSlideProperty = DependencyProperty.Register("HasNextSlide", typeof(bool), typeof(HelpPlayerWindow), new PropertyMetadata(true));

	public static readonly DependencyProperty HasPreviousSlideProperty = DependencyProperty.Register("HasPreviousSlide", typeof(bool), typeof(HelpPlayerWindow), new PropertyMetadata(false));

	private bool m_isPlaying;

	private TimeSpan m_currentPosition;

	/// <summary>
	/// Index of the last time code, fixed at construction and used as the upper bound for slide
	/// navigation.
	/// </summary>
	private readonly int m_maxHelpSlide;

	private readonly TimeSpan[] m_helpVideoTimeCodes;

	/// <summary>
	/// These four fields hold the size and position saved when entering full screen, and they are
	/// restored on leaving it.
	/// </summary>
	private double m_lastWindowWidth;

	private double m_lastWindowHeight;

	private double m_lastWindowLeft;

	private double m_lastWindowTop;

	/// <summary>
	/// Static, so it is shared with the launcher window. It is set here on Escape and cleared by
	/// the launcher's key-up handler.
	/// </summary>
	public static bool _Closing { get; set; } = false;


	public double PlayerWindowWidth
	{
		get
		{
			return (double)GetValue(PlayerWindowWidthProperty);
		}
		set
		{
			SetValue(PlayerWindowWidthProperty, value);
		}
	}

	public double PlayerWindowHeight
	{
		get
		{
			return (double)GetValue(PlayerWindowHeightProperty);
		}
		set
		{
			SetValue(PlayerWindowHeightProperty, value);
		}
	}

	public bool IsExpanded
	{
		get
		{
			return (bool)GetValue(IsExpandedProperty);
		}
		set
		{
			SetValue(IsExpandedProperty, value);
		}
	}

	public Uri HelpVideoUri
	{
		get
		{
			return (Uri)GetValue(HelpVideoUriProperty);
		}
		set
		{
			SetValue(HelpVideoUriProperty, value);
		}
	}

	public bool HasNextSlide
	{
		get
		{
			return (bool)GetValue(HasNextSlideProperty);
		}
		set
		{
			SetValue(HasNextSlideProperty, value);
		}
	}

	public bool HasPreviousSlide
	{
		get
		{
			return (bool)GetValue(HasPreviousSlideProperty);
		}
		set
		{
			SetValue(HasPreviousSlideProperty, value);
		}
	}

	public HelpPlayerWindow(Uri uri, TimeSpan[] timeCodes)
	{
		InitializeComponent();
		base.DataContext = this;
		HelpVideoUri = uri;
		IsExpanded = false;
		m_helpVideoTimeCodes = timeCodes;
		// timeCodes must be non-null and non-empty, since Loaded and the slide methods index into
		// it starting at element 0.
		m_maxHelpSlide = m_helpVideoTimeCodes.Length - 1;
	}

	private void DragRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		DragMove();
	}

	private void FullScreenToggle_Click(object sender, RoutedEventArgs e)
	{
		var fullScreenWindowDisplayBounds = DisplayManager.GetPrimaryDisplay.GetCurrentBounds;
		double screenWidth = fullScreenWindowDisplayBounds.Width;
		double screenHeight = fullScreenWindowDisplayBounds.Height;
		// The saved values are captured only on expansion, so collapsing always returns to the
		// size and position from before the last expansion.
		if (!IsExpanded)
		{
			m_lastWindowWidth = PlayerWindowWidth;
			m_lastWindowHeight = PlayerWindowHeight;
			m_lastWindowLeft = base.Left;
			m_lastWindowTop = base.Top;
			PlayerWindowWidth = screenWidth;
			PlayerWindowHeight = screenHeight;
			// Expansion sets the bound size to the primary display's bounds and then recenters the
			// window.
			DisplayManager.CenterWindowOnPrimaryDisplay(this);
			IsExpanded = true;
		}
		else
		{
			PlayerWindowWidth = m_lastWindowWidth;
			PlayerWindowHeight = m_lastWindowHeight;
			base.Left = m_lastWindowLeft;
			base.Top = m_lastWindowTop;
			IsExpanded = false;
		}
	}

	private void CloseButton_Click(object sender, RoutedEventArgs e)
	{
		HelpVideoMediaElement.Close();
		Close();
	}

	private void PlayPauseToggleButton_Click(object sender, RoutedEventArgs e)
	{
		// m_isPlaying is the source of truth here, and the toggle's IsChecked is overwritten to
		// match it.
		if (m_isPlaying)
		{
			HelpVideoMediaElement.Pause();
			PlayPauseToggleButton.IsChecked = false;
			m_isPlaying = false;
		}
		else
		{
			Find_Slide_Number();
			HelpVideoMediaElement.Play();
			PlayPauseToggleButton.IsChecked = true;
			m_isPlaying = true;
		}
	}

	private void HomeButton_Click(object sender, RoutedEventArgs e)
	{
		Go_Home();
	}

	private void TheHelpPlayerWindow_KeyDown(object sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
		case Key.Escape:
			// Marks this Escape as handled, so the launcher's key-up handler for the same key does
			// not also hide the launcher.
			_Closing = true;
			HelpVideoMediaElement.Close();
			Close();
			break;
		case Key.Home:
			Go_Home();
			break;
		case Key.Left:
			Goto_Previous_Slide();
			break;
		case Key.Right:
			Goto_Next_Slide();
			break;
		case Key.Space:
			if (m_isPlaying)
			{
				HelpVideoMediaElement.Pause();
				m_isPlaying = false;
				PlayPauseToggleButton.IsChecked = false;
			}
			else
			{
				HelpVideoMediaElement.Play();
				m_isPlaying = true;
				PlayPauseToggleButton.IsChecked = true;
			}
			break;
		}
	}

	private void Go_Home()
	{
		// Stop returns the media to its beginning, so Home restarts playback from time zero rather
		// than from the first time code.
		HelpVideoMediaElement.Stop();
		HelpVideoMediaElement.Play();
		m_isPlaying = true;
		PlayPauseToggleButton.IsChecked = true;
	}

	private void LeftSlideButton_Click(object sender, RoutedEventArgs e)
	{
		Goto_Previous_Slide();
	}

	private void RightSlideButton_Click(object sender, RoutedEventArgs e)
	{
		Goto_Next_Slide();
	}

	/// <summary>
	/// Scans the time codes from last to first and returns the latest slide whose start the
	/// position has strictly passed. This assumes ascending codes. Example: with codes 0s, 10s and
	/// 20s, position 15s gives 1, exactly 10s gives 0, and any position at or before the first code
	/// gives 0.
	/// </summary>
	private int Find_Slide_Number()
	{
		m_currentPosition = HelpVideoMediaElement.Position;
		for (int i = m_maxHelpSlide; i >= 0; i--)
		{
			if (m_currentPosition.Ticks > m_helpVideoTimeCodes[i].Ticks)
			{
				return i;
			}
		}
		return 0;
	}

	private void Goto_Previous_Slide()
	{
		int slide_number = Find_Slide_Number();
		// On slide 0 the index stays at 0, so the first slide restarts.
		if (slide_number > 0)
		{
			slide_number--;
		}
		HelpVideoMediaElement.Position = m_helpVideoTimeCodes[slide_number];
		HelpVideoMediaElement.Play();
		m_isPlaying = true;
		PlayPauseToggleButton.IsChecked = true;
	}

	private void Goto_Next_Slide()
	{
		int slide_number = Find_Slide_Number();
		// On the last slide the index stays put, so that slide restarts from its own time code.
		if (slide_number < m_maxHelpSlide)
		{
			slide_number++;
		}
		HelpVideoMediaElement.Position = m_helpVideoTimeCodes[slide_number];
		HelpVideoMediaElement.Play();
		m_isPlaying = true;
		PlayPauseToggleButton.IsChecked = true;
	}

	private void TheHelpPlayerWindow_Loaded(object sender, RoutedEventArgs e)
	{
		DisplayManager.CenterWindowOnPrimaryDisplay(this);
		// Playback begins at the first time code, which need not be zero.
		HelpVideoMediaElement.Position = m_helpVideoTimeCodes[0];
		HelpVideoMediaElement.Play();
		m_isPlaying = true;
		PlayPauseToggleButton.IsChecked = true;
	}
}
