// Stand-in for FrameWork.Versions.Base.CLR's ProductPaths: the native version library, which knows each installed product's folders, is not here.
using System;
using System.IO;

namespace FrameWork.Versions.Base.CLR
{
    public static class ProductPaths
    {
        /// <summary>
        /// Lists the one configuration folder that this machine has for every product: the
        /// ZennoNia folder under the common application data (C:\ProgramData\ZennoNia on Windows).
        /// </summary>
        public static string[] GetConfigurationPaths(ProductCategory category, bool lw = false)
        {
            return new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZennoNia") };
        }

        /// <summary>
        /// The product's configuration folder: the first of GetConfigurationPaths.
        /// </summary>
        public static string GetConfigurationPath(ProductCategory category, bool lw = false)
        {
            return GetConfigurationPaths(category, lw)[0];
        }

        /// <summary>
        /// The folder where a product's applications are installed; the stand-in knows no installed
        /// product and gives "".
        /// </summary>
        public static string GetApplicationPath(ProductCategory category, bool isZennoNiaProduct)
        {
            return "";
        }

        public static string GetApplicationPath(ProductCategory category)
        {
            return "";
        }
    }
}
