/*
 * Shows an about window whose title and credit lines are chosen at load time from localized
 * resources, with the build number read once from application properties into a dependency
 * property default. A product name passed to the constructor picks between two sets of resource
 * keys in OnLoaded. Buttons close the window, copy three application-property lines plus the
 * version text to the clipboard, and swap between the credit stack and an extra scroll. A preview
 * key handler follows two typed key sequences and reveals hidden menu items when either one
 * completes.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using VSE;
using Framework.UI.Localization;
using System.Management;
using Microsoft.Win32;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.WindowedControls;
using Components.UI.Holoset;
using System.Security.AccessControl;
using Framework.UI;

namespace VSE
{
	using Windows = System.Windows;

	/// <summary>
	/// Interaction logic for About_Dialog.xaml
	/// </summary>
	public partial class About_Dialog : Windows.Window
	{
		public static DependencyProperty BuildNumberProperty;
		public string BuildNumber
		{
			get { return (string)GetValue(BuildNumberProperty); }
			set { SetValue(BuildNumberProperty, value); }
		}
		static private string m_VideoCardName;
		Key m_LastMoreKeyPressed = Key.None;
		Key m_LastWhackKeyPressed = Key.None;
		private string m_ProdName;

		/// <summary>
		/// The default is read from Application.Current.Properties once, when the type is first
		/// used, so the "build_number" entry must be set before any dialog is created; later
		/// changes to that entry do not reach the metadata.
		/// </summary>
		static About_Dialog()
		{
			PropertyMetadata metadata = new PropertyMetadata((string)Windows.Application.Current.Properties["build_number"]);
			BuildNumberProperty = DependencyProperty.Register("BuildNumber", typeof(string), typeof(About_Dialog), metadata);
		}

		public About_Dialog(string prodName = "")
		{
			// An empty or missing name leaves m_ProdName null, which OnLoaded treats as the
			// non-Selroto branding.
			if (!string.IsNullOrEmpty(prodName))
				m_ProdName = prodName;
			InitializeComponent();
		}

		void OnLoaded(object sender, RoutedEventArgs e)
		{
			bool isSelroto = false;
			if (!string.IsNullOrEmpty(m_ProdName))
			{
				// The match ignores case, so "verdi" or "VECTAR" also picks the Selroto strings.
				if (string.Compare(m_ProdName, "Verdi", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(m_ProdName, "Vectar", StringComparison.OrdinalIgnoreCase) == 0)
				{
					isSelroto = true;
				}
			}

			// The resource keys differ only by the branding flag; the second credit line and the
			// build number are the same in both cases.
			Credit_Scroll1.Text = LocalizedString.GetStringResource(isSelroto ? "Selroto" : "ZennoNia");
			Window_Label.Text = LocalizedString.GetStringResource(isSelroto ? "AboutSelrotoVirtualSetEditor" : "AboutZennoNiaVirtualSetEditor");
			Credit_Scroll2.Text = LocalizedString.GetStringResource("VirtualSetEditorAdvancedEdition");
			Credit_Scroll2p5.Text = BuildNumber;
			// Only the Selroto branch swaps the third credit line; otherwise the XAML defaults
			// stay.
			if (isSelroto)
			{

				(Credit_Scroll3).Visibility = Visibility.Collapsed;
				(Credit_Scroll3_Viz).Visibility = Visibility.Visible;
			}
			
		}

		private void QuitButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Each application property is appended even if the entry is missing, and appending a null
		/// string adds nothing, so the line breaks are still there. Two newlines separate the three
		/// header lines from the version text: "A", "B", "C" and version "1.0" give
		/// "A\nB\nC\n\n1.0".
		/// </summary>
		private void ClipboardButtonClick(object sender, RoutedEventArgs e)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append((string)Windows.Application.Current.Properties["about01"]);
			stringBuilder.Append('\n');
			stringBuilder.Append((string)Windows.Application.Current.Properties["about02"]);
			stringBuilder.Append('\n');
			stringBuilder.Append((string)Windows.Application.Current.Properties["about03"]);
			stringBuilder.Append('\n');
			stringBuilder.Append('\n');
			stringBuilder.Append(Credit_Scroll_Version.Text);
			Windows.Clipboard.SetText(stringBuilder.ToString());
		}

		/// <summary>
		/// More and Less undo each other. More hides the credit stack (Hidden keeps its layout
		/// space) and collapses its own menu item, and Less restores both.
		/// </summary>
		private void OnMoreClicked(object sender, RoutedEventArgs e)
		{
			More_Scroll.Visibility = System.Windows.Visibility.Visible;
			TheCreditScrollStack.Visibility = System.Windows.Visibility.Hidden;
			MoreMenuItem.Visibility = System.Windows.Visibility.Collapsed;
		}

		private void OnLessClicked(object sender, RoutedEventArgs e)
		{
			More_Scroll.Visibility = System.Windows.Visibility.Hidden;
			TheCreditScrollStack.Visibility = System.Windows.Visibility.Visible;
			MoreMenuItem.Visibility = System.Windows.Visibility.Visible;
		}

		private void OnWhackClicked(object sender, RoutedEventArgs e)
		{
		}

		// catch 'more' craziness
		private void AboutDialog_PreviewKeyDown(object sender, KeyEventArgs e)
		{

			// Each key either moves the sequence on when it is the expected next letter, or
			// restarts it. M always restarts at M, so typing "MMORE" still completes, and any
			// other key resets the state to None. Completing with E shows the egg menu and the
			// More item.
			if (e.Key == Key.M)
				m_LastMoreKeyPressed = Key.M;
			else if (m_LastMoreKeyPressed == Key.M && e.Key == Key.O)
				m_LastMoreKeyPressed = Key.O;
			else if (m_LastMoreKeyPressed == Key.O && e.Key == Key.R)
				m_LastMoreKeyPressed = Key.R;
			else if (m_LastMoreKeyPressed == Key.R && e.Key == Key.E)
			{
				m_LastMoreKeyPressed = Key.E;
				EggMenu.Visibility = System.Windows.Visibility.Visible;
				MoreMenuItem.Visibility = System.Windows.Visibility.Visible;

			}
			else
				m_LastMoreKeyPressed = Key.None;

			// This sequence is tracked separately from the first, so one key press counts toward
			// both. W restarts it and any wrong key resets it. Completing with K shows the egg
			// menu and the Whack item.
			if (e.Key == Key.W)
				m_LastWhackKeyPressed = Key.W;
			else if (m_LastWhackKeyPressed == Key.W && e.Key == Key.H)
				m_LastWhackKeyPressed = Key.H;
			else if (m_LastWhackKeyPressed == Key.H && e.Key == Key.A)
				m_LastWhackKeyPressed = Key.A;
			else if (m_LastWhackKeyPressed == Key.A && e.Key == Key.C)
				m_LastWhackKeyPressed = Key.C;
			else if (m_LastWhackKeyPressed == Key.C && e.Key == Key.K)
			{
				m_LastWhackKeyPressed = Key.K;
				EggMenu.Visibility = System.Windows.Visibility.Visible;
				WhackMenuItem.Visibility = System.Windows.Visibility.Visible;
			}
			else
				m_LastWhackKeyPressed = Key.None;

		}
	}
}
