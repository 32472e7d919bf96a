/*
 * Identifies the toggleable and selectable menu settings: tab-follow modes, automation switches,
 * Boost levels, the AUX default, and default still-image durations. TabsFollow is an alias with
 * the same value as TabsFollowPreview, so code that compares values cannot tell them apart.
 */
namespace Modules.UI
{
    public enum MenuOption
    {
        TabsFollowPreview,
        TabsFollowVirtualInputs,
        TabsFollowAllDelegates,
        ShareMediaBuffersFolder,
        EnableKeyboardShortcuts,
        LockMouseToPrimaryMonitor,
        ViewportBkgdSwitching,
        TallyWatermarkSwitching,
        EnableMeAutoplayOut,
        ExtendPlay,
        TallyAutomation,
        DDRAutomation,
        AudioLevelsAutomation,
        IncapacitateAllHotspotsAutomation,
        OutputOnlyHotspots,
        BoostNonNative0,
        BoostNonNative6,
        BoostNonNative10,
        BoostNonNative20,
        AuxDefaultProgram,
        AuxDefaultPreview,
        DefaultStillsDuration1SEC,
        DefaultStillsDuration5SEC,
        DefaultStillsDuration10SEC,
        DefaultStillsDuration30SEC,
        DefaultStillsDuration1MIN,
        /// <summary>
        /// The custom choice, alongside the fixed durations above it.
        /// </summary>
        DefaultStillsDurationCUSTOM,
        // The name ZennoniaTopBar.xaml gives the "Tabs Follow > Preview" item.
        TabsFollow = TabsFollowPreview
    }
}
