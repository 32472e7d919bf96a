#define LegacyRegistrationLeaseEnforced
using System;
using System.Windows;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.IO;

using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Security.Cryptography;
using System.Diagnostics;
using FrameWork.Versions.Base.CLR;
using Components.UI.WindowedControls;
using Framework.UI.Admin.Helpers;
using Framework.UI.Admin.Properties;
using FrameWork.Win32Utilities;
using System.Xml.Linq;
using static System.Net.WebRequestMethods;

namespace Framework.UI.Admin.LegacyRegistration
{
    public sealed class Context
    {
		// Member variables
		private bool m_IsTCNow;
		private bool m_IsSWProduct;
		private bool m_IsEULAOnly;
		private ProductType m_ProductType;
		private EULA m_EULA;
		private UserInfo m_UserInfo;
        private Registration m_RegistrationObject;
        private ZennoNiaLrsError m_LastRegError;

		/// <summary>
		/// Gets the displayable product name for the selected registration category. This 
        /// should almost always be the exact same name as what is shown on the product box.
		/// </summary>
		private string ProductDisplayName
		{
			get
			{
				ProductCategory category = m_RegistrationObject.ProductCategory();				
				FieldInfo categoryField = category.GetType().GetField(category.ToString());				

				string retVal = "IxteZo";
				DescriptionAttribute[] attributes = (DescriptionAttribute[])categoryField.GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes != null && attributes.Length != 0)
					retVal = attributes[0].Description;

				if (retVal.Contains("IxteZo") == true)
				{
					DirectoryInfo currentFolder = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
					if (currentFolder.FullName.Contains("VMC1") == true)
						retVal = "VMC";
					else if (currentFolder.FullName.Contains("Verdi") == true)
						retVal = "Verdi";
					else if (currentFolder.FullName.Contains("Vectar") == true)
						retVal = "Vectar";
				}

				return retVal;
			}
		}

        /// <summary>
        /// Returns an error message based on the provided error code and the type of registration.
        /// </summary>
        /// <param name="registrationErrorCode">ZennoNiaLrsError registration error code.</param>
        /// <returns>LegacyRegistration.Error, or null if the registration error code does not return an error.</returns>
        private Utils.LegacyError GetErrorMessage(ZennoNiaLrsError registrationErrorCode)
        {
            Utils.LegacyError error = null;
            switch (registrationErrorCode)
            {
                case ZennoNiaLrsError.LicenseNotValidForDevice:
                    m_RegistrationObject.NukeRegistration();
                    error = new Utils.LegacyError("Conflict", "Serial number already registered to another machine.", false);
                    break;
                case ZennoNiaLrsError.NoActiveLicenseForSerial:
                    error = new Utils.LegacyError("Failed to Register", "An unknown error has occurred while sending your information. Please check your network connection and try again or continue unregistered.", false);
                    break;
                case ZennoNiaLrsError.SubscriptionExpired:
                    m_RegistrationObject.SetRegistrationTimeout(0);
                    error = new Utils.LegacyError("Subscription Expired", "This system has no time remaining on its subscription..", false);
                    break;
                case ZennoNiaLrsError.ServerUnavailable:
                    error = new Utils.LegacyError("Server Unavailable", "A network error has occurred. Please check the network connection and try again or continue unregistered.", false);
                    break;
                case ZennoNiaLrsError.InvalidSerial:
                    error = new Utils.LegacyError("Invalid Serial", "There was an error checking your license.", false);
                    break;
                case ZennoNiaLrsError.RequiresLegacyRegistration:
                    error = new Utils.LegacyError("Failed to Register", "An unknown error has occurred. Please check your information and try again or continue unregistered.", false);
                    break;
                case ZennoNiaLrsError.UnknownError:
                    error = new Utils.LegacyError("Failed to Register", "An unknown error has occurred. Please check your information and try again or continue unregistered.", false);
                    break;
                case ZennoNiaLrsError.GracePeriod:
                    // Fall through to success path
                    break;
                case ZennoNiaLrsError.OK:                
                     // Fall through to success path                    
                    break;
                default:
                    error = new Utils.LegacyError("License Error", "There was an error checking your license.", false);
                    break;
            }
            return error;
        }

