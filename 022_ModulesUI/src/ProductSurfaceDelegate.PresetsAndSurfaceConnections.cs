/*
 * Builds label lists for the four LCD strips of connected Gemini control surfaces and tracks which
 * surfaces are connected. Every Show method returns at once unless GeminiConnected is set.
 * Otherwise it loads each strip's labels into every entry of _cSLCDPanelsPerGeminiType with
 * FillByStripFromList and then pushes them out with SendLCDStateForStrip. Procamp and live matte
 * enable flags are packed into one bitmask per bank and written as shortcut states; this is
 * recomputed when an input's flag changes or a surface connects. The connect and disconnect
 * handlers keep _connectedSurfaces, the Gemini flags and the LCD layouts in step, and RSC info
 * messages keep a watchdog timer armed.
 */
using FrameWork.Debug.CLR;
using Framework.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.Record;
using Components.UI.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls.PresetDock;
using Framework.UI.Localization;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        /// <summary>
        /// Shows the mem presets of the switcher assigned to each strip. The strip's assignment is
        /// read from the shortcut state named by the strip key followed by _delegate.
        /// </summary>
        protected void ShowMemPresets()
        {
            if (!GeminiConnected)
                return;

            // Maps the shortcut-state prefix of each strip to the strip number the LCD panels use.
            var theStripes = new Dictionary<string, int>() { { "strip1", 1 }, { "strip2", 2 }, { "strip3", 3 }, { "strip4", 4 } };

            theStripes.ForEach(stripeDel =>
            {
                // A missing or non-string state becomes null through the as cast, so the strip is
                // skipped and its LCD keeps whatever it showed before.
                var switcherName = m_shortKuts.GetState(stripeDel.Key + _delegate) as string;
                if (string.IsNullOrEmpty(switcherName))
                    return;

                // A strip can hold several switcher names joined by '|'. Sorting and taking the
                // first makes the choice independent of order, so "B|A" resolves to "A".
                var multipleSwitchers = switcherName.Split('|').ToList();
                multipleSwitchers.Sort();
                switcherName = multipleSwitchers.FirstOrDefault();

                // Matching compares the exact string form of SwitcherName. The PREVIZ switcher is
                // tried only when no regular switcher matches.
                SwitcherViewModel svm = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switcherName));
                if (null == svm)
                {
                    if (Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switcherName))
                    {
                        svm = Switcher.PREVIZSwitcherVIewModel;
                    }
                }

                if (null != svm)
                {
                    // Each preset is labelled by its DisplayName, or by DisplayIndexString when
                    // the name is null or empty.
                    var theMemList = svm.MemPresetDockModel.MemPresets.Select(mem => string.IsNullOrEmpty(mem.DisplayName) ? mem.DisplayIndexString.ToString() : mem.DisplayName).ToList();
                    // Every panel type is filled for this strip before any of them is sent.
                    _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                    {
                        geminiType.Value.FillByStripFromList(stripeDel.Value, theMemList);
                    });
                    _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                    {
                        geminiType.Value.SendLCDStateForStrip(stripeDel.Value);
                    });


                    // The held modifier picks the action the strip's buttons take. Alt selects
                    // clear, Ctrl selects save, and neither selects load; Alt wins when both are
                    // held. Only the matching state is set, to -1.
                    if (_cS.Alt)
                    {
                        m_shortKuts.SetState(stripeDel.Key + "_clear_emem", -1);
                    }
                    else if (_cS.Ctrl)
                    {
                        m_shortKuts.SetState(stripeDel.Key + "_save_to_emem", -1);
                    }
                    else
                    {
                        m_shortKuts.SetState(stripeDel.Key + "_load_from_emem", -1);
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as ShowMemPresets, but it lists the assigned switcher's comp data items and
        /// sets the compbin states.
        /// </summary>
        protected void ShowMaMEComps()
        {
            if (!GeminiConnected)
                return;

            var theStripes = new Dictionary<string, int>() { { "strip1", 1 }, { "strip2", 2 }, { "strip3", 3 }, { "strip4", 4 } };

            theStripes.ForEach(stripeDel =>
            {
                var switcherName = m_shortKuts.GetState(stripeDel.Key + _delegate) as string;
                if (string.IsNullOrEmpty(switcherName))
                    return;

                var multipleSwitchers = switcherName.Split('|').ToList();
                multipleSwitchers.Sort();
                // Split always returns at least one element, and the string is non-empty here, so
                // First has an element to return.
                switcherName = multipleSwitchers.First();

                SwitcherViewModel svm = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switcherName));
                if (null == svm)
                {
                    if (Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switcherName))
                    {
                        svm = Switcher.PREVIZSwitcherVIewModel;
                    }
                }
                if (null != svm)
                {
                    // Each label is the comp's alias, or its index when the alias is empty,
                    // right-padded with spaces to 10 characters. Index 3 becomes "3" plus nine
                    // spaces, and longer aliases keep their full length.
                    var theCompList = svm.TheSwitcherPaneData.CompDataItems.Select(
                        comp => !string.IsNullOrEmpty(comp.Alias) ? comp.Alias.PadRight(10) : comp.Index.ToString().PadRight(10)
                        ).ToList();
                    _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                    {
                        geminiType.Value.FillByStripFromList(stripeDel.Value, theCompList);
                    });
                    _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                    {
                        geminiType.Value.SendLCDStateForStrip(stripeDel.Value);
                    });

                    // Same modifier precedence as for mem presets: Alt deletes, Ctrl saves and
                    // otherwise the strip loads.
                    if (_cS.Alt)
                    {
                        m_shortKuts.SetState(stripeDel.Key + "_delete_compbin", -1);
                    }
                    else if (_cS.Ctrl)
                    {
                        m_shortKuts.SetState(stripeDel.Key + "_save_compbin", -1);
                    }
                    else
                    {
                        m_shortKuts.SetState(stripeDel.Key + "_load_compbin", -1);
                    }
                }

            });
        }

        /// <summary>
        /// Re-sends the current framebuffer_select state, then labels every strip with the numbers
        /// 1 to 10, whatever is assigned to the strip.
        /// </summary>
        protected void ShowFramebufferSelect()
        {
            if (!GeminiConnected)
                return;

            //refresh all panel states
            var fb_frame_mode = m_shortKuts.GetState("framebuffer_select") as int?;
            // The as int? cast yields null when the state is absent or not an int, and the rewrite
            // is then skipped.
            if (fb_frame_mode.HasValue)
            {
                m_shortKuts.SetState("framebuffer_select", fb_frame_mode.Value, string.Empty, true);
            }

            var theStripes = new Dictionary<string, int>() { { "strip1", 1 }, { "strip2", 2 }, { "strip3", 3 }, { "strip4", 4 } };
            theStripes.ForEach(stripeDel =>
            {
                // The labels are the plain strings "1" through "10" and are the same on all four
                // strips.
                var fbfbMems = Enumerable.Range(1, 10).Select(index => $"{index}").ToList();
                _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                {
                    geminiType.Value.FillByStripFromList(stripeDel.Value, fbfbMems);
                });
                _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                {
                    geminiType.Value.SendLCDStateForStrip(stripeDel.Value);
                });
            });
        }

        /// <summary>
        /// Labels every strip with the numbers 1 to 16; unlike ShowFramebufferSelect, no shortcut
        /// state is re-sent first.
        /// </summary>
        protected void ShowFrameBufferDataPreset()
        {
            if (!GeminiConnected)
                return;

            var theStripes = new Dictionary<string, int>() { { "strip1", 1 }, { "strip2", 2 }, { "strip3", 3 }, { "strip4", 4 } };

            theStripes.ForEach(stripeDel =>
            {
                // Builds the strings "1" through "16" again for each strip.
                var fbfbPresets = Enumerable.Range(1, 16).Select(index => $"{index}").ToList();
                _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                {
                    geminiType.Value.FillByStripFromList(stripeDel.Value, fbfbPresets);
                });
                _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                {
                    geminiType.Value.SendLCDStateForStrip(stripeDel.Value);
                });
            });
        }

        /// <summary>
        /// Works the same way as ShowFrameBufferDataPreset, putting the labels 1 to 16 on every
        /// strip.
        /// </summary>
        protected void ShowFrameBufferAnimationPreset()
        {
            if (!GeminiConnected)
                return;

            var theStripes = new Dictionary<string, int>() { { "strip1", 1 }, { "strip2", 2 }, { "strip3", 3 }, { "strip4", 4 } };

            theStripes.ForEach(stripeDel =>
            {
                var fbfbAnimatons = Enumerable.Range(1, 16).Select(index => $"{index}").ToList();
                _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                {
                    geminiType.Value.FillByStripFromList(stripeDel.Value, fbfbAnimatons);
                });
                _cSLCDPanelsPerGeminiType.ForEach(geminiType =>
                {
                    geminiType.Value.SendLCDStateForStrip(stripeDel.Value);
                });
            });
        }

        /// <summary>
        /// Hooks the procamp and matte enable notifications of each column that has an input, so
        /// any change recomputes the bitmasks for all banks. Each call attaches new handlers
        /// without removing earlier ones.
        /// </summary>
        protected void WatchProcampAndLiveMatteChanges()
        {
            foreach (Column vmColumn in ColumnList.GetColumnList())
            {
                if (null != vmColumn.Input)
                {
                    vmColumn.Input.Procamp.PropertyChanged += (sender, e) =>
                    {
                        // Procamp reports through PropertyChanged, so only changes to IsUiEnabled
                        // trigger a recompute. The matte has a dedicated event that always
                        // triggers one.
                        if (e.PropertyName == ("IsUiEnabled"))
                            SetProcampAndLiveMatteEnableStates();
                    };

                    vmColumn.Input.Matte.IsUiEnabledChanged += (sender, e) =>
                    {
                        SetProcampAndLiveMatteEnableStates();
                    };
                }
            }
        }

        /// <summary>
        /// For each connected surface and bank, builds bitmasks where bit i is set when the input
        /// named at position i of that bank has the flag enabled. A null restrictToSurfaceBank
        /// processes every bank; otherwise only the matching bank is processed.
        /// </summary>
        protected void SetProcampAndLiveMatteEnableStates(SurfaceBank? restrictToSurfaceBank = null)
        {
            if (_lookupDictionary != null)
            {
                foreach (var surface in _lookupDictionary.Keys.Select(k => k.Surface).Distinct())
                {
                    if (_connectedSurfaces.Contains(surface))
                    {
                        // Makes sure the surface has a cache entry. This method itself writes no
                        // values into it.
                        if (!_surfaceStateCache.ContainsKey(surface))
                        {
                            _surfaceStateCache[surface] = new Dictionary<string, int>();
                        }

                        // Bank numbers are gathered from every key regardless of surface. Each is
                        // combined with the row "main", so only banks stored under that row are
                        // found by the lookup below.
                        foreach (int bank in _lookupDictionary.Keys.Select(k => k.Bank).Distinct())
                        {
                            var currentBank = new SurfaceBank(_surfaceProduct, surface, "main", bank);
                            // The comparison uses the whole SurfaceBank: product, surface, row and
                            // bank.
                            if (!restrictToSurfaceBank.HasValue || restrictToSurfaceBank.Value == currentBank)
                            {
                                // Find out what procamp state the name on the screen correspond to
                                int procampValueForBank = 0;
                                int livematteValueForBank = 0;
                                if (_lookupDictionary.ContainsKey(currentBank))
                                {
                                    // Counting and SetState run inside the delegate given to
                                    // BeginInvokeIfNecessary. The counters are declared inside the
                                    // bank loop, so each delegate adds into its own pair.
                                    Framework.UI.NetUtilities.BeginInvokeIfNecessary(() =>
                                    {
                                        // Bit i stands for position i. For names [A, B, C] where
                                        // only A and C have procamp enabled, the mask is 1 + 4 =
                                        // 5. A name that matches no column, or a column without an
                                        // input, leaves its bit clear.
                                        for (int i = 0; i < _lookupDictionary[currentBank].Count; i++)
                                        {
                                            string nameOnScreen = _lookupDictionary[currentBank][i];
                                            var column = ColumnList.GetColumnList().GetColumnByName(nameOnScreen);
                                            if (null != column && column.Input != null)
                                            {
                                                // Math.Pow returns a double that is cast back to
                                                // int, giving the same value as 1 << i for the
                                                // positions used here.
                                                procampValueForBank += column.Input.Procamp.IsUiEnabled ? (int)Math.Pow(2, i) : 0;
                                                livematteValueForBank += column.Input.Matte.IsUiEnabled ? (int)Math.Pow(2, i) : 0;
                                            }
                                        }

                                        // Send the state to Shortuts for the surface to use

                                        var state_procamp = $"{surface}_bank{bank.ToString()}_toggle_procamp";
                                        // The state key has the form surface_bankN_toggle_procamp,
                                        // for example with bank 2 it ends in
                                        // _bank2_toggle_procamp.
                                        m_shortKuts.SetState(state_procamp, procampValueForBank);
                                        var state_lm = $"{surface}_bank{bank.ToString()}_toggle_livematte";
                                        m_shortKuts.SetState(state_lm, livematteValueForBank);
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Before initialization the raw name is only queued in _startupConnectedSurfaces.
        /// Afterwards the surface is registered, cached state is replayed and the bitmasks are
        /// recomputed. forceRefreshState repeats the replay for a surface that is already
        /// registered.
        /// </summary>
        private void HandleSurfaceConnected(string newSurface, bool forceRefreshState = false)
        {
            if (!_IsInitialized)
            {
                _startupConnectedSurfaces.Add(newSurface);
                return;
            }
            _connectedSurfacesByName.Add(newSurface);

            //translate the name if translation exists
            var surfaceName = newSurface;
            // The translation is looked up by raw name. _connectedSurfaces and the panel map use
            // the translated name, while _connectedSurfacesByName and Switcher.SurfacesConnected
            // get the raw one.
            if (_surfaceNameTranslations.ContainsKey(surfaceName))
            {
                surfaceName = _surfaceNameTranslations[surfaceName];
            }
            if (!_connectedSurfaces.Contains(surfaceName) || forceRefreshState)
            {
                if (!_connectedSurfaces.Contains(surfaceName))
                {
                    _connectedSurfaces.Add(surfaceName);
                    DebugOut.FrameworkDebugOutput($"{surfaceName}connected", "UISURF");
                    // Any translated name containing _gemini gets an LCD layout. A name equal to
                    // _geminiJR gets panels built with (2, 2) and the geminijr format; any other
                    // gets (4, 3) and the gemini format. Assigning by key replaces an existing
                    // layout.
                    if (surfaceName.Contains(_gemini))
                    {
                        _cSLCDPanelsPerGeminiType[surfaceName] = surfaceName.FastEquals(_geminiJR) ? new ControlSurfaceLCDPanels(2, 2, "panel{0}_row{1}_geminijr") : new ControlSurfaceLCDPanels(4, 3, "panel{0}_row{1}_gemini");
                        GeminiConnected = true;
                    }
                }

                //Refresh all state in this case
                var surfaceData = new Dictionary<string, int>();
                // Replays every cached state for this surface. Enumerating a copy keeps the loop
                // valid even if the cache changes while SetState runs.
                if (_surfaceStateCache.TryGetValue(surfaceName, out surfaceData))
                {
                    foreach (var kvp in new Dictionary<string, int>(surfaceData))
                    {
                        m_shortKuts.SetState(kvp.Key, kvp.Value);
                    }
                }

                // Recomputes the masks for all connected surfaces, not just the new one.
                SetProcampAndLiveMatteEnableStates();
            }

            if (surfaceName.Contains(_gemini))
            {
                // Uses the same zero-delay Debounce call on debounceRSCTimer as the
                // manual-disconnect path in OnSurfaceConnectedInfo.
                debounceRSCTimer.Debounce(0, null, null, DispatcherPriority.Normal, null, true);
                // Compares the raw name with each model's SurfaceName, and only the first match is
                // marked connected.
                if (gemini26.SurfaceName.Equals(newSurface))
                    gemini26.Connected = true;
                else if (gemini23.SurfaceName.Equals(newSurface))
                    gemini23.Connected = true;
                else if (gemini.SurfaceName.Equals(newSurface))
                    gemini.Connected = true;
                else if (geminijr.SurfaceName.Equals(newSurface))
                    geminijr.Connected = true;

                // These two calls run on every Gemini connect, including forced refreshes of a
                // surface that is already connected.
                PrepareMacroSurfaceNames();

                ResetGemini();
            }

            Switcher.SurfacesConnected.Add(newSurface);

            if (surfaceName.Contains(_gemini))
            {
                // GeminiConnect runs as a continuation about 999 ms later, after this handler has
                // returned. The task is discarded.
                _ = Task.Delay(999).ContinueWith(_ => Switcher.GeminiConnect(GeminiEventArgs.Geminis.Connected));
            }
        }

        /// <summary>
        /// Returns the highest bank from 1 to 3 that has a strip1 lookup entry. The Gemini JR key
        /// is used when geminijr is connected, otherwise _gemini when gemini26 is. The result is -1
        /// when neither is connected or no bank has an entry.
        /// </summary>
        private int GetGeminiBanksAllowed4ConnectedSurface()
        {
            var _maxAllowedBanks = -1;
            var key = geminijr.Connected ? _geminiJR : gemini26.Connected ? _gemini : string.Empty;
            if (!string.IsNullOrEmpty(key))
            {
                foreach (int bank in Enumerable.Range(1, 3))
                {
                    var currentBank = new SurfaceBank(_surfaceProduct, key, "strip1", bank);
                    List<string> names;
                    // The loop does not stop at a gap, so entries for banks 1 and 3 return 3.
                    if (_lookupDictionary.TryGetValue(currentBank, out names))
                        _maxAllowedBanks = bank;
                }
            }
            return _maxAllowedBanks;
        }

        /// <summary>
        /// For each Gemini type with panels, reads the default names for the fifth row type in bank
        /// 1. It then records one macro name per strip prefix and name position under the key
        /// type|prefix. Skip(4).First() throws if _rowTypes has fewer than five entries.
        /// </summary>
        private void PrepareMacroSurfaceNames()
        {
            if (GeminiConnected)
            {
                foreach (var kvp in _cSLCDPanelsPerGeminiType)
                {
                    var bankAndStrip = new SurfaceBank(_surfaceProduct, kvp.Key, _rowTypes.Skip(4).First(), 1);
                    List<string> names;
                    if (_defLookupDictionary.TryGetValue(bankAndStrip, out names))
                    {
                        var sb = new StringBuilder();
                        foreach (var stripes_pre in _stripes_prefix)
                        {
                            // The stored string depends only on the position. The second name with
                            // prefix P yields P followed by _cS_PROG_row and 2.
                            foreach (var (fx, i) in names.Select((x, i) => (x, i)))
                            {
                                sb.Append(stripes_pre).Append(_cS_PROG_row).Append(i + 1);
                                m_GeminiMacroNamesPerGeminiTypePIPEdStripe.AddOrUpdateList(kvp.Key + "|" + stripes_pre, sb.ToString());
                                // Clears the builder so the next name starts empty.
                                sb.Length = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the connect bookkeeping. The debug line is written only when the name has a
        /// translation.
        /// </summary>
        private void HandleSurfaceDisconnected(string oldSurface)
        {
            //translate the name if translation exists
            var surfaceName = oldSurface;
            if (_surfaceNameTranslations.ContainsKey(surfaceName))
            {
                surfaceName = _surfaceNameTranslations[surfaceName];
                DebugOut.FrameworkDebugOutput($"{surfaceName}disconnected", "UISURF");
            }
            _connectedSurfaces.Remove(surfaceName);

            // Matched against the raw name, as in the connect path.
            if (gemini26.SurfaceName.Equals(oldSurface))
                gemini26.Connected = false;
            else if (gemini23.SurfaceName.Equals(oldSurface))
                gemini23.Connected = false;
            else if (gemini.SurfaceName.Equals(oldSurface))
                gemini.Connected = false;
            else if (geminijr.SurfaceName.Equals(oldSurface))
                geminijr.Connected = false;

            _connectedSurfacesByName.Remove(oldSurface);
            // GeminiConnected is cleared only when the departing name contains _gemini and no
            // entry equal to _gemini remains in _connectedSurfaces.
            if (!_connectedSurfaces.Contains(_gemini) && surfaceName.Contains(_gemini))
            {
                GeminiConnected = false;
                Switcher.GeminiConnect(GeminiEventArgs.Geminis.None);
            }
        }
        /// <summary>
        /// A non-string event value reaches the handler as null.
        /// </summary>
        private void OnSurfaceConnected(object sender, ShortcutEventArgs e)
        {
            HandleSurfaceConnected(e.Value as string);
        }

        private void OnSurfaceDisconnected(object sender, ShortcutEventArgs e)
        {
            HandleSurfaceDisconnected(e.Value as string);
        }

        /// <summary>
        /// Handles RSC info strings. "rsc connected" followed by latency and multiplier parts sets
        /// the watchdog interval and arms the lost-connection notice. "rsc ping" repeats the
        /// Debounce call with that interval. "manual disconnected" re-arms the timer with zero
        /// delay and posts a disconnect notice.
        /// </summary>
        private void OnSurfaceConnectedInfo(object sender, ShortcutEventArgs e)
        {
            if (e.Value is string aValue)
            {
                if (aValue.StartsWith("rsc connected"))
                {
                    // check whether there is anything we need to do when rsc connection got established
                    var aList = aValue.Split(":").ToList();
                    if (null != aList)
                    {
                        // The message needs exactly three parts: a double latency and an int
                        // multiplier. "rsc connected:1" has only two parts and falls through to
                        // the else branch.
                        if (aList.Count == 3 && int.TryParse(aList.ElementAt(2), out var latency_multiplier) && double.TryParse(aList.ElementAt(1), out var latency)) //"rsc connected:1:60" = latency interval: multiplier
                        {
                            // Worked example for "rsc connected:1:60": latency parses as 1 and the
                            // multiplier as 60, so the watchdog window is 1 * (60 + 1) * 1000 =
                            // 61000 ms. The cast applies to the whole product, so a fractional
                            // latency such as 1.5 keeps its fraction when multiplying.
                            rsc_ping_intervale = (int)(latency * (latency_multiplier + 1) * 1000);
                            debounceRSCTimer.Debounce(rsc_ping_intervale, _ =>
                            {
                                NotificationSystem.Instance.AddMessage($"RSC Lost Connection... {_surfaceProduct} will likely need a reboot to reestablish connection.", PriorityLevel.RSC_IFNO, false, false);
                            });
                        }
                        else
                        {
                            // A malformed message breaks into an attached debugger and otherwise
                            // does nothing, keeping the previous interval.
                            if (Debugger.IsAttached)
                                Debugger.Break();
                        }
                    }
                }
                else if (aValue.FastEquals("manual disconnected"))
                {
                    // Calls Debounce with zero delay, then posts the disconnect notice and resets
                    // the remote surface notification.
                    debounceRSCTimer.Debounce(0, null, null, DispatcherPriority.Normal, null, true);
                    NotificationSystem.Instance.AddMessage("Surface Disconnected", PriorityLevel.DisconnectEvent);
                    m_shortKuts.ResetRemoteGeminiSurfaceNotification();
                }
                else if (aValue.FastEquals("rsc ping"))
                {
                    // Pings re-arm the watchdog only when the stored interval is nonzero. A
                    // connect message whose product is zero, such as a latency of 0, makes pings
                    // have no effect.
                    if (rsc_ping_intervale != 0)
                    {
                        debounceRSCTimer.Debounce(rsc_ping_intervale, _ =>
                        {
                            NotificationSystem.Instance.AddMessage($"RSC Lost Connection... {_surfaceProduct} will likely need a reboot to reestablish connection.", PriorityLevel.RSC_IFNO, false, false);
                        });
                    }
                }
            }
        }
    }
}
