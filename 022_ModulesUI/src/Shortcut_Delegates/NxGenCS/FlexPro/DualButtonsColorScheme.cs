/*
 * Drives the RGB lighting of a dual-stripe-row surface. It assigns on and off colours to every
 * button group, hooks button, mode, shuttle and mappable-utility events, and turns state changes
 * into rgb messages. Nearly every update follows one pattern: take ProcessOutgoingMsgs.objLock,
 * call BuildProcessOutgoingMessage for each affected button, then call
 * FinishProcessOutgoingMessage once. SetupDefaultColours must run first: it stores ColourOn and
 * ColourOff on the buttons, sets IsSetupDefaultColours (which UpdateMultiPad requires), and raises
 * the event that refreshes the select-cam and joystick layer buttons. ModeCheck runs on each
 * surface mode change and either repaints everything through ResetColours or repaints the prg and
 * prv rows for Replay or SelectCam.
 */
using FrameWork;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.RemoteStreaming;
using Components.UI.Switcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Components.UI.Ext.Controls;
using static Modules.UI.Shortcut_Delegates.NxGenCS.ShortcutGenerator;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
using Components.UI.AudioMixer;
using System.IO.Ports;
using System.Windows;
using System.Drawing;
using System.Data.SqlTypes;
using System.Windows.Documents;
using System.Runtime.CompilerServices;
using Components.UI.Controls;
using Components.UI.StreamUpdate;
using Framework.Licensing;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
    /// <summary>
    /// Colour scheme for a FlexDual surface. Apart from TheIFlexCS and the isDisposed flag, the
    /// state it changes lives on the buttons (ColourOn, ColourOff, IsToggled, TreatAsButton,
    /// ShouldBlink, ShouldPulse) or in ProcessOutgoingMsgs (BatchMode and the pending messages).
    /// Its methods therefore pass information to each other through those shared objects rather
    /// than through fields of their own. That is why the order of calls in SetupDefaultColours,
    /// ResetColours and MapUtilDelOptionsChanged matters: a later step reads or overwrites what an
    /// earlier step stored.
    /// </summary>
    public class DualButtonsColorScheme : AbstractButtonsColorScheme, IDisposable
    {

        #region Vars / Props

        #endregion Vars / Props


        #region Constructor

        /// <summary>
        /// Set once by Dispose(bool). Every later call to Dispose sees it and returns at once.
        /// </summary>
        bool isDisposed;

        /// <summary>
        /// Stores the surface before anything else, because the brightness lookup and every event
        /// subscription below read it through TheIFlexCS. The constructor sends nothing to the
        /// hardware; colours appear only once SetupDefaultColours and the Update methods run.
        /// </summary>
        public DualButtonsColorScheme(FlexDual flexdual)
        {
            TheIFlexCS = flexdual;

            ////Get button brightness if we had it saved
            if (!(Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute($"flexdual_{TheIFlexCS.SurfaceID}_btnbrightness")
                is string sButtonBrightness))
                BtnBrightness = new ButtonBrightness(ButtonBrightness.BtnBrightnessEnum.Med);
            else
            {
                // This branch runs only when the session attribute keyed by the surface id holds a
                // string; for example, SurfaceID 2 reads flexdual_2_btnbrightness. A missing or
                // non-string attribute took the branch above and got Med. The text is parsed as a
                // BtnBrightnessEnum name, and ParseWithDefault falls back to Med when it does not
                // parse, so a bad saved value ends the same way as no value.
                ButtonBrightness.BtnBrightnessEnum ilight =
                    ControlsHelper.ParseWithDefault<ButtonBrightness.BtnBrightnessEnum>(sButtonBrightness, ButtonBrightness.BtnBrightnessEnum.Med);
                BtnBrightness = new ButtonBrightness(ilight);
            }

            // Surface mode changes go to ModeCheck through _nxGenCS_SurfaceModeChanged. Every
            // button press on the surface goes to _nxGenCS_ButtonPressedChanged, which acts only
            // on fade and trans in Default mode.
            TheIFlexCS.SurfaceModeChanged += _nxGenCS_SurfaceModeChanged;
            TheIFlexCS.SurfaceCntrlLoader.AnyButtonPressedChanged += _nxGenCS_ButtonPressedChanged;
            // The stripe mode handler has an empty body. Shuttle changes repaint only the shuttle
            // button.
            TheIFlexCS.StripeModeChanged += _nxGenCS_StripeModeChanged;
            TheIFlexCS.ShuttleChanged += TheIFlexCS_ShuttleChanged;

            // OnSetupDefaultColoursChanged raises this at the end of SetupDefaultColours, so the
            // select-cam and joystick layer buttons are refreshed only once the default colours
            // exist.
            SetupDefaultColoursChanged += DualButtonsColorScheme_SetupDefaultColoursChanged;

            // Both stripe rows feed the same handler. It tells them apart by the sender, which
            // must be a StripeRow for the handler to do anything.
            flexdual.StripeRowBot.TheMappableUtil.MapUtilDelOptionsChanged += MapUtilDelOptionsChanged;
            flexdual.StripeRowTop.TheMappableUtil.MapUtilDelOptionsChanged += MapUtilDelOptionsChanged;
        }

        /// <summary>
        /// Public dispose entry point. It passes true and suppresses finalization, so the
        /// finalizer's Dispose(false) does not run later for this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// Shared by Dispose() and the finalizer. Its only work is to set isDisposed. The early
        /// return makes every call after the first return without doing anything.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
                return;


            isDisposed = true;
        }

        //Finalizer
        ~DualButtonsColorScheme()
        {
            // Runs only when Dispose() was never called, because Dispose() suppresses
            // finalization.
            Dispose(false);
        }
        #endregion Constructor


        #region Methods

        #region Color Schemes

        /// <summary>
        /// Assigns ColourOn and ColourOff to every known button group and named button, and hooks
        /// press handlers that repaint single buttons. Colours are only stored here; nothing is
        /// sent to the hardware until an Update method runs. When TheIFlexCS is not a FlexDual,
        /// only the lock-button hookup and the IsSetupDefaultColours step at the end run. The
        /// lambda handlers are added with += on every call. The lock handler at the end is the only
        /// one removed before it is added.
        /// </summary>
        public override void SetupDefaultColours()
        {
            // Debug trace tagged FlexCS. The matching "completed" trace is written only on the
            // FlexDual path, so a missing second line means the surface was not a FlexDual.
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{TheIFlexCS.SurfaceID}:{"SetupDefaultColours called"}", "FlexCS");

            if (TheIFlexCS is FlexDual flexdual)
            {
                //Set col 1 key types
                foreach (var st in new[] { flexdual.StripeRowBot, flexdual.StripeRowTop })
                {
                    // The transition buttons of each stripe row are looked up by name plus
                    // StripeRowNum, so the same name finds a different button on the top and
                    // bottom rows. A name that GetBtnCS does not find on a row is skipped for that
                    // row.
                    var btnTake = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("take", st.StripeRowNum);
                    if (btnTake != null)
                    {
                        // On every press change the take button repaints itself. Its StripeRow
                        // value is converted to StripeRowType with Enum.ToObject, so the
                        // conversion maps by numeric value between the two enums. UpdateTake then
                        // sends only that row's take button.
                        btnTake.ButtonPressedChanged += (s, e) =>
                        {
                            UpdateTake((StripeRow.StripeRowType)Enum.ToObject(typeof(StripeRow.StripeRowType), btnTake.StripeRow));
                        };
                        // Take, auto, fade, ftb and trans on both rows share the amber pair.
                        // UpdateTake, UpdateAuto and UpdateFTB later send them with these stored
                        // colours.
                        btnTake.ColourOn = Amber_SELECTED;
                        btnTake.ColourOff = Amber_DESELECTED;
                    }
                    var btnAuto = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("auto", st.StripeRowNum);
                    if (btnAuto != null)
                    {
                        btnAuto.ColourOn = Amber_SELECTED;
                        btnAuto.ColourOff = Amber_DESELECTED;
                    }
                    var btnFade = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("fade", st.StripeRowNum);
                    if (btnFade != null)
                    {
                        btnFade.ColourOn = Amber_SELECTED;
                        btnFade.ColourOff = Amber_DESELECTED;
                    }
                    var btnFtb = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("ftb", st.StripeRowNum);
                    if (btnFtb != null)
                    {
                        btnFtb.ColourOn = Amber_SELECTED;
                        btnFtb.ColourOff = Amber_DESELECTED;
                    }
                    var btnTrans = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("trans", st.StripeRowNum);
                    if (btnTrans != null)
                    {
                        btnTrans.ColourOn = Amber_SELECTED;
                        btnTrans.ColourOff = Amber_DESELECTED;
                    }
                }

                // Utility row buttons of both stripes get blue colours and a release handler. The
                // handler acts when a button is released (IsBtnPressed false) while TreatAsButton
                // is still true. If the bottom row is in macro mode, or otherwise the top row, the
                // button is sent once with its own colours and TreatAsButton is cleared. Only one
                // send happens even when both rows are in macro mode.
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow"))
                {
                    btn.ButtonPressedChanged += (o, e) =>
                    {
                        if (!e.ItemChanged.IsBtnPressed && e.ItemChanged.TreatAsButton)
                        {
                            // The handler takes the shared message lock itself, because it runs on
                            // the button's event rather than inside another locked update.
                            lock (ProcessOutgoingMsgs.objLock)
                            {
                                if (flexdual.StripeRowBot.TheUtilDelegateMode == StripeRow.UtilDelMode.macro)
                                {
                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, e.ItemChanged, isCSSelected: false);
                                    // Clearing TreatAsButton makes the next release skip this
                                    // block. It stays skipped until something sets TreatAsButton
                                    // true again, as ActualLightUpBtnsWithMacroNames and some
                                    // MapUtilDelOptionsChanged branches do.
                                    e.ItemChanged.TreatAsButton = false;
                                }
                                else if (flexdual.StripeRowTop.TheUtilDelegateMode == StripeRow.UtilDelMode.macro)
                                {
                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, e.ItemChanged, isCSSelected: false);
                                    e.ItemChanged.TreatAsButton = false;
                                }

                                // Runs even when neither row is in macro mode and nothing was
                                // built.
                                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                            }
                        }
                    };
                    btn.ColourOn = Blue_SELECTED;
                    btn.ColourOff = Blue_DESELECTED;
                }

                //PRG
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prgrow"))
                {
                    // These prg and prv colours are the buttons' stored colours.
                    // UpdatePrgRowForStripe, UpdatePrvRowForStripe, ProcessSelectSrc and
                    // ProcessReplay pass explicit colours instead of reading these.
                    btn.ColourOn = Red_SELECTED;
                    btn.ColourOff = Red_DESELECTED;
                }

                //PVW
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prvrow"))
                {
                    btn.ColourOn = Green_SELECTED;
                    btn.ColourOff = Green_DESELECTED;
                }

                // The plain and mappable utility delegate groups share turquoise.
                // MapUtilDelOptionsChanged recolours utirow buttons, not these delegate buttons.
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utility_delegates"))
                {
                    btn.ColourOn = Turquoise_SELECTED;
                    btn.ColourOff = Turquoise_DESELECTED;
                }

                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "mappable_utility_delegates"))
                {
                    btn.ColourOn = Turquoise_SELECTED;
                    btn.ColourOff = Turquoise_DESELECTED;
                }

                // Multipad buttons start amber. UpdateMultiPad sends them later, and only in
                // Default mode after this method has set IsSetupDefaultColours.
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "multipad"))
                {
                    btn.ColourOn = Amber_SELECTED;
                    btn.ColourOff = Amber_DESELECTED;
                }

                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "mame_joystick_delegates"))
                {
                    btn.ColourOn = Amber_SELECTED;
                    btn.ColourOff = Amber_DESELECTED;
                }

                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "joystick_mode"))
                {
                    btn.ColourOn = Green_SELECTED;
                    btn.ColourOff = Green_DESELECTED;
                }

                // Bank delegates are light blue on both rows. UpdateBankChange sends them per row.
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "bank_delegates"))
                {
                    btn.ColourOn = LightBlue_SELECTED;
                    btn.ColourOff = LightBlue_DESELECTED;
                }

                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "joystick_layer_delegates"))
                {
                    // Within the joystick layer group, only the button named ptz is green; every
                    // other layer button is light blue. UpdateButtonStatesFromLayer sets their
                    // IsToggled before they are sent.
                    if (ControlsHelper.FastEquals(btn.Name, "ptz"))
                    {
                        btn.ColourOn = Green_SELECTED;
                        btn.ColourOff = Green_DESELECTED;
                    }
                    else
                    {
                        btn.ColourOn = LightBlue_SELECTED;
                        btn.ColourOff = LightBlue_DESELECTED;
                    }
                }

                //Multipad stuff
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "multipad_purpose"))
                {
                    // multipad_purpose and numpad are fetched with GetBy.Group rather than
                    // GroupScope. UpdateMultiPad overwrites the purpose colours later, depending
                    // on the MultiPad mode.
                    btn.ColourOn = Amber_SELECTED;
                    btn.ColourOff = Amber_DESELECTED;
                }
                foreach (var btn in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "numpad"))
                {
                    // Numpad buttons keep this light blue only while their row's CurrentMPStripe
                    // value is 0. For any other value, UpdateNumPad sends pink explicitly without
                    // changing the stored colours.
                    btn.ColourOn = LightBlue_SELECTED;
                    btn.ColourOff = LightBlue_DESELECTED;
                }
                //^Multipad stuff



                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "transdelegates"))
                {
                    btn.ColourOn = Amber_SELECTED;
                    btn.ColourOff = Amber_DESELECTED;
                }

                // DSK key take and auto delegates are amber. UpdateDskKeyTakeDel and
                // UpdateDskKeyAudoDel send them with these stored colours.
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "dskkey_take_delegates"))
                {
                    btn.ColourOn = Amber_SELECTED;
                    btn.ColourOff = Amber_DESELECTED;
                }

                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "dskkey_auto_delegates"))
                {
                    btn.ColourOn = Amber_SELECTED;
                    btn.ColourOff = Amber_DESELECTED;
                }

                // DDR delegates and every mediaplayer button use the Media colours.
                // UpdateMediaPlayerPlus replaces some of them with amber when the DDR media mode
                // is Plus.
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "ddr_delegate"))
                {
                    btn.ColourOn = Media_SELECTED;
                    btn.ColourOff = Media_DESELECTED;
                }

                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "mediaplayer"))
                {
                    // Only mediaplayer buttons whose HWMode is Button get a handler, and a press
                    // repaints the whole mediaplayer group. Other hardware types get colours but
                    // no handler.
                    if (btn.HWMode == HWType.Button)
                    {
                        btn.ButtonPressedChanged += (s, e) =>
                        {
                           UpdateMediaPlayer();
                        };
                    }

                    btn.ColourOn = Media_SELECTED;
                    btn.ColourOff = Media_DESELECTED;
                }



                // Surface-wide buttons are looked up with StripeRowType.None. Each is configured
                // only if it exists on this surface.
                var btnStream = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("stream", StripeRow.StripeRowType.None);
                if (btnStream != null)
                {
                    // stream and rec get PreventManualTogglingOffButContinue, while select_cam
                    // gets PreventManualTogglingOff. Those flags are set only on these three
                    // buttons here.
                    btnStream.PreventManualTogglingOffButContinue = true;
                    btnStream.ColourOn = Blue_SELECTED;
                    btnStream.ColourOff = Blue_DESELECTED;
                }

                var btnFollowPreview = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("follow_preview", StripeRow.StripeRowType.None);
                if (btnFollowPreview != null)
                {
                    btnFollowPreview.ColourOn = Amber_SELECTED;
                    btnFollowPreview.ColourOff = Amber_DESELECTED;
                }

                // ProcessSelectSrc later forces select_cam on with IsToggled = true and sends it
                // through UpdateSelectCam.
                var btnSelectCam = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("select_cam", StripeRow.StripeRowType.None);
                if (btnSelectCam != null)
                {
                    btnSelectCam.PreventManualTogglingOff = true;
                    btnSelectCam.ColourOn = LightBlue_SELECTED;
                    btnSelectCam.ColourOff = LightBlue_DESELECTED;
                }

                var btnDdrFollowPreview = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("ddr_follow_preview", StripeRow.StripeRowType.None);
                if (btnDdrFollowPreview != null)
                {
                    btnDdrFollowPreview.ColourOn = Media_SELECTED;
                    btnDdrFollowPreview.ColourOff = Media_DESELECTED;
                }

                var btnReset = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("reset", StripeRow.StripeRowType.None);
                if (btnReset != null)
                {
                    btnReset.ColourOn = Green_SELECTED;
                    btnReset.ColourOff = Green_DESELECTED;

                    // reset, shift, alt, replay, grab and rec each repaint only themselves on a
                    // press change, through their own Update method.
                    btnReset.ButtonPressedChanged += (s, e) =>
                    {
                        UpdateJoystickModeReset();
                    };
                }

                var btnShift = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shift", StripeRow.StripeRowType.None);
                if (btnShift != null)
                {
                    btnShift.ColourOn = LightBlue_SELECTED;
                    btnShift.ColourOff = LightBlue_DESELECTED;

                    btnShift.ButtonPressedChanged += (s, e) =>
                    {
                        UpdateShift();
                    };
                }

                var btnAlt = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("alt", StripeRow.StripeRowType.None);
                if (btnAlt != null)
                {
                    btnAlt.ColourOn = LightBlue_SELECTED;
                    btnAlt.ColourOff = LightBlue_DESELECTED;

                    btnAlt.ButtonPressedChanged += (s, e) =>
                    {
                        UpdateAlt();
                    };
                }

                var btnReplay = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("replay", StripeRow.StripeRowType.None);
                if (btnReplay != null)
                {
                    btnReplay.ColourOn = Green_SELECTED;
                    btnReplay.ColourOff = Green_DESELECTED;

                    btnReplay.ButtonPressedChanged += (s, e) =>
                    {
                        UpdateReplay();
                    };
                }

                var btnGrab = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("grab", StripeRow.StripeRowType.None);
                if (btnGrab != null)
                {
                    btnGrab.ColourOn = Orange_SELECTED;
                    btnGrab.ColourOff = Orange_DESELECTED;

                    btnGrab.ButtonPressedChanged += (s, e) =>
                    {
                        UpdateGrab();
                    };
                }

                var btnRec = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("rec", StripeRow.StripeRowType.None);
                if (btnRec != null)
                {
                    btnRec.PreventManualTogglingOffButContinue = true;
                    btnRec.ColourOn = Red_SELECTED;
                    btnRec.ColourOff = Red_DESELECTED;

                    btnRec.ButtonPressedChanged += (s, e) =>
                    {
                        UpdateRec();
                    };
                }


                // Among the buttons configured here, only talk_back gets
                // ShouldBlinkUsingBtnColours. IsTalkBack sends it later.
                var btnTalkback = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("talk_back", StripeRow.StripeRowType.None);
                if (btnTalkback != null)
                {
                    btnTalkback.ShouldBlinkUsingBtnColours = true;
                    btnTalkback.ColourOn = Green_SELECTED;
                    btnTalkback.ColourOff = Green_DESELECTED;
                }

                var btnShuttle = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shuttle", StripeRow.StripeRowType.None);
                if (btnShuttle != null)
                {
                    btnShuttle.ColourOn = Media_SELECTED;
                    btnShuttle.ColourOff = Media_DESELECTED;
                }

                // The blink ticker starts only after all colours are in place, and only on the
                // FlexDual path.
                Blinker.StartTicker();

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{TheIFlexCS.SurfaceID}:{"SetupDefaultColours completed"}", "FlexCS");
            }

            //At the end hook up the LockBtns buttons
            List<ButtonCS> allBtns;
            // A null result from GetLOCKableButtons skips the hookup. Removing the handler before
            // adding it keeps one subscription per button, however often SetupDefaultColours runs.
            var lockBtns = TheIFlexCS.SurfaceCntrlLoader.GetLOCKableButtons(ISurfaceControlsLoader.LockSurface.LockBtns, out allBtns);
            if (lockBtns != null)
                foreach (var btn in lockBtns)
                {
                    btn.ButtonLockedChanged -= Btn_ButtonLockedChanged;
                    btn.ButtonLockedChanged += Btn_ButtonLockedChanged;
                }


            // The flag is set before the event is raised, so the event's handlers and
            // UpdateMultiPad, which checks this flag, already see the colours as ready.
            IsSetupDefaultColours = true;
            OnSetupDefaultColoursChanged();
        }

        /// <summary>
        /// After the default colours exist, sends the select_cam button and re-derives the joystick
        /// layer toggles. Both steps depend on the colours SetupDefaultColours stored just before
        /// raising the event.
        /// </summary>
        private void DualButtonsColorScheme_SetupDefaultColoursChanged(object sender, EventArgs e)
        {
            UpdateSelectCam();
            UpdateButtonStatesFromLayer();
        }


        /// <summary>
        /// Blanks the surface. Under the shared lock it stops blinking on every button in
        /// GetButtonList and sends White_DESELECTED by index, bypassing each button's own colours.
        /// Finish is called even when the surface or its button list is null, in which case nothing
        /// was built.
        /// </summary>
        public override void ClearOutALLButtons()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Clear outputs
                if (TheIFlexCS is not null && TheIFlexCS.GetButtonList is not null)
                {
                    foreach (var b in TheIFlexCS.GetButtonList)
                    {
                        b.ShouldBlink = false;
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                index: b.Index, System.MemoryExtensions.AsSpan(White_DESELECTED));
                    }
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);

            }

        }


        /// <summary>
        /// Same loop as ClearOutALLButtons, but no message is built or sent and the lock is not
        /// taken. Only the ShouldBlink state of each button changes.
        /// </summary>
        public override void ClearOutShouldBlinkOnALLButtons()
        {
            //Clear should blink
            if (TheIFlexCS is not null && TheIFlexCS.GetButtonList is not null)
            {
                foreach (var b in TheIFlexCS.GetButtonList)
                {
                    b.ShouldBlink = false;
                }
            }
        }

        /// <summary>
        /// Called on every surface mode change. Default repaints everything, but only once
        /// Switcher.bLoadedAllSwitcherPresetSpecial is true; before that, Default does nothing.
        /// Layer, Shift, Alt and Grab are left alone. Replay repaints each stripe row whose mode is
        /// exactly Replay, and SelectCam repaints for source selection. Every other mode, including
        /// the lock modes, falls through with no action.
        /// </summary>
        public override void ModeCheck()
        {
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default)
            {
                if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPresetSpecial)
                {
                    // BatchMode stays true across the whole reset and the stripe updates. It is
                    // cleared before the single final Finish call.
                    ProcessOutgoingMsgs.BatchMode = true;
                    ResetColours();

                    if (TheIFlexCS is FlexDual dual)
                    {
                        // Each stripe row checks its fade-to-black state and then updates from its
                        // stripe, bottom row first. select_cam is sent after both rows.
                        dual.StripeRowBot.TheStateUIChanges.CheckStripeFTB(dual.StripeRowBot.StripeMode);
                        dual.StripeRowTop.TheStateUIChanges.CheckStripeFTB(dual.StripeRowTop.StripeMode);

                        dual.StripeRowBot.TheStateUIChanges.UpdateCSByStripe(true);
                        dual.StripeRowTop.TheStateUIChanges.UpdateCSByStripe(true);

                        UpdateSelectCam();
                    }

                    ProcessOutgoingMsgs.BatchMode = false;
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
            else if (TheIFlexCS.SurfaceMode != NxGenCS.SurfaceModes.Layer && TheIFlexCS.SurfaceMode != NxGenCS.SurfaceModes.Shift
                && TheIFlexCS.SurfaceMode != NxGenCS.SurfaceModes.Alt && TheIFlexCS.SurfaceMode != NxGenCS.SurfaceModes.Grab)
            {
                // Replay is handled per stripe row: each row whose mode equals Replay gets
                // ProcessReplay with that row's number.
                if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Replay)
                {
                    if (TheIFlexCS is FlexDual dual)
                    {
                        foreach (var stripe in new[] { dual.StripeRowBot, dual.StripeRowTop })
                        {
                            // This is an exact equality test, so a stripe whose mode combines
                            // Replay with other flags is not repainted here.
                            if (stripe.StripeMode == Stripe.Replay)
                                ProcessReplay(stripe.StripeRowNum);
                        }
                    }
                }
                else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.SelectCam)
                {
                    // ProcessSelectSrc runs with its default of clearing all prg and prv toggles
                    // before painting the top row.
                    ProcessSelectSrc();
                }

            }
        }

        /// <summary>
        /// Sends every group and named button in a fixed order: multipad, DSK key and transition
        /// groups, single buttons, the per-row updates for top then bottom, and the generic group
        /// refreshes. Several steps send the same buttons again; for example,
        /// UpdateMappableUtilityDelegate runs per row and UpdateMapUtiDel then sends the whole
        /// group. Where steps overlap, the later send is the last one made. The prg rows are
        /// refreshed here, but the prv rows are not.
        /// </summary>
        public override void ResetColours()
        {
            // UpdateMultiPad, UpdatePrgRowForStripe and UpdateDskRowForStripe send nothing unless
            // the surface is in Default mode. UpdateMultiPad also needs IsSetupDefaultColours.
            UpdateMultiPad(StripeRow.StripeRowType.Top);
            UpdateMultiPad(StripeRow.StripeRowType.Bottom);
            UpdateDskKeyTakeDel();
            UpdateDskKeyAudoDel();
            UpdateTransFade();

            UpdateTransDelegates();

            UpdateJoystickModeReset();
            UpdateMediaPlayer();
            UpdateShift();
            UpdateAlt();

            // Take and auto run for top then bottom. Each call looks up that row's own button and
            // flushes separately.
            UpdateTake(StripeRow.StripeRowType.Top);
            UpdateTake(StripeRow.StripeRowType.Bottom);
            UpdateAuto(StripeRow.StripeRowType.Top);
            UpdateAuto(StripeRow.StripeRowType.Bottom);

            UpdateBankChange(StripeRow.StripeRowType.Top);
            UpdateBankChange(StripeRow.StripeRowType.Bottom);

            UpdateButtonStatesFromLayer();
            UpdateDdrFollowPreview();
            UpdateFollowPreview();
            UpdateFTB(StripeRow.StripeRowType.Top);
            UpdateFTB(StripeRow.StripeRowType.Bottom);
            UpdateGrab();
            UpdateJoystickMode();
            UpdateMaMeJoyDel();
            // Per-row mappable delegate sends come before UpdateMapUtiDel below, which sends the
            // same group with no row filter.
            UpdateMappableUtilityDelegate(StripeRow.StripeRowType.Top);
            UpdateMappableUtilityDelegate(StripeRow.StripeRowType.Bottom);
            UpdateNumPadReturn(StripeRow.StripeRowType.Top);
            UpdateNumPadReturn(StripeRow.StripeRowType.Bottom);
            UpdatePrgRowForStripe(StripeRow.StripeRowType.Top);
            UpdatePrgRowForStripe(StripeRow.StripeRowType.Bottom);
            UpdateDskRowForStripe(StripeRow.StripeRowType.Top);
            UpdateDskRowForStripe(StripeRow.StripeRowType.Bottom);
            // IsTalkBack, UpdateButtonColour and the later single-button updates each call Finish
            // themselves. ModeCheck also calls Finish once at the end.
            IsTalkBack();
            UpdateButtonColour("stream");
            UpdateButtonColour("rec");
            UpdateButtonColour("replay");
            UpdateDDRDelegateChange();
            // UpdateUtiRow unblanks the dsk rows with the surface-wide BankMode and sends the
            // utirow buttons with their stored colours. It runs after UpdateDskRowForStripe has
            // set those colours per stripe.
            UpdateUtiRow();
            UpdateUtiDel();
            UpdateMapUtiDel();
            UpdateJoyStkLayDel();
            // After the shuttle button, the two casts that follow require TheIFlexCS to be a
            // FlexDual; otherwise they throw InvalidCastException after everything above has been
            // sent. They run for the top row and then the bottom row.
            UpdateShuttle();
            ((FlexDual)TheIFlexCS).StripeRowTop.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
            ((FlexDual)TheIFlexCS).StripeRowBot.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
        }

        /// <summary>
        /// Acts only in LockBtns mode. When a button's lock state changes, that one button is sent
        /// with its HWMode, amber as the selected colour and White_DESELECTED as the other, and
        /// flushed at once. In every other mode the event is ignored.
        /// </summary>
        private void Btn_ButtonLockedChanged(object sender, EventArgs<ButtonCS> e)
        {
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.LockBtns)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                e.ItemChanged, e.ItemChanged.HWMode,
                                Amber_SELECTED, White_DESELECTED);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Paints the lock screens. In LockBtns, the exit button gets Green_DESELECTED by index;
        /// the other out-list entries and every lockable button outside the volumemute group are
        /// sent amber and white, and pulsing is stopped. In LockAll, the exit button gets the same
        /// green and everything else is sent White_DESELECTED for both states. Other modes do
        /// nothing. A null result from GetLOCKableButtons sends nothing, not even Finish.
        /// </summary>
        public override void LockButtonScheme()
        {
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.LockBtns)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                   
                    // btnStripeRows3 is the second list from GetLOCKableButtons. Only its entries
                    // are checked for the exit flag, so the exit button must appear there to be
                    // lit green.
                    var locallockbtns = TheIFlexCS.SurfaceCntrlLoader.GetLOCKableButtons(ISurfaceControlsLoader.LockSurface.LockBtns, out List<ButtonCS> btnStripeRows3);
                    if (locallockbtns != null)
                    {
                        //Light up exit
                        foreach (var b in btnStripeRows3)
                        {
                            // The exit button is addressed by index with a fixed colour, so it
                            // shows Green_DESELECTED whatever its toggle state.
                            if (b.IsGetOutOfLockBtnModeBtn)
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage<object>(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                b.Index, Green_DESELECTED);
                            else
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                    b, b.HWMode, Amber_SELECTED, White_DESELECTED);
                        }

                        //Light up/off rest of the buttons
                        foreach (var b in locallockbtns)
                        {
                            // volumemute buttons are skipped before the pulse check, so in both
                            // lock modes they keep pulsing and keep their current colours.
                            if (b.Group != null && ControlsHelper.FastEquals(b.Group, "volumemute"))
                                continue;

                            // ShouldPulse is cleared only on buttons that are pulsing now. The
                            // message is sent either way.
                            if (b.IsPulsing)
                                b.ShouldPulse = false;
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                b, b.HWMode, Amber_SELECTED, White_DESELECTED);
                        }

                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);

                    }
                }
            }
            else if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.LockAll)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    // Same structure as LockBtns, with LockAll arguments. Both colours are
                    // White_DESELECTED, so every button looks the same whether toggled or not. The
                    // exit button is recognised by IsGetOutOfLockAllModeBtn instead.
                    var locallockbtns = TheIFlexCS.SurfaceCntrlLoader.GetLOCKableButtons(ISurfaceControlsLoader.LockSurface.LockAll, out List<ButtonCS> btnStripeRows);
                    if (locallockbtns != null)
                    {
                        //Light up exit
                        foreach (var b in btnStripeRows)
                        {
                            if (b.IsGetOutOfLockAllModeBtn)
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage<object>(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                b.Index, Green_DESELECTED);
                            else
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                    b, b.HWMode, White_DESELECTED, White_DESELECTED);
                        }

                        //Light off buttons
                        foreach (var b in locallockbtns)
                        {
                            //We are going to use a blacklist here
                            if (b.Group != null && ControlsHelper.FastEquals(b.Group, "volumemute"))
                                continue;

                            if (b.IsPulsing)
                                b.ShouldPulse = false;
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                    b, b.HWMode, White_DESELECTED, White_DESELECTED);
                        }

                        // The flush happens only inside the non-null branch, the same as in the
                        // LockBtns branch.
                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                    }
                }
            }
        }

        #endregion Color Schemes



        #region Utility Delegate

        /// <summary>
        /// Sends the utility_delegates group limited to one stripe row. With the default None,
        /// GetButtonsBy receives None and decides which buttons match.
        /// </summary>
        public override void UpdateUtilityDelegate(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utility_delegates", stripeRowType))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                            btn, false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        
        /// <summary>
        /// Same as UpdateUtilityDelegate, for the mappable_utility_delegates group. ResetColours
        /// calls it for top and bottom, then sends the whole group again through UpdateMapUtiDel.
        /// </summary>
        public override void UpdateMappableUtilityDelegate(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "mappable_utility_delegates", stripeRowType))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                            btn, false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }
        #endregion Utility Delegate



        /// <summary>
        /// Surface-wide press handler. In Default mode a fade press goes to ProcessSelectFade and a
        /// trans press to ProcessSelectTrans. Every other name, and every press in any other mode,
        /// is ignored. The button is taken from the sender, not from e.ItemChanged.
        /// </summary>
        public override void _nxGenCS_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e)
        {
            ButtonCS b = sender as ButtonCS;
            if(TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default)
            {
                if (ControlsHelper.FastEquals(b.Name, "fade"))
                    ProcessSelectFade(b);
                else if (ControlsHelper.FastEquals(b.Name, "trans"))
                    ProcessSelectTrans(b);
            }
        }

        /// <summary>
        /// Subscribed in the constructor, but with an empty body, so stripe mode changes cause no
        /// repaint from this class.
        /// </summary>
        public override void _nxGenCS_StripeModeChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Routes surface mode changes into ModeCheck, which chooses the repaint for the new mode.
        /// </summary>
        public override void _nxGenCS_SurfaceModeChanged(object sender, EventArgs e)
        {
            ModeCheck();
        }


        /// <summary>
        /// Both overloads have empty bodies, so transition delegate blinking is not driven from
        /// this scheme.
        /// </summary>
        public override void SetTransitionDelegateBlinkState(string delegates)
        {

        }

        public override void SetTransitionDelegateBlinkState()
        {

        }

        /// <summary>
        /// Every case only breaks, so a stripe change causes no repaint from this method in any
        /// surface mode.
        /// </summary>
        public override void ProcessStripeChange()
        {
            switch (TheIFlexCS.SurfaceMode)
            {
                case NxGenCS.SurfaceModes.Default:

                    break;
                case NxGenCS.SurfaceModes.SelectCam:
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Empty body: calling it has no effect on the dual surface.
        /// </summary>
        public override void LayerBShouldBlink(bool blink)
        {
            
        }

        /// <summary>
        /// Sends the prg row of the stripe row whose StripeRowNum equals the argument, only in
        /// Default mode and only on a FlexDual. If no stripe row matches, nothing is sent, not even
        /// Finish. Replay gives red. Every other stripe mode gives LightBlue, because the flag test
        /// and the else pick the same pair. Colours are sent by index, so the buttons' stored
        /// colours are not read.
        /// </summary>
        public override void UpdatePrgRowForStripe(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Check whether it is in Default mode
                if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default)
                {
                    if (TheIFlexCS is FlexDual dual)
                    {
                        String colourOn = String.Empty;
                        String colourOff = String.Empty;

                        foreach (StripeRow stripe in new StripeRow[] { dual.StripeRowBot , dual.StripeRowTop })
                        {
                            if (stripe.StripeRowNum == stripeRowType)
                            {
                                // Replay is tested by equality first, so a stripe whose mode is
                                // exactly Replay never reaches the HasFlag tests.
                                if (stripe.StripeMode == Stripe.Replay)
                                {
                                    colourOn = Red_SELECTED;
                                    colourOff = Red_DESELECTED;
                                }
                                else if (stripe.StripeMode.HasFlag(Stripe.A) ||
                                    stripe.StripeMode.HasFlag(Stripe.B) ||
                                    stripe.StripeMode.HasFlag(Stripe.C) ||
                                    stripe.StripeMode.HasFlag(Stripe.D) ||
                                    stripe.StripeMode.HasFlag(Stripe.AB) ||
                                    stripe.StripeMode.HasFlag(Stripe.ABC) ||
                                    stripe.StripeMode.HasFlag(Stripe.ABCD) ||
                                    stripe.StripeMode.HasFlag(Stripe.ABCD812) ||
                                    stripe.StripeMode.HasFlag(Stripe.FadeToBlack))
                                {
                                    colourOn = LightBlue_SELECTED;
                                    colourOff = LightBlue_DESELECTED;
                                }
                                else
                                {
                                    colourOn = LightBlue_SELECTED;
                                    colourOff = LightBlue_DESELECTED;
                                }

                                // Blanking is set up with this stripe's own BankMode before the
                                // colours are sent, so the blank state and the colours are based
                                // on the same bank.
                                SetupBlankBtns(IButtonMappings.FlexCSRowType.prgrow, stripe.BankMode, stripeRowType);

                                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prgrow", stripe.StripeRowNum))
                                {
                                    // IsToggled picks the colour for each button: a toggled button
                                    // gets colourOn and the rest get colourOff.
                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                        index: btn.Index, btn.IsToggled ? System.MemoryExtensions.AsSpan(colourOn) : System.MemoryExtensions.AsSpan(colourOff));
                                }

                                // Finish runs inside the matching branch, so each call flushes at
                                // most once.
                                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of UpdatePrgRowForStripe for the prv row. Replay gives green and any other stripe
        /// mode gives orange. Blanking goes through SetupBlankBtns for prvrow, and colours are sent
        /// by index according to IsToggled. Nothing is sent outside Default mode or when no stripe
        /// row matches.
        /// </summary>
        public override void UpdatePrvRowForStripe(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Check whether it is in Default mode
                if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default)
                {
                    if (TheIFlexCS is FlexDual dual)
                    {
                        foreach (StripeRow stripe in new StripeRow[] { dual.StripeRowBot, dual.StripeRowTop })
                        {
                            if (stripe.StripeRowNum == stripeRowType)
                            {                             
                                String colourOn = String.Empty;
                                String colourOff = String.Empty;


                                if (stripe.StripeMode == Stripe.Replay)
                                {
                                    colourOn = Green_SELECTED;
                                    colourOff = Green_DESELECTED;
                                }
                                else if (stripe.StripeMode.HasFlag(Stripe.A) ||
                                    stripe.StripeMode.HasFlag(Stripe.B) ||
                                    stripe.StripeMode.HasFlag(Stripe.C) ||
                                    stripe.StripeMode.HasFlag(Stripe.D) ||
                                    stripe.StripeMode.HasFlag(Stripe.AB) ||
                                    stripe.StripeMode.HasFlag(Stripe.ABC) ||
                                    stripe.StripeMode.HasFlag(Stripe.ABCD) ||
                                    stripe.StripeMode.HasFlag(Stripe.ABCD812) ||
                                    stripe.StripeMode.HasFlag(Stripe.FadeToBlack))
                                {
                                    colourOn = Orange_SELECTED;
                                    colourOff = Orange_DESELECTED;
                                }
                                else
                                {
                                    colourOn = Orange_SELECTED;
                                    colourOff = Orange_DESELECTED;
                                }


                                // Uses the stripe's BankMode, as the prg row does.
                                SetupBlankBtns(IButtonMappings.FlexCSRowType.prvrow, stripe.BankMode, stripeRowType);

                                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prvrow", stripe.StripeRowNum))
                                {
                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                        index: btn.Index, btn.IsToggled ? System.MemoryExtensions.AsSpan(colourOn) : System.MemoryExtensions.AsSpan(colourOff));
                                }

                                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Colours and sends the utirow buttons of the matching stripe row, in Default mode only,
        /// while blanking and pulsing work on the dsk row. IsApplLogo is true when the stripe mode
        /// equals exactly one of Replay, A, B, C, D, AB, ABC, ABCD, ABCD812 or FadeToBlack. The
        /// util delegate mode then picks the branch. Unlike the prg and prv updates, the chosen
        /// colours are also stored on the buttons.
        /// </summary>
        public override void UpdateDskRowForStripe(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Check whether it is in Default mode
                if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default)
                {
                    if (TheIFlexCS is FlexDual dual)
                    {
                        foreach (StripeRow stripe in new StripeRow[] { dual.StripeRowBot, dual.StripeRowTop })
                        {
                            if (stripe.StripeRowNum == stripeRowType)
                            {
                                bool IsToggleMc = false;

                                String colourOn = String.Empty;
                                String colourOff = String.Empty;

                                var IsApplLogo = stripe.StripeMode == Stripe.Replay || stripe.StripeMode == Stripe.A || stripe.StripeMode == Stripe.B
                                || stripe.StripeMode == Stripe.C
                                || stripe.StripeMode == Stripe.D
                                || stripe.StripeMode == Stripe.AB
                                || stripe.StripeMode == Stripe.ABC
                                || stripe.StripeMode == Stripe.ABCD
                                || stripe.StripeMode == Stripe.ABCD812
                                || stripe.StripeMode == Stripe.FadeToBlack;

                                // In mappable utility mode the utirow colours belong to
                                // MapUtilDelOptionsChanged. This method returns without touching
                                // them or calling Finish; the return leaves the lock as well.
                                if (IsApplLogo && stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.mappable_util_delegates)
                                    return;

                                // Key modes key1 to key4, and modes c and d below, colour the row
                                // blue and set IsToggleMc. That blanks the dsk row through
                                // SetupBlankBtns instead of unpulsing and unblanking it.
                                if (IsApplLogo && (stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.key1
                                    || stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.key2 || stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.key3 ||
                                    stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.key4))
                                {
                                    IsToggleMc = true;
                                    colourOn = Blue_SELECTED;
                                    colourOff = Blue_DESELECTED;
                                }
                                else if (IsApplLogo && (stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.c
                                    || stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.d ))
                                {
                                    IsToggleMc = true;
                                    colourOn = Blue_SELECTED;
                                    colourOff = Blue_DESELECTED;
                                }
                                else if (IsApplLogo && stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.stripe)
                                {
                                    // The stripe util mode is blue too, but leaves IsToggleMc
                                    // false, so the dsk row is unpulsed and unblanked.
                                    colourOn = Blue_SELECTED;
                                    colourOff = Blue_DESELECTED;
                                }
                                else if (IsApplLogo && stripe.TheUtilDelegateMode == StripeRow.UtilDelMode.macro)
                                {
                                    // Macro mode hands the row to LightUpBtnsWithMacroNames, which
                                    // sets its own colours and calls Finish. It returns before the
                                    // generic loop below.
                                    TheIFlexCS.UnPulseAllBtnsInRowType(IButtonMappings.FlexCSRowType.dskrow, stripeRowType);
                                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, stripe.BankMode, stripeRowType);
                                    LightUpBtnsWithMacroNames();
                                    return;
                                }

                                // Every case not chosen above reaches here with IsToggleMc false
                                // and the colours still at their initial values, including stripe
                                // modes outside IsApplLogo. Those values are then written to the
                                // buttons.
                                if (IsToggleMc)
                                    SetupBlankBtns(IButtonMappings.FlexCSRowType.dskrow, stripe.BankMode, stripeRowType);
                                else
                                {
                                    TheIFlexCS.UnPulseAllBtnsInRowType(IButtonMappings.FlexCSRowType.dskrow, stripeRowType);
                                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, stripe.BankMode, stripeRowType);
                                }

                                // The chosen colours are stored on each utirow button and
                                // TreatAsButton is cleared. The macro release handler hooked in
                                // SetupDefaultColours then ignores these buttons until something
                                // sets TreatAsButton again.
                                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                                {
                                    btn.ColourOn = colourOn;
                                    btn.ColourOff = colourOff;
                                    btn.TreatAsButton = false;

                                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                        index: btn.Index, btn.IsToggled ? System.MemoryExtensions.AsSpan(colourOn) : System.MemoryExtensions.AsSpan(colourOff));
                                }

                                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears prg and prv selections on both stripe rows. It unblanks them with the
        /// surface-wide BankMode, then sets IsToggled false on every prg and prv button. Nothing is
        /// sent here; callers such as ProcessSelectSrc and ProcessReplay send afterwards. The dsk
        /// row is not changed.
        /// </summary>
        public override void UnToggleAllDskPrgPrvRowsStates()
        {
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode, StripeRow.StripeRowType.Top);
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, TheIFlexCS.BankMode, StripeRow.StripeRowType.Bottom);

            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode, StripeRow.StripeRowType.Top);
            UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, TheIFlexCS.BankMode, StripeRow.StripeRowType.Bottom);
            foreach (var prg in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prgrow"))
            {
                prg.IsToggled = false;
            }

            foreach (var prv in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prvrow"))
            {
                prv.IsToggled = false;
            }
        }

        /// <summary>
        /// Empty body: the stripe button states are not set by this scheme.
        /// </summary>
        public override void SetStripeButtonStates(bool UpdateBtnToDefColours = true)
        {

        }

        /// <summary>
        /// Sends follow_preview with its stored colours. When the button does not exist, the lock
        /// and Finish are skipped entirely.
        /// </summary>
        public override void UpdateFollowPreview()
        {
            var btnFollowPre = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("follow_preview", StripeRow.StripeRowType.None);
            if (btnFollowPre != null)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnFollowPre, isCSSelected: false);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Sends select_cam. Finish runs under the lock even when the button is missing.
        /// </summary>
        public override void UpdateSelectCam()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnSelCol = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("select_cam", StripeRow.StripeRowType.None);
                if (btnSelCol != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnSelCol, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Returns nothing; it only sends the talk_back button if one exists, and then flushes.
        /// </summary>
        public override void IsTalkBack()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnTalkBack = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("talk_back", StripeRow.StripeRowType.None);
                if (btnTalkBack != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnTalkBack, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the take button of one stripe row. The press handler from SetupDefaultColours
        /// calls it with the button's own row, and ResetColours calls it for top and bottom.
        /// </summary>
        public override void UpdateTake(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnTake = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("take", stripeRowType);
                if (btnTake != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnTake, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// The caller passes the DSK take button, so no lookup or null check happens here.
        /// </summary>
        public override void UpdateDskTake(ButtonCS btnDskTake, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnDskTake, isCSSelected: false);
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Same pattern as UpdateTake, for the auto button of one stripe row.
        /// </summary>
        public override void UpdateAuto(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnAuto = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("auto", stripeRowType);
                if (btnAuto != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnAuto, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Same as UpdateDskTake, for a DSK auto button passed in by the caller.
        /// </summary>
        public override void UpdateDskAuto(ButtonCS btnDskAuto, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnDskAuto, isCSSelected: false);
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Builds the ftb message for one stripe row only when the button exists. This method makes
        /// no FinishProcessOutgoingMessage call of its own.
        /// </summary>
        public override void UpdateFTB(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            var btnFtb = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("ftb", stripeRowType);
            if (btnFtb != null)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnFtb, isCSSelected: false);
                }
            }

        }

        /// <summary>
        /// Turns blinking on for shift and schedules it off after 3555 ms with Task.Delay. The
        /// continuation runs on the thread pool, not under the message lock, and only changes
        /// ShouldBlink.
        /// </summary>
        public override void BlinkShift()
        {
            var BtnShift = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shift", StripeRow.StripeRowType.None);
            if (BtnShift != null)
            {
                BtnShift.ShouldBlink = true;
                Task.Delay(3555).ContinueWith(_ => BtnShift.ShouldBlink = false);
            }
        }

        /// <summary>
        /// Generic update by name for buttons looked up with StripeRowType.None. ResetColours uses
        /// it for stream, rec and replay. A name that is not found still leads to a Finish call.
        /// </summary>
        public override void UpdateButtonColour(string BtnName)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btn = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS(BtnName, StripeRow.StripeRowType.None);
                if (btn != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends every transdelegates button with its stored colours, without any row filter.
        /// </summary>
        public override void UpdateTransDelegates(string ReturnedDelegates = "")
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Update Trans Delegates
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "transdelegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the multipad and multipad_purpose buttons of one stripe row, only in Default mode
        /// and only after SetupDefaultColours has set IsSetupDefaultColours. Any stripeRowType
        /// other than Top reads the bottom stripe row's MultiPad, while the button lookups still
        /// use the argument itself.
        /// </summary>
        public override void UpdateMultiPad(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            //Make sure the colours are set
            if (TheIFlexCS.SurfaceMode == NxGenCS.SurfaceModes.Default && IsSetupDefaultColours)
            {
                if (TheIFlexCS is FlexDual dual)
                {
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        StripeRow activeStripeRow = null;
                        if (stripeRowType == StripeRow.StripeRowType.Top)
                            activeStripeRow = dual.StripeRowTop;
                        else
                            activeStripeRow = dual.StripeRowBot;

                        foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "multipad", stripeRowType))
                        {
                            // The bool passed is the negation of
                            // Switcher.bLoadedAllSwitcherPreset, so its value flips once the
                            // switcher presets are loaded.
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                btn, !Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset);
                        }

                        foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "multipad_purpose", stripeRowType))
                        {
                            // In ZPRI mode, multipurpose4 and multipurpose5 become red and the
                            // other purpose buttons amber. In every other mode they are all amber.
                            // The colours are stored on each button before it is sent.
                            if (activeStripeRow.TheMultiPad.CurrentMode == MultiPad.MultiPadMode.ZPRI)
                            {
                                if (ControlsHelper.FastEquals(btn.Name, "multipurpose4") || ControlsHelper.FastEquals(btn.Name, "multipurpose5"))
                                {
                                    btn.ColourOn = Red_SELECTED;
                                    btn.ColourOff = Red_DESELECTED;
                                }
                                else
                                {
                                    btn.ColourOn = Amber_SELECTED;
                                    btn.ColourOff = Amber_DESELECTED;
                                }
                            }
                            else
                            {
                                btn.ColourOn = Amber_SELECTED;
                                btn.ColourOff = Amber_DESELECTED;
                            }

                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                            btn, !Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset);
                        }

                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the numpad group of the top or bottom row. When that row's CurrentMPStripe value
        /// is 0, the buttons use their stored colours; any other value sends pink as a Button. With
        /// None, neither branch runs and only Finish is called. Nothing happens unless TheIFlexCS
        /// is a FlexDual.
        /// </summary>
        public override void UpdateNumPad(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (TheIFlexCS is FlexDual dual)
                {
                    if (stripeRowType == StripeRow.StripeRowType.Top)
                    {

                        // Example: a top-row value of 0 sends the light blue stored by
                        // SetupDefaultColours. A value of 2 sends Pink_SELECTED and
                        // Pink_DESELECTED without changing what is stored on the buttons.
                        if ((int)dual.StripeRowTop.TheMultiPad.CurrentMPStripe.Value == 0)
                        {
                            foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "numpad", stripeRowType))
                            {
                                //Assign UI Colours and light up buttons
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, false);
                            }
                        }
                        else
                        {
                            foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "numpad", stripeRowType))
                            {
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, HWType.Button, Pink_SELECTED, Pink_DESELECTED);
                            }
                        }
                    }
                    else if (stripeRowType == StripeRow.StripeRowType.Bottom)
                    {
                        if ((int)dual.StripeRowBot.TheMultiPad.CurrentMPStripe.Value == 0)
                        {
                            foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "numpad", stripeRowType))
                            {
                                //Assign UI Colours and light up buttons
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, false);
                            }
                        }
                        else
                        {
                            foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "numpad", stripeRowType))
                            {
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, HWType.Button, Pink_SELECTED, Pink_DESELECTED);
                            }
                        }
                    }

                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Applies the same rule as UpdateNumPad to the buttons named return, found with GetBy.Name
        /// for the row. The row check runs inside the loop, so a None argument visits the buttons
        /// but sends none of them.
        /// </summary>
        public override void UpdateNumPadReturn(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (TheIFlexCS is FlexDual dual)
                {
                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Name, "return", stripeRowType))
                    {
                        if (stripeRowType == StripeRow.StripeRowType.Top)
                        {
                            if ((int)dual.StripeRowTop.TheMultiPad.CurrentMPStripe.Value == 0)
                            {
                                //Assign UI Colours and light up buttons
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, false);
                            }
                            else
                            {
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, HWType.Button, Pink_SELECTED, Pink_DESELECTED);
                            }
                        }
                        else if (stripeRowType == StripeRow.StripeRowType.Bottom)
                        {
                            if ((int)dual.StripeRowBot.TheMultiPad.CurrentMPStripe.Value == 0)
                            {
                                //Assign UI Colours and light up buttons
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, false);
                            }
                            else
                            {
                                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                   btn, HWType.Button, Pink_SELECTED, Pink_DESELECTED);
                            }
                        }
                    }

                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// With deselectAll true, every mame joystick delegate button is untoggled before it is
        /// sent, so the whole group goes out untoggled.
        /// </summary>
        public override void UpdateMaMeJoyDel(bool deselectAll = false)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "mame_joystick_delegates"))
                {
                    if (deselectAll)
                        btn.IsToggled = false;
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends every joystick_mode button with the green stored by SetupDefaultColours.
        /// </summary>
        public override void UpdateJoystickMode()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "joystick_mode"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        public override void UpdateJoystickModeFocus()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                // Sends the focus button if it exists and always flushes.
                var btnFocus = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("focus", StripeRow.StripeRowType.None);
                if (btnFocus != null)
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnFocus, isCSSelected: false);
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        public override void UpdateJoystickModeReset()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnReset = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("reset", StripeRow.StripeRowType.None);
                if (btnReset != null)
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnReset, isCSSelected: false);
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Re-derives the toggled state of the ptz, layer and dsk/key buttons from the joystick
        /// delegates of the current source, then sends the joystick_layer_delegates group. It does
        /// nothing unless a follow-preview input exists, select cam is set to Main, or a stripe
        /// mode is set.
        /// </summary>
        public override void UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection layerSel = ShortcutGenerator.LayerSelection.None, 
                    int MainDskIndex=-1 )
        {
            TheIFlexCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out string followPreviewInput, out Components.UI.Switcher.Column followPreviewColumn);

            if (!string.IsNullOrEmpty(followPreviewInput) || TheIFlexCS.IsSelectCamSetToMain || TheIFlexCS.StripeMode != Stripe.None)
            {
                (JoystickMode.JoystickRockerDelegates, JoystickMode.Mode, JoystickMode.Mode, JoystickMode.JoystickRockerDelegates) joystickDelegateAndMode = default;

                // Source priority: Main when select cam is on Main, otherwise the single selected
                // stripe in upper case, otherwise the follow-preview input. An empty selected
                // stripe leaves the tuple at its default.
                if (TheIFlexCS.IsSelectCamSetToMain)
                    joystickDelegateAndMode = TheIFlexCS.TheJoystickMode.GetJoystickDelegateAndMode("Main");
                else if (TheIFlexCS.StripeMode != Stripe.None)
                {
                    string selectedStripe = TheIFlexCS.GetSingleSelectedStripe();
                    if (!string.IsNullOrEmpty(selectedStripe))
                        joystickDelegateAndMode = TheIFlexCS.TheJoystickMode.GetJoystickDelegateAndMode(selectedStripe.ToUpper());
                }
                else if (!string.IsNullOrEmpty(followPreviewInput))
                    joystickDelegateAndMode = TheIFlexCS.TheJoystickMode.GetJoystickDelegateAndMode(followPreviewInput);

                // The test reads the fourth tuple item, while the toggles come from the first.
                // Example: Item1 holding Bkgd and LayerA toggles ptz and layera, and untoggles
                // layerb to layerd and all four dsk/key buttons.
                if (joystickDelegateAndMode.Item4 != JoystickMode.JoystickRockerDelegates.None)
                {
                    var delegates = joystickDelegateAndMode.Item1;

                    var btnPtz = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("ptz", StripeRow.StripeRowType.None);
                    if (btnPtz != null)
                        btnPtz.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Bkgd);

                    var btnLayerA = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("layera", StripeRow.StripeRowType.None);
                    if (btnLayerA != null)
                        btnLayerA.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.LayerA);

                    var btnLayerB = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("layerb", StripeRow.StripeRowType.None);
                    if (btnLayerB != null)
                        btnLayerB.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.LayerB);

                    var btnLayerC = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("layerc", StripeRow.StripeRowType.None);
                    if (btnLayerC != null)
                        btnLayerC.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.LayerC);

                    var btnLayerD = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("layerd", StripeRow.StripeRowType.None);
                    if (btnLayerD != null)
                        btnLayerD.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.LayerD);

                    // Each dsk/key button covers both kinds. For example, dsk1key1 is toggled when
                    // either Dsk1 or Key1 is set.
                    var btnDsk1Key1 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk1key1", StripeRow.StripeRowType.None);
                    if (btnDsk1Key1 != null)
                        btnDsk1Key1.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Dsk1) || delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Key1);

                    var btnDsk2Key2 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk2key2", StripeRow.StripeRowType.None);
                    if (btnDsk2Key2 != null)
                        btnDsk2Key2.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Dsk2) || delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Key2);

                    var btnDsk3Key3 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk3key3", StripeRow.StripeRowType.None);
                    if (btnDsk3Key3 != null)
                        btnDsk3Key3.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Dsk3) || delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Key3);

                    var btnDsk4Key4 = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("dsk4key4", StripeRow.StripeRowType.None);
                    if (btnDsk4Key4 != null)
                        btnDsk4Key4.IsToggled = delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Dsk4) || delegates.HasFlag(JoystickMode.JoystickRockerDelegates.Key4);

                    // The toggles are written before the lock is taken; only the sends run under
                    // it.
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "joystick_layer_delegates"))
                        {
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
                                btn, isCSSelected: false);
                        }
                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                    }
                }
            }
        }


        /// <summary>
        /// Chooses between the Plus layout and the plain one by the FlexDual's DDRMediaMode; the
        /// cast throws if TheIFlexCS is not a FlexDual. The plain path stores Media colours on
        /// every mediaplayer button, replacing any amber set by the Plus path.
        /// </summary>
        public override void UpdateMediaPlayer()
        {
            if (((FlexDual)TheIFlexCS).DDRMediaMode == NxGenCS.SurfaceModes.Plus)
                UpdateMediaPlayerPlus();
            else
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "mediaplayer"))
                    {
                        btn.ColourOn = Media_SELECTED;
                        btn.ColourOff = Media_DESELECTED;


                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn,
                            isCSSelected: false);
                    }
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Does nothing unless DDRMediaMode is Plus, so calling it directly in another mode sends
        /// nothing. In Plus mode, mover, movel, paste, plus and ddr_follow_preview become amber and
        /// the rest Media.
        /// </summary>
        public override void UpdateMediaPlayerPlus()
        {
            if (((FlexDual)TheIFlexCS).DDRMediaMode == NxGenCS.SurfaceModes.Plus)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "mediaplayer"))
                    {
                        if (ControlsHelper.FastEquals(btn.Name, "mover") ||
                            ControlsHelper.FastEquals(btn.Name, "movel") ||
                            ControlsHelper.FastEquals(btn.Name, "paste") ||
                            ControlsHelper.FastEquals(btn.Name, "plus") ||
                            ControlsHelper.FastEquals(btn.Name, "ddr_follow_preview"))
                        {
                            btn.ColourOff = Amber_DESELECTED;
                            btn.ColourOn = Amber_SELECTED;

                            if (ControlsHelper.FastEquals(btn.Name, "ddr_follow_preview"))
                            {
                                //Override behaviour here. Now a click is a non mode Follow Preview click.
                                //Mode follow preview is now part of the mode select mode.
                                btn.TreatAsButton = true;
                            }
                        }
                        else
                        {
                            btn.ColourOn = Media_SELECTED;
                            btn.ColourOff = Media_DESELECTED;
                        }
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn,
                            isCSSelected: false);
                    }
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Sends every dskkey_take_delegates button with its stored colours. It is not an override,
        /// and ResetColours calls it directly.
        /// </summary>
        public void UpdateDskKeyTakeDel()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Update DSK key take delegates
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "dskkey_take_delegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Same pattern for dskkey_auto_delegates.
        /// </summary>
        public void UpdateDskKeyAudoDel()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Update DSK key auto delegates
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Group, "dskkey_auto_delegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// transfade is read with GroupScope. SetupDefaultColours stores no colours for a group of
        /// that name, so these buttons are sent with whatever colours they already hold.
        /// </summary>
        public void UpdateTransFade()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Update TransFade
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "transfade"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Unblanks the dsk rows of both stripes with the surface-wide BankMode rather than each
        /// stripe's own, then sends all utirow buttons with their stored colours.
        /// </summary>
        public void UpdateUtiRow()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode, StripeRow.StripeRowType.Top);
                UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, TheIFlexCS.BankMode, StripeRow.StripeRowType.Bottom);

                //Update UtiRow
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the whole utility_delegates group with no row filter.
        /// </summary>
        public void UpdateUtiDel()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Update UtiDel
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utility_delegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the whole mappable_utility_delegates group with no row filter, after any per-row
        /// sends that came earlier.
        /// </summary>
        public void UpdateMapUtiDel()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Update MapUtiDel
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "mappable_utility_delegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the joystick layer group with its current toggles. Unlike
        /// UpdateButtonStatesFromLayer, it does not recompute those toggles.
        /// </summary>
        public void UpdateJoyStkLayDel()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                //Update Joy Stick Layer Delegates
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "joystick_layer_delegates"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the bank_delegates of one stripe row. ResetColours calls it for top, then bottom.
        /// </summary>
        public override void UpdateBankChange(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "bank_delegates", stripeRowType))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends every ddr_delegate button with the Media colours stored by SetupDefaultColours.
        /// </summary>
        public override void UpdateDDRDelegateChange()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                foreach (var btn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "ddr_delegate"))
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btn, isCSSelected: false);
                }

                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Paints source selection on the top stripe row. It toggles select_cam on and sends it,
        /// and can clear the prg and prv toggles. While select_cam is held down in select-input
        /// mode, it toggles the top prg button whose position matches the selected joystick column.
        /// It then unblanks the top prg and prv rows, sends prg fuchsia as ToggleButton, and sends
        /// every prv button White_DESELECTED. Nothing happens when select_cam is missing.
        /// </summary>
        public override void ProcessSelectSrc(bool untoggleallbtns = true)
        {

            var btn = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("select_cam", StripeRow.StripeRowType.None);
            if (btn != null)
            {
                btn.IsToggled = true;
                UpdateSelectCam();

                // Clearing runs after select_cam is sent but before the matching prg button is
                // toggled, so the new selection is not cleared.
                if (untoggleallbtns)
                    UnToggleAllDskPrgPrvRowsStates();

                if (btn.IsBtnPressed && TheIFlexCS.IsSelectInput)
                {
                    // names is the top stripe's bank mapping list, and the selected column's Id is
                    // looked up in it. Example: names [In1, In2, In3] and Id In2 give index 1, so
                    // the second top prg button is toggled and then sent with fuchsia. An Id not
                    // in the list, or no selected column, toggles nothing.
                    if (TheIFlexCS is FlexDual flexdual
                        && TheIFlexCS.ShrtCutGenerator.SwitcherButtonMappings.TryGetValue(flexdual.StripeRowTop.BankMode, out List<string> names))
                    {
                        var selectedColumn = TheIFlexCS.TheJoyRockerShortcutGenerator.SelectedColummn;
                        if (selectedColumn != null)
                        {
                            string name = selectedColumn.Id;
                            var index = names.IndexOf(name);
                            if (index != -1)
                            {
                                var bs = TheIFlexCS.SurfaceCntrlLoader.GetButtonByGroupScopeByIndex("prgrow", index, StripeRow.StripeRowType.Top);
                                if (bs != null)
                                    bs.IsToggled = true;
                            }
                        }
                    }
                }

                lock (ProcessOutgoingMsgs.objLock)
                {
                    // The casts require a FlexDual, and both rows use the top stripe's BankMode.
                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, ((FlexDual)TheIFlexCS).StripeRowTop.BankMode, StripeRow.StripeRowType.Top);
                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, ((FlexDual)TheIFlexCS).StripeRowTop.BankMode, StripeRow.StripeRowType.Top);

                    // Only the top-row prg buttons are painted; the bottom row keeps what it
                    // showed.
                    foreach (var bps in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prgrow", StripeRow.StripeRowType.Top))
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, bps, HWType.ToggleButton, Fuchsia_SELECTED, Fuchsia_DESELECTED);


                    foreach (var prv in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prvrow", StripeRow.StripeRowType.Top)
                        .Select((x, i) => new { btn = x, index = i }))
                    {
                        // Every top prv button is sent White_DESELECTED by index, whatever its
                        // toggle state.
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, prv.btn.Index, System.MemoryExtensions.AsSpan(White_DESELECTED));
                    }

                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);

                }


            }

        }

        /// <summary>
        /// Skipped in Plus DDR mode, where UpdateMediaPlayerPlus handles the mediaplayer button of
        /// that name. A non-null argument sets the toggle before sending; null keeps the current
        /// state. Finish is called in both modes.
        /// </summary>
        public void UpdateDdrFollowPreview(bool? IsDdrFollowPreview = null)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                if (((FlexDual)TheIFlexCS).DDRMediaMode != NxGenCS.SurfaceModes.Plus)
                {
                    var btnSelCol = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("ddr_follow_preview", StripeRow.StripeRowType.None);
                    if (btnSelCol != null)
                    {
                        if (IsDdrFollowPreview.HasValue)
                            btnSelCol.IsToggled = IsDdrFollowPreview.Value;

                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnSelCol, isCSSelected: false);
                    }
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the alt button if it exists and always flushes. The alt press handler from
        /// SetupDefaultColours calls it.
        /// </summary>
        public override void UpdateAlt()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnAlt = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("alt", StripeRow.StripeRowType.None);
                if (btnAlt != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnAlt, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the shift button with its stored colours. BlinkShift changes only its blinking.
        /// </summary>
        public override void UpdateShift()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnShift = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shift", StripeRow.StripeRowType.None);
                if (btnShift != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnShift, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the replay button. ResetColours also reaches it through
        /// UpdateButtonColour("replay").
        /// </summary>
        public override void UpdateReplay()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnReplay = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("replay", StripeRow.StripeRowType.None);
                if (btnReplay != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnReplay, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the grab button. Its press handler from SetupDefaultColours calls this.
        /// </summary>
        public override void UpdateGrab()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnGrab = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("grab", StripeRow.StripeRowType.None);
                if (btnGrab != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnGrab, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Sends the rec button. Its press handler calls this.
        /// </summary>
        public override void UpdateRec()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnRec = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("rec", StripeRow.StripeRowType.None);
                if (btnRec != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnRec, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Recolours one stripe row's utirow buttons for the mappable utility option just chosen.
        /// The sender must be a StripeRow and the surface a FlexDual; otherwise nothing happens.
        /// Each branch only stores ColourOn, ColourOff and often TreatAsButton. A shared tail then
        /// unpulses and unblanks the stripe's dsk row and sends every utirow button. None hands the
        /// row back to UpdateDskRowForStripe and returns before the tail; options no branch matches
        /// still run the tail with colours unchanged.
        /// </summary>
        private void MapUtilDelOptionsChanged(object sender, EventArgs<MappableUtil.MapUtilDelOptions> e)
        {
            if (sender is StripeRow stripe)
            {
                if (TheIFlexCS is FlexDual flexdual)
                {
                    if (e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank1 ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank2 ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank3 ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank4 ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank5 ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank6 ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank7 ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.MacroBank8)
                    {
                        // For macro banks 1 to 8, LightUpBtnsWithMappableUtilDelegateMacroNames is
                        // called once per utirow button of this row. It checks both stripe rows
                        // itself, and then the tail sends this row again.
                        foreach (var btnUtiRow in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            LightUpBtnsWithMappableUtilDelegateMacroNames();
                        }

                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT1 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT2 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT3 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT4 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT5 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT6 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT7 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.OUT8)
                    {
                        // A single output or mix selection colours the whole row blue and makes
                        // every button non-pressable.
                        foreach (var btnUtiRow in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            btnUtiRow.TreatAsButton = false;
                            btnUtiRow.ColourOn = Blue_SELECTED;
                            btnUtiRow.ColourOff = Blue_DESELECTED;
                        }
                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.OUTALL)
                    {
                        foreach (var btnUtiRow in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            btnUtiRow.TreatAsButton = false;

                            // The crosspoint output count comes from the
                            // /product/num_crosspoint_outputs setting, read again for each button.
                            // A missing or non-numeric value, or one of 0 or less, leaves that
                            // button's colours as they were. Example: a count of 4 makes
                            // utilrow_btn1 to utilrow_btn4 red and utilrow_btn5 upward blue, using
                            // the number ExtractNumbersAsInt takes from the name.
                            var num_crosspoint_outputs = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");
                            if (num_crosspoint_outputs != null &&
                                int.TryParse(num_crosspoint_outputs, out int crosspointOutputCount))
                            {
                                if (crosspointOutputCount > 0)
                                {
                                    if (ControlsHelper.ExtractNumbersAsInt(btnUtiRow.Name) <= crosspointOutputCount)
                                    {
                                        btnUtiRow.ColourOn = Red_SELECTED;
                                        btnUtiRow.ColourOff = Red_DESELECTED;
                                    }
                                    else
                                    {
                                        btnUtiRow.ColourOn = Blue_SELECTED;
                                        btnUtiRow.ColourOff = Blue_DESELECTED;
                                    }
                                }
                            }
                        }
                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX1 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX2 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX3 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX4 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX5 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX6 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX7 ||
                         e.ItemChanged == MappableUtil.MapUtilDelOptions.MIX8)
                    {
                        foreach (var btnUtiRow in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            btnUtiRow.TreatAsButton = false;
                            btnUtiRow.ColourOn = Blue_SELECTED;
                            btnUtiRow.ColourOff = Blue_DESELECTED;
                        }
                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.MIXALL)
                    {
                        foreach (var btnUtiRow in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            btnUtiRow.TreatAsButton = false;

                            // Same rule with /product/num_standard_outputs. Example: 2 standard
                            // outputs make utilrow_btn1 and utilrow_btn2 red and the rest blue. A
                            // missing or unparseable setting leaves the colours unchanged.
                            var num_standard_outputs = FrameWork.Versions.CLR.Access.Setting("/product/num_standard_outputs");
                            if (num_standard_outputs != null &&
                                int.TryParse(num_standard_outputs, out int standardOutputCount))
                            {
                                if (standardOutputCount > 0)
                                {
                                    if (ControlsHelper.ExtractNumbersAsInt(btnUtiRow.Name) <= standardOutputCount)
                                    {
                                        btnUtiRow.ColourOn = Red_SELECTED;
                                        btnUtiRow.ColourOff = Red_DESELECTED;
                                    }
                                    else
                                    {
                                        btnUtiRow.ColourOn = Blue_SELECTED;
                                        btnUtiRow.ColourOff = Blue_DESELECTED;
                                    }
                                }
                            }
                        }

                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.BFR1_BFR5_LAYER_PST ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.BFR6_BFR10_LAYER_PST ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.BFR11_BFR15_LAYER_PST)
                    {
                        // The three layer-preset options share one layout. Buttons 1 to 5 are
                        // non-pressable malt indicators, 6 to 8 get the 0x000000 value the code's
                        // comments call black, and every other button is pressable.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            if (ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn1") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn2") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn3") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn4") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn5"))
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = Ovaltine_Chocolate_Malt_SELECTED;
                                btnDsk.ColourOff = Ovaltine_Chocolate_Malt_DESELECTED;
                            }
                            else if(ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn6") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn7")  ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn8"))
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                            else
                            {
                                btnDsk.ColourOn = Ovaltine_Classic_Malt_SELECTED;
                                btnDsk.ColourOff = Ovaltine_Classic_Malt_DESELECTED;
                                btnDsk.TreatAsButton = true;
                            }
                        }
                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.BFR1_BFR5_DATA_PST ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.BFR6_BFR10_DATA_PST ||
                        e.ItemChanged == MappableUtil.MapUtilDelOptions.BFR11_BFR15_DATA_PST)
                    {
                        // Data presets use the same layout as layer presets, with yellow
                        // indicators and mustard pressable buttons.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            if (ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn1") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn2") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn3") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn4") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn5"))
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = Yellow_SELECTED;
                                btnDsk.ColourOff = Yellow_DESELECTED;
                            }
                            else if (ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn6") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn7") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn8"))
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                            else
                            {
                                btnDsk.ColourOn = Mustard_SELECTED;
                                btnDsk.ColourOff = Mustard_DESELECTED;
                                btnDsk.TreatAsButton = true;
                            }
                        }
                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.MA_ME1_ME4_Comp)
                    {
                        // The red indicator count is 1 + min(MECount, 4) + 1. Example: MECount 2
                        // gives 4, so utilrow_btn1 to utilrow_btn4 are red, 5 to 8 (numbered below
                        // 9) are black, and 9 upward are pressable light blue. MECount 6 is capped
                        // at 4, giving 6.
                        int start = 1;
                        int count = TheIFlexCS.MECount > 4 ? 4 : TheIFlexCS.MECount;
               
                        int finish = 1;
                        var MultiLogoNums = start + count + finish;

                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            // A name matches when it equals utilrow_btn followed by a number from
                            // 1 to the count. The range list is rebuilt for each button.
                            if (Enumerable.ToList(Enumerable.Range(1, MultiLogoNums)).Any(index => ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn" + index)))
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = Red_SELECTED;
                                btnDsk.ColourOff = Red_DESELECTED;
                            }
                            //Black no logo
                            else if (ControlsHelper.ExtractNumbersAsInt(btnDsk.Name) < 9)
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                            //Blue Pressable Buttons
                            else
                            {
                                btnDsk.TreatAsButton = true;
                                btnDsk.ColourOn = LightBlue_SELECTED;
                                btnDsk.ColourOff = LightBlue_DESELECTED;
                            }
                        }
                    }
                    else if(e.ItemChanged == MappableUtil.MapUtilDelOptions.ME5_ME8_PREVIZ_Comp)
                    {
                        // Indicators: an MECount of 5 or more adds MECount - 4, Previz adds 1, and
                        // a final 1 is added unless both of those are 0. Example: MECount 6 with
                        // Previz gives 2 + 1 + 1 = 4 red buttons. MECount 3 without Previz gives
                        // 0, and the whole row goes black. MECount 3 with Previz gives 0 + 1 + 1 =
                        // 2.
                        int start = TheIFlexCS.MECount < 5 ? 0 : TheIFlexCS.MECount - 4;
                        int middle = TheIFlexCS.HasPreviz ? 1 : 0;
                        int finish = (start == 0 && middle == 0) ? 0 : 1;
                        int MultiLogoNums = start + middle + finish;

                        // With no indicators, every button is black and non-pressable. Otherwise
                        // the row gets the same layout as the ME1-ME4 case: red, then black below
                        // 9, then light blue.
                        if (MultiLogoNums == 0)
                        {
                            foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                            {
                                //Black no logo
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                        }
                        else
                        {
                            foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                            {
                                if (Enumerable.ToList(Enumerable.Range(1, MultiLogoNums)).Any(index => ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn" + index)))
                                {
                                    btnDsk.TreatAsButton = false;
                                    btnDsk.ColourOn = Red_SELECTED;
                                    btnDsk.ColourOff = Red_DESELECTED;
                                }
                                //Black no logo
                                else if (ControlsHelper.ExtractNumbersAsInt(btnDsk.Name) < 9)
                                {
                                    btnDsk.TreatAsButton = false;
                                    btnDsk.ColourOn = "0x000000";
                                    btnDsk.ColourOff = "0x000000";
                                }
                                //Blue Pressable Buttons
                                else
                                {
                                    btnDsk.TreatAsButton = true;
                                    btnDsk.ColourOn = LightBlue_SELECTED;
                                    btnDsk.ColourOff = LightBlue_DESELECTED;
                                }
                            }
                        }
                    }
                    else if (e.ItemChanged == default(MappableUtil.MapUtilDelOptions))
                    {
                        // The default value of the options enum blacks out the whole row.
                        // TreatAsButton is left as it was.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            btnDsk.ColourOn = "0x000000";
                            btnDsk.ColourOff = "0x000000";
                        }
                    }
                    else if(e.ItemChanged == MappableUtil.MapUtilDelOptions.MediaPreset)
                    {
                        // Media presets: every button becomes non-pressable. Buttons 1 to 5 are
                        // navy, 6 to 12 black, and 13 upward light purple.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            btnDsk.TreatAsButton = false;
                            if (ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn1") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn2") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn3") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn4") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn5"))
                            {
                                btnDsk.ColourOn = Navy_SELECTED;
                                btnDsk.ColourOff = Navy_DESELECTED;
                            }
                            else if (ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn6") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn7") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn8") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn9") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn10") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn11") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn12"))
                            {
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                            else
                            {
                                btnDsk.ColourOn = LightPurple_SELECTED;
                                btnDsk.ColourOff = LightPurple_DESELECTED;
                            }
                        }
                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.MEPreset)
                    {
                        // Indicators here number 1 + MECount, plus 1 with Previz, with no cap.
                        // Example: MECount 2 with Previz gives 4 red buttons, 5 to 15 black, and
                        // 16 upward pressable light blue. With MECount 14 and Previz, the red
                        // range reaches 16 and covers the whole black range.
                        int start = 1;
                        int count = TheIFlexCS.MECount;
                        int middle = TheIFlexCS.HasPreviz ? 1 : 0;
                        int finish = start + count + middle;

                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            if (Enumerable.ToList(Enumerable.Range(1, finish)).Any(index => ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn" + index)))
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = Red_SELECTED;
                                btnDsk.ColourOff = Red_DESELECTED;
                            }
                            //Black no logo
                            else if (ControlsHelper.ExtractNumbersAsInt(btnDsk.Name) < 16)
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                            //Blue Pressable Buttons
                            else
                            {
                                btnDsk.TreatAsButton = true;
                                btnDsk.ColourOn = LightBlue_SELECTED;
                                btnDsk.ColourOff = LightBlue_DESELECTED;
                            }
                        }
                    }
                    else if(e.ItemChanged == MappableUtil.MapUtilDelOptions.ONOFF)
                    {
                   
                        // On/off layout: buttons 1 to 3 are fuchsia and the rest light blue. Every
                        // button keeps its previous TreatAsButton value.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            if (ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn1") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn2") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn3"))
                            {
                                btnDsk.ColourOn = Fuchsia_SELECTED;
                                btnDsk.ColourOff = Fuchsia_DESELECTED;
                            }
                            else
                            {
                                btnDsk.ColourOn = LightBlue_SELECTED;
                                btnDsk.ColourOff = LightBlue_DESELECTED;
                            }
                        }
                    }
                    else if(e.ItemChanged == MappableUtil.MapUtilDelOptions.REC)
                    {

                        // Only the first button of a stripe in Bank1 is red. In any other bank the
                        // whole row is light blue.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                           
                            if (stripe.BankMode == NxGenCS.Bank.Bank1 && ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn1"))
                            {
                                btnDsk.ColourOn = Red_SELECTED;
                                btnDsk.ColourOff = Red_DESELECTED;
                            }
                            else
                            {
                                btnDsk.ColourOn = LightBlue_SELECTED;
                                btnDsk.ColourOff = LightBlue_DESELECTED;
                            }
                        }
                    }
                    else if(e.ItemChanged == MappableUtil.MapUtilDelOptions.MUTETOGL)
                    {
                        // Audio streams for this stripe's BankMode; button numbers are one-based
                        // positions in that list. Example: a list of [output, input] makes
                        // utilrow_btn1 red, utilrow_btn2 light blue, and utilrow_btn3 upward
                        // black. A null entry is black, and a stream of neither type keeps its
                        // colours. A null list leaves the whole row unchanged before the tail
                        // sends it.
                        var Audios = AbstractFlex.ListOfAudio[stripe.BankMode];

                        if (Audios is not null)
                        {
                            foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                            {
                                int audioNumber = ControlsHelper.ExtractNumbersAsInt(btnDsk.Name);

                                if (audioNumber <= Audios.Count)
                                {

                                    IAudioStream audio = Audios.ElementAt(audioNumber - 1);

                                    if (audio is OutputStream)
                                    {
                                        btnDsk.ColourOn = Red_SELECTED;
                                        btnDsk.ColourOff = Red_DESELECTED;
                                        
                                    }
                                    else if (audio is InputStream)
                                    {
                                        btnDsk.ColourOn = LightBlue_SELECTED;
                                        btnDsk.ColourOff = LightBlue_DESELECTED;
                                    }
                                    else if (audio is null)
                                    {
                                        btnDsk.ColourOn = "0x000000";
                                        btnDsk.ColourOff = "0x000000";
                                    }
                                }
                                else
                                {
                                    btnDsk.ColourOn = "0x000000";
                                    btnDsk.ColourOff = "0x000000";
                                }

                            }
                        }


                    }
                    else if(e.ItemChanged == MappableUtil.MapUtilDelOptions.TELE_PRMT)
                    {
                        // TELE_PRMT layout: buttons 1, 2, 4, 6 and 7 are pressable light blue, 3
                        // is light blue but not pressable, and the rest are black with
                        // TreatAsButton unchanged.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            if ((ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn1") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn2") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn4") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn6") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn7")))
                            {
                                btnDsk.TreatAsButton = true;
                                btnDsk.ColourOn = LightBlue_SELECTED;
                                btnDsk.ColourOff = LightBlue_DESELECTED;
                            }
                            else if (ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn3"))
                            {
                                btnDsk.TreatAsButton = false;
                                btnDsk.ColourOn = LightBlue_SELECTED;
                                btnDsk.ColourOff = LightBlue_DESELECTED;
                            }
                            //Black no logo
                            else
                            {
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                        }
                    }
                    else if(e.ItemChanged == MappableUtil.MapUtilDelOptions.DLGT_BANKS)
                    {
                        // DLGT_BANKS: buttons 1 to 8 are light blue and the rest black.
                        // TreatAsButton is not changed.
                        foreach (var btnDsk in flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                        {
                            if ((ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn1") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn2") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn3") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn4") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn5") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn6") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn7") ||
                                ControlsHelper.FastEquals(btnDsk.Name, "utilrow_btn8")))
                            {
                                btnDsk.ColourOn = LightBlue_SELECTED;
                                btnDsk.ColourOff = LightBlue_DESELECTED;
                            }
                            //Black no logo
                            else
                            {
                                btnDsk.ColourOn = "0x000000";
                                btnDsk.ColourOff = "0x000000";
                            }
                        }
                    }
                    else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.None)
                    {
                        // None gives the row back to the normal dsk row logic, which recolours and
                        // sends it itself, so the tail is skipped.
                        UpdateDskRowForStripe(stripe.StripeRowNum);
                        return;
                    }
                    

                    // Common tail for every option except None. Pulses are cleared and the dsk row
                    // is unblanked with the stripe's own BankMode, then all utirow buttons are
                    // sent with the colours stored above.
                    TheIFlexCS.UnPulseAllBtnsInRowType(IButtonMappings.FlexCSRowType.dskrow, stripe.StripeRowNum);

                    UnBlankAllBtns(IButtonMappings.FlexCSRowType.dskrow, stripe.BankMode, stripe.StripeRowNum);

                    foreach (var btnDsk in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripe.StripeRowNum))
                    {
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnDsk, isCSSelected: false);
                    }

                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
                }
            }
        }

        /// <summary>
        /// Paints replay sources on one stripe row. Prg buttons at positions below the number of
        /// enabled instant replay sources are red and the matching prv buttons green, both sent as
        /// Button; the rest are sent White_DESELECTED by index. Any argument other than Top selects
        /// the bottom stripe row for BankMode, while the button lookups use the argument itself.
        /// Example: 3 enabled sources light the first three prg and prv buttons and whiten the
        /// rest.
        /// </summary>
        public override void ProcessReplay( StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None, bool untoggleallbtns = true)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                // UnToggleAllDskPrgPrvRowsStates clears the prg and prv toggles on both rows, not
                // only this one, before painting.
                if (untoggleallbtns)
                    UnToggleAllDskPrgPrvRowsStates();

                var row = stripeRowType == StripeRow.StripeRowType.Top ? ((FlexDual)TheIFlexCS).StripeRowTop : ((FlexDual)TheIFlexCS).StripeRowBot;

                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prgrow, row.BankMode, stripeRowType);

                foreach (var prg in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prgrow", stripeRowType)
                .Select((x, i) => new { Mix = x, Index = i }))
                {
                    // The source list is fetched again for each button, and its count sets the
                    // cut-off position.
                    if (TheIFlexCS is FlexDual flexdual && prg.Index < flexdual.GetListOfEnabledInstantReplaySources(true).Count())
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, prg.Mix, HWType.Button, Red_SELECTED, Red_DESELECTED);
                    else
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, prg.Mix.Index, System.MemoryExtensions.AsSpan(White_DESELECTED));

                }

                UnBlankAllBtns(IButtonMappings.FlexCSRowType.prvrow, row.BankMode, stripeRowType);

                foreach (var prv in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "prvrow", stripeRowType)
                   .Select((x, i) => new { Mix = x, Index = i }))
                {
                    if (TheIFlexCS is FlexDual flexdual && prv.Index < flexdual.GetListOfEnabledInstantReplaySources(true).Count())
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, prv.Mix, HWType.Button, Green_SELECTED, Green_DESELECTED);
                    else
                        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, prv.Mix.Index, System.MemoryExtensions.AsSpan(White_DESELECTED));
                }

                // One flush covers both rows of this stripe, all under the same lock.
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Shuttle change handler wired in the constructor; it repaints only the shuttle button.
        /// </summary>
        private void TheIFlexCS_ShuttleChanged(object sender, EventArgs e)
        {
            UpdateShuttle();
        }

        /// <summary>
        /// Sends the shuttle button, despite the btnRec variable name, and always flushes.
        /// </summary>
        public override void UpdateShuttle()
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                var btnRec = TheIFlexCS.SurfaceCntrlLoader.GetBtnCS("shuttle", StripeRow.StripeRowType.None);
                if (btnRec != null)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, btnRec, isCSSelected: false);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
            }
        }

        /// <summary>
        /// Empty body: knob and toggle locks are not set by this scheme.
        /// </summary>
        public override void SetRadioKnobTglBtnLocks()
        {
        }

        /// <summary>
        /// Empty body: a long trans press causes no repaint from this class.
        /// </summary>
        public override void ProcessLongPressedTrans()
        {
        }

        /// <summary>
        /// Light up the utility row macro indicator buttons of each stripe row that is in macro mode.
        /// </summary>
        public override void LightUpBtnsWithMacroNames()
        {
            // The bottom row is processed before the top. Each row in macro mode is painted and
            // flushed separately.
            if ((TheIFlexCS as FlexDual) is FlexDual flexdual)
            {
                if(flexdual.StripeRowBot.TheUtilDelegateMode == StripeRow.UtilDelMode.macro)
                    ActualLightUpBtnsWithMacroNames(flexdual, flexdual.StripeRowBot);

                if (flexdual.StripeRowTop.TheUtilDelegateMode == StripeRow.UtilDelMode.macro)
                    ActualLightUpBtnsWithMacroNames(flexdual, flexdual.StripeRowTop);
            }
        }

        /// <summary>
        /// Reads the stripe from the first active switcher model, collects the utirow buttons named
        /// by matching macros, then sends the whole row. Matched buttons get the malt off colour
        /// and the others White_DESELECTED. All of them get the same literal on colour and
        /// TreatAsButton true, so the macro release handler from SetupDefaultColours acts on them.
        /// GetActiveSwitcherModel must return at least one entry, because First throws on an empty
        /// sequence.
        /// </summary>
        private void ActualLightUpBtnsWithMacroNames(FlexDual flexdual, StripeRow stripeRow)
        {
            var stripe = stripeRow.GetActiveSwitcherModel().First().Item1;
            List<ButtonCS> toPulse = new List<ButtonCS>();

            foreach (var macro in flexdual.GetSurfaceMacroNames.Select((x, i) => new { MacroName = x, Index = i }))
            {
                // Macro names are matched as "FlexDual " + the stripe mode in uppercase, and the
                // last space-separated token is the one-based button number. For example,
                // "FlexDual A 3" gives buttonIndex 2, which marks the third utility row button of this
                // stripe.
                if (macro.MacroName.StartsWith("FlexDual " + stripe.ToString().ToUpper()))
                {
                    // An index below 0 is skipped; for example, a trailing number of 0 gives -1.
                    // An index at or past the number of utirow buttons is skipped too.
                    int buttonIndex = ControlsHelper.ToInteger(macro.MacroName.Split(" ").ToList().Last()) - 1;
                    if (buttonIndex >= 0)
                    {
                        var btn = flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripeRow.StripeRowNum);
                        if (buttonIndex < btn.Count)
                        {
                            toPulse.Add(btn.ElementAt(buttonIndex));
                        }
                    }
                }
            }

            foreach (ButtonCS utilRowBtn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripeRow.StripeRowNum))
            {
                // ColourOn is the same fixed literal for every button; only ColourOff tells
                // matched and unmatched buttons apart.
                utilRowBtn.ColourOn = "0xc0c0c0";
                utilRowBtn.ColourOff = toPulse.Any(btn => btn == utilRowBtn) ? Ovaltine_Classic_Malt_DESELECTED : White_DESELECTED;
                utilRowBtn.TreatAsButton = true;
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, utilRowBtn, isCSSelected: false);
            }

            ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
        }

        /// <summary>
        /// Light up the utility row macro indicator buttons for the mappable utility delegate macro banks 1 - 8.
        /// </summary>
        public override void LightUpBtnsWithMappableUtilDelegateMacroNames()
        {
            if ((TheIFlexCS as FlexDual) is FlexDual flexdual)
            {
                // Bottom, then top: a row is painted only when it is in mappable utility mode and
                // its selection is one of MacroBank1 to MacroBank8.
                if (flexdual.StripeRowBot.TheUtilDelegateMode == StripeRow.UtilDelMode.mappable_util_delegates &&
                    (flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank1 ||
                    flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank2 ||
                    flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank3 ||
                    flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank4 ||
                    flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank5 ||
                    flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank6 ||
                    flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank7 ||
                    flexdual.StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank8))
                    ActualLightUpBtnsWithMappableUtilDelegateMacroNames(flexdual, flexdual.StripeRowBot);

                if (flexdual.StripeRowTop.TheUtilDelegateMode == StripeRow.UtilDelMode.mappable_util_delegates &&
                    (flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank1 ||
                    flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank2 ||
                    flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank3 ||
                    flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank4 ||
                    flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank5 ||
                    flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank6 ||
                    flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank7 ||
                    flexdual.StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank8))
                    ActualLightUpBtnsWithMappableUtilDelegateMacroNames(flexdual, flexdual.StripeRowTop);
            }
        }

        /// <summary>
        /// Same as ActualLightUpBtnsWithMacroNames, but the macro prefix uses the selected option's
        /// enum name instead of the stripe. Example: with MacroBank2 selected, a macro named
        /// "FlexDual MacroBank2 5" gives index 4 and marks the fifth utirow button.
        /// </summary>
        private void ActualLightUpBtnsWithMappableUtilDelegateMacroNames(FlexDual flexdual, StripeRow stripeRow)
        {
            var stripe = stripeRow.GetActiveSwitcherModel().First().Item1;
            List<ButtonCS> toPulse = new List<ButtonCS>();

            foreach (var macro in flexdual.GetSurfaceMacroNames.Select((x, i) => new { MacroName = x, Index = i }))
            {
                if (macro.MacroName.StartsWith("FlexDual " + stripeRow.TheMappableUtil.MapUtilDelSelected.ToString()))
                {
                    int buttonIndex = ControlsHelper.ToInteger(macro.MacroName.Split(" ").ToList().Last()) - 1;
                    if (buttonIndex >= 0)
                    {
                        var btn = flexdual.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripeRow.StripeRowNum);
                        if (buttonIndex < btn.Count)
                        {
                            toPulse.Add(btn.ElementAt(buttonIndex));
                        }
                    }
                }
            }

            foreach (ButtonCS utilRowBtn in TheIFlexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, "utirow", stripeRow.StripeRowNum))
            {
                utilRowBtn.ColourOn = "0xc0c0c0";
                // As in the macro-name version, matched buttons get the malt off colour and the
                // rest White_DESELECTED. TreatAsButton is set true on every button in the row.
                utilRowBtn.ColourOff = toPulse.Any(btn => btn == utilRowBtn) ? Ovaltine_Classic_Malt_DESELECTED : White_DESELECTED;
                utilRowBtn.TreatAsButton = true;
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb, utilRowBtn, isCSSelected: false);
            }

            ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS);
        }

        #endregion Methods

    }
}
