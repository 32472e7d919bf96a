/*
 * Dialog that shows, edits and checks a product's serial number and registration code, all held in
 * one shared Registration object. Init fills the boxes from that object. It then chooses the
 * focus, whether Continue is enabled and whether the red border shows. Typing in either box
 * re-enables Continue, and leaving a box writes its text back into the object.
 * ContinueButton_Click writes both values, runs checks in order, and either calls Init again after
 * a message or sets DialogResult true. Dispose releases the Registration object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

using dotnet_ui = Framework.UI;
using dotnet_ControlPanelEnums = Components.UI.Config;
using Microsoft.Win32;
using FrameWork.Versions.Base.CLR;

namespace XD300_Launcher
{
	public partial class RegistrationWindow : Window, IDisposable
	{
		public const string PRODUCT_WILD_CARD = "%PRODUCT%";

		/// <summary>
		/// Init, the read-only properties and the event handlers all read or write this object.
		/// Dispose sets it to null, so any of them used after Dispose would hit a null reference.
		/// </summary>
		private Registration m_Registration = Registration.GetRegistrationObject();
		
		/// <summary>
		/// When false, Window_Closing sets DialogResult true, so closing through Quit or the title
		/// bar still reports success.
		/// </summary>
		private bool m_shutDownWhenFailed = true;

		public RegistrationWindow()
		{
			this.InitializeComponent();

		}
		
		public void SetMaskEnabled(bool MaskEnable)
		{
			if (MaskEnable == true)
				ScreenMask_rect.Visibility = Visibility.Visible;
			else
				ScreenMask_rect.Visibility = Visibility.Hidden;
		}
		public RegistrationWindow(bool shutDownWhenFailed)
		{
			this.InitializeComponent();
			m_shutDownWhenFailed = shutDownWhenFailed;
		}

		private void Init()
		{
			visitString.Text = dotnet_ui.Localization.LocalizedString.GetStringResource("IfYourThreePlayAscii8482IsNotCurrentlyConnectedToTheInternetCommaPleaseVisitColon");

			SerialNumberBox.Text = m_Registration.SerialNumber();
			RegCodeBox.Text = m_Registration.RegistrationCode();
			HardwareIdBox.Text = m_Registration.HardwareId();
			
			// The checks run in this order: registered first, then an invalid product type, then
			// the default. Each branch returns after setting focus and the Continue state.
			if (IsRegistered == true)
			{
				RegCodeBox.IsReadOnly = true;
				ContinueButton.IsEnabled = true;
				RedBorder.Visibility = Visibility.Collapsed;
				ContinueButton.Focus();
				return;
			}

			if (m_Registration.ProductType() == ProductType.Invalid)
			{
				SerialNumberBox.Focus();
				// With an invalid product type, Continue is disabled and the border shown only
				// while the serial box is empty; any typed serial clears that through
				// SerialTextChanged.
				if (String.IsNullOrEmpty(SerialNumberBox.Text))
				{
					ContinueButton.IsEnabled = false;
					RedBorder.Visibility = Visibility.Visible;
					
				}
				else
				{
					ContinueButton.IsEnabled = true;
					RedBorder.Visibility = Visibility.Collapsed;
				}

				return;
			}
			ContinueButton.IsEnabled = true;
			RedBorder.Visibility = Visibility.Collapsed;
			RegCodeBox.Focus();
		}

		private void RegistrationWindowLoaded(object sender, RoutedEventArgs e)
		{
			Init();
		}

		private void WindowMove_DragHandler(object sender, MouseButtonEventArgs e)
		{
			// DragMove is only valid while the left mouse button is held down, so other buttons
			// are ignored.
			if (Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
			{
				DragMove();
			}
		}

		public ProductType Product
		{
			get
			{
				return m_Registration.ProductType();
			}
		}

		public string ProductName
		{
			get
			{
				return m_Registration.ModelNumber();
			}
		}

		public ProductSku Skew
		{
			get
			{
				return m_Registration.ProductSku();
			}
		}

		public bool IsRegistered
		{
			get
			{
				return m_Registration.IsRegistered();
			}
		}

		public bool IsDeveloperMode
		{
			get
			{
				return m_Registration.IsDeveloperMode();
			}
		}

		private void ContinueButton_Click(object sender, RoutedEventArgs e)
		{
			// Both values are stored before the checks below, because every check reads state that
			// the Registration object works out from them.
			m_Registration.SetSerialNumber(SerialNumberBox.Text.ToLower());
			m_Registration.SetRegistrationCode(RegCodeBox.Text);

			//hack to cover hardware error
			if (m_Registration.ZennoNiaHardwareType() == FrameWork.Versions.Base.CLR.ZennoNiaHardwareType.FailedEasyCap)
			{
				MessageBox.Show("Your hardware does not seem to be functioning properly. Please contact ZennoNia technical support.");
				Init();
				return;
			}

			//check valid types
			if (m_Registration.ModelNumber() != "3PXD4800" &&
				m_Registration.ModelNumber() != "3PXD440" &&
				m_Registration.ModelNumber() != "3PXD440HDMI" &&
				m_Registration.ModelNumber() != "3P1")
			{
				m_Registration.NukeRegistration();
				MessageBox.Show("Serial Number Invalid.");
				m_Registration.RefetchRegistration(ProductCategory.Replay);
				Init();
				return;
			}
			//check for invalid serial
			if (m_Registration.ProductType() == ProductType.Invalid)
			{
				MessageBox.Show("Serial Number Invalid.");
				Init();
				return;
			}

			if (m_Registration.ComputerPlatform() == ComputerPlatform.PhysicalLLoydStatic)
			{
				MessageBox.Show("Your computer configuration is not configured correctly for this version of 3Play. Please refer to the quickstart guide and check that your monitor is connected to the correct ports on the system.");
				Init();
				return;
			}
			
			//check to see if registration key is wrong
			if (!m_Registration.IsRegistered() && !string.IsNullOrEmpty(RegCodeBox.Text))
			{
				MessageBox.Show("Registration Key Invalid.");
				Init();
				return;
			}

			//if not registered yell warning
			if (!m_Registration.IsRegistered())
			{
				MessageBox.Show("A watermark will be displayed on output.  Once your product has been registered this will be permanently removed.");
				// An unregistered product is still accepted after the warning is shown.
				base.DialogResult = true;
				return;
			}

			base.DialogResult = true;
		}

		/// <summary>
		/// Opens the registration web page for this serial number and this machine's hardware id
		/// (MainWindow.REGISTRATION_URL).
		/// </summary>
		private void RegWebsiteButton_Click(object sender, RoutedEventArgs e)
		{
			// The serial and hardware id fill the format placeholders {0} and {1}. UseShellExecute
			// lets the shell open the resulting address.
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
				string.Format(MainWindow.REGISTRATION_URL, SerialNumberBox.Text, HardwareIdBox.Text)) { UseShellExecute = true });
		}

		private void QuitButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void RegCodeBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			ContinueButton.IsEnabled = true;
			RedBorder.Visibility = Visibility.Collapsed;
		}

		private void SerialTextChanged(object sender, TextChangedEventArgs e)
		{
			ContinueButton.IsEnabled = true;
			RedBorder.Visibility = Visibility.Collapsed;
		}

		private void SerialLostFocus(object sender, RoutedEventArgs e)
		{
			m_Registration.SetSerialNumber(SerialNumberBox.Text.ToLower());
		}

		private void RegLostFocus(object sender, RoutedEventArgs e)
		{
			m_Registration.SetRegistrationCode(RegCodeBox.Text.ToLower());
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			if (!m_shutDownWhenFailed)
			{
				base.DialogResult = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		private bool _Disposed = false;
		
		protected virtual void Dispose(bool disposing)
		{
			// The flag makes a second call do nothing. The Registration object is released only on
			// the explicit path, not from a finalizer.
			if (!_Disposed)
			{
				if (disposing)
					if (m_Registration != null)
					{
						m_Registration.Dispose();
						m_Registration = null;
					}
				_Disposed = true;
			}
		}
	} 
}
