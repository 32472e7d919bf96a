/*
 * Drives the RGB lights of a control surface's buttons. It assigns each button an on and off
 * colour pair, then sets the toggle state of the dsk, prg and prv rows and sends matching rgb
 * messages whenever the surface mode, the stripe selection or a button press changes. ModeCheck is
 * the hub: the surface-mode event calls it, as do some button presses, and it hands off to one
 * painter per mode. Most painters set IsToggled first and then build messages from it under
 * ProcessOutgoingMsgs.objLock, ending with FinishProcessOutgoingMessage. Nothing reacts to events
 * until SetupDefaultColours has run, because that is where the three handlers are hooked.
 */
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.PTZ.Models;
using Components.UI.Publishing;
using Components.UI.Record;
using Components.UI.Services;
using Components.UI.StreamUpdate;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls.PresetDock;
using Framework.Licensing;
using Framework.Publishing;
using FrameWork.Data.CLR;
using Microsoft.Win32;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.Record.Interfaces;
using System.Windows.Controls;
using Components.UI.Services.Entities;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
	/// Default button scheme
	/// </summary>
	public partial class ButtonsColorScheme : AbstractButtonsColorScheme
    {
        /// <summary>
        /// Shared by every instance. SetupDefaultColours reads only the keys "fade" and "trans"
        /// from it to restore those two buttons' toggle state. A missing key leaves the button's
        /// toggle as it was.
        /// </summary>
        public static Dictionary<string, bool> StartButtonValues { get; set; }
        /// <summary>
        /// Runs once, before the type is first used, so the dictionary exists before any
        /// SetupDefaultColours call reads it.
        /// </summary>
        static ButtonsColorScheme()
        {
            StartButtonValues = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Only stores the surface. Every method here dereferences TheIFlexCS, and no colour pairs
        /// or event handlers exist until SetupDefaultColours is called.
        /// </summary>
        public ButtonsColorScheme(NxGenCS nxGenCS)
        {
            TheIFlexCS = nxGenCS;
        }

        /// <summary>
        /// Assigns colour pairs and flags but builds no rgb messages itself. The pairs take effect
        /// when later calls build messages from a button's ColourOn and ColourOff. Rows are
        /// coloured through their group scope name. Named buttons are coloured only when GetBtnCS
        /// finds them, so a layout that lacks a name is skipped silently.
        /// </summary>
        public override void SetupDefaultColours()
        {
            // Each row is unblanked for the current BankMode before its buttons are fetched and
            // coloured, which is the same order every row painter in this class follows.
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
            // The dsk, prg and prv rows get the Blue, Red and Green pairs. The stripe, grab,
            // replay and selection painters below pass explicit colours instead of these pairs.
            foreach (ButtonCS itemDsk in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
            {
                itemDsk.ColourOn = Blue_SELECTED;
                itemDsk.ColourOff = Blue_DESELECTED;
            }
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
            foreach (ButtonCS itemPrg in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
            {
                itemPrg.ColourOn = Red_SELECTED;
                itemPrg.ColourOff = Red_DESELECTED;
            }
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
            foreach (ButtonCS itemPrv in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow"))
            {
                itemPrv.ColourOn = Green_SELECTED;
                itemPrv.ColourOff = Green_DESELECTED;
            }
            // follow_preview, bank, fade, take and auto share the Amber pair. Most other function
            // buttons use the Yellow pair.
            var btnFollowPview = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("follow_preview");
            if (btnFollowPview != null)
            {
                btnFollowPview.ColourOn = Amber_SELECTED;
                btnFollowPview.ColourOff = Amber_DESELECTED;
            }
            var btnLayerB = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("layer");
            if (btnLayerB != null)
            {
                btnLayerB.ColourOn = Yellow_SELECTED;
                btnLayerB.ColourOff = Yellow_DESELECTED;
            }
            var btnSelectCam = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("select_cam");
            if (btnSelectCam != null)
            {
                // Flags select_cam to blink with its own ColourOn/ColourOff pair. talk_back below
                // is the only other button given this flag here.
                btnSelectCam.ShouldBlinkUsingBtnColours = true;
                btnSelectCam.ColourOn = Yellow_SELECTED;
                btnSelectCam.ColourOff = Yellow_DESELECTED;
            }
            var btnPreset = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("preset");
            if (btnPreset != null)
            {
                btnPreset.ColourOn = Yellow_SELECTED;
                btnPreset.ColourOff = Yellow_DESELECTED;
            }

            var btnStream = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("stream");
            if (btnStream != null)
            {
                // stream and rec are the only buttons given PreventManualTogglingOffButContinue in
                // this method.
                btnStream.PreventManualTogglingOffButContinue = true;
                btnStream.ColourOn = Blue_SELECTED;
                btnStream.ColourOff = Blue_DESELECTED;
            }
            var btnRecord = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("rec");
            if (btnRecord != null)
            {
                btnRecord.PreventManualTogglingOffButContinue = true;
                btnRecord.ColourOn = Red_SELECTED;
                btnRecord.ColourOff = Red_DESELECTED;
            }
            var btnGrab = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("grab");
            if (btnGrab != null)
            {
                btnGrab.ColourOn = Yellow_SELECTED;
                btnGrab.ColourOff = Yellow_DESELECTED;
            }
            var btnReplay = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("replay");
            if (btnReplay != null)
            {
                btnReplay.ColourOn = Yellow_SELECTED;
                btnReplay.ColourOff = Yellow_DESELECTED;
            }

            // dskkey1 and dskkey2 use the Blue pair, like the dsk row. The parameterless
            // SetTransitionDelegateBlinkState sets their blink flags from the key row delegates.
            var btnMixKeyA = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dskkey1");
            if (btnMixKeyA != null)
            {
                btnMixKeyA.ColourOn = Blue_SELECTED;
                btnMixKeyA.ColourOff = Blue_DESELECTED;
            }
            var btnMixKeyB = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dskkey2");
            if (btnMixKeyB != null)
            {
                btnMixKeyB.ColourOn = Blue_SELECTED;
                btnMixKeyB.ColourOff = Blue_DESELECTED;
            }
            // The six transport buttons autoplay, set, rwd, stop, play and fwd share the Media
            // pair. UpdateMediaPlayer resends five of them, all except set.
            var playlistplayback = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("autoplay");
            if (playlistplayback != null)
            {
                playlistplayback.ColourOn = Media_SELECTED;
                playlistplayback.ColourOff = Media_DESELECTED;
            }
            var playlistset = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("set");
            if (playlistset != null)
            {
                playlistset.ColourOn = Media_SELECTED;
                playlistset.ColourOff = Media_DESELECTED;
            }
            var playlistrwd = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("rwd");
            if (playlistrwd != null)
            {
                playlistrwd.ColourOn = Media_SELECTED;
                playlistrwd.ColourOff = Media_DESELECTED;
            }
            var playliststop = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("stop");
            if (playliststop != null)
            {
                playliststop.ColourOn = Media_SELECTED;
                playliststop.ColourOff = Media_DESELECTED;
            }
            var playlistplay = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("play");
            if (playlistplay != null)
            {
                playlistplay.ColourOn = Media_SELECTED;
                playlistplay.ColourOff = Media_DESELECTED;
            }
            var playlistffwd = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("fwd");
            if (playlistffwd != null)
            {
                playlistffwd.ColourOn = Media_SELECTED;
                playlistffwd.ColourOff = Media_DESELECTED;
            }

            var btnBank = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("bank");
            if (btnBank != null)
            {
                btnBank.ColourOn = Amber_SELECTED;
                btnBank.ColourOff = Amber_DESELECTED;
            }
            var btnRate = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("rate");
            if (btnRate != null)
            {
                btnRate.ColourOn = Yellow_SELECTED;
                btnRate.ColourOff = Yellow_DESELECTED;
            }
            var btnFade = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("fade");
            if (btnFade != null)
            {
                btnFade.ColourOn = Amber_SELECTED;
                btnFade.ColourOff = Amber_DESELECTED;
                // Restores fade's toggle from StartButtonValues. TryGetValue leaves the toggle
                // untouched when the key is absent.
                if (StartButtonValues.TryGetValue("fade", out bool ff))
                    btnFade.IsToggled = ff;
            }
            var btnTrans = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("trans");
            if (btnTrans != null)
            {
                btnTrans.ColourOn = Yellow_SELECTED;
                btnTrans.ColourOff = Yellow_DESELECTED;
                // The same restore for trans, using the key "trans".
                if (StartButtonValues.TryGetValue("trans", out bool tt))
                    btnTrans.IsToggled = tt;
            }
            var btnShift = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shift");
            if (btnShift != null)
            {
                btnShift.ColourOn = Yellow_SELECTED;
                btnShift.ColourOff = Yellow_DESELECTED;
            }
            var btnAlt = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("alt");
            if (btnAlt != null)
            {
                btnAlt.ColourOn = Yellow_SELECTED;
                btnAlt.ColourOff = Yellow_DESELECTED;
            }
            var btnTake = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("take");
            if (btnTake != null)
            {
                btnTake.ColourOn = Amber_SELECTED;
                btnTake.ColourOff = Amber_DESELECTED;
            }
            var btnAuto = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("auto");
            if (btnAuto != null)
            {
                btnAuto.ColourOn = Amber_SELECTED;
                btnAuto.ColourOff = Amber_DESELECTED;
            }
            var btnStripe = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("stripe");
            if (btnStripe != null)
            {
                btnStripe.ColourOn = Yellow_SELECTED;
                btnStripe.ColourOff = Yellow_DESELECTED;
            }

            var btnMem = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("mem");
            if (btnMem != null)
            {
                btnMem.ColourOn = Yellow_SELECTED;
                btnMem.ColourOff = Yellow_DESELECTED;
            }
            var btnComp = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("comp");
            if (btnComp != null)
            {
                btnComp.ColourOn = Yellow_SELECTED;
                btnComp.ColourOff = Yellow_DESELECTED;
            }
            // talk_back blinks with its own Green pair, and IsTalkBack resends its colour.
            var btnTalkBack = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("talk_back");
            if (btnTalkBack != null)
            {
                btnTalkBack.ShouldBlinkUsingBtnColours = true;
                btnTalkBack.ColourOn = Green_SELECTED;
                btnTalkBack.ColourOff = Green_DESELECTED;
            }
            var btnMacro = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("macro");
            if (btnMacro != null)
            {
                btnMacro.ColourOn = Yellow_SELECTED;
                btnMacro.ColourOff = Yellow_DESELECTED;
            }
            var btnftb = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("ftb");
            if (btnftb != null)
            {
                btnftb.ColourOn = Yellow_SELECTED;
                btnftb.ColourOff = Yellow_DESELECTED;
            }
            // dsk1 and dsk2 get their blink flags from the string form of
            // SetTransitionDelegateBlinkState, where dsk1 pairs with dsk3 and dsk2 with dsk4.
            var btndsk1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk1");
            if (btndsk1 != null)
            {
                btndsk1.ColourOn = Blue_SELECTED;
                btndsk1.ColourOff = Blue_DESELECTED;
            }
            var btndsk2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk2");
            if (btndsk2 != null)
            {
                btndsk2.ColourOn = Blue_SELECTED;
                btndsk2.ColourOff = Blue_DESELECTED;
            }
            // background gets the tinted red pair. LayerBShouldBlink toggles blinking on the first
            // button with this name.
            var btnbackground = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("background");
            if (btnbackground != null)
            {
                btnbackground.ColourOn = TintedRed_SELECTED;
                btnbackground.ColourOff = TintedRed_DESELECTED;
            }

            // Removing each handler before adding it keeps exactly one subscription per event.
            // Calling SetupDefaultColours again therefore does not make a single mode change or
            // press repaint twice.
            TheIFlexCS.SurfaceModeChanged -= _nxGenCS_SurfaceModeChanged;
            TheIFlexCS.SurfaceCntrlLoader.AnyButtonPressedChanged -= _nxGenCS_ButtonPressedChanged;
            TheIFlexCS.StripeModeChanged -= _nxGenCS_StripeModeChanged;
            TheIFlexCS.SurfaceModeChanged += _nxGenCS_SurfaceModeChanged;
            TheIFlexCS.SurfaceCntrlLoader.AnyButtonPressedChanged += _nxGenCS_ButtonPressedChanged;
            TheIFlexCS.StripeModeChanged += _nxGenCS_StripeModeChanged;
            // The flag is set and the blink ticker is started last, after every colour pair has
            // been assigned.
            IsSetupDefaultColours = true;

            Blinker.StartTicker();
        }
        
        /// <summary>
		/// We can alter the sullpy of lights based on modes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void _nxGenCS_SurfaceModeChanged(object sender, EventArgs e)
        {
            // Every surface-mode change repaints through ModeCheck.
            ModeCheck();
        }

        public override void _nxGenCS_StripeModeChanged(object sender, EventArgs e)
        {
            // Stripe changes go to ProcessStripeChange, which does nothing unless the surface is
            // in Stripe mode.
            ProcessStripeChange();
        }
        /// <summary>
        /// Check modes to decide which light up scheme to process
        /// </summary>
        public override void ModeCheck()
        {
            // SurfaceMode is compared with ==, so a combined flag value matches only a branch that
            // lists that exact combination. Alt|Shift, Alt|Bank and Shift|Set have branches. A
            // value such as Bank alone or Alt|Shift|Bank matches none and leaves the lights as
            // they are.
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default)
            {
                if (TheIFlexCS is NxGenCS nxGenCSM)
                {
                    // Returning to Default clears AltBankMode before the stripe buttons are
                    // refreshed with their default colours.
                    nxGenCSM.AltBankMode = NxGenCS.Bank.BankNone;
                    SetStripeButtonStates();
                    (Stripe s, SwitcherViewModel svm) svm = TheIFlexCS.GetActiveSwitcherModel().First();
                    // First() expects at least one active switcher model; its stripe is the key
                    // into LayerModePerStripe. Only with layer c is the prv row repainted with the
                    // stripe colours from UpdatePrvRowForStripe.
                    if(nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.c)
                    {
                        UpdatePrvRowForStripe();
                    }
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Layer)
            {
                // Layer mode builds the layer button's own colour, clears all three rows' toggles,
                // and lets UpdateButtonStatesFromLayer relight them. That method can end with its
                // own Finish, and the Finish here follows it. Monitor locks are re-entrant, so the
                // nested locks taken on this thread by the called methods do not block.
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("layer"), false);
                    UnToggleAllDskPrgPrvRowsStates();
                    UpdateButtonStatesFromLayer();
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Shift)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    // Shift alone repaints only the modifier button; the rows keep what they show.
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shift"), false);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Alt)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    // Alt alone likewise repaints only the alt button.
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("alt"), false);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
            else if (TheIFlexCS.SurfaceMode == (NxGenCS.SurfaceModes.Alt | NxGenCS.SurfaceModes.Shift))
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    // Alt and Shift held together repaint both modifier buttons before a single
                    // Finish.
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shift"), false);
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("alt"), false);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
            else if (TheIFlexCS.SurfaceMode == (NxGenCS.SurfaceModes.Alt | NxGenCS.SurfaceModes.Bank))
            {
                // Buttons 1 to 5 of the switcher row mirror the Bank1 to Bank5 flags. With
                // BankMode = Bank2 | Bank4, btn2 and btn4 are toggled and btn1, btn3 and btn5 are
                // cleared. ProcessNADASelectionsForDskPrgPrvRows then paints the three rows and
                // adds the bank button's own colour before its single Finish.
                UnToggleAllDskPrgPrvRowsStates();
                var b1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn1");
                if (b1 != null)
                    b1.IsToggled = TheIFlexCS.BankMode.HasFlag(NxGenCS.Bank.Bank1);
                var b2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn2");
                if (b2 != null)
                    b2.IsToggled = TheIFlexCS.BankMode.HasFlag(NxGenCS.Bank.Bank2);
                var b3 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn3");
                if (b3 != null)
                    b3.IsToggled = TheIFlexCS.BankMode.HasFlag(NxGenCS.Bank.Bank3);
                var b4 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn4");
                if (b4 != null)
                    b4.IsToggled = TheIFlexCS.BankMode.HasFlag(NxGenCS.Bank.Bank4);
                var b5 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn5");
                if (b5 != null)
                    b5.IsToggled = TheIFlexCS.BankMode.HasFlag(NxGenCS.Bank.Bank5);
                ProcessNADASelectionsForDskPrgPrvRows(() =>
                {
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("bank"), false);
                    }
                });
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Comp)
            {
                // Comp, Mem and Preset share one path. It marks each filled slot of the selected
                // stripe or column on the rows and paints them yellow, green and red.
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessIvansFeature();
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Rate)
            {
                // Rate lights btn1 to btn3 for the current rate; see ProcessRateChange.
                ProcessRateChange();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Grab)
            {
                // Grab mode clears the row toggles here; the press handler passes false to keep
                // them.
                ProcessGrab();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Macro)
            {
                ProcessMacroChanged();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Mem)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessIvansFeature();
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Preset)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessIvansFeature();
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Set || TheIFlexCS.SurfaceMode == (NxGenCS.SurfaceModes.Shift | NxGenCS.SurfaceModes.Set))
            {
                // Set, alone or with Shift, shows the DDR state. Among buttons 1 to 12, only the
                // one whose 0-based position equals DDRIndex lights, so DDRIndex 3 lights btn4. A
                // value outside 0 to 11 lights none of them.
                UnToggleAllDskPrgPrvRowsStates();
                int DDRIndex = -1;
                // GetDDRLoop returns the loop flag shown on btn13 and writes the selected DDR
                // position to DDRIndex.
                var loop = TheIFlexCS.TheStateUIChanges.GetDDRLoop(out DDRIndex);
                var b1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn1");
                if (b1 != null && DDRIndex == 0)
                    b1.IsToggled = true;
                var b2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn2");
                if (b2 != null && DDRIndex == 1)
                    b2.IsToggled = true;
                var b3 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn3");
                if (b3 != null && DDRIndex == 2)
                    b3.IsToggled = true;
                var b4 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn4");
                if (b4 != null && DDRIndex == 3)
                    b4.IsToggled = true;
                var b5 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn5");
                if (b5 != null && DDRIndex == 4)
                    b5.IsToggled = true;
                var b6 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn6");
                if (b6 != null && DDRIndex == 5)
                    b6.IsToggled = true;
                var b7 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn7");
                if (b7 != null && DDRIndex == 6)
                    b7.IsToggled = true;
                var b8 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn8");
                if (b8 != null && DDRIndex == 7)
                    b8.IsToggled = true;
                var b9 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn9");
                if (b9 != null && DDRIndex == 8)
                    b9.IsToggled = true;
                var b10 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn10");
                if (b10 != null && DDRIndex == 9)
                    b10.IsToggled = true;
                var b11 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn11");
                if (b11 != null && DDRIndex == 10)
                    b11.IsToggled = true;
                var b12 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn12");
                if (b12 != null && DDRIndex == 11)
                    b12.IsToggled = true;
                var b13 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn13");
                if (b13 != null)
                    b13.IsToggled = loop;
                // With Shift held, buttons 14 and 15 show the ddr3 and ddr4 delegates; without it
                // they show ddr1 and ddr2. btn16 shows the sound delegate either way.
                if (TheIFlexCS.SurfaceMode.HasFlag(NxGenCS.SurfaceModes.Shift))
                {
                    var b14 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn14");
                    if (b14 != null)
                        b14.IsToggled = TheIFlexCS.TheDDrDelegate.HasFlag(NxGenCS.DDRDelegates.ddr3);
                    var b15 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn15");
                    if (b15 != null)
                        b15.IsToggled = TheIFlexCS.TheDDrDelegate.HasFlag(NxGenCS.DDRDelegates.ddr4);
                }
                else
                {
                    var b14 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn14");
                    if (b14 != null)
                        b14.IsToggled = TheIFlexCS.TheDDrDelegate.HasFlag(NxGenCS.DDRDelegates.ddr1);
                    var b15 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn15");
                    if (b15 != null)
                        b15.IsToggled = TheIFlexCS.TheDDrDelegate.HasFlag(NxGenCS.DDRDelegates.ddr2);
                }
                var b16 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn16");
                if (b16 != null)
                    b16.IsToggled = TheIFlexCS.TheDDrDelegate.HasFlag(NxGenCS.DDRDelegates.sound);
                // Paints the rows from the toggles just set and adds the set button's own colour
                // before the Finish.
                ProcessNADASelectionsForDskPrgPrvRows(() =>
                {
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("set"), false);
                    }
                });
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Replay)
            {
                // Replay clears the toggles before painting; the press handler passes false so
                // they stay.
                ProcessReplay();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.SelectCam)
            {
                // SelectCam entered through a mode change always runs; from the press handler it
                // runs only for non-modifier buttons.
                ProcessSelectSrc();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Stripe)
            {
                ProcessStripeChange();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.LockRadTglBtns)
            {
                // Rotary lock mode shows the held rotary's lock state on the prg row.
                SetRadioKnobTglBtnLocks();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Trans)
            {
                ProcessLongPressedTrans();
            }
        }

        /// <summary>
        /// Lights one of buttons 1 to 9 of the switcher row to show which preset the current
        /// transition delegate uses. It reads the selected stripe's saved DSK state and stops at
        /// the first dsk element whose position matches an enabled delegate: position 0 with
        /// background, or positions 1 to 4 with dsk1 to dsk4. Nothing is painted or finished unless
        /// an index of 0 or more is found, though the row toggles were cleared.
        /// </summary>
        public override void ProcessLongPressedTrans()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                UnToggleAllDskPrgPrvRowsStates();
                var indexToSelect = -1;
                var transDelegates = new List<string>();
                // GetSingleSelectedStripe yields a switcher name or null. The pattern binds it and
                // skips everything when it is null.
                if (TheIFlexCS.GetSingleSelectedStripe() is var switName && switName != null)
                {
                    // The name is matched against the normal switcher list first, with the PREVIZ
                    // view model as a fallback. The Mem and Comp branches further down repeat this
                    // lookup.
                    var svm = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName));
                    if (svm == null)
                    {
                        if (Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName))
                        {
                            svm = Switcher.PREVIZSwitcherVIewModel;
                        }
                    }
                    if (svm != null)
                    {
                        if (TheIFlexCS is NxGenCS nxGenCSM)
                        {
                            var dsksel = svm.GetDSKsSavedState(SwitcherViewModel.GetDSKStateFrom.Savedstate);
                            // A liveset element in the saved state means the background uses a
                            // live set. In that case its effect path, not selected_preset_index,
                            // decides the index for position 0.
                            bool isLiveSetSelected = dsksel.Elements("liveset").Count() > 0;
                            // Select pairs each dsk element with its position i. Every branch
                            // inside ends in break, so only the first element that matches an
                            // enabled delegate is used.
                            foreach (var (xe, i) in dsksel.Elements("dsk").Select((x, i) => (x, i)))
                            {
                                // Position 0 counts only when the background delegate flag is set.
                                // With a live set whose effect_path attribute is present, the
                                // index comes from the mix model's item list. When the attribute
                                // is missing, control falls through to selected_preset_index like
                                // any other dsk.
                                if ((nxGenCSM.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.background) && i == 0)) //dsk0 || background + dsk1
                                {
                                    if (isLiveSetSelected)
                                    {
                                        var bkEffectPath = dsksel.Elements("liveset").First().Attribute("effect_path")?.Value;

                                        if (bkEffectPath != null)
                                        {
                                            var xml = svm.GetFxMixModel();
                                            // A missing mix model, switcher element or path list,
                                            // or an effect path not in the list, stops the search
                                            // and leaves indexToSelect at -1, so nothing is lit.
                                            if (xml is null)
                                                break;
                                            var switcherList = xml.Element("switcher");
                                            if (switcherList is null)
                                                break;
                                            // Collects the path attribute of each item under the
                                            // switcher element in document order; IndexOf below
                                            // returns a position in this order.
                                            var pathList = switcherList.Elements("item").Select(xe => xe.Attribute("path").Value).ToList();
                                            if (pathList is null)
                                                break;
                                            var index = pathList?.IndexOf(bkEffectPath);
                                            if (index == null || index == -1)
                                                break;
                                            var indexOfBg = index.Value;
                                            // Effect positions are offset by two. A live-set path
                                            // at list position 1 gives indexToSelect 3, which
                                            // lights pgm_switcher_btn4; position 7 or beyond gives
                                            // 9 or more, and no button lights.
                                            indexToSelect = 2 + indexOfBg;
                                            break;
                                        }
                                    }
                                    var delegates = xe.Attribute("selected_preset_index")?.Value;

                                    // A missing or non-numeric selected_preset_index ends the
                                    // search with indexToSelect still -1.
                                    if (delegates == null || !int.TryParse(delegates, out int parsedDelegate))
                                        break;
                                    indexToSelect = parsedDelegate;
                                    break;
                                }
                                else if ((nxGenCSM.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk1) && i == 1) ||
                                    (nxGenCSM.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk2) && i == 2) ||
                                    (nxGenCSM.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk3) && i == 3) ||
                                    (nxGenCSM.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk4) && i == 4)) //dsk1-4
                                {
                                    // Positions 1 to 4 count only when the matching dsk1 to dsk4
                                    // delegate flag is set. For example, with only dsk2 set, the
                                    // element at position 2 supplies the index and earlier
                                    // elements are passed over.
                                    var delegates = xe.Attribute("selected_preset_index")?.Value;
                                    if (delegates == null || !int.TryParse(delegates, out int parsedDelegate))
                                        break;
                                    indexToSelect = parsedDelegate;
                                    break;
                                }
                            }

                            // Only values 0 to 8 reach a button, each lighting the button numbered
                            // one higher. A larger index leaves every switcher button cleared, but
                            // the rows are still painted and finished.
                            if (indexToSelect >= 0)
                            {
                                var membtn1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn1");
                                if (membtn1 != null && indexToSelect == 0)
                                    membtn1.IsToggled = true;
                                var membtn2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn2");
                                if (membtn2 != null && indexToSelect == 1)
                                    membtn2.IsToggled = true;
                                var membtn3 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn3");
                                if (membtn3 != null && indexToSelect == 2)
                                    membtn3.IsToggled = true;
                                var membtn4 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn4");
                                if (membtn4 != null && indexToSelect == 3)
                                    membtn4.IsToggled = true;
                                var membtn5 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn5");
                                if (membtn5 != null && indexToSelect == 4)
                                    membtn5.IsToggled = true;
                                var membtn6 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn6");
                                if (membtn6 != null && indexToSelect == 5)
                                    membtn6.IsToggled = true;
                                var membtn7 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn7");
                                if (membtn7 != null && indexToSelect == 6)
                                    membtn7.IsToggled = true;
                                var membtn8 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn8");
                                if (membtn8 != null && indexToSelect == 7)
                                    membtn8.IsToggled = true;
                                var membtn9 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn9");
                                if (membtn9 != null && indexToSelect == 8)
                                    membtn9.IsToggled = true;

                                // The dsk and prv rows go out as White_DESELECTED whatever their
                                // toggle. The prg row uses each button's own pair, so the toggled
                                // state shows only on the prg row.
                                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                                foreach (var itemDsk in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
                                {
                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, itemDsk.Index, White_DESELECTED.AsSpan());
                                }
                                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                                foreach (var itemProgram in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
                                {
                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, itemProgram, false);
                                }
                                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
                                foreach (var itemPreview in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow").Select((x, i) => (btnMix: x, i)))
                                {
                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, itemPreview.btnMix.Index, White_DESELECTED.AsSpan());
                                }
                                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
		/// Radio and Knob buttons have a secondary scheme that represents their position
		/// changing this colour scheme the user knows when he
		/// has moved from the default position and how far in percentage he has
		/// moved from the default position
		/// </summary>
		public override void SetRadioKnobTglBtnLocks()
        {
            // Lights two neighbouring prg buttons to show whether the held rotary is locked. The
            // lower button of the pair is toggled when locked and the upper one when unlocked, and
            // the whole prg row is repainted.
            lock (ProcessOutgoingMsgs.objLock)
            {
                // Uses the first rotary whose toggle button is held. With none, no row changes,
                // but Finish at the end still runs.
                if (TheIFlexCS.SurfaceCntrlLoader.ListOfRotaries.Find(rot => rot.RotTglBtn != null && rot.RotTglBtn.IsBtnPressed) is Rotary rotary)
                {
                    if (rotary.RotTglBtn.IsBtnPressed)
                    {
                        UnToggleAllDskPrgPrvRowsStates();

                        // ElementAt indexes the row by position, so indices up to 15 need at least
                        // 16 buttons in the prg row.
                        var programButtonsList = TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow");
                        // Indices 0 to 6 and 8 to 14 use the pair (index, index+1); 7 uses (6, 7)
                        // and 15 uses (14, 15). A pair therefore never crosses from the first
                        // eight buttons into the second eight. Any other index, negative or above
                        // 15, falls back to (14, 15). Example: rotary 9 locked toggles button 9
                        // and clears button 10.
                        if (rotary.Index >= 0 && rotary.Index < 7)
                        {
                            programButtonsList.ElementAt(rotary.Index).IsToggled = rotary.IsLocked;
                            programButtonsList.ElementAt(rotary.Index + 1).IsToggled = !rotary.IsLocked;
                        }
                        else if (rotary.Index == 7)
                        {
                            programButtonsList.ElementAt(rotary.Index - 1).IsToggled = rotary.IsLocked;
                            programButtonsList.ElementAt(rotary.Index).IsToggled = !rotary.IsLocked;
                        }
                        else if (rotary.Index >= 8 && rotary.Index < 15)
                        {
                            programButtonsList.ElementAt(rotary.Index).IsToggled = rotary.IsLocked;
                            programButtonsList.ElementAt(rotary.Index + 1).IsToggled = !rotary.IsLocked;
                        }
                        else if (rotary.Index == 15)
                        {
                            programButtonsList.ElementAt(rotary.Index - 1).IsToggled = rotary.IsLocked;
                            programButtonsList.ElementAt(rotary.Index).IsToggled = !rotary.IsLocked;
                        }
                        else
                        {
                            programButtonsList.ElementAt(14).IsToggled = rotary.IsLocked;
                            programButtonsList.ElementAt(15).IsToggled = !rotary.IsLocked;
                        }

                        // Overwrites the prg row's stored ColourOn and ColourOff, not just the
                        // colour sent. The row keeps this pair until something assigns it again,
                        // such as SetupDefaultColours with the Red pair.
                        UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                        foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
                        {
                            btn.ColourOn = "0xc0c0c0";
                            btn.ColourOff = White_DESELECTED;
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
                        }
                    }
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Shared by the Comp, Mem and Preset modes and by the three PropertyChanged handlers. It
        /// marks the filled slots on the rows and, when marking returns true, paints them and calls
        /// Finish once. When marking returns false (Preset mode with no selected column), nothing
        /// is painted or finished.
        /// </summary>
        private void ProcessIvansFeature()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (UntogglePrgPrvDskRowsForIvansFeature())
                {
                    UpdatePrgPrvDskRowsForIvansFeature();
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
		/// If a stripe has been selected then set the respective hw buttons to default state
		/// </summary>
		public override void SetStripeButtonStates(bool UpdateBtnToDefColours = true)
        {
            // A null button list skips everything, including Finish. With UpdateBtnToDefColours
            // true, every non-blinking button is resent with its own pair before UpdateCSByStripe
            // runs, and Finish follows. With false, nothing is resent and Finish is skipped, which
            // leaves completion to the caller.
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (TheIFlexCS.GetButtonList != null)
                {
                    // BatchMode is on for the resend and for UpdateCSByStripe, and it is cleared
                    // before the optional Finish.
                    ProcessOutgoingMsgs.BatchMode = true;
                    if (UpdateBtnToDefColours)
                    {
                        //reset state of btns on surface 
                        foreach (var btn in TheIFlexCS.GetButtonList)
                        {
                            if (!btn.ShouldBlink)
                            {
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
                            }
                        }
                    }
                    // UpdateCSByStripe receives the same flag as this method.
                    TheIFlexCS.TheStateUIChanges.UpdateCSByStripe(UpdateBtnToDefColours);
                    ProcessOutgoingMsgs.BatchMode = false;
                    if (UpdateBtnToDefColours)
                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
		/// Manage the visual state for key buttons when the button is pressed 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void _nxGenCS_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
        {
            // sender is cast to ButtonCS for the name checks. e.ItemChanged is read only in the
            // SelectCam branch.
            var btn = sender as ButtonCS;

            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default)
            {
                // In Default mode, fade and trans presses go to ProcessSelectFade and
                // ProcessSelectTrans and return. Other presses in Default change no lights here.
                if (btn.Name.FastEquals("fade"))
                {
                    ProcessSelectFade(btn);
                    return;
                }
                if (btn.Name.FastEquals("trans"))
                {
                    ProcessSelectTrans(btn);
                    return;
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Shift || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Alt)
            {
                //Don't care
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Bank)
            {
                //Don't care
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Layer)
            {
                //Don't care
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Rate)
            {
                // Rate presses recompute the three rate buttons at once, with no delay.
                ProcessRateChange();
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Grab)
            {
                // false keeps the current row toggles, so the press is reflected when the rows are
                // repainted.
                ProcessGrab(false);
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Macro)
            {
                // Presses other than macro itself repaint the macro layout after 135 ms on a
                // thread-pool thread. ProcessMacroChanged checks the mode again because the
                // surface may have left Macro mode by then.
                if (btn.Name.FastNotEquals("macro"))
                {
                    _ = Task.Delay(135).ContinueWith(_ => ProcessMacroChanged());
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Set || TheIFlexCS.SurfaceMode == (NxGenCS.SurfaceModes.Shift | NxGenCS.SurfaceModes.Set))
            {
                // In the Set modes, the whole ModeCheck runs 333 ms after the press on a
                // thread-pool thread and then reads the DDR state.
                _ = Task.Delay(333).ContinueWith(_ => ModeCheck());
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Replay)
            {
                // untoggleallbtns false skips UnToggleAllDskPrgPrvRowsStates, so the current
                // toggles remain and are painted.
                ProcessReplay(untoggleallbtns: false);
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.SelectCam)
            {
                var changedBtn = e.ItemChanged;
                // Presses of modifier buttons, or a null ItemChanged, leave the select-cam layout
                // as it is.
                if (changedBtn != null && changedBtn.HWMode != NxGenCS.HWType.Modifier)
                {
                    ProcessSelectSrc();
                }
            }
        }

        /// <summary>
        /// Paints every button on the surface. Buttons named macro, and buttons mapped to one of
        /// the surface's macro names, get the literal "0xc0c0c0". Every other button gets
        /// White_DESELECTED.
        /// </summary>
        private void ProcessMacroChanged()
        {
            // Guards delayed calls from the press handler that arrive after the mode has changed.
            if (TheIFlexCS.SurfaceMode != NxGenCS.SurfaceModes.Macro)
                return;
            lock (ProcessOutgoingMsgs.objLock)
            {
                // ToList runs the Select at once. Each macro button's message is therefore built
                // during this pass, while the other indices are collected for later.
                var list = TheIFlexCS.GetButtonList.Select(btn =>
                {
                    if (btn.Name.FastEquals("macro"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, "0xc0c0c0".AsSpan());
                        return -1;
                    }
                    return btn.Index;
                }).ToList();
                // Drops the first -1 entry, the marker left by a button named macro.
                list.Remove(-1);

                if (TheIFlexCS is NxGenCS nxGenCSM)
                {
                    //update the buttons with macro names
                    foreach (var SurfaceMacroName in nxGenCSM.GetSurfaceMacroNames)
                    {
                        // Each macro name is looked up in shortcut_map by shortcut_value. An
                        // unmatched name, or a mapped index with no button, is skipped.
                        var map = nxGenCSM.ShrtcutMappings.ShortcutMappings.shortcut_map.Find(map => map.shortcut_value.FastEquals(SurfaceMacroName));
                        if (map != null)
                        {
                            var btnidx = map.index;
                            var btn = TheIFlexCS.GetBtnCS(btnidx);
                            if (btn != null)
                            {
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnidx, "0xc0c0c0".AsSpan());
                                // Removing the index keeps that button out of the White_DESELECTED
                                // pass below.
                                _ = list.Remove(btnidx);
                            }
                        }
                    }
                    // What remains is every button not lit above; each one is sent
                    // White_DESELECTED before the single Finish.
                    foreach (var index in list)
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, index, White_DESELECTED.AsSpan());
                    }
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Clears the rows, then lights btn1, btn2 or btn3 for Slow, Medium or Fast; any other rate
        /// value leaves all three off. The rows and the rate button are then painted before one
        /// Finish.
        /// </summary>
        private void ProcessRateChange()
        {
            UnToggleAllDskPrgPrvRowsStates();
            var ratedel = TheIFlexCS.TheStateUIChanges.GetCurrentRate();

            var rateSlow = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn1");
            if (rateSlow != null && ratedel == NxGenCS.Rate.Slow)
                rateSlow.IsToggled = true;
            var rateMed = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn2");
            if (rateMed != null && ratedel == NxGenCS.Rate.Medium)
                rateMed.IsToggled = true;
            var rateFast = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn3");
            if (rateFast != null && ratedel == NxGenCS.Rate.Fast)
                rateFast.IsToggled = true;
            ProcessNADASelectionsForDskPrgPrvRows(() =>
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("rate"), false);
                }
            });
        }

        /// <summary>
        /// Works like the Alt|Bank branch of ModeCheck, but for two banks. btn1 and btn2 mirror
        /// Bank1 and Bank2, so BankMode = Bank2 toggles only btn2. The rows and the bank button are
        /// painted in one batch.
        /// </summary>
        private void ProcessBankChange()
        {
            UnToggleAllDskPrgPrvRowsStates();

            var b1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn1");
            if (b1 != null)
                b1.IsToggled = TheIFlexCS.BankMode.HasFlag(NxGenCS.Bank.Bank1);
            var b2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn2");
            if (b2 != null)
                b2.IsToggled = TheIFlexCS.BankMode.HasFlag(NxGenCS.Bank.Bank2);
            ProcessNADASelectionsForDskPrgPrvRows(() =>
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("bank"), false);
                }
            });
        }
        /// <summary>
		/// Process the stripe select buttons
		/// </summary>
		public override void ProcessStripeChange()
        {
            // Acts only in Stripe mode. sourceCUount is the number of SWITCHERDIRECT columns. It
            // decides whether btn6 shows BLACK (exactly 4 columns) or Sp5, and whether btn10 is
            // set at all (only with exactly 8, showing BLACK).
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Stripe)
            {
                Trace.WriteLine("ProcessStripeChange");
                UnToggleAllDskPrgPrvRowsStates();
                var sourceCUount = ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.SWITCHERDIRECT).Count;
                var strp1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn1");
                // A stripe button that is held and not yet toggled is forced on, so a press lights
                // it at once. Otherwise the button shows its StripeMode flag. btn1 is NxSp and
                // btn2 to btn9 are Sp1 to Sp8, apart from the btn6 rule above.
                if (strp1 != null) strp1.IsToggled = strp1.IsBtnPressed && !strp1.IsToggled ? strp1.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.NxSp);
                var strp2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn2");
                if (strp2 != null) strp2.IsToggled = strp2.IsBtnPressed && !strp2.IsToggled ? strp2.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.Sp1);
                var strp3 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn3");
                if (strp3 != null) strp3.IsToggled = strp3.IsBtnPressed && !strp3.IsToggled ? strp3.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.Sp2);
                var strp4 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn4");
                if (strp4 != null) strp4.IsToggled = strp4.IsBtnPressed && !strp4.IsToggled ? strp4.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.Sp3);
                var strp5 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn5");
                if (strp5 != null) strp5.IsToggled = strp5.IsBtnPressed && !strp5.IsToggled ? strp5.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.Sp4);
                var strp6 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn6");
                if (strp6 != null) strp6.IsToggled = strp6.IsBtnPressed && !strp6.IsToggled ? strp6.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(sourceCUount == 4 ? Stripe.BLACK : Stripe.Sp5);
                var strp7 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn7");
                if (strp7 != null) strp7.IsToggled = strp7.IsBtnPressed && !strp7.IsToggled ? strp7.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.Sp6);
                var strp8 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn8");
                if (strp8 != null) strp8.IsToggled = strp8.IsBtnPressed && !strp8.IsToggled ? strp8.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.Sp7);
                var strp9 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn9");
                if (strp9 != null) strp9.IsToggled = strp9.IsBtnPressed && !strp9.IsToggled ? strp9.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.Sp8);
                var strp10 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn10");
                if (strp10 != null && sourceCUount == 8) strp10.IsToggled = strp10.IsBtnPressed && !strp10.IsToggled ? strp10.IsBtnPressed : TheIFlexCS.StripeMode.HasFlag(Stripe.BLACK);
                // The layer buttons depend on the first active switcher's SourcesCount. With 2,
                // btn16 shows ab. With 3, btn15 shows ab and btn16 shows c. With 4, btn15 shows ab
                // and btn16 shows cd. Other counts, or no active switcher, leave btn15 and btn16
                // untouched here.
                if (TheIFlexCS.GetActiveSwitcherModel().Count > 0)
                {
                    if (TheIFlexCS is NxGenCS nxGenCSM)
                    {
                        (Stripe s, SwitcherViewModel svm) svm = TheIFlexCS.GetActiveSwitcherModel().First();
                        if (svm.svm.TheSwitcherPaneData.SourcesCount == 2)
                        {
                            var layer = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn16");
                            if (layer != null) layer.IsToggled = nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.ab;
                        }
                        else if (svm.svm.TheSwitcherPaneData.SourcesCount == 3)
                        {
                            var layer = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn15");
                            if (layer != null) layer.IsToggled = nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.ab;
                            var layerdone = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn16");
                            if (layerdone != null) layerdone.IsToggled = nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.c;
                        }
                        else if (svm.svm.TheSwitcherPaneData.SourcesCount == 4)
                        {
                            var layeri = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn15");
                            if (layeri != null) layeri.IsToggled = nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.ab;
                            var layerdone = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS($"pgm_switcher_btn16");
                            if (layerdone != null) layerdone.IsToggled = nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.cd;
                        }
                    }
                }
                // The LCD display is told about stripe mode only when its manager is a
                // FlexCSDisplayManager.
                if (TheIFlexCS.LcdDispMan is FlexCSDisplayManager fcsdm)
                    fcsdm.ProcessStripeMode(true);
                // Paints the rows from the toggles just set and adds the stripe button's own
                // colour before Finish.
                ProcessNADASelectionsForDskPrgPrvRows(() =>
                {
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("stripe"), false);
                    }
                });
            }
        }

        /// <summary>
        /// For a non-modifier button that belongs to the dsk, prg or prv row, sends only that
        /// button, with the literal "0xc0c0c0" as on colour and White_DESELECTED as off colour,
        /// using the given hardware type. Buttons outside the three rows, modifiers, and a null
        /// button send nothing. The rows are unblanked in every non-modifier case.
        /// </summary>
        private void ProcessNonDefaultLayoutButtonPressSpecial(EventArgs<ButtonCS> e, NxGenCS.HWType hWType)
        {
            var btn = e.ItemChanged;
            if (btn != null && btn.HWMode != NxGenCS.HWType.Modifier)
            {
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);

                if (TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow").Any(pgrRowBtn => pgrRowBtn == btn) ||
                TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow").Any(prvRowBtn => prvRowBtn == btn) ||
                TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow").Any(dskRowBtn => dskRowBtn == btn))
                {
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, hWType, "0xc0c0c0", White_DESELECTED);
                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                    }
                }
            }
        }

        /// <summary>
        /// Update the follow preview button's colour
        /// </summary>
        public override void UpdateFollowPreview()
        {
            // Resends follow_preview's own pair and finishes. A layout without that button sends
            // nothing.
            var followPreview = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("follow_preview");
            if (followPreview != null)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, followPreview, false);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }
        /// <summary>
        /// Update the select cam button's colour
        /// </summary>
        public override void UpdateSelectCam()
        {
            // Builds without calling Finish. ProcessSelectSrc calls this and ends with its own
            // Finish.
            var selectCam = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("select_cam");
            if (selectCam != null)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, selectCam, false);
                }
            }
        }
        /// <summary>
        /// Update the talkback button's colour
        /// </summary>
		public override void IsTalkBack()
        {
            // Builds talk_back's message without calling Finish.
            if (TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("talk_back") is ButtonCS talkback)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, talkback, false);
                }
            }
        }
        /// <summary>
        /// Update the ftb button's colour
        /// </summary>
		public override void UpdateFTB(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None)
        {
            // Builds ftb's message without calling Finish. The stripe row type argument is not
            // read.
            if (TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("ftb") is ButtonCS ftb)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, ftb, false);
                }
            }
        }
        /// <summary>
		/// Update the Stripe row button's colours for the currently selected stripe switcher
		/// </summary>
		public override void UpdatePrvRowForStripe(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None)
        {
            // Acts only in Default, Bank and Shift|Bank. A StripeMode exactly equal to NxSp gives
            // the Green pair. Any of Sp1 to Sp8 or BLACK uses the first active switcher's layer
            // mode: ab gives Orange, c gives "0xc0c0c0" with White_DESELECTED, and cd gives
            // LightGreen. Anything else gives Orange.
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Bank || TheIFlexCS.SurfaceMode == (NxGenCS.SurfaceModes.Shift | NxGenCS.SurfaceModes.Bank))
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    var onClr = string.Empty;
                    var offClr = string.Empty;
                    if (TheIFlexCS.StripeMode == Stripe.NxSp)
                    {
                        onClr = Green_SELECTED;
                        offClr = Green_DESELECTED;
                    }
                    else if (TheIFlexCS.StripeMode.HasFlag(Stripe.Sp1) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp2) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp3) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp4) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp5) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp6) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp7) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp8) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.BLACK)
                       )
                    {
                        (Stripe s, SwitcherViewModel svm) svm = TheIFlexCS.GetActiveSwitcherModel().First();
                        if (TheIFlexCS is NxGenCS nxGenCSM)
                        {
                            // A layer mode other than ab, c or cd, or a surface that is not
                            // NxGenCS, leaves both colour strings empty.
                            if (nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.ab)
                            {
                                onClr = Orange_SELECTED;
                                offClr = Orange_DESELECTED;
                            }
                            else if (nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.c)
                            {
                                onClr = "0xc0c0c0";
                                offClr = White_DESELECTED;
                            }
                            else if (nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.cd)
                            {
                                onClr = LightGreen_SELECTED;
                                offClr = LightGreen_DESELECTED;
                            }
                        }
                    }
                    else
                    {
                        onClr = Orange_SELECTED;
                        offClr = Orange_DESELECTED;
                    }

                    var surfaceCntrlLoader = TheIFlexCS.SurfaceCntrlLoader;

                    // SetupBlankBtns, not UnBlankAllBtns, runs before this row is painted, as on
                    // the prg row. No Finish is called here.
                    SetupBlankBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
                    foreach (var btn in surfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? onClr.AsSpan() : offClr.AsSpan());
                    }
                }
            }
        }
        /// <summary>
		/// Update the Stripe row button's colours for the currently selected stripe switcher
		/// </summary>
		public override void UpdatePrgRowForStripe(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None)
        {
            // Uses the same mode gate and stripe test as the prv row, with prg colours: NxSp gives
            // Red, ab gives LightBlue, c or cd gives Fuchsia, and no stripe flag gives LightBlue.
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Bank || TheIFlexCS.SurfaceMode == (NxGenCS.SurfaceModes.Shift | NxGenCS.SurfaceModes.Bank))
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    var onClr = string.Empty;
                    var offClr = string.Empty;
                    if (TheIFlexCS.StripeMode == Stripe.NxSp)
                    {
                        onClr = Red_SELECTED;
                        offClr = Red_DESELECTED;
                    }
                    else if (TheIFlexCS.StripeMode.HasFlag(Stripe.Sp1) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp2) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp3) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp4) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp5) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp6) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp7) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.Sp8) ||
                       TheIFlexCS.StripeMode.HasFlag(Stripe.BLACK)
                       )
                    {
                        (Stripe s, SwitcherViewModel svm) svm = TheIFlexCS.GetActiveSwitcherModel().First();
                        if (TheIFlexCS is NxGenCS nxGenCSM)
                        {
                            if (nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.ab)
                            {
                                onClr = LightBlue_SELECTED;
                                offClr = LightBlue_DESELECTED;
                            }
                            else if (nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.c || nxGenCSM.LayerModePerStripe[svm.s] == NxGenCS.Layers.cd)
                            {
                                onClr = Fuchsia_SELECTED;
                                offClr = Fuchsia_DESELECTED;
                            }
                        }
                    }
                    else
                    {
                        onClr = LightBlue_SELECTED;
                        offClr = LightBlue_DESELECTED;
                    }

                    var surfaceCntrlLoader = TheIFlexCS.SurfaceCntrlLoader;

                    SetupBlankBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                    foreach (var btn in surfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? onClr.AsSpan() : offClr.AsSpan());
                    }
                }
            }
        }
        /// <summary>
        /// Update the Stripe row button's colours for the currently selected stripe switcher
        /// </summary>
        public override void UpdateDskRowForStripe(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None)
        {
            // Every branch picks the Blue pair, so the stripe and delegate checks only choose
            // between SetupBlankBtns and UnBlankAllBtns before the row is painted by toggle. No
            // Finish is called here.
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Bank || TheIFlexCS.SurfaceMode == (NxGenCS.SurfaceModes.Shift | NxGenCS.SurfaceModes.Bank))
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    var onClr = string.Empty;
                    var offClr = string.Empty;
                    // ismainInput compares with == against single values, so a StripeMode with two
                    // flags set counts as not a main input.
                    var ismainInput = TheIFlexCS.StripeMode == Stripe.NxSp ||
                           TheIFlexCS.StripeMode == Stripe.Sp1 ||
                           TheIFlexCS.StripeMode == Stripe.Sp2 ||
                           TheIFlexCS.StripeMode == Stripe.Sp3 ||
                           TheIFlexCS.StripeMode == Stripe.Sp4 ||
                           TheIFlexCS.StripeMode == Stripe.Sp5 ||
                           TheIFlexCS.StripeMode == Stripe.Sp6 ||
                           TheIFlexCS.StripeMode == Stripe.Sp7 ||
                           TheIFlexCS.StripeMode == Stripe.Sp8 ||
                           TheIFlexCS.StripeMode == Stripe.BLACK; //if inputs
                    if (TheIFlexCS is NxGenCS nxGenCSM)
                    {
                        var iskey = false;
                        if (ismainInput)
                        {
                            // iskey is set only when one single stripe input is selected and the
                            // key row delegate is exactly one of dsk1 to dsk4. In that case the
                            // row is set up blank instead of unblanked.
                            if (nxGenCSM.FlexCSDskKeyRowDelegates == NxGenCS.DskKeyRowDelegate.dsk1 ||
                            nxGenCSM.FlexCSDskKeyRowDelegates == NxGenCS.DskKeyRowDelegate.dsk2 ||
                            nxGenCSM.FlexCSDskKeyRowDelegates == NxGenCS.DskKeyRowDelegate.dsk3 ||
                            nxGenCSM.FlexCSDskKeyRowDelegates == NxGenCS.DskKeyRowDelegate.dsk4)
                            {
                                iskey = true;
                                onClr = Blue_SELECTED;
                                offClr = Blue_DESELECTED;
                            }
                            else
                            {
                                onClr = Blue_SELECTED;
                                offClr = Blue_DESELECTED;
                            }
                        }
                        else
                        {
                            onClr = Blue_SELECTED;
                            offClr = Blue_DESELECTED;
                        }

                        if (iskey)
                        {
                            SetupBlankBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                        }
                        else
                        {
                            UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                        }
                        var surfaceCntrlLoader = TheIFlexCS.SurfaceCntrlLoader;
                        foreach (var btn in surfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
                        {
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? onClr.AsSpan() : offClr.AsSpan());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds one bool per slot for the current mode and copies the list onto the three rows by
        /// position. The i-th button of each row is toggled when slot i is filled, and buttons past
        /// the end of the list are cleared. For example, [true, false, true] toggles positions 0
        /// and 2 in every row. Returns false only in Preset mode with no selected column. An empty
        /// list still returns true and leaves the toggles as they were.
        /// </summary>
        internal bool UntogglePrgPrvDskRowsForIvansFeature()
        {
            var statelist = new List<bool>();
            // In Mem mode, a slot is filled when its mem preset is not IsEmpty.
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Mem)
            {
                var switName = TheIFlexCS.GetSingleSelectedStripe();
                var svm = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName));
                if (svm == null)
                {
                    if (Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName))
                    {
                        svm = Switcher.PREVIZSwitcherVIewModel;
                    }
                }

                if (svm != null)
                {
                    statelist = svm.MemPresetDockModel.MemPresets.Select(mem =>
                    {
                        // Removing the handler before adding it keeps one handler per preset
                        // however often this runs, so one later change repaints once.
                        mem.PropertyChanged -= Mem_PropertyChanged;
                        mem.PropertyChanged += Mem_PropertyChanged;
                        return !mem.IsEmpty;
                    }).ToList();
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Comp)
            {
                // In Comp mode, a slot is filled when the file named by its Filename exists on
                // disk, checked at each call.
                var switName = TheIFlexCS.GetSingleSelectedStripe();
                var svm = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName));
                if (svm == null)
                {
                    if (Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName))
                    {
                        svm = Switcher.PREVIZSwitcherVIewModel;
                    }
                }

                if (svm != null)
                {
                    statelist = svm.TheSwitcherPaneData.CompDataItems.Select(comp =>
                    {
                        comp.PropertyChanged -= Comp_PropertyChanged;
                        comp.PropertyChanged += Comp_PropertyChanged;
                        return File.Exists(comp.Filename);
                    }).ToList();
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Preset)
            {
                // In Preset mode, the source depends on the type of the column selected in
                // TheJoyRockerShortcutGenerator.
                string selectedItem = string.Empty;
                var column = TheIFlexCS.TheJoyRockerShortcutGenerator.SelectedColummn;
                if (column == null)
                    return false;
                selectedItem = column.Id;

                if (!string.IsNullOrEmpty(selectedItem))
                {
                    var col = ColumnList.GetColumnList().GetColumnByName(selectedItem);
                    // CAMERA and HOST_CAMERA columns use the first preset dock of the camera bound
                    // to that column. A slot is filled when its preset is not IsEmpty, and no
                    // camera means an empty list.
                    if (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.CAMERA ||
                        col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.HOST_CAMERA)
                    {
                        var cam = Components.UI.PTZ.Models.Config.Singleton.Cameras.FirstOrDefault(cam => cam.Column == col);
                        if (cam != null)
                        {
                            statelist = cam.MemPresetDockModels.First().MemPresets.Select(preset =>
                            {
                                preset.PropertyChanged -= Preset_PropertyChanged;
                                preset.PropertyChanged += Preset_PropertyChanged;
                                return !preset.IsEmpty;
                            }).ToList();
                        }
                    }
                    else if (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.SWITCHERDIRECT)
                    {
                        // SWITCHERDIRECT columns use the comp items of the switcher whose output
                        // column is this column, with PREVIZ as a fallback. A slot is filled when
                        // its thumbnail file exists.
                        var svm = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.OutSimInpData.TheeColumn == col);
                        if (svm == null && Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn == col)
                            svm = Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel;
                        if (svm != null)
                        {
                            statelist = svm.TheSwitcherPaneData.CompDataItems.Select(preset =>
                            {
                                preset.PropertyChanged -= Preset_PropertyChanged;
                                preset.PropertyChanged += Preset_PropertyChanged;
                                return File.Exists(preset.ThumbnailFile);
                            }).ToList();
                        }
                    }
                    else if (col != null && col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.INPUT)
                    {
                        // INPUT columns index the camera list by SwitcherInputNumber. Input 2 with
                        // three cameras picks Cameras[2]. With only two cameras, or no number, no
                        // camera is found and the list stays empty.
                        var cameraViewModel = col.SwitcherInputNumber.HasValue && Components.UI.PTZ.Models.Config.Singleton.Cameras.Count > col.SwitcherInputNumber.Value ? Components.UI.PTZ.Models.Config.Singleton.Cameras[col.SwitcherInputNumber.Value] : null;
                        if (cameraViewModel != null)
                        {
                            statelist = cameraViewModel.MemPresetDockModels.First().MemPresets.Select(preset =>
                            {
                                preset.PropertyChanged -= Preset_PropertyChanged;
                                preset.PropertyChanged += Preset_PropertyChanged;
                                return !preset.IsEmpty;
                            }).ToList();
                        }
                    }
                }
            }
            // Only a non-empty list changes the rows, and all three rows get the same pattern.
            if (statelist.Count > 0)
            {
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
                foreach (var (btn, i) in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow").Select((x, i) => (x, i)))
                {
                    btn.IsToggled = i < statelist.Count ? statelist[i] : false;
                }

                foreach (var (btn, i) in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow").Select((x, i) => (x, i)))
                {
                    btn.IsToggled = i < statelist.Count ? statelist[i] : false;
                }

                foreach (var (btn, i) in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow").Select((x, i) => (x, i)))
                {
                    btn.IsToggled = i < statelist.Count ? statelist[i] : false;
                }
            }
            return true;
        }

        /// <summary>
        /// The subscription stays on the preset after the mode changes, so this handler repaints
        /// only while Preset mode is active.
        /// </summary>
        private void Preset_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Preset)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessIvansFeature();
                }
            }
        }

        /// <summary>
        /// Repaints only while Mem mode is active, for the same reason.
        /// </summary>
        private void Mem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Mem)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessIvansFeature();
                }
            }
        }

        /// <summary>
        /// Repaints only while Comp mode is active, for the same reason.
        /// </summary>
        private void Comp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Comp)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessIvansFeature();
                }
            }
        }

        /// <summary>
        /// Paints prv, prg and dsk from the toggles just set. None of the three builders calls
        /// Finish; the caller does.
        /// </summary>
        internal void UpdatePrgPrvDskRowsForIvansFeature()
        {
            UpdatePrvRowForIvansFeature();
            UpdatePrgRowForIvansFeature();
            UpdateDskRowForIvansFeature();
        }

        /// <summary>
        /// In Mem, Comp or Preset mode, toggled prv buttons get Yellow_SELECTED and the others
        /// Yellow_DESELECTED. In any other mode nothing is built.
        /// </summary>
        internal void UpdatePrvRowForIvansFeature()
        {
            var onClr = string.Empty;
            var offClr = string.Empty;
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Mem || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Comp || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Preset)
            {
                onClr = Yellow_SELECTED;
                offClr = Yellow_DESELECTED;
                lock (ProcessOutgoingMsgs.objLock)
                {
                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? onClr.AsSpan() : offClr.AsSpan());
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way on the prg row, with the Green pair.
        /// </summary>
        internal void UpdatePrgRowForIvansFeature()
        {
            var onClr = string.Empty;
            var offClr = string.Empty;
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Mem || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Comp || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Preset)
            {
                onClr = Green_SELECTED;
                offClr = Green_DESELECTED;
                lock (ProcessOutgoingMsgs.objLock)
                {
                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? onClr.AsSpan() : offClr.AsSpan());
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way on the dsk row, with the Red pair, after unblanking that row.
        /// </summary>
        internal void UpdateDskRowForIvansFeature()
        {
            var onClr = string.Empty;
            var offClr = string.Empty;
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Mem || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Comp || TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Preset)
            {
                onClr = Red_SELECTED;
                offClr = Red_DESELECTED;
                lock (ProcessOutgoingMsgs.objLock)
                {
                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);

                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? onClr.AsSpan() : offClr.AsSpan());
                    }
                }
            }
        }
        /// <summary>
        /// Turns select_cam on, resends its colour, and paints the rows for source selection. One
        /// prg button is toggled only when follow-preview is off, select-cam is not set to main,
        /// select_cam's IsBtnPressed is true and IsSelectInput is on.
        /// </summary>
        public override void ProcessSelectSrc(bool untoggleallbtns = true)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("select_cam") is ButtonCS selcam)
                {
                    selcam.IsToggled = true;
                    UpdateSelectCam();
                    // Passing false, as the press handler does, keeps the current row toggles.
                    if (untoggleallbtns)
                        UnToggleAllDskPrgPrvRowsStates();
                    if (!TheIFlexCS.IsFollowPreview && !TheIFlexCS.IsSelectCamSetToMain)
                    {
                        if (selcam.IsBtnPressed)
                        {
                            if (TheIFlexCS.IsSelectInput)
                            {
                                // TryGetValue uses the current BankMode. With no mapping list for
                                // that bank, nothing is toggled, but the rows are still painted.
                                if (TheIFlexCS.ShrtCutGenerator.SwitcherButtonMappings.TryGetValue(TheIFlexCS.BankMode, out List<string> lst))
                                {
                                    var column = TheIFlexCS.TheJoyRockerShortcutGenerator.SelectedColummn;

                                    if (column != null)
                                    {
                                        var selectedItem = column.Id;
                                        // The toggled prg button is the one at the position of the
                                        // selected column's Id in the mapping list. For example,
                                        // the list ["A", "B", "C"] with Id "C" toggles prg button
                                        // 2; an Id that is not in the list toggles nothing.
                                        var selctrlramill2 = lst.IndexOf(selectedItem);
                                        if (selctrlramill2 != -1)
                                        {
                                            var btn = TheIFlexCS.SurfaceCntrlLoader.GetButtonByGroupScopeByIndex("prgrow", selctrlramill2);
                                            if (btn != null)
                                            {
                                                btn.IsToggled = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The dsk and prv rows go out as White_DESELECTED. The prg row uses each
                    // button's own pair, so the toggled source shows its on colour.
                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, White_DESELECTED.AsSpan());
                    }
                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
                    }
                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
                    foreach (var btn2 in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow").Select((x, i) => (btnMix: x, i)))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn2.btnMix.Index, White_DESELECTED.AsSpan());
                    }
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Grab: the whole prg row uses the Red pair, and the dsk row is White_DESELECTED. On the
        /// prv row, only the first GetMixesCount buttons use the Red pair and the rest are
        /// White_DESELECTED, so 3 mixes colour prv buttons 0 to 2.
        /// </summary>
        internal void ProcessGrab(bool untoggleallbtns = true)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (untoggleallbtns)
                    UnToggleAllDskPrgPrvRowsStates();
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, White_DESELECTED.AsSpan());
                }
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, NxGenCS.HWType.Button, Red_SELECTED, Red_DESELECTED);
                }
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
                foreach (var btn2 in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow").Select((x, i) => (btnMix: x, i)))
                {
                    // The type test runs for each button. On a surface that is not NxGenCS, every
                    // prv button is White_DESELECTED.
                    if (TheIFlexCS is NxGenCS nxGenCSM && btn2.i < nxGenCSM.GetMixesCount())
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn2.btnMix, NxGenCS.HWType.Button, Red_SELECTED, Red_DESELECTED);
                    }
                    else
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn2.btnMix.Index, White_DESELECTED.AsSpan());
                    }
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// With n enabled instant replay sources, the first n prg buttons use the Red pair and the
        /// first n prv buttons the Green pair. The rest of both rows, and all of the dsk row, are
        /// White_DESELECTED. With 2 sources, prg 0 to 1 are red-paired and prv 0 to 1 green-paired.
        /// The stripe row type argument is not read.
        /// </summary>
        public override void ProcessReplay(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None, bool untoggleallbtns = true)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (untoggleallbtns)
                    UnToggleAllDskPrgPrvRowsStates();
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, White_DESELECTED.AsSpan());
                }
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow").Select((x, i) => (btnMix: x, i)))
                {
                    if (TheIFlexCS is NxGenCS nxGenCSM && btn.i < nxGenCSM.GetListOfEnabledInstantReplaySources().Count())
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.btnMix, NxGenCS.HWType.Button, Red_SELECTED, Red_DESELECTED);
                    }
                    else
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.btnMix.Index, White_DESELECTED.AsSpan());
                    }
                }
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
                foreach (var btn2 in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow").Select((x, i) => (btnMix: x, i)))
                {
                    if (TheIFlexCS is NxGenCS nxGenCSM && btn2.i < nxGenCSM.GetListOfEnabledInstantReplaySources().Count())
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn2.btnMix, NxGenCS.HWType.Button, Green_SELECTED, Green_DESELECTED);
                    }
                    else
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn2.btnMix.Index, White_DESELECTED.AsSpan());
                    }
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }
        /// <summary>
        /// Resends the dskkeydelegates group, matched by group rather than group scope, with each
        /// button's own pair. No Finish is called here.
        /// </summary>
        public override void UpdateUtilityDelegate(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.Group, "dskkeydelegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
                }
            }
        }

        /// <summary>
        /// Updates the dsk1 and dsk2 blink flags from the delegate string first, then rebuilds the
        /// transdelegates group with each button's own pair. No Finish is called here.
        /// </summary>
        public override void UpdateTransDelegates(string ReturnedDelegates)
        {
            SetTransitionDelegateBlinkState(ReturnedDelegates);
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.Group, "transdelegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
                }
            }
        }
        /// <summary>
        /// Acts only in Layer mode, and only when there is a follow-preview input name or
        /// select-cam is set to main; in the latter case the lookup key is "Main". A result whose
        /// Item4 is None changes nothing and sends nothing. Otherwise Item4 gives the delegates
        /// shown and Item1 the active ones.
        /// </summary>
        public override void UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection layerSel = ShortcutGenerator.LayerSelection.None, int MainDskIndex = -1)
        {
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Layer)
            {
                TheIFlexCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out string selectedInputName, out Column input);
                if (!string.IsNullOrEmpty(selectedInputName) || TheIFlexCS.IsSelectCamSetToMain)
                {
                    var result = TheIFlexCS.TheJoystickMode.GetJoystickDelegateAndMode(TheIFlexCS.IsSelectCamSetToMain ? "Main" : selectedInputName);
                    if (result.Item4 != JoystickMode.JoystickRockerDelegates.None)
                    {
                        UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                        // For the Main selection, prg buttons 12 to 15 show which main DSK is
                        // chosen. MainDskIndex 13 toggles button 13 and clears 12, 14 and 15.
                        // MainDskIndex -1 leaves those buttons as they are.
                        if (layerSel == ShortcutGenerator.LayerSelection.Main)
                        {
                            Enumerable.Range(12, 4).ForEach(btnIndex =>
                            {
                                if (MainDskIndex != -1)
                                {
                                    var btn = TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow").ElementAt(btnIndex);
                                    if (btn != null)
                                        btn.IsToggled = MainDskIndex == btnIndex;
                                }
                            });
                        }
                        else
                        {
                            // Otherwise, each flag in Item4 maps to the prg button at its position
                            // in DeconstructFlagsV, and that button is toggled when Item1 has the
                            // flag. Reset also lights the button just past the last flag, so three
                            // flags light button 3.
                            var dels = result.Item4.DeconstructFlagsV();
                            foreach (var ddel in dels.Select((x, i) => (x, i)))
                            {
                                var btn = TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow").ElementAt(ddel.i); //get the right index
                                if (btn != null)
                                    btn.IsToggled = result.Item1.HasFlag(ddel.x);
                            }
                            if (layerSel == ShortcutGenerator.LayerSelection.Reset)
                            {
                                var btn = TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow").ElementAt(dels.Count());
                                if (btn != null)
                                    btn.IsToggled = true;
                            }
                        }
                        // Paints the rows and adds the set button's own colour before one Finish.
                        ProcessNADASelectionsForDskPrgPrvRows(() =>
                        {
                            lock (ProcessOutgoingMsgs.objLock)
                            {
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("set"), false);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Sets the blink flag on the first button named background. Nothing is sent from here.
        /// </summary>
        public override void LayerBShouldBlink(bool blink)
        {
            var ButtonsByName = TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.Name, "background");
            if (ButtonsByName.Any())
            {
                var ButtonByName = ButtonsByName.First();
                if (ButtonByName != null)
                    ButtonByName.ShouldBlink = blink;
            }
        }
        /// <summary>
        /// Common painter for the selection modes. Toggled buttons in the dsk, prg and prv rows get
        /// "0xc0c0c0", and all others get White_DESELECTED. The optional action runs inside the
        /// same lock before the single Finish, so its extra message, such as a mode button's own
        /// colour, is built before that Finish.
        /// </summary>
        internal void ProcessNADASelectionsForDskPrgPrvRows(Action action = null)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? "0xc0c0c0".AsSpan() : White_DESELECTED.AsSpan());
                }
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? "0xc0c0c0".AsSpan() : White_DESELECTED.AsSpan());
                }
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn.Index, btn.IsToggled ? "0xc0c0c0".AsSpan() : White_DESELECTED.AsSpan());
                }
                action?.Invoke();
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }
        /// <summary>
        /// Clears the blink flags only; no colour messages are built.
        /// </summary>
        public override void ClearOutShouldBlinkOnALLButtons()
        {
            if (TheIFlexCS != null)
            {
                var all = TheIFlexCS.GetButtonList;
                if (all != null)
                    foreach (var b in all)
                    {
                        b.ShouldBlink = false;
                    }
            }
        }

        /// <summary>
        /// Clears every button's blink flag, builds White_DESELECTED for each one, and then calls
        /// Finish once.
        /// </summary>
        public override void ClearOutALLButtons()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (TheIFlexCS != null)
                {
                    var all = TheIFlexCS.GetButtonList;
                    if (all != null)
                        foreach (var b in all)
                        {
                            b.ShouldBlink = false;
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, b.Index, White_DESELECTED.AsSpan());
                        }
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Resends five transport buttons (not set), passing true as the last argument where most
        /// calls here pass false, and then calls Finish once.
        /// </summary>
        public override void UpdateMediaPlayer()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                ButtonCS playlistplayback = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("autoplay");
                if (playlistplayback != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, playlistplayback, true);
                }

                ButtonCS playlistplay = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("play");
                if (playlistplay != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, playlistplay, true);
                }

                ButtonCS playlistffwd = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("fwd");
                if (playlistffwd != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, playlistffwd, true);
                }
                ButtonCS playlistrwd = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("rwd");
                if (playlistrwd != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, playlistrwd, true);
                }
                ButtonCS playliststop = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("stop");
                if (playliststop != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, playliststop, true);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }
        /// <summary>
        /// Finish runs even when the take button is missing. The stripe row type argument is not
        /// read.
        /// </summary>
        public override void UpdateTake(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None)
        {
            lock(ProcessOutgoingMsgs.objLock)
            {
                ButtonCS btnTake = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("take");
                if (btnTake != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnTake, false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }
        /// <summary>
        /// Finish runs even when the auto button is missing.
        /// </summary>
        public override void UpdateAuto(Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType stripeRowType = Shortcut_Delegates.NxGenCS.FlexPro.StripeRow.StripeRowType.None)
        {
            lock(ProcessOutgoingMsgs.objLock)
            {
                ButtonCS btnAuto = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("auto");
                if (btnAuto != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnAuto, false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Changes only IsToggled and builds no messages. The rows show the change only when a
        /// painter runs afterwards, as the mode painters above do.
        /// </summary>
        public override void UnToggleAllDskPrgPrvRowsStates()
        {
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode);
            foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "dskrow"))
            {
                btn.IsToggled = false;
            }
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode);
            foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow"))
            {
                btn.IsToggled = false;
            }
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode);
            foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prvrow"))
            {
                btn.IsToggled = false;
            }
        }
        /// <summary>
        /// Resends one named button's own pair and finishes. An unknown name still calls Finish.
        /// </summary>
        public override void UpdateButtonColour(string BtnName)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btn = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS(BtnName);
                if (btn != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Clears IsToggled on every button whose Name is not an exact entry in ButtonNames. No
        /// messages are built.
        /// </summary>
        internal void BlankOutALLButtonsException(params string[] ButtonNames)
        {
            foreach (var item in TheIFlexCS.GetButtonList)
            {
                if (!ButtonNames.Contains(item.Name))
                    item.IsToggled = false;
            }
        }
        /// <summary>
        /// Sets shift blinking. A continuation on a thread-pool thread clears the flag 3555 ms
        /// later, whatever its value is by then.
        /// </summary>
        public override void BlinkShift()
        {
            var BtnShift = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shift");
            if (BtnShift != null)
            {
                BtnShift.ShouldBlink = true;
                _ = Task.Delay(3555).ContinueWith(_ => BtnShift.ShouldBlink = false);
            }
        }

        /// <summary>
        /// dsk1 pairs with dsk3, and dsk2 with dsk4, each tested as a substring of the delegate
        /// string. Only the lower name gives a steady light, only the upper gives a slow blink,
        /// both give a blink with SlowBlink off, and neither gives a steady light. For example,
        /// "dsk1,dsk3" makes dsk1 blink normally, while "dsk4" alone makes dsk2 blink slowly.
        /// </summary>
        public override void SetTransitionDelegateBlinkState(string delegates)
        {
            var dsk1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk1");
            if (dsk1 != null)
            {
                if (delegates.Contains("dsk1") && !delegates.Contains("dsk3"))
                {
                    dsk1.ShouldBlink = false;
                    dsk1.SlowBlink = false;
                }
                else if (!delegates.Contains("dsk1") && delegates.Contains("dsk3"))
                {
                    dsk1.ShouldBlink = true;
                    dsk1.SlowBlink = true;
                }
                else if (delegates.Contains("dsk1") && delegates.Contains("dsk3"))
                {
                    dsk1.ShouldBlink = true;
                    dsk1.SlowBlink = false;
                }
                else if (!delegates.Contains("dsk1") && !delegates.Contains("dsk3"))
                {
                    dsk1.ShouldBlink = false;
                    dsk1.SlowBlink = false;
                }
            }
            var dsk2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk2");
            if (dsk2 != null)
            {
                if (delegates.Contains("dsk2") && !delegates.Contains("dsk4"))
                {
                    dsk2.ShouldBlink = false;
                    dsk2.SlowBlink = false;
                }
                else if (!delegates.Contains("dsk2") && delegates.Contains("dsk4"))
                {
                    dsk2.ShouldBlink = true;
                    dsk2.SlowBlink = true;
                }
                else if (delegates.Contains("dsk2") && delegates.Contains("dsk4"))
                {
                    dsk2.ShouldBlink = true;
                    dsk2.SlowBlink = false;
                }
                else if (!delegates.Contains("dsk2") && !delegates.Contains("dsk4"))
                {
                    dsk2.ShouldBlink = false;
                    dsk2.SlowBlink = false;
                }
            }
        }

        /// <summary>
        /// Applies the same pairing to dskkey1 and dskkey2, driven by the FlexCSDskKeyRowDelegates
        /// flags. The one difference is that the upper-only case sets ShouldBlink and leaves
        /// SlowBlink at its current value. A surface that is not NxGenCS returns at once.
        /// </summary>
        public override void SetTransitionDelegateBlinkState()
        {
            if (!(TheIFlexCS is NxGenCS nxGenCSM))
                return;
            var dsk1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dskkey1");
            if (dsk1 != null)
            {
                if (nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk1) && !nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk3))
                {
                    dsk1.ShouldBlink = false;
                    dsk1.SlowBlink = false;
                }
                else if (!nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk1) && nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk3))
                {
                    dsk1.ShouldBlink = true;
                }
                else if (nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk1) && nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk3))
                {
                    dsk1.ShouldBlink = true;
                    dsk1.SlowBlink = false;
                }
                else if (!nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk1) && !nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk3))
                {
                    dsk1.ShouldBlink = false;
                    dsk1.SlowBlink = false;
                }
            }
            var dsk2 = nxGenCSM.SurfaceCntrlLoader.GetBtnCS("dskkey2");
            if (dsk2 != null)
            {
                if (nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk2) && !nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk4))
                {
                    dsk2.ShouldBlink = false;
                    dsk2.SlowBlink = false;
                }
                else if (!nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk2) && nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk4))
                {
                    dsk2.ShouldBlink = true;
                }
                else if (nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk2) && nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk4))
                {
                    dsk2.ShouldBlink = true;
                    dsk2.SlowBlink = false;
                }
                else if (!nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk2) && !nxGenCSM.FlexCSDskKeyRowDelegates.HasFlag(NxGenCS.DskKeyRowDelegate.dsk4))
                {
                    dsk2.ShouldBlink = false;
                    dsk2.SlowBlink = false;
                }
            }
        }

        public override void LockButtonScheme()
        {

        }

        public override void UpdateShuttle()
        {

        }

        public override void ResetColours()
        {

        }
    }
}
