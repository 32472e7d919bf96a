/*
 * Lets one combine-video input pick an external video input as its alpha matte, and pushes that
 * choice into the external input routing, the combine configuration and the saved session. The
 * constructor seeds the choice list with a None entry, subscribes to external input changes and
 * restores the saved pick. Each change is queued to the UI dispatcher, which rebuilds the list
 * from the current external inputs and restores the pick again. Setting CurrentAlphaSource drives
 * the rest in order: the enabled flag, format matching, routing destinations, then the combine
 * input's alpha link.
 */
using System;
using Framework.UI.Video.External;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Framework.UI.Video;
using System.ComponentModel;
using Framework.UI.Video.CombineVideo;
using Components.UI.Config;
using System.Windows;
using Input = Framework.UI.Video.CombineVideo.Input;
using FrameWork;
using FrameWork.Versions.CLR;

namespace Components.UI.Ext
{
    /// <summary>
    /// Raises PropertyChanged for InputNum, AlphaIndex, HasAlphaEnabled and CurrentAlphaSource,
    /// each only when the value actually changes.
    /// </summary>
    public class AlphaMatteSourceInput : INotifyPropertyChanged, IDisposable
    {
        private int m_InputNum;
        private object m_CurrentAlphaSource;
        private bool m_HasAlphaEnabled;
        public ThreadSafeObservableCollection<Input> CombineInputs { get; set; } =
            new ThreadSafeObservableCollection<Input>();
        public ThreadSafeObservableCollection<ExternalSourceModel> ExternalAlphaSources { get; set; } =
            new ThreadSafeObservableCollection<ExternalSourceModel>();
        /// <summary>
        /// Index of the combine input slot that carries the matte for this input; the constructor
        /// replaces the -1 default.
        /// </summary>
        private int m_AlphaIndex = -1;
        /// <summary>
        /// Read once when the type is initialised; only a setting equal to "true", in any letter
        /// case, turns it on, and then a restored selection is always replaced by None.
        /// </summary>
        public static bool UsingMatroxCaptureKeyFill = Access.Setting("/features/using_matrox_capture_key_fill").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Static, so it is shared by every instance and each constructor overwrites it with the
        /// settings it was given.
        /// </summary>
        private static InputSettings m_ExtInputSettings;
        private IExtApp m_App;
        private bool _Disposed;

