// Stand-in for Framework.UI's localized strings: the product's string tables are not here, so a key stands for its own text.
namespace Framework.UI.Localization
{
    public class LocalizedString
    {
        public static string GetStringResource(string key)
        {
            return key;
        }
    }
}
