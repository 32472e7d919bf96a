/*
 * Drives a serial-only registration dialog whose Continue command checks the typed serial against
 * the licensing service and stores it in the registration object. Continue runs in a loop. After
 * an empty-serial or "AVTS" check, it either trusts an existing unlocked registration or asks the
 * service for remaining days, then acts on the returned error code. A NoActiveLicenseForSerial
 * answer may open the user information form once and, if that sends, rerun the whole check. NTRX
 * and TCEXPRO fall back to the legacy RegistrationWindow through OpenOldRegistration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Xml.Linq;

using Microsoft.Win32;

using Components.UI.WindowedControls;

using FrameWork.Debug.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Framework.UI.Commands;

namespace Framework.UI.Admin
{

	public class RegistrationDialogModel : DialogModel, INotifyPropertyChanged
	{
		private string _EnteredSerial;
		private Registration _Registration;

		private bool _AllowContinueWithEmptySerial = true;
		/// <summary>
		/// Defaults to true. When false, OpenMsgBox shows plain message boxes, and a
		/// NoActiveLicenseForSerial answer closes the dialog without the user information form.
		/// </summary>
		private bool _ZennoNiaStylesSupported = true;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Same setup as the combined dialog but without user information: init the registration
		/// object for the category and pre-fill the stored serial.
		/// </summary>
		public RegistrationDialogModel(ProductCategory productCategory, bool allowContinueWithEmptySerial = true)
		{
			AllowContinueWithEmptySerial = allowContinueWithEmptySerial;

			Registration.InitRegistrationObject(productCategory);
			_Registration = Registration.GetRegistrationObject();
			_EnteredSerial = _Registration.SerialNumber();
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

		public Registration RegistrationObject
		{
			get
			{
				return _Registration;
			}
		}

		public string ProductDisplayName
		{
			get
			{
				// Only the first matching description branch runs; each then looks at the entry
				// assembly's folder path and keeps the description when no folder text matches.
				ProductCategory productCategory = _Registration.ProductCategory();
				FieldInfo field = productCategory.GetType().GetField(productCategory.ToString());
				string displayName = "IxteZo";
				DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes != null && attributes.Length > 0)
				{
					displayName = attributes[0].Description;
				}

				// VMC serial can live in any string with IxteZo/Vectar etc.
				// if this is a VMC, just display VMC.
				if (displayName.Contains("IxteZo"))
				{
					DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
					if (dirInfo.FullName.Contains("VMC1")) displayName = "VMC";
				}
				else if (displayName.Contains("ZennoNia NC1"))
				{
					DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
					if (dirInfo.FullName.Contains("ZennoNia NC2 IO")) displayName = "ZennoNia NC2";
				}
				else if (displayName.Contains("ZennoNia"))
				{
					DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
					if (dirInfo.FullName.Contains("Selroto IO Module")) displayName = "Viz IO";
				}

				return displayName;
			}
		}

		public string SerialInstructions
		{
			get
			{
				ProductCategory productCategory = _Registration.ProductCategory();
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
		/// True only for NTRX and TCEXPRO. SupportsLicenseCreationForm is its inverse, so every
		/// other category is offered the user information form instead of the legacy window.
		/// </summary>
		public bool CanUseOldRegistration
		{
			get
			{
				if (_Registration.ProductCategory() == ProductCategory.NTRX ||
					_Registration.ProductCategory() == ProductCategory.TCEXPRO)
				{
					return true;
				}

				return false;
			}
		}

		public bool SupportsLicenseCreationForm
		{
			get
			{
				return (!CanUseOldRegistration);
			}
		}

		/// <summary>
		/// Compared with RegistrationAndUserInfoDialog, isTC here includes type TC2Mini1 but not
		/// category TCEXPRO. The accepted types add TCMINI2, TCMINI3, VRMV1, VRMV2 and TC2Mini2 and
		/// drop the WZN types. For example, category TC2 with type TC2Mini1 is in the TC set but
		/// not in the type list, so the result is false.
		/// </summary>
		public bool IsSwOnlyProduct
		{
			get
			{
				bool isTC = _Registration.ProductCategory() == ProductCategory.TC2 ||
					_Registration.ProductCategory() == ProductCategory.TC2E ||
					_Registration.ProductCategory() == ProductCategory.TC2EX ||
					_Registration.ProductCategory() == ProductCategory.TP_3Play ||
					_Registration.ProductCategory() == ProductCategory.TP_INS ||
					_Registration.ProductCategory() == ProductCategory.TP_Pro ||
					_Registration.ProductType() == ProductType.TC2Mini1;

				bool isTC2Mini2 = _Registration.ProductType() == ProductType.TC2Mini2;

				bool isNthd = _Registration.ProductType() == ProductType.NTND3 ||
							_Registration.ProductType() == ProductType.NTND2 ||
							_Registration.ProductType() == ProductType.NTND1;

				bool isVRMNirvana = _Registration.ProductType() == ProductType.VRMV1 ||
							_Registration.ProductType() == ProductType.VRMV2;

				return _Registration.ProductType() == ProductType.TCMINI1 ||
						_Registration.ProductType() == ProductType.TCMINI2 ||
						_Registration.ProductType() == ProductType.TCMINI3 ||
						_Registration.ProductType() == ProductType.TC2 ||
						_Registration.ProductType() == ProductType.TC2E ||
						_Registration.ProductType() == ProductType.TC2EX ||
						_Registration.ProductType() == ProductType.TCEXP ||
						_Registration.ProductType() == ProductType.REC ||
						_Registration.ProductType() == ProductType.Studio ||
						isNthd || isVRMNirvana || isTC2Mini2 || (!isTC);
			}
		}

		/// <summary>
		/// Only TP_INS widens the user information destination from the default to All.
		/// </summary>
		public bool SendUserInfoToBrivavan
		{
			get
			{
				return _Registration.ProductCategory() == ProductCategory.TP_INS;
			}
		}

		/// <summary>
		/// Closes the dialog only when the legacy window reports success.
		/// </summary>
		public void UseOldRegistration()
		{
			if (OpenOldRegistration() == true)
			{
				Ok();
			}
		}

		public void VisitStore()
		{
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = @"https://store.vendor.example";
			psi.UseShellExecute = true;
			Process.Start(psi);
		}

		public ICommand UseOldRegistrationCommand
		{
			get
			{
				return new DelegateCommand(UseOldRegistration);
			}
		}

		public ICommand VisitStoreCommand
		{
			get
			{
				return new DelegateCommand(VisitStore);
			}
		}

		public ICommand ContinueCommand
		{
			get
			{
				return new DelegateCommand(Continue);
			}
		}

		public ICommand KeyboardOptionsCommand
		{
			get
			{
				return new DelegateCommand(KeyboardOptions);
			}
		}

		public bool ZennoNiaStylesSupported
		{
			get { return _ZennoNiaStylesSupported; }
			set { _ZennoNiaStylesSupported = value; }
		}

		/// <summary>
		/// didPromptForUserInfo limits the user information form to one showing per call.
		/// shouldLoop is set only after the form reports the info as sent, so the check runs once
		/// more with the same serial.
		/// </summary>
		public void Continue()
		{
			bool didPromptForUserInfo = false;
			bool shouldLoop = false;

			do
			{
				shouldLoop = false;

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

				int daysLeft = 0;
				ZennoNiaLrsError error = ZennoNiaLrsError.OK;
				string errorMessage = null;

				bool avEntered = false;
				Mouse.OverrideCursor = Cursors.Wait;

				try
				{
					// AV test serials are stored without a service call; error stays OK and the
					// outcome is decided below by IsAvTestMode.
					if (EnteredSerial.StartsWith("AVTS", StringComparison.OrdinalIgnoreCase))
					{
						_Registration.SetSerialNumber(EnteredSerial);

						// TC2/TC2EX/3Play.4800/TCMiniPRO.4K is also available for AV demo systems
						if (avEntered ||
							EnteredSerial.Contains("NC1IO") || EnteredSerial.Contains("NC2IO") ||
							EnteredSerial.Contains("3PLAYPRO") ||
							EnteredSerial.Contains("TETRA") ||
							IsSwOnlyProduct ||
							Utilities.HasZennoNiaHardware())
						{
							_Registration.SetSerialNumber(EnteredSerial);
						}
						else
						{
							_Registration.NukeRegistration();
							OpenMsgBox("Hardware Not Detected", "ZennoNia Hardware Not Detected. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
						}
					}
					else if (_Registration.IsRegistered() &&  // we are already good to go and
							 !WindowsLock.ShouldWindowsBeLocked()) // we want to stay unlocked
					{
						_Registration.SetSerialNumber(EnteredSerial);
					}
					else // we either don't have a registration stored, or the system says
						 // we should be locked, so we need to check-verify the code.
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
				}
				catch { }

				// Also reached after the empty catch swallowed an exception, in which case error
				// is still OK and daysLeft 0.
				Mouse.OverrideCursor = null;    // It's all over but the crying.

				// AV test mode is checked before any error code, and this message always uses a
				// plain MessageBox whatever the styles flag.
				if (_Registration.IsAvTestMode())
				{
					MessageBox.Show("AV Test Mode.");
					Ok();
				}
				else if (error == ZennoNiaLrsError.LicenseNotValidForDevice)
				{
					_Registration.NukeRegistration();
					OpenMsgBox("Conflict", "Serial number already registered to another machine. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
				}
				else if (error == ZennoNiaLrsError.NoActiveLicenseForSerial)
				{
					//When we have "no active license" error, clear the HasUserInfoBeenSent in case the user has previously 
					//canceled the user info dialog. We want to send user info to ZennoNia in this case. However, do not show the user info form if not necessary
					UserInfoDialogModel.ClearHasUserInfoBeenSent();

					// NTRX and TCEXPRO skip the form and go straight to the legacy window with the
					// serial filled in.
					if (SupportsLicenseCreationForm == false)
					{
						if (OpenOldRegistration(EnteredSerial) == true)
						{
							Ok();
						}
					}
					else if (didPromptForUserInfo == false)
					{
						// we have to check if it is ZennoNia styles or not.

						if (ZennoNiaStylesSupported == true)
						{
							UserInfoDestination dest = UserInfoDestination.ZennoNia;
							if (SendUserInfoToBrivavan == true)
							{
								dest = UserInfoDestination.All;
							}
							// The form sends the details itself; if the sent check then passes the
							// loop reruns the license check, otherwise the legacy window is
							// offered.
							UserInfoDialogModel.OpenDialogAndSendUserInfo(
								EnteredSerial,
								RegistrationObject.HardwareId(),
								dest);

							if (UserInfoDialogModel.HasUserInfoBeenSentToZennoNia() == true)
							{
								shouldLoop = true;
							}
							else if (this.OpenOldRegistration(EnteredSerial) == true)
							{
								Ok();
							}

							didPromptForUserInfo = true;
						}
						else
						{
							Ok();
						}
					}
					else
					{
						// Reached on a second NoActiveLicenseForSerial after the form was already
						// shown in this call.
						OpenMsgBox("License creation failed", "Failed to create license. Check that the serial number was entered correctly, or please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
					}
				}
				else if (error == ZennoNiaLrsError.SubscriptionExpired)
				{
					_Registration.SetRegistrationTimeout(0);
					OpenMsgBox("Subscription Expired", "This system has no time remaining on its subscription. Please check your account at https://store.vendor.example/ .");
				}
				else if (error == ZennoNiaLrsError.ServerUnavailable ||
						 error == ZennoNiaLrsError.RequiresLegacyRegistration ||
						 error == ZennoNiaLrsError.UnknownError)
				{
					// For categories without the legacy route, OpenOldRegistration shows a license
					// error and returns false, so the dialog stays open.
					if (OpenOldRegistration(EnteredSerial) == true)
					{
						Ok();
					}
				}
				else if (error == ZennoNiaLrsError.OK || error == ZennoNiaLrsError.GracePeriod)
				{
					bool result = _Registration.SetSerialNumber(EnteredSerial);
					if (!result)
					{
						OpenMsgBox("Bad serial", String.Format("Registration object rejected Serial {0} for product category {1}. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html", EnteredSerial, ProductDisplayName));
						// continue jumps to the while test; shouldLoop was reset at the top and
						// this branch leaves it false, so the loop ends after the message.
						continue;
					}
					_Registration.SetRegistrationTimeout(daysLeft);

					if (_Registration.IsRegistered())
					{
						Ok();
					}
					else if (this.OpenOldRegistration(EnteredSerial) == true)
					{
						Ok();
					}
				}
				else
				{
					OpenMsgBox("License Error", "There was an error checking your license. Please contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
				}
			} while (shouldLoop);
		}

		public override object Clone()
		{
			return new RegistrationDialogModel(this.RegistrationObject.ProductCategory(), true);
		}

		private void OpenMsgBox(string title, string message)
		{
			// Styled boxes go through the dialog framework with TemplatedDialog; otherwise a WPF
			// MessageBox with the same title and text is shown.
			if (ZennoNiaStylesSupported == true)
			{
				DialogModel.OpenDialog(new MessageDialogModel(title, message), TemplatedDialog);
				return;
			}

			MessageBox.Show(message, title);
		}

		private void KeyboardOptions()
		{
			string dll = @"input.dll";

			SystemUtilities.RunCommandLine("control", dll);
		}

		/// <summary>
		/// Returns true only when the legacy window closes with a true dialog result; it gets the
		/// serial when one is passed and is disposed by the using block. Other categories log, show
		/// a license error and return false.
		/// </summary>
		private bool OpenOldRegistration(string serialToUse = null)
		{
			bool retVal = false;

			if (CanUseOldRegistration == true)
			{
				using (RegistrationWindow registrationWindow = new RegistrationWindow())
				{
					if (serialToUse != null)
					{
						registrationWindow.SetSerialNumberText(serialToUse);
					}
					// This line is used as a hint for setting up styles/template for the registration window.
					registrationWindow.SetMaskEnabled(false);
					if (registrationWindow.ShowDialog() == true)
					{
						retVal = true;
					}
				}
			}
			else
			{
				DebugOut.FrameworkDebugOutput("Can't use old registration", "Reg");
				OpenMsgBox("License Error", "There was an error checking your license. Please check your network connection and system clock or contact ZennoNia customer support. http://www.vendor.example/contact-us.html");
			}

			return retVal;
		}
	}
}
