// The layer (M/E) prefixes (040's switcher panes and view models); their names are the engine's layer names.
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
        // 022's name of the main layer.
        A = main,
    }
}
