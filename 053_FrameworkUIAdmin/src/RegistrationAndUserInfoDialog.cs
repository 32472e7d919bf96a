/*
 * Drives a dialog that takes a product serial plus the user's contact details and registers the
 * product with the licensing service. The constructor initialises the registration object for a
 * product category, pre-fills the stored serial, and loads saved user information from the
 * registry into an editable copy. RegisterProduct validates both inputs and hands off to
 * SendUserInfo. SendUserInfo saves and posts the details on a background task behind a wait
 * dialog. It then returns to the UI thread, where FinalizeSendUserInfo asks for the remaining days
 * and commits the serial and timeout. Serials starting with "AVTS" skip the service and go through
 * CheckAvTestMode.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;

using Microsoft.Win32;

using Components.UI.WindowedControls;

using FrameWork.Debug.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Framework.UI.Commands;
using Framework.UI.Localization;

namespace Framework.UI.Admin
{
	public class RegistrationAndUserInfoDialog : DialogModel, INotifyPropertyChanged
	{
		/// <summary>
		/// Backs AllowContinue; the metadata default is false, but the constructor overwrites it
		/// from allowContinueWithEmptySerial.
		/// </summary>
		public static readonly DependencyProperty AllowContinueProperty =
		DependencyProperty.Register("AllowContinue", typeof(bool), typeof(RegistrationAndUserInfoDialog), new PropertyMetadata(false));

		/// <summary>
		/// Serial as typed in the dialog; it starts as the registration object's stored serial, and
		/// every check and service call below uses this value rather than the stored one.
		/// </summary>
		private string _EnteredSerial;

		private Registration _Registration;

		private bool _AllowContinueWithEmptySerial = true;

		private UserInfoDialogModel _oldUserInfo;

		/// <summary>
		/// Editable clone of the registry snapshot, exposed as NewUserInfo; RegisterProduct
		/// validates it and SendUserInfo writes it to the registry and sends it.
		/// </summary>
		private UserInfoDialogModel _newUserInfo;

		public event PropertyChangedEventHandler PropertyChanged;

		public RegistrationAndUserInfoDialog(ProductCategory productCategory, bool allowContinueWithEmptySerial = true)
		{
			AllowContinueWithEmptySerial = allowContinueWithEmptySerial;

			// Init for the category has to run before GetRegistrationObject, which returns the
			// object this dialog then queries and updates.
			Registration.InitRegistrationObject(productCategory);
			_Registration = Registration.GetRegistrationObject();

			_EnteredSerial = _Registration.SerialNumber();
			AllowContinue = allowContinueWithEmptySerial;

			// Load UserInfo from registry
			RegistryKey key = UserInfoDialogModel.GetUserInfoRegistryKey();
			_oldUserInfo = new UserInfoDialogModel();
			_oldUserInfo.EditMode = true;
			_oldUserInfo.LoadFromRegistry(key);
			_newUserInfo = (UserInfoDialogModel)_oldUserInfo.Clone();
		}

		public string EnteredSerial
		{
			get { return _EnteredSerial; }
			set { _EnteredSerial = value; }
		}

		public bool AllowContinueWithEmptySerial
		{
			get { return _AllowContinueWithEmptySerial; }
			set
			{
				// PropertyChanged is raised only on a real change, so assigning the current value
				// is silent.
				if (_AllowContinueWithEmptySerial != value)
				{
					_AllowContinueWithEmptySerial = value;

					if (PropertyChanged != null)
					{
						PropertyChanged(this, new PropertyChangedEventArgs("AllowContinueWithEmptySerial"));
					}
				}
			}
		}

		/// <summary>
		/// Unlike AllowContinueWithEmptySerial, this is a dependency property, so bindings see it
		/// through SetValue rather than PropertyChanged.
		/// </summary>
		public bool AllowContinue
		{
			get { return (bool)GetValue(AllowContinueProperty); }
			set { SetValue(AllowContinueProperty, value); }
		}

		public Registration RegistrationObject
		{
			get
			{
				return _Registration;
			}
		}

		public UserInfoDialogModel NewUserInfo
		{
			get
			{
				return _newUserInfo;
			}
		}

		public string ProductDisplayName
		{
			get
			{
				ProductCategory productCategory = _Registration.ProductCategory();
				// The enum field's Description attribute names the product, with "IxteZo" as
				// the fallback when it has none.
				FieldInfo field = productCategory.GetType().GetField(productCategory.ToString());
				string displayName = "IxteZo";
				DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes != null && attributes.Length > 0)
				{
					displayName = attributes[0].Description;
				}
				// For IxteZo names the install folder of the entry assembly picks the brand;
				// the first match wins, so a path holding both "VMC1" and "Verdi" shows "VMC".
				if (displayName.Contains("IxteZo"))
				{
					DirectoryInfo dirInfo = new DirectoryInfo(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
					if (dirInfo.FullName.Contains("VMC1")) displayName = "VMC";
					else if (dirInfo.FullName.Contains("Verdi")) displayName = "Verdi";
					else if (dirInfo.FullName.Contains("Vectar")) displayName = "Vectar";
				}

				return displayName;
			}
		}

		public string SerialInstructions
		{
			get
			{
				ProductCategory productCategory = _Registration.ProductCategory();
				// The four TC categories point to the card and case, TP_Pro to the case only, and
				// every other category to the online store account.
				if (productCategory == ProductCategory.TC2 ||
					productCategory == ProductCategory.TC2E ||
					productCategory == ProductCategory.TC2EX ||
					productCategory == ProductCategory.TCEXPRO)
				{
					return "(found on your registration card and also on your ZennoNia product case)";
				}
				if (productCategory == ProductCategory.TP_Pro)
				{
					return "(found on your product case)";
				}
				return "(found in your account at store.vendor.example, or on your registration card)";
			}
		}

		/// <summary>
		/// True when the product type is in the listed types, is any NTND or WZN type, or when the
		/// category lies outside the isTC set. For example, category TP_Pro with type TC2 gives
		/// true through the type list, while TP_Pro with an unlisted type gives false.
		/// CheckAvTestMode uses this to accept AV test serials without detected hardware.
		/// </summary>
		public bool IsSwOnlyProduct
		{
			get
			{

				bool isTC = _Registration.ProductCategory() == ProductCategory.TC2 ||
					_Registration.ProductCategory() == ProductCategory.TC2E ||
					_Registration.ProductCategory() == ProductCategory.TC2EX ||
					_Registration.ProductCategory() == ProductCategory.TCEXPRO ||
					_Registration.ProductCategory() == ProductCategory.TP_3Play ||
					_Registration.ProductCategory() == ProductCategory.TP_INS ||
					_Registration.ProductCategory() == ProductCategory.TP_Pro;

				bool isNthd = _Registration.ProductType() == ProductType.NTND3 ||
							_Registration.ProductType() == ProductType.NTND2 ||
							_Registration.ProductType() == ProductType.NTND1;

				bool isBrivavan = _Registration.ProductType() == ProductType.WZNDI ||
							 _Registration.ProductType() == ProductType.WZNCI ||
							 _Registration.ProductType() == ProductType.WZNVI;

				return _Registration.ProductType() == ProductType.TCMINI1 ||
						_Registration.ProductType() == ProductType.TC2 ||
						_Registration.ProductType() == ProductType.TC2E ||
						_Registration.ProductType() == ProductType.TC2EX ||
						_Registration.ProductType() == ProductType.TCEXP ||
						_Registration.ProductType() == ProductType.REC ||
						_Registration.ProductType() == ProductType.Studio ||
						isNthd || isBrivavan || (!isTC);
			}
		}

		public void VisitStore()
		{
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = @"https://store.vendor.example";
			// Shell execute is needed so the URL opens in the default browser instead of being
			// launched as an executable.
			psi.UseShellExecute = true;
			Process.Start(psi);
		}

		public ICommand VisitStoreCommand
		{
			get
			{
				return new DelegateCommand(VisitStore);
			}
		}

		public ICommand ContinueUnregisteredCommand
		{
			get
			{
				return new DelegateCommand(ContinueUnregistered);
			}
		}

		public ICommand RegisterProductCommand
		{
			get
			{
				return new DelegateCommand(RegisterProduct);
			}
		}

		public ICommand KeyboardOptionsCommand
		{
			get
			{
				return new DelegateCommand(KeyboardOptions);
			}
		}

		/// <summary>
		/// Callers check the "AVTS" prefix first. The serial is stored, then kept only if it
		/// carries one of the listed markers, the product is software only, or the hardware check
		/// passes; IsAvTestMode then decides whether the dialog closes. Otherwise NukeRegistration
		/// clears the stored registration and a hardware message is shown.
		/// </summary>
		private void CheckAvTestMode()
		{
			if (EnteredSerial.StartsWith("AVTS", StringComparison.OrdinalIgnoreCase))
			{
				_Registration.SetSerialNumber(EnteredSerial);

				// TC2/TC2EX/3Play.4800/TCMiniPRO.4K is also available for AV demo systems
				if (EnteredSerial.Contains("TCMINI4K") || EnteredSerial.Contains("NC1IO") || EnteredSerial.Contains("NC2IO") || EnteredSerial.Contains("3PLAYPRO") || EnteredSerial.Contains("TETRA") || IsSwOnlyProduct || Utilities.HasZennoNiaHardware())
				{
					_Registration.SetSerialNumber(EnteredSerial);

					if (_Registration.IsAvTestMode())
					{
						OpenMsgBox("AV Test Mode", "AV Test Mode.");
						Ok();
					}
					else
					{
						OpenMsgBox("Bad serial", "AV Test serial not accepted.");
					}
				}
				else
				{
					_Registration.NukeRegistration();
					OpenMsgBox("Hardware Not Detected", "ZennoNia Hardware Not Detected. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
				}

				return;
			}
		}

		/// <summary>
		/// Does nothing without user information. Otherwise it clears the sent flag, starts the
		/// work on a background task and opens the wait dialog; the task closes that dialog and
		/// continues in FinalizeSendUserInfo.
		/// </summary>
		public void SendUserInfo()
		{
			if (_newUserInfo != null)
			{
				// Clear this first that way if we have a problem if we encounter a problem we do no twarn the user, supprorting upgaded industry (school) user
				// PIS - 784
				UserInfoDialogModel.ClearHasUserInfoBeenSent();

				Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

				// Show a spinner while registration works
				WaitDialogModel waitDialog = new WaitDialogModel(
					LocalizedString.GetStringResource("PleaseWait"),
					LocalizedString.GetStringResource("PleaseWaitEllipsis")
					);

				Task.Run(() =>
				{
					// Starts as OK; if anything throws before the service call assigns it, the
					// catch leaves it OK and FinalizeSendUserInfo goes on to query the remaining
					// days.
					ZennoNiaLrsError lrsError = ZennoNiaLrsError.OK;

					try
					{
						// Save to registry in case the call should fail
						RegistryKey key = UserInfoDialogModel.GetUserInfoRegistryKey();
						_newUserInfo.SaveToRegistry(key);

						// Send to ZennoNia
						string xml;
						ZennoNiaSubscriptionCheck.SendUserInfo(EnteredSerial, _Registration.HardwareId(), _newUserInfo, out lrsError, out xml);
						if (lrsError == ZennoNiaLrsError.OK)
						{
							// The SentToZennoNia value is written only when the service returns OK.
							key.SetValue("SentToZennoNia", 1, RegistryValueKind.DWord);
						}
						else
						{
							DebugOut.FrameworkDebugOutput("Error sending User Information to ZennoNia: " + lrsError.ToString());
						}
					}
					catch
					{
						DebugOut.FrameworkDebugOutput("Unexpected error sending User Information to ZennoNia.");
					}

					// Closing the wait dialog, resetting the cursor and opening follow-up dialogs
					// touch WPF objects, so they run on the UI thread through the dispatcher.
					Application.Current.Dispatcher.Invoke(() =>
					{
						waitDialog.Ok();

						Mouse.OverrideCursor = null;

						FinalizeSendUserInfo(lrsError);
					});
				});

				OpenDialog(waitDialog);
			}
		}

		/// <summary>
		/// A send error is shown and ends here. Otherwise GetDaysLeft is called for this serial and
		/// hardware id, with OK and GracePeriod both counting as success. On success the serial is
		/// stored, the timeout is set to the returned days, and the dialog closes only if the
		/// object then reports itself registered.
		/// </summary>
		private void FinalizeSendUserInfo(ZennoNiaLrsError registrationErrorCode)
		{
			if (registrationErrorCode != ZennoNiaLrsError.OK)
			{
				// Software couldn't be registered with ZennoNia
				ShowErrorMessage(registrationErrorCode);
				return;
			}

			int daysLeft = 0;
			// Defaults kept if GetDaysLeft throws: the empty catch leaves error OK and daysLeft 0,
			// so the success path runs with a zero-day timeout.
			ZennoNiaLrsError error = ZennoNiaLrsError.OK;
			string errorMessage = null;

			Mouse.OverrideCursor = Cursors.Wait;

			try
			{
				string xml = null;
				daysLeft = ZennoNiaSubscriptionCheck.GetDaysLeft(
				   EnteredSerial,
				   _Registration.HardwareId(),
				   out error,
				   out xml);

				if (!String.IsNullOrEmpty(xml))
				{
					try
					{
						XElement xe = XElement.Parse(xml);
						errorMessage = (xe.Element("error") == null) ? "Error Message was in an unexpected format" : (string)xe.Element("error");
						if (!String.IsNullOrEmpty(errorMessage))
						{
							errorMessage = errorMessage[0].ToString().ToUpper() + errorMessage.Substring(1);
						}
					}
					catch
					{
						errorMessage = "Error Message was in an unexpected format";
					}
				}
			}
			catch { }

			Mouse.OverrideCursor = null;    // It's all over but the crying.

			if (error == ZennoNiaLrsError.OK || error == ZennoNiaLrsError.GracePeriod)
			{
				bool result = _Registration.SetSerialNumber(EnteredSerial);
				if (!result)
				{
					OpenMsgBox("Bad serial", String.Format("Registration object rejected Serial {0} for product category {1}. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html", EnteredSerial, ProductDisplayName));
					return;
				}
				_Registration.SetRegistrationTimeout(daysLeft);

				if (_Registration.IsRegistered())
				{
					Ok();
				}
				else
				{
					OpenMsgBox("Registration set timeout failed", String.Format("Registration could not set serial {0} with extra days. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html", EnteredSerial));
				}
			}
			else
			{
				ShowErrorMessage(error);
			}
		}

		/// <summary>
		/// An empty serial closes the dialog only when that is allowed, otherwise the user is asked
		/// for one. "AVTS" serials go to CheckAvTestMode. Any other serial closes without
		/// contacting the service when empty serials are allowed; otherwise the call does nothing.
		/// </summary>
		public void ContinueUnregistered()
		{
			if (String.IsNullOrEmpty(EnteredSerial) == true)
			{
				if (AllowContinueWithEmptySerial == true)
				{
					Ok();
					return;
				}

				OpenMsgBox("Requires Serial", String.Format("Serial number required for {0}. Please enter your serial number.", ProductDisplayName));
				return;
			}

			if (EnteredSerial.StartsWith("AVTS", StringComparison.OrdinalIgnoreCase))
			{
				CheckAvTestMode();
				return;
			}

			if (AllowContinueWithEmptySerial == true)
			{
				Ok();
				return;
			}
		}

		/// <summary>
		/// LicenseNotValidForDevice also clears the stored registration, and SubscriptionExpired
		/// sets the timeout to zero days. OK and GracePeriod show nothing, and any code not listed
		/// gets the generic license error.
		/// </summary>
		private void ShowErrorMessage(ZennoNiaLrsError errorCode)
		{
			switch (errorCode)
			{
				case ZennoNiaLrsError.LicenseNotValidForDevice:

					_Registration.NukeRegistration();
					OpenMsgBox("Conflict", "Serial number already registered to another machine. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
					return;
				case ZennoNiaLrsError.NoActiveLicenseForSerial:

					OpenMsgBox("Failed to Register", "An unknown error has occurred while sending your information. Please check your network connection and try again or continue unregistered.");
					return;
				case ZennoNiaLrsError.SubscriptionExpired:

					_Registration.SetRegistrationTimeout(0);
					OpenMsgBox("Subscription Expired", "This system has no time remaining on its subscription. Please check your account at https://store.vendor.example/ .");
					return;
				case ZennoNiaLrsError.ServerUnavailable:

					OpenMsgBox("Server Unavailable", "A network error has occurred. Please check the network connection and try again or continue unregistered.");
					return;
				case ZennoNiaLrsError.InvalidSerial:

					OpenMsgBox("Invalid Serial", "There was an error checking your license. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
					break;
				case ZennoNiaLrsError.RequiresLegacyRegistration:

					OpenMsgBox("Failed to Register", "An unknown error has occurred. Please check your information and try again or continue unregistered.");
					return;
				case ZennoNiaLrsError.UnknownError:

					OpenMsgBox("Failed to Register", "An unknown error has occurred. Please check your information and try again or continue unregistered.");
					return;
				case ZennoNiaLrsError.GracePeriod:
					break;
				case ZennoNiaLrsError.OK:
					break;
				default:
					OpenMsgBox("License Error", "There was an error checking your license. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
					break;
			}
		}

		/// <summary>
		/// The first failing check decides the message. Fields are inspected one by one only when
		/// IsValid is false: email, then the four address fields, then phone, then both names; if
		/// all of those pass, a general message naming the product is shown.
		/// </summary>
		public void RegisterProduct()
		{
			if (String.IsNullOrEmpty(EnteredSerial) == true)
			{
				OpenMsgBox("Requires Serial", String.Format("Serial number and user information are required for {0} registration.", ProductDisplayName));
				return;
			}

			if (EnteredSerial.StartsWith("AVTS", StringComparison.OrdinalIgnoreCase))
			{
				CheckAvTestMode();
				return;
			}

			if ((_newUserInfo == null) || (_newUserInfo.IsValid() == false))
			{
				if (_newUserInfo.HasValidEmail == false)
				{
					OpenMsgBox("Incomplete Information", "A valid email and all required fields must be entered.");
					return;
				}
				else if (String.IsNullOrEmpty(_newUserInfo.StreetAddress) ||
						 String.IsNullOrEmpty(_newUserInfo.State) ||
						 String.IsNullOrEmpty(_newUserInfo.City) ||
						 String.IsNullOrEmpty(_newUserInfo.PostalCode))
				{
					OpenMsgBox("Incomplete Information", "A valid address and all required fields must be entered.");
					return;
				}
				else if (_newUserInfo.PhoneNumber == null || _newUserInfo.PhoneNumber.Count(c => char.IsDigit(c)) < 7)
				{
					// Digits are counted anywhere in the text: "555-1234" has 7 and passes,
					// "555-12" has 5 and lands here.
					OpenMsgBox("Incomplete Information", "A valid phone number and all required fields must be entered.");
					return;
				}
				else if (String.IsNullOrEmpty(_newUserInfo.FirstName) ||
						 (String.IsNullOrEmpty(_newUserInfo.LastName)))
				{
					OpenMsgBox("Incomplete Information", "First and Last names are required.");
					return;
				}

				OpenMsgBox("Incomplete Information", String.Format("All required fields must be entered for {0} registration.", ProductDisplayName));
				return;
			}

			SendUserInfo();
		}

		/// <summary>
		/// The copy is rebuilt from the category alone, so it reloads the stored serial and
		/// registry user info, always allows an empty serial, and drops any edits made here.
		/// </summary>
		public override object Clone()
		{
			return new RegistrationAndUserInfoDialog(this.RegistrationObject.ProductCategory(), true);
		}

		private void OpenMsgBox(string title, string message)
		{
			DialogModel.OpenDialog(new MessageDialogModel(title, message), TemplatedDialog);
		}

		private void KeyboardOptions()
		{
			// Runs control with input.dll as its argument, opening that Control Panel applet.
			string dll = @"input.dll";

			SystemUtilities.RunCommandLine("control", dll);
		}
	}
}
