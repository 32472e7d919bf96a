/*
 * Holds one preset of the DDR: an ordered, bindable list of clips plus the playback settings
 * (speed, single-clip, loop, autoplay and its transitions) that apply to it. Setters store the
 * value, raise change notifications and, where playback depends on them, ask the parent DDRModel
 * to rebuild the playlist or refresh its states. Selection is kept in two linked forms,
 * SelectedClip and SelectedClipIndex, and each setter updates the other; the cycle ends because
 * every setter returns early on an unchanged value. A time-limited Loading flag suppresses
 * playlist rebuilds and index bookkeeping while clip info is fetched in the background in batches.
 * GetXML and SetXML write and read the preset, reusing existing ClipModel instances when
 * reloading.
 */
using Components.UI.Config;
using Components.UI.DDR.QuickTimeStubs;
using Framework.UI;
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using static FrameWork.Data.DDR.all_ddrs.Types;
using static FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types;
using System.IO;

namespace Components.UI.DDR.Models
{
    public partial class PresetModel : ViewModel
    {
        #region fields

        private double _projectDuration;
        private double _projectTime;
        private double _currentTime;
        private double _currentEmbeddedTime;
        private bool _singleModeEnabled = true;
        private bool _loop;
        private bool _autoplayEnabled;
        private DateTime? _lastLoadingTime;
        private ClipModel _selectedClip;
        private ClipModel _playingClip;
        private object _loadLock = new object();
        /// <summary>
        /// -1 means no clip is selected; AssignSelectedClip maps any out-of-range index to a null
        /// SelectedClip.
        /// </summary>
        private int _selectedClipIndex = -1;
        /// <summary>
        /// Starts at 100, the same value SetXML falls back to when the "speed" attribute is
        /// missing.
        /// </summary>
        private double _speed = 100;
        private bool _enabled = true;
        private string _name;
        private bool _isWarningOn;
        private int _autoplaySwitcherIndex;
        private autoplay_transition_type_enum _autoplayInTransitionType;
        private autoplay_transition_type_enum _autoplayOutTransitionType;
        private int _autoplayInSelectedTransitionIndex;
        private int _autoplayOutSelectedTransitionIndex;
        private bool _onPGMAutoplay;
        private double _replaySpeed = 100;

        #endregion

        #region properties

        [VmBinding("ClipsList")]
        public ThreadSafeObservableCollection<ClipModel> Clips { get; set; } = new ThreadSafeObservableCollection<ClipModel>();

        #endregion

        #region methods

        /// <summary>
        /// Registers the clip list with the base ViewModel and subscribes to its changes so the
        /// selected clip is recomputed from the stored index after every add, remove or move.
        /// </summary>
        public PresetModel(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            RegisterList(Clips);
            Clips.CollectionChanged += Clips_CollectionChanged;
        }

        /// <summary>
        /// Re-reads the clip at the stored index, so if an insert shifts the list, SelectedClip
        /// follows the index rather than the previous object.
        /// </summary>
        private void Clips_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AssignSelectedClip(SelectedClipIndex);
        }

        public override void Init()
        {
            base.Init();
        }

        #endregion

        #region methods

        public double ProjectDuration
        {
            get { return _projectDuration; }
            set
            {
                if (value == _projectDuration) return;
                _projectDuration = value;
                NotifyPropertyChanged("ProjectDuration", false);
            }
        }

        public double ProjectTime
        {
            get { return _projectTime; }
            set
            {
                if (value == _projectTime) return;
                _projectTime = value;
                NotifyPropertyChanged("ProjectTime", false);
            }
        }

        public double CurrentTime
        {
            get { return _currentTime; }
            set
            {
                if (value == _currentTime) return;
                _currentTime = value;
                NotifyPropertyChanged("CurrentTime", false);
            }
        }

        public double CurrentEmbeddedTime
        {
            get { return _currentEmbeddedTime; }
            set
            {
                if (value == _currentEmbeddedTime) return;
                _currentEmbeddedTime = value;
                NotifyPropertyChanged("CurrentEmbeddedTime", false);
            }
        }

