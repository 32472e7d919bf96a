/*
 * Turns surface control input into shortcut triggers. It keeps per-bank lists of switcher button
 * names, processes a control against its config entry and shortcut map, and fires shortcuts by
 * name.
 */
using System.Collections.Generic;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IShortcutGenerator
    {
        Components.UI.Shortcuts.Shortcuts TheShortcuts { get; set; }
        Dictionary<NxGenCS.Bank, List<string>> SwitcherButtonMappings { get; }

        void SetBankToSwitcherButtonMappings(IFlexCS iflexcs);
        /// <summary>
        /// Both processing methods default to ProcessBeginningBtnPress, so callers must pass any
        /// other BtnProcess step explicitly.
        /// </summary>
        void PartialShortCutProcessing<T>(IHardware<T> ihw, SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, NxGenCS.BtnProcess btnProcess = NxGenCS.BtnProcess.ProcessBeginningBtnPress) where T : struct;
        void ShortCutProcessing<T>(IHardware<T> ihw, SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, string inc_shortcut = "", NxGenCS.BtnProcess btnProcess = NxGenCS.BtnProcess.ProcessBeginningBtnPress) where T : struct;
        void TriggerMacroShortcut(string built_macro_name);
        void TriggerShortcut<T>(string shortcut, T value);
        void TriggerShortcutNoValue(string shortcut_name);
        /// <summary>
        /// The nullable argument gives three cases: true, false, or null when it is omitted.
        /// </summary>
        bool SetFocus(bool? value = null);
    }
}