        /// <summary>
        /// Set the serial number in the registration if possible according to the provisioning server.
        /// </summary>
        /// <param name="registrationErrorCode">Your WELLEDEX registration error code result.</param> 
        /// <param name="serial">The serial to check provisioning.</param>
        /// <param name="error">A LegacyRegistration.Error object with an error message describing the encountered error.</param>
        private void FinalizeSendUserInfo(ZennoNiaLrsError registrationErrorCode, string serial,
                                          out Utils.LegacyError error)
        {
            error = null;
            
            if (registrationErrorCode != ZennoNiaLrsError.OK) {
                error = GetErrorMessage(registrationErrorCode);
                return;
            }

            int daysLeft = 0;
            ZennoNiaLrsError errorCode = ZennoNiaLrsError.OK;
            string message = null;
            try
            {
                string errorString = null;
                daysLeft = ZennoNiaSubscriptionCheck.GetDaysLeft(serial, m_RegistrationObject.HardwareId(), out errorCode, out errorString);
                if (!string.IsNullOrEmpty(errorString))
                {

                    try
                    {
                        XElement element = XElement.Parse(errorString);

                        if (element.Element("error") == null)
                        {
                            message = "Error Message was in an unexpected format";
                        }
                        else
                        {
                            message = (string)element.Element("error");
                        }

                        if (!string.IsNullOrEmpty(message)) {
                            message = message[0].ToString().ToUpper() + message.Substring(1);
                        }

                    }
                    catch
                    {
                        message = "Error Message was in an unexpected format";
                    }

                }
            }
            catch {}

            if (errorCode == ZennoNiaLrsError.OK || errorCode == ZennoNiaLrsError.GracePeriod)
            {
                if (m_RegistrationObject.SetSerialNumber(serial))
                {
                    m_RegistrationObject.SetRegistrationTimeout(daysLeft);
                    // If we are set as registered, we are done, otherwise something went wrong
                    if (m_RegistrationObject.IsRegistered() == true)
                        // Success
                        return;
                    // Registration set timeout failed
                    error = new Utils.LegacyError("Registration set timeout failed", String.Format("Could not set registration number {0} with extra days. Please contact customer support.", serial), false);
                    return;
                }
                else 
                {
                    error = new Utils.LegacyError("Invalid Registration Number", String.Format("Invalid registration number {0} for product category {1}, please contact your reseller.", serial, ProductDisplayName), false);
                }
            }
            else
            {
                error = GetErrorMessage(errorCode);
            }
        }

		/// <summary>
		/// Validates user information.
		/// </summary>
		/// <param name="userInfo">The userInfo to validate.</param>
		/// <param name="error">The LegacyRegistration Error object describing any error for UI display.</param>
		/// <returns>True if validation succeeds, false otherwise. If UserInfo is null, True is returned.</returns>
		public bool ValidateUserInfo(UserInfo userInfo, out Utils.LegacyError error)
		{
			error = null;

			if (userInfo != null && !userInfo.IsValid(true))
            {
                // We won't tell the user what exactly is missing since some are optional
                if (!userInfo.HasValidEmail)
                {
                    error = new Utils.LegacyError("Incomplete Information", "A valid email and all required fields must be entered.", false);
                }
                else if (userInfo.SelectedCountry == null)
                {
                    error = new Utils.LegacyError("Incomplete Information", "A country must be selected.", false);
                }
                else if (String.IsNullOrEmpty(userInfo.StreetAddress)
                            || String.IsNullOrEmpty(userInfo.State)
                            || String.IsNullOrEmpty(userInfo.City)
                            || String.IsNullOrEmpty(userInfo.PostalCode))
                {
                    error = new Utils.LegacyError("Incomplete Information", "A valid address and all required fields must be entered.", false);
                }
                else if (!userInfo.IsValidPhoneNumber())
                {
                    error = new Utils.LegacyError("Incomplete Information", "A valid phone number and all required fields must be entered.", false);
                }
                else if (String.IsNullOrEmpty(userInfo.FirstName) || String.IsNullOrEmpty(userInfo.LastName))
                {
                    error = new Utils.LegacyError("Incomplete Information", "First and Last names are required.", false);
                }
                else if (userInfo.AcceptedPrivacyPolicy == false)
                {
                    error = new Utils.LegacyError(
                        Framework.UI.Localization.Strings.PrivacyPolicyNotAccepted,
                        Framework.UI.Localization.Strings.ToContinueToActivateTheProductPleaseReviewThePrivacyPolicyAndCheckTheBoxToAcceptItsTerms,
                        false);
                }
                else
                {
                    error = new Utils.LegacyError("Incomplete Information", "All required fields must be entered for {0} registration.", false);
                }
                return false;
			}
			return true;
		}

