/*
 * Shows a web page rendered by a separate host process as a received bitmap in a WPF window, and
 * forwards keyboard, mouse, URL, scale and size changes to that host as small XML elements. The
 * constructor builds the resolution presets, picks the starting size from stored buffer dimensions
 * or the session, wires a ReceivedImage to the WebImage control, and then either launches a
 * stand-alone host or asks the running host to publish previews. Most actions take one of two
 * routes: in stand-alone or no-macro mode they call Utilities directly, otherwise they trigger
 * named shortcuts built from the one-based buffer number. A login overlay is opened by
 * RequestCredentials and closed by EndCredentialsRequest, which can send the typed credentials
 * back. Closing stops the preview and disposes the image receiver.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Processing.WriteableBitmapReceiver.CLR;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Components.UI.WebBrowser
{
	/// <summary>
	/// This class owns only the UI, and its job is to send events to the host and to
	/// set what is displayed. All the interaction and particularly the interplay with
	/// the dialog windows that were launched from other buffers is managed by the host.
	/// </summary>
	public partial class WebBrowser : System.Windows.Window
	{

		/// <summary>
		/// Callback type handed to ReceivedImage; the instance built in the constructor copies
		/// m_webImage.Bitmap into WebImage.Source.
		/// </summary>
		public delegate void AssignPreview();

		/// <summary>
		/// Session height shared by every WebBrowser instance; -1 means it has not yet been read
		/// from SwitcherProperties, which happens once, in the first constructor that runs after
		/// PropertiesSet is true.
		/// </summary>
		static int ms_sessionHeight = -1;

		/// <summary>
		/// Session width, filled together with ms_sessionHeight and also left at -1 until then.
		/// </summary>
		static int ms_sessionWidth = -1;

		/// <summary>
		/// True when the session aspect ratio is taller than wide; used as UsePortrait when a
		/// buffer has no stored width.
		/// </summary>
		static bool ms_sessionIsPortrait = false;

		/// <summary>
		/// Read-only from outside; the constructor sets it once, true when bufferIndex is -1 or
		/// forceStandAlone is passed.
		/// </summary>
		public static readonly DependencyProperty IsStandAloneProperty = DependencyProperty.Register(
			"IsStandAlone", typeof(bool), typeof(WebBrowser), new PropertyMetadata(false));

		public bool IsStandAlone { get { return (bool)GetValue(IsStandAloneProperty); } }

		#region Login

		/// <summary>
		/// Origin shown on the login overlay; RequestCredentials replaces the "NA" default with the
		/// requesting origin.
		/// </summary>
		public static readonly DependencyProperty LoginSiteProperty = DependencyProperty.Register(
			"LoginSite", typeof(string), typeof(WebBrowser), new PropertyMetadata("NA"));

		public string LoginSite { get { return (string)GetValue(LoginSiteProperty); } }

		public static readonly DependencyProperty LoginUserProperty = DependencyProperty.Register(
			"LoginUser", typeof(string), typeof(WebBrowser), new PropertyMetadata(""));

		/// <summary>
		/// User name typed in the login overlay; cleared before each request and again after
		/// EndCredentialsRequest sends it.
		/// </summary>
		public string LoginUser
		{
			get { return (string)GetValue(LoginUserProperty); }
			set { SetValue(LoginUserProperty, value); }
		}

		public static readonly DependencyProperty LoginPassProperty = DependencyProperty.Register(
			"LoginPass", typeof(string), typeof(WebBrowser), new PropertyMetadata(""));

		/// <summary>
		/// Password for the login overlay, copied in from the password box on every change and
		/// cleared the same way as LoginUser.
		/// </summary>
		public string LoginPass
		{
			get { return (string)GetValue(LoginPassProperty); }
			set { SetValue(LoginPassProperty, value); }
		}

		#endregion

		#region Resolution

		public static readonly DependencyProperty UsePortraitProperty = DependencyProperty.Register(
			"UsePortrait", typeof(bool), typeof(WebBrowser), new PropertyMetadata(false));

		/// <summary>
		/// Portrait flag set from stored buffer dimensions in the constructor and from the portrait
		/// check box whenever sizes are applied.
		/// </summary>
		public bool UsePortrait
		{
			get { return (bool)GetValue(UsePortraitProperty); }
			set { SetValue(UsePortraitProperty, value); }
		}

		public static readonly DependencyProperty ResolutionIndexProperty = DependencyProperty.Register(
			"ResolutionIndex", typeof(int), typeof(WebBrowser), new PropertyMetadata(0));

		/// <summary>
		/// Index into Resolutions, not into the full preset list; the default 0 selects the largest
		/// preset that survived the session-height filter.
		/// </summary>
		public int ResolutionIndex
		{
			get { return (int)GetValue(ResolutionIndexProperty); }
			set { SetValue(ResolutionIndexProperty, value); }
		}

		/// <summary>
		/// Built once in the constructor from the preset list filtered by session height, always
		/// ending with "Custom".
		/// </summary>
		ObservableCollection<string> m_resolutions;

		public ObservableCollection<string> Resolutions
		{
			get
			{
				return m_resolutions;
			}
		}

		#endregion

		#region Scaling

		/// <summary>
		/// Set only by the ShowDialog below; decides whether OK sets DialogResult and whether
		/// closing shuts down a stand-alone host.
		/// </summary>
		bool m_isDialog;

		string m_urlText;

		public string CurrentUrl
		{
			get { return m_urlText; }

			// The text box is updated only on a real change, so assigning the current value leaves
			// any text the user is typing untouched.
			set
			{
				if (value != m_urlText)
				{
					m_urlText = value;
					AddressTextBox.Text = m_urlText;
				}
			}
		}

		int m_bufferIndex;

		public int BufferIndex { get { return m_bufferIndex; } }

		/// <summary>
		/// Page zoom in percent, starting at 100; only the stand-alone or no-macro branch of
		/// SetScale changes it, in steps of 10 within 10 to 500.
		/// </summary>
		public int Scale { get; set; }

		/// <summary>
		/// Hides Window.ShowDialog with new, so m_isDialog is set only when the call is made
		/// through a WebBrowser reference; a call through a Window reference skips it.
		/// </summary>
		public new bool? ShowDialog()
		{
			m_isDialog = true;
			return base.ShowDialog();
		}

		#endregion

		#region macro

		/// <summary>
		/// Last width sent to the host; starting at 0 guarantees the first valid size is sent.
		/// </summary>
		int m_currentWidth;

		int m_currentHeight;

		int m_maxWidth;

		int m_maxHeight;

		/// <summary>
		/// Last portrait flag sent, compared together with m_currentWidth and m_currentHeight to
		/// suppress repeated sends.
		/// </summary>
		bool m_currentIsPortrait;

		// if resolution should not exceed a max value
		bool m_hasMaxResolution;
		/// <summary>
		/// When true, actions go straight to Utilities, as in stand-alone mode, instead of through
		/// shortcuts.
		/// </summary>
		bool m_noMacros;

		public bool NoMacros
		{
			get
			{
				return m_noMacros;
			}
		}

		#endregion


		/// <summary>
		/// This class owns only the UI, and its job is to send events to the host and to
		/// set what is displayed. All the interaction and particularly the interplay with
		/// the dialog windows that were launched from other buffers is managed by the host.
		/// </summary>
		public WebBrowser(int bufferIndex, string currentUrl, bool isLoadUrlNow = false, bool hasMaxResolution = false, int maxWidth = 3840, int maxHeight = 2160, bool noMacros = false, bool hideFormatControl = false, bool forceStandAlone = false, string allowedURL = null)
		{
			m_bufferIndex = bufferIndex;

			m_urlText = currentUrl;

			Scale = 100;

			m_currentWidth = 0;
			m_currentHeight = 0;
			m_currentIsPortrait = false;

			m_hasMaxResolution = hasMaxResolution;
			m_maxWidth = maxWidth;
			m_maxHeight = maxHeight;
			m_noMacros = noMacros;
			// Null and empty both become string.Empty, which IsUrlAllowed treats as allowing any
			// host.
			m_allowedURL = string.IsNullOrEmpty(allowedURL) ? string.Empty : allowedURL;

			// Reads the session size only once per process; later windows reuse the stored values
			// even if SwitcherProperties change.
			if (ms_sessionHeight < 0 && SwitcherProperties.PropertiesSet)
			{
				ms_sessionHeight = SwitcherProperties.YRes;
				ms_sessionWidth = SwitcherProperties.XRes;
				ms_sessionIsPortrait = SwitcherProperties.AspectRatioX < SwitcherProperties.AspectRatioY;
			}

			// Floors keep the filter from emptying the list: with no session data the height is
			// 480, so only "780 x 360", "640 x 360" and "Custom" remain.
			int sessionHeight = Math.Max(ms_sessionHeight, 480);
			int sessionWidth = Math.Max(ms_sessionWidth, 640);


			// Only the height part of each preset is compared; with a session height of 1080 the
			// list keeps "1920 x 1080" and smaller and drops "3840 x 2160" and "2560 x 1440".
			var allowedResolutions = new List<string>(new string[]
			{
				"3840 x 2160",
				"2560 x 1440",
				"1920 x 1080",
				"1536 x 864",
				"1366 x 768",
				"1280 x 720",
				"780 x 360",
				"640 x 360",
				"Custom"
			}).Where(r =>
			{
				int yPos = r.IndexOf("x");

				// "Custom" contains no "x", so it is matched by name before the parse runs; other
				// entries pass the text after the "x" to ControlsHelper.ToInteger.
				return r == "Custom" || ControlsHelper.ToInteger(r.Substring(yPos + 1, r.Length - (yPos + 1))) <= sessionHeight;
			});

			// ms_sessionHeight and ms_sessionWidth cannot be changed here because they are used for the next session

			m_resolutions = new ObservableCollection<string>(allowedResolutions);

			// Must run before any named XAML control below is touched, since it creates them.
			InitializeComponent();
			
			if (hideFormatControl)
			{
				WebBrowserFormatControlsStackPanel.Visibility = Visibility.Collapsed;
			}

			AddressTextBox.Text = m_urlText;

			SetValue(IsStandAloneProperty, bufferIndex == -1 | forceStandAlone);

			// load buffer dimensions for system browser or HTML5 buffer
			var bufferDimensions = Controller.GetDimensions(m_bufferIndex);
			// Tuple from Controller: Item1 width, Item2 height, Item3 portrait flag; a width of 0
			// means nothing is stored, so session values and session orientation are used.
			if (bufferDimensions != null)
			{
				UsePortrait = bufferDimensions.Item1 == 0 ? ms_sessionIsPortrait : bufferDimensions.Item3;
				int width = bufferDimensions.Item1 == 0 ? sessionWidth : bufferDimensions.Item1;
				int height = bufferDimensions.Item2 == 0 ? sessionHeight : bufferDimensions.Item2;

				// Presets are written wider-first and orientation lives in UsePortrait, so a
				// stored 1080 by 1920 becomes 1920 x 1080 here.
				if (width < height) // normalize dimensions
				{
					int temp = height;
					height = width;
					width = temp;
				}

				int resolutionIndex = -1;
				if (width != 0 && height != 0)
				{
					// Built in exactly the preset format, spaces included, so IndexOf can match an
					// entry such as "1920 x 1080".
					String resString = width.ToString() + " x " + height.ToString();
					resolutionIndex = Resolutions.IndexOf(resString);
				}

				if (resolutionIndex != -1)
				{
					ResolutionIndex = resolutionIndex;
					string resolutionString = Resolutions[ResolutionIndex];
					int w, h;
					FormatAndGetResolutionString(resolutionString, out w, out h);

					WebBrowserFormatWidth.Text = Convert.ToString(w);
					WebBrowserFormatHeight.Text = Convert.ToString(h);
				}
				else
				{
					// A size not in the filtered list is shown as Custom: clamped to 100 to 4096,
					// then, if m_hasMaxResolution, to the maximum; 5000 by 3000 becomes 4096 by
					// 3000, and with a 3840 by 2160 maximum 3840 by 2160.
					ResolutionIndex = Resolutions.IndexOf("Custom");
					// dimensions coming from the macro controlled from Controller.SetDimensions should be just displayed as is
					int w = Math.Max(100, Math.Min(4096, width));
					int h = Math.Max(100, Math.Min(4096, height));
					if (m_hasMaxResolution)
						ValidateMaximumResolution(ref w, ref h);


					WebBrowserFormatWidth.Text = Convert.ToString(w);
					WebBrowserFormatHeight.Text = Convert.ToString(h);
				}

			}
			else // load session dimensions for head
			{
				// Without stored dimensions ResolutionIndex is still 0, so the first filtered
				// preset is shown.
				string resolutionString = Resolutions[ResolutionIndex];
				int width, height;
				FormatAndGetResolutionString(resolutionString, out width, out height);

				WebBrowserFormatWidth.Text = Convert.ToString(width);
				WebBrowserFormatHeight.Text = Convert.ToString(height);
			}

			// Per-buffer destination name; the same string goes to the host, so host and
			// ReceivedImage meet at the same place.
			string webImageDestination = string.Format(Utilities.PreviewImageDestination, bufferIndex);

			// Reads m_webImage when invoked, not when created, so it sees the receiver assigned on
			// the next line.
			AssignPreview assignPhotoPreview = delegate()
			{
				WebImage.Source = m_webImage.Bitmap;
			};

			m_webImage = new ReceivedImage(webImageDestination, assignPhotoPreview);

			if (IsStandAlone)
			{
				// With isLoadUrlNow the host starts on m_urlText at the size and portrait flag now
				// shown in the format controls, at scale 100.
				if (isLoadUrlNow)
				{
					bool usePortrait = WebBrowserFormatPortraitCheckbox.IsChecked ?? false;
					int startWidth, startHeight;
					GetWebBrowserDimensions(out startWidth, out startHeight);
					Utilities.LaunchStandAloneHost(webImageDestination, m_urlText, startWidth, startHeight, usePortrait, Scale);
				}
				else
				{
					// Otherwise the host starts with no URL, zero size, landscape and 100 percent
					// scale.
					Utilities.LaunchStandAloneHost(webImageDestination, null, 0, 0, false, 100);
				}
			}
			else
			{
				// An embedded buffer already has a host; this asks it to publish previews to the
				// destination, and Window_Closing sends the same element without destination.
				Utilities.SendToHost(string.Format("<sendpreview id=\"{0}\" destination=\"{1}\" />", m_bufferIndex, webImageDestination));
			}
		}

		/// <summary>
		/// Each side is checked on its own and replaced by the maximum, not scaled: with maxima
		/// 3840 by 2160, 4096 by 100 becomes 3840 by 100, and 0 becomes the maximum.
		/// </summary>
		private void ValidateMaximumResolution(ref int width, ref int height)
		{
			if (width <= 0 || width > m_maxWidth)
				width = m_maxWidth;
			if (height <= 0 || height > m_maxHeight)
				height = m_maxHeight;
		}

		#region UpdateUrl
		/// <summary>
		/// Messages for other buffers are ignored; a new URL for this buffer also closes any open
		/// login overlay without sending credentials.
		/// </summary>
		public void UpdateUrl(string url, int id)
		{
			if (id != m_bufferIndex)
			{
				return;
			}

			CurrentUrl = url;

			EndCredentialsRequest(false);
		}
		#endregion

		#region UpdateTitle
		public void UpdateTitle(string title, int id)
		{
			if (id != m_bufferIndex)
			{
				return;
			}

			// A negative id is the stand-alone browser; buffers are shown one-based, so index 0 is
			// titled "Buffer 1".
			if (id < 0)
			{
				WindowTitle.Text = string.Format("Web Browser - {0}", title);
			}
			else
			{
				WindowTitle.Text = string.Format("Buffer {0} - {1}", m_bufferIndex + 1, title);
			}

		}
		#endregion

		#region RequestCredentials
		public void RequestCredentials(string origin, int id)
		{
			if (id != m_bufferIndex)
			{
				return;
			}
			// Clears values left from an earlier request before showing the overlay; navigation
			// stays disabled until EndCredentialsRequest.
			LoginUser = LoginPass = string.Empty;
			SetValue(LoginSiteProperty, origin);

			LoginGrid.Visibility = System.Windows.Visibility.Visible;
			NavigateLeftButton.IsEnabled = false;
			NavigateRightButton.IsEnabled = false;
			UserName_Textbox.Focus();
		}
		#endregion

		#region EndCredentialsRequest
		/// <summary>
		/// Credentials are sent only when the overlay was actually open and inform_host is true;
		/// navigation buttons are re-enabled in every case. Cancel paths clear the fields first, so
		/// the host then receives empty strings.
		/// </summary>
		public void EndCredentialsRequest(bool inform_host)
		{
			if (LoginGrid.Visibility == System.Windows.Visibility.Visible)
			{
				LoginGrid.Visibility = Visibility.Collapsed;
				if (inform_host)
				{
					Utilities.SendCredentials(m_bufferIndex, LoginUser, LoginPass);
				}
				LoginUser = LoginPass = string.Empty;
			}

			NavigateLeftButton.IsEnabled = true;
			NavigateRightButton.IsEnabled = true;
		}
		#endregion

		/// <summary>
		/// Set the scale for the page. Add delta to the current value,
		/// if delta is 0 the value is set to 100%.
		/// </summary>
		private void SetScale(int delta)
		{
			// Only deltas -1, 0 and 1 change Scale; from 100, three +1 steps give 130, and the
			// limits stop it at 10 and 500. Any other delta leaves Scale unchanged but still sends
			// it.
			if (IsStandAlone || NoMacros)
			{
				// host independent, call directly
				if (delta == 0)
					Scale = 100;
				else if (delta == -1)
					Scale = Math.Max(Scale - 10, 10);
				else if (delta == 1)
					Scale = Math.Min(Scale + 10, 500);

				Utilities.SetScale(m_bufferIndex, Scale);


				// Stand-alone windows use index -1 and have no Controller entry to update.
				if (m_bufferIndex >= 0)
					Controller.SetScale(m_bufferIndex, Scale);
			}
			else
			{
				// scale goes through the macro setup
				ShortcutEventArgs args = new ShortcutEventArgs();
				// In the macro route the raw delta is passed as level and Scale here is not
				// changed; batched true is ended by batched false in Window_Closing.
				args.SetValue("level", delta);
				args.SetValue("batched", true);
				// Shortcut names use the one-based buffer number, so buffer index 0 triggers
				// "bfr1_scale_html".
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(String.Format("bfr{0}_scale_html", m_bufferIndex + 1), args, ShortcutProcessing.Sync, false);
			}
		}


		/// <summary>
		/// This is the drag event for the custom title bar.
		/// </summary>
		private void WindowTitlebar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A double click toggles maximize first; DragMove still runs afterwards because the
			// left button is down.
			if (e.ClickCount == 2) // double click event
			{
				WindowTitlebar_MouseDoubleClick(sender, e);
			}

			DragMove();
		}

		private void WindowTitlebar_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			OnWindowMaximizeClicked(null, null);
		}


		/// <summary>
		/// PasswordBox.Password is not a dependency property, so it is copied into LoginPass on
		/// every change.
		/// </summary>
		private void Password_Textbox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			LoginPass = Password_Textbox.Password;
		}

		private void WindowMinimize_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			// Minimizing is only done from the normal state; a maximized window stays as it is.
			if (WindowState == System.Windows.WindowState.Normal)
				WindowState = System.Windows.WindowState.Minimized;
		}

		/// <summary>
		/// Public so the title bar double click can reuse it; the toggle button is kept in step
		/// with WindowState in both branches.
		/// </summary>
		public void OnWindowMaximizeClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			if (WindowState == System.Windows.WindowState.Normal)
			{
				WindowState = System.Windows.WindowState.Maximized;
				WindowMaxToggleButton.IsChecked = true;
			}
			else
			{
				WindowState = System.Windows.WindowState.Normal;
				WindowMaxToggleButton.IsChecked = false;
			}
		}

		/// <summary>
		/// Relative or unparsable text is always rejected; for an absolute URI the host must end
		/// with m_allowedURL, ignoring case, unless no restriction is set.
		/// </summary>
		private bool IsUrlAllowed(string url)
		{
			if (string.IsNullOrEmpty(url))
				return false;

			// Check if the entered value is a valid absolute URI
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				// Check if the host is in the allowed domain list

				// For having headers overlay that is not domain checked
				if (string.IsNullOrEmpty(m_allowedURL))
					return true;

				return uri.Host.EndsWith(m_allowedURL, StringComparison.OrdinalIgnoreCase);
			}

			// Invalid URL
			return false;
		}

		string m_allowedURL;

		/// <summary>
		/// Set after Enter in the address box sends the URL; OkClicked clears it when the text has
		/// changed, before deciding whether to send.
		/// </summary>
		bool m_urlLoaded;

		/// <summary>
		/// Created in the constructor and disposed and set to null in Window_Closing.
		/// </summary>
		ReceivedImage m_webImage;

		private void WindowClose_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			Close();
		}

		private void OkClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			// Nothing is sent when the address text equals the current URL; the dialog result and
			// Close below still run.
			if (CurrentUrl != AddressTextBox.Text)
			{
				m_urlLoaded = false;
				if (!Utilities.IsValidUrl(AddressTextBox.Text))
				{
					// some websites fail the validation from Utilities.IsValidUrl even if they can load
					// In this case we just prepend http://
					if (Uri.TryCreate(AddressTextBox.Text, UriKind.Absolute, out var validatedUri))
						CurrentUrl = validatedUri.ToString();
					else
						CurrentUrl = "http://" + AddressTextBox.Text;

					AddressTextBox.Text = CurrentUrl;
				}
				else
				{
					CurrentUrl = AddressTextBox.Text;
				}

				if (!IsUrlAllowed(CurrentUrl))
				{
					// The message shows m_allowedURL without its first character; the URL is not
					// sent, and in dialog mode DialogResult stays unset.
					NotificationSystem.Instance.AddMessage($"HTML Buffers overlay supports only websites from the following domain: {(m_allowedURL.Length > 0 ? m_allowedURL.Substring(1) : m_allowedURL)}", PriorityLevel.Critical);
				}
				else
				{
					if (!m_urlLoaded)
					{
						if (IsStandAlone || NoMacros)
							Utilities.SendToHost(string.Format("<changeurl id=\"{0}\">{1}</changeurl>", m_bufferIndex, System.Security.SecurityElement.Escape(CurrentUrl)));
					}


					// In the macro route the URL is assigned through the preset shortcut, and only
					// when it passes IsValidUrl.
					if (!IsStandAlone && !NoMacros && Utilities.IsValidUrl(CurrentUrl))
					{
						ShortcutEventArgs args = new ShortcutEventArgs();
						args.SetValue("index", m_bufferIndex + 1);
						args.SetValue("filename", AddressTextBox.Text);
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_preset_assign", args);
					}
				}
			}

			// The dialog is accepted only for a URL that is both valid and allowed; the window
			// closes either way.
			if (m_isDialog)
			{
				// only accept URL if it's not empty
				if (Utilities.IsValidUrl(CurrentUrl) && IsUrlAllowed(CurrentUrl))
					this.DialogResult = true;
			}

			Close();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{

			// Sent without destination, the counterpart of the sendpreview sent in the
			// constructor.
			Utilities.SendToHost(string.Format("<sendpreview id=\"{0}\" />", m_bufferIndex));

			// A stand-alone host started for a dialog that was not accepted is shut down; an
			// accepted dialog leaves it running.
			if (DialogResult != true && m_isDialog && IsStandAlone)
			{
				Utilities.ShutdownStandAloneHost();
			}

			// Ends the batched scale sequence started by SetScale in the macro route.
			if (!IsStandAlone && !NoMacros)
			{
				ShortcutEventArgs args = new ShortcutEventArgs();
				args.SetValue("batched", false);
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(String.Format("bfr{0}_scale_html", m_bufferIndex + 1), args, ShortcutProcessing.Sync, false);
			}

			// dispose of the bitmap and receiver
			WebImage.Source = null;
			// The image source is cleared first so the control stops using the bitmap before the
			// receiver is disposed.
			m_webImage.Dispose();
			m_webImage = null;
		}

		#region Url handler

		private void AddressTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter with unchanged text does nothing, so pressing it again does not reload the
			// page.
			if (e.Key == Key.Enter && AddressTextBox.Text != m_urlText)
			{

				if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && !AddressTextBox.Text.EndsWith(".com", StringComparison.OrdinalIgnoreCase))
					AddressTextBox.Text = AddressTextBox.Text + ".com";


				if (!Utilities.IsValidUrl(AddressTextBox.Text))
				{
					// some websites fail the validation from Utilities.IsValidUrl even if they can load
					// In this case we just prepend http://
					if (Uri.TryCreate(AddressTextBox.Text, UriKind.Absolute, out var validatedUri))
						CurrentUrl = validatedUri.ToString();
					else
						CurrentUrl = "http://" + AddressTextBox.Text;

					AddressTextBox.Text = CurrentUrl;
				}
				else
				{
					CurrentUrl = AddressTextBox.Text;
				}

				if(!IsUrlAllowed(CurrentUrl))
				{
					NotificationSystem.Instance.AddMessage($"HTML Buffers overlay supports only websites from the following domain: {(m_allowedURL.Length > 0 ? m_allowedURL.Substring(1) : m_allowedURL)}", PriorityLevel.Critical);
					// The rejected text stays selected so it can be overtyped; nothing is sent.
					AddressTextBox.SelectAll();
					return;
				}

				if (IsStandAlone || NoMacros)
				{
					// Marks the URL as sent so the state reflects a load already requested from
					// this box.
					m_urlLoaded = true;
					Utilities.SendToHost(string.Format("<changeurl id=\"{0}\">{1}</changeurl>", m_bufferIndex, System.Security.SecurityElement.Escape(CurrentUrl)));
				}
				else
				{
					ShortcutEventArgs args = new ShortcutEventArgs();
					args.SetValue("index", m_bufferIndex + 1);
					args.SetValue("filename", CurrentUrl);
					Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_preset_assign", args);
				}

				// delegate key focus
				Keyboard.Focus(WebImage);
			}
		}

		private void AddressTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// OldFocus can be null, hence the null-conditional checks on its type.
			Type type = e.OldFocus?.GetType();
			// GetKeyboardFocus should not trigger select all fromcontext menu
			if (type?.Name == "MenuItem" || type?.Name == "ContextMenu")
				return;

			// Select all only when nothing is selected, so a selection already made is kept.
			if (AddressTextBox.SelectionLength == 0)
			{
				AddressTextBox.SelectAll();
			}
		}

		private void AddressTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The first click only focuses the box and is marked handled, so the select-all from
			// GotKeyboardFocus is not replaced by a caret position.
			if (!AddressTextBox.IsKeyboardFocusWithin)
			{
				// If the text box is not yet focused, give it the focus and
				// stop further processing of this click event.
				e.Handled = true;
				AddressTextBox.Focus();
			}



		}
		#endregion

		#region Navigation Buttons and Keys

		private void RefreshButton_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			// Holding Shift reloads without the cache in both routes: use_cache is the negation of
			// Shift.
			if (IsStandAlone || NoMacros)
			{
				// hold down shift for no cache
				Utilities.RefreshPage(m_bufferIndex, !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift));
			}
			else
			{
				// refresh goes through the macro setup
				ShortcutEventArgs args = new ShortcutEventArgs();
				args.SetValue("use_cache", !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift));
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(String.Format("bfr{0}_refresh_html", m_bufferIndex + 1), args);
			}
		}

		private void ForwardButton_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			// Back and forward always call Utilities directly, in every mode.
			Utilities.GoForward(m_bufferIndex);
		}

		private void BackButton_Clicked(object sender, System.Windows.RoutedEventArgs e)
		{
			Utilities.GoBack(m_bufferIndex);
		}
		#endregion

		#region Keyboard and mouse events

		/// <summary>
		/// Builds a bit mask: left, middle and right buttons set 0x10, 0x20 and 0x40, Alt 0x8, Ctrl
		/// 0x4, Shift 0x2; left button with Ctrl gives 0x14, that is 20.
		/// </summary>
		private int GetMouseModifiers(MouseEventArgs e)
		{
			int mouseModifiers = 0;

			// Event states for non-modifiers.
			if (e.LeftButton == MouseButtonState.Pressed)
				mouseModifiers |= 0x10;
			if (e.MiddleButton == MouseButtonState.Pressed)
				mouseModifiers |= 0x20;
			if (e.RightButton == MouseButtonState.Pressed)
				mouseModifiers |= 0x40;

			// Key event modifiers.
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
				mouseModifiers |= 0x8;
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
				mouseModifiers |= 0x4;
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
				mouseModifiers |= 0x2;

			return mouseModifiers;
		}

		/// <summary>
		/// Same Alt, Ctrl and Shift bits as GetMouseModifiers, plus 1 for Caps Lock and 256 for Num
		/// Lock toggled on; Shift with Num Lock on gives 258.
		/// </summary>
		private int GetKeyboardModifiers()
		{
			int keyboardModifiers = 0;

			// Key event modifiers.
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
				keyboardModifiers |= 0x8;
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
				keyboardModifiers |= 0x4;
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
				keyboardModifiers |= 0x2;
			if (Keyboard.IsKeyToggled(Key.CapsLock))
				keyboardModifiers |= 1;
			if (Keyboard.IsKeyToggled(Key.NumLock))
				keyboardModifiers |= 256;

			return keyboardModifiers;
		}

		// Demarcate keys we need to special case
		private bool HandleKey(KeyEventArgs e)
		{
			// Keep the focus on the web display
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Left:
				case Key.Up:
				case Key.Right:
				case Key.Down:
					// Tab and arrow keys are reported as handled so WPF does not act on them;
					// every other key passes on.
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Each UTF-16 code unit is sent as a decimal number separated by spaces, so "Ab" becomes
		/// "65 98"; vkey and modifiers come from the last WebView_KeyDown.
		/// </summary>
		private void WebView_TextInput(object sender, TextCompositionEventArgs e)
		{
			if (string.IsNullOrEmpty(e.Text))
				return;

			string text = "";

			var buffer = e.Text;
			for (int i = 0; i < buffer.Length; ++i)
			{
				var numerical_char = Convert.ToUInt16(buffer[i]);
				text += numerical_char + " ";
			}

			Utilities.SendToHost(string.Format("<keyboard id=\"{0}\" vkey=\"{1}\" modifiers=\"{2}\">{3}</keyboard>", m_bufferIndex, m_vKey, m_keyModifiers, text.TrimEnd()));
		}

		/// <summary>
		/// Only the login overlay reacts here: Return submits, Escape sends empty credentials, and
		/// Tab cycles user name, password, login and cancel.
		/// </summary>
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (LoginGrid.Visibility == System.Windows.Visibility.Visible)
			{
				switch (e.Key)
				{
					case Key.Return:
						EndCredentialsRequest(true);
						e.Handled = true;
						break;

					case Key.Escape:
						LoginUser = LoginPass = string.Empty;
						EndCredentialsRequest(true);
						e.Handled = true;
						break;
					case Key.Tab:
						// cycle focus
						if (UserName_Textbox.IsFocused)
							Password_Textbox.Focus();
						else if (Password_Textbox.IsFocused)
							Login_Button.Focus();
						else if (Login_Button.IsFocused)
							CancelLogin_Button.Focus();
						else
							UserName_Textbox.Focus();
						e.Handled = true;
						break;
				}
			}
		}

		/// <summary>
		/// Saved by WebView_KeyDown for the following WebView_TextInput, which has no key
		/// information of its own.
		/// </summary>
		int m_vKey;
		int m_keyModifiers;
		private void WebView_KeyDown(object sender, KeyEventArgs e)
		{

			m_vKey = KeyInterop.VirtualKeyFromKey(e.Key);
			// Down state is 1 for a first press, 2 for auto-repeat and 0 otherwise; WebView_KeyUp
			// always sends 0.
			var isDownState = 0;
			if (e.IsDown)
				isDownState = e.IsRepeat ? 2 : 1; // isRepeated : isDown

			m_keyModifiers = GetKeyboardModifiers();

			Utilities.SendToHost(string.Format("<keyboard id=\"{0}\" vkey=\"{1}\" down=\"{2}\" modifiers=\"{3}\" />", m_bufferIndex, m_vKey, isDownState, m_keyModifiers));

			// The key has already been sent, so marking it handled only stops WPF from acting on
			// it locally.
			e.Handled = HandleKey(e);

			// Intercept some keys at this layer
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
			{
				// Zoom in ( numpad plus ) or ( plus )
				if (e.Key == Key.Add || (int)e.Key == 141)
				{
					SetScale(1);
				}
				// Zoom out ( numpad minus ) or ( minus )
				else if (e.Key == Key.Subtract || (int)e.Key == 143)
				{
					SetScale(-1);
				}
				// Zoom reset ( numpad 0 ) or ( number 0 )
				else if (e.Key == Key.NumPad0 || e.Key == Key.D0)
				{
					SetScale(0);
				}
			}
		}

		private void WebView_KeyUp(object sender, KeyEventArgs e)
		{
			int vKey = KeyInterop.VirtualKeyFromKey(e.Key);
			// Modifiers are recomputed at release rather than reusing those saved at key down.
			Utilities.SendToHost(string.Format("<keyboard id=\"{0}\" vkey=\"{1}\" down=\"0\" modifiers=\"{2}\" />", m_bufferIndex, vKey, GetKeyboardModifiers()));

			e.Handled = HandleKey(e);
		}

		private void WebView_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Positions are divided by the image size below, so input is ignored until the image
			// has a nonzero layout size.
			if (WebImage.ActualWidth == 0 || WebImage.ActualHeight == 0)
				return;

			// Support zoom in and out with ctrl +, ctrl -.
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
			{
				if (e.Delta > 0)
				{
					SetScale(1);
					return;
				}
				else
				{
					SetScale(-1);
					return;
				}
			}

			var pos = e.GetPosition(WebImage);
			// Positions are sent as fractions of the image size: 200 px across an 800 px wide
			// image gives 0.25.
			var posX = pos.X / WebImage.ActualWidth;
			var posY = pos.Y / WebImage.ActualHeight;

			// Use shift to scroll horizontally
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
			{
				Utilities.SendToHost(string.Format("<mousewheel id=\"{0}\" pos_x=\"{1}\" pos_y=\"{2}\" delta_v=\"0\" delta_h=\"{3}\" />", m_bufferIndex, posX, posY, e.Delta));
			}
			else
				Utilities.SendToHost(string.Format("<mousewheel id=\"{0}\" pos_x=\"{1}\" pos_y=\"{2}\" delta_v=\"{3}\" delta_h=\"0\" />", m_bufferIndex, posX, posY, e.Delta));
		}

		private void WebView_MouseMove(object sender, MouseEventArgs e)
		{
			if (WebImage.ActualWidth == 0 || WebImage.ActualHeight == 0)
				return;

			var pos = e.GetPosition(WebImage);
			// Same fractional position as the wheel handler, with the mask from GetMouseModifiers.
			var posX = pos.X / WebImage.ActualWidth;
			var posY = pos.Y / WebImage.ActualHeight;

			Utilities.SendToHost(string.Format("<mousemove id=\"{0}\" pos_x=\"{1}\" pos_y=\"{2}\" modifiers=\"{3}\" />", m_bufferIndex, posX, posY, GetMouseModifiers(e)));
		}

		private void WebView_MouseClick(object sender, MouseButtonEventArgs e)
		{
			if (WebImage.ActualWidth == 0 || WebImage.ActualHeight == 0)
				return;

			// Clicking the page gives it keyboard focus so later keys reach the WebView key
			// handlers.
			Keyboard.Focus(WebImage);

			var pos = e.GetPosition(WebImage);

			var posX = pos.X / WebImage.ActualWidth;
			var posY = pos.Y / WebImage.ActualHeight;

			bool isbuttonDown = e.ButtonState == MouseButtonState.Pressed;

			// convert from WPF to CEF values
			int buttonChanged = e.ChangedButton == MouseButton.Right ? 2 : (e.ChangedButton == MouseButton.Middle ? 1 : 0);
			int mouseModifiers = GetMouseModifiers(e);

			// Pick mode reports the click as the right button with modifier value 8, the Alt bit
			// in GetMouseModifiers, and leaves pick mode on release, so it covers one press and
			// release.
			if (PickImageButton.IsChecked == true)
			{
				mouseModifiers = 8;
				buttonChanged = 2;
				if (!isbuttonDown)
					PickImageButton.IsChecked = false;
			}

			Utilities.SendToHost(String.Format("<mouseclick id=\"{0}\" pos_x=\"{1}\" pos_y=\"{2}\" button=\"{3}\" down=\"{4}\" modifiers=\"{5}\" />", m_bufferIndex, posX, posY, buttonChanged, isbuttonDown ? 1 : 0, mouseModifiers));
		}
		#endregion

		#region Login handlers
		/// <summary>
		/// Cancel clears the fields first, so the host receives empty credentials rather than none.
		/// </summary>
		private void CancelLogin_Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			LoginUser = LoginPass = string.Empty;
			EndCredentialsRequest(true);
		}

		private void Login_Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			EndCredentialsRequest(true);
		}
		#endregion

		/// <summary>
		/// Splits at the first "x"; "1920 x 1080" gives "1920 " and " 1080" to
		/// ControlsHelper.ToInteger. Blank text and text without an "x", such as "Custom", give 0
		/// by 0.
		/// </summary>
		void FormatAndGetResolutionString(string resolution_string, out int width, out int height)
		{
			if (ControlsHelper.IsNullEmptyEmptySpace(resolution_string) ||
				!resolution_string.Contains("x"))
			{
				width = height = 0;
				return;
			}
			int xPos = resolution_string.IndexOf("x");
			width = ControlsHelper.ToInteger(resolution_string.Substring(0, (xPos)));
			height = ControlsHelper.ToInteger(resolution_string.Substring(xPos + 1, (resolution_string.Length - (xPos + 1))));
		}

		void GetWebBrowserDimensions(out int width, out int height)
		{
			// Returns 0 by 0 while either format control is not yet created.
			if (WebBrowserFormatPresetsComboBox == null || WebBrowserFormatPortraitCheckbox == null)
			{
				width = height = 0;
				return;
			}

			string selectedString = Resolutions[ResolutionIndex];
			// A preset locks the size boxes and shows its values clamped to 100 to 4096; the width
			// and height returned are the unclamped parsed ones.
			if (selectedString != "Custom")
			{
				FormatAndGetResolutionString(selectedString, out width, out height);
				WebBrowserFormatWidth.IsEnabled = false;
				WebBrowserFormatHeight.IsEnabled = false;

				WebBrowserFormatWidth.Text = Convert.ToString(Math.Max(100, Math.Min(4096, width)));
				WebBrowserFormatHeight.Text = Convert.ToString(Math.Max(100, Math.Min(4096, height)));
			}
			else
			{
				string widthVal = WebBrowserFormatWidth.Text;
				string heightVal = WebBrowserFormatHeight.Text;

				// Custom sizes come from the boxes; non-numeric text gives 0 by 0, which
				// UpdateDimensionsAndSendToHost ignores.
				if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(widthVal) && ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(heightVal))
				{
					//Parse & Clamp portrait smaller dimention to landscape largest dimention
					if (!int.TryParse(widthVal, out width) || !int.TryParse(heightVal, out height))
					{
						width = height = 0;
						return;
					}

					// Wider side first, as for presets: 720 by 1280 becomes 1280 by 720, with
					// orientation taken from the portrait check box instead.
					if (width < height) // normalize dimentions
					{
						int tmp = height;
						height = width;
						width = tmp;
					}

					// Clamp
					//  Width and Height need to be at least 100, but no greater than 4096 
					width = Math.Max(100, Math.Min(4096, width));
					height = Math.Max(100, Math.Min(4096, height));

					if (m_hasMaxResolution)
						ValidateMaximumResolution(ref width, ref height);


					// Writes the corrected values back so the boxes show what is actually used.
					WebBrowserFormatWidth.Text = Convert.ToString(width);
					WebBrowserFormatHeight.Text = Convert.ToString(height);
				}
				else
				{
					width = height = 0;
				}

				WebBrowserFormatWidth.IsEnabled = true;
				WebBrowserFormatHeight.IsEnabled = true;
			}
		}

		private void UpdateDimensionsAndSendToHost()
		{
			int width, height;
			GetWebBrowserDimensions(out width, out height);

			// A 0 width or height, from a failed parse or missing controls, skips both saving and
			// sending.
			if (width != 0 && height != 0)
			{
				UsePortrait = WebBrowserFormatPortraitCheckbox.IsChecked ?? false;

				// save dimensions for system browser
				Controller.SetDimensions(m_bufferIndex, width, height, UsePortrait, false);

				// send dimensions only if they have been changed
				if (width != m_currentWidth || height != m_currentHeight || UsePortrait != m_currentIsPortrait)
				{
					m_currentIsPortrait = UsePortrait;
					m_currentWidth = width;
					m_currentHeight = height;

					if (IsStandAlone || NoMacros)
					{
						Utilities.SetViewSize(
							   m_bufferIndex, width, height, UsePortrait);
					}
					else
					{
						ShortcutEventArgs args = new ShortcutEventArgs();
						args.SetValue("width", width);
						args.SetValue("height", height);
						args.SetValue("portrait", UsePortrait);
						// Macro route, for example "bfr2_size_html" for buffer index 1, carrying
						// width, height and portrait.
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(String.Format("bfr{0}_size_html", m_bufferIndex + 1), args);
					}
				}
			}
		}

		private void WebBrowserFormatPresetsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The sender check keeps the update limited to events raised by a ComboBox.
			if (!(sender is ComboBox))
				return;

			UpdateDimensionsAndSendToHost();

		}

		private void WebBrowserFormatPortraitCheckbox_Checked(object sender, RoutedEventArgs e)
		{
			if (!(sender is CheckBox))
				return;

			UpdateDimensionsAndSendToHost();
		}

		private void WebBrowserFormat_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!(sender is TextBox))
				return;

			// Moving focus between the width and height boxes does not apply a half-edited size;
			// the update runs once focus leaves both.
			if (WebBrowserFormatWidth.IsFocused || WebBrowserFormatHeight.IsFocused)
				return;

			UpdateDimensionsAndSendToHost();

		}

		// when pressing Enter in the web resolution field
		private void WebBrowserFormat_KeyUp(object sender, KeyEventArgs e)
		{
			// Enter moves focus to the image, ending editing of the field; sizes are applied by
			// WebBrowserFormat_LostFocus once neither box is focused.
			if (e.Key == Key.Enter)
			{
				Keyboard.Focus(WebImage);
			}
		}

	}
}
