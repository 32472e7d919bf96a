// Written from its callers (040's switcher panes and view models): the layer (M/E) prefixes; their names are the engine's layer names.
namespace Components.UI.VideoControls.Interfaces
{
    public enum eLayerPrefix
    {
        main,
        previz,
        MA,
        HOST,
        ME_1,
        PREVIZ,
        V1,
        V2,
        V3,
        V4,
        V5,
        V6,
        V7,
        V8,
    }
}