		/// <summary>
		/// Creates a registration context for the given product configuration.
		/// </summary>
		/// <param name="productConfig">The configuration of the product being registered.</param>
		public Context(ProductConfig productConfig)
		{
			m_EULA = null;
			m_UserInfo = null;
			m_LastRegError = ZennoNiaLrsError.OK;
			m_RegistrationObject = null;

			string productName = productConfig.Name;
			int? softwareOnlyFlag = Utils.RegistryAccess.GetIsSoftwareOnlyFlag();
			bool isSoftwareOnly = softwareOnlyFlag.HasValue && softwareOnlyFlag.Value > 0;

			m_IsEULAOnly = false;
			m_IsTCNow = productName.StartsWith("TCNOW", StringComparison.OrdinalIgnoreCase);
			m_ProductType = ProductType.Invalid;

			bool isBrandedProduct = String.Equals(productName, "Verdi", StringComparison.OrdinalIgnoreCase)
									|| String.Equals(productName, "Vectar", StringComparison.OrdinalIgnoreCase)
									|| String.Equals(productName, "vPCR_SW", StringComparison.OrdinalIgnoreCase);

			// Pick the EULA matching the product family and whether it runs on our hardware
			if (isBrandedProduct)
				m_EULA = isSoftwareOnly ? new EULA(EulaType.SELROTOSoftware, null) : new EULA(EulaType.SELROTOHardwareAndSoftware, null);
			else
				m_EULA = isSoftwareOnly ? new EULA(EulaType.GenericSoftware, null) : new EULA(EulaType.GenericHardwareAndSoftware, null);

			m_IsSWProduct = true;
			if (isBrandedProduct || String.Equals(productName, "TCNOW", StringComparison.OrdinalIgnoreCase))
				m_IsSWProduct = isSoftwareOnly;

			m_RegistrationObject = Registration.GetRegistrationObject();
			m_UserInfo = new UserInfo();
			Utils.RegistryAccess.LoadUserInfo(ref m_UserInfo);
		}

		/// <summary>
		/// Determines the valid RegistrationResult depending on where
		/// we are in the registration process.
		/// If RegistrationNeedsEULA is returned, the EULADlg needs
		/// to be displayed before proceeding.
		/// If RegistrationNeedsUpdate is returned, the RegistrationDlg
		/// needs to be displayed to update registration with valid license.
		/// </summary>
		/// <param name="error">The LegacyRegistration Error object describing any encountered error (mostly licensing related).</param>
		/// <returns>RegistrationResult. If the result is not RegistrationSuccess, 
		/// error may describe what went wrong.</returns>
		public RegistrationResult ValidRegistrationExist(out Utils.LegacyError error, bool is_registred = false)
		{
			DateTime eval_start_date = DateTime.Now;
			return ValidRegistrationExist(out error, ref eval_start_date, is_registred);
		}
		
