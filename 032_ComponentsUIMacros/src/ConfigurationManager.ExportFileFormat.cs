/*
 * Private enumeration of export file formats, numbered from one upward.
 */
namespace Components.UI.Macros
{
    public sealed partial class ConfigurationManager
    {
        private enum ExportFileFormat { Xdm = 1, Xlsx, Json, JavaScript}
    }
}
