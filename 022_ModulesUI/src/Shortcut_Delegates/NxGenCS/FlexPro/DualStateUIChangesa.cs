/*
 * Keeps one row of a two-row control surface in step with the program's shortcut states: button
 * lights, take and auto buttons, transition delegates, bank colours and the media LCD lines. Each
 * instance serves one stripe row. The constructor subscribes to row, surface, DDR and macro
 * events, PostInit attaches the global state handlers, and InitStateUIChanges rebinds every
 * stripe-specific shortcut whenever the row's stripe changes. Switcher source changes pass from
 * UpdateCSByStripe, which filters them per active switcher model, into ProcessSourceChanged, which
 * sorts them into button rows and selects, pulses or recolours buttons. Surface repaints are
 * mostly done inside a lock on ProcessOutgoingMsgs.objLock and end with
 * FinishProcessOutgoingMessage, so the queued messages go out in one batch.
 */
using Components.UI.AudioMixer;
using Components.UI.LiveStory;
using Components.UI.PTZ;
using Components.UI.PTZ.Models;
using Components.UI.Record;
using Components.UI.Record.Interfaces;
using Components.UI.Record.Models;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.IsoMonitors;
using Components.UI.CG;
using Components.UI.Macros;
using Components.UI.WindowedControls;
using System.Windows;
using System.Runtime.CompilerServices;
using Framework.UI;
using Components.UI.RemoteStreaming;
using Components.UI.StreamUpdate;
using Components.UI.Switcher.Interfaces;
using System.Threading.Tasks;

namespace Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro
{
	/// <summary>
	/// Per-row state handler for the dual surface; the constructor casts the flex it receives to
	/// FlexDual, so any other IFlexCS implementation throws an InvalidCastException here.
	/// </summary>
	public class DualStateUIChangesa : AbstractStateUIChanges, IStateUIChanges
	{
		/// <summary>
		/// The row this instance drives; nearly every decision checks its StripeRowNum, StripeMode,
		/// BankMode or utility delegate mode.
		/// </summary>
		private StripeRow _stripeRow;
		/// <summary>
		/// Static, so it is shared by the top and bottom instances: once either instance's deferred
		/// action has run, the other instance's action finds it set and detaches nothing.
		/// ResetHasSentFlexConnected clears it.
		/// </summary>
		private static bool HasSentFlexConnected;
		/// <summary>
		/// Scheduled by Ddr_PropertyChanged each time a DDR reports a new model; when it runs it
		/// detaches this instance's DDR property handlers.
		/// </summary>
		private Modules2.Replay.WPF.DeferredAction _deferFlexDualConnected;
		/// <summary>
		/// Full name of the background T-bar state attached by the last InitStateUIChanges; the
		/// text before its first underscore also gives the old stripe prefix, which is used to
		/// detach all of the old stripe's handlers.
		/// </summary>
		private string _previous_background_value = String.Empty;
		/// <summary>
		/// Names of the dsk1 and dsk2 T-bar states attached last time, kept so they can be detached
		/// when the stripe changes.
		/// </summary>
		private string _previous_dsk1_value = String.Empty;
		private string _previous_dsk2_value = String.Empty;
		/// <summary>
		/// Last surface_macro value handled; OnSurfaceMacroChanged skips the LCD refresh while the
		/// incoming value matches it.
		/// </summary>
		private StringBuilder _sbPreviousMacros = new StringBuilder();
		/// <summary>
		/// This field and the six below hold the clip values last written to the media LCD;
		/// flexdual_media_lcd_info resends a line only when its values differ from these.
		/// </summary>
		private string _prevClipIdAndName = String.Empty;
		private string _prevClipComment = String.Empty;
		private string _prevClipPlaybackSPeed = String.Empty;
		private string _prevClipAudioLevel = String.Empty;
		private string _prevClipPreset = String.Empty;
		private string _prevClipTimeCode = String.Empty;
		private string _prevClipCountDown = String.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		public DualStateUIChangesa(IFlexCS iflexcs, StripeRow stripeRow) : base(iflexcs)
		{
			// Stored before anything else because the subscriptions and handlers below read the
			// row's type and mappable utility.
			_stripeRow = stripeRow;

			// Names of the DDRs that have already reported a Model, so each DDR schedules the
			// deferred action at most once.
			DDRHasModel = new HashSet<string>();

			// A stripe change triggers a full rebind of all stripe-specific shortcuts through
			// InitStateUIChanges.
			_stripeRow.StripeModeChanged += _nxGenCS_StripeModeChanged;
			_stripeRow.TheMappableUtil.MapUtilDelOptionsChanged += MapUtilDelOptionsChanged;

			TheFlex.SurfaceModeChanged += _nxGenCS_SurfaceModeChanged;
			// Raw button events from the surface; only the release of the take button is acted on.
			TheFlex.SurfaceCntrlLoader.AnyButtonPressedChanged += _nXgENcs_ButtonPressedChanged1;

			// Runs only while the shared flag is clear; it unhooks Ddr_PropertyChanged from every
			// DDR in the lower tabs pane and then sets the flag.
			_deferFlexDualConnected = Modules2.Replay.WPF.DeferredAction.Create(() =>
			{
				if (!HasSentFlexConnected)
				{
					NxGenCS.TheTCHDLive?.LowerTabsPane?.DdrList.ForEach(ddr =>
					{
						ddr.Ddr.PropertyChanged -= Ddr_PropertyChanged;
					});

					HasSentFlexConnected = true;
				}
			});

			// Hooks every DDR currently listed so new models can be seen; if the live view or its
			// lower tabs pane is null, nothing is hooked.
			NxGenCS.TheTCHDLive?.LowerTabsPane?.DdrList.ForEach(ddr =>
			{
				ddr.Ddr.PropertyChanged += Ddr_PropertyChanged;
			});

			// Input changes from the switcher are followed only when the incoming-change processor
			// exists at construction time.
			if (Switcher.process_Incoming_Source_Changes != null)
			{
				Switcher.process_Incoming_Source_Changes.InputChanged += ProcessIncomingSourceChanges;
			}

			TheFlex.DDrModeChanged += TheFlex_DDrModeChanged;

			// Every instance listens to the same surface_macro state, so both rows react to one
			// macro change.
			TheShortCut.AttachToStateChange("surface_macro", OnSurfaceMacroChanged);

			// Each row answers only to its own stripe-delegate shortcut; a row that is neither Top
			// nor Bottom attaches to neither.
			if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Top)
			{
				TheShortCut.AttachToShortcut("flexdual_set_stripe_delegate_top", OnSetStripeDel);
			}
			else if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
			{
				TheShortCut.AttachToShortcut("flexdual_set_stripe_delegate_bot", OnSetStripeDel);
			}

			((FlexDual)iflexcs).DDRMediaModeChanged += DDRMediaModeChanged;

			// Removing before adding keeps a single subscription even if this handler was already
			// hooked.
			MacroExplorerController.MacroNameAliasChanged -= MacroExplorerController_MacroNameAliasChanged;
			MacroExplorerController.MacroNameAliasChanged += MacroExplorerController_MacroNameAliasChanged;
		}

		#region ddr checks

		/// <summary>
		/// Runs on a single click in the bottom row when the DDR media mode is anything other than
		/// Plus: it invalidates the cached clip fields and fires the reset shortcut so the LCD
		/// lines start again from their first state.
		/// </summary>
		private void DDRMediaModeChanged(object sender, FlexDual.DdrMediaModeArgs e)
		{
			if (!e.double_clicked && _stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
			{
				if (((FlexDual)TheFlex).DDRMediaMode != NxGenCS.SurfaceModes.Plus)
				{
					var exec_shortcut_with_lcd_info_back_to_initial_state = new ShortcutEventArgs()
					{ ShortcutName = "flexdual_media_lcd_info_reset", IsLogged = false };
					// Every cached field gets the same fixed text, so on the next lcd info event
					// each line whose values differ from that text is seen as changed and
					// rewritten.
					_prevClipIdAndName = _prevClipComment = _prevClipPlaybackSPeed
						= _prevClipAudioLevel = _prevClipPreset = _prevClipTimeCode = _prevClipCountDown = "Fool of a Took!";
					// Fired through the shortcut system with IsLogged false, so the reset does not
					// appear in the shortcut log.
					Shortcuts.GetShortcuts().TriggerShortcut(exec_shortcut_with_lcd_info_back_to_initial_state.ShortcutName, exec_shortcut_with_lcd_info_back_to_initial_state);
				}
			}
		}

		#endregion

		#region MapUtilDelOptionsChanged

		/// <summary>
		/// Binds the per-column feedback shortcuts to the bank currently shown on this row, and
		/// does nothing until all switcher presets have loaded. For ONOFF, columns in the active
		/// bank get exactly one of the live matte, proc amp or crop handlers (the one matching
		/// OnOffDel) and lose the other two, while columns in all other banks lose all three. For
		/// MUTETOGL, the mute handler is attached for the active bank's audio channels and removed
		/// for every other bank.
		/// </summary>
		private void MapUtilDelOptionsChanged(object sender, EventArgs<MappableUtil.MapUtilDelOptions> e)
		{
			if (!Switcher.bLoadedAllSwitcherPresetSpecial)
			{
				return;
			}

			if (e.ItemChanged == MappableUtil.MapUtilDelOptions.ONOFF)
			{
				// Walks every Bank value, not just the active one, so handlers left over from a
				// previously shown bank are removed.
				foreach (NxGenCS.Bank bank in ControlsHelper.EnumToList<NxGenCS.Bank>())
				{
					if (_stripeRow.TheMappableUtil.DictOnOff.ContainsKey(bank))
					{
						foreach (Column col in _stripeRow.TheMappableUtil.DictOnOff[bank])
						{
							// The black column has no matte, proc amp or crop state, so it is
							// never bound.
							if (!col.Id.FastEquals("black", true))
							{
								if (bank == _stripeRow.BankMode)
								{
									// ChromaKey mode: only the live matte toggle feeds back; proc
									// amp and crop handlers are removed so that a column never
									// carries two of them.
									if (_stripeRow.TheMappableUtil.OnOffDel == MappableUtil.OnOff.ChromaKey)
									{
										var shtcut = $"{col.Id}_toggle_livematte";
										Shortcuts.GetShortcuts().AttachToStateChange(shtcut, OnOnOFFChromaKeyStateChanged);

										shtcut = $"{col.Id}_toggle_procamp";
										Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFProcAmpStateChanged);

										shtcut = $"{col.Id}_crop_enabled";
										Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFCrapStateChanged);
									}
									else if (_stripeRow.TheMappableUtil.OnOffDel == MappableUtil.OnOff.ProcAmp)
									{
										var shtcut = $"{col.Id}_toggle_livematte";
										Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFChromaKeyStateChanged);

										shtcut = $"{col.Id}_toggle_procamp";
										Shortcuts.GetShortcuts().AttachToStateChange(shtcut, OnOnOFFProcAmpStateChanged);

										shtcut = $"{col.Id}_crop_enabled";
										Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFCrapStateChanged);

									}
									else if (_stripeRow.TheMappableUtil.OnOffDel == MappableUtil.OnOff.Crap)
									{
										var shtcut = $"{col.Id}_toggle_livematte";
										Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFChromaKeyStateChanged);

										shtcut = $"{col.Id}_toggle_procamp";
										Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFProcAmpStateChanged);

										shtcut = $"{col.Id}_crop_enabled";
										Shortcuts.GetShortcuts().AttachToStateChange(shtcut, OnOnOFFCrapStateChanged);
									}
								}
								else
								{
									// Columns outside the active bank lose all three handlers, so
									// changes there do not refresh this row's utility buttons.
									var shtcut = $"{col.Id}_toggle_livematte";
									Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFChromaKeyStateChanged);

									shtcut = $"{col.Id}_toggle_procamp";
									Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFProcAmpStateChanged);