		public RegistrationResult ValidRegistrationExist(out Utils.LegacyError error, ref DateTime expirationDate, bool is_registred = false)
		{			
            error = null;
			bool registrationExists = is_registred;						
      
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("A: " + DateTime.Now.TimeOfDay.Seconds.ToString() + "." + DateTime.Now.TimeOfDay.Milliseconds.ToString(), "XDC");

                // Launcher executable base file name
                var executableFileName = "Application.XDControlPanel.exe";

                // Enabled the WebBrowser to use the latest version of Internet Explorer
                SystemUtilities.SetBrowserVersionEmulation(executableFileName, denyMachineOverride: false);

                {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                    $"Legacy Reg IsRegistered = {m_RegistrationObject.IsRegistered()}, Expired = {m_RegistrationObject.TimeLimitedSystemHasExpired()}, "
                    + $"HasSerial = {!string.IsNullOrEmpty(m_RegistrationObject.SerialNumber())}, Is EULA accepted = {m_EULA.IsEULAAccepted()}."
                     , "VIZ_LIC");  
                
                // On "IsRegistered" false we check if the license has expired. If the license hasn't expired
                // we do nothing; we simply don't increase the days further.
                //
                // If it has expired we ask the server for remaining days and either extend the registration
                // or nuke the serial/registration so the user is prompted to re-register.
            
                if (!m_RegistrationObject.IsRegistered() && m_RegistrationObject.TimeLimitedSystemHasExpired() && !string.IsNullOrEmpty(m_RegistrationObject.SerialNumber()))
                {
                    try
                    {
                        ZennoNiaLrsError errorCode;
                        string errorString;
                        int daysToExtend = ZennoNiaSubscriptionCheck.GetDaysLeft(string.IsNullOrEmpty(m_RegistrationObject.SerialNumber()) ? "DEADBEEF" : m_RegistrationObject.SerialNumber(), m_RegistrationObject.HardwareId(), out errorCode, out errorString);
                        if ((errorCode == ZennoNiaLrsError.OK || errorCode == ZennoNiaLrsError.GracePeriod) && daysToExtend > 0)
                        {
                            m_RegistrationObject.SetRegistrationTimeout(daysToExtend);                            
                        }
                        else
                        {                            
                            m_RegistrationObject.NukeRegistration();
                            m_UserInfo = new UserInfo();
                            Utils.RegistryAccess.SaveUserInfo(m_UserInfo);
                        }
                    }
                    catch
                    {                        
                        // there was an exception here, we don't wan't to do anything!
                    }

                }
            }
          
            ProductType productType = ProductType.Invalid;
			if (m_IsTCNow)
			{
				productType = ProductIDManager.GetProductType();
				if (productType == ProductType.Invalid)
					m_IsTCNow = false;
            }

            // Check that a product config exists for the registered product
            if (m_RegistrationObject.IsRegistered() && m_IsSWProduct)
            {
                if (ProductConfigRetriever.GetProductConfig(m_RegistrationObject.ProductType()) == null
                     && ProductIDManager.GetProductType() != ProductType.TC_TCNow_LX1_Retail2017_Mini
                     && ProductIDManager.GetProductType() != ProductType.TC_TCNow_LX1_Retail2017_Roadrunner
                     && WindowsLock.ShouldWindowsBeLocked())
                {
                     OKDialog errorDlg = new OKDialog();
                     errorDlg.Dialog_Title.Content = Framework.UI.Localization.Strings.ProductConfigError;
                     errorDlg.Dialog_Message.Text = String.Format("Product Configuration for registration number {0} not found.  Please contact customer support.", m_RegistrationObject.SerialNumber());
                     m_RegistrationObject.NukeRegistration();
                     errorDlg.ShowDialog();
                }
                else
                {
                    registrationExists = true;
                }
            }

			if (m_IsTCNow)
			{
				registrationExists = true;
				m_ProductType = productType;
			}
			else
			{
				m_ProductType = m_RegistrationObject.ProductType();
			}

            // Get our product config from the product Type above.
			ProductConfig config = ProductConfigRetriever.GetProductConfig(m_ProductType);

            FrameWork.Versions.Base.CLR.ComputerPlatform platform = m_RegistrationObject.ComputerPlatform();
            ZennoNiaHardwareType hardwareType = m_RegistrationObject.ZennoNiaHardwareType();

