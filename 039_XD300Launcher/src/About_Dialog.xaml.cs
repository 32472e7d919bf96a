/*
 * Backs an About window. The build number is a dependency property whose default comes from the
 * application properties bag. The load handler fills in the credit text and runs an external
 * version program to show its output, and a button copies that text to the clipboard. Typing the
 * letters of two words in order reveals hidden menu items, and the menu handlers swap between the
 * credit and "More" panels.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Framework.UI.Localization;



namespace XD300_Launcher
{
	/// <summary>
	/// Interaction logic for About_Dialog.xaml
	/// </summary>
	public partial class About_Dialog : System.Windows.Window
	{
		/// <summary>
		/// If no file exists at this path, the version text is left as the XAML set it.
		/// </summary>
		public const String VERSION_EXE_PATH = "C:/Program Files/ZennoNia/ZennoNia 3Play/Drivers/HDBins/Version.exe";

		public static DependencyProperty BuildNumberProperty;

		/// <summary>
		/// Each field holds the last letter matched so far in its word, or Key.None when no match
		/// is in progress.
		/// </summary>
		Key		m_LastMoreKeyPressed;
		Key		m_LastWhackKeyPressed;

		public String BuildNumber
		{
			get { return (String)GetValue(BuildNumberProperty); }
			set { SetValue(BuildNumberProperty, value); }
		}

		/// <summary>
		/// The default is read once, when the type is first used, so a "build_number" value set
		/// later is not picked up; a missing entry gives a null default.
		/// </summary>
		static About_Dialog()
		{
			PropertyMetadata	metadata;

			metadata = new PropertyMetadata((String)Application.Current.Properties["build_number"]);

			BuildNumberProperty = DependencyProperty.Register("BuildNumber", typeof(String), typeof(About_Dialog), metadata);
		}

		public About_Dialog()
		{
			InitializeComponent();
		}

		void OnLoaded(object sender, RoutedEventArgs e)
		{
			Credit_Scroll1.Text = (String)Application.Current.Properties["about01"];
			Credit_Scroll2.Text = (String)Application.Current.Properties["about02"];

			if (File.Exists(VERSION_EXE_PATH))
			{
				try
				{
					Process process = new Process();
					process.StartInfo.FileName = VERSION_EXE_PATH;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

					process.Start();

					// Reading all the output before WaitForExit keeps the child from blocking on a
					// full output pipe while this thread waits for it.
					string output = process.StandardOutput.ReadToEnd();

					process.WaitForExit();

					Credit_Scroll_Version.Text = "Hardware Version\n" + output;
				}
				catch (IOException)
				{
					// Only IOException and Win32Exception fall back to the localized text; other
					// exceptions propagate out of the Loaded handler.
					Credit_Scroll_Version.Text = LocalizedString.GetStringResource("HardwareVersionUnknown");
				}
				catch (Win32Exception)
				{
					Credit_Scroll_Version.Text = LocalizedString.GetStringResource("HardwareVersionUnknown");
				}
			}
		}

		private void QuitButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Also copies "about03", which the load handler does not display, then a blank line and
		/// the version text as currently shown.
		/// </summary>
		private void ClipboardButtonClick(object sender, RoutedEventArgs e)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append((String)Application.Current.Properties["about01"]);
			sb.Append('\n');
			sb.Append((String)Application.Current.Properties["about02"]);
			sb.Append('\n');
			sb.Append((String)Application.Current.Properties["about03"]);
			sb.Append('\n');
			sb.Append('\n');
			sb.Append(Credit_Scroll_Version.Text);

			Clipboard.SetText(sb.ToString());
		}

		/// <summary>
		/// OnLessClicked reverses all three visibility changes.
		/// </summary>
		private void OnMoreClicked(object sender, RoutedEventArgs e)
		{
			More_Scroll.Visibility = Visibility.Visible;
			TheCreditScrollStack.Visibility = Visibility.Hidden;
			MoreMenuItem.Visibility = Visibility.Collapsed;
		}

		private void OnLessClicked(object sender, RoutedEventArgs e)
		{
			More_Scroll.Visibility = Visibility.Hidden;
			TheCreditScrollStack.Visibility = Visibility.Visible;
			MoreMenuItem.Visibility = Visibility.Visible;
		}

		private void OnWhackClicked(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// Both words are checked on every key. A key that does not continue a word resets it, but
		/// M or W restarts it, so M, O, M, O, R, E still completes "More".
		/// </summary>
		private void AboutDialog_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			//
			//	Easter egg, "More".
			//

			if (e.Key == Key.M)
				m_LastMoreKeyPressed = Key.M;
			else if ((m_LastMoreKeyPressed == Key.M) && (e.Key == Key.O))
				m_LastMoreKeyPressed = Key.O;
			else if ((m_LastMoreKeyPressed == Key.O) && (e.Key == Key.R))
				m_LastMoreKeyPressed = Key.R;
			else if ((m_LastMoreKeyPressed == Key.R) && (e.Key == Key.E))
			{
				m_LastMoreKeyPressed = Key.E;
				EggMenu.Visibility = Visibility.Visible;
				MoreMenuItem.Visibility = Visibility.Visible;
			}
			else
				m_LastMoreKeyPressed = Key.None;

			//
			//	Easter egg, "Whack".
			//

			if (e.Key == Key.W)
				m_LastWhackKeyPressed = Key.W;
			else if ((m_LastWhackKeyPressed == Key.W) && (e.Key == Key.H))
				m_LastWhackKeyPressed = Key.H;
			else if ((m_LastWhackKeyPressed == Key.H) && (e.Key == Key.A))
				m_LastWhackKeyPressed = Key.A;
			else if ((m_LastWhackKeyPressed == Key.A) && (e.Key == Key.C))
				m_LastWhackKeyPressed = Key.C;
			else if ((m_LastWhackKeyPressed == Key.C) && (e.Key == Key.K))
			{
				m_LastWhackKeyPressed = Key.K;
				EggMenu.Visibility = Visibility.Visible;
				WhackMenuItem.Visibility = Visibility.Visible;
			}
			else
				m_LastWhackKeyPressed = Key.None;
		}
	}
}
