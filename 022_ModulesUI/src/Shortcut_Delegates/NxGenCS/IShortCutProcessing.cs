
/*
 * Groups a surface's shortcut state: a read-only surface mode, a settable bank, and the loader,
 * mappings and generator that it relies on.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IShortCutProcessing
    {
        NxGenCS.SurfaceModes SurfaceMode { get; }
        NxGenCS.Bank BankMode { get; set; }

        ISurfaceControlsLoader SurfaceCntrlLoader { get; }
        IShorcutMappings ShrtcutMappings { get; }
        IShortcutGenerator ShrtCutGenerator { get; }
    }
}
