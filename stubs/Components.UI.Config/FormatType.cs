// Stand-in for Components.UI.Config's connection format kinds: only the kinds that the parts name.
namespace Components.UI.Config
{
    public enum FormatType
    {
        NDI,
        MULTICAST,
        YUV8_271_486,
        ST2110_20_DUMMY
    }
}
