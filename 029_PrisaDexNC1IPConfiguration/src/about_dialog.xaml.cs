using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using Framework.UI.Admin;

using Components.UI.Styles;
using Framework.UI.Video;

namespace PrisaDex.NC1IPConfiguration
{
	///
	/// Interaction logic for about_dialog.xaml
	///
	public partial class About_Dialog : Window
	{
		private bool _sdiOnly;
		private bool _isProductZennoNia;

		/// <summary>
		/// isProductZennoNia defaults to true, so callers passing only sdi get the ZennoNia licence
		/// notice.
		/// </summary>
		public About_Dialog(bool sdi,bool isProductZennoNia = true)
		{
			_sdiOnly = sdi;
			_isProductZennoNia = isProductZennoNia;

			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			ProductNameText.Text = (string)Application.Current.Properties["about01"];
			VersionText.Text = (string)Application.Current.Properties["about02"];
			// Exactly one licence notice is shown: LicenseText for ZennoNia branding,
			// GalvavikLicenseText otherwise.
			LicenseText.Visibility = _isProductZennoNia ? Visibility.Visible : Visibility.Collapsed;
			GalvavikLicenseText.Visibility = _isProductZennoNia ? Visibility.Collapsed : Visibility.Visible;

			Window_Label.Text = "About " + (string)Application.Current.Properties["product_name"];

			HardwareVersionText.Text = ZennoNiaProductInfo.VersionInfo;
		}

		private void QuitButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void ClipboardButtonClick(object sender, RoutedEventArgs e)
		{
			// Copies only about01 and about02, each ending with a newline, plus one blank line;
			// the hardware version is not included.
			StringBuilder TheSb = new StringBuilder();

			TheSb.Append((string)Application.Current.Properties["about01"]);
			TheSb.Append('\n');
			TheSb.Append((string)Application.Current.Properties["about02"]);
			TheSb.Append('\n');
			TheSb.Append('\n');

			Clipboard.SetText(TheSb.ToString());
		}

		/// <summary>
		/// Not wired to any control in about_dialog.xaml; any exception from building the path or
		/// opening Explorer is swallowed, and nothing happens when the folder is absent.
		/// </summary>
		private void OnLicenseUriClicked(object sender, RoutedEventArgs e)
		{
			try
			{
				// _sdiOnly picks which installed product folder under ProgramFiles\ZennoNia holds
				// the Licenses directory.
				string TheProductName = _sdiOnly ? "ZennoNia NC1 IO" : "NC1IO Studio IP";
				string licensePath = System.Environment.GetEnvironmentVariable("ProgramFiles") + "\\ZennoNia\\" + TheProductName + $"\\Licenses\\";
				if (Directory.Exists(licensePath))
				{
					SystemUtilities.OpenExplorerWindow(licensePath);
				}
			}
			catch
			{ }
		}
	}
}
