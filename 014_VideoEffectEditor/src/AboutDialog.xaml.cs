/*
 * Shows an about window in one of two variants, chosen by a flag passed to the constructor and
 * stored for later. The constructor uses the flag to set the title, and the load handler uses it
 * to pick the product-name text and which credit element to show. A copy button puts
 * application-supplied about text plus the version text on the clipboard.
 */
using Framework.UI.Localization;
using System.Text;
using System.Windows;

namespace Video_Effect_Editor
{
	/// <summary>
	/// Interaction logic for About_Dialog.xaml
	/// </summary>
	public partial class About_Dialog : Window
	{
		private bool _isProductZennoNia;

		/// <summary>
		/// The default is read from application properties once, when the type is first
		/// initialized, so every dialog gets that value unless BuildNumber is set.
		/// </summary>
		public static DependencyProperty BuildNumberProperty =
			DependencyProperty.Register("BuildNumber", typeof(string), typeof(About_Dialog),
			new PropertyMetadata((string)Application.Current.Properties["build_number"]));
		public string BuildNumber
		{
			get { return (string)GetValue(BuildNumberProperty); }
			set { SetValue(BuildNumberProperty, value); }
		}

		/// <summary>
		/// isProductZennoNia picks the variant; true keeps the XAML title and shows the
		/// advanced-edition name and Credit_Scroll3.
		/// </summary>
		public About_Dialog(bool isProductZennoNia = true)
		{
			_isProductZennoNia = isProductZennoNia;
			InitializeComponent();
			// Runs after InitializeComponent so the XAML title cannot overwrite this one.
			if (!_isProductZennoNia)
			{
				this.Title = "Animation Store Creator";
			}
		}
		void OnLoaded(object sender, RoutedEventArgs e)
		{
			if(_isProductZennoNia)
			{
				Credit_Scroll2.Text = LocalizedString.GetStringResource("AnimationStoreCreatorAdvancedEdition");
			}
			else
			{
				Credit_Scroll2.Text = LocalizedString.GetStringResource("AnimationStoreCreator");
			}
			Credit_Scroll2p5.Text = BuildNumber;
			// These two settings are complementary: exactly one of Credit_Scroll3 and
			// Credit_Scroll3_Viz is visible.
			Credit_Scroll3.Visibility = _isProductZennoNia ? Visibility.Visible : Visibility.Collapsed;
			Credit_Scroll3_Viz.Visibility = _isProductZennoNia ? Visibility.Collapsed : Visibility.Visible;
			
		}
		private void QuitButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void ClipboardButtonClick(object sender, RoutedEventArgs e)
		{
			// Builds the three about lines joined by newlines, then a blank line, then the version
			// text; a missing property entry appends nothing.
			StringBuilder sb = new StringBuilder();
			sb.Append((string)Application.Current.Properties["about01"]);
			sb.Append('\n');
			sb.Append((string)Application.Current.Properties["about02"]);
			sb.Append('\n');
			sb.Append((string)Application.Current.Properties["about03"]);

			sb.Append('\n');
			sb.Append('\n');
			sb.Append(this.Credit_Scroll_Version.Text);

			Clipboard.SetText(sb.ToString());
		}

		void OnMoreClicked(object sender, RoutedEventArgs e)
		{
		}
		void OnLessClicked(object sender, RoutedEventArgs e)
		{
		}
		void OnWhackClicked(object sender, RoutedEventArgs e)
		{
		}

		static string m_VideoCardName;

		private void AboutDialog_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{

		}
	}
}
