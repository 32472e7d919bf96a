/*
 * Keeps one DDR model per index under a single shared root. GetModelAsync creates that root on
 * first use, on a background task. It then grows the list to the requested index and loads that
 * DDR's state from an index-named XML file in the session's DDR folder, falling back to DDRFC4
 * defaults and then to an empty element. Next it fills preset and transition slots and hands the
 * model to the callback, with its change notifications suppressed throughout. Serialize writes
 * back each DDR that reports changes and runs on a 500 ms timer, after ChangedAndSync, on
 * application exit and on Dispose. Switcher-settings events copy program and preview tally state
 * onto each DDR.
 */
using Components.UI.Config;
using Components.UI.PTZ.Models;
using Components.UI.Services.Interfaces.Services;
using Components.UI.VideoControls;
using Ionic.Zip;
using Framework.UI;
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;

namespace Components.UI.DDR.Models
{
    public class AllDDRsModel : RootViewModel, IDisposable
    {
        /// <summary>
        /// Checked and set only under _serialize_lock, so a Serialize call made while another is
        /// running returns at once instead of overlapping it.
        /// </summary>
        private bool _serializing = false;
        private Timer _serializing_timer;
        private object _serialize_lock = new object();
        /// <summary>
        /// Computed during field initialisation, so SessionHandler must already have a directory
        /// when the model is built; files inside are named by DDR index, e.g. 3.xml.
        /// </summary>
        private string _serializing_path = Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), "DDR");

        [VmBinding("DdrsList")]
        public ThreadSafeObservableCollection<DDRModel> DDRs { get; set; } = new ThreadSafeObservableCollection<DDRModel>();

        /// <summary>
        /// Created only when DDRModel.EnableRunLog is set at construction; otherwise it stays null
        /// and GetModelAsync hands null to every DDR.
        /// </summary>
        protected DdrRunLog _ddrRunLog;

        /// <summary>
        /// Set by the service notifier registered in the constructor and null until that callback
        /// runs.
        /// </summary>
        internal ITCHDLiveService TCHDService { get; private set; }

        public AllDDRsModel()
        {
            if (DDRModel.EnableRunLog)
            {
                _ddrRunLog = new DdrRunLog(Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), "Logs\\DDR Run Log\\"));
            }

            // Subscribe to changes notifications
            RegisterList(DDRs);

            // Subscribe to application exit event to save layout
            NetUtilities.InvokeIfNecessary(() =>
            {
                Application.Current.Exit += new ExitEventHandler(ApplicationExit);
            });

            if (!Directory.Exists(_serializing_path))
                Directory.CreateDirectory(_serializing_path);

            // First tick after 500 ms, then every 500 ms on a thread-pool thread; a tick writes
            // nothing unless some DDR's GetChanges reports changes.
            _serializing_timer = new Timer((object c) => { Serialize(); }, null, 500, 500);

            ((Framework.UI.Video.RootViewModel)Components.UI.PTZ.Models.Config.switcherSettings).DataChanged += _switcherSettings_DataChanged;

            ServiceResolver.AddServiceNotifier<ITCHDLiveService>((service) => {
                TCHDService = service;            
            });
        }

        /// <summary>
        /// A sender that is not a SettingsUI is ignored. A DDR's TallyObject is looked up once, by
        /// a case-sensitive match of the source's DefaultName against the column Id. After that it
        /// is cached, so later events only copy IsOnProgram and IsOnPreview.
        /// </summary>
        private void _switcherSettings_DataChanged(object sender, EventArgs e)
        {
            var switcherSettings = sender as SettingsUI;

            if (switcherSettings == null)
                return;

            foreach (var ddr in DDRs)
            {
                if (ddr.Column != null)
                {
                    // Get the matching column
                    if (ddr.TallyObject == null)
                    {
                        var t = switcherSettings.VideoSources.FirstOrDefault(x => string.Compare(x.DefaultName, ddr.Column.Id) == 0);
                        if (t != null)
                            ddr.TallyObject = t.Tally;
                    }

                    if (ddr.TallyObject != null)
                    {
                        ddr.OnProgram = ddr.TallyObject.IsOnProgram;
                        ddr.OnPreview = ddr.TallyObject.IsOnPreview;
                    }
                }
            }
        }

        #region "Static members to manage DDR models"

        /// <summary>
        /// Created lazily by GetModelAsync under _rootModelLock; the constructor does not assign
        /// it.
        /// </summary>
        public static AllDDRsModel RootModel { get; private set; }
        private static object _rootModelLock = new object();

        /// <summary>
        /// Gets the DDR model defined by the unique index.
        /// </summary>
        ///
        /// <param name="ddrIndex">Index of the Unique, Video Source for this DDR model.</param>
        /// <param name="numPresets">The numPresets.</param>
        /// <param name="IsHlcPlayback">True if is hlc playback.</param>
        /// <param name="callback">    The callback.</param>
        public static void GetModelAsync(int ddrIndex, int numPresets, bool IsHlcPlayback, Action<DDRModel> callback)
        {
            // Built on the calling thread before Task.Run; for HLC playback the array is empty and
            // the default-fill loop below is skipped anyway.
            var defaultTransitions = IsHlcPlayback ? new string[] { } : Onyx_TransitionCombo.GetDefaultTransitions(true);

            // The rest runs on a thread-pool thread, so the callback is invoked there, not on the
            // caller's thread.
            Task.Run(() =>
            {
                lock (_rootModelLock)
                {
                    if (RootModel == null)
                    {
                        RootModel = new AllDDRsModel();
                    }
                }

                if (RootModel == null)
                {
                    return;
                }

                DDRModel ddr = null;
                lock (_rootModelLock)
                {
                    // Make sure we've got enough DDRs for this input.
                    while (RootModel.DDRs.Count < ddrIndex + 1)
                    {
                        // Appends defaults until the index exists, e.g. ddrIndex 4 with 2 DDRs
                        // adds three models (indices 2, 3, 4); each add raises CollectionChanged
                        // on the registered list.
                        RootModel.AddDefaultDDR(RootModel.DDRs);
                    }

                    ddr = RootModel.DDRs[ddrIndex];

                    // Stall things temporarily
                    ddr.SuppressChanges();

                    // Changes stay suppressed through XML loading and the callback and are
                    // re-enabled only after the callback returns.
                    ddr.IsHlcPlayback = IsHlcPlayback;
                    ddr.DdrRunLog = RootModel._ddrRunLog;

                    // We need at least 9 (L0-8) presets
                    while (ddr.TransitionPresets.Count < 9)
                        ddr.TransitionPresets.Add(string.Empty);

                    // Init default presets if necessary
                    if (!IsHlcPlayback)
                    {
                        // Fills only empty slots, up to the shorter length: with 9 slots and 6
                        // defaults, slots 0-5 get defaults if empty and 6-8 stay empty strings.
                        for (int i = 0; i < Math.Min(ddr.TransitionPresets.Count, defaultTransitions.Length); i++)
                        {
                            if (string.IsNullOrEmpty(ddr.TransitionPresets[i]))
                                ddr.TransitionPresets[i] = defaultTransitions[i];
                        }
                    }

                    // Same path Serialize writes to, e.g. index 2 gives DDR\2.xml.
                    var ddr_xml = Path.Combine(RootModel._serializing_path, string.Format("{0}.xml", ddrIndex));
                    XElement ddr_elm = null;
                    try
                    {
                        if (File.Exists(ddr_xml))
                        {
                            ddr_elm = XElement.Load(ddr_xml);
                        }
                    }
                    catch { } // ignore if load fails, and put in a new element
                    // Fallback order: saved file, then DDRFC4 defaults, then an empty "ddr"
                    // element, so SetXML always receives an element.
                    if (ddr_elm == null)
                    {
                        // Get defaults from FC
                        ddr_elm = DDRFC4.GetXML(ddrIndex);
                    }

                    if (ddr_elm == null)
                    {
                        ddr_elm = new XElement("ddr");
                    }

                    // Runs before SetXML, so out-of-range clips never reach the model.
                    RemoveFaultyClips(ddr_elm);
                    ddr.SetXML(ddr_elm);

                    // We need at least numPresets presets
                    while (ddr.Presets.Count < numPresets)
                        ddr.AddDefaultPreset(ddr.Presets);

                    // If SetXML left no current preset, select index 0; the second check assigns
                    // it directly if setting the index did not.
                    if (ddr.CurrentPreset == null)
                    {
                        ddr.SelectedPresetIndex = 0;
                    }

                    if (ddr.CurrentPreset == null)
                    {
                        ddr.CurrentPreset = ddr.Presets[ddr.SelectedPresetIndex];
                    }

                    // Playback starts on the preset that is currently selected.
                    ddr.PlayingPreset = ddr.CurrentPreset;

                    if (callback != null)
                    {
                        // Invoked while _rootModelLock is held, so other GetModelAsync calls wait
                        // until it returns.
                        callback(ddr);
                    }

                    // Allow changes
                    ddr.UnsuppressChanges();
                }
            });
        }

        /// <summary>
        /// Matches are collected first and removed afterwards, because removing while enumerating
        /// Descendants would disturb the enumeration. An element with no parent is adopted by the
        /// XDocument rather than copied, so the removals then change the caller's element.
        /// </summary>
        private static void RemoveFaultyClips(XElement ddr_elm)
        {
            var xml = new XDocument(ddr_elm);

            List<XElement> take_clips = new List<XElement>();
            foreach (var pres in xml.Descendants("preset"))
            {
                foreach (var elm in pres.Descendants("clip"))
                {
                    // A clip is dropped only when both clipin and clipout exceed 60000000000; a
                    // clip with just one of them out of range is kept. A missing attribute counts
                    // as in range, so the clip is kept.
                    if ((double?)elm.Attribute("clipin") > 60000000000 && (double?)elm.Attribute("clipout") > 60000000000)
                    {
                        take_clips.Add(elm);
                    }
                }
            }

            foreach (var clip in take_clips)
            {
                clip.Remove();
            }
        }

        #endregion

        /// <summary>
        /// Raises the exit event.
        /// </summary>
        ///
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event information.</param>
        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            Serialize();
        }

        /// <summary>
        /// The base call releases the block first, so Changing can turn false before Serialize
        /// checks it; true is returned whatever the base result.
        /// </summary>
        public override bool ChangedAndSync(RootViewModel.ChangeBlock block)
        {
            var ret = base.ChangedAndSync(block);
            Serialize();
            return true;
        }

        /// <summary>
        /// Skips the whole run while another run is active or any ChangeBlock is open. Each DDR
        /// fills a fresh "ddr" element through GetChanges, and only when that returns true is the
        /// file saved and UpdatePlaylistXml called. A failed save is swallowed per DDR, so one bad
        /// file does not stop the rest. The flag is reset in finally.
        /// </summary>
        private void Serialize()
        {
            lock (_serialize_lock)
            {
                if (_serializing || Changing)
                    return;
                _serializing = true;
            }

            try
            {
                foreach (var ddr in DDRs)
                {
                    var xml = new XElement("ddr");

                    if (ddr.GetChanges(xml))
                    {
                        try
                        {
                            xml.Save(Path.Combine(_serializing_path, string.Format("{0}.xml", ddr.DDRIndex)));
                            ddr.UpdatePlaylistXml();
                        }
                        catch { }
                    }
                }
            }
            finally
            {
                lock (_serialize_lock)
                {
                    _serializing = false;
                }
            }
        }

        #region "IDisposable Support"

        /// <summary>
        /// Makes one last Serialize call, which is skipped like any other if a run is active or a
        /// ChangeBlock is open.
        /// </summary>
        public void Dispose()
        {
            Serialize();
        }

        #endregion
    }
}
