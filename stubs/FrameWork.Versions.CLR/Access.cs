// Replacement for FrameWork.Versions.CLR's product settings lookup (Access), written from its callers.
using System;
using System.IO;
using System.Xml.Linq;

namespace FrameWork.Versions.CLR
{
    /// <summary>
    /// Product settings, read once from settings.xml in the program's folder. A setting is named by
    /// its element path under the root, for example "/product/name" for
    /// &lt;settings&gt;&lt;product&gt;&lt;name&gt;. A missing file or setting reads as "".
    /// </summary>
    public static class Access
    {
        private const string SettingsFileName = "settings.xml";

        private static readonly Lazy<XElement> ms_settings = new Lazy<XElement>(LoadSettings);

        public static string Setting(string path)
        {
            XElement element = ms_settings.Value;
            if (element == null || string.IsNullOrEmpty(path))
            {
                return "";
            }
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                element = element.Element(name);
                if (element == null)
                {
                    return "";
                }
            }
            return element.Value.Trim();
        }

        public static string ProductName()
        {
            return Setting("/product/name");
        }

        /// <summary>
        /// The product type that /product/type names; UNKNOWN when it names none.
        /// </summary>
        public static FrameWork.Versions.Base.CLR.ProductType ProductType()
        {
            return Enum.TryParse(Setting("/product/type"), out FrameWork.Versions.Base.CLR.ProductType type) ? type : FrameWork.Versions.Base.CLR.ProductType.UNKNOWN;
        }

        private static XElement LoadSettings()
        {
            string file = Path.Combine(AppContext.BaseDirectory, SettingsFileName);
            return File.Exists(file) ? XElement.Load(file) : null;
        }
    }
}
