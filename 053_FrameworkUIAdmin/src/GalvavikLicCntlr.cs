// Stand-in for the product's licence controller (the hosts name it VizLicCntlr): the licensing and marketing servers it talks to are not here; it always refuses: no serial is accepted, nothing is activated or restored, no licence is valid.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Framework.Licensing;
using Framework.Licensing.TELDEVEL.LicensingApi;
using Framework.Licensing.TELDEVEL.MarketingAPI;
using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    // It hands out this part's ProductConfig and LegacyRegistration.Context, so it is built here.
    public class GalvavikLicCntlr : ILicenseVerifier
    {
        private readonly LegacyRegistration.Context m_LegacyRegistrationContext;

        /// <summary>
        /// The controller of one product. A product that keeps the legacy registration gets its
        /// registration context, made for the category given or else the product's own.
        /// </summary>
        public GalvavikLicCntlr(ProductType productType, bool requestLicense, bool silent = false, ProductCategory category = ProductCategory.None)
        {
            ProductConfig = ProductConfigRetriever.GetProductConfig(productType);
            if (ProductConfig != null && ProductConfig.SupportLegacyRegistration)
            {
                if (Registration.GetRegistrationObject() == null)
                {
                    Registration.InitRegistrationObject(category != ProductCategory.None ? category : ProductConfig.Category);
                }
                m_LegacyRegistrationContext = new LegacyRegistration.Context(ProductConfig);
            }
        }

        public ProductConfig ProductConfig { get; }

        /// <summary>The controller is made (so its checks are asked, and refuse).</summary>
        public bool Initialized => true;

        // Refuses: no licence is activated here, so none can be given back.
        public Task<bool> DeactivateLicenses(List<Framework.Licensing.TELDEVEL.Container> containers)
        {
            return Task.FromResult(false);
        }

        // Refuses: no floating licence is leased here.
        public bool VerifyFloatingLicense()
        {
            return false;
        }

        public AppSubmitSerialRequest BIMSubmitSerialReplyCache { get; set; }

        public AppGetListsRequest BIMGetListsRequestReplyCache { get; set; }

        public string TeldevelErrorCode { get; set; } = string.Empty;

        public bool SkipLicenseAndShowWatermark { get; set; }

        /// <summary>
        /// The licence agreement that the host hands over for the registration window; only kept.
        /// </summary>
        public Uri EULAUri { get; set; }

        // Refuses: no licence is leased, so none asks for a watermark.
        public bool WatermarkWithVizLicense => false;

        // Refuses: no licence is leased.
        public Task<bool> LeaseAsync(bool allowVideoControlAppLaunch)
        {
            return Task.FromResult(false);
        }

        public LegacyRegistration.Context GetLegacyRegistrationContext()
        {
            return m_LegacyRegistrationContext;
        }

        public bool SupportsLegacyRegistration()
        {
            return m_LegacyRegistrationContext != null;
        }

        // Refuses: no licence is valid here.
        public bool ValidLicensesExist(bool debugMode = false, bool showExpirationPopup = true)
        {
            return false;
        }

        // Refuses: the serial is not submitted, so no reply is kept.
        public Task<bool> BIMSubmitSerial(string serial)
        {
            return Task.FromResult(false);
        }

        // Refuses: nothing is activated.
        public Task<bool> RegisterWithSerialAsync(string serial, List<LicenseData> licenses)
        {
            return Task.FromResult(false);
        }

        // Refuses: nothing is restored.
        public Task<bool> RestoreLicensesWithSerialAsync(string serial, List<LicenseData> licenses, bool silent)
        {
            return Task.FromResult(false);
        }

        // Refuses: no licence of the ticket is found.
        public Task<List<LicenseData>> FindLicDataFromTiketIDAsync(string serial, bool activated, bool notActivated)
        {
            return Task.FromResult<List<LicenseData>>(null);
        }

        public void ShowDialog(bool silent, string title, string message, MessageBoxImage image, MessageBoxButton buttons, int width)
        {
            MessageBox.Show(message, title, buttons, image);
        }
    }
}
