/*
 * Keeps one observable list of input sources for the UI, combining video and audio inputs from the
 * "ext.input" settings with NDI sources found on the network. InitExtInputSources loads the
 * settings and fills the list, and runs that fill again whenever the settings report changed data.
 * InitRemoteIdentifySources records how many entries are already present and creates the NDI
 * finder. Each RefreshSourceList call reads the finder's current sources, places new ones after
 * the non-NDI entries, drops NDI entries no longer reported, restores saved indices and
 * republishes the "ndi_sources" page as XML. Refresh and Dispose share the finder handle and
 * serialize on one lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;

using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.External;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.WebServer;
using FrameWork.Versions.CLR;

using static FrameWork.Win32Utilities.Utilities;
using static ZennoNia.NDIlib;

namespace Components.UI.Ext
{
    /// <summary>
    /// Owns an unmanaged NDI finder handle, so instances should be disposed; otherwise the
    /// finalizer releases the handle.
    /// </summary>
    public class ExternalInputViewModel:IDisposable
    {
        /// <summary>
        /// Static, so every instance reads and consumes the same saved (label, index) pairs;
        /// RefreshSourceList removes a pair as soon as a newly created online source with that
        /// label takes its index.
        /// </summary>
        private static List<(string, int)> m_DeserializedNDISources = null;

        #region (locals) Field

        private bool _Disposed;
        private InputSettings m_ExtInputSettings;
        
        /// <summary>
        /// Set once by the static constructor; when true, IsMyAddress never reports a source as
        /// this host's own, so local outputs are listed too.
        /// </summary>
        public static bool EnableLocalNdiOutputs;

        /// <summary>
        /// List count captured by InitRemoteIdentifySources and used as the base position for NDI
        /// insertion, so the list should hold its fixed entries before that call.
        /// </summary>
        private int m_NumInputsAlwaysOnline;
        /// <summary>
        /// Unmanaged NDI finder handle; zero means not created or already destroyed, and every user
        /// checks for zero before calling into the library.
        /// </summary>
        private IntPtr _NdiFind = IntPtr.Zero;
        /// <summary>
        /// Serializes RefreshSourceList with the finder release in Dispose, so the handle is not
        /// destroyed while a refresh is reading sources from it.
        /// </summary>
        private object m_RemoteSourcesChangedLock = new object();
        private IExtApp m_App;
        /// <summary>
        /// Set after the first matching Live Call Connect entry is removed, so FilterSourceList
        /// removes at most one such entry over the object's lifetime.
        /// </summary>
        private bool m_liveCallConnectRemoved = false;
        /// <summary>
        /// Holds the published "ndi_sources" page; Dispose disposes it and sets it to null.
        /// </summary>
        protected PageDictionary m_PageDictionary = new PageDictionary();

        /// <summary>
        /// Labels of background outputs that are hidden unless the request comes from the audio
        /// mixer; compared with ControlsHelper.FastEquals.
        /// </summary>
        private static List<string> m_IgnVideoList;
        static ExternalInputViewModel()
        {
            // Any value other than "true", ignoring case, leaves local NDI outputs filtered.
            EnableLocalNdiOutputs = Access.Setting("/features/enable_all_local_ndi_outputs").Equals("true", StringComparison.OrdinalIgnoreCase);

            m_IgnVideoList = new List<string>();
            m_IgnVideoList.Add("Flex In 1");
            m_IgnVideoList.Add("Flex In 2");
            m_IgnVideoList.Add("Flex Microphone");
            m_IgnVideoList.Add("Flex Talkback");
        }
        #endregion

        #region (data members) Properties
        /// <summary>
        /// Single list edited by the settings sync, the NDI refresh and the filter; its positions
        /// decide where new NDI sources are inserted.
        /// </summary>
        public ThreadSafeObservableCollection<ExternalSourceModel> ExtInSourceList { get; set; } = new ThreadSafeObservableCollection<ExternalSourceModel>();
        #endregion

        #region events
        /// <summary>
        /// Raised from RefreshSourceList when at least one source not owned by this host was
        /// reported.
        /// </summary>
        public event EventHandler<EventArgs> NDISourceListUpdated;
        /// <summary>
        /// Raised by PopulateExtInputSourcesIfNecessary when the video or audio sync changed the
        /// list.
        /// </summary>
        public event EventHandler<EventArgs> ExtInputSourceUpdated;
        /// <summary>
        /// Raised once for each saved (label, index) pair that is applied to a newly created
        /// source.
        /// </summary>
        public event EventHandler<NDISourceAppearedArgs> NDISourceAppearedEvent;
        public event EventHandler<NDISourceOfflineArgs> NDISourceOffline;

        #endregion

        #region (internals) Methods

        
        /// <summary>
        /// Only stores the application; the settings and the finder do not exist until
        /// InitExtInputSources and InitRemoteIdentifySources are called.
        /// </summary>
        public ExternalInputViewModel(IExtApp app)
        {
            m_App = app;
            NDISourceOffline?.Invoke(this, new NDISourceOfflineArgs());
        }

        // Query for NDI sources on the network
        public void InitRemoteIdentifySources()
        {
            // Taken on every call, even when the finder already exists, so calling this again
            // after the list has grown moves the NDI insertion base.
            m_NumInputsAlwaysOnline = this.ExtInSourceList.Count;
            // Always find local sources
            find_create_t createParams = new find_create_t()
            {
                p_groups = IntPtr.Zero,
                show_local_sources = true
            };

            // The guard keeps the finder created once; later calls leave the existing handle and
            // the page untouched.
            if (_NdiFind == IntPtr.Zero)
            {
                // Asks for local sources as well as remote ones and passes no group filter; if the
                // call returns zero, refreshes skip the NDI part and only filter.
                _NdiFind = find_create_v2(ref createParams);

                // Update "NDI Sources" page on initialisation regardless of whether sources exists or not
                m_PageDictionary.UpdatePage("ndi_sources", new XElement("ndi_list").ToString().ToString());
            }
        }
        public void InitExtInputSources()
        {
            // Lazy creation keeps the DataChanged handler from being subscribed twice when this
            // method is called repeatedly.
            if (m_ExtInputSettings is null)
            {
                m_ExtInputSettings = new InputSettings("ext.input");
                m_ExtInputSettings.DataChanged += OnExtInputSettingsDataChanged;
            }
            // Runs on every call, so a repeat call also brings the list back in line with the
            // current settings.
            PopulateExtInputSourcesIfNecessary();
        }

        /// <summary>
        /// The finder handle is released here when Dispose was not called.
        /// </summary>
        ~ExternalInputViewModel()
        {
            if (_NdiFind != IntPtr.Zero)
            {
                find_destroy(_NdiFind);
                _NdiFind = IntPtr.Zero;
            }
        }
        
        public InputSettings ExtInputSettings => m_ExtInputSettings;

        public int NumInputsAlwaysOnline => m_NumInputsAlwaysOnline;

        public List<(string, int)> DeserializedNDISources
        {
            get => m_DeserializedNDISources;
            set
            {
                // Reference comparison only: assigning the same list object does nothing, while
                // any other list replaces the pairs for every instance.
                if (m_DeserializedNDISources == value)
                    return;

                m_DeserializedNDISources = value;
            }
        }

        public PageDictionary PageDictionary => m_PageDictionary;

        /// <summary>
        /// Splits a label at its first '(' and a trailing ')': "A (B (C))" gives name "A" and
        /// subName "B (C)", and parsing that subName again gives "B" and "C".
        /// </summary>
        private void ParseNDISourceName(string ndiName, out string name, out string subName)
        {
            name = subName = String.Empty;
            try
            {
                int count = ndiName.IndexOf("(");
                int incl = ndiName.EndsWith(")") ? ndiName.Length - 1 : -1;
                // Without a '(' or without a closing ')' at the end, the whole label becomes the
                // name, untrimmed, and subName stays empty.
                if (count < 0 || incl < 0 || incl < count)
                {
                    name = ndiName;
                }
                else
                {
                    name = ndiName.Substring(0, count).Trim();
                    subName = ndiName.Substring(count + 1, incl - count - 1);
                }
            }
            catch
            {
                // Any exception, such as one from a null label, resets both outputs to empty
                // strings instead of propagating.
                name = subName = String.Empty;
            }
        }
        /// <summary>
        /// NDI sources appear only after InitRemoteIdentifySources; before that, or after Dispose,
        /// a call only runs FilterSourceList. An audio mixer request keeps the ignored background
        /// outputs.
        /// </summary>
        public void RefreshSourceList(RefreshReqComingFrom rqfFrom= RefreshReqComingFrom.NotImportant)
        {
            lock (m_RemoteSourcesChangedLock)
            {
                if (_NdiFind != IntPtr.Zero)
                {
                    uint tempNumSources = 0;
                    // Size of one native source_t, used as the stride when walking the array the
                    // library returns.
                    int inc = Marshal.SizeOf(typeof(source_t));
                    // Returns a pointer to an array of tempNumSources entries held by the library;
                    // each entry is copied into a managed struct below while the lock is held.
                    IntPtr sourcesPtr = find_get_current_sources(_NdiFind, ref tempNumSources);

                    // Insertion base is the fixed entries counted at init plus every non-follow
                    // external, media and HTML entry; for example 2 fixed plus 3 external gives 5,
                    // so the first new NDI source goes to position 5.
                    int indexNdi = m_NumInputsAlwaysOnline;
                    indexNdi += ExtInSourceList.Where(x => x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow).ToList().Count;
                    indexNdi += ExtInSourceList.Where(x => x != null && x.InputSourceType == InputSourceType.MediaSource && !x.IsFollow).ToList().Count;
                    indexNdi += ExtInSourceList.Where(x => x != null && x.InputSourceType == InputSourceType.HtmlSource && !x.IsFollow).ToList().Count;

                    bool newSrcAdded = false;
                    var sourcesFoundInNewList = new List<ExternalSourceModel>();
                    // i is the next insertion slot and moves as sources are placed, so new sources
                    // keep the finder's order relative to each other.
                    int i = indexNdi;
                    for (int s = 0; s < tempNumSources; s++)
                    {
                        var currSource = (source_t)Marshal.PtrToStructure(IntPtr.Add(sourcesPtr, s * inc), typeof(source_t));

                        // Names and URLs are UTF-8 C strings in native memory and are converted
                        // before use.
                        var sourceName = Utf8.Utf8ToString(currSource.p_ndi_name);
                        var sourceAddress = Utf8.Utf8ToString(currSource.p_url_address);

                        // Only add NDI source if it does not belong to us
                        var endPoint = NetUtilities.CreateIPEndPoint(sourceAddress);
                        // Sources published by this host's own enabled outputs are skipped and not
                        // recorded as found, so the removal pass below drops any earlier entry for
                        // them.
                        if (!IsMyAddress(endPoint, sourceName))
                        {
                            // the source is either new and we add it, or is already in our list that we find
                            NDISourceModel ndiSource = null;
                            // A source is identified by URL and label together, both compared
                            // ignoring case; if either one changes, the source is treated as new
                            // and the old entry is removed as missing.
                            var existingSource = ExtInSourceList.Where(src => (src is NDISourceModel && string.Equals((src as NDISourceModel).URL, sourceAddress,
                                                                StringComparison.OrdinalIgnoreCase) &&
                                                                string.Equals((src as NDISourceModel).Label, sourceName, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(); // IP addresses 
                            if (existingSource is null)
                            {
                                ndiSource = new NDISourceModel(sourceName, sourceAddress);
                                // parse the DisplayCategory and subDisplayCategory
                                {
                                    string name = String.Empty;
                                    string subName = String.Empty;
                                    ParseNDISourceName(ndiSource.Label, out name, out subName);

                                    // filter out unwanted background outputs
                                    if (rqfFrom != RefreshReqComingFrom.AudioMixer && m_IgnVideoList.Any(flex => ControlsHelper.FastEquals(subName, flex, true)))
                                        continue;

                                    // With both parts present, e.g. "HOST (Camera)", the text
                                    // before the parenthesis becomes the category and the inner
                                    // text is parsed again for a second level.
                                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(subName))
                                    {
                                        ndiSource.DisplayCategory = name;

                                        //check under case: ZennoNia (Media Player8(SP ME4 BG)
                                        var remainStr = subName;
                                        ParseNDISourceName(remainStr, out name, out subName);
                                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(subName))
                                        {
                                            ndiSource.SubDisplayCategory = name;
                                            ndiSource.DisplayItemLabel = subName;
                                        }
                                        else
                                        {
                                            // With one level only, e.g. "Camera" from "HOST
                                            // (Camera)", the inner text becomes the item label and
                                            // no subcategory is set.
                                            ndiSource.DisplayItemLabel = !string.IsNullOrEmpty(name) ?
                                                                          name : string.Empty;
                                        }
                                    }
                                    else
                                    {
                                        // Fallback for labels without a usable "name (sub)" shape:
                                        // bracketed, quoted and parenthesized spans are cut out to
                                        // form the category, and the first such span with its
                                        // brackets and parentheses stripped becomes the item
                                        // label. "Cam [Front]" gives category "Cam" and item
                                        // "Front". Each greedy .* runs from the first opening
                                        // character to the last closing one of its kind.
                                        string pattern = @"(\[.*\])|("".*"")|('.*')|(\(.*\))";
                                        ndiSource.DisplayCategory = Regex.Replace(ndiSource.Label, pattern, "").Trim();
                                        ndiSource.DisplayItemLabel = Regex.Match(ndiSource.Label, pattern).Value.Replace("[", "").Replace("]", "").Replace("(", "").Replace(")", "");
                                    }//else
                                }//block

                                // Index all NDI sources after the Video External sources and Audio External sources

                                if (i < ExtInSourceList.Count)
                                {
                                    // Within the insertion range the model goes to slot i; a Name
                                    // on the ignore list is inserted only for audio mixer
                                    // requests, and i advances in both cases.
                                    if (m_IgnVideoList.Any(flex => ControlsHelper.FastEquals(ndiSource.Name, flex, true)))
                                    {
                                        if(rqfFrom == RefreshReqComingFrom.AudioMixer)
                                            ExtInSourceList.Insert(i, ndiSource);
                                    }
                                    else
                                        ExtInSourceList.Insert(i, ndiSource);
                                    i++;
                                }
                                else
                                {
                                    if (m_IgnVideoList.Any(flex => ControlsHelper.FastEquals(ndiSource.Name, flex, true)))
                                    {
                                        if (rqfFrom == RefreshReqComingFrom.AudioMixer)
                                            ExtInSourceList.Add(ndiSource);
                                    }
                                    else
                                        ExtInSourceList.Add(ndiSource);
                                    // Past the end the model is appended and i is set to the end,
                                    // so later new sources are appended too.
                                    i = ExtInSourceList.Count;
                                }

                                sourcesFoundInNewList.Add(ndiSource);
                            }
                            else
                            {
                                // An already listed source moves the slot to just after it, so a
                                // new source reported next lands beside it; an existing entry at 6
                                // sends the next insert to 7.
                                i = ExtInSourceList.IndexOf(existingSource) + 1;
                                sourcesFoundInNewList.Add(existingSource);
                            }

                            // Source with saved index found, restore it
                            if (m_DeserializedNDISources != null && ndiSource != null)
                            {
                                // Only newly created sources are matched. The loop removes every
                                // saved pair with this label, advances k only past pairs it keeps,
                                // and raises NDISourceAppearedEvent with the saved label for each
                                // removed pair.
                                int k = 0;
                                while (k < m_DeserializedNDISources.Count)
                                {
                                    // Online is read from the new model; a source not reported
                                    // online leaves its pairs in the list.
                                    if (ndiSource.Label == m_DeserializedNDISources[k].Item1 && ndiSource.Online)
                                    {
                                        if (ndiSource.Index != m_DeserializedNDISources[k].Item2)
                                        {
                                            ndiSource.Index = m_DeserializedNDISources[k].Item2;
                                        }

                                        string src = m_DeserializedNDISources[k].Item1;
                                        m_DeserializedNDISources.RemoveAt(k);

                                        NDISourceAppearedEvent?.Invoke(this, new NDISourceAppearedArgs(src, ndiSource));
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                }
                            }

                            indexNdi++;
                            // Set for every source not owned by this host, whether new or already
                            // listed, so the list-updated event and page rebuild run whenever at
                            // least one such source is reported.
                            newSrcAdded = true;
                        }//if 

                    }//for

                    // Source removed, remove it
                    foreach (var src in ExtInSourceList.Where(src => (src is NDISourceModel && !sourcesFoundInNewList.Contains(src))).ToList())
                    {
                        // Media and HTML types are kept even when the finder no longer reports
                        // them; every other NDI entry missing from this pass is removed.
                        if (src.Type != TypeEnum.Media &&
                            src.Type != TypeEnum.HTML)
                        {
                            ExtInSourceList.Remove(src);
                        }
                    }

                    // Without a subscriber to NDISourceListUpdated, the ndi_sources page is not
                    // rebuilt either.
                    if (newSrcAdded && NDISourceListUpdated != null)
                    {
                        FrameworkDebugOutput("The RSID has triggered", "RSID");
                        NDISourceListUpdated(this, EventArgs.Empty);

                        // Update PageDictionary
                        XElement ndi_list = new XElement("ndi_list");
                        foreach (var src in ExtInSourceList)
                        {
                            {
                                if (src is NDISourceModel ndiSrc)
                                {
                                    // Each NDISourceModel contributes its ToXml element in current
                                    // list order; null elements are skipped, so the page lists
                                    // only sources that produce XML.
                                    var srcElement = ndiSrc.ToXml();
                                    if (srcElement != null)
                                    {
                                        ndi_list.Add(srcElement);
                                    }
                                }
                            }
                        }//foreach

                        // Replaces the whole page content with the rebuilt list.
                        m_PageDictionary.UpdatePage("ndi_sources", ndi_list.ToString());
                    }//if
                }//if

                // Runs on every refresh, inside the lock, even when no finder exists.
                FilterSourceList(rqfFrom);
            }//lock
        }//fn

        /// <summary>
        /// Checks the whole list, not only NDI entries, by DisplayItemLabel.
        /// </summary>
        private void FilterSourceList(RefreshReqComingFrom rqfFrom)
        {
            var callConnectVideoName = "Live Call Connect Video";
            //filter out unwanted background outputs
            for (int i = 0; i < ExtInSourceList.Count; i++)
            {
                // Matching entries are kept for audio mixer requests and removed otherwise; i is
                // stepped back after a removal so the entry that shifts into slot i is checked
                // too.
                if (m_IgnVideoList.Any(flex => ControlsHelper.FastEquals(ExtInSourceList[i].DisplayItemLabel, flex, true)))
                {
                    if (rqfFrom == RefreshReqComingFrom.AudioMixer)
                        continue;
                    ExtInSourceList.Remove(ExtInSourceList[i]);
                    i--;
                }
                else
                {
                    //Live Call Connect Video is an internal ndi source under Identify Sources
                    if (!m_liveCallConnectRemoved && 
                        ExtInSourceList[i].DisplayItemLabel.StartsWith(callConnectVideoName) && 
                        ExtInSourceList[i].DisplayCategory == "Local")
                    {
                        // Only an entry whose item label starts with the Live Call Connect name
                        // and whose category is "Local" is removed, and the flag prevents any
                        // further removal later.
                        ExtInSourceList.Remove(ExtInSourceList[i]);
                        m_liveCallConnectRemoved = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the endpoint's address equals one of this host's IPv4 addresses,
        /// an enabled output uses the same port, the name has no "MIX" and the feature flag is off.
        /// A source on an enabled output port of this host is hidden, but the same port with "MIX"
        /// in its name is listed. A null endpoint or a missing output configuration gives false, so
        /// the source is listed.
        /// </summary>
        private bool IsMyAddress(IPEndPoint endPoint, string sourceName)
        {
            if (endPoint == null)
                return false;

            Configuration cfg = m_App.NetworkOutputConfiguration;
            if (cfg is null)
                return false;

            // Host addresses come from a DNS lookup on every call, once for each source that
            // reaches this point during a refresh.
            IPAddress[] myAddresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress myAddress in myAddresses)
            {
                if (myAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    if (Equals(endPoint.Address, myAddress))
                    {
                        // Contains is case-sensitive, so only upper-case "MIX" exempts a source.
                        if (cfg.Outputs.Any(x =>
                                x != null && 
                                x.IsEnabled && 
                                x.PortNum == endPoint.Port) &&
                                !sourceName.Contains("MIX") &&
                                !EnableLocalNdiOutputs)
                        {
                            return true;
                        }
                    }
                }//if IPv4
            }//foreach

            return false;
        }

        /// <summary>
        /// Runs the sync again whenever the settings object reports changed data.
        /// </summary>
        private void OnExtInputSettingsDataChanged(object sender, EventArgs e) => PopulateExtInputSourcesIfNecessary();

        /// <summary>
        /// Requires InitExtInputSources to have created the settings; video is synced before audio,
        /// and both always run.
        /// </summary>
        public void PopulateExtInputSourcesIfNecessary()
        {
            bool updatedVideo = UpdateVideoSources();
            bool updatedAudio = UpdateAudioSources();
            // Listeners are told when either the audio or the video update reports a change.
            if ((updatedAudio || updatedVideo) && ExtInputSourceUpdated != null)
            {
                ExtInputSourceUpdated(this, EventArgs.Empty);
            }
        }

        private bool UpdateAudioSources()
        {
            // Snapshot of the current audio models taken before any change, so models added below
            // are not counted as unregistered in this pass.
            List<ExternalSourceModel> currSourceList = ExtInSourceList.Where(x =>
            { 
                var externalInput = x as ExternalInputModel;
                return externalInput != null && externalInput.ExtInput is AudioInput; 
            }).ToList<ExternalSourceModel>();
            // Grouped by exact Name so that duplicates of one input can be found; the first of
            // each group is the one kept.
            var sourcesByName = currSourceList.GroupBy(x => x.Name).ToDictionary(g => g.Key, g => g.ToList());
            bool changed = false;
            var audioInputModels = new List<ExternalSourceModel>(); // New input models set
            var removeInputModels = new List<ExternalSourceModel>(); // Excess input models to be removed
            var deviceLevels = new Dictionary<string, int>();
            // Device names are lower-cased to match the lower-cased input names below; a device
            // key may hold several '|'-separated parts.
            var micDevice = Access.Setting("/audio/mic_device").ToLower();
            var micDeviceLevelSetting = Access.Setting("/audio/mic_device_level").ToLower();
            var micClippingWarningLevelSetting = Access.Setting("/audio/mic_clipping_warning_level").ToLower();
            // -1 means no override; only a positive parsed value is applied, and it is read only
            // when a mic device and its level are both set.
            double micClippingWaningLevelOverride = -1.0;
            if (!String.IsNullOrEmpty(micDevice) &&
                !String.IsNullOrEmpty(micDeviceLevelSetting) &&
                Int32.TryParse(micDeviceLevelSetting, out int lvl))
            {
                // Keyed by device name, so if the mic and line-in settings name the same device,
                // the line-in level replaces the mic entry.
                deviceLevels[micDevice] = lvl;
                if (!String.IsNullOrEmpty(micClippingWarningLevelSetting) &&
                    Double.TryParse(micClippingWarningLevelSetting, out double clipping))
                {
                    micClippingWaningLevelOverride = clipping;
                }
            }
            //
            var lineInDevice = Access.Setting("/audio/line_in_device").ToLower();
            var lineInDeviceLevelSetting = Access.Setting("/audio/line_in_device_level").ToLower();
            if (!String.IsNullOrEmpty(lineInDevice) &&
                !String.IsNullOrEmpty(lineInDeviceLevelSetting) &&
                Int32.TryParse(lineInDeviceLevelSetting, out int slvl))
            {
                deviceLevels[lineInDevice] = slvl;
            }
            //
            foreach (AudioInput input in m_ExtInputSettings.AudioInputs)
            {
                // Skipped inputs get no new model here.
                if (input == null || input.Name.Contains("NDI Webcam Audio"))
                    continue;

                sourcesByName.TryGetValue(input.Name, out List<ExternalSourceModel> listAudioSources);
                // No currently existing audio sources
                if (listAudioSources is null || listAudioSources.Count == 0)
                {
                    // Unavailable inputs get no model; an existing model for one is removed below.
                    if (input != null &&
                        input.Available)
                    {
                        // Does windows audio device match any of our audio channels
                        var deviceKey = string.Empty;
                        var deviceLabel = input.Name;
                        foreach (var setting in deviceLevels)
                        {
                            // An input matches a key when every '|'-separated part occurs in its
                            // lower-cased name, e.g. key "usb|mic" matches "USB Audio Mic"; at
                            // most one key is applied per input.
                            var parts = setting.Key.ToLower().Split('|');
                            if (parts.Length > 0 && parts.All(input.Name.ToLower().Contains))
                            {
                                input.WindowsDeviceLevel = setting.Value;
                                // A matched device receives the configured level and a mic gain of
                                // 0.
                                input.WindowsDeviceMicGain = 0;
                                // A key equal to the mic device labels the input "Microphone"; any
                                // other matched key is the line-in device.
                                if (string.CompareOrdinal(setting.Key, micDevice) == 0)
                                {
                                    deviceLabel = "Microphone";
                                    FrameworkDebugOutput($"Using {input.Name} as mic_device: {setting.Key} Level: {setting.Value}", "CUIEXT");
                                    if (micClippingWaningLevelOverride > 0)
                                    {
                                        FrameworkDebugOutput($"Mic clipping level override for {input.Name} set to {micClippingWaningLevelOverride}", "CUIEXT");
                                        input.ClippingLevelOverride = micClippingWaningLevelOverride;
                                    }
                                }
                                else
                                {
                                    FrameworkDebugOutput($"Using {input.Name} as line_in_device: {setting.Key} Level: {setting.Value}", "CUIEXT");
                                    deviceLabel = "Line In";
                                }
                                deviceKey = setting.Key;
                                break;
                            }
                        }
                        if (!string.IsNullOrEmpty(deviceKey))
                        {
                            // Each key is removed once used, so a device setting applies to at
                            // most one input per sync.
                            deviceLevels.Remove(deviceKey);
                        }
                        // Audio models are flagged as not video; their label is the device label
                        // chosen above, or the input name when no key matched.
                        audioInputModels.Add(new ExternalInputModel(input.Name, deviceLabel, false, input)
                            { IsVideoSource = false });
                        changed = true;
                    }
                }
                else if (listAudioSources.Count > 1)
                {
                    // Every model after the first with the same name is queued for removal.
                    for(int i = 1; i < listAudioSources.Count; i++)
                        removeInputModels.Add(listAudioSources[i]);
                }
            }

            if (audioInputModels.Count > 0)
            {
                ExtInSourceList.AddRange(audioInputModels);
                changed = true;
            }
            // Names of available inputs, lower-cased and trimmed; any snapshot model whose name is
            // not in this set is removed, so an input that disappears or becomes unavailable loses
            // its model.
            var fc4AudioIds = new HashSet<string>((from x in m_ExtInputSettings.AudioInputs
                                                where x.Available
                                                select x.Name.ToLowerInvariant().Trim()));
            var notRegistered = (from x in currSourceList where !fc4AudioIds.Contains(x.Name.ToLowerInvariant().Trim()) select x).ToList();
            if (notRegistered.Count > 0 || removeInputModels.Count > 0)
            {
                // Find out which models to remove
                for (int r = 0; r < notRegistered.Count; r++)
                {
                    // Audio input models whose input is no longer available
                    removeInputModels.Add(notRegistered[r]);
                }

                // Duplicates and unregistered models are removed in one call.
                ExtInSourceList.RemoveRange(removeInputModels);
                changed = true;
            }
            // True when any model was added or removed.
            return changed || notRegistered.Count>0;
        }

        private bool UpdateVideoSources()
        {
            // Same sync as UpdateAudioSources, for VideoInput models and without device levels or
            // skipped names.
            List<ExternalSourceModel> currSourceList = ExtInSourceList.Where(x => 
            { 
                var externalInput = x as ExternalInputModel; 
                return externalInput != null && externalInput.ExtInput is VideoInput; 
            }).ToList<ExternalSourceModel>();
            var sourcesByName = currSourceList.GroupBy(x => x.Name).ToDictionary(g => g.Key, g => g.ToList());
            bool changed = false;
            var videoInputModels = new List<ExternalSourceModel>(); // New input models set
            var removeInputModels = new List<ExternalSourceModel>(); // Excess input models to be removed
            foreach (var input in m_ExtInputSettings.VideoInputs)
            {
                sourcesByName.TryGetValue(input.Name, out List<ExternalSourceModel> extInListSource);
                // No currently existing video sources
                if (extInListSource is null || extInListSource.Count == 0)
                {
                    // Video models use the input name as both name and label and are flagged as
                    // video.
                    videoInputModels.Add(new ExternalInputModel(input.Name, input.Name, true, input) { IsVideoSource = true });
                }
                // More than one matching input found
                else if (extInListSource.Count > 1)
                {
                    for (int i = 1; i < extInListSource.Count; i++)
                        removeInputModels.Add(extInListSource[i]);
                }
            }

            if (videoInputModels.Count > 0)
            {
                ExtInSourceList.AddRange(videoInputModels);
                changed = true;
            }
            // Models whose trimmed, lower-cased name matches no available video input are removed
            // below.
            var fc4Ids = new HashSet<string>((from 
                                              x in m_ExtInputSettings.VideoInputs
                                              where x.Available
                                              select x.Name.ToLowerInvariant().Trim()));
            var notRegistered = (from x in currSourceList where !fc4Ids.Contains(x.Name.ToLowerInvariant().Trim()) select x).ToList();
            if (notRegistered.Count > 0 || removeInputModels.Count > 0)
            {
                // Find out which models to remove
                for (int r = 0; r < notRegistered.Count; r++)
                {
                    // Video input models whose input is no longer available
                    removeInputModels.Add(notRegistered[r]);
                }

                ExtInSourceList.RemoveRange(removeInputModels);
                changed = true;
            }

            // True when any model was added or removed.
            return changed;
        }

        #endregion


        #region Disposable
        /// <summary>
        /// Releases the page dictionary and the NDI finder handle once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeat calls do nothing.
            if (!_Disposed)
            {
                if (disposing)
                {
                    // The page dictionary is disposed only on the explicit Dispose path; the
                    // finalizer path does not touch managed objects.
                    if (m_PageDictionary != null)
                    {
                        m_PageDictionary.Dispose();
                        m_PageDictionary = null;
                    }
                    // Same lock as RefreshSourceList, so a running refresh finishes reading
                    // sources before the handle is destroyed.
                    lock (m_RemoteSourcesChangedLock)
                    {
                        if (_NdiFind != IntPtr.Zero)
                        {
                            find_destroy(_NdiFind);
                            // Zeroed so that later refreshes see no handle and skip the NDI part.
                            _NdiFind = IntPtr.Zero;
                        }
                    }
                }
                _Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // The finalizer is suppressed because the handle has already been released here.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
