/*
 * Handles a hardware control change by working out the surface mode, bank and double-punch state,
 * looking up the control's surface config entry and shortcut mapping by index and hardware type,
 * then sending the mapping to the shortcut generator. Whether it is sent depends on whether the
 * mapping fires on press, on release or on both, and, for buttons, on the current press state.
 * ShortcutActionToPerform then picks full or suffix-only processing from whichever shortcut string
 * the mapping carries.
 */
using Components.UI;
using System;

namespace Modules.UI.Shortcut_Delegates.NxGenCS {
    internal static class ShortcutHandler {
        /// <summary>
        /// Static and shared by every T and every caller, so only one HWHasChanged call runs at a
        /// time.
        /// </summary>
        private static object _lockObject = new object();
        public static void HWHasChanged<T>(IShortCutProcessing iShortCutProc, IHardware<T> ihw) where T : struct{
            lock(_lockObject){
                IFlexCS eqSurf = ihw.Owner;
                int index = ihw.Index;
                NxGenCS.HWType hWType = ihw.HWMode;
                NxGenCS.SurfaceModes surfaceModes = iShortCutProc.SurfaceMode;
                NxGenCS.Bank bank = NxGenCS.Bank.BankNone;
                bank = iShortCutProc.BankMode;



                ButtonCS bCS = ihw as ButtonCS;
                // Null when ihw is not a ButtonCS; the press checks below then let a press-only or
                // release-only mapping fire anyway.
                var bIsBtnPressed = bCS?.IsBtnPressed;
                if (bCS != null && bCS.HWMode != NxGenCS.HWType.Modifier) {
                    #region Doulbe Punch and Long Press Mode Change Scenario
                    if (bCS.IsLongPressEnabled || bCS.IsDoublePunchEnabled) {
                        // A long-press or double-punch button that captured a different mode is
                        // looked up in that mode, and its snapshot is swapped for the current one.
                        // With snapshot Shift and current Normal, the lookup uses Shift and the
                        // snapshot becomes Normal. Modifier buttons skip this.
                        if (bCS.SurfaceModeSnapshot != NxGenCS.SurfaceModes.None &&
                            bCS.SurfaceModeSnapshot != surfaceModes) {
                            surfaceModes = bCS.SurfaceModeSnapshot;
                            bCS.SurfaceModeSnapshot = iShortCutProc.SurfaceMode;
                        }
                    }
                    #endregion
                }
                bool isDblPunched = false;
                var entryCfg = iShortCutProc.SurfaceCntrlLoader.SurfaceConfig.GetSurfEntry(index, hWType);
                if(bCS != null) {
                    // The bypass flag also selects the double-punched mapping.
                    isDblPunched = bCS.IsDoublePunched || bCS.IsBypassDoublePunchedEnabled;
                }
                if (iShortCutProc.ShrtcutMappings != null) {
                    var shrtData = iShortCutProc.ShrtcutMappings.ShortcutMappings.GetKeyData(index, surfaceModes, hWType, bank, isDblPunched);
                    // Nothing fires unless both the mapping and the config entry were found.
                    if (shrtData != null && entryCfg != null) {
                        if (shrtData.ButtonProcess == NxGenCS.BtnProcess.ProcessBeginningBtnPress) {
                            if (bIsBtnPressed == null || bIsBtnPressed.Value) {
                                ShortcutActionToPerform(iShortCutProc.ShrtCutGenerator, ihw, shrtData, entryCfg, NxGenCS.BtnProcess.ProcessBeginningBtnPress);
                            }
                        } else if (shrtData.ButtonProcess == NxGenCS.BtnProcess.ProcessEndingBtnPress) {
                            if (bIsBtnPressed == null || !bIsBtnPressed.Value) {
                                ShortcutActionToPerform(iShortCutProc.ShrtCutGenerator, ihw, shrtData, entryCfg, NxGenCS.BtnProcess.ProcessEndingBtnPress);
                            }
                        } else if (shrtData.ButtonProcess == NxGenCS.BtnProcess.ProcessBothBegEndBtnPress) {
                            // A button sends a both-edges mapping as a beginning on press and an
                            // ending on release; other hardware passes the both-edges value
                            // through.
                            ShortcutActionToPerform(iShortCutProc.ShrtCutGenerator, ihw, shrtData, entryCfg, bIsBtnPressed == null ? NxGenCS.BtnProcess.ProcessBothBegEndBtnPress : bIsBtnPressed.Value ? NxGenCS.BtnProcess.ProcessBeginningBtnPress : NxGenCS.BtnProcess.ProcessEndingBtnPress);
                        }
                    }
                }
            }
        }
        public static void ShortcutActionToPerform<T>(IShortcutGenerator ishrtcutGen, IHardware<T> ihw, shorcut_map shrtMap, SurfaceConfigEntry surfConfEnt, NxGenCS.BtnProcess btnProcess = NxGenCS.BtnProcess.ProcessBeginningBtnPress) where T : struct {
            // shortcut wins over suffix_shortcut; if both are empty, nothing is sent.
            if (!string.IsNullOrEmpty(shrtMap.shortcut)) {
                ishrtcutGen.ShortCutProcessing<T>(ihw, surfConfEnt, shrtMap, string.Empty, btnProcess);
            }else if (!string.IsNullOrEmpty(shrtMap.suffix_shortcut)) {
                ishrtcutGen.PartialShortCutProcessing<T>(ihw, surfConfEnt, shrtMap, btnProcess);
            }
        }   
    }
}
