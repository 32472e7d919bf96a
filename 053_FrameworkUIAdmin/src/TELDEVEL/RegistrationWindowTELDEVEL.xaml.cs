/*
 * Drives a multi-step WPF product registration dialog: welcome, serial entry, EULA, customer
 * details and activation code, plus a skip-registration branch and a EULA-only branch.
 * CurrentRegistrationStep is the shared state. The Next, Previous and Done handlers move it, and
 * UpdateUI redraws grids, progress bars and button bindings for the new step. Serials are first
 * checked by shape, then sent through the licence controller, whose cached reply codes (such as
 * 201, 202 and 301) decide between restoring licences, activating directly or collecting details.
 * Legacy 15-character serials use a separate form and register through the legacy registration
 * context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Framework.Licensing;
using Framework.Licensing.Data;
using Framework.Licensing.TELDEVEL.LicensingApi;
using Framework.Licensing.TELDEVEL.MarketingAPI;
using Framework.UI.Admin.LegacyRegistration;
using static Framework.UI.Admin.LegacyRegistration.Context;
using static Framework.UI.Admin.LegacyRegistration.Utils;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using LicenseException = Framework.Licensing.Data.LicenseException;
using WindowState = System.Windows.WindowState;
using WpfApplication = System.Windows.Application;
namespace Framework.UI.Admin.TELDEVEL
{
	/// <summary>
	/// Interaction logic for RegistrationWindowTELDEVEL.xaml
	/// </summary>
	public partial class RegistrationWindowTELDEVEL : Window, IDisposable, INotifyPropertyChanged
	{
		#region Members

		/// <summary>
		/// Current serial shape. IsValidTeldevelSerial pairs this part count with
		/// TELDEVEL_TICKET_LENGTH, and Split('-') on a well-formed serial yields exactly this many
		/// parts.
		/// </summary>
		const int TELDEVEL_TICKET_COUNT                = 6;              //Serial consists of 6 tickets
		/// <summary>
		/// 6*5 + 5 = 35 characters. Only the total length and the part count are checked, so uneven
		/// group lengths that still add up to 35 with six parts also pass.
		/// </summary>
		const int TELDEVEL_TICKET_LENGTH               = 6*5+1*5;        //Serial consists of 6 tickets à 5 digits + 5 separator digits (-)
		const int TELDEVEL_TICKET_COUNT_OLD            = 5;              //Serial consists of 5 tickets (1 activation + 4 optional additional licences
		/// <summary>
		/// 5*5 + 4 = 29 characters. The old and new shapes differ in both length and part count, so
		/// one string cannot match both.
		/// </summary>
		const int TELDEVEL_TICKET_LENGTH_OLD           = 5*5+1*4;        //Serial consists of 5 tickets à 5 digits + 4 separator digits (-)
		/// <summary>
		/// Licence controller supplied by the caller. Every server call, reply cache, error code
		/// and the watermark flag goes through it.
		/// </summary>
		GalvavikLicCntlr m_galvavikLicCntlr;
		/// <summary>
		/// Set once in the constructor when the controller exposes a legacy registration context.
		/// It gates acceptance of 15-character serials and the EULA-only branch.
		/// </summary>
		bool   m_useLegacyRegistration			= false;
		/// <summary>
		/// True while the accepted serial is a legacy one. It picks the legacy details grid, shows
		/// Done instead of Next on the details step and sends RunActivationSquence down the legacy
		/// registration path. UpdateUI clears it on Welcome and EnterRegistration.
		/// </summary>
		bool   m_usedZennoNiaSerial				= false;
		bool   m_activationStepVisible          = false;    //Flag if we should show the step3 of registration form, the form where we ask for the confirmation code
		/// <summary>
		/// Makes Next two-phase on the serial step: the first Next submits the serial and sets this
		/// flag, and the next Next moves on to the EULA. Any edit of the serial text clears it, so
		/// the new text is submitted again.
		/// </summary>
		bool   m_serialSubmittedSuccessfully    = false;    //Flag indicating if serial has already been submited
		#endregion

		#region IDisposable & INPC Members
		bool              _Disposed                       = false;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the property name when a setter calls this without arguments,
		/// as ShowActivationStep and defaultWindowHeight do.
		/// </summary>
		protected void NotifyPropertyChanged([CallerMemberName] string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
		#endregion
		RegistrationStep m_registrationStep = RegistrationStep.Welcome;
		/// <summary>
		/// Current wizard step. The setter notifies only on an actual change, then refreshes the
		/// three button-visibility properties because each of them is computed from the step.
		/// </summary>
		public RegistrationStep CurrentRegistrationStep
		{
			get { return m_registrationStep; }
			set
			{
				if (m_registrationStep != value)
				{
					m_registrationStep = value;
					NotifyPropertyChanged("CurrentRegistrationStep");
					NotifyNextDoneExitButtons();
				}
			}
		}

		/// <summary>
		/// Read-only view of the constructor's legacy-context check.
		/// </summary>
		public bool UseLegacyRegistration
		{
			get { return m_useLegacyRegistration; }
		}

		/// <summary>
		/// Whether the activation-code step is offered. It is set true when no confirmation token
		/// is known, false when one is, and forced true on entering EnterActivationCode. It
		/// notifies on every set, even when the value is unchanged.
		/// </summary>
		public bool ShowActivationStep
		{
			get { return m_activationStepVisible; }
			set
			{
				m_activationStepVisible = value;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Next shows on Welcome, SkipRegistration and EnterRegistration. On AgreeEULA it shows
		/// only once the EULA box is ticked, and on EnterDetails only for a non-legacy serial with
		/// no confirmation token. Example: on EnterDetails with a token already returned by the
		/// server, Next collapses and DoneBtnVisibility shows Done instead.
		/// </summary>
		public Visibility NextBtnVisibility
		{
			get
			{
				if (CurrentRegistrationStep == RegistrationStep.Welcome
					|| CurrentRegistrationStep == RegistrationStep.SkipRegistration
					|| CurrentRegistrationStep == RegistrationStep.EnterRegistration
					|| (CurrentRegistrationStep == RegistrationStep.AgreeEULA && (bool)EULACheckBox.IsChecked)
					|| (CurrentRegistrationStep == RegistrationStep.EnterDetails && string.IsNullOrEmpty(CollectedData.ConfirmationToken) && !m_usedZennoNiaSerial))
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Exit shows only on one of the two EULA steps while the box is unticked. Example: on
		/// AgreeEULA unticked, the first clause is false, the conjunction fails and Visible is
		/// returned. On every other step both clauses are true, so Exit collapses.
		/// </summary>
		public Visibility ExitBtnVisibility
		{
			get
			{
				if ((CurrentRegistrationStep != RegistrationStep.AgreeEULA || (bool) EULACheckBox.IsChecked)
					&& (CurrentRegistrationStep != RegistrationStep.AgreeEULASkipRegistration || (bool)EULACheckBox.IsChecked))
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// On the details step Done is the mirror of Next: it shows when a token is present or a
		/// legacy serial is in use. It always shows on the activation-code step, and on the
		/// skip-branch EULA step only when the box is ticked.
		/// </summary>
		public Visibility DoneBtnVisibility
		{
			get
			{
				if ((CurrentRegistrationStep == RegistrationStep.EnterDetails && (!string.IsNullOrEmpty(CollectedData.ConfirmationToken) || m_usedZennoNiaSerial)) 
					|| CurrentRegistrationStep == RegistrationStep.EnterActivationCode
					|| CurrentRegistrationStep == RegistrationStep.AgreeEULASkipRegistration && (bool)EULACheckBox.IsChecked)
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The signature matches RoutedEventHandler, so the method can be attached directly to the
		/// EULA checkbox's Checked and Unchecked events. Both parameters have defaults, so it can
		/// also be called with no arguments.
		/// </summary>
		private void NotifyNextDoneExitButtons(object sender=null ,RoutedEventArgs e = null)
		{

			NotifyPropertyChanged("NextBtnVisibility");
			NotifyPropertyChanged("ExitBtnVisibility");
			NotifyPropertyChanged("DoneBtnVisibility");
		}

		/// <summary>
		/// Holds the serial key, confirmation token and customer fields for the new registration
		/// path. SubmitUserDataAsync also writes server-side field errors here.
		/// </summary>
		public UserData CollectedData { get; set; } = new UserData();

		/// <summary>
		/// Licences passed to RegisterWithSerialAsync. It is reset to an empty list each time the
		/// serial step is shown.
		/// </summary>
		private List<LicenseData> m_selectedLicenses = new List<LicenseData>();

		/// <summary>
		/// Preferred height in device-independent units. Update_Window_Height goes below it only
		/// when the screen is shorter.
		/// </summary>
		private double m_defaultWindowHeight = 836;
		public double defaultWindowHeight
		{
			get { return m_defaultWindowHeight; }
			set
			{
				m_defaultWindowHeight = (double)value;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Prefix strings. The constructor appends a suffix to one of them for specific Connect
		/// product types.
		/// </summary>
		private String _nc2ioPrefix = "NC2IO";

		private String _tetraPrefix = "TETRA";

		#region boot-up
		/// <summary>
		/// Builds the dialog in this order: legacy flag, DataContext, XAML, size, display hook,
		/// EULA source, starting step, logo, EULA text, event wiring, focus, first UpdateUI and,
		/// last, an optional caller-supplied error. errorTitle and errorText let the caller open
		/// the dialog with an error already on screen.
		/// </summary>
		public RegistrationWindowTELDEVEL(GalvavikLicCntlr galvavikLicCntlrArg, string errorTitle = null, string errorText = null, Uri eulaUriArg = null)
		{
			m_galvavikLicCntlr = galvavikLicCntlrArg;
			// A non-null legacy context is the only switch for legacy behaviour. IsEULAOnly is
			// queried on it again wherever that distinction matters.
			m_useLegacyRegistration = (m_galvavikLicCntlr.GetLegacyRegistrationContext() != null);		

			// DataContext is set before InitializeComponent, so bindings to this window's
			// properties resolve as soon as the XAML loads.
			DataContext = this;
			InitializeComponent();
			// Runs after InitializeComponent because it sets MinHeight, MaxHeight and Height on
			// the loaded window.
			Update_Window_Height();
			Framework.UI.Graphics.DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

			// Falls back to the embedded RTF resource when the caller gives no EULA URI.
			Uri eulaUri = (eulaUriArg != null) ? eulaUriArg : new Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/Licenses/", "SELROTO Hardware-Software EULA.rtf"));
			
			// EULA-only legacy contexts skip the welcome and serial steps and start on the
			// skip-branch EULA step.
			if (m_useLegacyRegistration && m_galvavikLicCntlr.GetLegacyRegistrationContext().IsEULAOnly())
			{
				CurrentRegistrationStep = RegistrationStep.AgreeEULASkipRegistration;
			}

			// The BitmapImage is configured between BeginInit and EndInit, so the switch must set
			// UriSource before EndInit runs. The single image is then shared by three title
			// elements.
			BitmapImage logoImage = new BitmapImage();									
			logoImage.BeginInit();  
			// Set the URI of the image  
			switch (m_galvavikLicCntlr.ProductConfig.Category)
			{							
				case FrameWork.Versions.Base.CLR.ProductCategory.IxteZo:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory._3Play:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "3Play_Logo_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.ViewpointOTR:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.Galvavik:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.OliveRadiant:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.IxteZoTool:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.GalvavikWeb:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.Studio:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				// Connect products choose the logo by ProductType rather than by category. These
				// checks are independent ifs, and two of them also extend a prefix string.
				case FrameWork.Versions.Base.CLR.ProductCategory.Connect:
					if (m_galvavikLicCntlr.ProductConfig.ProductType == FrameWork.Versions.Base.CLR.ProductType.ConnectTetraOHF)
					{
						logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "NC1IO_Logo_White_Text.png"), UriKind.RelativeOrAbsolute);
					}
					if (m_galvavikLicCntlr.ProductConfig.ProductType == FrameWork.Versions.Base.CLR.ProductType.NC2IOTest)
					{
						_nc2ioPrefix += "LOGISTICSAUDIOVIDEOTEST";
						logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "NC2IO_Logo_White_Text.png"), UriKind.RelativeOrAbsolute);
					}
					if (m_galvavikLicCntlr.ProductConfig.ProductType == FrameWork.Versions.Base.CLR.ProductType.ConnectTetraOHFIP)
					{
						logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "NC1IOIP_Logo_White_Text.png"), UriKind.RelativeOrAbsolute);
					}
					if (m_galvavikLicCntlr.ProductConfig.ProductType == FrameWork.Versions.Base.CLR.ProductType.ConnectTetra3OHF)
					{
						_tetraPrefix += "LOGISTICSAUDIOVIDEOTEST";
						logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "LorraVel_Tetra_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					}
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.GalvavikSponsor:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				case FrameWork.Versions.Base.CLR.ProductCategory.SurfaceTool:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;
				default:
					logoImage.UriSource = new System.Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/TELDEVEL/Images/", "IxteZo_Logo_Color_White_Text.png"), UriKind.RelativeOrAbsolute);
					break;

			}

			logoImage.EndInit();

			ProductLogoSmallTitle.Source = logoImage;
			ProductLogoSkipTitle.Source = logoImage;
			ProductLogoWelcomeTitle.Source = logoImage;

			// The null-conditional leaves eulaStream null if no resource info comes back.
			Stream eulaStream = WpfApplication.GetResourceStream(eulaUri)?.Stream;

			// Any load failure tells the user the agreement is missing and closes the dialog with
			// a false result, so registration does not go ahead without a displayed EULA.
			try
			{
				EULAText.Selection.Load(eulaStream, DataFormats.Rtf);
			}
			catch
			{
				MessageBox.Show("Can't find User Agreement");
				DialogResult = false;
				Close();
			}

			//Keep track of  'I agree with EULA' checkbox value for enabling "Next" button
			EULACheckBox.Checked += NotifyNextDoneExitButtons;
			EULACheckBox.Unchecked += NotifyNextDoneExitButtons;

			// Next on the details step depends on ConfirmationToken, so its visibility is
			// refreshed whenever the token changes. This includes the moment UpdateUI clears the
			// token.
			CollectedData.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName.Equals("ConfirmationToken"))
				{
					NotifyPropertyChanged("NextBtnVisibility");
				}
			};

			// Setting Topmost to false and then true re-applies topmost placement, so the
			// activated window comes to the front.
			Activate();
			Topmost = false;
			Topmost = true;
			Focus();

			// Applies the starting step's layout: Welcome, or AgreeEULASkipRegistration for
			// EULA-only legacy contexts.
			UpdateUI();

			// Either value alone is enough to show the error banner at error level.
			if (!string.IsNullOrEmpty(errorTitle) || !string.IsNullOrEmpty(errorText))
			{
				this.ErrorControl.ErrorTitleText = errorTitle;
				this.ErrorControl.ErrorMessageText = errorText;
				this.ErrorControl.ErrorLevel = Errors.error;
				this.ErrorControl.Visibility = Visibility.Visible;				
			}
		}

		/// <summary>
		/// Shows "Error: &lt;code&gt;" under a contact-support title. It does nothing for an empty
		/// code or when an error-level message is already visible, so an earlier error is not
		/// overwritten.
		/// </summary>
		public void DisplayUniqueErrorCodeMsg(string errorCode)
		{
			if(this.ErrorControl.Visibility == Visibility.Visible && this.ErrorControl.ErrorLevel == Errors.error)
				return;

			if(string.IsNullOrEmpty(errorCode))
				return;

			this.ErrorControl.ErrorLevel = Errors.error;
			this.ErrorControl.ErrorTitleText = Strings.PleaseContactCustomerSupport;
			this.ErrorControl.ErrorMessageText = Strings.Error + ": " + errorCode;
			this.ErrorControl.Visibility = Visibility.Visible;
			this.ErrorControl.Cursor = Cursors.Arrow;
		}
		#endregion
		#region IDisposable & INPC Methods		
		/// <summary>
		/// Standard dispose pattern. Dispose(bool) only records that disposal happened and releases
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(Boolean disposing)
		{
			if (!_Disposed)
			{
				_Disposed = true;
			}
		}
		#endregion

		#region EventListners

		/// <summary>
		/// Dragging anywhere on the window with the left button moves it. Keyboard focus is cleared
		/// first, so a focused text box loses focus before the drag.
		/// </summary>
		private void WindowMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (Mouse.LeftButton == MouseButtonState.Pressed)
			{
				System.Windows.Input.Keyboard.ClearFocus();
				DragMove();
			}
		}


		/// <summary>
		/// A legacy serial is exactly 15 characters with no dash, so it never matches either TELDEVEL
		/// format.
		/// </summary>
		private static bool IsValidLegacySerial(string serial)
		{
			return (string.IsNullOrEmpty( serial ) == false &&
					serial.Length == 15 &&
					serial.Contains( '-' ) == false);
		}

		/// <summary>
		/// True for the current 35-character, six-part shape or the old 29-character, five-part
		/// shape. Example: "11111-22222-33333-44444-55555" has 29 characters and five parts, so it
		/// passes as old-style.
		/// </summary>
		private static bool IsValidTeldevelSerial(string serial)
		{
			return (string.IsNullOrEmpty(serial) == false &&
				(
					(serial.Length==TELDEVEL_TICKET_LENGTH && serial.Split('-').Length == TELDEVEL_TICKET_COUNT) || 
					(serial.Length == TELDEVEL_TICKET_LENGTH_OLD && serial.Split('-').Length == TELDEVEL_TICKET_COUNT_OLD)
				));
		}
		
		/// <summary>
		/// Field codes that come back in each error entry of a failed submit-customer reply.
		/// SubmitUserDataAsync maps a code to the matching CollectedData error. A code missing from
		/// this enum becomes OtherError; for example, 650 is not defined here and matches no case.
		/// </summary>
		private enum BIMServerErrorCodes {
			CompanySize = 611,
			CompanyName = 612,
			CompanyIndustry = 613,
			CompanyTypeOfProduction = 614 ,
			CustomerFirstName = 615,
			CustomerLastName = 616, 
			CustomerEmail = 617,
			CustomerPhone = 618,
			UserCity = 619,
			UserPostalCode = 620,
			userStateRegion = 621,		
			UserCountryISOCode = 622,
			IsUserReseler = 623,
			IsMarketingOptIn = 624,
			IsEULA = 625,
			IsTOC = 626,
			OtherError = 660
		};
		
		/// <summary>
		/// Accepts either shape whether or not a legacy context exists. The text-change and Next
		/// handlers apply the legacy-context condition themselves.
		/// </summary>
		private static bool IsValidSerial(string serial)
		{
			return (IsValidLegacySerial(serial) || IsValidTeldevelSerial(serial));
		}

		/// <summary>
		/// Shared wrapper for every Next press. It hides messages, shows a wait cursor, disables
		/// navigation and runs NextButtonClickHandler, then restores the buttons for whatever step
		/// the handler left. async void is the event-handler form, so exceptions not caught inside
		/// the handler surface on the dispatcher.
		/// </summary>
		private async void NextButton_Click(object sender, RoutedEventArgs e)
		{
			ErrorControl.Visibility = Visibility.Hidden;
			Mouse.OverrideCursor = Cursors.Wait;
			PreviousButton.IsEnabled = false;
			// Clearing the binding first makes the local false value stick for the duration of the
			// request. The binding is restored afterwards if the step is still AgreeEULA.
			BindingOperations.ClearBinding(NextButton, IsEnabledProperty);
			NextButton.IsEnabled = false;
			RegistrationSuccessMessage.Visibility = Visibility.Hidden;
			RegistrationErrorMessage.Visibility = Visibility.Hidden;
			RegistrationNumberFormTextBox.IsError = false;

			if (RegistrationNumberFormTextBox.IsVisible)
			{
				RegistrationNumberFormTextBox.IsBusy = true;
			}

			// If the request takes longer than 10 seconds and no other message is showing, a
			// "please wait" warning appears. The tick stops the timer, so it fires at most once,
			// and it is also stopped after the request.
			DispatcherTimer timer = new DispatcherTimer();
			timer.Interval = TimeSpan.FromSeconds(10);
			timer.Tick += (a, c) =>
			{
				if (ErrorControl.Visibility != Visibility.Visible)
				{
					ErrorControl.ErrorLevel = Errors.warning;
					ErrorControl.ErrorTitleText = Strings.PleaseWaitEllipsis;
					ErrorControl.ErrorMessageText = Strings.YourRequestIsBeingProcessed;
					ErrorControl.Visibility = Visibility.Visible;
					ErrorControl.Cursor = Cursors.Arrow;
				}
				timer.Stop();
			};
			timer.Start();

			e.Handled = true;
			// Dispatcher.Invoke runs the handler on the UI thread up to its first await and
			// returns its Task. Awaiting that Task means the code below runs only after the step
			// logic has finished.
			await Dispatcher.Invoke(NextButtonClickHandler);

			Mouse.OverrideCursor = null;
			PreviousButton.IsEnabled = true;

			// Button state follows the step the handler ended on. On AgreeEULA it is bound to the
			// EULA checkbox; on the serial step it is enabled only when a serial was stored in
			// CollectedData; on any other step it is enabled.
			if (CurrentRegistrationStep == RegistrationStep.AgreeEULA)
			{
				Binding binding = new Binding("IsChecked");                   
				binding.Source = EULACheckBox;
				binding.Mode = BindingMode.OneWay;
				NextButton.SetBinding(IsEnabledProperty, binding);
			}
			else if (CurrentRegistrationStep == RegistrationStep.EnterRegistration)
			{
				NextButton.IsEnabled = !string.IsNullOrEmpty(CollectedData.SerialKey);
			}
			else
			{
				NextButton.IsEnabled = true;
			}

			if (RegistrationNumberFormTextBox.IsVisible)
			{
				RegistrationNumberFormTextBox.IsBusy = false;
			}

			timer.Stop();
			// Only the timer's own warning is removed, recognised by its title. Real errors raised
			// during the request stay visible.
			if (ErrorControl.Visibility == Visibility.Visible && ErrorControl.ErrorTitleText != null && ErrorControl.ErrorTitleText.Equals(Strings.PleaseWaitEllipsis))
			{
				ErrorControl.Visibility = Visibility.Hidden;
			}

		}
		/// <summary>
		/// Handles the click of the next button
		/// </summary>
		async Task NextButtonClickHandler()
		{
			// Step logic behind Next. Each case either advances CurrentRegistrationStep and calls
			// UpdateUI, or leaves the step unchanged and shows an error; in that case
			// NextButton_Click just re-enables the buttons.
			switch (CurrentRegistrationStep)
			{
				case RegistrationStep.Welcome:
					// EULA-only legacy contexts bypass the serial step.
					if (UseLegacyRegistration && m_galvavikLicCntlr.GetLegacyRegistrationContext().IsEULAOnly())
					{
						CurrentRegistrationStep = RegistrationStep.AgreeEULASkipRegistration;
					}
					else
					{
						CurrentRegistrationStep = RegistrationStep.EnterRegistration;
					}
					UpdateUI();
					break;

				case RegistrationStep.EnterRegistration:
					string inputSerial = RegistrationNumberFormTextBox.Text;

					if (!string.IsNullOrEmpty(inputSerial))
					{
						//Removes chars that aren't alphanumeric or dash (since teldevel codes need dash)
						inputSerial = Regex.Replace(inputSerial , @"(?![a-zA-Z0-9-]).", "");
					}
					else
					{
						// An empty field shows a field error. inputSerial stays empty, so the rest
						// of this case is skipped.
						RegistrationNumberFormTextBox.ErrorText = Strings.RegistrationNumberFieldCantBeEmpty;
						RegistrationNumberFormTextBox.IsError = true;
					}

					if (!string.IsNullOrEmpty(inputSerial)) //Valid serial
					{ // If useLegacyRegistration is true and the serial is valid, we got a legacy key, so jump to next step where we check for submited data.
						// A 15-character serial with no dash counts as legacy only when a legacy
						// context exists. Otherwise it falls through to the TELDEVEL check and is
						// rejected as invalid.
						if (IsValidLegacySerial(inputSerial) && m_useLegacyRegistration)
						{
							// Legacy serials are not sent to the server here. The first Next only
							// sets m_serialSubmittedSuccessfully, and the second moves to the
							// EULA.
							m_usedZennoNiaSerial = true;
							CollectedData.SerialKey = inputSerial;

							//handling double clicks on the next btn
							if (m_serialSubmittedSuccessfully)
							{
								//The data that we need to verify are loaded (customer, industry, country)
								CurrentRegistrationStep = RegistrationStep.AgreeEULA;
								UpdateUI();
							}
							else
							{
								m_serialSubmittedSuccessfully = true; //Starting data verification                    
							}
						}
						else
						{
							// Example: a 35-character, six-part serial is stored. A 20-character
							// one shows the reseller message and breaks out of the switch with the
							// step unchanged.
							if (IsValidTeldevelSerial(inputSerial))
							{
								m_usedZennoNiaSerial = false;
								CollectedData.SerialKey = inputSerial;
							}
							else
							{
								RegistrationErrorMessageText.Text = Strings.InvalidRegistrationNumberPleaseContactYourReseller;
								RegistrationErrorMessage.Visibility = Visibility.Visible;
								RegistrationSuccessMessage.Visibility = Visibility.Hidden;
								break;
							}

							//handling double clicks on the next btn
							if (m_serialSubmittedSuccessfully)
							{
								//The data that we need to verify are loaded (customer, industry, country)
								CurrentRegistrationStep = RegistrationStep.AgreeEULA;
								RegistrationSuccessMessage.Visibility = Visibility.Hidden;
								UpdateUI();
							}
							else
							{
								//We check the serial number and get it's data
								bool submitSerialResult = false;

								try
								{
									// Clearing the token first stops a token from an earlier
									// serial from carrying over to this one. It also refreshes
									// Next visibility through the CollectedData hook.
									CollectedData.ConfirmationToken = string.Empty;
									submitSerialResult = await m_galvavikLicCntlr.BIMSubmitSerial(CollectedData.SerialKey);
								}
								catch (Exception e)
								{ //Notify about exceptions
									// Every exception is reported to the licensing communication
									// server before it is classified.
									LicensingCommunicationServer.Send(new LicenseException { Message = $"{e}" });

									// Unknown-host, refused and forcibly closed connections, and
									// timeouts, show a connection failure and stop here. Other
									// exceptions fall through with submitSerialResult still false,
									// so they end in the invalid-serial message below.
									if (e is System.Net.Http.HttpRequestException && (
										(e.Message.Contains("No such host is known", StringComparison.OrdinalIgnoreCase)) ||
										(e.Message.Contains("target machine actively refused", StringComparison.OrdinalIgnoreCase)) ||
										(e.Message.Contains("forcibly closed by remote host", StringComparison.OrdinalIgnoreCase)))||
										e is TimeoutException) 
									{
										RegistrationErrorMessageText.Text = Strings.FailedToContactTheRegistrationServer;
										RegistrationErrorMessage.Visibility = Visibility.Visible;
										break;
									}
									else if (e.Message.Contains("returned geofence error", StringComparison.OrdinalIgnoreCase))
									{
										m_galvavikLicCntlr.ShowDialog(false, Strings.LicenseActivationError, Strings.RegistrationInThisRegionIsNotSupported, MessageBoxImage.Error, MessageBoxButton.OK, 300);
										m_galvavikLicCntlr.SkipLicenseAndShowWatermark = false;
										Application.Current.Shutdown();
										break;
									}
								}

								// Success needs three things: a true result, a cached reply and a
								// reply code below 400. Example: a true result with code 404 still
								// shows the reseller message. The cached reply stays on the
								// controller and is read again on the EULA step.
								if ( (submitSerialResult != false) && ( m_galvavikLicCntlr.BIMSubmitSerialReplyCache != null ) && ( m_galvavikLicCntlr.BIMSubmitSerialReplyCache.Code < 400))
								{
									m_serialSubmittedSuccessfully = true;
									RegistrationSuccessMessage.Visibility = Visibility.Visible;
									RegistrationNumberFormTextBox.IsError = false;
									RegistrationErrorMessage.Visibility = Visibility.Hidden;
								}
								else // Something went wrong, please ask the customer to contact his/her reseller
								{
									RegistrationSuccessMessage.Visibility = Visibility.Hidden;
									RegistrationErrorMessageText.Text = Strings.InvalidRegistrationNumberPleaseContactYourReseller;
									RegistrationErrorMessage.Visibility = Visibility.Visible;
								}
							}
						}
					}
					break;

				// Moves on only when CollectedData.IsEULA is true. Otherwise the step does not
				// change and nothing is sent.
				case RegistrationStep.AgreeEULA:
					if (CollectedData.IsEULA)//Send the user's data to be saved remotly, if the user doesn't accept the EULA, we shouldn't send anything.
					{
						//new license so submit the customer data
						if (!m_usedZennoNiaSerial)
						{
							// Code 301 path: restore the licences already tied to this serial,
							// activate any licences added to it since, and close the dialog with a
							// true result when both succeed.
							if (m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.Code == 301) //The serial number has already been used, we need to restore the licenses
							{
								try
								{
									var restoreSerialWasSuccessful = await m_galvavikLicCntlr.RestoreLicensesWithSerialAsync(CollectedData.SerialKey, null, false);
									// Attempt to active any new licenses that may have been added to this serial ticket (someone may have made an update after buying a teldevel serial)
									var licenseData = await m_galvavikLicCntlr.FindLicDataFromTiketIDAsync(CollectedData.SerialKey, true, false);
									// The two lookups differ only in their flag arguments. This
									// second result is treated as the licences still to activate,
									// and licenseData as those activated before.
									var newLicensesToActivate = await m_galvavikLicCntlr.FindLicDataFromTiketIDAsync(CollectedData.SerialKey, false, true);
									// When there are new licences, they are activated; if
									// restoration failed but earlier licences are found, a restore
									// error is reported. Restoration and activation must then both
									// succeed. Example: restore true and activation false leave
									// the combined flag false, and the dialog stays open.
									if(newLicensesToActivate != null && newLicensesToActivate.Count > 0)
									{
										var activationWasSuccessful = await m_galvavikLicCntlr.RegisterWithSerialAsync(CollectedData.SerialKey, null);
										if(!activationWasSuccessful)
										{
											// A controller-supplied error code is shown once and
											// then cleared. Without one, a generic activation
											// error is shown.
											if(string.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
											{
												this.ErrorControl.ErrorTitleText = Strings.LicenseActivationError;
												this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
												this.ErrorControl.ErrorLevel = Errors.error;
												this.ErrorControl.Visibility = Visibility.Visible;									
											}
											else
											{
												this.DisplayUniqueErrorCodeMsg(m_galvavikLicCntlr.TeldevelErrorCode);
												m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
											}
										}
										else if (!restoreSerialWasSuccessful) 
										{
											if(licenseData != null && licenseData.Count >= 0 ) 
											{
												Utilities.FrameworkDebugOutput("The ticket has licenses that were activated before and the call to FindLicDataFromTiketIDAsync failed to restore them", "GALVAVIK_LIC");
												if(string.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
												{
													this.ErrorControl.ErrorTitleText = Strings.LicenseRestorationError;
													this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
													this.ErrorControl.ErrorLevel = Errors.error;
													this.ErrorControl.Visibility = Visibility.Visible;									
												}
												else
												{
													this.DisplayUniqueErrorCodeMsg(m_galvavikLicCntlr.TeldevelErrorCode);
													m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
												}
											}
											else
											{
												restoreSerialWasSuccessful = true;
											}
										}
										restoreSerialWasSuccessful &= activationWasSuccessful;
									}else if(!restoreSerialWasSuccessful) 
									{
									   // No new licences and a failed restore: report the failure
									   // and stay on the EULA step.
									   Utilities.FrameworkDebugOutput("The license restoration has failed and there are no new licences to activate" , "GALVAVIK_LIC");
										if(string.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
										{
											this.ErrorControl.ErrorTitleText = Strings.LicenseRestorationError;
											this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
											this.ErrorControl.ErrorLevel = Errors.error;
											this.ErrorControl.Visibility = Visibility.Visible;
										}
										else
										{
											this.DisplayUniqueErrorCodeMsg(m_galvavikLicCntlr.TeldevelErrorCode);
											m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
										}
										break;
									}
                        
									// Closing here ends the dialog with a true result. On failure
									// the step stays AgreeEULA with the error visible.
									if (restoreSerialWasSuccessful)
									{
										this.DialogResult = true;
										this.Close();
										break;
									}
								}
								catch 
								{
									// Any exception from the restore or activation calls is shown
									// the same way as a failed restore.
									Utilities.FrameworkDebugOutput("Exception was thrown during the license restoration process" , "GALVAVIK_LIC");
									if(string.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
									{
										this.ErrorControl.ErrorTitleText = Strings.LicenseRestorationError;
										this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
										this.ErrorControl.ErrorLevel = Errors.error;
										this.ErrorControl.Visibility = Visibility.Visible;
									}
									else
									{
										this.DisplayUniqueErrorCodeMsg(m_galvavikLicCntlr.TeldevelErrorCode);
										m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
									}
								}
								break;
							}
							else if (m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.Code == 201) //The serial number has already been activated so just set what we need to so that the user can just activate the software
							{
								// Code 201 skips the details and activation-code steps:
								// RunActivationSquence registers the serial straight from
								// AgreeEULA.
								await Dispatcher.Invoke(RunActivationSquence);
								break;
							}

							//We only want to fetch the countries list or industries list when needed (so we reduce Marketing server network traffic). 
							//What if people open and close this dialog window multiple times?. So we need to avoid losing previously fetched data.
							if( m_galvavikLicCntlr.BIMGetListsRequestReplyCache == null )
							{
								// Lists are fetched only when the controller has none cached, so
								// later openings of the dialog reuse countries, industries, states
								// and production types. A failed fetch leaves the cache null, so
								// the next Next on this step tries again.
								try{
									m_galvavikLicCntlr.BIMGetListsRequestReplyCache = await AppGetListsRequest.PostAsync( new AppGetListsRequestParameters(), m_galvavikLicCntlr.ProductConfig.UseSelrotoTestEnvironment );
								}
								catch( Exception e )
								{ //Notify about exceptions
									LicensingCommunicationServer.Send( new LicenseException() { Message = $"{ e }" } );

									// Same geofence handling as for the serial submission: dialog,
									// watermark fallback off, shutdown.
									if (e.Message.Contains("returned geofence error", StringComparison.OrdinalIgnoreCase))
									{
										m_galvavikLicCntlr.ShowDialog(false, Strings.LicenseActivationError, Strings.RegistrationInThisRegionIsNotSupported, MessageBoxImage.Error, MessageBoxButton.OK, 300);
										m_galvavikLicCntlr.SkipLicenseAndShowWatermark = false;
										Application.Current.Shutdown();
										break;
									}
								}
							}

							// Code 202 with UserData: copy what the server already knows into the
							// form and disable each field that came back non-empty, so only
							// missing fields stay editable. An empty confirmation token means the
							// activation step will be needed, so the email warning is shown.
							if(m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.Code == 202 && m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.UserData != null)
							{
								CollectedData.ConfirmationToken = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.ConfirmationToken;
								if(string.IsNullOrEmpty(CollectedData.ConfirmationToken))
								{ //To show activation step 
									ShowActivationStep = true;
									EmailWarningMessage.Visibility = Visibility.Visible;
								}
								else
								{
									ShowActivationStep = false;
									EmailWarningMessage.Visibility = Visibility.Hidden;
								}
								//Fill the fields
								CollectedData.CompanyName = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.CompanyName;
								CompanyNameFormTextBox.IsEnabled = string.IsNullOrEmpty(CollectedData.CompanyName);

								CollectedData.CustomerFirstName = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.CustomerFirstName;
								FirstNameTextBox.IsEnabled = string.IsNullOrEmpty(CollectedData.CustomerFirstName);

								CollectedData.CustomerLastName = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.CustomerLastname;
								LastNameTextBox.IsEnabled = string.IsNullOrEmpty(CollectedData.CustomerLastName);

								CollectedData.CustomerEmail = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.CustomerEmail;
								if(!string.IsNullOrEmpty(CollectedData.CustomerEmail))
								{
									EmailTextBox.IsEnabled = false;
									// A known email also fills and disables the confirmation box.
									// With both email boxes disabled, FormDataValid skips its
									// match check.
									EmailConfirmTextBox.Text = CollectedData.CustomerEmail;
									EmailConfirmTextBox.IsEnabled = false;
								}

								CollectedData.UserCity = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.UserCity;
								CityTextBox.IsEnabled = string.IsNullOrEmpty(CollectedData.UserCity);

								CollectedData.UserPostalCode = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.UserPostalCode;
								ZIPTextBox.IsEnabled = string.IsNullOrEmpty(CollectedData.UserPostalCode);
							}
							else
							{ //Maybe we didn't got partial data because server didn't provide this user with the confirmation token before,
							   //To show activation step 
								if (string.IsNullOrEmpty(CollectedData.ConfirmationToken))
								{
									ShowActivationStep = true;
								}
							}

							// Without usable lists the combo boxes cannot be filled, so the step
							// stays on AgreeEULA with a network error.
							if(m_galvavikLicCntlr.BIMGetListsRequestReplyCache == null || m_galvavikLicCntlr.BIMGetListsRequestReplyCache.Code >= 400 || m_galvavikLicCntlr.BIMGetListsRequestReplyCache.Countries ==null || m_galvavikLicCntlr.BIMGetListsRequestReplyCache.Industries == null )
							{
								this.ErrorControl.ErrorTitleText = Strings.NetworkError;
								this.ErrorControl.ErrorMessageText = Strings.WeAreUnableToProcessYourRequestAtThisTimePleaseTryAgainLater;
								this.ErrorControl.ErrorLevel = Errors.error;
								this.ErrorControl.Visibility = Visibility.Visible;
								break;
							} 

							// Countries become (display name, ISO code) pairs sorted by display
							// name. CountryComboBox_SelectionChanged later filters states by the
							// selected pair's ISO code.
							List<ComboBoxTuple> countryList =  m_galvavikLicCntlr.BIMGetListsRequestReplyCache.Countries.Select(x => new ComboBoxTuple(x.SalesforceCountryName, x.ISOCode)).ToList();
							countryList.Sort((c1, c2) => c1.DisplayName.CompareTo(c2.DisplayName));
							CountryComboBox.ItemsSource = countryList;

							List<string> industryList = m_galvavikLicCntlr.BIMGetListsRequestReplyCache.Industries.Select(x => x.Name).ToList();
							industryList.Sort();
							IndustryComboBox.ItemsSource = industryList;
							
							// Industry and country are prefilled only after both lists are in
							// place. FormDataValid then runs to flag the remaining required fields
							// straight away; its return value is ignored here.
							if(m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.Code == 202 && m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.UserData != null)
							{
								if(!string.IsNullOrEmpty(m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.CompanyIndustry))
								{
									CollectedData.CompanyIndustry = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.CompanyIndustry;
									IndustryComboBox.IsEnabled = false;
								}
								if(!string.IsNullOrEmpty(m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.UserCountryIsoCode))
								{
									CollectedData.UserCountryIsoCode = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.UserCountryIsoCode;
									CountryComboBox.IsEnabled = false;
								}

								FormDataValid();
							}
						}
						else //Using legacy serial/license
						{
							// Legacy path: the country list defaults to its first entry. If the
							// saved user info is valid, it fills each non-null legacy field before
							// LegacyFormDataValid flags what is still missing.
							LegacyRegistration.UserInfo initialUserInfo = m_galvavikLicCntlr.GetLegacyRegistrationContext().GetUserInfo();

							List<System.Globalization.RegionInfo> listOfCountries = LegacyRegistration.UserInfo.GenerateCountryList();
							LegacyCountryComboBox.ItemsSource = listOfCountries;
							LegacyCountryComboBox.SelectedItem = listOfCountries.FirstOrDefault();

							if (initialUserInfo != null && initialUserInfo.IsValid(false))
							{
								if (initialUserInfo.FirstName != null)
								{
									LegacyFirstNameTextBox.Text = initialUserInfo.FirstName;
								}

								if (initialUserInfo.LastName != null)
								{
									LegacyLastNameTextBox.Text = initialUserInfo.LastName;
								}

								if (initialUserInfo.CompanyName != null)
								{
									LegacyCompanyTextBox.Text = initialUserInfo.CompanyName;
								}

								if (initialUserInfo.City != null)
								{
									LegacyCityTextBox.Text = initialUserInfo.City;
								}

								if (initialUserInfo.StreetAddress != null)
								{
									LegacyAddress1TextBox.Text = initialUserInfo.StreetAddress;
								}

								if (initialUserInfo.StreetAddressLineTwo != null)
								{
									LegacyAddress2TextBox.Text = initialUserInfo.StreetAddressLineTwo;
								}

								if (initialUserInfo.PostalCode != null)
								{
									LegacyZIPTextBox.Text = initialUserInfo.PostalCode;
								}

								if (initialUserInfo.Email != null)
								{
									LegacyEmailTextBox.Text = initialUserInfo.Email;
								}

								if (initialUserInfo.PhoneNumber != null)
								{
									LegacyPhoneTextBox.Text = initialUserInfo.PhoneNumber;
								}

								if (initialUserInfo.State != null)
								{
									LegacyStateTextBox.Text = initialUserInfo.State;
								}

								if (initialUserInfo.SelectedCountry != null)
								{
									LegacyCountryComboBox.SelectedItem = initialUserInfo.SelectedCountry;
								}

								LegacyFormDataValid();
							}

						}

						// Both the new path and the legacy path end on the details step. The
						// details grid that is shown depends on m_usedZennoNiaSerial.
						CurrentRegistrationStep = RegistrationStep.EnterDetails;
						UpdateUI();
					}
					break;

				case RegistrationStep.EnterDetails:

					try
					{
						// SubmitUserDataAsync validates and posts the details. On success, the
						// activation-code step follows only when no confirmation token is known.
						// With a token the step stays EnterDetails, where Done becomes the way
						// forward. Exceptions are swallowed and leave the step unchanged.
						if(await Dispatcher.Invoke(SubmitUserDataAsync))
						{
							//We show the Activation Code step depending if we've got confirmation token or not, for some cases when the ConfirmationToken already exists(or userdata was provided)
							if (string.IsNullOrEmpty(CollectedData.ConfirmationToken))
							{
								CurrentRegistrationStep = RegistrationStep.EnterActivationCode;
							}
							UpdateUI();
						}
					}
					catch
					{
					}
					break;

				case RegistrationStep.SkipRegistration:
					// Next on the skip page leads to the skip branch's EULA page, where Done
					// finishes.
					CurrentRegistrationStep = RegistrationStep.AgreeEULASkipRegistration;
					UpdateUI();
					break;

				case RegistrationStep.EnterActivationCode:
					break;
			}
		}

		/// <summary>
		/// Back navigation is a fixed mapping. For example, EnterActivationCode goes back to
		/// EnterDetails, and AgreeEULASkipRegistration goes back to Welcome for EULA-only contexts
		/// or to SkipRegistration otherwise. Going back re-runs UpdateUI, which resets per-step
		/// state such as the serial text and the EULA tick.
		/// </summary>
		private void PreviousButton_Click(object sender, RoutedEventArgs e)
		{
			ErrorControl.Visibility = Visibility.Hidden;

			switch (CurrentRegistrationStep)
			{				
				case RegistrationStep.EnterRegistration:
					CurrentRegistrationStep = RegistrationStep.Welcome;
					UpdateUI();
					break;

				case RegistrationStep.AgreeEULA:
					CurrentRegistrationStep = RegistrationStep.EnterRegistration;
					UpdateUI();
					break;

				case RegistrationStep.EnterDetails:
					CurrentRegistrationStep = RegistrationStep.AgreeEULA;
					UpdateUI();
					break;

				case RegistrationStep.EnterActivationCode:
					CurrentRegistrationStep = RegistrationStep.EnterDetails;
					UpdateUI();
					break;

				case RegistrationStep.SkipRegistration:
					CurrentRegistrationStep = RegistrationStep.Welcome;
					UpdateUI();
					break;

				case RegistrationStep.AgreeEULASkipRegistration:
					if (UseLegacyRegistration && m_galvavikLicCntlr.GetLegacyRegistrationContext().IsEULAOnly())
					{
						CurrentRegistrationStep = RegistrationStep.Welcome;
					}
					else
					{
						CurrentRegistrationStep = RegistrationStep.SkipRegistration;
					}
					UpdateUI();
					break;
					
				case RegistrationStep.Welcome:
					break;
			}
		}

		/// <summary>
		/// Logs the skip and shows the skip page. The controller's watermark flag is only set
		/// later, by Done on the skip branch.
		/// </summary>
		private void SkipRegistrationButton_Click(object sender, RoutedEventArgs e)
		{
			ErrorControl.Visibility = Visibility.Hidden;

			LicensingCommunicationServer.Send( new LicenseMessage() { Message = "Skipping registration, product will run with a watermark." } );
			CurrentRegistrationStep = RegistrationStep.SkipRegistration;
			UpdateUI();
		}

		/// <summary>
		/// Validates every legacy field without stopping at the first failure, so all problems are
		/// marked in one pass. Empty required fields always fail. With usingBIMCharRules true,
		/// names, city, state, postal code and a non-empty company name also get character checks.
		/// The second address line is never checked. Returns true only when nothing failed.
		/// </summary>
		private bool LegacyFormDataValid(bool usingBIMCharRules = false)
		{
			bool dataNotValid = false;

			if (string.IsNullOrEmpty(LegacyFirstNameTextBox.Text))
			{
				LegacyFirstNameTextBox.ErrorText = Strings.FirstNameFieldCantBeEmpty;
				LegacyFirstNameTextBox.IsError = true;
				dataNotValid = true;
			}
			else
			{
				if (usingBIMCharRules && UserData.NotValidFirstLastName(LegacyFirstNameTextBox.Text))
				{
					LegacyFirstNameTextBox.ErrorText = Strings.ThisInputFieldContainsRestrictedCharacters;
					LegacyFirstNameTextBox.IsError = true;
					dataNotValid = true;
				}
			}

			if (string.IsNullOrEmpty(LegacyLastNameTextBox.Text))
			{
				LegacyLastNameTextBox.ErrorText = Strings.LastNameFieldCantBeEmpty;
				LegacyLastNameTextBox.IsError = true;
				dataNotValid = true;
			}
			else
			{
				if (usingBIMCharRules && UserData.NotValidFirstLastName(LegacyLastNameTextBox.Text))
				{
					LegacyLastNameTextBox.ErrorText = Strings.ThisInputFieldContainsRestrictedCharacters;
					LegacyLastNameTextBox.IsError = true;
					dataNotValid = true;
				}
			}

			if (string.IsNullOrEmpty(LegacyEmailTextBox.Text))
			{
				LegacyEmailTextBox.ErrorText = Strings.EmailFieldCantBeEmpty;
				LegacyEmailTextBox.IsError = true;
				dataNotValid = true;
			}
			else
			{
				if (!UserData.IsValidEmail(LegacyEmailTextBox.Text))
				{
					LegacyEmailTextBox.ErrorText = Strings.EmailAddressHasAnInvalidFormat;
					LegacyEmailTextBox.IsError = true;
					dataNotValid = true;
				}
			}

			if (string.IsNullOrEmpty(LegacyPhoneTextBox.Text))
			{
				LegacyPhoneTextBox.ErrorText = Strings.PhoneFieldCantBeEmpty;
				LegacyPhoneTextBox.IsError = true;
				dataNotValid = true;
			}
			else
			{
				if (!UserInfo.IsValidPhoneNumber(LegacyPhoneTextBox.Text))
				{
					LegacyPhoneTextBox.ErrorText = Strings.PhoneNumberHasAnInvalidFormat;
					LegacyPhoneTextBox.IsError = true;
					dataNotValid = true;
				}
			}

			if(string.IsNullOrEmpty(LegacyAddress1TextBox.Text))
			{
				LegacyAddress1TextBox.ErrorText = Strings.AddressFieldCantBeEmpty;
				LegacyAddress1TextBox.IsError = true;
				dataNotValid = true;
			}

			if(string.IsNullOrEmpty(LegacyCityTextBox.Text))
			{
				LegacyCityTextBox.ErrorText = Strings.CityFieldCantBeEmpty;
				LegacyCityTextBox.IsError = true;
				dataNotValid = true;
			}
			else
			{
				if(usingBIMCharRules && UserData.NotValidFirstLastName(LegacyCityTextBox.Text))
				{
					LegacyCityTextBox.ErrorText = Strings.ThisInputFieldContainsRestrictedCharacters;
					LegacyCityTextBox.IsError = true;
					dataNotValid = true;
				}
			}

			if(string.IsNullOrEmpty(LegacyZIPTextBox.Text))
			{
				LegacyZIPTextBox.ErrorText = Strings.PostalCodeFieldCantBeEmpty;
				LegacyZIPTextBox.IsError = true;
				dataNotValid = true;
			}
			else
			{
				if(usingBIMCharRules && UserData.NotValidPostalCode(LegacyZIPTextBox.Text))
				{
					LegacyZIPTextBox.ErrorText = Strings.ThisInputFieldContainsRestrictedCharacters;
					LegacyZIPTextBox.IsError = true;
					dataNotValid = true;
				}
			}

			if(string.IsNullOrEmpty(LegacyStateTextBox.Text))
			{
				LegacyStateTextBox.ErrorText = Strings.StateSlashRegionFieldCantBeEmpty;
				LegacyStateTextBox.IsError = true;
				dataNotValid = true;
			}
			else
			{
				if(usingBIMCharRules && UserData.NotValidFirstLastName(LegacyStateTextBox.Text))
				{
					LegacyStateTextBox.ErrorText = Strings.ThisInputFieldContainsRestrictedCharacters;
					LegacyStateTextBox.IsError = true;
					dataNotValid = true;
				}
			}

			if(LegacyCountryComboBox.SelectedIndex < 0)
			{
				LegacyCountryComboBox.ErrorText = Strings.MakeSelectionInTheCountryDropdown;
				LegacyCountryComboBox.IsError = true;
				dataNotValid = true;
			}

			if(usingBIMCharRules)
			{
				if( !(string.IsNullOrEmpty(LegacyCompanyTextBox.Text)) && UserData.NotValidCompanyName(LegacyCompanyTextBox.Text))
				{
					LegacyCompanyTextBox.ErrorText = Strings.ThisInputFieldContainsRestrictedCharacters;
					LegacyCompanyTextBox.IsError = true;
					dataNotValid = true;
				}
			}
			// The privacy failure goes to the shared banner rather than to a field.
			// PrivacyCheckBox_Checked hides the banner by matching this exact message.
			if (!(bool)LegacyPrivacyCheckBox.IsChecked)
			{
				ErrorControl.ErrorTitleText = null;
				ErrorControl.ErrorMessageText = Strings.ToContinueToActivateTheProductPleaseReviewThePrivacyPolicyAndCheckTheBoxToAcceptItsTerms;
				ErrorControl.ErrorLevel = Errors.error;
				ErrorControl.Visibility = Visibility.Visible;
				dataNotValid = true;
			}

			return !dataNotValid;
		}
		/// <summary>
		/// Validates the new-path details form: text fields by CollectedData's own rules, then the
		/// combo boxes. Combos disabled by server prefill are skipped. Production type and state
		/// are required only when their lists have entries. Every failure is marked before the
		/// method returns.
		/// </summary>
		private bool FormDataValid()
		{
			bool dataNotValid = false;

			if(! CollectedData.IsAllTextFieldDataValid())
				dataNotValid = true;

			if (IndustryComboBox.SelectedIndex < 0 && IndustryComboBox.IsEnabled)
			{
				IndustryComboBox.ErrorText = Strings.MakeSelectionInTheIndustryDropdown;
				IndustryComboBox.IsError = true;
				dataNotValid = true;
			}

			if (ProductionTypeComboBox.Items.Count > 0 && ProductionTypeComboBox.SelectedIndex < 0 && ProductionTypeComboBox.IsEnabled)
			{
				ProductionTypeComboBox.ErrorText = Strings.MakeSelectionInTheProductionTypeDropdown;
				ProductionTypeComboBox.IsError = true;
				dataNotValid = true;
			}

			if (CountryComboBox.SelectedIndex < 0 && CountryComboBox.IsEnabled)
			{
				CountryComboBox.ErrorText = Strings.MakeSelectionInTheCountryDropdown;
				CountryComboBox.IsError = true;
				dataNotValid = true;
			}

			if (StateComboBox.Items.Count > 0 && StateComboBox.SelectedIndex < 0 && StateComboBox.IsEnabled)
			{
				StateComboBox.ErrorText = Strings.MakeSelectionInTheStateRegionDropdown;
				StateComboBox.IsError = true;
				dataNotValid = true;
			}

			// Case-insensitive match between the email and its confirmation. A null email yields
			// null, which also counts as a mismatch. The check is skipped when either box is
			// disabled, as after an email prefill.
			bool? emailsMatch = CollectedData?.CustomerEmail?.Equals(EmailConfirmTextBox.Text, StringComparison.OrdinalIgnoreCase);
			if (emailsMatch != true && EmailTextBox.IsEnabled && EmailConfirmTextBox.IsEnabled)
			{
				EmailConfirmTextBox.ErrorText = Strings.EmailAndConfirmEmailFieldsDontMatch;
				EmailConfirmTextBox.IsError = true;
				dataNotValid = true;
			}

			// Compared with false, so an indeterminate checkbox does not block submission.
			if (PrivacyCheckBox.IsChecked == false)
			{
				ErrorControl.ErrorTitleText = null;
				ErrorControl.ErrorMessageText = Strings.ToContinueToActivateTheProductPleaseReviewThePrivacyPolicyAndCheckTheBoxToAcceptItsTerms;
				ErrorControl.ErrorLevel = Errors.error;
				ErrorControl.Visibility = Visibility.Visible;
				dataNotValid = true;
			}

			return !dataNotValid;
		}

		/// <summary>
		/// Posts the details form to the submit-customer endpoint and returns true only for a reply
		/// code below 300. Without a confirmation token only the customer fields are sent; with
		/// one, the token and serial key are added. Codes of 400 and up map field errors onto
		/// CollectedData, and codes from 300 to 399 show a network error.
		/// </summary>
		private async Task<bool> SubmitUserDataAsync()
		{
			if (!FormDataValid())
			{
				return false;
			}

			// Make sure the creds are valid
			try
			{
				AppSubmitCustomerRequestParameters submitCustomerParam = null;
				if (string.IsNullOrEmpty(CollectedData.ConfirmationToken))
				{
					submitCustomerParam = new AppSubmitCustomerRequestParameters()
					{
						CustomerFirstName  = CollectedData.CustomerFirstName,
						CustomerLastname   = CollectedData.CustomerLastName,
						CompanyIndustry  = CollectedData.CompanyIndustry,
						CompanyName  = CollectedData.CompanyName,
						CompanySize   = CollectedData.CompanySize,
						CompanyTypeOfProduction  = CollectedData.CompanyTypeOfProduction,
						CustomerEmail   = CollectedData.CustomerEmail ,
						UserCity   = CollectedData.UserCity,
						UserCountryIsoCode   = CollectedData.UserCountryIsoCode,
						UserStateRegion   = CollectedData.UserStateRegion,
						UserPostalCode   = CollectedData.UserPostalCode,
						IsUserReseller   = CollectedData.IsUserReseller,
						IsEULA   = CollectedData.IsEULA,
						IsMarketingOptIn   = CollectedData.IsMarketingOptIn,
						IsToc   = CollectedData.IsToc
					};
				}
				else
				{
					submitCustomerParam = new AppSubmitCustomerRequestParameters()
					{
						CustomerFirstName  = CollectedData.CustomerFirstName,
						CustomerLastname   = CollectedData.CustomerLastName,
						CompanyIndustry  = CollectedData.CompanyIndustry,
						CompanyName  = CollectedData.CompanyName,
						CompanySize   = CollectedData.CompanySize,
						CompanyTypeOfProduction  = CollectedData.CompanyTypeOfProduction,
						ConfirmationToken = CollectedData.ConfirmationToken,
						CustomerEmail   = CollectedData.CustomerEmail ,
						UserCity   = CollectedData.UserCity,
						UserCountryIsoCode   = CollectedData.UserCountryIsoCode,
						UserStateRegion   = CollectedData.UserStateRegion,
						UserPostalCode   = CollectedData.UserPostalCode,
						IsUserReseller   = CollectedData.IsUserReseller,
						IsEULA   = CollectedData.IsEULA,
						IsMarketingOptIn   = CollectedData.IsMarketingOptIn,
						IsToc   = CollectedData.IsToc,
						SerialKey = CollectedData.SerialKey
					};
				}
				var response = await AppSubmitCustomerRequest.PostAsync(submitCustomerParam, m_galvavikLicCntlr.ProductConfig.UseSelrotoTestEnvironment);
				bool hasCustomerDataError = false;
				// Each error entry names a field by code. Example: Field 617 maps to CustomerEmail
				// and sets the email server error, and 611 maps to CompanySize and sets the size
				// error. Codes not in the enum, and enum values without a case here, mark nothing.
				if (response.Code >= 400)
				{// Error checking
					foreach (var error in response.Error)
					{
						BIMServerErrorCodes errorCode = (System.Enum.IsDefined(typeof(BIMServerErrorCodes), (int)error.Field)) ? (BIMServerErrorCodes)error.Field : BIMServerErrorCodes.OtherError;
						switch (errorCode)
						{
							case BIMServerErrorCodes.CompanyName:
								CollectedData.CompanyNameServerError = true;
								CollectedData.CompanyNameError = Strings.BIMServerErrorCompanyName;
								hasCustomerDataError = true;
								break;
							case BIMServerErrorCodes.CompanySize:
								CollectedData.CompanySizeStrServerError = true;
								CollectedData.CompanySizeStrError = Strings.BIMServerErrorCompanySize;
								hasCustomerDataError = true;
								break;
							case BIMServerErrorCodes.CustomerFirstName:
								CollectedData.CustomerFirstNameServerError = true;
								CollectedData.CustomerFirstNameError = Strings.BIMServerErrorCustomerFirstName;
								hasCustomerDataError = true;
								break;
							case BIMServerErrorCodes.CustomerLastName:
								CollectedData.CustomerLastNameServerError = true;
								CollectedData.CustomerLastNameError = Strings.BIMServerErrorCustomerFirstName;
								hasCustomerDataError = true;
								break;
							case BIMServerErrorCodes.UserCity:
								CollectedData.UserCityServerError = true;
								CollectedData.UserCityError = Strings.BIMServerErrorUserCity;
								hasCustomerDataError = true;
								break;
							case BIMServerErrorCodes.UserPostalCode:
								CollectedData.UserPostalCodeServerError = true;
								CollectedData.UserPostalCodeError = Strings.BIMServerErrorUserPostalCode;
								hasCustomerDataError = true;
								break;
							case BIMServerErrorCodes.CustomerEmail:
								CollectedData.CustomerEmailServerError = true;
								CollectedData.CustomerEmailError = Strings.BIMServerErrorCustomerEmail;
								hasCustomerDataError = true;
								break;
						}
					}
					return false;
				}
				else if (response == null || response.Code >= 300)
				{
					if (!hasCustomerDataError)
					{
						ErrorControl.ErrorTitleText = Strings.NetworkError;
						ErrorControl.ErrorMessageText = Strings.FailedToContactTheRegistrationServer;
						ErrorControl.ErrorLevel = Errors.error;
						ErrorControl.Visibility = Visibility.Visible; //Inform the user that we can't connect to the registration server.
					}
					return false;
				}
			}
			catch (Exception e)
			{ //Notify about exceptions
				// A geofence exception requests shutdown, then still logs and shows the network
				// error.
				if( e.Message.Contains("returned geofence error", StringComparison.OrdinalIgnoreCase) )
				{
					Application.Current.Shutdown();
				}
				LicensingCommunicationServer.Send( new LicenseException() { Message = $"{ e }" } );
				ErrorControl.ErrorTitleText = Strings.NetworkError;
				ErrorControl.ErrorMessageText = Strings.FailedToContactTheRegistrationServer;
				ErrorControl.ErrorLevel = Errors.error;
				ErrorControl.Visibility = Visibility.Visible; //Inform the user that we can't connect to the registration server.
				return false;
			}

			return true;
		}


		/// <summary>
		/// Finishing logic behind Done, also called directly from the EULA step for code 201. A
		/// per-step gate runs first. The activation-code step confirms the emailed code. The
		/// skip-branch EULA step either registers a EULA-only legacy product or sets the watermark
		/// flag, then closes. After the gate, registration runs on the legacy or the new path, and
		/// success closes the dialog with a true result.
		/// </summary>
		private async Task RunActivationSquence()
		{
			if (CurrentRegistrationStep == RegistrationStep.EnterActivationCode)
			{
				// UpdateUI clears ConfirmationToken on entering this step, so the token is empty
				// here unless it has been set since.
				if( string.IsNullOrEmpty( CollectedData.ConfirmationToken ) )
				{
					ActivationNumberFormTextBox.ErrorText = Strings.ActivationCodeFieldCantBeEmpty;
					ActivationNumberFormTextBox.IsError = true;
					return;
				}

				//We send the confirmation number and serial number to be verified
				AppConfirmEmailRequest confirmEmailResponse = null;
				try
				{
					// The code, serial and email are verified together. Any exception, or a reply
					// code of 300 or more, shows the invalid-code message and stops.
					confirmEmailResponse = await AppConfirmEmailRequest.PostAsync(
						new AppConfirmEmailRequestParameters() { ConfirmationToken = CollectedData.ConfirmationToken, SerialKey = CollectedData.SerialKey ,CustomerEmail = CollectedData.CustomerEmail},
						m_galvavikLicCntlr.ProductConfig.UseSelrotoTestEnvironment );
				}
				catch(Exception e)
				{
					if(e.Message.Contains("returned geofence error", StringComparison.OrdinalIgnoreCase) )
					{
						Application.Current.Shutdown();
					}
					ActivationErrorMessageText.Text = Strings.TheActivationCodeEnteredIsInvalidPleaseCheckTheEmailYouReceived;
					ActivationErrorMessage.Visibility = Visibility.Visible;
					LicensingCommunicationServer.Send( new LicenseException() { Message = $"{ e }" } ); //Notify about exceptions
					return;
				}
				// Before returning, the reply text and code and the first field error are sent to
				// the licensing server.
				if (confirmEmailResponse == null || confirmEmailResponse.Code >= 300)
				{
					ActivationErrorMessageText.Text = Strings.TheActivationCodeEnteredIsInvalidPleaseCheckTheEmailYouReceived;
					ActivationErrorMessage.Visibility = Visibility.Visible;
					if(confirmEmailResponse != null)
					{
						LicensingCommunicationServer.Send( new LicenseException() { Message = $"{ confirmEmailResponse.Text } Code: { confirmEmailResponse.Code }" });
					}
					if(confirmEmailResponse != null && confirmEmailResponse.Error.Count > 0)
					{
						LicensingCommunicationServer.Send( new LicenseException() { Message = $"{ confirmEmailResponse.Error[0].Text } Field: { confirmEmailResponse.Error[0].Field }" });
					}
					return;
				}
			}
			else if (CurrentRegistrationStep == RegistrationStep.AgreeEULASkipRegistration)
			{
				//Case of legacy user not accepting the license
				if (UseLegacyRegistration && m_galvavikLicCntlr.GetLegacyRegistrationContext().IsEULAOnly())
				{
					// For EULA-only legacy contexts, a ticked EULA registers with the flag set and
					// no serial or user info. Registration errors are swallowed, and the dialog
					// still closes with a true result.
					if (EULACheckBox.IsChecked != null && EULACheckBox.IsChecked.Value)
					{

						try
						{
							LegacyError error;
							m_galvavikLicCntlr.GetLegacyRegistrationContext().RegisterProduct(out error, true, null, null);
						}
						catch
						{
						}

						ActivationSuccessMessage.Visibility = Visibility.Visible;
						DialogResult = true;
						Close();
						return;
					}
				}
				else //Case of bim user skipping registration
				{
					// Non-legacy skip: an unaccepted EULA just returns and keeps the dialog open.
					// Otherwise SkipLicenseAndShowWatermark is set and the dialog closes with a
					// false result.
					if (!CollectedData.IsEULA)
					{
						return;
					}

					//If EULA is accepted, we skipped registration and, we shouldn't send anything
					if (m_galvavikLicCntlr != null)
					{
						m_galvavikLicCntlr.SkipLicenseAndShowWatermark = true;	
					}
					DialogResult = false;
					Close();
					return;
				}
			}
			
			if (m_galvavikLicCntlr == null && m_galvavikLicCntlr.BIMSubmitSerialReplyCache == null)
			{
				//Should never reach this point
				if (CurrentRegistrationStep == RegistrationStep.EnterActivationCode)
				{
					ActivationErrorMessageText.Text = Strings.LicenseActivationCantBeCompletedPleaseContactCustomerSupport;
					ActivationErrorMessage.Visibility = Visibility.Visible;
				}
				else
				{
					this.ErrorControl.ErrorTitleText = Strings.LicenseActivationError;
					this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
					this.ErrorControl.ErrorLevel = Errors.error;
					this.ErrorControl.Visibility = Visibility.Visible;
				}
				return;
			}

			bool regisrationWasSuccessful = false;

			// Legacy serial path: on the details step, the legacy form is validated, packed into
			// UserInfo and registered off the UI thread. Success is then confirmed with
			// ValidRegistrationExist.
			if (UseLegacyRegistration && m_usedZennoNiaSerial )
			{
				if(CurrentRegistrationStep == RegistrationStep.AgreeEULASkipRegistration)
				{
					if (EULACheckBox.IsChecked != null && EULACheckBox.IsChecked.Value)
					{
						try
						{
							LegacyError error;
							m_galvavikLicCntlr.GetLegacyRegistrationContext().RegisterProduct(out error, true, null, null);
						}
						catch
						{
						}
					}
					
				}else if(CurrentRegistrationStep == RegistrationStep.EnterDetails )
				{
					if(!LegacyFormDataValid())
					{
						return;
					}

					// SelectedCountry is rebuilt from the selected item's string form and passed
					// to the RegionInfo name constructor.
					UserInfo userInfo = new UserInfo()
					{
						FirstName = LegacyFirstNameTextBox.Text,
						LastName = LegacyLastNameTextBox.Text,
						Email = LegacyEmailTextBox.Text,
						PhoneNumber = LegacyPhoneTextBox.Text,
						StreetAddress = LegacyAddress1TextBox.Text,
						StreetAddressLineTwo = LegacyAddress2TextBox.Text,
						City = LegacyCityTextBox.Text,
						PostalCode = LegacyZIPTextBox.Text,
						SelectedCountry = (LegacyCountryComboBox.SelectedItem == null) ? null : new System.Globalization.RegionInfo((LegacyCountryComboBox.SelectedItem.ToString())),
						State = LegacyStateTextBox.Text,
						CompanyName = LegacyCompanyTextBox.Text,
						AcceptedPrivacyPolicy = (bool)LegacyPrivacyCheckBox.IsChecked
					};

					LegacyError userError = null;

					try
					{
						RegistrationResult regResult = RegistrationResult.RegistrationSuccess;
						// Task.Run keeps the synchronous RegisterProduct call off the UI thread.
						// The lambda captures userError and regResult, and both are read after the
						// await.
						await Task.Run(() =>
						{
							regResult = m_galvavikLicCntlr.GetLegacyRegistrationContext().RegisterProduct(out userError, false, CollectedData.SerialKey, userInfo);
						});
						regisrationWasSuccessful = regResult == RegistrationResult.RegistrationSuccess;
					}
					catch
					{
					}
					if (regisrationWasSuccessful)
					{
						try
						{
							// A second check after registration. Warning-level errors from it are
							// shown as warnings rather than errors, and the dialog stays open.
							if (m_galvavikLicCntlr.GetLegacyRegistrationContext().ValidRegistrationExist(out userError, true) != RegistrationResult.RegistrationSuccess)
							{
								this.ErrorControl.ErrorTitleText = (userError != null) ? userError.Title : Strings.LicenseActivationError;
								this.ErrorControl.ErrorMessageText = (userError != null) ? userError.Message : Strings.PleaseContactCustomerSupport;
								this.ErrorControl.ErrorLevel = (userError != null && userError.IsWarning()) ? Errors.warning : Errors.error;
								this.ErrorControl.Visibility = Visibility.Visible;
								return;
							}
						}
						catch
						{
						}
					}
					else
					{
						this.ErrorControl.ErrorTitleText = (userError != null) ? userError.Title : Strings.LicenseActivationError;
						this.ErrorControl.ErrorMessageText = (userError != null) ? userError.Message : Strings.PleaseContactCustomerSupport;
						this.ErrorControl.ErrorLevel = Errors.error;
						this.ErrorControl.Visibility = Visibility.Visible;
						return;
					}
				}
			}
			else
			{
				//we need to save this data in ACS not in the Licence management system
				if (CurrentRegistrationStep == RegistrationStep.EnterDetails && m_galvavikLicCntlr.BIMSubmitSerialReplyCache.Code != 201)
				{
					// Details are posted again only on the details step, and only when the serial
					// was not already activated (code 201).
					if (!await Dispatcher.Invoke(SubmitUserDataAsync))
					{
						return;
					}
				}

				// We send the serial number and licences to be activated (if any or default)
				try
				{
					regisrationWasSuccessful = await m_galvavikLicCntlr.RegisterWithSerialAsync( CollectedData.SerialKey, m_selectedLicenses );
					// Confirmation is posted when registration succeeded, or on AgreeEULA for a
					// 201 serial. Either way, success still needs RegisterWithSerialAsync's true
					// result and a confirm reply of 200 or 204. Example: registration true and
					// confirm code 409 give false, and the generic error below is shown.
					if( regisrationWasSuccessful || CurrentRegistrationStep == RegistrationStep.AgreeEULA && m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.Code == 201 ) // Serial number already activated remotely
					{
						// We need to check for multi activations (connect usb key + connect machine   (licence is 1) )
						AppConfirmActivationRequest res = await AppConfirmActivationRequest.PostAsync( new AppConfirmActivationRequestParameters() { SerialKey = CollectedData.SerialKey }, m_galvavikLicCntlr.ProductConfig.UseSelrotoTestEnvironment );
						regisrationWasSuccessful = regisrationWasSuccessful && (res.Code == 200 || res.Code == 204);
					}
					else if( CurrentRegistrationStep == RegistrationStep.EnterActivationCode )
					{
						// On the activation-code step, errors go under the code box and the TELDEVEL
						// error code is added on its own line. The code is then cleared so it
						// shows only once.
						String additionalErrorMsg = Strings.LicenseActivationCantBeCompletedPleaseContactCustomerSupport;
						if(!String.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
						{
							additionalErrorMsg += "\n" + Strings.Error + ": " + m_galvavikLicCntlr.TeldevelErrorCode;
							m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
						}
						ActivationErrorMessageText.Text = additionalErrorMsg;
						ActivationErrorMessage.Visibility = Visibility.Visible;
						return;
					}
					else
					{
						// On other steps the banner shows the controller's error code once if
						// there is one, otherwise a generic activation error.
						if(string.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
						{
							this.ErrorControl.ErrorTitleText = Strings.LicenseActivationError;
							this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
							this.ErrorControl.ErrorLevel = Errors.error;
							this.ErrorControl.Visibility = Visibility.Visible;
						}
						else
						{
							this.DisplayUniqueErrorCodeMsg(m_galvavikLicCntlr.TeldevelErrorCode);
							m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
						}
						return;
					}
				}
				catch(Exception e)
				{
					// Exceptions follow the same split as failures. A geofence error requests
					// shutdown, every exception is logged, and the message goes under the code box
					// or to the banner depending on the step.
					if( e.Message.Contains( "returned geofence error", StringComparison.OrdinalIgnoreCase ) )
					{
						Application.Current.Shutdown();
					}
					LicensingCommunicationServer.Send( new LicenseException() { Message = $"{ e }" } );
					if( CurrentRegistrationStep == RegistrationStep.EnterActivationCode )
					{
						String additionalErrorMsg = Strings.LicenseActivationCantBeCompletedPleaseContactCustomerSupport;
						if(!String.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
						{
							additionalErrorMsg += "\n" + Strings.Error + ": " + m_galvavikLicCntlr.TeldevelErrorCode;
							m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
						}
						ActivationErrorMessageText.Text = additionalErrorMsg;
						ActivationErrorMessage.Visibility = Visibility.Visible;
						return;
					}
					else
					{
						if(string.IsNullOrEmpty(m_galvavikLicCntlr.TeldevelErrorCode))
						{
							this.ErrorControl.ErrorTitleText = Strings.LicenseActivationError;
							this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
							this.ErrorControl.ErrorLevel = Errors.error;
							this.ErrorControl.Visibility = Visibility.Visible;
						}
						else
						{
							this.DisplayUniqueErrorCodeMsg(m_galvavikLicCntlr.TeldevelErrorCode);
							m_galvavikLicCntlr.TeldevelErrorCode = string.Empty;
						}
					}
					return;
				}
			}

			// A false flag here comes from the legacy path or from the confirmation check. Where
			// the message appears again depends on the step.
			if (!regisrationWasSuccessful)
			{
				if (CurrentRegistrationStep == RegistrationStep.EnterActivationCode)
				{
					ActivationErrorMessageText.Text = Strings.LicenseActivationCantBeCompletedPleaseContactCustomerSupport;
					ActivationErrorMessage.Visibility = Visibility.Visible;
				}
				else
				{
					this.ErrorControl.ErrorTitleText = Strings.LicenseActivationError;
					this.ErrorControl.ErrorMessageText = Strings.PleaseContactCustomerSupport;
					this.ErrorControl.ErrorLevel = Errors.error;
					this.ErrorControl.Visibility = Visibility.Visible;
				}
			}
			else
			{
				ActivationSuccessMessage.Visibility = Visibility.Visible;
				DialogResult = true;
				Close();
			}
		}

		/// <summary>
		/// Done counterpart of NextButton_Click: the same wait timer and button restoration, but it
		/// drives RunActivationSquence and the activation-code box. DoneButton is re-enabled
		/// afterwards even if the dialog stays open on an error.
		/// </summary>
		private async void DoneButton_Click(object sender, RoutedEventArgs e)
		{
			ErrorControl.Visibility = Visibility.Hidden;
			Mouse.OverrideCursor = Cursors.Wait;
			PreviousButton.IsEnabled = false;
			BindingOperations.ClearBinding(DoneButton, IsEnabledProperty);
			DoneButton.IsEnabled = false;
			ActivationSuccessMessage.Visibility = Visibility.Hidden;
			ActivationNumberFormTextBox.IsError = false;
			ActivationErrorMessage.Visibility = Visibility.Hidden;

			if (ActivationNumberFormTextBox.IsVisible)
			{
				ActivationNumberFormTextBox.IsBusy = true;
			}

			DispatcherTimer timer = new DispatcherTimer();
			timer.Interval = TimeSpan.FromSeconds(10);
			timer.Tick += (a, c) =>
			{
				if (ErrorControl.Visibility != Visibility.Visible)
				{
					ErrorControl.ErrorLevel = Errors.warning;
					ErrorControl.ErrorTitleText = Strings.PleaseWaitEllipsis;
					ErrorControl.ErrorMessageText = Strings.YourRequestIsBeingProcessed;
					ErrorControl.Visibility = Visibility.Visible;
					ErrorControl.Cursor = Cursors.Arrow;
				}
				timer.Stop();
			};
			timer.Start();

			e.Handled = true;
			await Dispatcher.Invoke(RunActivationSquence); //Register the serial number and domain name

			Mouse.OverrideCursor = null;
			PreviousButton.IsEnabled = true;

			// On AgreeEULA the Done state follows the EULA checkbox again.
			if (CurrentRegistrationStep == RegistrationStep.AgreeEULA)
			{
                Binding binding = new Binding("IsChecked")
                {
                    Source = EULACheckBox,
                    Mode = BindingMode.OneWay
                };
                DoneButton.SetBinding(IsEnabledProperty, binding);
			}
			else
			{
				DoneButton.IsEnabled = true;
			}

			if (ActivationNumberFormTextBox.IsVisible)
			{
				ActivationNumberFormTextBox.IsBusy = false;
			}

			timer.Stop();
			if (ErrorControl.Visibility == Visibility.Visible && ErrorControl.ErrorTitleText != null && ErrorControl.ErrorTitleText.Equals(Strings.PleaseWaitEllipsis))
			{
				ErrorControl.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Makes the visible layout match CurrentRegistrationStep: one content grid, progress bars
		/// lit cumulatively (1, 2a, 2b, 3) up to the current step, button visibility and IsEnabled
		/// bindings. Some steps also reset data, so entering them starts fresh.
		/// </summary>
		private void UpdateUI(bool loadDetails = false)
		{
			switch (CurrentRegistrationStep)
			{
				// Skip page: no progress display, and the Previous button is relabelled Register
				// because it leads back to Welcome.
				case RegistrationStep.SkipRegistration:
					StepsTitle.Visibility = Visibility.Hidden;
					ProgressGrid.Visibility = Visibility.Hidden;
					ProgressStep1Bar.Visibility = Visibility.Hidden;
					ProgressStep2aBar.Visibility = Visibility.Hidden;
					ProgressStep2bBar.Visibility = Visibility.Hidden;
					ProgressStep3Bar.Visibility = Visibility.Hidden;

					SkipRegistrationButton.Visibility = Visibility.Hidden;
					PreviousButton.Visibility = Visibility.Visible;
					ExitNoWatermarkButton.Visibility = Visibility.Hidden;

					SkipRegistrationContentGrid.Visibility = Visibility.Visible;
					WelcomeGrid.Visibility = Visibility.Hidden;
					Step1ContentGrid.Visibility = Visibility.Hidden;
					Step2aContentGrid.Visibility = Visibility.Hidden;
					Step2bContentGrid.Visibility = Visibility.Hidden;
					Step3ContentGrid.Visibility = Visibility.Hidden;
					RegistrationSuccessMessage.Visibility = Visibility.Hidden;
					RegistrationNumberFormTextBox.IsError = false;
					RegistrationErrorMessage.Visibility = Visibility.Hidden;
					BindingOperations.ClearBinding(NextButton, IsEnabledProperty);
					BindingOperations.ClearBinding(DoneButton, IsEnabledProperty);
					DoneButton.IsEnabled = true;
					NextButton.IsEnabled = true;
					PreviousButton.Content = Strings.Register;

					break;

				// Entering Welcome drops any serial and the legacy flag. The product config
				// decides whether the user can skip with a watermark or can only exit.
				case RegistrationStep.Welcome:
					StepsTitle.Visibility = Visibility.Hidden;
					ProgressGrid.Visibility = Visibility.Hidden;		
					CollectedData.SerialKey = string.Empty;
					RegistrationNumberFormTextBox.Text = string.Empty;

					if (m_galvavikLicCntlr.ProductConfig.ShowWatermarkWhenUnregistered)
					{
						SkipRegistrationButton.Visibility = Visibility.Visible;
						ExitNoWatermarkButton.Visibility = Visibility.Hidden;
					}
					else
					{
						SkipRegistrationButton.Visibility = Visibility.Hidden;
						ExitNoWatermarkButton.Visibility = Visibility.Visible;
					}
					PreviousButton.Visibility = Visibility.Hidden;
					NextButton.IsEnabled = true;
					DoneButton.IsEnabled = true;
					m_usedZennoNiaSerial = false;
					SkipRegistrationContentGrid.Visibility = Visibility.Hidden;
					WelcomeGrid.Visibility = Visibility.Visible;
					Step1ContentGrid.Visibility = Visibility.Hidden;
					Step2aContentGrid.Visibility = Visibility.Hidden;
					Step2bContentGrid.Visibility = Visibility.Hidden;
					Step3ContentGrid.Visibility = Visibility.Hidden;
					ShowActivationStep = false;
					PreviousButton.Content = Strings.Previous;

					break;

				// Entering the serial step clears the serial, the chosen licences and both flags.
				// Returning here from a later step therefore always means entering and submitting
				// the serial again.
				case RegistrationStep.EnterRegistration:
					StepsTitle.Visibility = Visibility.Visible;
					ProgressGrid.Visibility = Visibility.Visible;
					ProgressStep1Bar.Visibility = Visibility.Visible;
					ProgressStep2aBar.Visibility = Visibility.Hidden;
					ProgressStep2bBar.Visibility = Visibility.Hidden;
					ProgressStep3Bar.Visibility = Visibility.Hidden;
					m_selectedLicenses = new List<LicenseData>();
					CollectedData.SerialKey = string.Empty;
					RegistrationNumberFormTextBox.Text = string.Empty;
					m_usedZennoNiaSerial = false;
					m_serialSubmittedSuccessfully = false;
					SkipRegistrationButton.Visibility = Visibility.Hidden;
					PreviousButton.Visibility = Visibility.Visible;
					ExitNoWatermarkButton.Visibility = Visibility.Hidden;
					BindingOperations.ClearBinding(NextButton, IsEnabledProperty);
					SkipRegistrationContentGrid.Visibility = Visibility.Hidden;
					WelcomeGrid.Visibility = Visibility.Hidden;
					Step1ContentGrid.Visibility = Visibility.Visible;
					Step2aContentGrid.Visibility = Visibility.Hidden;
					Step2bContentGrid.Visibility = Visibility.Hidden;
					Step3ContentGrid.Visibility = Visibility.Hidden;
					RegistrationSuccessMessage.Visibility = Visibility.Hidden;
					RegistrationNumberFormTextBox.IsError = false;
					RegistrationErrorMessage.Visibility = Visibility.Hidden;
					RegistrationNumberFormTextBox.Focus();
					break;

				// The EULA row is 180 high here and 100 on the skip branch. The tick is cleared on
				// every entry and Next's IsEnabled is bound one-way to it, so Next is enabled only
				// after a fresh tick.
				case RegistrationStep.AgreeEULA:
					StepsTitle.Visibility = Visibility.Visible;
					ProgressGrid.Visibility = Visibility.Visible;
					EULAHeaderRow.Height = new GridLength(180);
					RegistrationNumberFormTextBox.IsBusy = false;
					ProgressStep1Bar.Visibility = Visibility.Visible;
					ProgressStep2aBar.Visibility = Visibility.Visible;
					ProgressStep2bBar.Visibility = Visibility.Hidden;
					ProgressStep3Bar.Visibility = Visibility.Hidden;
					StepsTitle.Visibility = Visibility.Visible;
					ProgressGrid.Visibility = Visibility.Visible;
					SkipRegistrationButton.Visibility = Visibility.Hidden;
					PreviousButton.Visibility = Visibility.Visible;
					SkipRegistrationContentGrid.Visibility = Visibility.Hidden;
					WelcomeGrid.Visibility = Visibility.Hidden;
					Step1ContentGrid.Visibility = Visibility.Hidden;
					Step2aContentGrid.Visibility = Visibility.Visible;
					Step2bContentGrid.Visibility = Visibility.Hidden;
					Step2cLegacyContentGrid.Visibility = Visibility.Hidden;
					Step3ContentGrid.Visibility = Visibility.Hidden;
					EULACheckBox.IsChecked = false;
					Binding binding = new Binding("IsChecked");                   
					binding.Source = EULACheckBox;
					binding.Mode = BindingMode.OneWay;
					BindingOperations.ClearBinding(NextButton, IsEnabledProperty);
					NextButton.SetBinding(IsEnabledProperty, binding);
					ShowActivationStep = false;
					break;

				// Same EULA grid, but Done rather than Next is bound to the tick. Previous is
				// hidden for EULA-only legacy contexts, which start on this step.
				case RegistrationStep.AgreeEULASkipRegistration:
					StepsTitle.Visibility = Visibility.Visible;
					ProgressGrid.Visibility = Visibility.Hidden;
					EULAHeaderRow.Height = new GridLength(100);
					ProgressStep1Bar.Visibility = Visibility.Hidden;
					ProgressStep2aBar.Visibility = Visibility.Hidden;
					ProgressStep2bBar.Visibility = Visibility.Hidden;
					ProgressStep3Bar.Visibility = Visibility.Hidden;
					SkipRegistrationButton.Visibility = Visibility.Hidden;

					if (UseLegacyRegistration && m_galvavikLicCntlr.GetLegacyRegistrationContext().IsEULAOnly())
					{
						PreviousButton.Visibility = Visibility.Hidden;
					}
					else
					{
						PreviousButton.Visibility = Visibility.Visible;
					}

					SkipRegistrationContentGrid.Visibility = Visibility.Hidden;
					WelcomeGrid.Visibility = Visibility.Hidden;
					Step1ContentGrid.Visibility = Visibility.Hidden;
					Step2aContentGrid.Visibility = Visibility.Visible;
					Step2bContentGrid.Visibility = Visibility.Hidden;
					Step3ContentGrid.Visibility = Visibility.Hidden;
					EULACheckBox.IsChecked = false;
					Binding binding2 = new Binding("IsChecked");                   
					binding2.Source = EULACheckBox;
					binding2.Mode = BindingMode.OneWay;
					BindingOperations.ClearBinding(DoneButton, IsEnabledProperty);
					DoneButton.SetBinding(IsEnabledProperty, binding2);
					PreviousButton.Content = Strings.Previous;
					break;

				// The legacy grid appears only when a legacy serial was accepted with a legacy
				// context; otherwise the new details grid is shown. The matching privacy box is
				// unticked on each entry.
				case RegistrationStep.EnterDetails:
					StepsTitle.Visibility = Visibility.Visible;
					ProgressGrid.Visibility = Visibility.Visible;
					ProgressStep1Bar.Visibility = Visibility.Visible;
					ProgressStep2aBar.Visibility = Visibility.Visible;
					ProgressStep2bBar.Visibility = Visibility.Visible;
					ProgressStep3Bar.Visibility = Visibility.Hidden;
					BindingOperations.ClearBinding(NextButton, IsEnabledProperty);
					BindingOperations.ClearBinding(DoneButton, IsEnabledProperty);
					NextButton.IsEnabled = true;
					SkipRegistrationButton.Visibility = Visibility.Hidden;
					PreviousButton.Visibility = Visibility.Visible;
					SkipRegistrationContentGrid.Visibility = Visibility.Hidden;
					WelcomeGrid.Visibility = Visibility.Hidden;
					Step1ContentGrid.Visibility = Visibility.Hidden;
					Step2aContentGrid.Visibility = Visibility.Hidden;
					Step2bContentGrid.Visibility = Visibility.Hidden;

					if (UseLegacyRegistration && m_usedZennoNiaSerial)
					{
						Step2cLegacyContentGrid.Visibility = Visibility.Visible;
						Step2bContentGrid.Visibility = Visibility.Hidden;
						LegacyPrivacyCheckBox.IsChecked = false;
					}
					else
					{
						Step2cLegacyContentGrid.Visibility = Visibility.Hidden;
						Step2bContentGrid.Visibility = Visibility.Visible;
						PrivacyCheckBox.IsChecked = false;
					}

					Step3ContentGrid.Visibility = Visibility.Hidden;
					break;

				// Clearing ConfirmationToken means a fresh code must be supplied before
				// RunActivationSquence accepts this step. It also raises a token change, which
				// refreshes Next visibility through the constructor's hook.
				case RegistrationStep.EnterActivationCode:
					StepsTitle.Visibility = Visibility.Visible;
					ProgressGrid.Visibility = Visibility.Visible;
					ProgressStep1Bar.Visibility = Visibility.Visible;
					ProgressStep2aBar.Visibility = Visibility.Visible;
					ProgressStep2bBar.Visibility = Visibility.Visible;
					ProgressStep3Bar.Visibility = Visibility.Visible;
					SkipRegistrationButton.Visibility = Visibility.Hidden;
					PreviousButton.Visibility = Visibility.Visible;
					SkipRegistrationContentGrid.Visibility = Visibility.Hidden;
					WelcomeGrid.Visibility = Visibility.Hidden;
					Step1ContentGrid.Visibility = Visibility.Hidden;
					Step2aContentGrid.Visibility = Visibility.Hidden;
					Step2bContentGrid.Visibility = Visibility.Hidden;
					Step3ContentGrid.Visibility = Visibility.Visible;
					CollectedData.ConfirmationToken = string.Empty;
					ActivationSuccessMessage.Visibility = Visibility.Hidden;
					ActivationNumberFormTextBox.IsError = false;
					ActivationErrorMessage.Visibility = Visibility.Hidden;
					if (!ShowActivationStep)
					{
						ShowActivationStep = true;
					}
					break;			
			}
		}

		/// <summary>
		/// Removes every match of pattern from a text box, optionally upper-casing the text first,
		/// without re-entering the caller's TextChanged handler. The handler is detached while Text
		/// is replaced and reattached afterwards. The caret is put back at its previous index so
		/// typing continues in place.
		/// </summary>
		private void ValidateTextBoxWithPattern(
  object sender,
  string pattern,
  TextChangedEventHandler eventListner,
  bool makeUppercase = false)
		{
			var tb = sender as TextBox;
			if (tb == null)
				return;

			int caret = tb.SelectionStart;

			tb.TextChanged -= eventListner;
			tb.Text = Regex.Replace(
						  makeUppercase ? tb.Text.ToUpper() : tb.Text,
						  pattern,
						  "");
			tb.TextChanged += eventListner;

			tb.Select(caret, 0);
		}


		//Handles the event of the form text changed. 
		private void RegistrationNumberFormTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Any edit invalidates an earlier submission and clears all messages, so the next Next
			// submits the serial again.
			e.Handled = true;

			m_serialSubmittedSuccessfully = false;
			RegistrationNumberFormTextBox.IsError = false;
			RegistrationErrorMessage.Visibility = Visibility.Hidden;
			RegistrationSuccessMessage.Visibility = Visibility.Hidden;
			ErrorControl.Visibility = Visibility.Hidden;

			// Upper-casing happens before filtering, so lowercase letters survive as capitals. For
			// example, "ab-12!" becomes "AB-12".
			ValidateTextBoxWithPattern(sender,
						   @"(?![A-Z0-9-]).",      // allow A-Z, 0-9 and dash
						   RegistrationNumberFormTextBox_TextChanged,
						   makeUppercase: true);

			var tb = sender as TextBox;

			if (tb == null)
			{
				return;
			}

			// A complete serial triggers Next automatically, which submits it. The user's own Next
			// press then advances to the EULA through the two-phase flag. Example: typing the 35th
			// character of a six-part serial fires the submission.
			if (IsValidTeldevelSerial(tb.Text) || (IsValidLegacySerial(tb.Text) && m_useLegacyRegistration))
			{
				NextButton.IsEnabled = true;
				NextButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			}
			else
			{
				NextButton.IsEnabled = false;
			}
		}

		//Handles the event of the form text changed. 
		private void ActivationNumberFormTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			e.Handled = true;
			ActivationNumberFormTextBox.IsError = false;
			ActivationSuccessMessage.Visibility = Visibility.Hidden;
			ActivationErrorMessage.Visibility = Visibility.Hidden;
			ErrorControl.Visibility = Visibility.Hidden;

			// Dashes are removed here too, so the activation code holds letters and digits only.
			// Done is enabled as soon as any character remains.
			ValidateTextBoxWithPattern(sender,
						   @"(?![A-Z0-9]).",      // allow A-Z and 0-9
						   ActivationNumberFormTextBox_TextChanged,
						   makeUppercase: true);

			var tb = sender as TextBox;

			if (tb == null)
			{
				return;
			}

			DoneButton.IsEnabled = string.IsNullOrEmpty(tb.Text) == false;
		}

		/// <summary>
		/// Blocks paste in the confirmation box, so its text can only be typed.
		/// </summary>
		private void EmailConfirmTextBox_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if(e.Command == ApplicationCommands.Paste){
				e.Handled = true;
				e.CanExecute = false;
			}
		}

		/// <summary>
		/// Refills the state list with the states whose ISO code matches the chosen country,
		/// compared case-insensitively and sorted. A state from a 202 reply is applied and the box
		/// disabled after the list is rebuilt.
		/// </summary>
		private void CountryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var cb = sender as ComboBox;
			if (cb == null || cb.SelectedItem == null)
			{
				return;
			}

			object item = cb.SelectedItem;

			if (item is ComboBoxTuple)
			{
				var selectedItem = (ComboBoxTuple)item;
				if (m_galvavikLicCntlr.BIMGetListsRequestReplyCache.States != null)
				{
					List<string> stateList = m_galvavikLicCntlr.BIMGetListsRequestReplyCache.States.FindAll(x => x.CountryIsoCode.Equals(selectedItem.SelectedValue, StringComparison.OrdinalIgnoreCase)).Select(x => x.StateName).ToList();
					stateList.Sort();
					StateComboBox.ItemsSource = stateList;

					if (m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.Code == 202 && m_galvavikLicCntlr.BIMSubmitSerialReplyCache?.UserData != null && !string.IsNullOrEmpty(m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.UserStateRegion))
					{
						CollectedData.UserStateRegion = m_galvavikLicCntlr.BIMSubmitSerialReplyCache.UserData.UserStateRegion;
						StateComboBox.IsEnabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Refills production types for the chosen industry, skipping entries that have no
		/// industry. FormDataValid requires a choice only when this list is non-empty.
		/// </summary>
		private void IndustryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var cb = sender as ComboBox;
			if (cb == null || cb.SelectedItem == null)
			{
				return;
			}

			string selectedItem = cb.SelectedItem.ToString();
			if (m_galvavikLicCntlr.BIMGetListsRequestReplyCache.Productions != null)
			{
				List<string> productionTypes = m_galvavikLicCntlr.BIMGetListsRequestReplyCache.Productions.FindAll( x => ! string.IsNullOrEmpty(x.Industry) && x.Industry.Equals( selectedItem, StringComparison.OrdinalIgnoreCase)).Select( x => x.TypeOfProduction).ToList();
				productionTypes.Sort();
				ProductionTypeComboBox.ItemsSource = productionTypes;
			}
		}

		private void EmailConfirmTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			e.Handled = true;

			FormTextBox tb = sender as FormTextBox;

			if (tb == null)
			{
				return;
			}

			tb.IsError = false;
			bool? emailsMatch = CollectedData?.CustomerEmail?.Equals(tb.Text, StringComparison.OrdinalIgnoreCase);
			if (emailsMatch != true)
			{
				tb.ErrorText = Strings.EmailAndConfirmEmailFieldsDontMatch;
				tb.IsError = true;
			}
		}


		/// <summary>
		/// Exit means no registration and no watermark fallback: the flag is cleared, the dialog
		/// result is set to false and application shutdown is requested.
		/// </summary>
		private void ExitButton_Click(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			m_galvavikLicCntlr.SkipLicenseAndShowWatermark = false;
			DialogResult = false;
			System.Windows.Application.Current.Shutdown();
			this.Close();
		}

        /// <summary>
        /// Only line breaks are removed, and the postal code is upper-cased as it is typed.
        /// </summary>
        private void ZIPTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
			ValidateTextBoxWithPattern(sender,
						   @"\n",      //Forbid Line breaks
						   ZIPTextBox_TextChanged,
						   makeUppercase: true);
		}

		/// <summary>
		/// Opens the link in the default browser. UseShellExecute is needed to start a URL on .NET
		/// Core and later.
		/// </summary>
		private void PrivacyPolicy_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
			e.Handled = true;
		}

		/// <summary>
		/// Hides the banner only when it shows the privacy-policy message, leaving other errors in
		/// place.
		/// </summary>
		private void PrivacyCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			if (ErrorControl.Visibility == Visibility.Visible && ErrorControl.ErrorMessageText.Equals(Strings.ToContinueToActivateTheProductPleaseReviewThePrivacyPolicyAndCheckTheBoxToAcceptItsTerms))
			{
				ErrorControl.Visibility = Visibility.Hidden;
			}
			e.Handled = true;
		}
		/// <summary>
		/// Any edit clears that field's error marker. Validation runs again only on submit.
		/// </summary>
		private void LegacyTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			FormTextBox tb = sender as FormTextBox;

			if (tb != null)
			{
				tb.IsError = false;
			}
			e.Handled = true;
		}

		/// <summary>
		/// Changing the country clears its error marker.
		/// </summary>
		private void LegacyCountryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			FormComboBox cb = sender as FormComboBox;
			if (cb != null)
			{
				cb.IsError = false;
			}
			e.Handled = true;
		}
		#endregion

		#region Display Settings

		/// <summary>
		/// Fits the window to the display that holds its handle. Example with the default 836: on a
		/// 768-high display, MinHeight, MaxHeight and Height all become 768; on a 1080-high display
		/// the window is 836 high and can grow to 1080.
		/// </summary>
		private void Update_Window_Height()
		{
			double screenHeight = Framework.UI.UnifiedDisplayManager.DisplayManager.GetDisplayFromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle).GetCurrentBoundsIgnoreDiscrepancy.Height;
			if (defaultWindowHeight > screenHeight)
			{
				MinHeight = screenHeight;
				MaxHeight = screenHeight;
				Height = screenHeight;
			}
			else
			{
				MinHeight = defaultWindowHeight;
				MaxHeight = screenHeight;
				Height = defaultWindowHeight;
			}
		}

        /// <summary>
        /// Fits the height again whenever the display manager reports a settings change.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
			Update_Window_Height();
        }

        #endregion
    }
}