        /// <summary>
        /// Setting the speed also pushes the new value to the parent's playlist settings on every
        /// change.
        /// </summary>
        [VmBinding]
        [RoutedShortcut("_playspeed")]
        public double Speed
        {
            get { return _speed; }
            set
            {
                if (value == _speed) return;
                var old = _speed;
                _speed = value;
                NotifyPropertyChanged("Speed", true);

                // Leaving speed 0 un-pauses the playing clip, but only when this preset is the one
                // currently playing.
                if (old == 0 &&
                    this == DDR.PlayingPreset &&
                    PlayingClip != null)
                    PlayingClip.IsPaused = false;

                DDR.UpdatePlaylistSettings(this);
            }
        }

        public bool IsWarningOn
        {
            get { return _isWarningOn; }
            set
            {
                if (value == _isWarningOn) return;
                _isWarningOn = value;
                NotifyPropertyChanged("IsWarningOn", false);
            }
        }

        /// <summary>
        /// Under HLC playback single-clip mode is forced on, so a request to turn it off becomes a
        /// no-op. The parent's CS states are refreshed once before the notification (with no
        /// property name) and once after it, naming this property.
        /// </summary>
        [VmBinding("SingleClip")]
        public bool SingleClipEnabled
        {
            get { return _singleModeEnabled; }
            set
            {
                if (DDR.IsHlcPlayback) value = true;

                if (_singleModeEnabled == value) return;

                _singleModeEnabled = value;
                if (!Loading)
                    UpdatePlaylist();

                DDR.UpdateCSStates(this, null);
                NotifyPropertyChanged("SingleClipEnabled", true);
                DDR.UpdateCSStates(this, "SingleClipEnabled");

            }
        }

        /// <summary>
        /// Under HLC playback looping is forced off unless recording file info is available. The
        /// playlist is only rebuilt in multi-clip mode, and not while loading.
        /// </summary>
        [VmBinding("Loop")]
        public bool LoopEnabled
        {
            get { return _loop; }
            set
            {
                if (DDR.IsHlcPlayback && !RecordingFileInfo.Available)
                    value = false;

                if (value == _loop) return;

                _loop = value;
                if (!Loading && !SingleClipEnabled)
                    UpdatePlaylist();

                NotifyPropertyChanged("LoopEnabled", true);
                DDR.UpdatePlaylistSettings(this);
                DDR.UpdateCSStates(this, "LoopEnabled");

            }
        }

        [VmBinding("Autoplay")]
        public bool AutoPlayEnabled
        {
            get { return _autoplayEnabled; }
            set
            {
                if (value == _autoplayEnabled) return;

                _autoplayEnabled = value;
                NotifyPropertyChanged("AutoPlayEnabled", true);

                DDR.UpdateCSStates(this, "AutoPlayEnabled");
            }
        }

        /// <summary>
        /// Changing the selection goes through OnSelectClip, which updates SelectedClipIndex and
        /// may start playback of the new clip.
        /// </summary>
        public ClipModel SelectedClip
        {
            get { return _selectedClip; }
            set
            {
                if (value == _selectedClip) return;
                var old = _selectedClip;
                _selectedClip = value;
                NotifyPropertyChanged("SelectedClip", false);

                OnSelectClip(value, old);
            }
        }

        /// <summary>
        /// Setting the index resolves it to a clip via AssignSelectedClip, whose SelectedClip
        /// setter calls back into this setter; the equality check stops the loop.
        /// </summary>
        [VmBinding("Clipindex")]
        public int SelectedClipIndex
        {
            get { return _selectedClipIndex; }
            set
            {
                if (value == _selectedClipIndex) return;
                _selectedClipIndex = value;
                NotifyPropertyChanged("SelectedClipIndex", true);
                AssignSelectedClip(SelectedClipIndex);

                DDR.UpdateCanUseShowOn();
            }
        }

