// Stand-in for FrameWork.Versions.Base.CLR's Registration: the product's native registration layer (machine registration, serial and hardware id) is not here; it always refuses: no serial, no hardware id.
namespace FrameWork.Versions.Base.CLR
{
    public class Registration
    {
        private static Registration s_RegistrationObject;

        // Makes the registration object of the process for a category; the stand-in holds no registration.
        public static Registration InitRegistrationObject(ProductCategory productCategory)
        {
            s_RegistrationObject = new Registration();
            return s_RegistrationObject;
        }

        // The object made by InitRegistrationObject, null before it.
        public static Registration GetRegistrationObject()
        {
            return s_RegistrationObject;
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
    }
}
