/*
 * Implicitly numbered encodings from zero, so PAl is the default value.
 */
namespace Framework.UI.Admin {
    public enum XDFormatEncoding {
        PAl,
        NTSC,
        NTSC_J,
        NTSC_O
    }
}