        /// <summary>
        /// Clears IsPlaying on the previous clip, sets it on the new one, and moves the selection
        /// to the playing clip so the list shows what is on air.
        /// </summary>
        public ClipModel PlayingClip
        {
            get { return _playingClip; }
            set
            {
                if (value == _playingClip) return;

                var old = _playingClip;
                _playingClip = value;

                DDR.UpdateCanUseShowOn();
                NotifyPropertyChanged("PlayingClip", false);

                if (old != null)
                    old.IsPlaying = false;

                if (_playingClip != null)
                {
                    _playingClip.IsPlaying = true;
                    if (SelectedClip == null || SelectedClip != _playingClip)
                    {
                        SelectedClip = _playingClip;
                        NotifyPropertyChanged("SelectedClip", false);
                    }
                }
            }
        }

        public ClipModel RequestedPlayingClip { get; set; }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                NotifyPropertyChanged("Enabled", false);
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.Preset)]
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name) return;
                _name = value;
                NotifyPropertyChanged("Name", true);
            }
        }

        /// <summary>
        /// Parent cast to DDRModel; it is null if the parent is another type, and most members here
        /// dereference it.
        /// </summary>
        public DDRModel DDR { get { return Parent as DDRModel; } }

        public string Directory { get; set; }

        public bool ClipsInfoLoaded { get; set; }

        /// <summary>
        /// A flag that expires on its own: it reads true only within 30 seconds of being set. For
        /// example, set at 12:00:00, it reads false from 12:00:30 on, even if nothing clears it.
        /// The lock keeps reads and writes of the timestamp consistent across the background load
        /// threads.
        /// </summary>
        public bool Loading
        {
            get
            {
                lock (_loadLock)
                {
                    return _lastLoadingTime.HasValue && (DateTime.Now - _lastLoadingTime.Value).TotalSeconds < 30;
                }
            }

            set
            {
                lock (_loadLock)
                {
                    _lastLoadingTime = value ? DateTime.Now : (DateTime?)null;
                }
            }
        }

        [VmBinding]
        public int AutoPlaySwitcherIndex
        {
            get { return _autoplaySwitcherIndex; }
            set
            {
                if (value == _autoplaySwitcherIndex) return;
                _autoplaySwitcherIndex = value;
                NotifyPropertyChanged("AutoPlaySwitcherIndex", true);
            }
        }

        [VmBinding]
        public autoplay_transition_type_enum AutoPlayInTransitionType
        {
            get { return _autoplayInTransitionType; }
            set
            {
                if (value == _autoplayInTransitionType) return;
                _autoplayInTransitionType = value;
                NotifyPropertyChanged("AutoPlayInTransitionType", true);
            }
        }

        [VmBinding]
        public autoplay_transition_type_enum AutoPlayOutTransitionType
        {
            get { return _autoplayOutTransitionType; }
            set
            {
                if (value == _autoplayOutTransitionType) return;
                _autoplayOutTransitionType = value;
                NotifyPropertyChanged("AutoPlayOutTransitionType", true);
            }
        }

        [VmBinding]
        public int AutoPlayInSelectedTransitionIndex
        {
            get { return _autoplayInSelectedTransitionIndex; }
            set
            {
                if (value == _autoplayInSelectedTransitionIndex) return;
                _autoplayInSelectedTransitionIndex = value;
                NotifyPropertyChanged("AutoPlayInSelectedTransitionIndex", true);
            }
        }

        [VmBinding(DataPropertyName = "OnPGMAutoplay")]
        public bool OnPGMAutoPlay
        {
            get { return _onPGMAutoplay; }
            set
            {
                if (_onPGMAutoplay == value) return;
                _onPGMAutoplay = value;
                NotifyPropertyChanged("OnPGMAutoPlay", true);
            }
        }

        [VmBinding]
        public int AutoPlayOutSelectedTransitionIndex
        {
            get { return _autoplayOutSelectedTransitionIndex; }
            set
            {
                if (value == _autoplayOutSelectedTransitionIndex) return;
                _autoplayOutSelectedTransitionIndex = value;
                NotifyPropertyChanged("AutoPlayOutSelectedTransitionIndex", true);
            }
        }

        public double ShowOnReplaySpeed
        {
            get { return _replaySpeed; }
            set
            {
                if (value == _replaySpeed) return;
                _replaySpeed = value;
                NotifyPropertyChanged("ShowOnReplaySpeed", true);
            }
        }

        /// <summary>
        /// Asks the parent to rebuild the whole playlist for this preset.
        /// </summary>
        internal void UpdatePlaylist()
        {
            DDR.UpdatePlaylist(this);
        }

        private void UpdatePlaylist(IEnumerable<ClipModel> clips)
        {
            DDR.UpdatePlaylist(this, clips);
        }

        /// <summary>
        /// Rebuilds the playlist in response to a change in one clip, filtering out changes that
        /// cannot affect playback: nothing happens while loading, or for a recording clip unless
        /// allow_recording is set. A regular clip must be valid and have its info loaded, and in
        /// single-clip mode it must be the playing clip. A transition clip is ignored in
        /// single-clip mode. A null clip always rebuilds, unless loading.
        /// </summary>
        internal void UpdatePlaylist(ClipModel clip, bool allow_recording = false)
        {
            if (Loading || (clip != null && !allow_recording && clip.IsRecording))
                return;

            if (clip != null)
            {
                if (!clip.IsTransition && (!clip.IsValid || !clip.InfoLoaded || (SingleClipEnabled && PlayingClip != clip)))
                    return;

                if (clip.IsTransition && SingleClipEnabled)
                    return;
            }

            UpdatePlaylist();
        }

        public bool BinInitialized { get; set; }

        /// <summary>
        /// Any index outside the list, including -1, yields a null selection.
        /// </summary>
        private void AssignSelectedClip(int index)
        {
            SelectedClip = index < 0 || index >= Clips.Count ? null : Clips[index];
        }

        /// <summary>
        /// Runs after the base handling and is skipped while loading and for lists other than
        /// Clips.
        /// </summary>
        protected override void ProcessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.ProcessCollectionChanged(sender, e);

            if (Loading)
                return;

            if (sender != Clips)
                return;

            // Re-locates the selected clip after a move or insert so the index follows the object;
            // a selected clip that was removed keeps the old index, which is then clamped below.
            if (SelectedClip != null)
                if (Clips.Contains(SelectedClip))
                    SelectedClipIndex = Clips.IndexOf(SelectedClip);


            // An index that still fits is re-resolved to a clip; one past the end resets the
            // selection to -1.
            if (SelectedClipIndex >= 0 && SelectedClipIndex < Clips.Count)
                AssignSelectedClip(SelectedClipIndex);
            else
                SelectedClipIndex = -1;

            UpdateDisplayIndices();

            // Thumbnails of removed clips are deleted from disk; any IO error is swallowed so
            // removing clips still completes.
            if (sender as ThreadSafeObservableCollection<ClipModel> != null)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    if (e.OldItems != null)
                    {
                        foreach (ClipModel old_item in e.OldItems)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(old_item.ThumbnailPath) && File.Exists(old_item.ThumbnailPath))
                                    File.Delete(old_item.ThumbnailPath);
                            }
                            catch
                            {
                                ;
                            }
                        }
                    }
                }

                // The parent is told about every change to Clips, not only removals.
                DDR.UpdateRecordingItems(this, e);
            }
        }

        /// <summary>
        /// Numbers the clips for display and binds each transition to the regular clip before it. A
        /// transition that directly follows a regular clip shares that clip's number and is marked
        /// bound; any other clip gets the next number. Example with A, T1, B, T2, T3 (T =
        /// transition): A=1, T1=1 bound, B=2, T2=2 bound, T3=3 unbound since no regular clip
        /// precedes it. CountOfBoundTransitionsToThisClip is the running total of bound transitions
        /// so far: 0, 1, 1, 2, 2. force skips the loading check.
        /// </summary>
        public void UpdateDisplayIndices(bool force = false)
        {
            if (!force && Loading)
                return;

            int display_index = 0;
            bool sum = false;
            int boundTransitions = 0;

            foreach (var clip in Clips)
            {
                // A clip whose info is not loaded yet but whose path is a transition file is
                // marked now as an invalid transition with info loaded.
                if (!clip.IsTransition && !clip.InfoLoaded && ClipModel.IsFileTransition(clip.Path))
                {
                    clip.IsTransition = true;
                    clip.IsValid = false;
                    clip.InfoLoaded = true;
                }

                if (clip.IsTransition && sum)
                {
                    clip.DisplayIndex = display_index;
                    clip.IsBoundTransition = true;

                    sum = false;
                    ++boundTransitions;
                }
                else
                {
                    clip.DisplayIndex = ++display_index;
                    clip.IsBoundTransition = false;

                    if (!clip.IsTransition)
                        sum = true;
                }

                clip.CountOfBoundTransitionsToThisClip = boundTransitions;
            }
        }

        /// <summary>
        /// Syncs the index with the chosen clip and tells the parent, then starts or positions
        /// playback only if nothing is playing or the playing clip is paused.
        /// </summary>
        public void OnSelectClip(ClipModel clip, ClipModel oldClip = null)
        {
            SelectedClipIndex = clip == null || !Clips.Contains(clip) ? -1 : Clips.IndexOf(clip);
            DDR.UpdateSelectedClip(this);

            if (clip != null)
            {
                if ((DDR.PlayingClip == null || DDR.PlayingClip.IsPaused))
                {
                    // Moving from a bound transition to the clip with the same display index (the
                    // clip it is bound to) seeks the playing preset to that clip's in point; any
                    // other selection plays the clip.
                    if (oldClip != null && oldClip.IsBoundTransition && clip.DisplayIndex == oldClip.DisplayIndex)
                    {
                        DDR.Seek(DDR.PlayingPreset, clip.ClipIn, true);
                    }
                    else
                    {
                        DDR.Play(clip, true);
                    }
                }
            }
        }

        /// <summary>
        /// Routed shortcuts for this preset are active only while it is the playing preset; index
        /// is not used.
        /// </summary>
        public override bool IsRoutedPrefixEnabled(int index)
        {
            return DDR.PlayingPreset == this;
        }

        public override string GetRoutedPrefix(int index)
        {
            return DDR.ShortcutsPrefix;
        }

        /// <summary>
        /// Loads info for the given clips in the background. With a null or empty list it only
        /// clears Loading and returns, so finished is not called. Otherwise Loading is set and a
        /// worker keeps offering the clips to ClipInfoLoader every 100 ms until Add accepts them;
        /// the still duration defaults to 5.0 when none is given.
        /// </summary>
        public void LoadClipsInfo(IEnumerable<ClipModel> clips, Action<IEnumerable<ClipModel>> finished, double? defStillsDuration = null)
        {
            if (clips == null || clips.Count() < 1)
            {
                Loading = false;
                return;
            }

            Loading = true;

            Task.Run(() =>
            {
                bool loaded = false;

                while (!loaded)
                {
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        // Loading must be cleared before UpdatePlaylist(null), because that method
                        // returns early while loading.
                        Action a_finish = () =>
                        {
                            Loading = false;

                            NetUtilities.InvokeIfNecessary(() =>
                                                        {
                                                            UpdatePlaylist(null);

                                                            if (finished != null)
                                                                finished(clips);
                                                        });
                        };

                        if (defStillsDuration.HasValue)
                            loaded = ClipInfoLoader.Instance.Add(clips, a_finish, defStillsDuration.Value);
                        else
                            loaded = ClipInfoLoader.Instance.Add(clips, a_finish, 5.0);
                    });

                    if (!loaded)
                        System.Threading.Thread.Sleep(100);
                }
            });
        }

        // initial load
        public void LoadClipsInfo()
        {
            // Runs once per preset: skipped when the parent has no content types or it already
            // ran. The flag is set before the empty check, so an empty preset also counts as
            // loaded.
            if (DDR.ContentTypes == DirectoryProperties.ShortcutType.None ||
                ClipsInfoLoaded)
                return;

            ClipsInfoLoaded = true;

            if (Clips.Count < 1)
                return;

            Loading = true;

            // The count is captured now; clips added later do not trigger the second batch.
            int clipsCount = Clips.Count;

            Task.Run(() =>
            {
                bool loaded = false;
                while (!loaded)
                {
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        // The first batch is the first 50 clips; a selected clip beyond them is
                        // put at the front so its info arrives early. Example: 120 clips with
                        // index 80 selected gives a first batch of clip 80 followed by clips 0 to
                        // 49 (51 items), and a second batch of clips 50 to 119.
                        var batch = Clips.Take(50);

                        if (SelectedClipIndex >= 50)
                            batch = new[] { SelectedClip }.Union(batch);

                        // Materialized so the batch handed to the loader and later to
                        // UpdatePlaylist is fixed even if Clips changes.
                        batch = batch.ToArray();

                        loaded = ClipInfoLoader.Instance.Add(
                            batch,
                            () =>
                            {
                                NetUtilities.InvokeIfNecessary(() =>
                                {
                                    Loading = false;
                                    UpdatePlaylist(batch);

                                    // After a batch, if this preset is playing but the playing
                                    // clip is not the selection, the selection is played.
                                    if (DDR.PlayingPreset == this && PlayingClip != SelectedClip)
                                    {
                                        DDR.Play(SelectedClip, true);
                                    }
                                });
                            },
                            DDR.DefaultStillDuration);
                    });

                    if (!loaded)
                        System.Threading.Thread.Sleep(100);
                }

                // Only when there were more than 50 clips; the rest are queued with the same retry
                // loop and completion handling once the first batch has been accepted.
                if (clipsCount > 50)
                {
                    loaded = false;

                    while (!loaded)
                    {
                        NetUtilities.InvokeIfNecessary(() =>
                        {
                            // Loading is set again here because the first batch's completion may
                            // already have cleared it.
                            Loading = true;

                            var batch = Clips.Skip(50).ToArray();

                            loaded = ClipInfoLoader.Instance.Add(
                                batch,
                                () =>
                                {
                                    NetUtilities.InvokeIfNecessary(() =>
                                    {
                                        Loading = false;
                                        UpdatePlaylist(batch);

                                        if (DDR.PlayingPreset == this && PlayingClip != SelectedClip)
                                        {
                                            DDR.Play(SelectedClip, true);
                                        }
                                    });
                                },
                                DDR.DefaultStillDuration);
                        });

                        if (!loaded)
                            System.Threading.Thread.Sleep(100);
                    }
                }
                else
                    Loading = false;
            });
        }

        internal bool RemoveClip(int index)
        {
            // The clip is read before removal since the index no longer refers to it afterward; a
            // clip still transcoding is also taken off the Transcoder.
            var removed_clip = index >= 0 && index < Clips.Count ? Clips[index] : null;
            bool ret = RemoveFromList(index, Clips);
            if (ret && removed_clip != null && removed_clip.IsTranscoding)
            {
                Transcoder.Instance.Remove(removed_clip);
            }
            return ret;
        }

        #endregion

        #region xml methods

        public override bool GetXML(XElement elm)
        {
            return GetXML(elm, null);
        }

        /// <summary>
        /// Writes one "clip" child per clip, in list order, each passing path_converter to the
        /// clip, then the settings as attributes. Returns false only when elm is null.
        /// </summary>
        public bool GetXML(XElement elm, Func<string, string> path_converter)
        {
            if (elm == null) return false;

            elm.Add(
                Clips.Select(x =>
                {
                    XElement clip = new XElement("clip");
                    x.GetXML(clip, path_converter);
                    return clip;
                }),
                new XAttribute("speed", Speed),
                new XAttribute("single_mode", SingleClipEnabled),
                new XAttribute("loop", LoopEnabled),
                new XAttribute("auto_play", AutoPlayEnabled),
                new XAttribute("selected_index", SelectedClipIndex),
                new XAttribute("name", Name),
                new XAttribute("ap_switcher_index", AutoPlaySwitcherIndex),
                new XAttribute("ap_switcher_transition", AutoPlaySwitcherIndex),
                new XAttribute("ap_on_pgm", OnPGMAutoPlay),
                new XAttribute("ap_in_trans_type", (int)AutoPlayInTransitionType),
                new XAttribute("ap_in_trans_index", AutoPlayInSelectedTransitionIndex),
                new XAttribute("ap_out_trans_type", (int)AutoPlayOutTransitionType),
                new XAttribute("ap_out_trans_index", AutoPlayOutSelectedTransitionIndex),

                new XAttribute("ap_replay_speed", ShowOnReplaySpeed)
            );

            return true;
        }

        public override void SetXML(System.Xml.Linq.XElement elm)
        {
            SetXML(elm, null);
        }

        /// <summary>
        /// Reloads the preset from XML, reusing existing ClipModel objects in order and creating
        /// new ones only past the current count, so bound views keep their items.
        /// </summary>
        public void SetXML(XElement elm, Func<string, string> path_converter)
        {
            if (elm == null) return;

            int index = 0;

            int old_count = Clips.Count;
            int count = 0;
            foreach (var x in elm.Elements("clip"))
            {
                ++count;
                if (index < old_count)
                    Clips[index++].SetXML(x, path_converter);
                else
                {
                    var clip = new ClipModel(Owner, this);
                    clip.SetXML(x, path_converter);
                    Clips.Add(clip);
                }

            }

            // Uses the index held before this load, since selected_index is read only afterward.
            if (SelectedClipIndex >= 0 && SelectedClipIndex < Clips.Count)
                Clips[SelectedClipIndex].SelectOnAdd = true;

            // Drops leftover clips beyond those in the XML. Example: 5 existing clips and 3 "clip"
            // elements update clips 0 to 2 and remove 3 and 4.
            while (Clips.Count > count)
                Clips.RemoveAt(count);

            UpdateDisplayIndices();

            // Missing attributes fall back to defaults. A value that fails to convert throws, and
            // the empty catch ends the block, so that setting and all those after it keep their
            // current values. LoopEnabled is set before SingleClipEnabled, so its playlist check
            // sees the single-mode value still in place.
            try
            {
                Speed = elm.Attribute("speed") == null ? 100 : (double)elm.Attribute("speed");
                LoopEnabled = elm.Attribute("loop") == null ? false : (bool)elm.Attribute("loop");
                SingleClipEnabled = elm.Attribute("single_mode") == null ? true : (bool)elm.Attribute("single_mode");
                AutoPlayEnabled = elm.Attribute("auto_play") == null ? false : (bool)elm.Attribute("auto_play");
                SelectedClipIndex = elm.Attribute("selected_index") == null ? 0 : (int)elm.Attribute("selected_index");
                Name = elm.Attribute("name") == null ? string.Empty : (string)elm.Attribute("name");

                AutoPlaySwitcherIndex = elm.Attribute("ap_switcher_index") == null ? 0 : (int)elm.Attribute("ap_switcher_index");
                OnPGMAutoPlay = elm.Attribute("ap_on_pgm") == null ? false : (bool)elm.Attribute("ap_on_pgm");
                AutoPlayInTransitionType = (autoplay_transition_type_enum)(elm.Attribute("ap_in_trans_type") == null ? 0 : (int)elm.Attribute("ap_in_trans_type"));
                AutoPlayInSelectedTransitionIndex = elm.Attribute("ap_in_trans_index") == null ? 0 : (int)elm.Attribute("ap_in_trans_index");
                AutoPlayOutTransitionType = (autoplay_transition_type_enum)(elm.Attribute("ap_out_trans_type") == null ? 0 : (int)elm.Attribute("ap_out_trans_type"));
                AutoPlayOutSelectedTransitionIndex = elm.Attribute("ap_out_trans_index") == null ? 0 : (int)elm.Attribute("ap_out_trans_index");

                ShowOnReplaySpeed = elm.Attribute("ap_replay_speed") == null ? 100.0 : (double)elm.Attribute("ap_replay_speed");
            }
            catch
            { }
        }

        #endregion
    }
}