            bool registrationConfig   = config != null;
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ZennoNiaHardwareType: " + hardwareType.ToString(), "REG");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ProductCategory: " + m_RegistrationObject.ProductCategory().ToString(), "REG");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ProductSku: " + m_RegistrationObject.ProductSku().ToString(), "REG");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ProductType: " + m_RegistrationObject.ProductType().ToString(), "REG");

            if (m_IsTCNow == true)
			{
				if (!m_EULA.IsEULAAccepted())
				{
					m_IsEULAOnly = true;
					return RegistrationResult.RegistrationNeedsEULA;
				}
				return RegistrationResult.RegistrationSuccess;
			}
			else if (registrationExists == false 
					 || registrationConfig == false
					 || m_ProductType == ProductType.Invalid
					 || Utils.RegistryAccess.HasUserInfoBeenSentToZennoNia() == false)
			{
				return RegistrationResult.RegistrationFailed;
			}
			else
			{
                // Here we will check if the system is still registered
                if (m_RegistrationObject.IsRegistered())
                {
                    registrationExists = true;
#if LegacyRegistrationLeaseEnforced
                    try
                    {
                        m_RegistrationObject.RegistrationCode();

                        m_RegistrationObject.TimeLimitedHoursLeft();
                        ZennoNiaLrsError errorCode;
                        string errorString;
                        int daysLeft = ZennoNiaSubscriptionCheck.GetDaysLeft(string.IsNullOrEmpty(m_RegistrationObject.SerialNumber()) ? "DEADBEEF" : m_RegistrationObject.SerialNumber(), m_RegistrationObject.HardwareId(), out errorCode, out errorString);

                        m_LastRegError = errorCode;

                        if (errorCode == ZennoNiaLrsError.LicenseNotValidForDevice)
                        {
                            m_RegistrationObject.NukeRegistration();
                            return RegistrationResult.RegistrationServerReturnLicenseNotValidForDevice;
                        }
                        else if (errorCode == ZennoNiaLrsError.SubscriptionExpired && m_RegistrationObject.IsTimeLimitedSystem())
                        {
                            // Expired recently, assume no time left
                            m_RegistrationObject.SetRegistrationTimeout(0);
                            return RegistrationResult.RegistrationServerReturnSubscriptionExpired;
                        }
                        else if (errorCode == ZennoNiaLrsError.NoActiveLicenseForSerial)
                        {
                            error = new Utils.LegacyError("License Error", "There was an error checking your license. Please contact customer support.", false);
                            m_RegistrationObject.NukeRegistration();
                            m_UserInfo = new UserInfo();
                            Utils.RegistryAccess.SaveUserInfo(m_UserInfo);
                            return RegistrationResult.RegistrationServerReturnNoActiveLicenseForSerial;
                        }
                        else
                        {
                            int hoursLeft = m_RegistrationObject.TimeLimitedHoursLeft();
                            // No real errors from the server
                            if (daysLeft > 0 && daysLeft > (hoursLeft / 24))
                            {
                                // Server returned a valid time limited response that overrides local state 
                                // so set that in the registration
                                m_RegistrationObject.SetRegistrationTimeout(daysLeft);
                            }

                            // Warn the user if they have 15 days or less left, or give a countdown
                            // while they have 45 days or less left
                            if ((hoursLeft / 24) <= 15)
                            {
                                error = new Utils.LegacyError("License Lease Warning", "Your subscription has run out. Please take action and renew the subscription to avoid interruption.", true);
                            }
                            else if ((hoursLeft / 24) <= 45)
                            {
                                expirationDate = expirationDate.AddHours(hoursLeft - (15 * 24));
                                error = new Utils.LegacyError("License Lease Warning", String.Format("Your subscription only has {0} days left. Please take action and renew the subscription to avoid interruption.", (hoursLeft / 24) - 15), true);
                            }
                        }
                    }
                    catch { }
#endif
                }                
				if (registrationExists)
				{
					return RegistrationResult.RegistrationSuccess;
				}
			}
			return RegistrationResult.RegistrationFailed;
		}

		/// <summary>
		/// Registers the product.
		/// </summary>
		/// <param name="is_eula_only">Whether or not we should only register the EULA.</param>
		/// <param name="serial">The serial number to register.</param>
		/// <param name="user_info">The User Information for user info registration.</param>
		/// <param name="error">The LegacyRegistration Error object containing any errors that occurred but are shown in the UI (licensing is mostly)</param>
		/// <returns>RegistrationResult. Errors that should be reported are returned via error out param.</returns>
		public RegistrationResult RegisterProduct(out Utils.LegacyError error, bool is_eula_only = false, string serial = null, UserInfo user_info = null)
		{
			error = null;
			RegistrationResult result = RegistrationResult.RegistrationSuccess;

			m_EULA.EULAAccepted();

			if (is_eula_only)
			{
				// EULA only update branch
				return result;
			}
			else if (user_info != null && serial != null)
			{
				Utils.RegistryAccess.ClearHasUserInfoBeenSent();

				ZennoNiaLrsError reg_error = ZennoNiaLrsError.OK;
				try
				{					
					// Save pending state to registry while waiting for the server response
					Utils.RegistryAccess.SaveUserInfo(user_info);
                    string regCodeStr = string.Empty;
					LicenseServer.SendUserInfo(serial, m_RegistrationObject.HardwareId(), user_info, out reg_error, out regCodeStr);
					
					if (reg_error == ZennoNiaLrsError.OK)
					{
						// User Info only update branch						
						Utils.RegistryAccess.UpdateUserInfoBeenSentToZennoNia();
					}
					else
					{
						FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput("Error sending User Information to ZennoNia: " + reg_error.ToString());
					}
					result = Utils.MapWelledexErrorToRegistrationResult(reg_error);
					m_LastRegError = reg_error;
				}
				catch
				{
					FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput("Unexpected error sending User Information to ZennoNia.");
				}

				FinalizeSendUserInfo(reg_error, serial, out error);
				return result;
			}

			// Product/EULA registration branches
			return RegistrationResult.RegistrationServerReturnInvalidRegistrationData;
		}

		/// <summary>
		/// Gets the last registration error received from the server.
		/// </summary>
        public ZennoNiaLrsError GetLastRegistrationError()
        {
            return m_LastRegError;
        }


		/// <summary>
		/// Gets the ProductType.
		/// This method should be called after ValidRegistrationExist has been called,
		/// since this method will return m_ProductType which may not be set till that has been called.
		/// </summary>
		/// <returns>The ProductType.</returns>
		public ProductType GetProductType()
		{
			return m_ProductType;
		}

		/// <summary>
		/// Gets the UserInfo.
		/// </summary>
		/// <returns>May be null!</returns>
		public UserInfo GetUserInfo()
		{
			return m_UserInfo;
		}

		/// <summary>
		/// Gets whether or not we are registering the EULA or the User Information
		/// whether or not we still need to show registration 
		/// (in the case that EULA has been accepted but User Info needs to be registered).
		/// </summary>
		/// <returns>True if Registering Eula only, User Info only.</returns>
		public bool IsEULAOnly()
		{
			return m_IsEULAOnly;
		}

		/// <summary>
		/// If a registration has a license and registration code, it means that it is a time limited system.  If not, its not time limited
		/// </summary>
		/// <value>True if system is time limited, false otherwsie </value>
		public bool IsLegacyTimeLimitedSystem
		{
			get
			{
				if (m_RegistrationObject == null)
					return false;
				return m_RegistrationObject.IsTimeLimitedSystem();
			}
		}
        
		/// <summary>
		/// Return value of ValidRegistrationExist and RegisterProduct.
		/// </summary>
		public enum RegistrationResult
		{
			RegistrationSuccess = 0,
			RegistrationFailed = 1,
            RegistrationNew = 2,
			RegistrationNeedsEULA = 3,
			RegistrationNeedsUpdate = 4,
			
			RegistrationServerReturnInvalidSerial = 5,
			RegistrationServerReturnServerUnavailable = 6,
			RegistrationServerReturnNoActiveLicenseForSerial = 7,
			RegistrationServerReturnGracePeriod = 8,
			RegistrationServerReturnLicenseNotValidForDevice = 9,
			RegistrationServerReturnUnknownError = 10,
			RegistrationServerReturnLibraryError = 11,
			RegistrationServerReturnSubscriptionExpired = 12,
			RegistrationServerReturnRequiresLegacyRegistration = 13,
            RegistrationServerReturnRegAndLicCreated = 14,
            RegistrationServerReturnInvalidRegistrationData = 15,            			
		}
    }
}