        public AlphaMatteSourceInput(IExtApp theApp, int input_no, InputSettings extInputSetting, Configuration combineInput)
        {
            m_App = theApp;
            m_InputNum = input_no;
            // With a non-negative input count this is input_no + NumInputs, so matte slots follow
            // the regular inputs: input 2 with 4 inputs gives slot 6.
            m_AlphaIndex = Math.Max(input_no, input_no + m_App.NumInputs);

            m_ExtInputSettings = extInputSetting;
            CombineInputs = combineInput.Inputs;

            // Starts with only the None entry; external inputs are added later by the
            // dispatcher-queued rebuild.
            ExternalAlphaSources = new ThreadSafeObservableCollection<ExternalSourceModel> { new NoneSourceModel("None") };

            if (m_ExtInputSettings != null)
            {
                m_ExtInputSettings.DataChanged += OnExtInputSettingsDataChanged;
                // Calling the handler once queues the first rebuild, but it runs later on the
                // dispatcher, so the restore below sees only the None entry.
                OnExtInputSettingsDataChanged(m_ExtInputSettings, EventArgs.Empty);
            }
            DeserializeExtInputAlphaSources();
        }
        void OnExtInputSettingsDataChanged(object sender, EventArgs e)
        {
            // Work is only queued while a WPF dispatcher exists and is not shutting down;
            // otherwise the change is dropped.
            if (Application.Current != null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.HasShutdownStarted)
            {
                try
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The queued action can run after Dispose, when the collections are already
                    // gone.
                    if (_Disposed)
                    {
                        return;
                    }
                    // Rebuild first so the restore below can match a saved name against inputs
                    // that have just appeared.
                    PopulateExtInputSourcesIfNecessary();

                    DeserializeExtInputAlphaSources();
                }));
                }
                catch (TaskCanceledException)
                {
                }
            }
        }
        public int InputNum {
            get { return m_InputNum; }

            set
            {
                if (m_InputNum == value)
                {
                    return;
                }
                m_InputNum = value;
                NotifyPropertyChanged("InputNum");
            }
        }

        /// <summary>
        /// Changing it does not move existing routing keys; the routing methods build their key
        /// from the value current at each call.
        /// </summary>
        public int AlphaIndex {
            get { return m_AlphaIndex; }

            set
            {
                if (m_AlphaIndex == value)
                {
                    return;
                }
                m_AlphaIndex = value;
                NotifyPropertyChanged("AlphaIndex");
            }
        }
        public bool HasAlphaEnabled
        {
            get { return m_HasAlphaEnabled; }

            set
            {
                if (m_HasAlphaEnabled == value)
                {
                    return;
                }
                m_HasAlphaEnabled = value;
                NotifyPropertyChanged("HasAlphaEnabled");
            }
        }
        public object CurrentAlphaSource
        {
            get { return m_CurrentAlphaSource; }

            set
            {
                // Reference comparison, so reselecting the same entry does nothing.
                if (m_CurrentAlphaSource == value)
                {
                    return;
                }
                m_CurrentAlphaSource = value;
                NotifyPropertyChanged("CurrentAlphaSource");
                // Must be set before the calls below, which read HasAlphaEnabled to decide whether
                // to match formats and whether to save None.
                HasAlphaEnabled = CurrentAlphaSource.GetType() != typeof(NoneSourceModel);
                UpdateAlphaSourceFormatNo();
                UpdateExtInputFC3();
                ActAsAlpha(CurrentAlphaSource.GetType() != typeof(NoneSourceModel));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Does nothing until a source is chosen; otherwise removes this slot's routing key from
        /// every external input.
        /// </summary>
        public void ClearExtInputFC3forAlpha()
        {
            if (CurrentAlphaSource == null)
            { return; }
            // Routing key naming the matte slot, e.g. alpha index 6 gives "combvid|6:frame".
            var matte_alpha = $"combvid|{m_AlphaIndex}:frame";
            using (var changeblock = new RootViewModel.ChangeBlock(m_ExtInputSettings))
            {
                // The whole pass is repeated until ChangedAndSync on the settings' owner reports
                // success for this change block.
                do
                {
                    foreach (VideoInput input in m_ExtInputSettings.VideoInputs)
                    {
                        if (input.Fc3DestinationList.Contains(matte_alpha))
                        {
                            // Fc3DestinationList and SwitcherRowsList are parallel lists, so the
                            // entry at the same index is removed from both to keep them aligned;
                            // the bounds checks skip a list that is shorter.
                            int fc3_index = input.Fc3DestinationList.IndexOf(matte_alpha);

                            if (fc3_index >= 0 & fc3_index < input.Fc3DestinationList.Count)
                            {
                                input.Fc3DestinationList.RemoveAt(fc3_index);
                            }
                            if (fc3_index >= 0 & fc3_index < input.SwitcherRowsList.Count)
                            {
                                input.SwitcherRowsList.RemoveAt(fc3_index);
                            }
                        }
                    }
                } while (!m_ExtInputSettings.Owner.ChangedAndSync(changeblock));
            }
        }
        /// <summary>
        /// Routes the matte key to the chosen external input, or clears it for any other source,
        /// and then saves the choice to the session.
        /// </summary>
        public void UpdateExtInputFC3()
        {
            if (CurrentAlphaSource == null)
            { return; }

            var matte_alpha = $"combvid|{m_AlphaIndex}:frame";
            if (CurrentAlphaSource.GetType() == typeof(ExternalInputModel))
            {
                using (var changeblock = new RootViewModel.ChangeBlock(m_ExtInputSettings))
                {
                    do
                    {
                        foreach (VideoInput input in m_ExtInputSettings.VideoInputs)
                        {
                            var matte = (CurrentAlphaSource as ExternalInputModel)?.CurrentVideoInput;
                            // Only the input the chosen source currently points at gets the key,
                            // appended together with the slot number so both lists stay
                            // index-aligned; every other input loses any copy of it.
                            if ((object)input == matte)
                            {
                                if (input != null && !input.Fc3DestinationList.Contains(matte_alpha))
                                {
                                    input.Fc3DestinationList.Add(matte_alpha);
                                    input.SwitcherRowsList.Add(m_AlphaIndex);
                                }
                            }
                            else if (input.Fc3DestinationList.Contains(matte_alpha))
                            {
                                int fc3_index2 = input.Fc3DestinationList.IndexOf(matte_alpha);
                                if (fc3_index2 >= 0 & fc3_index2 < input.Fc3DestinationList.Count)
                                {
                                    input.Fc3DestinationList.RemoveAt(fc3_index2);
                                }
                                if (fc3_index2 >= 0 & fc3_index2 < input.SwitcherRowsList.Count)
                                {
                                    input.SwitcherRowsList.RemoveAt(fc3_index2);
                                }
                            }
                        }
                    } while (!m_ExtInputSettings.Owner.ChangedAndSync(changeblock));
                }
            }
            else
            {
                ClearExtInputFC3forAlpha();
            }
            // Saved under the input number, not the alpha slot; DeserializeExtInputAlphaSources
            // reads the same key back.
            string source_name = $"AlphaSourceName_{m_InputNum}";
            // None when disabled; if enabled but the source is not an ExternalInputModel, the
            // saved value is null.
            string value = (HasAlphaEnabled == false) ? "None" : (CurrentAlphaSource as ExternalInputModel)?.Name;
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute(source_name, value, true);
        }
 
        /// <summary>
        /// Links or unlinks the matte slot in the combine configuration inside a change block
        /// retried until ChangedAndSync succeeds.
        /// </summary>
        public void ActAsAlpha(bool enable)
        {
            if (CurrentAlphaSource == null)
            { return; }

            using (var changeblock = new RootViewModel.ChangeBlock(m_App.CombineVideoConfiguration))
            {
                do
                {
                    // The check reads this input's own ActAsAlphaFor but writes the matte slot:
                    // with input 2 and slot 6, enabling sets slot 6 to act as alpha for 2, while
                    // an input already linked as alpha (0 or above) falls to the else branch,
                    // which clears slot 6 and its routing.
                    if (CombineInputs[m_InputNum].ActAsAlphaFor < 0 && enable)
                    {
                        CombineInputs[m_AlphaIndex].ActAsAlphaFor = m_InputNum;
                        UpdateExtInputFC3();
                    }
                    else
                    {
                        CombineInputs[m_AlphaIndex].ActAsAlphaFor = -1;
                        ClearExtInputFC3forAlpha();
                    }
                } while (!m_App.CombineVideoConfiguration.Owner.ChangedAndSync(changeblock));
            }
        }

        public void UpdateAlphaSourceFormatNo()
        {
            if (CurrentAlphaSource == null)
            { return; }
            // The fill's format comes from the external source selected for this input in the
            // app's controller list; without an external input there, nothing is changed.
            var ext_input_source_ctlr = m_App.ExtInputVideoSourceControllerList[InputNum].CurrentExternalSource as ExternalInputModel;
            if (ext_input_source_ctlr == null)
                return;
            var current_video_input = ext_input_source_ctlr.CurrentVideoInput as Framework.UI.Video.External.Input;
            if (current_video_input != null)
            {
                int current_format_index = current_video_input.FormatNo;
                string current_format_name = current_video_input.FormatNamesList[current_format_index];
                if (CurrentAlphaSource.GetType() == typeof(ExternalInputModel) && HasAlphaEnabled)
                {
                    var alpha_source_ctlr = CurrentAlphaSource as ExternalInputModel;
                    if (alpha_source_ctlr != null)
                    {
                        var in_alpha = alpha_source_ctlr.CurrentVideoInput as Framework.UI.Video.External.Input;
                        if (in_alpha != null)
                        {
                            // Picks the first format whose name equals the fill's,
                            // case-sensitively, so fill and matte share a format; e.g. fill names
                            // [A, B] at FormatNo 1 and matte names [B, A] set the matte to 0. With
                            // no match the matte format is left as is.
                            for (int i = 0; i < in_alpha.FormatNamesList.Count; ++i)
                            {
                                if (current_format_name.Equals(in_alpha.FormatNamesList[i]))
                                {
                                    in_alpha.FormatNo = i;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        void DeserializeExtInputAlphaSources()
        {
            string alpha_source_name = $"AlphaSourceName_{m_InputNum}";
            var value = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute(alpha_source_name);

            // An empty saved value, or the static feature flag, falls back to None.
            if (string.IsNullOrEmpty(value) || UsingMatroxCaptureKeyFill)
            {
                value = "None";
            }

            // Selects the first entry with an exactly equal name; with no match the current
            // selection is kept.
            foreach (var o in ExternalAlphaSources)
            {
                if (value == o.Name)
                {
                    CurrentAlphaSource = o;
                    break;
                }
            }
        }

        void PopulateExtInputSourcesIfNecessary()
        {
            // Rebuilds the choice list against the current external inputs: adds one entry per new
            // input, drops duplicate names and drops entries whose input is not available.
            var extSourcesToAdd = new List<ExternalSourceModel>();
            var extSourcesToRemove = new List<ExternalSourceModel>();

            // Filter for ext input types.
            var extSources = ExternalAlphaSources
                    .Where(x =>
                        (x as ExternalInputModel)?.ExtInput is VideoInput &&
                        x.InputSourceType == InputSourceType.ExtSource
                    ).ToList();

            // The snapshot above is taken before additions, so entries created in this pass are
            // never removed by it; grouping by exact name exposes duplicates.
            var extSourcesDictionary = extSources.GroupBy(x => x.Name)
                                                .ToDictionary(g => g.Key, g => g.ToList());

            // For every ext input.
            foreach (VideoInput ext_input in m_ExtInputSettings.VideoInputs)
            {
                // This lookup is case-sensitive, while the availability check below lowercases and
                // trims names.
                extSourcesDictionary.TryGetValue(ext_input.Name, out var extSourcesForName);

                if (extSourcesForName == null || extSourcesForName.Count == 0)
                {
                    // Missing inputs are added whether or not they are available.
                    extSourcesToAdd.Add(new ExternalInputModel(ext_input.Name, ext_input.Name, true, ext_input)
                    { IsVideoSource = true });
                }
                else if (extSourcesForName.Count > 1)
                {
                    // keep the first one and remove the duplicates.
                    for (int i = 1; i < extSourcesForName.Count; i++) { extSourcesToRemove.Add(extSourcesForName[i]);}
                }
            }
            if (extSourcesToAdd.Count > 0)
            {
                ExternalAlphaSources.AddRange(extSourcesToAdd);
            }

            // names of the available inputs
            IEnumerable<VideoInput> fc4_inputs = m_ExtInputSettings.VideoInputs.Where((VideoInput x) => x.Available);
            HashSet<string> fc4Ids = new HashSet<string>();
            foreach (string name in fc4_inputs.Select((VideoInput x) => x.Name.ToLowerInvariant().Trim()))
            {
                fc4Ids.Add(name);
            }

            // Example: inputs Cam1 (available) and Cam2 (not), with list entries Cam1, Cam1 and
            // Cam3: Cam2 is added, the second Cam1 is removed as a duplicate and Cam3 is removed
            // as unavailable.
            var extsnamestosort = extSources.Where(x => !fc4Ids.Contains(x.Name.ToLowerInvariant().Trim())).ToList();

            // Removals are applied in one call and only when there is something to remove.
            if (extsnamestosort.Count > 0 || extSourcesToRemove.Count > 0)
            {
                for (int i = 0; i < extsnamestosort.Count; ++i)
                {
                    extSourcesToRemove.Add(extsnamestosort[i]);
                }
                ExternalAlphaSources.RemoveRange(extSourcesToRemove);
            }
        }

        #region IDisposable Pattern

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                // Only this path unsubscribes and releases the collections; the static settings
                // reference stays set.
                if (disposing)
                {
                    if (m_ExtInputSettings != null)
                    {
                        m_ExtInputSettings.DataChanged -= OnExtInputSettingsDataChanged;
                    }

                    // The collections are set to null and the owned one disposed; CombineInputs came
                    // from the configuration passed to the constructor, not from this object.
                    if (CombineInputs != null)
                    {
                        CombineInputs = null;
                    }

                    if (ExternalAlphaSources != null)
                    {
                        ExternalAlphaSources.Dispose();
                        ExternalAlphaSources = null;
                    }
                }

                // Set on both paths so queued dispatcher actions and repeat calls return early.
                _Disposed = true;
            }
        }
        #endregion
    }
}
