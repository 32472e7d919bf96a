/*
 * Holds one instance, created and registered with ConfigurationManager by the static constructor,
 * which writes page XML under the name "macros_list" into its own PageDictionary. Calling
 * Initialize first runs that static registration, then asks ConfigurationManager to refresh its
 * web interfaces.
 */
using Components.UI.Macros;
using Framework.UI.Video.WebServer;

namespace Framework.UI.Video.Macros
{
    public sealed class MacrosWebInterface : IMacroWebInterface
    {
        private PageDictionary m_PageDictonary;
        private static MacrosWebInterface gInstance;

        public string PageName { get; private set; }

        static MacrosWebInterface()
        {
            gInstance = new MacrosWebInterface();
            ConfigurationManager.RegisterWebInterface(gInstance);
        }

        private MacrosWebInterface(string pageName = "macros_list")
        {
            PageName = pageName;
            m_PageDictonary = new PageDictionary();
        }

        public static void Initialize()
        {
            ConfigurationManager.UpdateWebInterfaces();
        }

        public void UpdatePage(string xmlString)
        {
            m_PageDictonary?.UpdatePage(PageName, xmlString);
        }
    }
}