									shtcut = $"{col.Id}_crop_enabled";
									Shortcuts.GetShortcuts().RemoveFromStateChange(shtcut, OnOnOFFCrapStateChanged);
								}
							}
						}
					}
				}
			}
			else if (e.ItemChanged == MappableUtil.MapUtilDelOptions.MUTETOGL)
			{
				foreach (NxGenCS.Bank bank in ControlsHelper.EnumToList<NxGenCS.Bank>())
				{
					// Banks with no audio entry, or with a null list, are skipped.
					if (AbstractFlex.ListOfAudio.ContainsKey(bank))
					{
						List<IAudioStream> listAudio = AbstractFlex.ListOfAudio[bank];

						if (listAudio != null)
						{
							foreach (IAudioStream chan in listAudio)
							{
								// Mute feedback stays attached only for the channels of the bank
								// this row is showing.
								if (bank == _stripeRow.BankMode)
								{
									Shortcuts.GetShortcuts().AttachToStateChange(chan.Id + "_mute", OnToggleMuteStateChanged);
								}
								else
								{
									Shortcuts.GetShortcuts().RemoveFromStateChange(chan.Id + "_mute", OnToggleMuteStateChanged);
								}
							}
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Re-binds the talkback state of every input column once default colours are set up. Ids
		/// are lower-cased to form the shortcut names, and removing first keeps one subscription
		/// per column; a new delegate for the same method and target still matches on removal.
		/// </summary>
		private void BtnColourScheme_SetupDefaultColoursChanged(object sender, EventArgs e)
		{
			foreach (var col in ColumnList.GetColumnList().GetColumnByType(ColumnType.Input))
			{
				Shortcuts.GetShortcuts().RemoveFromStateChange(col.Id.ToLower() + "_skype_talkback", new EventHandler<FeedbackEventArgs>(OnTalkBackChanged));
				Shortcuts.GetShortcuts().AttachToStateChange(col.Id.ToLower() + "_skype_talkback", new EventHandler<FeedbackEventArgs>(OnTalkBackChanged));
			}
		}

		/// <summary>
		/// Reacts only to a DDR's Model property. The first time each DDR name reports one it is
		/// recorded and the deferred action is pushed 555.33 ms ahead; later reports from the same
		/// DDR are ignored.
		/// </summary>
		private void Ddr_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName.FastEquals("Model"))
			{
				Components.UI.DDR.DDR ddr = sender as Components.UI.DDR.DDR;

				if (ddr != null && !DDRHasModel.Contains(ddr.Name))
				{
					DDRHasModel.Add(ddr.Name);
					_deferFlexDualConnected.Defer(TimeSpan.FromMilliseconds(555.33));
				}
			}
		}

		/// <summary>
		/// Only the bottom row repaints the DDR delegate buttons when the DDR mode changes.
		/// </summary>
		private void TheFlex_DDrModeChanged(object sender, EventArgs e)
		{
			if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
			{
				TheFlex.BtnColourScheme.UpdateDDRDelegateChange();
			}
		}

		/// <summary>
		/// Detaching before attaching lets Init run more than once without doubling the talkback
		/// rebinding.
		/// </summary>
		public override void Init()
		{
			TheFlex.BtnColourScheme.SetupDefaultColoursChanged -= BtnColourScheme_SetupDefaultColoursChanged;
			TheFlex.BtnColourScheme.SetupDefaultColoursChanged += BtnColourScheme_SetupDefaultColoursChanged;
		}

		/// <summary>
		/// Attaches the handlers that do not depend on the stripe, each removed first so a repeat
		/// call leaves one subscription. It finishes with InitStateUIChanges, so the
		/// stripe-specific bindings and the first repaint come after these handlers are in place.
		/// </summary>
		public override void PostInit()
		{
			TheShortCut.RemoveFromStateChange("ptzs_set_auto_focus", OnSetAutoFocusChanged);
			TheShortCut.AttachToStateChange("ptzs_set_auto_focus", OnSetAutoFocusChanged);

			// OutX
			List<string> outs = new List<string> { "out1", "out2", "out3", "out4", "out5", "out6", "out7", "out8" };
			// Each of out1 to out8 feeds HandleMixOutStateChanges, which tells outs from mixes by
			// the shortcut prefix.
			foreach (string o in outs)
			{
				TheShortCut.RemoveFromStateChange(o + "_crosspoint_source", HandleMixOutStateChanges);
				TheShortCut.AttachToStateChange(o + "_crosspoint_source", HandleMixOutStateChanges);
			}

			// MixX
			List<string> mix = new List<string> { "mix1", "mix2", "mix3", "mix4", "mix5", "mix6", "mix7", "mix8" };
			// Mix outputs share the same handler as the outs; the "mix" prefix routes them to the
			// mix table.
			foreach (string m in mix)
			{
				TheShortCut.RemoveFromStateChange(m + "_output_source", HandleMixOutStateChanges);
				TheShortCut.AttachToStateChange(m + "_output_source", HandleMixOutStateChanges);
			}

			// record
			TheShortCut.RemoveFromStateChange("record_setting", HandleRecordSettingChanges);
			TheShortCut.AttachToStateChange("record_setting", HandleRecordSettingChanges);
			TheShortCut.RemoveFromStateChange("record_toggle", OnRecordToggledChanged);
			TheShortCut.AttachToStateChange("record_toggle", OnRecordToggledChanged);
			// Only SWIT and CASP recorders are watched for IsRecording changes; other record types
			// are left alone.
			foreach (RecordRow recordRow in TheFlex.GetListOfRecordableSources())
			{
				if (recordRow.RecordType == RecordTypeEnum.SWIT || recordRow.RecordType == RecordTypeEnum.CASP)
				{
					recordRow.Recorder.PropertyChanged -= Recorder_PropertyChanged;
					recordRow.Recorder.PropertyChanged += Recorder_PropertyChanged;
				}
			}

			// Live story 
			TheShortCut.RemoveFromStateChange("livestory_is_playing", HandleLiveStoryIsPlayingChanges);
			TheShortCut.AttachToStateChange("livestory_is_playing", HandleLiveStoryIsPlayingChanges);

			var flexDual = TheFlex as FlexDual;
			// In Plus media mode the bottom row shows the DDR media USB mode display straight
			// away.
			if (flexDual != null)
			{
				if (flexDual.DDRMediaMode == NxGenCS.SurfaceModes.Plus)
				{
					if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
					{
						flexDual.TheMediaHandler.OnDisplayDDRMediaUSBModeChanged();
					}
				}
			}

			InitStateUIChanges();
		}

		#region InitStateUIChanges

		/// <summary>
		/// Rebinds every shortcut that depends on the stripe, using the first active switcher
		/// model, and does nothing when that model's stripe is Stripe.None. It syncs the four dsk
		/// take buttons, detaches the previous stripe's handlers, attaches the new stripe's ones,
		/// remembers their names and then repaints the row under the shared lock.
		/// </summary>
		public override void InitStateUIChanges()
		{
			var (stripe, model) = _stripeRow.GetActiveSwitcherModel().FirstOrDefault();

			if (stripe != Stripe.None)
			{
				if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
				{
					// The media LCD info feed is handled by the bottom row only; removing first
					// stops a stripe change from adding a second handler.
					TheShortCut.RemoveFromShortcut("flexdual_media_lcd_info", flexdual_media_lcd_info);
					TheShortCut.AttachToShortcut("flexdual_media_lcd_info", flexdual_media_lcd_info);
				}

				// The T-bar LEDs follow the same switcher model as the row.
				if (_stripeRow.TbarLeds != null)
				{
					_stripeRow.TbarLeds.SwitModel = model;
				}

				// The take states are read from the first flag name of the stripe mode, for
				// example "<flag>_dsk1_take"; only bool states change the button, and a missing
				// button is skipped.
				var b = Shortcuts.GetShortcuts().GetState(ControlsHelper.DeconstructFlags(_stripeRow.StripeMode)[0] + "_dsk1_take");
				if (b is bool)
				{
					var is_toggled = (bool)b;
					var btn = TheFlex.SurfaceCntrlLoader.GetBtnCS("dskkey1take", _stripeRow.StripeRowNum);
					if (btn != null)
					{
						PerformDskTake(btn, is_toggled);
					}
				}
				b = Shortcuts.GetShortcuts().GetState(ControlsHelper.DeconstructFlags(_stripeRow.StripeMode)[0] + "_dsk2_take");
				if (b is bool)
				{
					var is_toggled = (bool)b;
					var btn = TheFlex.SurfaceCntrlLoader.GetBtnCS("dskkey2take", _stripeRow.StripeRowNum);
					if (btn != null)
					{
						PerformDskTake(btn, is_toggled);
					}
				}
				b = Shortcuts.GetShortcuts().GetState(ControlsHelper.DeconstructFlags(_stripeRow.StripeMode)[0] + "_dsk3_take");
				if (b is bool)
				{
					var is_toggled = (bool)b;
					var btn = TheFlex.SurfaceCntrlLoader.GetBtnCS("dskkey3take", _stripeRow.StripeRowNum);
					if (btn != null)
					{
						PerformDskTake(btn, is_toggled);
					}
				}
				b = Shortcuts.GetShortcuts().GetState(ControlsHelper.DeconstructFlags(_stripeRow.StripeMode)[0] + "_dsk4_take");
				if (b is bool)
				{
					var is_toggled = (bool)b;
					var btn = TheFlex.SurfaceCntrlLoader.GetBtnCS("dskkey4take", _stripeRow.StripeRowNum);
					if (btn != null)
					{
						PerformDskTake(btn, is_toggled);
					}
				}

				StringBuilder backgroundValue = new StringBuilder();
				StringBuilder dsk1Value = new StringBuilder();
				StringBuilder dsk2Value = new StringBuilder();

				// Stripe name used as the prefix for every shortcut name built below, for example
				// "<stripe>_auto" and "<stripe>_dsk1_take".
				string GetMeString = stripe.ToString();

				// Empty on the first run, so nothing is detached then; afterwards the old prefix,
				// taken before the first underscore of the stored background name, is used to
				// detach the old stripe's handlers.
				if (!string.IsNullOrEmpty(_previous_background_value))
				{
					TheShortCut.RemoveFromStateChange(_previous_background_value, OnShortcutTBarValuesChanged);

					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_background_select_fade", OnSelectFadeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_background_select_saved_nonfade_transition", OnSelectTransChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk1_select_fade", OnSelectFadeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk1_select_saved_nonfade_transition", OnSelectTransChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk2_select_fade", OnSelectFadeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk2_select_saved_nonfade_transition", OnSelectTransChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk3_select_fade", OnSelectFadeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk3_select_saved_nonfade_transition", OnSelectTransChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk4_select_fade", OnSelectFadeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk4_select_saved_nonfade_transition", OnSelectTransChanged);
					TheShortCut.RemoveFromStateChange(_previous_dsk1_value, OnShortcutTBarValuesChanged);
					TheShortCut.RemoveFromStateChange(_previous_dsk2_value, OnShortcutTBarValuesChanged);

					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_auto", OnMaMesAutoCHanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk1_auto", OnMaMesDskAutoCHanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk2_auto", OnMaMesDskAutoCHanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk3_auto", OnMaMesDskAutoCHanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk4_auto", OnMaMesDskAutoCHanged);
					// The take is a shortcut rather than a state, so it is removed with
					// RemoveFromShortcut to match AttachToShortcut below.
					TheShortCut.RemoveFromShortcut(_previous_background_value.Split('_')[0] + "_take", OnShortcutTake);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk1_take", OnShortcutDskTakeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk2_take", OnShortcutDskTakeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk3_take", OnShortcutDskTakeChanged);
					TheShortCut.RemoveFromStateChange(_previous_background_value.Split('_')[0] + "_dsk4_take", OnShortcutDskTakeChanged);
				}

				// Each T-bar state name is the stripe name followed by the matching value from the
				// flex.
				backgroundValue.Append(GetMeString).Append(TheFlex.BackgroundValue);
				dsk1Value.Append(GetMeString).Append(TheFlex.Dsk1Value);
				dsk2Value.Append(GetMeString).Append(TheFlex.Dsk2Value);

				// Handlers for the new stripe; these names must stay the same as the detach list
				// above, otherwise old handlers stay attached after the next stripe change.
				TheShortCut.AttachToStateChange(GetMeString + "_auto", OnMaMesAutoCHanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk1_auto", OnMaMesDskAutoCHanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk2_auto", OnMaMesDskAutoCHanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk3_auto", OnMaMesDskAutoCHanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk4_auto", OnMaMesDskAutoCHanged);
				TheShortCut.AttachToShortcut(GetMeString + "_take", OnShortcutTake);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk1_take", OnShortcutDskTakeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk2_take", OnShortcutDskTakeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk3_take", OnShortcutDskTakeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk4_take", OnShortcutDskTakeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_delegate", OnMaMesDelegateCHanged);
				TheShortCut.AttachToStateChange(GetMeString + "_ftb_take", OnMaMesFTBCHanged);
				TheShortCut.AttachToStateChange(backgroundValue.ToString(), OnShortcutTBarValuesChanged);

				TheShortCut.AttachToStateChange(GetMeString + "_background_select_fade", OnSelectFadeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_background_select_saved_nonfade_transition", OnSelectTransChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk1_select_fade", OnSelectFadeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk1_select_saved_nonfade_transition", OnSelectTransChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk2_select_fade", OnSelectFadeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk2_select_saved_nonfade_transition", OnSelectTransChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk3_select_fade", OnSelectFadeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk3_select_saved_nonfade_transition", OnSelectTransChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk4_select_fade", OnSelectFadeChanged);
				TheShortCut.AttachToStateChange(GetMeString + "_dsk4_select_saved_nonfade_transition", OnSelectTransChanged);
				TheShortCut.AttachToStateChange(dsk1Value.ToString(), OnShortcutTBarValuesChanged);
				TheShortCut.AttachToStateChange(dsk2Value.ToString(), OnShortcutTBarValuesChanged);

				// Stored so the next call can detach exactly what was attached here.
				_previous_background_value = backgroundValue.ToString();
				_previous_dsk1_value = dsk1Value.ToString();
				_previous_dsk2_value = dsk2Value.ToString();

				backgroundValue.Length = 0;
				dsk1Value.Length = 0;
				dsk2Value.Length = 0;

				// Name of the state that holds the stripe's current transition delegates, for
				// example "main_delegate" when GetMeString is "main".
				var stateName = new StringBuilder(GetMeString);
				stateName.Append("_delegate");

				var dsk_flag_state = new StringBuilder(GetMeString);
				dsk_flag_state.Append("_nxgencs_dskkey_delegate_flags");

				// The whole repaint runs under the shared outgoing-message lock and is flushed
				// once at the end, so other handlers cannot interleave messages with it.
				lock (ProcessOutgoingMsgs.objLock)
				{
					_stripeRow.TheStateUIChanges.UpdateCSByStripe();
					TheFlex.BtnColourScheme.UpdateUtilityDelegate(_stripeRow.StripeRowNum);
					TheFlex.BtnColourScheme.UpdateMappableUtilityDelegate(_stripeRow.StripeRowNum);

					TheFlex.BtnColourScheme.SetTransitionDelegateBlinkState();

					// Delegates are applied only when the state currently holds a string.
					var progValue = TheShortCut.GetState(stateName.ToString()) as string;

					if (progValue != null)
					{
						UpdateTransitionDelegates(progValue);
						UpdateTBarValue(progValue);

						if (_stripeRow.TbarLeds != null)
						{
							_stripeRow.TbarLeds.TransDelegate = progValue;
						}
					}

					// The fade-to-black state of the current stripe is checked as part of the same
					// batch.
					CheckStripeFTB(_stripeRow.StripeMode);

					ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
				}

				// Set only when a stripe was found; a call that met Stripe.None leaves the flag
				// unchanged.
				IsInitStateUIChanges = true;
			}
		}

		#endregion

		private void flexdual_media_lcd_info(object sender, ShortcutEventArgs e)
		{
			var flexDual = TheFlex as FlexDual;

			if (flexDual != null)
			{
				if (flexDual.DDRMediaMode == NxGenCS.SurfaceModes.Plus)
				{
					return;
				}

				var lineIndex = 1;
				var msgType = ProcessOutgoingMsgs.MsgType.lcdline1;


				var newVal = e.GetValue("clip_id_and_name") as string;
				if (newVal != null && _prevClipIdAndName.FastNotEquals(newVal))
				{
					flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(lineIndex, newVal);
					ProcessOutgoingMsgs.ProcessOutgoingMessage(TheFlex, msgType, flexDual.LcdMediaDisplayBlock.ID, flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(lineIndex));
					_prevClipIdAndName = newVal;
				}

				lineIndex = 2;
				msgType = ProcessOutgoingMsgs.MsgType.lcdline2;
				var newClip_timecode = e.GetValue("clip_timecode") as string;
				if (newClip_timecode != null)
				{
					var newClip_count_down = e.GetValue("clip_count_down_timer") as string;
					if (newClip_count_down != null)
					{
						var newClip_playback_speed = e.GetValue("clip_playback_speed") as string;
						if (newClip_playback_speed != null)
						{
							if (_prevClipTimeCode.FastNotEquals(newClip_timecode)
								|| _prevClipCountDown.FastNotEquals(newClip_count_down)
								|| _prevClipPlaybackSPeed.FastNotEquals(newClip_playback_speed))
							{
								// For example, timecode "00:00:10:00", speed "100" and countdown
								// "00:05" give "00:00:10:00 Speed:100 00:05", which PadCenter
								// places in a 40-character field.
								var nextLine = newClip_timecode + " Speed:" + newClip_playback_speed + " " + newClip_count_down;
								flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(lineIndex, nextLine.PadCenter(40));
								ProcessOutgoingMsgs.ProcessOutgoingMessage(TheFlex, msgType, flexDual.LcdMediaDisplayBlock.ID, flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(lineIndex));
								_prevClipTimeCode = newClip_timecode;
								_prevClipCountDown = newClip_count_down;
								_prevClipPlaybackSPeed = newClip_playback_speed;
							}
						}
					}
				}

				lineIndex = 3;
				msgType = ProcessOutgoingMsgs.MsgType.lcdline3;
				var newPreset = e.GetValue("clip_preset") as string;
				if (newPreset != null)
				{
					var newClip_audio = e.GetValue("clip_audio_level") as string;
					if (newClip_audio != null)
					{
						if (_prevClipPreset.FastNotEquals(newPreset)
							|| _prevClipAudioLevel.FastNotEquals(newClip_audio))
						{
							var stereoLevel = " Aud:" + newClip_audio;
							var presetLevel = "Preset:" + newPreset;
							// The preset part is fixed to what is left of 40 characters after the
							// audio part; with audio "-6" the audio text " Aud:-6" is 7
							// characters, so the preset part gets 33 and the line totals 40.
							presetLevel = presetLevel.FixedLengthWithPadding(40 - stereoLevel.Length);
							flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(lineIndex, presetLevel + stereoLevel);
							ProcessOutgoingMsgs.ProcessOutgoingMessage(TheFlex, msgType, flexDual.LcdMediaDisplayBlock.ID, flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(lineIndex));
							_prevClipPreset = newPreset;
							_prevClipAudioLevel = newClip_audio;
						}
					}
				}

				lineIndex = 4;
				msgType = ProcessOutgoingMsgs.MsgType.lcdline4;
				var newClip_comment = e.GetValue("clip_comment") as string;
				// The comment is written as received, with no padding.
				if (newClip_comment != null && _prevClipComment.FastNotEquals(newClip_comment))
				{
					flexDual.LcdMediaDisplayBlock.SetLcdDisplayPerLine(lineIndex, newClip_comment);
					ProcessOutgoingMsgs.ProcessOutgoingMessage(TheFlex, msgType, flexDual.LcdMediaDisplayBlock.ID, flexDual.LcdMediaDisplayBlock.GetFullStringByLineNum(lineIndex));
					_prevClipComment = newClip_comment;
				}
			}
		}

		/// <summary>
		/// When Stripe Mode changes we must update everything in the surface based on this new stripe...
		/// </summary>
		private void _nxGenCS_StripeModeChanged(object sender, EventArgs e)
		{
			// ...so... here I'm going to call InitStateUIChanges to rebind ALL key flex shortcuts to the new stripe...
			InitStateUIChanges();

			// The multipad display is refreshed after the rebinding, so it reflects the new
			// stripe's state.
			_stripeRow.TheMultiPad.UpdateDisplay();
		}

		private void _nxGenCS_SurfaceModeChanged(object sender, EventArgs e)
		{
			var mode = _stripeRow.SurfaceMode;
		}

		/// <summary>
		///  this is the change of the button pressed - an event fired off from the actual surface when it recieves input....
		/// </summary>
		private void _nXgENcs_ButtonPressedChanged1(object sender, EventArgs<ButtonCS> e)
		{
			// Only the release of the surface's take button is handled; the take light is cleared
			// through PerformTake with false.
			var btn = e.ItemChanged;
			var ix = btn.Index;
			var hwMdode = btn.HWMode;

			if (btn != null)
			{
				// TAKE  - take  
				var eventInfo = btn;
				if (eventInfo.Name.FastEquals("take") && !eventInfo.IsBtnPressed)
				{
					PerformTake(eventInfo, false);
				}
			}
		}

		/// <summary>
		/// Records the pressed state on the button, then repaints the take light for this row
		/// inside the shared lock and flushes.
		/// </summary>
		private void PerformTake(ButtonCS btn, bool IsOn)
		{
			btn.IsBtnPressed = IsOn;
			lock (ProcessOutgoingMsgs.objLock)
			{
				TheFlex.BtnColourScheme.UpdateTake(_stripeRow.StripeRowNum);
				ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
			}
		}

		/// <summary>
		/// Same pattern as PerformTake, but sets IsToggled and repaints the given dsk take button.
		/// </summary>
		private void PerformDskTake(ButtonCS btn, bool IsOn)
		{
			btn.IsToggled = IsOn;
			lock (ProcessOutgoingMsgs.objLock)
			{
				TheFlex.BtnColourScheme.UpdateDskTake(btn, _stripeRow.StripeRowNum);
				ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
			}
		}

		/// <summary>
		/// Any change to one of the stripe's T-bar states runs UpdateTBarValue and flushes, all
		/// under the shared lock.
		/// </summary>
		private void OnShortcutTBarValuesChanged(object o, FeedbackEventArgs fea)
		{
			lock (ProcessOutgoingMsgs.objLock)
			{
				UpdateTBarValue();

				ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
			}
		}

		private void UpdateTBarValue(string delegates = "")
		{
		}

		/// <summary>
		/// Sets the fade select button for the stripe's chosen transition delegate, taken as the
		/// part before the first '|' of "&lt;stripe&gt;_delegate" (for "main_background|main_dsk1"
		/// it is "main_background"). The value comes from the event when its shortcut names that
		/// layer and carries a bool or a parsable string; otherwise it is read from the layer's
		/// model as effect name equals "fade". The trans button and its saved state are then set to
		/// the opposite value.
		/// </summary>
		private void OnSelectFadeChanged(object o, FeedbackEventArgs fea)
		{
			var (stripe, model) = _stripeRow.GetActiveSwitcherModel().FirstOrDefault();

			if (stripe != Stripe.None)
			{
				// below the shortcut name is sent {stripe}_delegate
				var transDelegate = TheShortCut.GetState(stripe + "_delegate") as string;
				if (transDelegate != null)
				{
					string choosenDelegate = transDelegate.Split("|")[0];

					if (choosenDelegate == null)
					{
						return;
					}

					bool? isToggled = null;
					var shortcutName = fea.ShortcutName;

					// The layer word is the text after the first underscore of the chosen
					// delegate, "background" in the example above.
					if (fea.ShortcutName.Contains(choosenDelegate.Split("_")[1]) && fea.Value is bool boolValue)
					{
						isToggled = boolValue;
					}
					else if (fea.ShortcutName.Contains(choosenDelegate.Split("_")[1]) && fea.Value is string eea && bool.TryParse(eea, out var parsedValue))
					{
						isToggled = parsedValue;
					}
					else if (choosenDelegate.Contains("background") && model.TheSwitcherPaneData.FXMIXModel.DskModel is DskModel bgkdModel)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = bgkdModel.EffectName.FastEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk1") && model.TheSwitcherPaneData?.DSKs[1] is DskModel dsk1Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk1Model.EffectName.FastEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk2") && model.TheSwitcherPaneData?.DSKs[2] is DskModel dsk2Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk2Model.EffectName.FastEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk3") && model.TheSwitcherPaneData?.DSKs[3] is DskModel dsk3Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk3Model.EffectName.FastEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk4") && model.TheSwitcherPaneData?.DSKs[4] is DskModel dsk4Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk4Model.EffectName.FastEquals("fade", true);
						});
					}

					if (isToggled.HasValue)
					{
						var ptr = stripe.ToString();
						// Only events whose shortcut name starts with the active stripe's name act
						// on the surface.
						if (shortcutName.StartsWith(ptr))
						{
							var btnsFade = TheFlex.SurfaceCntrlLoader.GetBtnCS("fade", _stripeRow.StripeRowNum);
							if (btnsFade != null)
							{
								TheFlex.BtnColourScheme.ProcessSelectFade(btnsFade, isToggled.Value);
								// The state is written back so the stored fade selection matches
								// the button.
								TheShortCut.SetState(choosenDelegate + "_select_fade", isToggled.Value);

								var value = TheShortCut.GetState(choosenDelegate + "_select_saved_nonfade_transition");
								if (value is bool)
								{
									var isToggled2 = (bool)value;
									// The complementary trans state is rewritten, with
									// forceUpdate, only when it does not already hold the opposite
									// value; this keeps fade and trans mutually exclusive.
									if (isToggled2 != !isToggled.Value)
									{
										TheShortCut.SetState(choosenDelegate + "_select_saved_nonfade_transition", !isToggled.Value, forceUpdate: true);
									}
								}

								var btnsTrans = TheFlex.SurfaceCntrlLoader.GetBtnCS("trans", _stripeRow.StripeRowNum);
								if (btnsTrans != null)
								{
									TheFlex.BtnColourScheme.ProcessSelectTrans(btnsTrans, !isToggled.Value);
								}
							}
							else
							{
								// With no fade button on this row, the value is stored in
								// StartButtonValues instead of being shown.
								ButtonsColorScheme.StartButtonValues.AddOrUpdate("fade", isToggled.Value);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirror of OnSelectFadeChanged for the trans button: the model fallback reads "effect is
		/// not fade", the trans state is written back and the fade state and button are set to the
		/// opposite.
		/// </summary>
		private void OnSelectTransChanged(object o, FeedbackEventArgs fea)
		{
			var (stripe, model) = _stripeRow.GetActiveSwitcherModel().FirstOrDefault();

			if (stripe != Stripe.None)
			{
				var transDelegate = TheShortCut.GetState(stripe + "_delegate") as string;
				if (transDelegate != null)
				{
					string choosenDelegate = transDelegate.Split("|")[0];

					if (choosenDelegate == null)
					{
						return;
					}

					bool? isToggled = null;
					var shortcutName = fea.ShortcutName;

					if (fea.ShortcutName.Contains(choosenDelegate.Split("_")[1]) && fea.Value is bool boolValue)
					{
						isToggled = boolValue;
					}
					else if (fea.ShortcutName.Contains(choosenDelegate.Split("_")[1]) && fea.Value is string eea && bool.TryParse(eea, out var parsedValue))
					{
						isToggled = parsedValue;
					}
					else if (choosenDelegate.Contains("background") && model.TheSwitcherPaneData.FXMIXModel.DskModel is DskModel bgkdModel)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = bgkdModel.EffectName.FastNotEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk1") && model.TheSwitcherPaneData?.DSKs[1] is DskModel dsk1Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk1Model.EffectName.FastNotEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk2") && model.TheSwitcherPaneData?.DSKs[2] is DskModel dsk2Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk2Model.EffectName.FastNotEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk3") && model.TheSwitcherPaneData?.DSKs[3] is DskModel dsk3Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk3Model.EffectName.FastNotEquals("fade", true);
						});
					}
					else if (choosenDelegate.Contains("dsk4") && model.TheSwitcherPaneData?.DSKs[4] is DskModel dsk4Model)
					{
						NetUtilities.InvokeIfNecessary(() =>
						{
							return isToggled = dsk4Model.EffectName.FastNotEquals("fade", true);
						});
					}

					if (isToggled.HasValue)
					{
						var ptr = stripe.ToString();
						if (shortcutName.StartsWith(ptr))
						{
							var btnsTrans = TheFlex.SurfaceCntrlLoader.GetBtnCS("trans", _stripeRow.StripeRowNum);
							if (btnsTrans != null)
							{
								TheFlex.BtnColourScheme.ProcessSelectTrans(btnsTrans, isToggled.Value);
								TheShortCut.SetState(choosenDelegate + "_select_saved_nonfade_transition", isToggled.Value);

								var value = TheShortCut.GetState(choosenDelegate + "_select_fade");
								if (value is bool)
								{
									var isToggled2 = (bool)value;
									if (isToggled2 != !isToggled.Value)
									{
										TheShortCut.SetState(choosenDelegate + "_select_fade", !isToggled.Value, forceUpdate: true);
									}
								}

								var btnsFade = TheFlex.SurfaceCntrlLoader.GetBtnCS("fade", _stripeRow.StripeRowNum);
								if (btnsFade != null)
								{
									TheFlex.BtnColourScheme.ProcessSelectFade(btnsFade, !isToggled.Value);
								}
							}
							else
							{
								ButtonsColorScheme.StartButtonValues.AddOrUpdate("trans", isToggled.Value);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects the active switcher sources that can light this row and passes them to
		/// ProcessSourceChanged. Key sources are always kept; the others depend on the model's
		/// SourcesCount: with 2, program, preview, main and cam; with 3, main, cam and select_cam;
		/// with 4, main, cam, select_cam and talkback; with any other count, keys only. Sources
		/// missing from AllSwitcherSources are dropped, and nothing is collected while
		/// LayerModePerStripe is null.
		/// </summary>
		public override void UpdateCSByStripe(bool BlankOutDskPrgPrvRows = true)
		{
			if (AllSwitcherSources == null)
			{
				return;
			}

			var FilteredActiveChangedSources = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();

			foreach (var (stripe, model) in _stripeRow.GetActiveSwitcherModel())
			{
				foreach ((eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr) in ProcessSourceChanges.LayerAndKeySourcesPerMEs[stripe])
				{
					if (_stripeRow.LayerModePerStripe != null)
					{
						if (Lkr == eSwitcherSources.key1 || Lkr == eSwitcherSources.key2 || Lkr == eSwitcherSources.key3 || Lkr == eSwitcherSources.key4)
						{
							// The column index comes from AllSwitcherSources and travels with the
							// source so the matching button can be found later.
							if (AllSwitcherSources.TryGetValue(OutGoingIncoming, out var newcolInd))
							{
								FilteredActiveChangedSources.Add((OutGoingIncoming, Lkr, newcolInd));
							}
						}
						else if (model.TheSwitcherPaneData.SourcesCount == 2)
						{
							if (Lkr == eSwitcherSources.program || Lkr == eSwitcherSources.preview || Lkr == eSwitcherSources.main || Lkr == eSwitcherSources.cam)
							{
								if (AllSwitcherSources.TryGetValue(OutGoingIncoming, out var newcolInd))
								{
									FilteredActiveChangedSources.Add((OutGoingIncoming, Lkr, newcolInd));
								}
							}
						}
						else if (model.TheSwitcherPaneData.SourcesCount == 3)
						{
							if (Lkr == eSwitcherSources.main || Lkr == eSwitcherSources.cam)
							{
								if (AllSwitcherSources.TryGetValue(OutGoingIncoming, out var newcolInd))
								{
									FilteredActiveChangedSources.Add((OutGoingIncoming, Lkr, newcolInd));
								}
							}
							else
							{
								if (Lkr == eSwitcherSources.select_cam)
								{
									if (AllSwitcherSources.TryGetValue(OutGoingIncoming, out var newcolInd))
									{
										FilteredActiveChangedSources.Add((OutGoingIncoming, Lkr, newcolInd));
									}
								}
							}
						}
						else if (model.TheSwitcherPaneData.SourcesCount == 4)
						{
							if (Lkr == eSwitcherSources.main || Lkr == eSwitcherSources.cam)
							{
								if (AllSwitcherSources.TryGetValue(OutGoingIncoming, out var newcolInd))
								{
									FilteredActiveChangedSources.Add((OutGoingIncoming, Lkr, newcolInd));
								}
							}
							else if (Lkr == eSwitcherSources.select_cam || Lkr == eSwitcherSources.talkback)
							{
								if (AllSwitcherSources.TryGetValue(OutGoingIncoming, out var newcolInd))
								{
									FilteredActiveChangedSources.Add((OutGoingIncoming, Lkr, newcolInd));
								}
							}
						}
					}
				}
			}

			// An empty result skips all processing, so no row is deselected or recoloured.
			if (FilteredActiveChangedSources.Count != 0)
			{
				ProcessSourceChanged(FilteredActiveChangedSources);
			}
		}

		/// <summary>
		/// Turns filtered source changes into button selections, and returns unless the flex is
		/// connected and its config path is set. Each source kind goes to its own row; when a row's
		/// entries share one column index that column is selected, otherwise dummyColIndex is used.
		/// For example, program entries at columns 3 and 3 select 3, while 3 and 5 select
		/// dummyColIndex. Program and preview always update; the C, D and key rows update only in
		/// the matching layer mode.
		/// </summary>
		private void ProcessSourceChanged(List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)> FilteredActiveChangedSources)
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

			if (FilteredActiveChangedSources == null || FilteredActiveChangedSources.Count == 0)
			{
				return;
			}

			var FlexCSProgramRow = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();
			var FlexCSPreviewRow = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();
			var FlexCRow = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();
			var FlexDRow = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();

			var Dsk1Key1Row = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();
			var Dsk2Key2Row = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();
			var Dsk3Key3Row = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();
			var Dsk4Key4Row = new List<(eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();

			var listOfFlexCSData = new List<(IButtonMappings.FlexCSRowType RowType, eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)>();

			// Only program and preview entries are added to listOfFlexCSData, which later decides
			// whether the bank buttons need recolouring.
			foreach ((eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex) trio in FilteredActiveChangedSources)
			{
				if (trio.Lkr == eSwitcherSources.program || trio.Lkr == eSwitcherSources.main)
				{
					FlexCSProgramRow.Add(trio);
					listOfFlexCSData.Add((IButtonMappings.FlexCSRowType.prgrow, trio.OutGoingIncoming, trio.Lkr, trio.ColIndex));
				}
				else if (trio.Lkr == eSwitcherSources.preview || trio.Lkr == eSwitcherSources.cam)
				{
					FlexCSPreviewRow.Add(trio);
					listOfFlexCSData.Add((IButtonMappings.FlexCSRowType.prvrow, trio.OutGoingIncoming, trio.Lkr, trio.ColIndex));
				}
				else if (trio.Lkr == eSwitcherSources.select_cam)
				{
					FlexCRow.Add(trio);
				}
				else if (trio.Lkr == eSwitcherSources.talkback)
				{
					FlexDRow.Add(trio);
				}
				else if (trio.Lkr == eSwitcherSources.key1)
				{
					Dsk1Key1Row.Add(trio);
				}
				else if (trio.Lkr == eSwitcherSources.key2)
				{
					Dsk2Key2Row.Add(trio);
				}
				else if (trio.Lkr == eSwitcherSources.key3)
				{
					Dsk3Key3Row.Add(trio);
				}
				else if (trio.Lkr == eSwitcherSources.key4)
				{
					Dsk4Key4Row.Add(trio);
				}
			}

			if (FlexCSProgramRow.Count != 0)
			{
				SelectCSButton(IButtonMappings.FlexCSRowType.prgrow, FlexCSProgramRow.TrueForAll(src => src.ColIndex == FlexCSProgramRow.First().ColIndex) ? FlexCSProgramRow.First().ColIndex : dummyColIndex);
			}

			if (FlexCSPreviewRow.Count != 0)
			{
				SelectCSButton(IButtonMappings.FlexCSRowType.prvrow, FlexCSPreviewRow.TrueForAll(src => src.ColIndex == FlexCSPreviewRow.First().ColIndex) ? FlexCSPreviewRow.First().ColIndex : dummyColIndex);
			}

			// The layer mode is looked up by the first flag of the row's stripe mode; the C row
			// updates only in mode c and the D row only in mode d.
			if (_stripeRow.LayerModePerStripe.TryGetValue(_stripeRow.StripeMode.DeconstructFlags().First(), out var fcKeyMode))
			{
				if (fcKeyMode == StripeRow.UtilDelMode.c)
				{
					if (FlexCRow.Count != 0)
					{
						SelectCSButton(IButtonMappings.FlexCSRowType.crow, FlexCRow.TrueForAll(src => src.ColIndex == FlexCRow.First().ColIndex) ? FlexCRow.First().ColIndex : dummyColIndex);
					}
				}
			}

			if (_stripeRow.LayerModePerStripe.TryGetValue(_stripeRow.StripeMode.DeconstructFlags().First(), out var fdKeyMode))
			{
				if (fdKeyMode == StripeRow.UtilDelMode.d)
				{
					if (FlexDRow.Count != 0)
					{
						SelectCSButton(IButtonMappings.FlexCSRowType.drow, FlexDRow.TrueForAll(src => src.ColIndex == FlexDRow.First().ColIndex) ? FlexDRow.First().ColIndex : dummyColIndex);
					}
				}
			}

			// Perform actual processing....
			var flexDual = TheFlex as FlexDual;
			if (flexDual != null)
			{
				if (flexDual.TheStripeToDskKeyMapping != null && flexDual.TheStripeToDskKeyMapping.Count > 0)
				{
					var activeSwitcherModels = _stripeRow.GetActiveSwitcherModel();
					if (activeSwitcherModels != null && activeSwitcherModels.Count != 0)
					{
						List<int> listOfColIndPerDsk = new List<int>();
						// All four checks read the same layer mode, so at most one key row adds an
						// entry to listOfColIndPerDsk.
						if (_stripeRow.LayerModePerStripe.TryGetValue(_stripeRow.StripeMode.DeconstructFlags().First(), out var key1Mode))
						{
							if (key1Mode == StripeRow.UtilDelMode.key1)
							{
								if (Dsk1Key1Row.Count != 0)
								{
									listOfColIndPerDsk.Add(Dsk1Key1Row.TrueForAll(src => src.ColIndex == Dsk1Key1Row.First().ColIndex) ? Dsk1Key1Row.First().ColIndex : dummyColIndex);
								}
							}
						}

						if (_stripeRow.LayerModePerStripe.TryGetValue(_stripeRow.StripeMode.DeconstructFlags().First(), out var key2Mode))
						{
							if (key2Mode == StripeRow.UtilDelMode.key2)
							{
								if (Dsk2Key2Row.Count != 0)
								{
									listOfColIndPerDsk.Add(Dsk2Key2Row.TrueForAll(src => src.ColIndex == Dsk2Key2Row.First().ColIndex) ? Dsk2Key2Row.First().ColIndex : dummyColIndex);
								}
							}
						}

						if (_stripeRow.LayerModePerStripe.TryGetValue(_stripeRow.StripeMode.DeconstructFlags().First(), out var key3Mode))
						{
							if (key3Mode == StripeRow.UtilDelMode.key3)
							{
								if (Dsk3Key3Row.Count != 0)
								{
									listOfColIndPerDsk.Add(Dsk3Key3Row.TrueForAll(src => src.ColIndex == Dsk3Key3Row.First().ColIndex) ? Dsk3Key3Row.First().ColIndex : dummyColIndex);
								}
							}
						}

						if (_stripeRow.LayerModePerStripe.TryGetValue(_stripeRow.StripeMode.DeconstructFlags().First(), out var key4Mode))
						{
							if (key4Mode == StripeRow.UtilDelMode.key4)
							{
								if (Dsk4Key4Row.Count != 0)
								{
									listOfColIndPerDsk.Add(Dsk4Key4Row.TrueForAll(src => src.ColIndex == Dsk4Key4Row.First().ColIndex) ? Dsk4Key4Row.First().ColIndex : dummyColIndex);
								}
							}
						}

						if (_stripeRow.LayerModePerStripe.TryGetValue(_stripeRow.StripeMode.DeconstructFlags().First(), out var dskKeyMode))
						{
							if (dskKeyMode == StripeRow.UtilDelMode.key1 || dskKeyMode == StripeRow.UtilDelMode.key2 || dskKeyMode == StripeRow.UtilDelMode.key3 || dskKeyMode == StripeRow.UtilDelMode.key4)
							{
								// In macro mode the key row is left alone; stripe mode redraws the
								// utility row, mappable mode leaves it to the mappable utility's
								// own events, and every other mode selects the key column on the
								// dsk row.
								if (listOfColIndPerDsk.Count != 0 && _stripeRow.TheUtilDelegateMode != StripeRow.UtilDelMode.macro)
								{
									if (_stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.stripe)
									{
										_stripeRow.UpdateStripeOnUtilityRow();
									}
									else if (_stripeRow.TheUtilDelegateMode == StripeRow.UtilDelMode.mappable_util_delegates)
									{
										// this funcalliy configures when the rows are updated and which buttons to select, moved to event raised by
										// setting various messages to the Mappable Util class
									}
									else
									{
										SelectCSButton(IButtonMappings.FlexCSRowType.dskrow, listOfColIndPerDsk.TrueForAll(x => x.Equals(listOfColIndPerDsk.First())) ? listOfColIndPerDsk.First() : dummyColIndex);
									}
								}
							}
						}
					}
				}
			}

			//  So, here we have pulsed on (for keyers?) and off for all strpes... we need to also check that
			//  ONLY the mainstripe is blinking in 'Select Source mode' on the side utility rows as the side utility
			//  rows are common across all stripes...
			if (listOfFlexCSData.Any(d => d.RowType == IButtonMappings.FlexCSRowType.prgrow) && listOfFlexCSData.Any(d => d.RowType == IButtonMappings.FlexCSRowType.prvrow))
			{
				ShouldPulseBanks(listOfFlexCSData);
			}

			//  MAIN GO FOLLOW PREVIEW NUMBER (just to remove a preview from 'recent')
			if (FlexCSPreviewRow.Any(prv => prv.OutGoingIncoming == eAllSwitcherSources.unclutteredpreviewsource))
			{
				var selCol = ColumnList.GetColumnList().GetColumnByColumnIndex(FlexCSPreviewRow.Find(prv => prv.OutGoingIncoming == eAllSwitcherSources.unclutteredpreviewsource).ColIndex);
				if (selCol != null)
				{
					if (selCol != null)
					{
						// Follow preview applies only in Default surface mode, on the main stripe,
						// with follow preview switched on.
						var stripeModel = _stripeRow.SurfaceMode == NxGenCS.SurfaceModes.Default;

						var target = stripeModel && _stripeRow.StripeMode.HasFlag(Stripe.Main) && TheFlex.IsFollowPreview;
						if (target)
						{
							if (selCol.Type == ColumnType.Switcher)
							{
								// For switcher columns the matching switcher view model is found
								// by reference to its input column before the joystick source and
								// main preview row are set; other column types only set the
								// joystick source.
								var switcherViewModels = Switcher.ListOfTheSwitcherViewModels.First(model => (object)selCol == (object)model.TheSwitcherPaneData.IncSimInpData.TheeColumn);
								if (switcherViewModels != null)
								{
									TheFlex.TheJoyRockerShortcutGenerator.SetSource(selCol.Id, false);
									_stripeRow.TheMappableUtil.SetMainPreviewRow(selCol);
								}
							}
							else
							{
								TheFlex.TheJoyRockerShortcutGenerator.SetSource(selCol.Id, false);
							}
						}

						// Recorder columns also drive DDR follow preview when that option is on.
						var ddrF = (((FlexDual)TheFlex).IsDdrFollowPreview && selCol.Type == ColumnType.Recorder);
						if (ddrF)
						{
							((FlexDual)TheFlex).ProcessDdrFollowPreview();
						}

						// Only if MULTI PAD has input... 
						if (_stripeRow.StripeMode.HasFlag(Stripe.Main))
						{
							// The multipad preview column follows only on the main stripe.
							_stripeRow.TheMultiPad.PreviewCol = selCol;
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects the buttons mapped to a column in one row type. If any mapped button is in the
		/// row's current bank, those buttons are selected, and the row's pulsing is cleared when
		/// the selection succeeds. Otherwise the row is deselected and the mapped buttons in other
		/// banks are pulsed. The row's colours are repainted at the end; the C, D and dsk rows all
		/// use the same dsk-row repaint.
		/// </summary>
		private void SelectCSButton(IButtonMappings.FlexCSRowType rowtype, int IncColumnIndex)
		{
			var btnsToSelect_colPrg = TheFlex.SwitcherRowMappings.GetButtonCSbyColumnIndex(rowtype, IncColumnIndex, _stripeRow.StripeRowNum);
			var currentStripeBank = _stripeRow.BankMode;
			 var bool_conditional = btnsToSelect_colPrg.Any(selectedBtn => currentStripeBank == selectedBtn.bank);
			if (bool_conditional)
			{
				// Pulsing is cleared only when the selection call returns true and the first
				// mapped button belongs to a real row rather than None.
				if (TheFlex.SelectAndDeSelectSwitcherButtons(btnsToSelect_colPrg.Where(btns => btns.bank == currentStripeBank).Select(b => b.btn).ToList(), _stripeRow.StripeRowNum)
					&& btnsToSelect_colPrg.FirstOrDefault().btn.StripeRow != StripeRow.StripeRowType.None)
				{
					TheFlex.UnPulseAllBtnsInRowType(rowtype, btnsToSelect_colPrg.FirstOrDefault().btn.StripeRow);
				}
			}
			else
			{
				TheFlex.DeSelectAllSwitcherButtonsInRow(rowtype, _stripeRow.StripeRowNum);
				// With no mapped buttons, or buttons on row None, the row is only deselected and
				// nothing pulses.
				if (btnsToSelect_colPrg.Count > 0 && btnsToSelect_colPrg.FirstOrDefault().btn.StripeRow != StripeRow.StripeRowType.None)
				{
					TheFlex.PulseSelectedAndDeSelectRest(btnsToSelect_colPrg.Select(info => info.btn).ToList(), btnsToSelect_colPrg.FirstOrDefault().btn.StripeRow);
				}
			}

			if (rowtype == IButtonMappings.FlexCSRowType.prgrow)
			{
				TheFlex.BtnColourScheme.UpdatePrgRowForStripe(_stripeRow.StripeRowNum);
			}

			if (rowtype == IButtonMappings.FlexCSRowType.prvrow)
			{
				TheFlex.BtnColourScheme.UpdatePrvRowForStripe(_stripeRow.StripeRowNum);
			}

			if (rowtype == IButtonMappings.FlexCSRowType.crow)
			{
				TheFlex.BtnColourScheme.UpdateDskRowForStripe(_stripeRow.StripeRowNum);
			}

			if (rowtype == IButtonMappings.FlexCSRowType.drow)
			{
				TheFlex.BtnColourScheme.UpdateDskRowForStripe(_stripeRow.StripeRowNum);
			}

			if (rowtype == IButtonMappings.FlexCSRowType.dskrow)
			{
				TheFlex.BtnColourScheme.UpdateDskRowForStripe(_stripeRow.StripeRowNum);
			}
		}

		/// <summary>
		/// Recolours the bank buttons to show where the program and preview sources sit. When both
		/// have a button in the current bank, that bank gets the selected colours and no bank
		/// pulses. When neither does, the first bank holding both pulses in the selected colours.
		/// Any other case is handled as an asymmetric one, with the program row given preference.
		/// The caller makes sure the list holds both a prgrow and a prvrow entry, which the two
		/// First calls require.
		/// </summary>
		private void ShouldPulseBanks(List<(IButtonMappings.FlexCSRowType RowType, eAllSwitcherSources OutGoingIncoming, eSwitcherSources Lkr, int ColIndex)> FlexCSPrgPrvRow)
		{
			List<(int buttonindex, ButtonCS btn, NxGenCS.Bank bank)> btnsToSelecfor_colPrg = null;
			var prgInfo = FlexCSPrgPrvRow.First(prgprv => prgprv.RowType == IButtonMappings.FlexCSRowType.prgrow);
			btnsToSelecfor_colPrg = TheFlex.SwitcherRowMappings.GetButtonCSbyColumnIndex(prgInfo.RowType, prgInfo.ColIndex, _stripeRow.StripeRowNum);

			List<(int buttonindex, ButtonCS btn, NxGenCS.Bank bank)> btnsToSelecfor_colPrgPrv = null;
			var prvInfo = FlexCSPrgPrvRow.First(prgprv => prgprv.RowType == IButtonMappings.FlexCSRowType.prvrow);
			btnsToSelecfor_colPrgPrv = TheFlex.SwitcherRowMappings.GetButtonCSbyColumnIndex(prvInfo.RowType, prvInfo.ColIndex, _stripeRow.StripeRowNum);

			if (btnsToSelecfor_colPrg != null && btnsToSelecfor_colPrgPrv != null)
			{
				// What we want to do... 
				// is nothing if the stripe is NOT selected...
				// based on the program button, colour the bank btns based on current selected stripe - 

				if (btnsToSelecfor_colPrg.Any(colPrg => colPrg.bank == _stripeRow.BankMode) && btnsToSelecfor_colPrgPrv.Any(colPrg => colPrg.bank == _stripeRow.BankMode))
				{
					foreach (var bank in TheFlex.SwitcherRowMappings.GetBanksAllowed())
					{
						var btnCS = TheFlex.SurfaceCntrlLoader.GetBtnCS(bank.ToString(), _stripeRow.StripeRowNum);
						if (btnCS != null)
						{
							if (bank == _stripeRow.BankMode)
							{
								btnCS.ColourOn = "0x0017AA";
								btnCS.ColourOff = "0x001533";
							}
							else
							{
								btnCS.ColourOn = "0xcccc33";
								btnCS.ColourOff = "0x1b1204";
							}
							// Pulsing is cleared on every bank in this case.
							if (btnCS.ShouldPulse)
							{
								btnCS.ShouldPulse = false;
							}
						}
						else
						{
							Debug.Fail("couldnt't find btnCS for bank " + bank.ToString() + "stripenumber " + _stripeRow.StripeRowNum.ToString() + "?");
						}
					}
				}
				else
				{
					var coloursSet = false;
					if (!btnsToSelecfor_colPrg.Any(colPrg => colPrg.bank == _stripeRow.BankMode) && !btnsToSelecfor_colPrgPrv.Any(colPrg => colPrg.bank == _stripeRow.BankMode))
					{
						// this is a PW
						var btnCSIntersectFound = btnsToSelecfor_colPrg.Select(colPrg => colPrg.bank).ToList().Intersect(btnsToSelecfor_colPrgPrv.Select(colPrg => colPrg.bank).ToList()).ToList();
						if (btnCSIntersectFound != null && btnCSIntersectFound.Count > 0)
						{
							foreach (var bank in TheFlex.SwitcherRowMappings.GetBanksAllowed())
							{
								var btnCS = TheFlex.SurfaceCntrlLoader.GetBtnCS(bank.ToString(), _stripeRow.StripeRowNum);
								if (btnCS != null)
								{
									if (btnCSIntersectFound.First() == bank)
									{
										btnCS.ColourOn = "0x0017AA";
										btnCS.ColourOff = "0x001533";
										btnCS.ShouldPulse = true;
									}
									else
									{
										btnCS.ColourOn = "0xcccc33";
										btnCS.ColourOff = "0x1b1204";
										btnCS.ShouldPulse = false;
									}
								}
								else
								{
									Debug.Assert(false, "couldnt't find btnCS for bank " + bank.ToString() + "stripenumber " + _stripeRow.StripeRowNum.ToString() + "?");
								}
							}
							// When no bank holds both, the asymmetric branch below runs instead.
							coloursSet = true;
						}
					}

					if (!coloursSet)
					{
						bool foundInDirect = false;
						bool foundInProgram = false;
						// Here... we are left with scenario of asymmetric assignment... not the best but exit when found...
						// Preference is given to the ProgRow
						var AllReversedBanks = TheFlex.SwitcherRowMappings.GetBanksAllowed().OrderBy(e => e == _stripeRow.BankMode ? 0 : 1);
						foreach (var bank in AllReversedBanks)
						{
							var btnCS = TheFlex.SurfaceCntrlLoader.GetBtnCS(bank.ToString(), _stripeRow.StripeRowNum);
							if (btnCS != null)
							{
								// The && binds tighter than ||, and these tests look at the
								// current bank, not the loop bank: while program or preview has a
								// button in the current bank and that side has not been marked
								// yet, the loop bank is coloured, blue for program first and then
								// green for preview, with no pulse.
								if (btnsToSelecfor_colPrg.Any(colPrg => colPrg.bank == _stripeRow.BankMode) && !foundInDirect || btnsToSelecfor_colPrgPrv.Any(colPrg => colPrg.bank == _stripeRow.BankMode) && !foundInProgram)
								{
									if (btnsToSelecfor_colPrg.Any(colPrg => colPrg.bank == bank))
									{
										btnCS.ColourOn = "0x0000A8"; // Dark Blue
										btnCS.ColourOff = "0x00000B";
										foundInDirect = true;
									}
									else if (btnsToSelecfor_colPrgPrv.Any(colPrg => colPrg.bank == bank))
									{
										btnCS.ColourOn = "0x00A800"; // Dark Green
										btnCS.ColourOff = "0x000B00";
										foundInProgram = true;
									}
									btnCS.ShouldPulse = false;
								}
								else if (btnsToSelecfor_colPrg.Any(colPrg => colPrg.bank == bank) && !foundInDirect || btnsToSelecfor_colPrgPrv.Any(colPrg => colPrg.bank == bank) && !foundInProgram)
								{
									if (btnsToSelecfor_colPrg.Any(colPrg => colPrg.bank == bank) && !foundInDirect)
									{
										btnCS.ColourOn = "0x0000A8"; // Dark Blue
										btnCS.ColourOff = "0x00000B";
									}
									else if (btnsToSelecfor_colPrgPrv.Any(colPrg => colPrg.bank == bank) && !foundInProgram)
									{
										btnCS.ColourOn = "0x00A800"; // Dark Green
										btnCS.ColourOff = "0x000B00";
									}
									btnCS.ShouldPulse = true;
								}
								else
								{
									btnCS.ColourOn = "0xcccc33";
									btnCS.ColourOff = "0x1b1204";
									btnCS.ShouldPulse = false;
								}
							}
							else
							{
								Debug.Assert(false, "couldnt't find btnCS for bank " + bank.ToString() + "stripenumber " + _stripeRow.StripeRowNum.ToString() + "?");
							}
						}
					}
				}
			}

			// Whichever branch ran, the row's bank colours are applied at the end.
			_stripeRow.SetBankUiColour();
		}

		public override void TurnOffSelectSrcMain()
		{
		}

		public override void SetSelectCamBtnBlink(bool YesBlink)
		{
			// The select_cam button is shared by both rows, so it is looked up with row type None.
			var btnSrcCS = TheFlex.SurfaceCntrlLoader.GetBtnCS("select_cam", StripeRow.StripeRowType.None);
			if (btnSrcCS != null)
			{
				btnSrcCS.ShouldBlinkUsingBtnColours = YesBlink;
				lock (ProcessOutgoingMsgs.objLock)
				{
					TheFlex.BtnColourScheme.UpdateSelectCam();
					ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
				}
			}
		}

		public override bool GetDDRLoop(out int PresetIndex)
		{
			// This surface has no DDR loop preset; callers always get -1 and false.
			PresetIndex = -1;

			return false;
		}

		public override void OnFollowPreviewCHanged(bool IsFollowPreview)
		{
			TheFlex.IsFollowPreview = IsFollowPreview;
		}

		/// <summary>
		/// Works out which input counts as selected for follow preview, leaving an empty id and a
		/// null column when no rule applies. Select-input mode, when not set to main, wins; next
		/// comes the column stored for the flex's stripe; last, with follow preview on, the
		/// joystick column, which falls back to source B of the first switcher model when none is
		/// set.
		/// </summary>
		public override void GetFollowPreviewSelectedInput(out string selected_source_is, out Column colSelected)
		{
			selected_source_is = string.Empty;
			colSelected = null;

			if (!TheFlex.IsSelectCamSetToMain && TheFlex.IsSelectInput)
			{
				selected_source_is = TheFlex.TheJoyRockerShortcutGenerator.SelectedColummn.Id;
				colSelected = TheFlex.TheJoyRockerShortcutGenerator.SelectedColummn;
				return;
			}

			if (TheFlex.StripeMode != Stripe.None)
			{
				if (ProcessSourceChanges.ColumnPerStripe.TryGetValue(TheFlex.StripeMode, out var col))
				{
					selected_source_is = col.Id;
					colSelected = col;
				}
			}
			else if (TheFlex.IsFollowPreview)
			{
				selected_source_is = TheFlex.TheJoyRockerShortcutGenerator.SelectedColummn?.Id;
				if (string.IsNullOrEmpty(selected_source_is))
				{
					var modelPlus8 = Switcher.ListOfTheSwitcherViewModels.First();
					if (modelPlus8 != null)
					{
						// Setting the source here changes the joystick selection, so the fallback
						// also alters the shared state read afterwards.
						TheFlex.TheJoyRockerShortcutGenerator.SetSource(modelPlus8.TheSwitcherPaneData.OutSimInpData.SourceBColumn().Id, false);
						selected_source_is = TheFlex.TheJoyRockerShortcutGenerator.SelectedColummn?.Id;
					}
				}
				colSelected = TheFlex.TheJoyRockerShortcutGenerator.SelectedColummn;
			}
		}

		/// <summary>
		/// Applies a transition delegate string such as "main_background|main_dsk2" to this row.
		/// The stripe prefix comes from the first flag matched in the order main, v1 to v8, then
		/// previz; if no string is passed, the stored "&lt;prefix&gt;_delegate" state is used. Each
		/// layer button is toggled by whether the string contains its name, and the row's
		/// FlexCSTransitionDelegates flags are kept in step; in the example, background and dsk2
		/// are set and dsk1, dsk3 and dsk4 are cleared.
		/// </summary>
		public override void UpdateTransitionDelegates(string ReturnedDelegates = "")
		{
			string stripemode;

			if (_stripeRow.StripeMode.HasFlag(Stripe.Main))
			{
				stripemode = "main";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V1Stripe))
			{
				stripemode = "v1";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V2Stripe))
			{
				stripemode = "v2";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V3Stripe))
			{
				stripemode = "v3";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V4Stripe))
			{
				stripemode = "v4";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V5Stripe))
			{
				stripemode = "v5";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V6Stripe))
			{
				stripemode = "v6";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V7Stripe))
			{
				stripemode = "v7";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V8Stripe))
			{
				stripemode = "v8";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.LED_Wall))
			{
				stripemode = "previz";
			}
			else
			{
				stripemode = string.Empty;
			}

			if (string.IsNullOrEmpty(ReturnedDelegates))
			{
				var stateName = new StringBuilder(stripemode);
				stateName.Append("_delegate");

				ReturnedDelegates = TheShortCut.GetState(stateName.ToString()) as string;
			}

			if (!string.IsNullOrEmpty(ReturnedDelegates))
			{
				// With an empty prefix, StartsWith matches any string, so a row whose stripe has
				// none of the listed flags still applies whatever delegates it is given.
				if (ReturnedDelegates.StartsWith(stripemode))
				{
					// Nothing is updated until the surface's buttons have been loaded.
					if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
					{
						if (TheFlex.TbarLeds != null)
						{
							TheFlex.TbarLeds.TransDelegate = ReturnedDelegates;
						}

						var backgroundPcs = TheFlex.SurfaceCntrlLoader.GetBtnCS("background", _stripeRow.StripeRowNum);
						if (backgroundPcs != null)
						{
							backgroundPcs.IsToggled = ReturnedDelegates.Contains("background");
							if (backgroundPcs.IsToggled)
							{
								_stripeRow.FlexCSTransitionDelegates |= NxGenCS.TransitionDelegates.background;
							}
							else
							{
								_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.background;
							}
						}

						var dsk1Pcs = TheFlex.SurfaceCntrlLoader.GetBtnCS("dsk1", _stripeRow.StripeRowNum);
						if (dsk1Pcs != null)
						{
							if (ReturnedDelegates.Contains("dsk1"))
							{
								dsk1Pcs.IsToggled = true;
								if (ReturnedDelegates.Contains("dsk1"))
								{
									_stripeRow.FlexCSTransitionDelegates |= NxGenCS.TransitionDelegates.dsk1;
								}
								else
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk1;
								}
							}
							else
							{
								dsk1Pcs.IsToggled = false;
								if (!ReturnedDelegates.Contains("dsk1"))
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk1;
								}
							}
						}

						var dsk2Pcs = TheFlex.SurfaceCntrlLoader.GetBtnCS("dsk2", _stripeRow.StripeRowNum);
						if (dsk2Pcs != null)
						{
							if (ReturnedDelegates.Contains("dsk2"))
							{
								dsk2Pcs.IsToggled = true;
								if (ReturnedDelegates.Contains("dsk2"))
								{
									_stripeRow.FlexCSTransitionDelegates |= NxGenCS.TransitionDelegates.dsk2;
								}
								else
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk2;
								}
							}
							else
							{
								dsk2Pcs.IsToggled = false;
								if (!ReturnedDelegates.Contains("dsk2"))
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk2;
								}
							}
						}

						var dsk3Pcs = TheFlex.SurfaceCntrlLoader.GetBtnCS("dsk3", _stripeRow.StripeRowNum);
						if (dsk3Pcs != null)
						{
							if (ReturnedDelegates.Contains("dsk3"))
							{
								dsk3Pcs.IsToggled = true;
								if (ReturnedDelegates.Contains("dsk3"))
								{
									_stripeRow.FlexCSTransitionDelegates |= NxGenCS.TransitionDelegates.dsk3;
								}
								else
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk3;
								}
							}
							else
							{
								dsk3Pcs.IsToggled = false;
								if (!ReturnedDelegates.Contains("dsk3"))
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk3;
								}
							}
						}

						var dsk4Pcs = TheFlex.SurfaceCntrlLoader.GetBtnCS("dsk4", _stripeRow.StripeRowNum);
						if (dsk4Pcs != null)
						{
							if (ReturnedDelegates.Contains("dsk4"))
							{
								dsk4Pcs.IsToggled = true;
								if (ReturnedDelegates.Contains("dsk4"))
								{
									_stripeRow.FlexCSTransitionDelegates |= NxGenCS.TransitionDelegates.dsk4;
								}
								else
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk4;
								}
							}
							else
							{
								dsk4Pcs.IsToggled = false;
								if (!ReturnedDelegates.Contains("dsk4"))
								{
									_stripeRow.FlexCSTransitionDelegates &= ~NxGenCS.TransitionDelegates.dsk4;
								}
							}
						}

						// Only the first set flag, checked in the order background then dsk1 to
						// dsk4, gets its fade and trans buttons refreshed. The synthetic event has
						// no value, so the fade state is read from that layer's model.
						if (_stripeRow.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.background))
						{
							OnSelectFadeChanged(this, new FeedbackEventArgs() { ShortcutName = stripemode + "_background" });
						}
						else if (_stripeRow.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk1))
						{
							OnSelectFadeChanged(this, new FeedbackEventArgs() { ShortcutName = stripemode + "_dsk1" });
						}
						else if (_stripeRow.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk2))
						{
							OnSelectFadeChanged(this, new FeedbackEventArgs() { ShortcutName = stripemode + "_dsk2" });
						}
						else if (_stripeRow.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk3))
						{
							OnSelectFadeChanged(this, new FeedbackEventArgs() { ShortcutName = stripemode + "_dsk3" });
						}
						else if (_stripeRow.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk4))
						{
							OnSelectFadeChanged(this, new FeedbackEventArgs() { ShortcutName = stripemode + "_dsk4" });
						}

						TheFlex.BtnColourScheme.UpdateTransDelegates(ReturnedDelegates);
					}
				}
			}
		}

		/// <summary>
		/// Pulses this row's FTB button while the stripe is fading to black and repaints it when
		/// the fade stops. It uses the same stripe prefix rule as UpdateTransitionDelegates and
		/// acts only on shortcut names that start with that prefix, once buttons are loaded.
		/// </summary>
		public override void UpdateFTB(string shortcutName, bool FTBing)
		{
			string stripe;

			if (_stripeRow.StripeMode.HasFlag(Stripe.Main))
			{
				stripe = "main";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V1Stripe))
			{
				stripe = "v1";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V2Stripe))
			{
				stripe = "v2";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V3Stripe))
			{
				stripe = "v3";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V4Stripe))
			{
				stripe = "v4";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V5Stripe))
			{
				stripe = "v5";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V6Stripe))
			{
				stripe = "v6";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V7Stripe))
			{
				stripe = "v7";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.V8Stripe))
			{
				stripe = "v8";
			}
			else if (_stripeRow.StripeMode.HasFlag(Stripe.LED_Wall))
			{
				stripe = "previz";
			}
			else
			{
				stripe = string.Empty;
			}

			if (!string.IsNullOrEmpty(shortcutName))
			{
				if (shortcutName.StartsWith(stripe))
				{
					if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
					{
						var btnsFTB = TheFlex.SurfaceCntrlLoader.GetBtnCS("ftb", _stripeRow.StripeRowNum);
						if (btnsFTB != null)
						{
							btnsFTB.ShouldPulse = FTBing;
							if (!FTBing)
							{
								TheFlex.BtnColourScheme.UpdateFTB(_stripeRow.StripeRowNum);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Flashes the take button when the stripe's take shortcut fires. The stripe name is the
		/// first non-None Stripe flag set on the row, in enum order. The button is pressed and,
		/// unless it was already held, released again after 155 ms through Task.Delay; both steps
		/// take the shared lock in PerformTake.
		/// </summary>
		private void OnShortcutTake(object sender, ShortcutEventArgs e)
		{
			var stripemode = string.Empty;
			foreach (Stripe stripe in ControlsHelper.EnumToList<Stripe>())
			{
				if (stripe != Stripe.None && _stripeRow.StripeMode.HasFlag(stripe))
				{
					stripemode = stripe.ToString();
					break;
				}
			}

			if (e.ShortcutName.StartsWith(stripemode))
			{
				var btnTake = TheFlex.SurfaceCntrlLoader.GetBtnCS("take", _stripeRow.StripeRowNum);
				if (btnTake != null)
				{
					var previouslyPressed = btnTake.IsBtnPressed;
					PerformTake(btnTake, true);
					if (!previouslyPressed)
					{
						Task.Delay(155).ContinueWith(_ => { PerformTake(btnTake, false); });
					}
				}
			}
		}

		private void OnShortcutDskTakeChanged(object sender, FeedbackEventArgs fea)
		{
			var stripemode = string.Empty;
			foreach (Stripe stripe in ControlsHelper.EnumToList<Stripe>())
			{
				if (stripe != Stripe.None && _stripeRow.StripeMode.HasFlag(stripe))
				{
					stripemode = stripe.ToString();
					break;
				}
			}

			// The dsk number in the shortcut name picks the button, for example "main_dsk2_take"
			// gives "dskkey2take"; a name without dsk1, dsk2 or dsk3 falls through to dsk4.
			var keyMEBtnCSString = fea.ShortcutName.Contains("dsk1") ? "dskkey1take"
				: fea.ShortcutName.Contains("dsk2") ? "dskkey2take"
				: fea.ShortcutName.Contains("dsk3") ? "dskkey3take"
				: "dskkey4take";

			if (fea.ShortcutName.StartsWith(stripemode))
			{
				var keyMETake = TheFlex.SurfaceCntrlLoader.GetBtnCS(keyMEBtnCSString, _stripeRow.StripeRowNum);
				if (keyMETake != null)
				{
					// Only bool values change the button; any other value is ignored.
					var eea = fea.Value;
					if (eea is bool)
					{
						var isOn = (bool)eea;
						PerformDskTake(keyMETake, isOn);						
					}
				}
			}
		}

		/// <summary>
		/// Mirrors the stripe's auto state on this row's auto button, for names starting with the
		/// stripe name, once buttons are loaded and only for bool values.
		/// </summary>
		private void OnMaMesAutoCHanged(object o, FeedbackEventArgs fea)
		{
			var stripemode = string.Empty;
			foreach (Stripe stripe in ControlsHelper.EnumToList<Stripe>())
			{
				if (stripe != Stripe.None && _stripeRow.StripeMode.HasFlag(stripe))
				{
					stripemode = stripe.ToString();
					break;
				}
			}

			if (fea.ShortcutName.StartsWith(stripemode))
			{
				if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
				{
					var autoBtnCS = TheFlex.SurfaceCntrlLoader.GetBtnCS("auto", _stripeRow.StripeRowNum);
					if (autoBtnCS != null)
					{
						var eea = fea.Value;
						if (eea is bool)
						{
							var value = (bool)eea;
							autoBtnCS.IsToggled = value;
							lock (ProcessOutgoingMsgs.objLock)
							{
								TheFlex.BtnColourScheme.UpdateAuto(_stripeRow.StripeRowNum);
								ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
							}
						}
					}
				}
			}
		}

		private void OnMaMesDskAutoCHanged(object o, FeedbackEventArgs fea)
		{
			var stripemode = string.Empty;
			foreach (Stripe stripe in ControlsHelper.EnumToList<Stripe>())
			{
				if (stripe != Stripe.None && _stripeRow.StripeMode.HasFlag(stripe))
				{
					stripemode = stripe.ToString();
					break;
				}
			}

			// Same mapping as the dsk take handler, but to the "dskkeyNauto" buttons, again
			// defaulting to dsk4.
			var dskKeyBtnCSString = fea.ShortcutName.Contains("dsk1") ? "dskkey1auto"
				: fea.ShortcutName.Contains("dsk2") ? "dskkey2auto"
				: fea.ShortcutName.Contains("dsk3") ? "dskkey3auto"
				: "dskkey4auto";

			if (fea.ShortcutName.StartsWith(stripemode))
			{
				if (TheFlex.SurfaceCntrlLoader.ListOfButtons.Count != 0)
				{
					var keyMEAutoBtnCS = TheFlex.SurfaceCntrlLoader.GetBtnCS(dskKeyBtnCSString, _stripeRow.StripeRowNum);
					if (keyMEAutoBtnCS != null)
					{
						var eea = fea.Value;
						if (eea is bool)
						{
							var value = (bool)eea;
							keyMEAutoBtnCS.IsToggled = value;
							lock (ProcessOutgoingMsgs.objLock)
							{
								TheFlex.BtnColourScheme.UpdateDskAuto(keyMEAutoBtnCS, _stripeRow.StripeRowNum);
								ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies a new delegate string only in Default surface mode, and only when it belongs to
		/// this row's stripe. The owner is the text before the first '_' of its first '|' part, so
		/// "main_background|main_dsk1" belongs to "main"; it must equal the name of the first flag
		/// of the stripe mode.
		/// </summary>
		private void OnMaMesDelegateCHanged(object o, FeedbackEventArgs fea)
		{
			if (_stripeRow != null)
			{
				if (_stripeRow.SurfaceMode == NxGenCS.SurfaceModes.Default)
				{
					if (fea.Value is string delegates && !string.IsNullOrEmpty(delegates))
					{
						if (_stripeRow != null && _stripeRow.StripeMode != Stripe.None)
						{
							var bankStrings = ControlsHelper.DeconstructFlagsV(_stripeRow.StripeMode);
							if (bankStrings != null && bankStrings.Count > 0)
							{
								var stripe = bankStrings.First().ToString();
								var mode = delegates.Split('|')[0].Split('_')[0];
								if (stripe == mode)
								{
									// The delegate buttons and T-bar LEDs are updated in one
									// locked batch and flushed together.
									lock (ProcessOutgoingMsgs.objLock)
									{
										UpdateTransitionDelegates(delegates);
										if (_stripeRow.TbarLeds != null)
										{
											_stripeRow.TbarLeds.TransDelegate = delegates;
										}
										ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
									}
								}
							}
						}
					}
				}
			}
		}

		private void OnMaMesFTBCHanged(object o, FeedbackEventArgs fea)
		{
			// The value is unboxed directly, so it must be a bool; any other value throws
			// InvalidCastException and null throws NullReferenceException.
			var FTBing = (bool)fea.Value;
			lock (ProcessOutgoingMsgs.objLock)
			{
				UpdateFTB(fea.ShortcutName, FTBing);
				ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex);
			}
		}

		/// <summary>
		/// Refreshes the macro names on the LCD when surface_macro changes to a new string, and
		/// only after all switcher presets have loaded. This row's LCD shows the macro names, then
		/// the bottom row's LCD always shows the mappable-delegate macro names, and the value is
		/// stored so a repeat of the same value is skipped.
		/// </summary>
		private void OnSurfaceMacroChanged(object o, FeedbackEventArgs fea)
		{
			if (Switcher.bLoadedAllSwitcherPresetSpecial)
			{
				if (fea.Value is string value)
				{
					// thsi is not good as it is a reptitous loop for each stripe - but as there is no utility changed shortcut...
					if (string.IsNullOrEmpty(_sbPreviousMacros.ToString()) || value.FastNotEquals(_sbPreviousMacros.ToString()))
					{
						var (stripe, switcherModel) = _stripeRow.GetActiveSwitcherModel().First();
						if (TheFlex != null)
						{
							if (TheFlex is FlexDual)
							{
								if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
								{
									((FlexDual)TheFlex).StripeRowBot.LcdDispMan.ShowMacroNames();
								}
								else if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Top)
								{
									((FlexDual)TheFlex).StripeRowTop.LcdDispMan.ShowMacroNames();
								}
								else if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.None)
								{
									Debugger.Break();
								}

								((FlexDual)TheFlex).StripeRowBot.LcdDispMan.ShowMappableUtilDelegatesMacroNames();
								// Clearing and then appending keeps the same builder holding
								// exactly the last handled value.
								_sbPreviousMacros.Length = 0;
								_sbPreviousMacros.Append(value);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles this row's stripe-delegate shortcut. "v1" to "v8" are mapped to "me1" to "me8"
		/// and other values are passed on unchanged. When SetStripe accepts the value, it is
		/// written back to the row's own state name so the state matches the stripe actually set.
		/// </summary>
		private void OnSetStripeDel(object o, ShortcutEventArgs fea)
		{
			var value = fea.Value as string;
			if (value != null)
			{
				if (TheFlex != null && TheFlex is FlexDual)
				{
					if (value.FastEquals("v1", true))
					{
						value = "me1";
					}
					else if (value.FastEquals("v2", true))
					{
						value = "me2";
					}
					else if (value.FastEquals("v3", true))
					{
						value = "me3";
					}
					else if (value.FastEquals("v4", true))
					{
						value = "me4";
					}
					else if (value.FastEquals("v5", true))
					{
						value = "me5";
					}
					else if (value.FastEquals("v6", true))
					{
						value = "me6";
					}
					else if (value.FastEquals("v7", true))
					{
						value = "me7";
					}
					else if (value.FastEquals("v8", true))
					{
						value = "me8";
					}

					if (_stripeRow.SetStripe(value))
					{
						if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Top)
						{
							TheShortCut.SetState("flexdual_set_stripe_delegate_top", value);
						}
						else if (_stripeRow.StripeRowNum == StripeRow.StripeRowType.Bottom)
						{
							TheShortCut.SetState("flexdual_set_stripe_delegate_bot", value);
						}
					}
				}
			}
		}

		#region Interface methods

		/// <summary>
		/// Records the source of an out or mix from a name such as "out3_crosspoint_source", keyed
		/// by the part before the first underscore ("out3"). The utility row is redrawn only when
		/// the selected mappable option, lower-cased, equals that key, or when the option is OUTALL
		/// for outs or MIXALL for mixes.
		/// </summary>
		protected void HandleMixOutStateChanges(object sender, FeedbackEventArgs args)
		{
			var shortcutSplitValues = args.ShortcutName.Split('_').ToList();
			var value = args.Value as string;
			if (value != null)
			{
				if (args.ShortcutName.StartsWith("out"))
				{
					_stripeRow.TheMappableUtil.UtilRow.SourcesPerOuts.AddOrUpdate(shortcutSplitValues.First(), value);
					if (_stripeRow.TheMappableUtil.MapUtilDelSelected.ToString().ToLower().FastEquals(shortcutSplitValues.First()) || _stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.OUTALL)
					{
						// All buttons are untoggled before the new source is set, so only that
						// source stays lit.
						_stripeRow.TheMappableUtil.UtilRow.UnToggleAllBtns();
						_stripeRow.TheMappableUtil.UtilRow.SetOut(value, true);
						_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
					}
				}
				else if (args.ShortcutName.StartsWith("mix"))
				{
					_stripeRow.TheMappableUtil.UtilRow.SourcesPerMixes.AddOrUpdate(shortcutSplitValues.First(), value);
					if (_stripeRow.TheMappableUtil.MapUtilDelSelected.ToString().ToLower().FastEquals(shortcutSplitValues.First()) || _stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MIXALL)
					{
						_stripeRow.TheMappableUtil.UtilRow.UnToggleAllBtns();
						_stripeRow.TheMappableUtil.UtilRow.SetMix(value, true);
						_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the mappable utility row while the REC option is selected, and only for string
		/// values containing '|'.
		/// </summary>
		protected void HandleRecordSettingChanges(object sender, FeedbackEventArgs args)
		{
			if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.REC)
			{
				var shortcutSplitValue = args.Value as string;
				if (shortcutSplitValue != null)
				{
					if (shortcutSplitValue.Contains('|'))
					{
						var parts = shortcutSplitValue.Split('|');
						var stripe = parts[0];
						var recName = parts[1];

						_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the teleprompter utility view on live story changes, except for notifications
		/// marked IsAttaching.
		/// </summary>
		protected void HandleLiveStoryIsPlayingChanges(object sender, FeedbackEventArgs args)
		{
			if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.TELE_PRMT)
			{
				if (!args.IsAttaching)
				{
					_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
				}
			}
		}

		/// <summary>
		/// A record toggle refreshes the utility row only while REC is selected.
		/// </summary>
		private void OnRecordToggledChanged(object o, FeedbackEventArgs fea)
		{
			if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.REC)
			{
				_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
			}
		}

		/// <summary>
		/// Only IsRecording changes from the watched recorders refresh the REC view.
		/// </summary>
		private void Recorder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (_stripeRow.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.REC)
			{
				if (e.PropertyName.FastEquals("IsRecording"))
				{
					_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
				}
			}
		}

		private void OnSetAutoFocusChanged(object o, FeedbackEventArgs fea)
		{
		}

		/// <summary>
		/// nothing here.
		/// </summary>
		/// <param name="col"></param>
		public override void SetCameraFocusAndIris(Column col)
		{
		}

		/// <summary>
		/// Sets the shared focus button from a camera's auto focus. Only cameras whose column is an
		/// Input can light it; any other camera, a missing camera or no selected column turns it
		/// off. With no camera given, the camera is looked up from the joystick's selected column.
		/// </summary>
		internal override void SetFlexSurfaceCameraFocus(Camera camera = null)
		{
			if (camera == null)
			{
				var col = TheFlex.TheJoyRockerShortcutGenerator.SelectedColummn;
				if (col != null)
				{
					var cam = GetCameraByColumn(col);
					if (cam != null)
					{
						var IsToggled = cam.Column.Type == ColumnType.Input ? cam.AutoFocus : false;
						var focusBtncs = TheFlex.SurfaceCntrlLoader.GetBtnCS("focus", StripeRow.StripeRowType.None);
						if (focusBtncs != null)
						{
							focusBtncs.IsToggled = IsToggled;
						}
					}
					else
					{
						var focusBtncs = TheFlex.SurfaceCntrlLoader.GetBtnCS("focus", StripeRow.StripeRowType.None);
						if (focusBtncs != null)
						{
							focusBtncs.IsToggled = false;
						}
					}
				}
				else
				{
					var focusBtncs = TheFlex.SurfaceCntrlLoader.GetBtnCS("focus", StripeRow.StripeRowType.None);
					if (focusBtncs != null)
					{
						focusBtncs.IsToggled = false;
					}
				}
			}
			else
			{
				var IsToggled = camera.Column.Type == ColumnType.Input ? camera.AutoFocus : false;
				var focusBtncs = TheFlex.SurfaceCntrlLoader.GetBtnCS("focus", StripeRow.StripeRowType.None);
				if (focusBtncs != null)
				{
					focusBtncs.IsToggled = IsToggled;
				}
			}
		}

		/// <summary>
		/// Clears the static flag shared by both rows, so the next round of new DDR models can
		/// detach the property handlers again.
		/// </summary>
		public override void ResetHasSentFlexConnected()
		{
			HasSentFlexConnected = false;
		}

		public override void ResetItemsDuringConnection()
		{
			ResetDDRClipInfo();
		}

		/// <summary>
		/// Sets each cached clip field to five spaces, so any incoming clip value other than that
		/// text is sent to the LCD again on the next lcd info event.
		/// </summary>
		private void ResetDDRClipInfo()
		{
			_prevClipIdAndName = "     ";
			_prevClipComment = "     ";
			_prevClipPlaybackSPeed = "     ";
			_prevClipAudioLevel = "     ";
			_prevClipPreset = "     ";
			_prevClipTimeCode = "     ";
			_prevClipCountDown = "     ";
		}

		/// <summary>
		/// Mirrors a talkback state on the shared talk_back button, once default colours are set
		/// up. Before all switcher presets have loaded, only an "on" value is applied; after that,
		/// the button is updated only when its state differs from the new value.
		/// </summary>
		public override void OnTalkBackChanged(object o, FeedbackEventArgs fea)
		{
			if (TheFlex.BtnColourScheme.IsSetupDefaultColours)
			{
				var eea = fea.Value;
				if (eea is bool)
				{
					var IsOn = (bool)eea;
					var talkBackBtnCS = TheFlex.SurfaceCntrlLoader.GetBtnCS("talk_back", StripeRow.StripeRowType.None);
					if (talkBackBtnCS != null)
					{
						if (!Switcher.bLoadedAllSwitcherPresetSpecial)
						{
							if (IsOn)
							{
								talkBackBtnCS.IsToggled = IsOn;
								TheFlex.BtnColourScheme.IsTalkBack();
							}
						}
						else if (talkBackBtnCS.IsToggled != IsOn)
						{
							talkBackBtnCS.IsToggled = IsOn;
							TheFlex.BtnColourScheme.IsTalkBack();
						}
					}
				}
			}
		}

		/// <summary>
		/// The live matte, proc amp, crop and mute handlers below all refresh the mappable utility
		/// row on real changes and ignore the notification raised while attaching.
		/// </summary>
		private void OnOnOFFChromaKeyStateChanged(object o, FeedbackEventArgs fea)
		{
			if (!fea.IsAttaching)
			{
				_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
			}
		}

		private void OnOnOFFProcAmpStateChanged(object o, FeedbackEventArgs fea)
		{
			if (!fea.IsAttaching)
			{
				_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
			}
		}

		private void OnOnOFFCrapStateChanged(object o, FeedbackEventArgs fea)
		{
			if (!fea.IsAttaching)
			{
				_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
			}
		}

		private void OnToggleMuteStateChanged(object o, FeedbackEventArgs fea)
		{
			if (!fea.IsAttaching)
			{
				_stripeRow.TheMappableUtil.ForceEventOnMapUtilDelOptionsChanged();
			}
		}

		/// <summary>
		/// When a macro alias changes, each row's display is refreshed, the bottom row first and
		/// then the top. In macro mode the row's LCD shows the macro names and the macro buttons
		/// are relit. In mappable-delegate mode this happens only when one of MacroBank1 to
		/// MacroBank8 is selected, and any other option leaves the row as it is.
		/// </summary>
		private void MacroExplorerController_MacroNameAliasChanged(object sender, EventArgs e)
		{
			if (((FlexDual)TheFlex).StripeRowBot.TheUtilDelegateMode == StripeRow.UtilDelMode.macro)
			{
				((FlexDual)TheFlex).StripeRowBot.LcdDispMan.ShowMacroNames();
				((DualButtonsColorScheme)TheFlex.BtnColourScheme).LightUpBtnsWithMacroNames();
			}
			else if (((FlexDual)TheFlex).StripeRowBot.TheUtilDelegateMode == StripeRow.UtilDelMode.mappable_util_delegates)
			{
				if (((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank1 ||
					((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank2 ||
					((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank3 ||
					((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank4 ||
					((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank5 ||
					((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank6 ||
					((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank7 ||
					((FlexDual)TheFlex).StripeRowBot.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank8)
				{
					((FlexDual)TheFlex).StripeRowBot.LcdDispMan.ShowMappableUtilDelegatesMacroNames();
					((DualButtonsColorScheme)TheFlex.BtnColourScheme).LightUpBtnsWithMappableUtilDelegateMacroNames();
				}
			}

			if (((FlexDual)TheFlex).StripeRowTop.TheUtilDelegateMode == StripeRow.UtilDelMode.macro)
			{
				((FlexDual)TheFlex).StripeRowTop.LcdDispMan.ShowMacroNames();
				((DualButtonsColorScheme)TheFlex.BtnColourScheme).LightUpBtnsWithMacroNames();
			}
			else if (((FlexDual)TheFlex).StripeRowTop.TheUtilDelegateMode == StripeRow.UtilDelMode.mappable_util_delegates)
			{
				if (((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank1 ||
					((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank2 ||
					((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank3 ||
					((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank4 ||
					((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank5 ||
					((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank6 ||
					((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank7 ||
					((FlexDual)TheFlex).StripeRowTop.TheMappableUtil.MapUtilDelSelected == MappableUtil.MapUtilDelOptions.MacroBank8)
				{
					((FlexDual)TheFlex).StripeRowTop.LcdDispMan.ShowMappableUtilDelegatesMacroNames();
					((DualButtonsColorScheme)TheFlex.BtnColourScheme).LightUpBtnsWithMappableUtilDelegateMacroNames();
				}
			}
		}
		#endregion
	}
}
