/*
 * Keeps the hardware control surface in step with the application's shortcut state and switcher
 * source changes, including button toggles and blinking, stream knob positions, and the focus and
 * iris LEDs. The constructor hooks the surface's stripe-mode, surface-mode and button-press
 * events. Init and PostInit attach the state handlers that do not depend on a stripe.
 * InitStateUIChanges detaches and re-attaches the per-stripe handlers whenever the active stripe
 * changes, and keeps the last attached names in fields so the next call can remove them. Most
 * handlers drop shortcut names that do not start with the active stripe's name, update ButtonCS
 * state and recolour through BtnColourScheme. They then flush with
 * ProcessOutgoingMsgs.FinishProcessOutgoingMessage while holding ProcessOutgoingMsgs.objLock, so
 * each batch of built messages is finished as one unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Components.UI.AudioMixer;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher;
using Components.UI.Shortcuts;
using Components.UI.Config;
using Components.UI.Controls;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    // Class to process shortcut changes
    public class StateUIChanges : AbstractStateUIChanges
    {
        /// <summary>
        /// Controller passed to the constructor (and also to the base class); it supplies the
        /// stripe and surface modes, the colour scheme, the delegate flags and the joystick
        /// generator used throughout.
        /// </summary>
        private NxGenCS _nxGenCS;
        /// <summary>
        /// Set when the surface enters SelectCam mode and cleared on the next return to Default, so
        /// "cs_ptz_sel_changed" with "false" is triggered once per SelectCam visit rather than on
        /// every Default entry.
        /// </summary>
        private bool _selectedInput;
        /// <summary>
        /// Full state name (channel name followed by TheFlex.BackgroundValue) that the last
        /// InitStateUIChanges attached to OnShortcutTBarValuesChanged; kept so the next call can
        /// detach it, and its text before the first '_' is used to detach that channel's fade and
        /// trans handlers.
        /// </summary>
        private string _previous_background_value = string.Empty;
        /// <summary>
        /// Same role as _previous_background_value for the name built from TheFlex.Dsk1Value.
        /// </summary>
        private string _previous_dsk1_value = string.Empty;
        /// <summary>
        /// Same role as _previous_background_value for the name built from TheFlex.Dsk2Value.
        /// </summary>
        private string _previous_dsk2_value = string.Empty;

        /// <summary>
        /// Wires the surface events once per instance; handlers tied to a particular stripe's
        /// shortcut names are attached later by InitStateUIChanges, and the other state handlers by
        /// Init.
        /// </summary>
        public StateUIChanges(NxGenCS nxGenCS) : base(nxGenCS)
        {
            _nxGenCS = nxGenCS;
            TheFlex.StripeModeChanged += _nxGenCS_StripeModeChanged;
            TheFlex.SurfaceModeChanged += _nxGenCS_SurfaceModeChanged;
            // Button releases reported by the surface loader are needed to switch the take light
            // off when the take button was physically held during a take.
            TheFlex.SurfaceCntrlLoader.AnyButtonPressedChanged += _nXgENcs_ButtonPressedChanged1;

            // The switcher's source-change processor is a static that can be null at this point;
            // subscribing through a null reference would throw, so in that case this instance
            // simply receives no incoming source changes.
            if (Components.UI.Switcher.Switcher.process_Incoming_Source_Changes != null)
            {
                Components.UI.Switcher.Switcher.process_Incoming_Source_Changes.InputChanged += ProcessIncomingSourceChanges;
            }
            // Starts false so the first return to Default mode does not report a SelectCam exit
            // that never happened.
            _selectedInput = false;
            // A shortcut fired on "flexone_set_stripe_delegate" switches the active stripe through
            // OnSetStripeDel.
            TheShortCut.AttachToShortcut("flexone_set_stripe_delegate", OnSetStripeDel);
        }

        /// <summary>
        /// Attaches the stripe-independent state handlers. It resolves media-player columns from
        /// the DDRDelegates names, hooks record, streaming, macro, auto focus, auto iris and
        /// talkback states, and seeds the two stream knobs from the output gain panel.
        /// </summary>
        public override void Init()
        {

            // Enum.GetNames returns the names in declaration order, so columns are resolved in the
            // order the enum lists them; every resolved column gets the same five state names.
            List<string> ddrs = Enum.GetNames(typeof(DDRDelegates)).ToList();
            foreach (string t in ddrs)
            {
                // The "none" and allmedia entries are skipped and no column is looked up for them.
                if (t.NotEquals("none"))
                {
                    if (t.NotEquals(DDRDelegates.allmedia.ToString()))
                    {
                        Column col = null;
                        var id = ColumnList.GetColumnList().GetColumnById(t);
                        if (id != null)
                        {
                            col = id;
                        }
                        else
                        {
                            // When no column has the id "ddr3" or "ddr4", the column "gfx1" or
                            // "gfx2" respectively is used instead, if it exists.
                            if (t == "ddr3")
                            {
                                var gfx1 = ColumnList.GetColumnList().GetColumnById("gfx1");
                                if (gfx1 != null)
                                {
                                    col = gfx1;
                                }
                            }
                            if (t == "ddr4")
                            {
                                var gfx2 = ColumnList.GetColumnList().GetColumnById("gfx2");
                                if (gfx2 != null)
                                {
                                    col = gfx2;
                                }
                            }
                        }
                        // Names that resolve to no column get no handlers. For a column with Id
                        // "DDR1" the states "ddr1_play", "ddr1_forward", "ddr1_back", "ddr1_stop"
                        // and "ddr1_autoplay_mode_toggle" all route to OnMediaPlayerCHanged.
                        if (col != null)
                        {
                            // The id is lower-cased here, so the attached state names are always
                            // lower case whatever the column's Id casing.
                            TheShortCut.AttachToStateChange($"{col.Id.ToLower()}_play", OnMediaPlayerCHanged);
                            TheShortCut.AttachToStateChange($"{col.Id.ToLower()}_forward", OnMediaPlayerCHanged);
                            TheShortCut.AttachToStateChange($"{col.Id.ToLower()}_back", OnMediaPlayerCHanged);
                            TheShortCut.AttachToStateChange($"{col.Id.ToLower()}_stop", OnMediaPlayerCHanged);
                            TheShortCut.AttachToStateChange($"{col.Id.ToLower()}_autoplay_mode_toggle", OnMediaPlayerCHanged);
                        }
                    }
                }
            }
            TheShortCut.AttachToStateChange("record_toggle", OnRecordToggledChanged);
            TheShortCut.AttachToStateChange("streaming_toggle", OnStreamingToggledChanged);
            TheShortCut.AttachToStateChange("surface_macro", OnSurfaceMacroChanged);

            // Detaching before attaching means that running Init again does not stack a second
            // registration of the same focus handler.
            TheShortCut.RemoveFromStateChange("ptzs_set_auto_focus", OnSetAutoFocusChanged);
            TheShortCut.AttachToStateChange("ptzs_set_auto_focus", OnSetAutoFocusChanged);

            // Same detach-then-attach pattern as for auto focus, for the iris handler.
            TheShortCut.RemoveFromStateChange("ptzs_set_auto_iris", OnSetAutoIrisChanged);
            TheShortCut.AttachToStateChange("ptzs_set_auto_iris", OnSetAutoIrisChanged);

            // Set the stream knobs to the output gains
            var ret = TheTCHDLive != null && TheTCHDLive.OutputConfigPanel != null && TheTCHDLive.OutputConfigPanel.Rows != null;
            // All three links must exist before the rows are queried; if any is null the knobs
            // keep their current values.
            if (ret)
            {
                string[] outConfigTest = new string[] { "stream1", "stream2" };
                foreach (string stream in outConfigTest)
                {
                    // Row titles are compared with spaces removed and case ignored, so a row
                    // titled "Stream 1" matches "stream1"; only the first matching row is used.
                    var outConfig = TheTCHDLive.OutputConfigPanel.Rows.Where(row => String.Compare(row.RowTitle.Replace(" ", String.Empty), stream, true) == 0);
                    if (outConfig.Count() != 0)
                    {
                        // The row's Gain is converted with AudioUtilities.RatioToDB before it
                        // reaches the knob, so the knob is set in decibels rather than as a ratio.
                        float gainValue = (float)AudioUtilities.RatioToDB(outConfig.First().Gain);

                        // Knobs are found by the names "knob_stream1" and "knob_stream2"; a stream
                        // without a knob on the surface is skipped.
                        var knob = TheFlex.SurfaceCntrlLoader.GetRotaryByName($"knob_{stream}");
                        if (knob != null)
                        {
                            knob.SetVolume(Convert.ToDouble(gainValue));
                        }
                    }
                }
            }

            // Each LiveInput column gets its own talkback state name built from its lower-cased
            // Id, and all of them share OnTalkBackChanged.
            foreach (Column type in ColumnList.GetColumnList().GetColumnByType(ColumnType.LiveInput))
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToStateChange(type.Id.ToLower() + "_skype_talkback", OnTalkBackChanged);
            }

        }

        /// <summary>
        /// Runs once after a 3579 ms delay and is not awaited, so PostInit returns at once. The
        /// fade and trans handlers get "main_…" names with a null Value, so they fall back to the
        /// switcher models' effect names. They only change buttons when the active stripe's name is
        /// a prefix of those names, as for main.
        /// </summary>
        public override void PostInit()
        {
            Task.Delay(3579).ContinueWith(_ =>
            {
                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    OnSelectFadeChanged(this, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = "main_select_fade", Value = null });
                    OnSelectTransChanged(this, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = "main_select_saved_nonfade_transition", Value = null });
                });
            });

        }

        /// <summary>
        /// Rebuilds the per-stripe handler set and redraws the transition-delegate and
        /// fade-to-black buttons. It does nothing when there is no active switcher model, and it
        /// sets IsInitStateUIChanges whenever at least one model exists.
        /// </summary>
        public override void InitStateUIChanges()
        {
            if (TheFlex.GetActiveSwitcherModel().Count != 0)
            {
                StringBuilder previous_background_value = new StringBuilder();
                StringBuilder previous_dsk1_value = new StringBuilder();
                StringBuilder previous_dsk2_value = new StringBuilder();
                string channelname = string.Empty;
                // Only the first active (stripe, model) pair is used; its stripe name becomes the
                // prefix of every shortcut name wired below.
                var switcherViewModel = _nxGenCS.GetActiveSwitcherModel().FirstOrDefault();
                if (switcherViewModel.Item1 != Stripe.None)
                {
                    // The T-bar LEDs are pointed at the active stripe's switcher model before any
                    // handler that could read them is attached.
                    TheFlex.TbarLeds.SwitModel = switcherViewModel.Item2;
                    channelname = switcherViewModel.Item1.ToString();
                    // The current channel's handlers are removed before being added again, so
                    // calling this twice for the same stripe does not leave double registrations.
                    TheShortCut.RemoveFromShortcut($"{channelname}_take", OnShortcutTake);

                    TheShortCut.RemoveFromStateChange($"{channelname}_select_fade", OnSelectFadeChanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_select_saved_nonfade_transition", OnSelectTransChanged);

                    TheShortCut.RemoveFromStateChange($"{channelname}_auto", OnMaMesAutoCHanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_delegate", OnMaMesDelegateCHanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_ftb_take", OnMaMesFTBCHanged);

                    // The stored names belong to the stripe that was active at the previous call.
                    // The text before the first '_' of the stored background name is taken as that
                    // channel's name, and the ten fade and trans handlers attached for it are
                    // detached. When the stripe has not changed these are the same names about to
                    // be re-attached.
                    TheShortCut.RemoveFromStateChange(_previous_background_value, OnShortcutTBarValuesChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_background_select_fade", OnSelectFadeChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_background_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk1_select_fade", OnSelectFadeChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk1_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk2_select_fade", OnSelectFadeChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk2_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk3_select_fade", OnSelectFadeChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk3_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk4_select_fade", OnSelectFadeChanged);
                    TheShortCut.RemoveFromStateChange($"{_previous_background_value.Split('_')[0]}_dsk4_select_saved_nonfade_transition", OnSelectTransChanged);

                    // The dsk1 and dsk2 T-bar names from the previous call are detached by their
                    // full stored names.
                    TheShortCut.RemoveFromStateChange(_previous_dsk1_value, OnShortcutTBarValuesChanged);
                    TheShortCut.RemoveFromStateChange(_previous_dsk2_value, OnShortcutTBarValuesChanged);

                    // The event handler is removed and then added below on the same model. A C#
                    // event -= with no matching subscription does nothing, so the model ends up
                    // with exactly one subscription of this handler from here.
                    switcherViewModel.Item2.SwitcherPaneConfigurationModeChanged -= SwitcherPaneConfigurationModeChanged;
                    TheShortCut.RemoveFromStateChange($"{channelname}_background_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_set_mix_effect_bin_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_dsk1_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_dsk2_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_dsk3_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.RemoveFromStateChange($"{channelname}_dsk4_select_index", OnBckgKeyerTransOverlayBinChanged);

                    // The new T-bar state names are the channel name followed directly by the
                    // surface's configured values; for example, channel "v1" joined to a value "x"
                    // gives "v1x".
                    previous_background_value.Append(channelname).Append(TheFlex.BackgroundValue);
                    previous_dsk1_value.Append(channelname).Append(TheFlex.Dsk1Value);
                    previous_dsk2_value.Append(channelname).Append(TheFlex.Dsk2Value);

                    // From here the same names are attached that the earlier block detached, now
                    // for the current channel.
                    TheShortCut.AttachToShortcut($"{channelname}_take", this.OnShortcutTake);

                    TheShortCut.AttachToStateChange($"{channelname}_background_select_fade", OnSelectFadeChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_background_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk1_select_fade", OnSelectFadeChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk1_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk2_select_fade", OnSelectFadeChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk2_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk3_select_fade", OnSelectFadeChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk3_select_saved_nonfade_transition", OnSelectTransChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk4_select_fade", OnSelectFadeChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk4_select_saved_nonfade_transition", OnSelectTransChanged);

                    TheShortCut.AttachToStateChange($"{channelname}_auto", OnMaMesAutoCHanged);
                    TheShortCut.AttachToStateChange($"{channelname}_delegate", OnMaMesDelegateCHanged);
                    TheShortCut.AttachToStateChange($"{channelname}_ftb_take", OnMaMesFTBCHanged);

                    // The three T-bar names built above all trigger OnShortcutTBarValuesChanged.
                    TheShortCut.AttachToStateChange(previous_background_value.ToString(), OnShortcutTBarValuesChanged);
                    TheShortCut.AttachToStateChange(previous_dsk1_value.ToString(), OnShortcutTBarValuesChanged);
                    TheShortCut.AttachToStateChange(previous_dsk2_value.ToString(), OnShortcutTBarValuesChanged);

                    switcherViewModel.Item2.SwitcherPaneConfigurationModeChanged += SwitcherPaneConfigurationModeChanged;
                    TheShortCut.AttachToStateChange($"{channelname}_background_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_set_mix_effect_bin_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk1_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk2_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk3_select_index", OnBckgKeyerTransOverlayBinChanged);
                    TheShortCut.AttachToStateChange($"{channelname}_dsk4_select_index", OnBckgKeyerTransOverlayBinChanged);

                    // Stored only after they were attached, so the next call detaches exactly the
                    // names that are live now.
                    _previous_background_value = previous_background_value.ToString();
                    _previous_dsk1_value = previous_dsk1_value.ToString();
                    _previous_dsk2_value = previous_dsk2_value.ToString();

                    previous_background_value.Length = 0;
                    previous_dsk1_value.Length = 0;
                    previous_dsk2_value.Length = 0;
                }

                // When the first stripe is None these builders start from an empty channelname,
                // and the state lookups below use the bare suffixes.
                StringBuilder transdelegates = new StringBuilder(channelname).Append("_delegate");
                StringBuilder ftb = new StringBuilder(channelname).Append("_ftb_take");

                // Holding objLock keeps the delegate display, the transition delegate buttons and
                // the fade-to-black button in one batch that is flushed once at the end of the
                // block.
                lock (ProcessOutgoingMsgs.objLock)
                {
                    _nxGenCS.ShowCurrentStripeDskKeyDelegate();

                    // The "<channel>_delegate" state is applied only when it is a string; it
                    // drives the transition delegate buttons and becomes the T-bar LEDs'
                    // TransDelegate.
                    var state = TheShortCut.GetState(transdelegates.ToString());
                    if (state is string delegates)
                    {
                        this.UpdateTransitionDelegates(delegates);
                        this.UpdateTBarValue(delegates);
                        TheFlex.TbarLeds.TransDelegate = delegates;
                    }

                    // The fade-to-black state is applied only when it is a bool; UpdateFTB itself
                    // ignores names that do not start with the active channel.
                    state = TheShortCut.GetState(ftb.ToString());
                    if (state is bool ftbing)
                    {
                        UpdateFTB(ftb.ToString(), ftbing);
                    }
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                }
                IsInitStateUIChanges = true;
            }
        }

        /// <summary>
        /// Switches the active stripe from a string Value. "v1" to "v8" (compared with
        /// FastEquals(…, true)) are mapped to "me1" to "me8", and any other string is passed
        /// through unchanged; a null or non-string Value does nothing. For example, "v3" becomes
        /// "me3" before SetStripe is called.
        /// </summary>
        void OnSetStripeDel(object o, ShortcutEventArgs fea)
        {
            string channel = fea.Value as string;


            if (channel != null)
            {
                if (channel.FastEquals("v1", true))
                {
                    channel = "me1";
                }
                else if (channel.FastEquals("v2", true))
                {
                    channel = "me2";
                }
                else if (channel.FastEquals("v3", true))
                {
                    channel = "me3";
                }
                else if (channel.FastEquals("v4", true))
                {
                    channel = "me4";
                }
                else if (channel.FastEquals("v5", true))
                {
                    channel = "me5";
                }
                else if (channel.FastEquals("v6", true))
                {
                    channel = "me6";
                }
                else if (channel.FastEquals("v7", true))
                {
                    channel = "me7";
                }
                else if (channel.FastEquals("v8", true))
                {
                    channel = "me8";
                }
                // Follow-up work runs only when SetStripe reports success. The per-stripe handlers
                // are rebuilt, the mapped name (for example "me3" rather than "v3") is written
                // back to the shortcut state, and SetStripePost runs only when ShrtCutGenerator is
                // a ShortcutGenerator.
                if (_nxGenCS.SetStripe(channel))
                {
                    _nxGenCS.TheStateUIChanges.InitStateUIChanges();
                    TheShortCut.SetState("flexone_set_stripe_delegate", channel);
                    ShortcutGenerator shrtCutGenerator = _nxGenCS.ShrtCutGenerator as ShortcutGenerator;
                    shrtCutGenerator?.SetStripePost();
                }
            }
        }

        /// <summary>
        /// Follow-preview and select-cam blinking exclude each other. Turning follow-preview on
        /// first clears select-cam-to-main and stops the blinking. SetSelectCamBtnBlink(true) calls
        /// back here with false, and the false path does not call it again, so the two methods
        /// cannot loop.
        /// </summary>
        public override void OnFollowPreviewCHanged(bool IsFollowPreview)
        {
            if (IsFollowPreview)
            {
                TurnOffSelectSrcMain();
            }
            TheFlex.IsFollowPreview = IsFollowPreview;
        }

        /// <summary>
        /// Clears the controller's select-cam-to-main flag and then stops the select_cam button
        /// blinking through SetSelectCamBtnBlink(false).
        /// </summary>
        public override void TurnOffSelectSrcMain()
        {
            _nxGenCS.IsSelectCamSetToMain = false;
            SetSelectCamBtnBlink(false);
        }

        /// <summary>
        /// ShouldBlink and IsToggled are always set to the same value. With a true argument the
        /// lock is used to turn follow-preview off instead of flushing, while a false argument
        /// flushes here. If the surface has no "select_cam" button, nothing changes, including
        /// follow-preview.
        /// </summary>
        public override void SetSelectCamBtnBlink(bool YesBlink)
        {

            ButtonCS btnselect_cam = TheFlex.SurfaceCntrlLoader.GetBtnCS("select_cam");
            if (btnselect_cam != null)
            {
                btnselect_cam.ShouldBlink = btnselect_cam.IsToggled = YesBlink;
                lock (ProcessOutgoingMsgs.objLock)
                {
                    _nxGenCS.BtnColourScheme.UpdateSelectCam();
                    if (YesBlink)
                    {
                        TheFlex.TheStateUIChanges.OnFollowPreviewCHanged(false);
                    }
                    else
                    {
                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                    }
                }
            }

        }

        /// <summary>
        /// Reacts to the "ptzs_set_auto_focus" state by re-reading it in SetFlexSurfaceCameraFocus;
        /// the event arguments are not used.
        /// </summary>
        void OnSetAutoFocusChanged(object o, FeedbackEventArgs fea)
        {
            SetFlexSurfaceCameraFocus();
        }

        /// <summary>
        /// Same as OnSetAutoFocusChanged, for the "ptzs_set_auto_iris" state.
        /// </summary>
        void OnSetAutoIrisChanged(object o, FeedbackEventArgs fea)
        {
            SetFlexSurfaceCameraIris();
        }

        /// <summary>
        /// Drives LED 0 with 1 for on and 0 for off. Without a camera, the value comes from the
        /// "ptzs_set_auto_focus" state, and only when "ptzs_delegate" holds a string and the focus
        /// state holds a bool; otherwise the LED is left as it is. With a camera, the camera's own
        /// AutoFocus is used.
        /// </summary>
        internal override void SetFlexSurfaceCameraFocus(Components.UI.PTZ.Models.Camera camera = null)
        {
            if(camera == null)
            {
                if (TheShortCut.GetState("ptzs_delegate") is string)
                {
                    if (TheShortCut.GetState("ptzs_set_auto_focus") is bool value)
                    {
                        lock (ProcessOutgoingMsgs.objLock)
                        {
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex, ProcessOutgoingMsgs.MsgType.led, 0, value ? 1 : 0);
                            ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                        }
                    }
                }
            }
            else
            {
                // Only cameras on LiveInput columns can light the LED; for a camera on any other
                // column type the LED is sent 0.
                var value = camera.Column.Type == ColumnType.LiveInput ? camera.AutoFocus :  false ;
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex, ProcessOutgoingMsgs.MsgType.led, 0, value ? 1 : 0);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                }
            }
         
        }

        /// <summary>
        /// Same rules as SetFlexSurfaceCameraFocus, but for LED 1, using the "ptzs_set_auto_iris"
        /// state or the camera's AutoIris.
        /// </summary>
        internal override void SetFlexSurfaceCameraIris(Components.UI.PTZ.Models.Camera camera = null)
        {
            if (camera == null)
            {
                if (TheShortCut.GetState("ptzs_delegate") is string)
                {
                    if (TheShortCut.GetState("ptzs_set_auto_iris") is bool value)
                    {
                        lock (ProcessOutgoingMsgs.objLock)
                        {
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex, ProcessOutgoingMsgs.MsgType.led, 1, value ? 1 : 0);
                            ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                        }
                    }
                }
            }
            else
            {
                var value = camera.Column.Type == ColumnType.LiveInput ? camera.AutoIris : false;
                lock (ProcessOutgoingMsgs.objLock)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex, ProcessOutgoingMsgs.MsgType.led, 1, value ? 1 : 0);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                }
            }
        }

        /// <summary>
        /// Sets the "osd" button from the select value. A string matching "osd" via
        /// EqualsIgnoreCase lights it and switches to Layer layout mode. Any other string unlights
        /// it and returns to Default after 155 ms, so the recolour at the end runs before the
        /// layout changes. A non-string Value unlights it and returns to Default at once.
        /// </summary>
        void OnSelectOSDChanged(object o, FeedbackEventArgs fea)
        {
            //If not in Default or Layer Mode, ignore the change and simply update lighting the OSD button if already not OSD on
            if (TheFlex.SurfaceMode == SurfaceModes.Default ||
                TheFlex.SurfaceMode == SurfaceModes.Layer)
            {
                ButtonCS btn = TheFlex.SurfaceCntrlLoader.GetBtnCS("osd");
                if (btn != null)
                {
                    if (fea.Value is string value)
                    {
                        btn.IsToggled = (value.EqualsIgnoreCase("osd")) ? true : false;

                        if (btn.IsToggled)
                        {
                            _nxGenCS.SetLayoutMode(SurfaceModes.Layer);
                        }
                        else
                        {
                            Task.Delay(155).ContinueWith(_ =>
                            {
                                _nxGenCS.SetLayoutMode(SurfaceModes.Default);
                            });
                        }
                    }
                    else
                    {
                        btn.IsToggled = false;
                        _nxGenCS.SetLayoutMode(SurfaceModes.Default);
                    }
                    _nxGenCS.BtnColourScheme.UpdateButtonColour("osd");
                }
            }
        }

        /// <summary>
        /// Record light follows an int Value, where 1 means lit and any other int means unlit.
        /// Non-int values, an empty button list or a missing "rec" button leave it unchanged.
        /// Nothing is flushed here.
        /// </summary>
        void OnRecordToggledChanged(object o, FeedbackEventArgs fea)
        {
            if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
            {
                if (fea.Value is int value)
                {
                    ButtonCS recBtn = TheFlex.SurfaceCntrlLoader.GetBtnCS("rec");
                    if (recBtn != null)
                    {
                        recBtn.IsToggled = value == 1 ? true : false;
                        _nxGenCS.BtnColourScheme.UpdateButtonColour("rec");
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as the record handler, for the "stream" button.
        /// </summary>
        void OnStreamingToggledChanged(object o, FeedbackEventArgs fea)
        {
            if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
            {
                ButtonCS streamBtn = TheFlex.SurfaceCntrlLoader.GetBtnCS("stream");
                if (streamBtn != null)
                {
                    if (fea.Value is int value)
                    {
                        streamBtn.IsToggled = value == 1 ? true : false;
                        _nxGenCS.BtnColourScheme.UpdateButtonColour("stream");
                    }
                }
            }
        }

        void OnJoyStickDelegateFlagsChanged(object o, FeedbackEventArgs fea)
        {
            if (fea.Value is long delegateValue)
            {
                var zsd = delegateValue.AreFlagsValid<JoystickMode.JoystickRockerDelegates>();
            }
        }

        void OnJoyStickDelegateFlagChanged(object o, FeedbackEventArgs fea)
        {
        }

        #region Take

        /// <summary>
        /// Flashes the take light when the active channel's take shortcut fires. The channel is the
        /// first non-None Stripe flag set in StripeMode, in EnumToList order. If no flag is set,
        /// channelname stays empty and StartsWith("") is true for every name, so no take is
        /// filtered out.
        /// </summary>
        void OnShortcutTake(object sender, ShortcutEventArgs e)
        {
            ButtonCS btnTake;
            string channelname = string.Empty;
            foreach (var stripe in ControlsHelper.EnumToList<Stripe>())
            {
                if ((stripe != Stripe.None) && (TheFlex.StripeMode.HasFlag(stripe)))
                {
                    channelname = stripe.ToString();
                    break;
                }
            }
            // Take shortcuts of other stripes are ignored, since their names do not start with the
            // active channel.
            if (e.ShortcutName.StartsWith(channelname))

            {
                btnTake = TheFlex.SurfaceCntrlLoader.GetBtnCS("take");
                if (btnTake != null)
                {
                    // The physical press state is read before PerformTake sets IsBtnPressed, so
                    // the code can tell whether the operator is holding the button.
                    bool isSel = btnTake.IsBtnPressed;
                    PerformTake(btnTake);
                    // If the button was not held, the light is switched off after 155 ms to give a
                    // short flash. If it was held, the release reported through
                    // _nXgENcs_ButtonPressedChanged1 switches it off instead.
                    if (!isSel)
                    {
                        Task.Delay(155).ContinueWith(_ =>
                        {
                            PerformTake(btnTake, false);
                        });
                    }
                }
            }

        }

        /// <summary>
        /// Sets the take button's pressed flag and sends the take colour. Calls from the delayed
        /// continuation and from event handlers are serialised by objLock.
        /// </summary>
        void PerformTake(ButtonCS btn, bool IsOn = true)
        {
            btn.IsBtnPressed = IsOn;

            lock (ProcessOutgoingMsgs.objLock)
            {
                _nxGenCS.BtnColourScheme.UpdateTake();
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
            }
        }
        #endregion Take

        /// <summary>
        /// Reached for any of the three T-bar names stored by InitStateUIChanges; the event's name
        /// and value are not used, and a flush follows under the lock.
        /// </summary>
        void OnShortcutTBarValuesChanged(object o, FeedbackEventArgs fea)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                UpdateTBarValue();
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
            }
        }

        /// <summary>
        /// Completes the held-take case of OnShortcutTake: when the surface reports the "take"
        /// button as released, its light is switched off. Other buttons are ignored.
        /// </summary>
        void _nXgENcs_ButtonPressedChanged1(object sender, EventArgs<ButtonCS> e)
        {
            var btn = e.ItemChanged;
            var index = btn.Index;
            var hwmode = btn.HWMode;
            if (btn != null)
            {
                var button = btn;
                if (button.Name.FastEquals("take") && button.IsBtnPressed == false)
                {
                    PerformTake(button, false);
                }
            }
        }

        /// <summary>
        /// Auto light follows a bool Value for the active channel's auto state only. Names from
        /// other stripes, non-bool values or a missing "auto" button leave it unchanged.
        /// </summary>
        void OnMaMesAutoCHanged(object o, FeedbackEventArgs fea)
        {
            string channelname = string.Empty;
            foreach (var stripe in ControlsHelper.EnumToList<Stripe>())
            {
                if ((stripe != Stripe.None) && (TheFlex.StripeMode.HasFlag(stripe)))
                {
                    channelname = stripe.ToString();
                    break;
                }
            }
            // Same first-set-flag prefix filter as OnShortcutTake, so an empty channelname lets
            // every name through.
            if (fea.ShortcutName.StartsWith(channelname))
            {
                if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
                {
                    ButtonCS autoBtn = TheFlex.SurfaceCntrlLoader.GetBtnCS("auto");
                    if (autoBtn != null)
                    {
                        if (fea.Value is bool value)
                        {
                            autoBtn.IsToggled = value;
                            lock (ProcessOutgoingMsgs.objLock)
                            {
                                _nxGenCS.BtnColourScheme.UpdateAuto();
                                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a changed transition-delegate string only in Default surface mode, and only when
        /// it belongs to the current stripe.
        /// </summary>
        void OnMaMesDelegateCHanged(object o, FeedbackEventArgs fea)
        {
            if (_nxGenCS.SurfaceMode == SurfaceModes.Default)
            {
                var delegates = (string)fea.Value;
                // The current stripe is the first flag that DeconstructFlagsV yields from
                // StripeMode.
                var currentStripe = ControlsHelper.DeconstructFlagsV<Stripe>(TheFlex.StripeMode).First().ToString();
                // The owning stripe is the text before the first '_' of the segment before the
                // first '|'. A value beginning "v2_dsk1" yields "v2" and is applied only when the
                // current stripe is v2. The comparison is ordinal and case-sensitive.
                var cine = delegates.Split('|')[0].Split('_')[0];
                if (string.Equals(currentStripe, cine))
                {
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        UpdateTransitionDelegates(delegates);
                        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the long-pressed trans lights when the active model's pane configuration
        /// changes, but only while the surface is in Trans mode.
        /// </summary>
        void SwitcherPaneConfigurationModeChanged(object sender, EventArgs e)
        {
            if (_nxGenCS.SurfaceMode == SurfaceModes.Trans)
            {
                TheFlex.BtnColourScheme.ProcessLongPressedTrans();
            }
        }

        /// <summary>
        /// Same Trans-mode redraw, triggered by the background, mix effect and dsk1 to dsk4 select
        /// index states of the active channel.
        /// </summary>
        void OnBckgKeyerTransOverlayBinChanged(object o, FeedbackEventArgs fea)
        {
            if (_nxGenCS.SurfaceMode == SurfaceModes.Trans)
            {
                TheFlex.BtnColourScheme.ProcessLongPressedTrans();
            }
        }

        /// <summary>
        /// Value is cast to bool; UpdateFTB then filters by the active channel, and this handler
        /// flushes the result under the lock.
        /// </summary>
        void OnMaMesFTBCHanged(object o, FeedbackEventArgs fea)
        {
            bool FTBing = (bool)fea.Value;
            lock (ProcessOutgoingMsgs.objLock)
            {
                UpdateFTB(fea.ShortcutName, FTBing);
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
            }
        }

        /// <summary>
        /// Any of the five media-player states of any column refreshes all media buttons for the
        /// column currently delegated, not only the one that changed.
        /// </summary>
        void OnMediaPlayerCHanged(object o, FeedbackEventArgs fea)
        {
            SetDDRMediaButtons();
        }

        /// <summary>
        /// On entering Default mode, redraws the switcher rows, the dsk key delegate, the
        /// transition delegates and the media buttons, and flushes them in one batch. It then
        /// reports "false" if the previous visit was SelectCam. Each entry into SelectCam reports
        /// "true". Other modes do nothing here.
        /// </summary>
        void _nxGenCS_SurfaceModeChanged(object sender, EventArgs e)
        {
            if (TheFlex.SurfaceMode == SurfaceModes.Default)
            {
                lock (ProcessOutgoingMsgs.objLock)
                {
                    UpdateCSByStripe();
                    _nxGenCS.ShowCurrentStripeDskKeyDelegate();
                    UpdateTransitionDelegates();

                    SetDDRMediaButtons();

                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
                }

                // The flag makes the "false" report happen only after a SelectCam visit, not on
                // every return to Default.
                if (_selectedInput)
                {
                    _selectedInput = false;
                    TheShortCut.TriggerShortcut("cs_ptz_sel_changed", "false");
                }
            }
            else if(TheFlex.SurfaceMode == SurfaceModes.SelectCam)
            {
                _selectedInput = true;
                TheShortCut.TriggerShortcut("cs_ptz_sel_changed", "true");
            }
        }

        /// <summary>
        /// Rebuilds the per-stripe handlers after a stripe change. In Default mode this is skipped
        /// while bLoadedAllSwitcherPresetSpecial is set, while in Stripe mode it always happens.
        /// </summary>
        void _nxGenCS_StripeModeChanged(object sender, EventArgs e)
        {
            if ((TheFlex.SurfaceMode == SurfaceModes.Default) && (!Components.UI.Switcher.Switcher.bLoadedAllSwitcherPresetSpecial))
            {
                InitStateUIChanges();
            }
            else if (TheFlex.SurfaceMode == SurfaceModes.Stripe)
            {
                InitStateUIChanges();
            }
        }

        /// <summary>
        /// Lights the background, dsk1 and dsk2 delegate buttons and keeps
        /// FlexCSTransitionDelegates in step with them. The channel is chosen in a fixed priority:
        /// main, v1 to v8, previz, else empty. For "v1_dsk3" with channel v1, the background flag
        /// is cleared, the dsk1 button is lit with dsk1 cleared and dsk3 set, the dsk2 button is
        /// unlit with dsk2 and dsk4 cleared, and fade is then evaluated for "v1_dsk3".
        /// </summary>
        public override void UpdateTransitionDelegates(string ReturnedDelegates = "")
        {
            var channelname = TheFlex.StripeMode.HasFlag(Stripe.main) ? "main" : 
                              TheFlex.StripeMode.HasFlag(Stripe.v1) ? "v1" :
                              TheFlex.StripeMode.HasFlag(Stripe.v2) ? "v2" :
                              TheFlex.StripeMode.HasFlag(Stripe.v3) ? "v3" :
                              TheFlex.StripeMode.HasFlag(Stripe.v4) ? "v4" :
                              TheFlex.StripeMode.HasFlag(Stripe.v5) ? "v5" :
                              TheFlex.StripeMode.HasFlag(Stripe.v6) ? "v6" :
                              TheFlex.StripeMode.HasFlag(Stripe.v7) ? "v7" :
                              TheFlex.StripeMode.HasFlag(Stripe.v8) ? "v8" :
                              TheFlex.StripeMode.HasFlag(Stripe.previz) ? "previz" :
                              string.Empty;

            // With no argument, the stored "<channel>_delegate" state is used; a state that is not
            // a string leaves ReturnedDelegates null and nothing is updated.
            if (string.IsNullOrEmpty(ReturnedDelegates))
            {
                StringBuilder transdelegates = new StringBuilder(channelname).Append("_delegate");
                ReturnedDelegates = TheShortCut.GetState(transdelegates.ToString()) as string;
            }

            if (!string.IsNullOrEmpty(ReturnedDelegates))
            {
                // Delegate strings for another channel are ignored. With an empty channelname
                // every string passes, because StartsWith("") is true.
                if (ReturnedDelegates.StartsWith(channelname))
                {
                     if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
                     {
                         // TbarLeds can be null here, unlike in InitStateUIChanges, which assigns
                         // to it without a check.
                         if (TheFlex.TbarLeds != null)
                         {
                             TheFlex.TbarLeds.TransDelegate = ReturnedDelegates;
                         }
                         // Each flag is set or cleared only when its button exists, so if the
                         // "background" button is missing, the background flag keeps its old
                         // value.
                         ButtonCS backBtn = TheFlex.SurfaceCntrlLoader.GetBtnCS("background");
                         if (backBtn != null)
                         {
                             backBtn.IsToggled = ReturnedDelegates.Contains("background") ? true : false;
                             if (backBtn.IsToggled)
                             {
                                 _nxGenCS.FlexCSTransitionDelegates |= TransitionDelegates.background;
                             }
                             else
                             {
                                 _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.background;
                             }
                         }
                         ButtonCS dsk1Btn = TheFlex.SurfaceCntrlLoader.GetBtnCS("dsk1");
                         // One surface button represents both dsk1 and dsk3; it is lit when either
                         // appears, while each flag follows its own name.
                         if (dsk1Btn != null)
                         {
                             if (ReturnedDelegates.Contains("dsk1") || ReturnedDelegates.Contains("dsk3"))
                             {
                                 dsk1Btn.IsToggled = true;
                                 if (ReturnedDelegates.Contains("dsk1"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates |= TransitionDelegates.dsk1;
                                 }
                                 else
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk1;
                                 }
                                 if (ReturnedDelegates.Contains("dsk3"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates |= TransitionDelegates.dsk3;
                                 }
                                 else
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk3;
                                 }
                             }
                             else
                             {
                                 dsk1Btn.IsToggled = false;
                                 if(!ReturnedDelegates.Contains("dsk1"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk1;
                                 }
                                 if (!ReturnedDelegates.Contains("dsk3"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk3;
                                 }
                             }
                         }
                         ButtonCS dsk2Btn = TheFlex.SurfaceCntrlLoader.GetBtnCS("dsk2");
                         // Same paired rule for dsk2 and dsk4 on the "dsk2" button.
                         if (dsk2Btn != null)
                         {

                             if (ReturnedDelegates.Contains("dsk2") || ReturnedDelegates.Contains("dsk4"))
                             {
                                 dsk2Btn.IsToggled = true;
                                 if (ReturnedDelegates.Contains("dsk2"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates |= TransitionDelegates.dsk2;
                                 }
                                 else
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk2;
                                 }
                                 if (ReturnedDelegates.Contains("dsk4"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates |= TransitionDelegates.dsk4;
                                 }
                                 else
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk4;
                                 }
                             }
                             else
                             {
                                 dsk2Btn.IsToggled = false;
                                 if (!ReturnedDelegates.Contains("dsk2"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk2;
                                 }
                                 if (!ReturnedDelegates.Contains("dsk4"))
                                 {
                                     _nxGenCS.FlexCSTransitionDelegates &= ~TransitionDelegates.dsk4;
                                 }
                             }
                         }
                         // Only the highest-priority set flag is passed to OnSelectFadeChanged, in
                         // the order background, dsk1, dsk2, dsk3, dsk4. It is given a name
                         // without a Value, so the fade and trans buttons are derived from the
                         // switcher model's effect name.
                         if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.background))
                         {
                             OnSelectFadeChanged(this, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = $"{channelname}_background" });
                         }
                         else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk1))
                         {
                             OnSelectFadeChanged(this, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = $"{channelname}_dsk1" });
                         }
                         else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk2))
                         {
                             OnSelectFadeChanged(this, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = $"{channelname}_dsk2" });
                         }
                         else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk3))
                         {
                             OnSelectFadeChanged(this, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = $"{channelname}_dsk3" });
                         }
                         else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk4))
                         {
                             OnSelectFadeChanged(this, new Components.UI.Shortcuts.FeedbackEventArgs { ShortcutName = $"{channelname}_dsk4" });
                         }

                        // Recolouring uses the delegate string, not the flags. Callers flush
                        // afterwards.
                        _nxGenCS.BtnColourScheme.UpdateTransDelegates(ReturnedDelegates);
                    }
                }
            }
        }

        void UpdateTBarValue(string delegates = "")
        {
        }

        /// <summary>
        /// Sets the fade-to-black button's toggle and blink together for names that start with the
        /// active channel, using the same channel priority as UpdateTransitionDelegates. It does
        /// not flush; both callers in this class flush after it.
        /// </summary>
        public override void UpdateFTB(string shortcutName, bool FTBing)
        {
            var channelname = TheFlex.StripeMode.HasFlag(Stripe.main) ? "main" :
                               TheFlex.StripeMode.HasFlag(Stripe.v1) ? "v1" :
                               TheFlex.StripeMode.HasFlag(Stripe.v2) ? "v2" :
                               TheFlex.StripeMode.HasFlag(Stripe.v3) ? "v3" :
                               TheFlex.StripeMode.HasFlag(Stripe.v4) ? "v4" :
                               TheFlex.StripeMode.HasFlag(Stripe.v5) ? "v5" :
                               TheFlex.StripeMode.HasFlag(Stripe.v6) ? "v6" :
                               TheFlex.StripeMode.HasFlag(Stripe.v7) ? "v7" :
                               TheFlex.StripeMode.HasFlag(Stripe.v8) ? "v8" :
                               _nxGenCS.StripeMode.HasFlag(Stripe.previz) ? "previz" :
                               string.Empty;
            if (!string.IsNullOrEmpty(shortcutName))
            {
                if (shortcutName.StartsWith(channelname))
                {
                    if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
                    {
                        ButtonCS ftbBtn = TheFlex.SurfaceCntrlLoader.GetBtnCS("ftb");
                        if (ftbBtn != null)
                        {
                            ftbBtn.IsToggled = ftbBtn.ShouldBlink = FTBing;
                            _nxGenCS.BtnColourScheme.UpdateFTB();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Turns a batch of (source, kind, column index) changes into lit buttons. It returns early
        /// unless the surface is connected and has a config path set. The changes are sorted into
        /// program, preview and four dsk rows, and each row lights one column only when all its
        /// entries agree. For the main stripe it can also retarget the joystick from the preview
        /// row.
        /// </summary>
        void ProcessSourceChanged(List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)> FilteredActiveChangedSources)
        {
            if (TheFlex.IsConnected)
            {
                if (!TheFlex.HasTCFlexSetConfigPath)
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // A null or empty batch changes nothing.
            if ((FilteredActiveChangedSources == null) || (FilteredActiveChangedSources.Count == 0)) return;
            var FlexCSProgramRow = new List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)>();
            var FlexCSPreviewRow = new List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)>();
            var Dsk1Key1Row = new List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)>();
            var Dsk2Key2Row = new List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)>();
            var Dsk3Key3Row = new List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)>();
            var Dsk4Key4Row = new List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)>();
            foreach (var src_val in FilteredActiveChangedSources)
            {
                // Super source and both mix-effect program sources share one program row on the
                // surface; their preview sources share one preview row.
                if ((src_val.src == eSwitcherSources.SuperSource_Source) || (src_val.src == eSwitcherSources.MixEffect1_Source) ||
                    (src_val.src == eSwitcherSources.MixEffect2_Source))
                {
                    FlexCSProgramRow.Add(src_val);
                }
                else if ((src_val.src == eSwitcherSources.SuperSource_PreviewSource) || (src_val.src == eSwitcherSources.MixEffect1_PreviewSource) ||
                    (src_val.src == eSwitcherSources.MixEffect2_PreviewSource))
                {
                    FlexCSPreviewRow.Add(src_val);
                }
                else if (src_val.src == eSwitcherSources.Dsk1_Key1Line)
                {
                    Dsk1Key1Row.Add(src_val);
                }
                else if (src_val.src == eSwitcherSources.Dsk2_Key2Line)
                {
                    Dsk2Key2Row.Add(src_val);
                }
                else if (src_val.src == eSwitcherSources.Dsk3_Key3Line)
                {
                    Dsk3Key3Row.Add(src_val);
                }
                else if (src_val.src == eSwitcherSources.Dsk4_Key4Line)
                {
                    Dsk4Key4Row.Add(src_val);
                }
            }

            if (FlexCSProgramRow.Count != 0)
            {
                // If every program entry names the same column, that column is selected; mixed
                // columns pass dummyColIndex instead. For example, column 3 and column 3 select 3,
                // while column 3 and column 5 pass dummyColIndex.
                bool AllSameSrc = FlexCSProgramRow.TrueForAll(src => src.columnindex == FlexCSProgramRow.First().columnindex);
                SelectCSButton(IButtonMappings.FlexCSRowType.prgrow, AllSameSrc ? FlexCSProgramRow.First().columnindex : dummyColIndex);
            }
            if (FlexCSPreviewRow.Count != 0)
            {
                bool AllSameSrc = FlexCSPreviewRow.TrueForAll(src => src.columnindex == FlexCSPreviewRow.First().columnindex);
                SelectCSButton(IButtonMappings.FlexCSRowType.prvrow, AllSameSrc ? FlexCSPreviewRow.First().columnindex : dummyColIndex);
            }
            // The surface has a single dsk row. Only the dsk lines enabled for the first active
            // stripe in TheStripeToDskKeyMapping contribute to it.
            if ((_nxGenCS.TheStripeToDskKeyMapping != null) && (_nxGenCS.TheStripeToDskKeyMapping.Count != 0))
            {
                IEnumerable<(Stripe stripe, SwitcherViewModel SwitModel)> ActiveSwitcherModels = TheFlex.GetActiveSwitcherModel();
                if (ActiveSwitcherModels != null)
                {
                    if ((ActiveSwitcherModels != null) && (ActiveSwitcherModels.Count() != 0))
                    {
                        (Stripe stripe, SwitcherViewModel SwitModel) = ActiveSwitcherModels.First();
                        List<int> listOfColIndPerDsk = new List<int>();
                        if ((Dsk1Key1Row.Count != 0) && (_nxGenCS.TheStripeToDskKeyMapping[stripe].HasFlag(DskKeyRowDelegate.dsk1)))
                        {
                            // Each enabled dsk line first reduces to one column or dummyColIndex,
                            // and the row then lights only if all enabled lines agree. For
                            // example, dsk1 at 4 and dsk2 at 4 give 4, while dsk1 at 4 and dsk2 at
                            // 6 give dummyColIndex.
                            listOfColIndPerDsk.Add(Dsk1Key1Row.TrueForAll(src => src.columnindex == Dsk1Key1Row.First().columnindex) ?
                                                        Dsk1Key1Row.First().columnindex : dummyColIndex);
                        }
                        if ((Dsk2Key2Row.Count != 0) && (_nxGenCS.TheStripeToDskKeyMapping[stripe].HasFlag(DskKeyRowDelegate.dsk2)))
                        {
                            listOfColIndPerDsk.Add(Dsk2Key2Row.TrueForAll(src => src.columnindex == Dsk2Key2Row.First().columnindex) ?
                                                        Dsk2Key2Row.First().columnindex : dummyColIndex);
                        }
                        if ((Dsk3Key3Row.Count != 0) && (_nxGenCS.TheStripeToDskKeyMapping[stripe].HasFlag(DskKeyRowDelegate.dsk3)))
                        {
                            listOfColIndPerDsk.Add(Dsk3Key3Row.TrueForAll(src => src.columnindex == Dsk3Key3Row.First().columnindex) ?
                                                        Dsk3Key3Row.First().columnindex : dummyColIndex);
                        }
                        if ((Dsk4Key4Row.Count != 0) && (_nxGenCS.TheStripeToDskKeyMapping[stripe].HasFlag(DskKeyRowDelegate.dsk4)))
                        {
                            listOfColIndPerDsk.Add(Dsk4Key4Row.TrueForAll(src => src.columnindex == Dsk4Key4Row.First().columnindex) ?
                                                        Dsk4Key4Row.First().columnindex : dummyColIndex);
                        }
                        if (listOfColIndPerDsk.Count != 0)
                        {
                            bool AllSameSrc = listOfColIndPerDsk.TrueForAll(x => x.Equals(listOfColIndPerDsk.First()));

                            SelectCSButton(IButtonMappings.FlexCSRowType.dskrow, AllSameSrc ? listOfColIndPerDsk.First() : dummyColIndex);
                        }
                    }
                }
            }


            // Joystick retargeting applies only while the main stripe is active, the surface is in
            // Default mode and follow-preview is on, and only for the preview entry whose source
            // is AuxOutput_2.
            if (TheFlex.StripeMode.HasFlag(Stripe.main))
            {
                if ((FlexCSPreviewRow.Any(prv => prv.eASS == eAllSwitcherSources.AuxOutput_2)) && 
                    (TheFlex.SurfaceMode == SurfaceModes.Default) && (_nxGenCS.IsFollowPreview))
                {
                    Column selCol = ColumnList.GetColumnList().GetColumnByColumnIndex(FlexCSPreviewRow.Find(prv => prv.eASS == eAllSwitcherSources.AuxOutput_2).columnindex);
                    if (selCol != null)
                    {
                        if ((selCol != null) && (selCol.Type == ColumnType.Media))
                        {
                            // A Media column becomes the joystick source only if some switcher
                            // model's incoming simulated input column is that same column; any
                            // other column type is used directly.
                            if (Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(model => selCol == model.TheSwitcherPaneData.IncSimInpData.TheeColumn) != null)
                            {
                                _nxGenCS.TheJoyRockerShortcutGenerator.SetSource(selCol.Id);
                            }
                        }
                        else
                        {
                            _nxGenCS.TheJoyRockerShortcutGenerator.SetSource(selCol.Id);
                        }
                    }
                    // Focus and iris LEDs are refreshed from the preview-row changes after any
                    // retargeting.
                    SetCameraFocusAndIris(FlexCSPreviewRow);
                }
            }
        }

        /// <summary>
        /// Lights the buttons mapped to a column in one row type, limited to the active bank.
        /// AltBankMode is used unless it is BankNone, in which case BankMode is used. When no
        /// mapped button belongs to that bank, the whole row is deselected. The row is then
        /// recoloured in every case.
        /// </summary>
        void SelectCSButton(IButtonMappings.FlexCSRowType rowtype, int IncColumnIndex)
        {
            var btnCSColSel = TheFlex.SwitcherRowMappings.GetButtonCSbyColumnIndex(rowtype, IncColumnIndex);
            var tempBank = (_nxGenCS.AltBankMode == NxGenCS.Bank.BankNone ? _nxGenCS.BankMode : _nxGenCS.AltBankMode);
            if (btnCSColSel.Any(selectedBtn => tempBank == selectedBtn.bank))
            {
                if (TheFlex.SelectAndDeSelectSwitcherButtons(
            btnCSColSel.Where(btns => (btns.bank == tempBank)).Select(b => b.btn).ToList()))
                {
                    //sends colour values later
                }
            }
            else
            {
                _nxGenCS.DeSelectAllSwitcherButtonsInRow(rowtype);
            }

            if (rowtype == IButtonMappings.FlexCSRowType.prgrow)
            {
                TheFlex.BtnColourScheme.UpdatePrgRowForStripe();
            }
            if (rowtype == IButtonMappings.FlexCSRowType.prvrow)
            {
                TheFlex.BtnColourScheme.UpdatePrvRowForStripe();
            }
            if (rowtype == IButtonMappings.FlexCSRowType.dskrow)
            {
                TheFlex.BtnColourScheme.UpdateDskRowForStripe();
            }
        }

        /// <summary>
        /// GetCameraByColumn can yield no camera. In that case the focus and iris LEDs fall back to
        /// the "ptzs_set_auto_focus" and "ptzs_set_auto_iris" states.
        /// </summary>
        public override void SetCameraFocusAndIris(Column col)
        {
            var camera = GetCameraByColumn(col);
            SetFlexSurfaceCameraFocus(camera);
            SetFlexSurfaceCameraIris(camera);
        }

        /// <summary>
        /// Rebuilds the program, preview and dsk rows from the current sources of every active
        /// stripe, optionally blanking the rows first. It selects which sources count from the
        /// stripe's SourcesCount and layer mode, then passes them to ProcessSourceChanged. Nothing
        /// is gathered when AllSwitcherSources or LayerModePerStripe is null.
        /// </summary>
        public override void UpdateCSByStripe(bool BlankOutDskPrgPrvRows = true)
        {
            if (AllSwitcherSources == null) return;
            if (BlankOutDskPrgPrvRows)
            {
                _nxGenCS.BtnColourScheme.UnToggleAllDskPrgPrvRowsStates();
            }

            var SwitchersToProcess = new List<(eAllSwitcherSources eASS, eSwitcherSources src, int columnindex)>();

            foreach ((Stripe stripe, SwitcherViewModel SwitModel) switcherViewModel in TheFlex.GetActiveSwitcherModel())
            {
                // LayerAndKeySourcesPerMEs holds, per stripe, pairs of a switcher source and the
                // kind of input it feeds.
                foreach (var HashPerMe in Components.UI.Switcher.ProcessSourceChanges.LayerAndKeySourcesPerMEs[switcherViewModel.stripe])
                {
                    if (_nxGenCS.LayerModePerStripe != null)
                    {
                        // Dsk key lines are always included, whatever the layer mode.
                        if ((HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.Dsk1_Key1Line) ||
                        (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.Dsk2_Key2Line) ||
                        (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.Dsk3_Key3Line) ||
                        (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.Dsk4_Key4Line)
                        )
                        {
                            if (AllSwitcherSources.TryGetValue(HashPerMe.Item1, out var ind))
                                SwitchersToProcess.Add((HashPerMe.Item1, HashPerMe.Item2, ind));

                        }
                        else if (switcherViewModel.SwitModel.TheSwitcherPaneData.SourcesCount == 2)
                        {
                            if (((_nxGenCS.LayerModePerStripe[switcherViewModel.stripe] == NxGenCS.Layers.ab)) && ((HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect1_Source) ||
                            (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect1_PreviewSource) ||
                            (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.SuperSource_Source) ||
                            (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.SuperSource_PreviewSource))
                            )

                            {
                                if (AllSwitcherSources.TryGetValue(HashPerMe.Item1, out var ind))
                                    SwitchersToProcess.Add((HashPerMe.Item1, HashPerMe.Item2, ind));
                            }
                        }
                        else if (switcherViewModel.SwitModel.TheSwitcherPaneData.SourcesCount == 3)
                        {
                            if ((_nxGenCS.LayerModePerStripe[switcherViewModel.stripe] == NxGenCS.Layers.ab) && ((HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect1_Source) ||
                           (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect1_PreviewSource)))
                            {
                                if (AllSwitcherSources.TryGetValue(HashPerMe.Item1, out var ind))
                                    SwitchersToProcess.Add((HashPerMe.Item1, HashPerMe.Item2, ind));
                            }
                            else if ((_nxGenCS.LayerModePerStripe[switcherViewModel.stripe] == NxGenCS.Layers.c) && ((HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect2_Source)))
                            {
                                if (AllSwitcherSources.TryGetValue(HashPerMe.Item1, out var ind))
                                    SwitchersToProcess.Add((HashPerMe.Item1, HashPerMe.Item2, ind));
                            }
                        }
                        else if (switcherViewModel.SwitModel.TheSwitcherPaneData.SourcesCount == 4)
                        {
                            if ((_nxGenCS.LayerModePerStripe[switcherViewModel.stripe] == NxGenCS.Layers.ab) && ((HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect1_Source) ||
                           (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect1_PreviewSource)))
                            {
                                if (AllSwitcherSources.TryGetValue(HashPerMe.Item1, out var ind))
                                    SwitchersToProcess.Add((HashPerMe.Item1, HashPerMe.Item2, ind));
                            }
                            else if ((_nxGenCS.LayerModePerStripe[switcherViewModel.stripe] == NxGenCS.Layers.cd) && ((HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect2_Source) ||
                              (HashPerMe.Item2 == Components.UI.Switcher.eSwitcherSources.MixEffect2_PreviewSource)))
                            {
                                if (AllSwitcherSources.TryGetValue(HashPerMe.Item1, out var ind))
                                    SwitchersToProcess.Add((HashPerMe.Item1, HashPerMe.Item2, ind));
                            }
                        }
                    }
                }
            }

            // ProcessSourceChanged is called only when at least one source was gathered.
            if (SwitchersToProcess.Count != 0)
            {
                ProcessSourceChanged(SwitchersToProcess);
            }
        }

        /// <summary>
        /// Reports whether the delegated media column's current preset loops, and that preset's
        /// position in Presets. The column is picked by testing flags in the order ddr1, ddr2,
        /// ddr3, ddr4, sound. With no matching panel or model it returns false and a PresetIndex of
        /// -1.
        /// </summary>
        public override bool GetDDRLoop(out int PresetIndex)
        {
            bool value = false;
            Column ddrColumn = null;
            if (_nxGenCS.TheDDrDelegate.HasFlag(DDRDelegates.ddr1))
            {
                ddrColumn = _nxGenCS.DDRColumnByDelegates[DDRDelegates.ddr1];
            }
            else if (_nxGenCS.TheDDrDelegate.HasFlag(DDRDelegates.ddr2))
            {
                ddrColumn = _nxGenCS.DDRColumnByDelegates[DDRDelegates.ddr2];
            }
            else if (_nxGenCS.TheDDrDelegate.HasFlag(DDRDelegates.ddr3))
            {
                ddrColumn = _nxGenCS.DDRColumnByDelegates[DDRDelegates.ddr3];
            }
            else if (_nxGenCS.TheDDrDelegate.HasFlag(DDRDelegates.ddr4))
            {
                ddrColumn = _nxGenCS.DDRColumnByDelegates[DDRDelegates.ddr4];
            }
            else if (_nxGenCS.TheDDrDelegate.HasFlag(DDRDelegates.sound))
            {
                ddrColumn = _nxGenCS.DDRColumnByDelegates[DDRDelegates.sound];
            }

            // Panels are matched by SwitIndex equal to the column's ColumnIndex.
            var ddrPanel = TheTCHDLive.LowerTabsPane.DdrList.Find(ddrToFind => ddrToFind.SwitIndex == ddrColumn.ColumnIndex);
            if (ddrPanel != null && ddrPanel.Ddr.Model != null)
            {
                value = ddrPanel.Ddr.Model.CurrentPreset.LoopEnabled;
                PresetIndex = ddrPanel.Ddr.Model.Presets.IndexOf(ddrPanel.Ddr.Model.CurrentPreset);
            }
            else
            {
                PresetIndex = -1;
            }
            return value;
        }

        /// <summary>
        /// Sets the autoplay, play, fwd, rwd and stop lights from the bool states named "&lt;short
        /// name&gt;_autoplay_mode_toggle", "_play", "_forward", "_back" and "_stop". Any state that
        /// is not a bool unlights its button. It recolours but does not flush;
        /// _nxGenCS_SurfaceModeChanged flushes after calling it.
        /// </summary>
        internal void SetDDRMediaButtons()
        {
            // Unlike GetDDRLoop, the column is looked up with the whole TheDDrDelegate value as
            // the key rather than one flag at a time.
            var ddrPanel = TheTCHDLive?.LowerTabsPane?.DdrList.Find(ddrToFind => ddrToFind.SwitIndex == _nxGenCS.DDRColumnByDelegates[_nxGenCS.TheDDrDelegate].ColumnIndex);
            
            // Nothing is changed when the surface has no buttons loaded or no panel matches.
            if ((TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0) && (ddrPanel != null))
            {
                ButtonCS btnAutoPlay = TheFlex.SurfaceCntrlLoader.GetBtnCS("autoplay");
                if (btnAutoPlay != null)
                {
                    // Autoplay is also forced off when the panel's SwitIndex is 0 or below.
                    if(ddrPanel.SwitIndex > 0 && TheShortCut.GetState($"{ddrPanel.Ddr.ShortName.ToLower()}_autoplay_mode_toggle") is bool reptp)
                    {
                        btnAutoPlay.IsToggled = reptp;
                    }
                    else
                    {
                        btnAutoPlay.IsToggled = false;
                    }
                }
                ButtonCS btnPlay = TheFlex.SurfaceCntrlLoader.GetBtnCS("play");
                if (btnPlay != null)
                {
                    if (TheShortCut.GetState($"{ddrPanel.Ddr.ShortName.ToLower()}_play") is bool plays)
                    {
                        btnPlay.IsToggled = plays;
                    }
                    else
                    {
                        btnPlay.IsToggled = false;
                    }
                }
                ButtonCS btnFwd = TheFlex.SurfaceCntrlLoader.GetBtnCS("fwd");
                if (btnFwd != null)
                {
                    if (TheShortCut.GetState($"{ddrPanel.Ddr.ShortName.ToLower()}_forward") is bool fwds)
                    {
                        btnFwd.IsToggled = fwds;
                    }
                    else
                    {
                        btnFwd.IsToggled = false;
                    }
                }
                ButtonCS btnRewind = TheFlex.SurfaceCntrlLoader.GetBtnCS("rwd");
                if (btnRewind != null)
                {
                    if (TheShortCut.GetState($"{ddrPanel.Ddr.ShortName.ToLower()}_back") is bool rwds)
                    {
                        btnRewind.IsToggled = rwds;
                    }
                    else
                    {
                        btnRewind.IsToggled = false;
                    }
                }
                ButtonCS btnStop = TheFlex.SurfaceCntrlLoader.GetBtnCS("stop");
                if (btnStop != null)
                {
                    if (TheShortCut.GetState($"{ddrPanel.Ddr.ShortName.ToLower()}_stop") is bool stopped)
                    {
                        btnStop.IsToggled = stopped;
                    }
                    else
                    {
                        btnStop.IsToggled = false;
                    }
                }

                _nxGenCS.BtnColourScheme.UpdateMediaPlayer();
            }

        }

        private void UpdateAllStates(Dictionary<eAllSwitcherSources, int> SourceChanged)
        {
        }

        #region Source Changed Methods

        internal Column GetColumnIndexByEnum(eAllSwitcherSources eASS)
        {
            return ColumnList.GetColumnList().GetColumnByColumnIndex(AllSwitcherSources[eASS]);
        }

        #endregion Source Changed Methods

        /// <summary>
        /// Chooses the source the joystick controls, in priority order. First comes the joystick's
        /// selected column when select-input is on and select-cam is not set to main. Next, with
        /// follow-preview, comes that same column, seeded from the first switcher model's
        /// SourceBColumn when empty. Otherwise, for any stripe other than None or main, the column
        /// mapped to that stripe is used. If none applies, the outputs stay empty and null.
        /// </summary>
        public override void GetFollowPreviewSelectedInput(out string selected_source_is, out Column colSelected)
        {
            selected_source_is = string.Empty;
            colSelected = null;
            if (!_nxGenCS.IsSelectCamSetToMain && _nxGenCS.IsSelectInput)
            {
                selected_source_is = _nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn.Id;
                colSelected = _nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn;
            }
            else if (_nxGenCS.IsFollowPreview)
            {
                // The id may be null when no column has been selected yet, which triggers the
                // seeding below.
                selected_source_is = _nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn?.Id;
                if (string.IsNullOrEmpty(selected_source_is))
                {
                    var col = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.FirstOrDefault();
                    if (col != null)
                    {
                        TheFlex.TheJoyRockerShortcutGenerator.SetSource(col.TheSwitcherPaneData.OutSimInpData.SourceBColumn().Id);
                        selected_source_is = TheFlex.TheJoyRockerShortcutGenerator.SelectedColummn?.Id;
                    }
                }
                colSelected = _nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn ?? null;
            }
            else if (TheFlex.StripeMode != Stripe.None && TheFlex.StripeMode != Stripe.main)
            {
                // The first flag from DeconstructFlagsV picks the stripe whose column is returned.
                colSelected = Components.UI.Switcher.ProcessSourceChanges.ColumnPerStripe[TheFlex.StripeMode.DeconstructFlagsV<Stripe>().First()];
                selected_source_is = Components.UI.Switcher.ProcessSourceChanges.ColumnPerStripe[TheFlex.StripeMode.DeconstructFlagsV<Stripe>().First()].Id;
            }
        }

        /// <summary>
        /// Sets the fade button and keeps the trans button opposite, in both the lights and the
        /// shortcut states. The stored delegate segment (the part before '|') decides which effect
        /// is meant. For segment "main_dsk1" and name "main_dsk1_select_fade" with Value true,
        /// "main_dsk1_select_fade" becomes true and "main_dsk1_select_saved_nonfade_transition"
        /// becomes false.
        /// </summary>
        private void OnSelectFadeChanged(object o, EventArgs fea)
        {
            (Stripe stripe, SwitcherViewModel SwitModel) = _nxGenCS.GetActiveSwitcherModel().FirstOrDefault();
            if (stripe != Stripe.None)
            {
                string delegates = TheShortCut.GetState($"{stripe}_delegate") as string;
                if (delegates != null)
                {
                    var delegate_no_trans = delegates.Split("|")[0];
                    if (delegate_no_trans != null)
                    {
                        bool? IsToggled = null;
                        string shortName = string.Empty;
                        // Plain EventArgs leave IsToggled null, so nothing changes.
                        if (fea is FeedbackEventArgs fea_feedback)
                        {
                            shortName = fea_feedback.ShortcutName;

                            // An explicit Value is used only when the event's name contains the
                            // delegated effect (the part after the first '_'). A bool is taken as
                            // is, and a string is accepted when bool.TryParse reads it, which
                            // ignores case.
                            if (fea_feedback.ShortcutName.Contains(delegate_no_trans.Split("_")[1]))
                            {
                                if (fea_feedback.Value is bool selectFadeisOn)
                                {
                                    IsToggled = selectFadeisOn;
                                }
                                else if (fea_feedback.Value is string selectFadeisOnVal && bool.TryParse(selectFadeisOnVal, out bool isSelectFadeIsOn))
                                {
                                    IsToggled = isSelectFadeIsOn;
                                }
                            }
                            // Without a usable Value, the model's EffectName decides: fade is lit
                            // when it is "fade". Background is checked first, then dsk1 to dsk4,
                            // each read through InvokeIfNecessary, and the dsk number is used
                            // directly as the DSKs index.
                            if (IsToggled == null && delegate_no_trans.Contains("background"))
                            {
                                var bgkdModel = SwitModel.TheSwitcherPaneData.FXMIXModel.DskModel;
                                if (bgkdModel != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (bgkdModel.EffectName.FastEquals("fade", true)));
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk1"))
                            {
                                var dsk1Model = SwitModel.TheSwitcherPaneData?.DSKs[1];
                                if (dsk1Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk1Model.EffectName.FastEquals("fade", true)));
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk2"))
                            {
                                var dsk2Model = SwitModel.TheSwitcherPaneData?.DSKs[2];
                                if (dsk2Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk2Model.EffectName.FastEquals("fade", true)));
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk3"))
                            {
                                var dsk3Model = SwitModel.TheSwitcherPaneData?.DSKs[3];
                                if (dsk3Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk3Model.EffectName.FastEquals("fade", true)));
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk4"))
                            {
                                var dsk4Model = SwitModel.TheSwitcherPaneData?.DSKs[4];
                                if (dsk4Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk4Model.EffectName.FastEquals("fade", true)));
                                }
                            }
                        }
                        if (IsToggled != null)
                        {
                            var stripeName = stripe.ToString();

                            // Nothing is lit unless the name starts with the active stripe's name
                            // and the surface has buttons loaded.
                            if ((TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0) && shortName.StartsWith(stripeName))
                            {
                                ButtonCS btnFade = TheFlex.SurfaceCntrlLoader.GetBtnCS("fade");
                                if (btnFade != null)
                                {
                                    _nxGenCS.BtnColourScheme.ProcessSelectFade(btnFade, IsToggled);
                                    TheShortCut.SetState($"{delegate_no_trans}_select_fade", IsToggled.Value);

                                    // The opposite trans state is written only when it is a bool
                                    // that does not already hold the opposite value, which avoids
                                    // a redundant state change.
                                    var is_saved_trans = TheShortCut.GetState($"{delegate_no_trans}_select_saved_nonfade_transition");
                                    if (is_saved_trans is bool trans)
                                    {
                                        if (trans != !IsToggled.Value)
                                        {
                                            TheShortCut.SetState($"{delegate_no_trans}_select_saved_nonfade_transition", !IsToggled.Value, string.Empty, true);
                                        }
                                    }
                                    ButtonCS btnTrans = TheFlex.SurfaceCntrlLoader.GetBtnCS("trans");
                                    if (btnTrans != null)
                                    {
                                        _nxGenCS.BtnColourScheme.ProcessSelectTrans(btnTrans, !IsToggled);
                                    }
                                }
                                else
                                {
                                    ButtonsColorScheme.StartButtonValues.AddOrUpdate("fade", IsToggled.Value);   // these are the buttons that are setup at the start
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of OnSelectFadeChanged for the trans button. Without a usable Value, trans is lit
        /// when the model's effect is anything other than "fade". The select_fade state and the
        /// fade button are then forced to the opposite value.
        /// </summary>
        private void OnSelectTransChanged(object o, EventArgs fea)
        {
            (Stripe stripe, SwitcherViewModel SwitModel) = _nxGenCS.GetActiveSwitcherModel().FirstOrDefault();
            if (stripe != Stripe.None)
            {
                string delegates = TheShortCut.GetState($"{stripe}_delegate") as string;
                if (delegates != null)
                {
                    var delegate_no_trans = delegates.Split("|")[0];
                    if (delegate_no_trans != null)
                    {
                        bool? IsToggled = null;
                        string shortName = string.Empty;
                        if (fea is FeedbackEventArgs fea_feedback)
                        {
                            shortName = fea_feedback.ShortcutName;
                            // Same rule as the fade handler: the Value counts only when the name
                            // contains the delegated effect, and otherwise the model's effect
                            // names decide.
                            if (fea_feedback.ShortcutName.Contains(delegate_no_trans.Split("_")[1]))
                            {
                                if (fea_feedback.Value is bool selectFadeIsOnVal)
                                {
                                    IsToggled = selectFadeIsOnVal;
                                }
                                else if (fea_feedback.Value is string selectFadeisOnVal && bool.TryParse(selectFadeisOnVal, out bool isSelectFadeIsOn))
                                {
                                    IsToggled = isSelectFadeIsOn;
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("background"))
                            {
                                var bgkdModel = SwitModel.TheSwitcherPaneData.FXMIXModel.DskModel;
                                if (bgkdModel != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (bgkdModel.EffectName.FastNotEquals("fade", true)));
                                }

                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk1"))
                            {
                                var dsk1Model = SwitModel.TheSwitcherPaneData?.DSKs[1];
                                if (dsk1Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk1Model.EffectName.FastNotEquals("fade", true)));
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk2"))
                            {
                                var dsk2Model = SwitModel.TheSwitcherPaneData?.DSKs[2];
                                if (dsk2Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk2Model.EffectName.FastNotEquals("fade", true)));
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk3"))
                            {
                                var dsk3Model = SwitModel.TheSwitcherPaneData?.DSKs[3];
                                if (dsk3Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk3Model.EffectName.FastNotEquals("fade", true)));
                                }
                            }
                            if (IsToggled == null && delegate_no_trans.Contains("dsk4"))
                            {
                                var dsk4Model = SwitModel.TheSwitcherPaneData?.DSKs[4];
                                if (dsk4Model != null)
                                {
                                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsToggled = (dsk4Model.EffectName.FastNotEquals("fade", true)));
                                }
                            }
                        }

                        // An undetermined value leaves both buttons and states untouched.
                        if (IsToggled != null)
                        {
                            var stripeName = stripe.ToString();

                            if ((TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0) && shortName.StartsWith(stripeName))
                            {
                                ButtonCS btnTrans = TheFlex.SurfaceCntrlLoader.GetBtnCS("trans");
                                if (btnTrans != null)
                                {
                                    _nxGenCS.BtnColourScheme.ProcessSelectTrans(btnTrans, IsToggled);
                                    TheShortCut.SetState($"{delegate_no_trans}_select_saved_nonfade_transition", IsToggled.Value);

                                    // The select_fade state is written only when it is a bool not
                                    // already opposite to the new trans value.
                                    var is_select_fade = TheShortCut.GetState($"{delegate_no_trans}_select_fade");
                                    if (is_select_fade is bool fade)
                                    {
                                        if (fade != !IsToggled.Value)
                                        {
                                            TheShortCut.SetState($"{delegate_no_trans}_select_fade", !IsToggled.Value, string.Empty, true);
                                        }
                                    }
                                    ButtonCS btnFade = TheFlex.SurfaceCntrlLoader.GetBtnCS("fade");
                                    if (btnFade != null)
                                    {
                                        _nxGenCS.BtnColourScheme.ProcessSelectFade(btnFade, !IsToggled);
                                    }
                                }
                                else
                                {
                                    ButtonsColorScheme.StartButtonValues.AddOrUpdate("trans", IsToggled.Value);   // these are the buttons that are setup at the start
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Once all switcher presets are loaded, a string Value containing "FLEX PGM" shows the
        /// macro names on the surface LCD; other values, and calls before the presets load, do
        /// nothing.
        /// </summary>
        void OnSurfaceMacroChanged(object o, FeedbackEventArgs fea)
        {
            if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset)
            {
                if (fea.Value is string val)
                {
                    if (val.Contains("FLEX PGM"))
                    {
                        TheFlex.LcdDispMan.ShowMacroNames(true);
                    }
                }
            }
        }

        /// <summary>
        /// Lights the talk_back button from a bool Value once the default colours are set up. While
        /// bLoadedAllSwitcherPresetSpecial is false, only a true value is applied and false is
        /// ignored. Afterwards, any value that differs from the button's current state is applied.
        /// The button is then recoloured through IsTalkBack.
        /// </summary>
        public override void OnTalkBackChanged(object o, FeedbackEventArgs fea)
        {
            if (TheFlex.BtnColourScheme.IsSetupDefaultColours)
            {
                if (fea.Value is bool on)
                {
                    ButtonCS btnTalkBack = TheFlex.SurfaceCntrlLoader.GetBtnCS("talk_back");
                    if (btnTalkBack != null)
                    {
                        if (!Components.UI.Switcher.Switcher.bLoadedAllSwitcherPresetSpecial)
                        {
                            if (on)
                            {
                                btnTalkBack.IsToggled = on;
                                TheFlex.BtnColourScheme.IsTalkBack();
                            }
                        }
                        else
                        {
                            if (btnTalkBack.IsToggled != on)
                            {
                                btnTalkBack.IsToggled = on;
                                TheFlex.BtnColourScheme.IsTalkBack();
                            }
                        }

                    }

                }
            }
        }

        public override void ResetHasSentFlexConnected()
        {
        }

        public override void ResetItemsDuringConnection()
        {
        }
    }
}
