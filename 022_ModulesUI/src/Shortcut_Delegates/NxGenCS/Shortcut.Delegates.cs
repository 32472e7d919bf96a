// ReSharper disable IdentifierTypo
// ReSharper disable CommentTypo
// ReSharper disable StringLiteralTypo
using System;
using Components.UI.Controls.Utilities;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.UI.CG;
using Components.UI.Controls;
using FrameWork.Data;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.Macros;
using Components.UI.PTZ;
using Components.UI.Record;
using Components.UI.RemoteStreaming;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.StreamUpdate;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Framework.UI.Video;
using System.Collections.Concurrent;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using static Modules.UI.Shortcut_Delegates.NxGenCS.ShortcutGenerator;
using LayerSelection = Modules.UI.Shortcut_Delegates.NxGenCS.ShortcutGenerator.LayerSelection;
#pragma warning disable 414
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
	public partial class JoystickMode
	{
        
        #region Public Enumerations

        /// <summary>
        /// Use [Flags]. It is used to combine various numbers.
        /// First flag should be 1(0001). Then 2(0010), 4(0100), 8(1000), etc.
        /// </summary>
        [Flags]
        public enum JoystickRockerDelegates
        {
            /// <summary>
            /// None is a bit of its own (131072), not zero. A setting for an unknown id holds None,
            /// while an active set emptied by clearing bits equals 0, so the methods below test
            /// against None in some places and against 0 in others.
            /// </summary>
            Bkgd = 1,
            LayerA = 2,
            LayerB = 4,
            /// <summary>
            /// LayerC and LayerD take 64 and 128, above Shuttle's 32. Every member holds a distinct
            /// single bit, so a set of rockers ORs into one value, e.g. Bkgd | LayerA | LayerC = 1
            /// + 2 + 64 = 67.
            /// </summary>
            LayerC = 64,
            LayerD = 128,
            Dsk1 = 8,
            Dsk2 = 16,
            Shuttle = 32,
            Key1 = 256,
            Key2 = 512,
            Dsk3 = 1024,
            Dsk4 = 2048,
            Key3 = 4096,
            Key4 = 8192,
            None = 131072,
            // The joystick table of JoystickMode.SwitcherViewModel.cs names the layers A-D and adds the matte and
            // the PTZ camera as rockers of their own.
            A = LayerA,
            B = LayerB,
            C = LayerC,
            D = LayerD,
            /// <summary>
            /// SetMENumberOfSourcesAndDsks never puts Matte or Ptz into an available set.
            /// </summary>
            Matte = 16384,
            Ptz = 32768
        }
        
        /// <summary>
        /// A setting keeps one Mode as the current mode and an OR of modes as the allowed set.
        /// SetJoystickMode accepts a new mode only when all its bits lie in the allowed set, so
        /// PosScale | Crap | Rot = 7 rejects Focus = 8.
        /// </summary>
        [Flags]
        public enum Mode
        {
            PosScale = 1,
            Crap = 2,
            Rot = 4,
            Focus = 8,
            Reset = 16,
            None = 32,
            // The names JoystickMode.SwitcherViewModel.cs gives the same modes: Effect moves and scales, Surface
            // rotates, Crop crops.
            Effect = PosScale,
            Surface = Rot,
            Crop = Crap
        }
        
        /// <summary>
        /// These are plain sequential keys, not flags. They are the inner keys of the nested
        /// dictionaries that GetJoystickDataForId returns.
        /// </summary>
        public enum XYZRetAxis
        {
            joystick_position_x = 0,
            joystick_position_y = 1,
            rocker_position_z = 2,
            reset = 3
        }
        #endregion

        /// <summary>
        /// Only the sender is passed on; the event args are not used.
        /// </summary>
        private void SwitModel_SwitcherPaneModeChanged(object sender, EventArgs e)
        {
            MEModeChanged(sender);
        }

        private void MEModeChanged(object sender)
        {
            // Senders that are not a SwitcherViewModel are ignored.
            if (sender is SwitcherViewModel switViewModel)
            {
                // SetMENumberOfSourcesAndDsks reads this column's Id, so nothing runs until the
                // pane has a column.
                if (switViewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn is not null)
                {
					// The available set is rebuilt for every pane that changes mode, before
					// checking whether that pane is the one the preview selection follows.
					SetMENumberOfSourcesAndDsks(switViewModel);
					_iflexcs.TheStateUIChanges.GetFollowPreviewSelectedInput(out var documenRetPath, out var parentCol);
					// The rocker generator is re-targeted only when the followed input is
					// non-empty and its parent column is this pane's column.
					if (!string.IsNullOrEmpty(documenRetPath) &&
						switViewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn == parentCol)
					{
						_iflexcs.TheJoyRockerShortcutGenerator.SetSource(switViewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, true);
						// Only FlexDual surfaces refresh their delegate mode and button colours
						// here; the layer selection is reset to None.
						if (_iflexcs is FlexPro.FlexDual flexDual)
						{
							flexDual.UpdateJoystickDelMode();
							_iflexcs.BtnColourScheme.UpdateJoystickMode();
							_iflexcs.BtnColourScheme.UpdateButtonStatesFromLayer(LayerSelection.None);
						}
					}
                }
            }
        }

        /// <summary>
        /// Builds the available rocker set for a pane and stores it in _currentJoystickSetting,
        /// keyed by column Id. The tuple holds (active delegates, current mode, allowed modes,
        /// available delegates).
        /// </summary>
        private void SetMENumberOfSourcesAndDsks(SwitcherViewModel switViewModel)
        {
            // An M_E_Preview pane gets only keys. Any other mode also gets Bkgd and one layer flag
            // per source.
            var bClean = switViewModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.M_E_Preview;
            JoystickRockerDelegates dsks = JoystickRockerDelegates.None;
            JoystickRockerDelegates sources = JoystickRockerDelegates.None;
            if (bClean)
            {
                // Only DSK counts of 2, 3 or 4 map to Key flags; any other count leaves dsks at
                // None.
                if (Versioning.MainNumDSKs == 2)
                {
                    dsks = JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2;
                }
                else if (Versioning.MainNumDSKs == 3)
                {
                    dsks = JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2 | JoystickRockerDelegates.Key3;
                }
                else if (Versioning.MainNumDSKs == 4)
                {
                    dsks = JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2 | JoystickRockerDelegates.Key3 | JoystickRockerDelegates.Key4;
                }
                // The entry is written only when it is missing or its available set changed. An
                // unchanged pane therefore keeps its active delegate and mode. A rewrite resets
                // the active delegate to Key1, the mode to PosScale and the allowed modes to 7.
                if (!_currentJoystickSetting.TryGetValue(switViewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, out var val) || val.Item4 != dsks)
                {
                    _currentJoystickSetting.AddOrUpdate(switViewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, (JoystickRockerDelegates.Key1,
                        Mode.PosScale, Mode.PosScale | Mode.Crap | Mode.Rot, dsks));
                }
            }
            else
            {
                if (Versioning.MainNumDSKs == 2)
                {
                    dsks = JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2;
                }
                else if (Versioning.MainNumDSKs == 3)
                {
                    dsks = JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2 | JoystickRockerDelegates.Key3;
                }
                else if (Versioning.MainNumDSKs == 4)
                {
                    dsks = JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2 | JoystickRockerDelegates.Key3 | JoystickRockerDelegates.Key4;
                }
                // Source counts of 2 to 4 map to LayerA onward; any other count adds no layer
                // bits.
                if (switViewModel.TheSwitcherPaneData.SourcesCount == 2)
                {
                    sources = JoystickRockerDelegates.LayerA | JoystickRockerDelegates.LayerB;
                }
                else if (switViewModel.TheSwitcherPaneData.SourcesCount == 3)
                {
                    sources = JoystickRockerDelegates.LayerA | JoystickRockerDelegates.LayerB | JoystickRockerDelegates.LayerC;
                }
                else if (switViewModel.TheSwitcherPaneData.SourcesCount == 4)
                {
                    sources = JoystickRockerDelegates.LayerA | JoystickRockerDelegates.LayerB | JoystickRockerDelegates.LayerC | JoystickRockerDelegates.LayerD;
                }
                // Example: 2 DSKs and 3 sources give Bkgd | Key1 | Key2 | LayerA | LayerB | LayerC
                // = 1 + 256 + 512 + 2 + 4 + 64 = 839.
                if (!_currentJoystickSetting.TryGetValue(switViewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, out var val) || val.Item4 != (JoystickRockerDelegates.Bkgd | dsks | sources))
                {
                    _currentJoystickSetting.AddOrUpdate(switViewModel.TheSwitcherPaneData.OutSimInpData.TheeColumn.Id, (JoystickRockerDelegates.Bkgd,
                        Mode.PosScale, Mode.PosScale | Mode.Crap | Mode.Rot, JoystickRockerDelegates.Bkgd | dsks | sources));
                }
            }

        }

        /// <summary>
        /// An unknown id yields (None, PosScale, PosScale, None). Callers treat Item4 == None as
        /// "no setting for this id".
        /// </summary>
        internal (JoystickRockerDelegates Del, Mode, Mode, JoystickRockerDelegates BackGroundDelegateValue) GetJoystickDelegateAndMode(string id)
        {
            var data = _currentJoystickSetting.TryGetValue(id, out var retVal)
                ? retVal
                : (JoystickRockerDelegates.None, Mode.PosScale, Mode.PosScale, JoystickRockerDelegates.None);
            return data;
        }
        
        /// <summary>
        /// This is a lazy iterator, so nothing is looked up until the result is enumerated. It
        /// yields a single null when the id has no setting or no shortcuts. It yields nothing at
        /// all when none of the active delegates has a mapping.
        /// </summary>
        internal IEnumerable<FlexDictionaryExtension.NestedDictionary<Mode, 
            FlexDictionaryExtension.NestedDictionary<XYZRetAxis,
                (string, List<string>, double?, double?)>>> GetJoystickDataForId(string id)
        {
            // The shuttle flag picks both the settings table and the shortcut table, so the two
            // always come from the same family.
            var settings = _iflexcs.IsShuttle ? _currentShuttleJoystickSetting : _currentJoystickSetting;
            var shortcutDb = _iflexcs.IsShuttle ? _joystickShuttleSuffixShortcuts : _joystickSuffixShortcuts;
            if (settings.TryGetValue(id, out var data))
            {
                if (shortcutDb.TryGetValue(id, out var shortcutsMappingsForId))
                {
                    // Yields one filtered mapping for each active delegate that has shortcuts,
                    // e.g. two results for LayerA | LayerB.
                    foreach (var joystickRockerDelegate in data.Item1.DeconstructFlags())
                    {
                        if (shortcutsMappingsForId.TryGetValue(joystickRockerDelegate, out var mode))
                        {
                            // Keeps only the entries whose Mode key equals the current mode
                            // (Item2).
                            yield return mode.KeepWhenKeyContains(kv => kv == data.Item2);
                        }
                    }
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Applies the state of the "prgrow" buttons to the followed input's active delegates. It
        /// stores the result and raises the change event, or returns the default tuple without
        /// storing anything.
        /// </summary>
        public ValueTuple<JoystickRockerDelegates, Mode, Mode, JoystickRockerDelegates> SetJoystickModeDelegates(int iDelegate)
        {
            // The method acts only on an NxGenCS surface in Layer mode or on a FlexDual.
            if ((_iflexcs is NxGenCS flexCs && _iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Layer) || _iflexcs is FlexPro.FlexDual)
            {
                _iflexcs.TheStateUIChanges.GetFollowPreviewSelectedInput(out var documenRetPath, out var parentCol);
                if (!string.IsNullOrEmpty(documenRetPath) || _iflexcs.IsSelectCamSetToMain)
                {
                    // When the select camera is set to main, the shared "Main" key replaces the
                    // followed input's path.
                    var previousSetting = GetJoystickDelegateAndMode(_iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath);
                    if (previousSetting.Item4 != JoystickRockerDelegates.None)
                    {
                        // The i-th flag that DeconstructFlagsV yields from the available set is
                        // paired with the i-th button in the "prgrow" group.
                        var vals = previousSetting.Item4.DeconstructFlagsV().Select((x, i) => new { Value = x, Index = i });
                        foreach (var val in vals)
                        {
                            // ElementAt throws when the group has fewer buttons than the available
                            // set has flags.
                            var currentButton = _iflexcs.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow").ElementAt(val.Index);
                            if (currentButton != null)
                            {
                                if (currentButton.IsBtnPressed && previousSetting.Item4.HasFlag(val.Value))
                                {
                                    // if we are pressing the bkgd button set it only, and break out of the loop
                                    if (val.Value == JoystickRockerDelegates.Bkgd)
                                    {
                                        // A pressed Bkgd button makes Bkgd the only active
                                        // delegate. The loop stops there, so later buttons are not
                                        // applied.
                                        previousSetting.Item1 = JoystickRockerDelegates.Bkgd;
                                        break;
                                    }

                                    if (val.Value == JoystickRockerDelegates.Shuttle)
                                    {
                                        previousSetting.Item1 = JoystickRockerDelegates.Shuttle;
                                        break;
                                    }

                                    // Active delegates stay within one group. When a pressed
                                    // button is a DSK and the active set also holds non-DSK flags,
                                    // those flags are removed, e.g. LayerA | Dsk1 becomes Dsk1.
                                    // The Key and Layer branches below do the same for their own
                                    // groups.
                                    if (val.Value.HasAnyFlag(JoystickRockerDelegates.Dsk1 | JoystickRockerDelegates.Dsk2 | JoystickRockerDelegates.Dsk3 | JoystickRockerDelegates.Dsk4))
                                    {
                                        var result = previousSetting.Item1.DeconstructFlagsV().TrueForAll(act => act.HasAnyFlag(JoystickRockerDelegates.Dsk1 | JoystickRockerDelegates.Dsk2 | JoystickRockerDelegates.Dsk3 | JoystickRockerDelegates.Dsk4));
                                        if (!result)
                                            foreach (var input in previousSetting.Item1.DeconstructFlagsV())
                                                if (!input.HasAnyFlag(JoystickRockerDelegates.Dsk1 | JoystickRockerDelegates.Dsk2 | JoystickRockerDelegates.Dsk3 | JoystickRockerDelegates.Dsk4))
                                                    previousSetting.Item1 &= ~input;
                                    }
                                    else if (val.Value.HasAnyFlag(JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2 | JoystickRockerDelegates.Key3 | JoystickRockerDelegates.Key4))
                                    {
                                        var result = previousSetting.Item1.DeconstructFlagsV().TrueForAll(act => act.HasAnyFlag(JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2 | JoystickRockerDelegates.Key3 | JoystickRockerDelegates.Key4));
                                        if (!result)
                                            foreach (var input in previousSetting.Item1.DeconstructFlagsV())
                                                if (!input.HasAnyFlag(JoystickRockerDelegates.Key1 | JoystickRockerDelegates.Key2 | JoystickRockerDelegates.Key3 | JoystickRockerDelegates.Key4))
                                                    previousSetting.Item1 &= ~input;
                                    }
                                    else if (val.Value.HasAnyFlag(JoystickRockerDelegates.LayerA | JoystickRockerDelegates.LayerB | JoystickRockerDelegates.LayerC | JoystickRockerDelegates.LayerD))
                                    {
                                        var result = previousSetting.Item1.DeconstructFlagsV().TrueForAll(act => act.HasAnyFlag(JoystickRockerDelegates.LayerA | JoystickRockerDelegates.LayerB | JoystickRockerDelegates.LayerC | JoystickRockerDelegates.LayerD));
                                        if (!result)
                                            foreach (var input in previousSetting.Item1.DeconstructFlagsV())
                                                if (!input.HasAnyFlag(JoystickRockerDelegates.LayerA | JoystickRockerDelegates.LayerB | JoystickRockerDelegates.LayerC | JoystickRockerDelegates.LayerD))
                                                    previousSetting.Item1 &= ~input;
                                    }
                                    // Only the button at index iDelegate adds its flag. Other
                                    // pressed buttons can still trim the active set to their group
                                    // but add nothing.
                                    if (val.Index == iDelegate)
                                        previousSetting.Item1 |= val.Value;
                                }
                                else
                                {
                                    // A released button clears its flag from the active set.
                                    previousSetting.Item1 &= ~val.Value;
                                }
                            }
                        }

                        // When every bit has been cleared, the default tuple is returned and the
                        // stored setting is left unchanged.
                        if (previousSetting.Item1 == 0)
                        {
                            return (JoystickRockerDelegates.None, Mode.PosScale, Mode.PosScale, JoystickRockerDelegates.None);
                        }

                        // The setting must be stored before the event fires, because handlers may
                        // read it back through GetJoystickDelegateAndMode.
                        _currentJoystickSetting[_iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath] = previousSetting;
                        OnJoystickDelegateOrModeChanged();
                        return previousSetting;
                    }
                }
            }
            return (JoystickRockerDelegates.None, Mode.PosScale, Mode.PosScale, JoystickRockerDelegates.None);
        }

        /// <summary>
        /// Changes only the current mode of the followed input, or of "Main", on a FlexDual. Any
        /// rejection returns the default tuple and stores nothing.
        /// </summary>
        public ValueTuple<JoystickRockerDelegates, Mode, Mode, JoystickRockerDelegates> SetJoystickMode(Mode newMode)
        {
            if (_iflexcs is FlexPro.FlexDual)
            {
                _iflexcs.TheStateUIChanges.GetFollowPreviewSelectedInput(out var documenRetPath, out var parentCol);
                if (!string.IsNullOrEmpty(documenRetPath) || _iflexcs.IsSelectCamSetToMain)
                {
                    var previousSetting = GetJoystickDelegateAndMode(_iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath);
                    if (previousSetting.Item4 != JoystickRockerDelegates.None)
                    {
                        // HasFlag requires every bit of newMode to be allowed, so a combined
                        // request such as PosScale | Focus fails when Focus is not allowed.
                        if (previousSetting.Item3.HasFlag(newMode))
                        {
                            previousSetting.Item2 = newMode;
                            _currentJoystickSetting[_iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath] = previousSetting;
                            // The new mode is written to the trace with the category "New Joystick
                            // Mode".
                            Trace.WriteLine(previousSetting.Item2, "New Joystick Mode");
                            OnJoystickDelegateOrModeChanged();
                            return previousSetting;
                        }
                    }
                }
            }
            return (JoystickRockerDelegates.None, Mode.PosScale, Mode.PosScale, JoystickRockerDelegates.None);
        }
        

		/// <summary>
		/// Merges the requested rocker flags into the active delegates of the followed input or
		/// "Main". Returns true once the surface check passes, even if no input is followed or no
		/// setting exists.
		/// </summary>
		public bool SetJoystickModeDelegates(JoystickRockerDelegates joylayerMode, bool ForceUpdate = false, string ChangingSelectCam = "")
		{
            if (joylayerMode == JoystickRockerDelegates.None)
            {
                return false;
            }
            // The non-short-circuit | lets ForceUpdate skip the surface-mode check for any
            // surface.
            if (((_iflexcs is NxGenCS flexCs && _iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Layer) || _iflexcs is FlexPro.FlexDual) | ForceUpdate)
			{
				_iflexcs.TheStateUIChanges.GetFollowPreviewSelectedInput(out var documenRetPath, out var parentCol);
				// A request tagged with a camera other than the followed one is dropped, unless
				// the select camera is set to main.
				if (!_iflexcs.IsSelectCamSetToMain && !string.IsNullOrEmpty(ChangingSelectCam) && !string.IsNullOrEmpty(documenRetPath) && Components.UI.Controls.ControlsHelper.FastNotEquals(ChangingSelectCam, documenRetPath))
				{
					return false;
				}
				if (!string.IsNullOrEmpty(documenRetPath) || _iflexcs.IsSelectCamSetToMain)
				{
					var previousSetting = GetJoystickDelegateAndMode(_iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath);
					// ForceUpdate clears the active set to 0. Because 0 differs from None, the
					// merge below still runs, and only the requested flags become active.
					if (ForceUpdate) previousSetting.Item1 = 0;
					// An unknown id has None as its active set, so it is skipped without being
					// stored.
					if (previousSetting.Item1 != JoystickRockerDelegates.None)
					{
                        // Example: with available Bkgd | LayerA | LayerB = 7 and active LayerA =
                        // 2, a request for LayerB gives 6. With ForceUpdate the same request gives
                        // 4.
                        foreach (var d in previousSetting.Item4.DeconstructFlagsV())
                        {
                            if (joylayerMode.HasFlag(d))
                            {
                                if (previousSetting.Item4.HasFlag(d))
                                    previousSetting.Item1 |= d;
                                else
                                    previousSetting.Item1 &= ~d;
                            }
                        }

						// When the request shares no bits with the available set, the first
						// available flag becomes active, so the stored active set is never 0.
						if (previousSetting.Item1 == 0)
						{
							var singleFirst =
								previousSetting.Item4.GetIndividualFlags().First();
							previousSetting.Item1 |= singleFirst;
						}
						_currentJoystickSetting[_iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath] = previousSetting;
						// After a Bkgd request on a MixEffect, Background or SuperSource column,
						// the mode switches to PosScale if it is allowed. The change event then
						// comes only from SetJoystickMode, which raises it only on a FlexDual.
						if (joylayerMode == JoystickRockerDelegates.Bkgd)
						{
							if (parentCol.Type == ColumnType.MixEffect || parentCol.Type == ColumnType.Background ||
								parentCol.Type == ColumnType.SuperSource)
							{
								if (_currentJoystickSetting[_iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath].Item3.HasFlag(Mode.PosScale))
                                    SetJoystickMode(Mode.PosScale);
							}
							else
							{
								OnJoystickDelegateOrModeChanged();
							}
						}
						else
						{
							OnJoystickDelegateOrModeChanged();
						}
					}
				}
				return true;
			}
			return false;
        }
		
		/// <summary>
		/// Reapplies a camera's joystick delegates, as GetJoystickDelegateAndMode gave them, to the
		/// followed input or "Main": the active delegates that lie in the available set
		/// (backgroundDelegateValue) stay active, or the first available one when none does; the
		/// mode is kept. Returns false when nothing is available or no input is followed.
		/// </summary>
		public bool ProcessJoystickMode(JoystickRockerDelegates delegates, JoystickRockerDelegates backgroundDelegateValue)
		{
			// An empty available set means there is nothing to apply.
			if (backgroundDelegateValue == JoystickRockerDelegates.None)
			{
				return false;
			}
			_iflexcs.TheStateUIChanges.GetFollowPreviewSelectedInput(out var documenRetPath, out _);
			if (string.IsNullOrEmpty(documenRetPath) && !_iflexcs.IsSelectCamSetToMain)
			{
				return false;
			}
			// GetJoystickDelegateAndMode supplies the mode and allowed modes. An unknown id
			// therefore gets PosScale as both its current and its only allowed mode.
			string id = _iflexcs.IsSelectCamSetToMain ? "Main" : documenRetPath;
			var setting = GetJoystickDelegateAndMode(id);
			setting.Item4 = backgroundDelegateValue;
			// Example: delegates Key1 | LayerA = 258 with available Bkgd | Key1 | Key2 = 769 gives
			// Key1 = 256.
			setting.Item1 = delegates & backgroundDelegateValue;
			if (setting.Item1 == 0)
			{
				// When nothing overlaps, the first individual available flag is used, so the
				// stored active set is not 0.
				setting.Item1 = backgroundDelegateValue.GetIndividualFlags().First();
			}
			_currentJoystickSetting[id] = setting;
			OnJoystickDelegateOrModeChanged();
			return true;
		}

		/// <summary>
		/// The event is raised with a null sender and EventArgs.Empty, so handlers must read the
		/// new state from this class. When there are no subscribers, nothing happens.
		/// </summary>
		void OnJoystickDelegateOrModeChanged()
        {
            JoystickDelegateOrModeChanged?.Invoke(null, EventArgs.Empty);
        }
	}

	/// <summary>
	/// A parameterless public type over LazySingleton&lt;NDItoSurfaceConnection&gt;. Its
	/// constructor has an empty body, so all behaviour comes from the base class.
	/// </summary>
	public class LazyNDItoSurfaceConnection : LazySingleton<NDItoSurfaceConnection>
	{
        public LazyNDItoSurfaceConnection()
        {
		}
	}
}
