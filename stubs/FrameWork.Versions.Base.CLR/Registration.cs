// Stand-in for FrameWork.Versions.Base.CLR's Registration: the product's native registration layer (machine registration, serial and hardware id) is not here; it always refuses: no serial, no hardware id.
namespace FrameWork.Versions.Base.CLR
{
    public class Registration
    {
        private static Registration s_RegistrationObject;

        private ProductCategory m_ProductCategory;

        // Makes the registration object of the process for a category; the stand-in holds no registration.
        public static Registration InitRegistrationObject(ProductCategory productCategory)
        {
            s_RegistrationObject = new Registration { m_ProductCategory = productCategory };
            return s_RegistrationObject;
        }

        // The object made by InitRegistrationObject, null before it.
        public static Registration GetRegistrationObject()
        {
            return s_RegistrationObject;
        }

        // Lets the registration object of the process go; GetRegistrationObject is null after it.
        public static void KillRegistrationObject()
        {
            s_RegistrationObject = null;
        }

        // A category by its name, case-insensitively; a name that is none gives default(ProductCategory).
        public static ProductCategory ParseProductCategory(string productCategory)
        {
            ProductCategory parsed;
            return System.Enum.TryParse(productCategory, true, out parsed) ? parsed : default(ProductCategory);
        }

        // Refuses: this machine has no registration here, so no serial number.
        public string SerialNumber()
        {
            return string.Empty;
        }

        // Refuses: no hardware id is read here.
        public string HardwareId()
        {
            return string.Empty;
        }

        // Refuses: no product is registered, so it has no model number.
        public string ModelNumber()
        {
            return "";
        }

        // Refuses: there is no registration to read again.
        public void RefetchRegistration(ProductCategory productCategory)
        {
        }

        public void Dispose()
        {
        }

        // Refuses: no hardware id is read here, so its number is zero.
        public uint HardwareIdDword()
        {
            return 0;
        }

        // The category that the registration object was made for.
        public ProductCategory ProductCategory()
        {
            return m_ProductCategory;
        }

        // Refuses: no product is registered on this machine.
        public ProductType ProductType()
        {
            return CLR.ProductType.nullproduct;
        }

        public ProductSku ProductSku()
        {
            return CLR.ProductSku.None;
        }

        public ComputerPlatform ComputerPlatform()
        {
            return CLR.ComputerPlatform.None;
        }

        public ZennoNiaHardwareType ZennoNiaHardwareType()
        {
            return CLR.ZennoNiaHardwareType.INVALID;
        }

        // Refuses: nothing is registered, no mode that passes the check is on.
        public bool IsRegistered()
        {
            return false;
        }

        public bool IsAvTestMode()
        {
            return false;
        }

        public bool IsDeveloperMode()
        {
            return false;
        }

        public bool PermanentDemo()
        {
            return false;
        }

        public bool IsTimeLimitedSystem()
        {
            return false;
        }

        public bool TimeLimitedSystemHasExpired()
        {
            return false;
        }

        public int TimeLimitedHoursLeft()
        {
            return 0;
        }

        // Refuses: no serial number is accepted.
        public bool SetSerialNumber(string serialNumber)
        {
            return false;
        }

        public string RegistrationCode()
        {
            return string.Empty;
        }

        // Refuses: no registration code is accepted.
        public bool SetRegistrationCode(string registrationCode)
        {
            return false;
        }

        // Refuses: no time is granted.
        public void SetRegistrationTimeout(int days)
        {
        }

        // There is no registration to remove.
        public void NukeRegistration()
        {
        }
    }
}
