/*
 * Represents one replay clip in a playlist, taken either from a media file or from a recorded
 * track and camera input, with its in and out points, speed, audio and transition settings and a
 * set of PTZ keyframes. The In, Out, Duration, AudioVolume and Speed setters only store the raw
 * value and raise a flag. The IDataErrorInfo indexer later clamps the value, clears the flag,
 * raises change notifications and returns any error text, so the ranges are enforced only when
 * something queries the indexer. Keyframes are held in the static KeyframeCollection under the
 * item, and each add, update, remove or clear raises KeyFrameChangedEvent. Save writes the item
 * and its keyframes to XML, and Load rebuilds an item from it while also overwriting the shared
 * static transition defaults that new items copy in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Config.Config2;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Binary-serializable; the output-state field and the events are excluded, so a deserialized
    /// item starts with State 0 and no subscribers.
    /// </summary>
    [Serializable]
    public class PlayListItem : INotifyPropertyChanged, IDataErrorInfo, IKeyframeCollection
    {
        #region Private Data

        /// <summary>
        /// Frame rate of the source; Load falls back to 1.0 when the attribute is absent.
        /// </summary>
        private double m_frame_rate;
        /// <summary>
        /// Media file path in native form; null or empty means the clip comes from a recorded
        /// track, which is what IsNative reports.
        /// </summary>
        private string m_file_path;
        /// <summary>
        /// Recorded track and input numbers; -1 in either means none, and a track number other than
        /// -1 makes GetEndTimecode ask the model for that track's end time.
        /// </summary>
        private TrackNo_InputNo_Pair m_recorded_desc;
        private string m_id;
        private string m_name;
        private bool m_b_audio_enabled;
        private double m_audio_volume;
        /// <summary>
        /// Validation flags like this one are set by a setter when the value changes and cleared by
        /// the matching branch of the indexer.
        /// </summary>
        private bool m_b_validate_vol;
        /// <summary>
        /// Stays null unless read from a media file by AudioLevelUtils; the recorded-track
        /// constructor never sets it.
        /// </summary>
        private double? m_recorded_audio_level;
        /// <summary>
        /// After validation, start &lt;= in &lt;= out &lt;= end bound holds, with the end bound
        /// taken from GetEndTimecode.
        /// </summary>
        private double m_in_timecode;
        private bool m_b_validate_in;
        private double m_out_timecode;
        private bool m_b_validate_out;
        /// <summary>
        /// Bounds of the available source material; MaxDuration is their difference.
        /// </summary>
        private double m_start_timecode;
        private double m_end_timecode;
        /// <summary>
        /// Playback speed in percent, where 100 is normal; validation keeps it within 10..400.
        /// </summary>
        private double m_speed;
        private bool m_b_validate_spd;
        private bool m_b_use_transition;
        /// <summary>
        /// Derived as multiplier times default length; the three transition setters keep the three
        /// values in step.
        /// </summary>
        private double m_transition_duration;
        private double m_end_time;
        private string m_transition_name;
        /// <summary>
        /// Equals out minus in after validation, UpdateIn or UpdateOut; the Duration setter may
        /// leave a raw value here until the indexer checks it.
        /// </summary>
        private double m_duration;
        private bool m_b_validate_duration;
        /// <summary>
        /// Public field backing TransitionEffectPath; writing it directly raises no change
        /// notification.
        /// </summary>
        public string m_transition_Effectpath;
        private double m_transition_default_length;
        private bool m_transition_reverse;
        private double m_transition_multiplier;
        private double m_transition_audio_level;
        private bool m_b_transition_audio_enabled;
        private string m_effect_audio_filePath;
        /// <summary>
        /// Snapshot list filled by SaveKeyframeState and replayed by RestoreKeyframeState; the live
        /// keyframes are held outside the item in KeyframeCollection.
        /// </summary>
        private List<PtzKeyframe> m_keyframes;
        /// <summary>
        /// Bitmask: bit n set means the item is on output n, and the bit at position NumOutputs
        /// (see GetMediaMissingMask) marks missing media.
        /// </summary>
        [NonSerialized]
        private int m_state;

        #endregion

        #region Keyframe SwapID
        /// <summary>
        /// Created once per instance, so a copy made with the copy constructor gets its own value.
        /// </summary>
        private readonly Guid m_kfSwapId = Guid.NewGuid();
        public Guid KfSwapId => m_kfSwapId;

        /// <summary>
        /// Settable identifier, also freshly generated for each instance unless assigned.
        /// </summary>
        private Guid m_Keyframe_collection_id = Guid.NewGuid();
        public Guid KeyframeCollectionID { get => m_Keyframe_collection_id; set => m_Keyframe_collection_id = value; }
        #endregion
        #region Keyframe Attributes

        /// <summary>
        /// True when this item has at least one keyframe in the shared collection; calling it may
        /// create an empty entry for the item.
        /// </summary>
        public bool HasKeyframes => GetKeyframes().Any();
        /// <summary>
        /// Clears through the shared collection and then notifies listeners; the -2 argument is
        /// passed through unchanged.
        /// </summary>
        public void ClearAllKeyFrames(){
            KeyframeCollection.ClearKeyframes(this, -2);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each keyframe mutator delegates to KeyframeCollection first and raises
        /// KeyFrameChangedEvent afterwards, so listeners only see the finished change.
        /// </summary>
        public void AddKeyframe(PtzKeyframe keyframe)
        {
            KeyframeCollection.AddKeyframe(this, keyframe);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// manualInsert is forwarded unchanged; the collection decides whether the keyframe is
        /// added or an existing one updated.
        /// </summary>
        public void AddOrUpdateKeyframe(PtzKeyframe keyframe, bool manualInsert)
        {
            KeyframeCollection.AddOrUpdateKeyframe(this, keyframe, manualInsert);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveKeyframe(PtzKeyframe keyframe)
        {
            KeyframeCollection.RemoveKeyframe(this, keyframe);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set by Load when reading keyframe elements throws; the item is still returned, keeping
        /// any keyframes added before the failure.
        /// </summary>
        public bool KeyframeLoadingError { get; private set; }

        /// <summary>
        /// Returns a read-only view from the shared collection, creating this item's entry on first
        /// request.
        /// </summary>
        public ReadOnlyCollection<PtzKeyframe> GetKeyframes()
        {
            return KeyframeCollection.GetOrInstantiateKeyframes(this);
        }

        /// <summary>
        /// Not serialized, so subscribers must attach again after deserialization.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler KeyFrameChangedEvent = null;

        /// <summary>
        /// Copies the current keyframes into a private list so they can be put back later with
        /// RestoreKeyframeState.
        /// </summary>
        public void SaveKeyframeState()
        {
            m_keyframes = GetKeyframes().ToList();
        }

        /// <summary>
        /// Re-parents each saved keyframe to this item and adds it through AddKeyframe, which
        /// raises KeyFrameChangedEvent once per keyframe; existing keyframes are not removed first,
        /// and nothing happens when no snapshot was taken.
        /// </summary>
        public void RestoreKeyframeState()
        {
            if (m_keyframes == null)
                return;
           
            m_keyframes.ForEach(x => { x.Parent = this; AddKeyframe(x); });
        }
        /// <summary>
        /// Runs the icon refresh on the UI thread when called from another thread, because it reads
        /// and changes WPF elements.
        /// </summary>
        public void InvalidateKfIconState()
        {
            Framework.UI.NetUtilities.InvokeIfNecessary(() => invalidateKfIconState());
        }
        /// <summary>
        /// Refreshes the keyframe icon in each of the main window's two playlist grids, skipping a
        /// grid that is null or not visible.
        /// </summary>
        void invalidateKfIconState()
        {
            ReplayDataGrid r0 = ((MainWindow)System.Windows.Application.Current.MainWindow).SS_Playlist_0;
            ReplayDataGrid r1 = ((MainWindow)System.Windows.Application.Current.MainWindow).SS_Playlist_1;
            
            if(r0 != null && r0.IsVisible)
                InvalidateKfIconState(r0);

            if(r1 != null && r1.IsVisible)
                InvalidateKfIconState(r1);

        }

        /// <summary>
        /// Looks up this item's cell in column 1 and the element named KeyIcon in its template; if
        /// either is not found nothing changes, otherwise the icon is shown when the item has
        /// keyframes and collapsed when it has none.
        /// </summary>
        void InvalidateKfIconState(ReplayDataGrid dataGrid)
        {
            if(dataGrid == null) return;

            System.Windows.Controls.DataGridCell cell = DataGridUtils.GetCell(dataGrid, this, 1, false);
            System.Windows.Controls.Grid kf_grid = cell?.Template.FindName("KeyIcon", cell) as System.Windows.Controls.Grid;

            if(kf_grid == null) return;

            if(!HasKeyframes)
            {
                if(kf_grid != null)
                    kf_grid.Visibility = System.Windows.Visibility.Collapsed;
            }
                

            else
                if(kf_grid != null)
                    kf_grid.Visibility = System.Windows.Visibility.Visible;

        }


        #endregion

        #region Public Data

        /// <summary>
        /// Owning playlist model; neither the constructors nor Load set it.
        /// </summary>
        public PlaylistModel Parent { get; set; }

        public string FilePath
        {
            get { return m_file_path; }
            set { m_file_path = value; }
        }

        /// <summary>
        /// Read-only here; only the constructors, Load and UpdateMulticlipAngle change the pair.
        /// </summary>
        public TrackNo_InputNo_Pair RecordedDesc
        {
            get { return m_recorded_desc; }
        }

        /// <summary>
        /// True exactly when no file path is set, i.e. for a clip taken from a recorded track.
        /// </summary>
        public bool IsNative
        {
            get { return string.IsNullOrEmpty(m_file_path); }
        }

        public double FrameRate
        {
            get { return m_frame_rate; }
            set { m_frame_rate = value; }
        }

        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Setters of this kind notify only on a real change, so assigning the same value again
        /// raises nothing.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                if (value != m_name)
                {
                    m_name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public bool AudioEnabled
        {
            get { return m_b_audio_enabled; }

            set
            {
                if (value != m_b_audio_enabled)
                {
                    m_b_audio_enabled = value;
                    NotifyPropertyChanged("AudioEnabled");
                }
            }
        }

        /// <summary>
        /// Stores the raw value and marks it for checking; nothing is notified until the indexer is
        /// queried for AudioVolume, which clamps to -60..+40 dB.
        /// </summary>
        public double AudioVolume
        {
            get { return m_audio_volume; }
            set
            {
                if (value != m_audio_volume)
                {
                    m_audio_volume = value;
                    m_b_validate_vol = true;
                }
            }
        }

        public double? RecordedAudioLevel
        {
            get { return m_recorded_audio_level; }
        }

        /// <summary>
        /// Unlike most setters, this one notifies on every assignment, changed or not.
        /// </summary>
        public string TransitionEffectPath{
            get{return m_transition_Effectpath; }
            set{
                if(value != m_transition_Effectpath)
                {
                    m_transition_Effectpath = value;
                }
                NotifyPropertyChanged("TransitionEffectPath");
            }
        }

        /// <summary>
        /// Also notifies on every assignment, changed or not.
        /// </summary>
        public string EffectAudioFilePath
        {
            get { return m_effect_audio_filePath; }
            set
            {
                if (value != m_effect_audio_filePath)
                {
                    m_effect_audio_filePath = value;
                }
                NotifyPropertyChanged("EffectAudioFilePath");
            }
        }

        /// <summary>
        /// Plain auto-property with no notification; Save and Load carry it next to
        /// EffectAudioFilePath.
        /// </summary>
        public string EffectReverseAudioFilePath { get; set; }

        public string TransitionName {
            get { return m_transition_name; }
            set
            {
                if (value != m_transition_name)
                {
                    m_transition_name = value;
                    NotifyPropertyChanged("TransitionName");
                }
            }
        }

        /// <summary>
        /// A new base length rescales the duration with the current multiplier, e.g. multiplier 1.5
        /// and length 2.0 give a duration of 3.0.
        /// </summary>
        public double TransitionDefaultLength {
            get { return m_transition_default_length; }
            set
            {
                if (value != m_transition_default_length)
                {
                    m_transition_default_length = value;
                    m_transition_duration = m_transition_multiplier * m_transition_default_length;
                    NotifyPropertyChanged("TransitionDuration");
                    NotifyPropertyChanged("TransitionDefaultLength");
                }
            }
        }

        /// <summary>
        /// A new multiplier rescales the duration against the current default length; assigning an
        /// equal value returns early without notification.
        /// </summary>
        public double TransitionMultiplier {
            get
            {
                return m_transition_multiplier;
            }

            set
            {
                if (m_transition_multiplier == value)
                    return;

                m_transition_multiplier = value;
                m_transition_duration = m_transition_multiplier * m_transition_default_length;
                NotifyPropertyChanged("TransitionMultiplier");
                NotifyPropertyChanged("TransitionDuration");
            }
        }

        public bool TransitionReverse {
            get { return m_transition_reverse; }
            set
            {
                if(value != m_transition_reverse)
                {
                    m_transition_reverse = value;
                    NotifyPropertyChanged("TransitionReverse");
                }
            }
        }

        /// <summary>
        /// IDataErrorInfo indexer queried by WPF binding validation; for the five checked
        /// properties it applies pending clamping, sends notifications and returns an error message
        /// or null. A name whose flag is not set, or any other name, returns null and changes
        /// nothing.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string msg = null;

                if (name == "InTimecode")
                {
                    if (m_b_validate_in)
                    {
                        m_b_validate_in = false;

                        // Clamps in to [start, out] and then recomputes the duration from it, e.g.
                        // start 5, in 2, out 20 gives in 5 and duration 15.
                        if (m_in_timecode < m_start_timecode)
                        {
                            m_in_timecode = m_start_timecode;
                            msg = "In point before start timecode.";
                        }
                        else if (m_in_timecode > m_out_timecode)
                        {
                            m_in_timecode = m_out_timecode;
                            msg = "In point after out point.";
                        }

                        // Notified even when nothing was clamped, so a bound control refreshes
                        // after every checked edit.
                        NotifyPropertyChanged("InTimecode");

                        double new_duration = m_out_timecode - m_in_timecode;
                        if (new_duration != m_duration)
                        {
                            m_duration = new_duration;
                            NotifyPropertyChanged("Duration");
                        }
                    }
                }
                else if (name == "OutTimecode")
                {
                    if (m_b_validate_out)
                    {
                        m_b_validate_out = false;

                        // End bound comes from the model for recorded tracks and from the stored
                        // end timecode otherwise.
                        double max_tc = GetEndTimecode();

                        // The out point is clamped to [in, end], and duration follows from the
                        // clamped out point.
                        if (m_out_timecode > max_tc)
                        {
                            m_out_timecode = max_tc;
                            msg = "Out point after end timecode.";
                        }
                        else if (m_out_timecode < m_in_timecode)
                        {
                            m_out_timecode = m_in_timecode;
                            msg = "Out point before in point.";
                        }

                        NotifyPropertyChanged("OutTimecode");

                        double new_duration = m_out_timecode - m_in_timecode;
                        if (new_duration != m_duration)
                        {
                            m_duration = new_duration;
                            NotifyPropertyChanged("Duration");
                        }
                    }
                }
                else if (name == "Duration")
                {
                    if (m_b_validate_duration)
                    {
                        m_b_validate_duration = false;

                        // A zero or negative duration collapses the clip: out is moved onto in and
                        // the duration forced to 0.
                        if (m_duration <= 0.0)
                        {
                            if (m_out_timecode != m_in_timecode)
                            {
                                m_out_timecode = m_in_timecode;
                                NotifyPropertyChanged("OutTimecode");
                            }

                            m_duration = 0.0;
                            msg = "Negative duration.";
                        }
                        else
                        {
                            // Otherwise the gap between the requested and current length is added
                            // to out; any part passing the end bound is taken from in instead.
                            // Example: start 0, end 30, in 10, out 20, duration set to 25 gives
                            // overshoot 15, out 35 capped to 30, in moved back 5 to 5, duration
                            // stays 25.
                            double out_diff = m_out_timecode - m_in_timecode;
                            double overshoot = m_duration - out_diff;

                            if (overshoot != 0.0)
                            {
                                double old_out = m_out_timecode;
                                double max_tc = GetEndTimecode();

                                m_out_timecode += overshoot;

                                if (m_out_timecode > max_tc)
                                {
                                    overshoot = m_out_timecode - max_tc;
                                    m_out_timecode = max_tc;

                                    double old_in = m_in_timecode;

                                    m_in_timecode -= overshoot;
                                    if (m_in_timecode < m_start_timecode)
                                    {
                                        m_in_timecode = m_start_timecode;
                                        // Example: the same clip with duration 40 gives out 30, in
                                        // -10 clamped to 0, and the duration then reset to 30.
                                        msg = "Duration greater than max.";
                                    }

                                    if (old_in != m_in_timecode)
                                        NotifyPropertyChanged("InTimecode");
                                }

                                if (old_out != m_out_timecode)
                                    NotifyPropertyChanged("OutTimecode");

                                // The duration is recomputed only when in hit the start; otherwise
                                // the requested value already equals out minus in.
                                if (msg != null)
                                    m_duration = m_out_timecode - m_in_timecode;
                            }
                        }

                        // Duration is notified after every checked edit, whether or not it
                        // changed.
                        NotifyPropertyChanged("Duration");
                    }
                }
                else if (name == "AudioVolume")
                {
                    if (m_b_validate_vol)
                    {
                        m_b_validate_vol = false;

                        // Clamping goes through the setter, which sets the flag again after it was
                        // cleared, so the next query for AudioVolume repeats the check once and
                        // finds the value in range.
                        double vol = AudioVolume;
                        if (vol < -60.0)
                        {
                            AudioVolume = -60.0;
                            msg = "Volume lower than -60 dB";
                        }
                        else if (vol > 40.0)
                        {
                            AudioVolume = 40.0;
                            msg = "Volume higher than +40 dB";
                        }

                        NotifyPropertyChanged("AudioVolume");
                    }
                }
                else if (name == "Speed")
                {
                    if (m_b_validate_spd)
                    {
                        m_b_validate_spd = false;
                        
                        // Same pattern as volume: speed is in percent, so 10..400 means 0.1x to
                        // 4x, and clamping through the setter re-arms the flag for one more check.
                        double speed = Speed;
                        if (speed < 10.0)
                        {
                            Speed = 10.0;
                            msg = "Speed less than 10";
                        }
                        else if (speed > 400.0)
                        {
                            Speed = 400.0;
                            msg = "Speed greater than 4x";
                        }

                        NotifyPropertyChanged("Speed");
                    }
                }

                return msg;
            }
        }

        /// <summary>
        /// Object-level error is always null; errors are reported only per property through the
        /// indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// For a recorded track the end comes from the model's track info and can differ from the
        /// stored end timecode; for other clips the stored value is used.
        /// </summary>
        protected double GetEndTimecode()
        {
            if (m_recorded_desc.m_track_no != -1)
            {
                double start_time, end_time;

                (System.Windows.Application.Current as App).Model.GetTrackInfo(m_recorded_desc.m_track_no, out start_time, out end_time);
                return end_time;
            }

            return m_end_timecode;
        }

        /// <summary>
        /// Raw assignment only; the range check, the Duration update and notification wait for the
        /// indexer. UpdateIn applies a value at once instead.
        /// </summary>
        public double InTimecode
        {
            get { return m_in_timecode; }

            set
            {
                if (value != m_in_timecode)
                {
                    m_in_timecode = value;
                    m_b_validate_in = true;
                }
            }
        }

        public double OutTimecode
        {
            get { return m_out_timecode; }

            set
            {
                if (value != m_out_timecode)
                {
                    m_out_timecode = value;
                    m_b_validate_out = true;
                }
            }
        }

        /// <summary>
        /// Setting the duration moves out, and possibly in, only when the indexer checks it.
        /// </summary>
        public double Duration
        {
            get { return m_duration; }

            set
            {
                if (value != m_duration)
                {
                    m_duration = value;
                    m_b_validate_duration = true;
                }
            }
        }

        /// <summary>
        /// Uses the stored bounds rather than GetEndTimecode, so for recorded tracks it can differ
        /// from the limit used during validation.
        /// </summary>
        public double MaxDuration
        {
            get { return m_end_timecode - m_start_timecode; }
        }

        public double StartTimecode
        {
            get { return m_start_timecode; }
        }

        public double EndTimecode
        {
            get { return m_end_timecode; }
        }

        /// <summary>
        /// Raw assignment; the 10..400 clamp happens in the Speed branch of the indexer.
        /// </summary>
        public double Speed
        {
            get { return m_speed; }

            set
            {
                if (value != m_speed)
                {
                    m_speed = value;
                    m_b_validate_spd = true;
                }
            }
        }

        public bool UseTransition
        {
            get { return m_b_use_transition; }
            set
            {
                if (value != m_b_use_transition)
                {
                    m_b_use_transition = value;
                    NotifyPropertyChanged("UseTransition");
                }
            }
        }

        /// <summary>
        /// Back-computes the multiplier from the new duration, e.g. duration 3.0 over length 2.0
        /// gives 1.5; with a default length of 0 the multiplier becomes 1.
        /// </summary>
        public double TransitionDuration
        {
            get { return m_transition_duration; }
            set
            {
                if (value != m_transition_duration)
                {
                    m_transition_duration = value;
                    if (m_transition_default_length == 0)
                    {
                        m_transition_multiplier = 1;
                    }
                    else
                    {
                        m_transition_multiplier = m_transition_duration / m_transition_default_length;
                    }
                    NotifyPropertyChanged("TransitionMultiplier");
                    NotifyPropertyChanged("TransitionDuration");
                }
            }
        }

        /// <summary>
        /// Set to out minus in by the two non-copy constructors, otherwise only assigned, copied or
        /// loaded; it does not follow later In and Out changes.
        /// </summary>
        public double EndTime
        {
            get { return m_end_time; }
            set
            {
                if (value != m_end_time)
                {
                    m_end_time = value;
                    NotifyPropertyChanged("EndTime");
                }
            }
        }

        public double TransitionAudioLevel
        {
            get { return m_transition_audio_level; }
            set
            {
                if (value != m_transition_audio_level)
                {
                    m_transition_audio_level = value;
                    NotifyPropertyChanged("TransitionAudioLevel");
                }
            }
        }

        public bool TransitionAudioEnabled
        {
            get { return m_b_transition_audio_enabled; }
            set
            {
                if (value != m_b_transition_audio_enabled)
                {
                    m_b_transition_audio_enabled = value;
                    NotifyPropertyChanged("TransitionAudioEnabled");
                }
            }
        }

        /// <summary>
        /// Not serialized; assigning replaces the whole mask, the missing-media bit included.
        /// </summary>
        [NonSerializedProperty]
        public int State
        {
            get
            {
                return m_state;
            }

            set
            {
                if (value != m_state)
                {
                    m_state = value;
                    NotifyPropertyChanged("State");
                }
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Tests bit output of State, e.g. State 5 (binary 101) is on outputs 0 and 2.
        /// </summary>
        public bool IsOnOutput(int output)
        {
            int mask = 1 << output;
            return (m_state & mask) != 0;
        }

        /// <summary>
        /// Playback length after speed, (out - in) * 100 / speed, e.g. in 10, out 20, speed 50
        /// gives 20 and speed 200 gives 5; a speed at or below zero returns 0.
        /// </summary>
        public double GetDuration()
        {
            if (m_speed <= double.Epsilon)    // Prevent 100 / 0.0
                return 0.0;

            double speed_factor = 100.0 / m_speed;

            return (m_out_timecode - m_in_timecode) * speed_factor;
        }

        /// <summary>
        /// Changes _In timecode
        /// </summary>
        public void UpdateIn(double in_timecode, bool b_signal_param_set)
        {
            // Rejected silently when it would pass out; no check against the start timecode is
            // made, and the field is written directly rather than through the flagged setter.
            if (in_timecode > m_out_timecode)
                return;

            m_in_timecode = in_timecode;
            NotifyPropertyChanged("InTimecode");

            m_duration = m_out_timecode - m_in_timecode;
            NotifyPropertyChanged("Duration");

            // Optionally raises UIChangedParamEvent for "In" with the scrub flag false.
            if (b_signal_param_set)
                SignalParamSetEvent("In");
        }

        /// <summary>
        /// Changes the Out timecode
        /// </summary>
        public void UpdateOut(double out_timecode, bool b_signal_param_set)
        {
            // Mirror of UpdateIn: rejected when before in, and not checked against the end bound.
            if (out_timecode < m_in_timecode)
                return;

            m_out_timecode = out_timecode;
            NotifyPropertyChanged("OutTimecode");

            m_duration = m_out_timecode - m_in_timecode;
            NotifyPropertyChanged("Duration");

            if (b_signal_param_set)
                SignalParamSetEvent("Out");
        }

        /// <summary>
        /// Switches the source input; the input number changes without a notification, while a
        /// changed ID is announced.
        /// </summary>
        public void UpdateMulticlipAngle(int angle, string id)
        {
            if (angle != m_recorded_desc.m_input_no)
                m_recorded_desc.m_input_no = angle;

            if (id != m_id)
            {
                m_id = id;
                NotifyPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Writes each persistent setting as an attribute, the file path converted by the show into
        /// its serialized form, and appends one keyframe child per keyframe. The shared static
        /// defaults are written into every item too, and Load reads them back into the statics. A
        /// null value leaves no attribute, since SetAttributeValue removes it.
        /// </summary>
        public void Save(Show show, XElement playlist_elt)
        {
            playlist_elt.SetAttributeValue("id", m_id);
            playlist_elt.SetAttributeValue("name", m_name);
            playlist_elt.SetAttributeValue("frame_rate", m_frame_rate);
            playlist_elt.SetAttributeValue("audio_enabled", m_b_audio_enabled);
            playlist_elt.SetAttributeValue("audio_volume", m_audio_volume);
            playlist_elt.SetAttributeValue("in", m_in_timecode);
            playlist_elt.SetAttributeValue("out", m_out_timecode);
            playlist_elt.SetAttributeValue("start", m_start_timecode);
            playlist_elt.SetAttributeValue("end", m_end_timecode);
            playlist_elt.SetAttributeValue("speed", m_speed);
            playlist_elt.SetAttributeValue("use_transition", m_b_use_transition);
            playlist_elt.SetAttributeValue("transition", m_transition_duration);
            playlist_elt.SetAttributeValue("end_time", m_end_time);
            playlist_elt.SetAttributeValue("file_path",               
                m_file_path != null
                  ? show.ToSerializePath(m_file_path)
                  : null);
            playlist_elt.SetAttributeValue("track_num", m_recorded_desc.m_track_no);
            playlist_elt.SetAttributeValue("input_num", m_recorded_desc.m_input_no);



            playlist_elt.SetAttributeValue("transition_path", m_transition_Effectpath);
            playlist_elt.SetAttributeValue("transition_default_path", ms_default_transition_path);
            playlist_elt.SetAttributeValue("transition_default_name", ms_transition_name);
            playlist_elt.SetAttributeValue("effect_audio_default_path", ms_default_EffectAudioFilePath);
            playlist_elt.SetAttributeValue("transition_multiplier", ms_default_transition_multiplier);

            // Keyframes are written in the order GetKeyframes returns them, each with pan, zoom,
            // tilt, timecode and real time.
            GetKeyframes().ForEach(x =>
            {
                XElement keyframe_elt = new XElement("keyframe");
                keyframe_elt.SetAttributeValue("pan", x.Pan);
                keyframe_elt.SetAttributeValue("zoom", x.Zoom);
                keyframe_elt.SetAttributeValue("tilt", x.Tilt);
                keyframe_elt.SetAttributeValue("timecode", x.Timecode);
                keyframe_elt.SetAttributeValue("time", x.RealTimecode);
                playlist_elt.Add(keyframe_elt);
            } 
            );

            playlist_elt.SetAttributeValue("effect_audio_filepath", EffectAudioFilePath);
            playlist_elt.SetAttributeValue("effect_reverse_audio_filepath", EffectReverseAudioFilePath);

            playlist_elt.SetAttributeValue("transition_name", m_transition_name);
            playlist_elt.SetAttributeValue("transition_default_length", m_transition_default_length);
            playlist_elt.SetAttributeValue("reverse", m_transition_reverse);
            playlist_elt.SetAttributeValue("transition_audio_level", m_transition_audio_level);
            playlist_elt.SetAttributeValue("transition_audio_enabled", m_b_transition_audio_enabled);

        }

        /// <summary>
        /// Builds an item from an element written by Save; each missing attribute falls back to a
        /// default, so partial elements still load.
        /// </summary>
        public static PlayListItem Load(Show show, XElement playlist_elt)
        {
            PlayListItem item = new PlayListItem();
            item.m_id = (string)playlist_elt.Attribute("id");
            item.m_name = (string)playlist_elt.Attribute("name");
            item.m_frame_rate = (double?)playlist_elt.Attribute("frame_rate") ?? 1.0;

            // A front_audio attribute takes precedence over audio_enabled; bool.Parse throws on a
            // value that is not true or false.
            if (playlist_elt.Attribute("front_audio") != null)
                item.m_b_audio_enabled = bool.Parse(playlist_elt.Attribute("front_audio").Value);
            else
                item.m_b_audio_enabled = (bool?)playlist_elt.Attribute("audio_enabled") ?? true;

            // front_audio_volume takes precedence too; double.Parse uses the current culture,
            // whereas the nullable casts on the other attributes use XML number rules.
            if (playlist_elt.Attribute("front_audio_volume") != null)
                item.m_audio_volume = double.Parse(playlist_elt.Attribute("front_audio_volume").Value);
            else
                item.m_audio_volume = (double?)playlist_elt.Attribute("audio_volume") ?? 0;

            item.m_in_timecode = (double?)playlist_elt.Attribute("in") ?? 0;
            item.m_out_timecode = (double?)playlist_elt.Attribute("out") ?? 0;
            item.m_start_timecode = (double?)playlist_elt.Attribute("start") ?? 0;
            item.m_end_timecode = (double?)playlist_elt.Attribute("end") ?? 0;
            item.m_speed = (double?)playlist_elt.Attribute("speed") ?? 100;
            item.m_b_use_transition = (bool?)playlist_elt.Attribute("use_transition") ?? true;
            // A missing transition duration takes the static default as it stands at load time,
            // which an earlier Load may have set.
            item.m_transition_duration = (double?)playlist_elt.Attribute("transition") ?? ms_default_transition_duration;
            item.m_end_time = (double?)playlist_elt.Attribute("end_time") ?? 0;
            item.m_file_path = (string)playlist_elt.Attribute("file_path");
            // -1 in track or input marks no recorded source.
            item.m_recorded_desc.m_track_no = (int?)playlist_elt.Attribute("track_num") ?? -1;
            item.m_recorded_desc.m_input_no = (int?)playlist_elt.Attribute("input_num") ?? -1;
            item.m_transition_Effectpath = (string)playlist_elt.Attribute("transition_path") ?? null;
            item.EffectAudioFilePath = (string)playlist_elt.Attribute("effect_audio_filepath") ?? null;
            item.EffectReverseAudioFilePath = (string)playlist_elt.Attribute("effect_reverse_audio_filepath") ?? null;
            item.m_transition_name = (string)playlist_elt.Attribute("transition_name");
            item.m_transition_default_length = (double?)playlist_elt.Attribute("transition_default_length") ?? 0;
            item.m_transition_reverse = (bool?)playlist_elt.Attribute("reverse") ?? false;
            // Duration is derived from in and out rather than read, so it always matches them
            // after loading.
            item.m_duration = item.m_out_timecode - item.m_in_timecode;
            item.m_transition_audio_level = (double?)playlist_elt.Attribute("transition_audio_level") ?? 0;
            item.m_b_transition_audio_enabled = (bool?)playlist_elt.Attribute("transition_audio_enabled") ?? false;

            // These statics are shared by all items and overwritten by every Load, so after a
            // playlist loads they hold the last element's values, and a missing attribute sets
            // them to null rather than their initial empty string.
            ms_default_transition_path = (string)playlist_elt.Attribute("transition_default_path");
            ms_transition_name = (string)playlist_elt.Attribute("transition_default_name");
            ms_default_transition_multiplier = (double?)playlist_elt.Attribute("transition_multiplier") ?? 1.0;
            ms_default_EffectAudioFilePath = (string)playlist_elt.Attribute("effect_audio_default_path");
            
            // Any exception while reading keyframes, such as a missing pan attribute whose cast to
            // double throws, marks the item; only while KeyframeCollection.Error is still false is
            // a single critical notification posted.
            try
            {
                playlist_elt.Elements("keyframe").ToArray().ForEach(x =>
                { 
                    PtzKeyframe kf = new PtzKeyframe()
                    {
                        Parent = item,
                        Pan = (double)x.Attribute("pan"),
                        Zoom = (double)x.Attribute("zoom"),
                        Tilt = (double)x.Attribute("tilt"),
                        Timecode = (double)x.Attribute("timecode"),
                        RealTimecode = (string)x.Attribute("time")
                    };
                    KeyframeCollection.AddKeyframe(item, kf);
                }
                );
            }
            catch
            {
                item.KeyframeLoadingError = true;
                if (!KeyframeCollection.Error)
                {
                    KeyframeCollection.Error = true;
                    NotificationSystem.Instance.AddMessage("Error loading keyframes.", PriorityLevel.Critical, false, false);
                }
            }

            // File clips get their serialized path turned back into a native path; if the show
            // reports it missing, the missing-media bit is added to State, and the recorded audio
            // level is read from the resolved path.
            if (!string.IsNullOrEmpty(item.m_file_path))
            {
                bool b_missing = false;
                item.m_file_path = show.ToNativePath(item.m_file_path, ref b_missing);

                if (b_missing)
                    item.m_state |= GetMediaMissingMask();

                item.m_recorded_audio_level = AudioLevelUtils.GetRecordedAudioLevelFromFile(item.m_file_path);
            }
            else if (0 <= item.m_recorded_desc.m_input_no)
            {
                item.m_state |= GetCameraStateMask(item.m_recorded_desc.m_input_no, show);
            }

            return item;
        }

        /// <summary>
        /// Use this statement to load old replay xml config file inside other modules.
        /// </summary>
        public static PlayListItem Load(XElement playlist_elt)
        {
            // Same mapping as the other Load, but without a show: the path is used as stored, no
            // missing-media bits are set, the reverse flag is read from an m_reverse attribute,
            // and the transition audio level and enabled flag keep their defaults of 0 and false.
            PlayListItem item = new PlayListItem();
            item.m_id = (string)playlist_elt.Attribute("id");
            item.m_name = (string)playlist_elt.Attribute("name");
            item.m_frame_rate = (double?)playlist_elt.Attribute("frame_rate") ?? 1.0;

            if (playlist_elt.Attribute("front_audio") != null)
                item.m_b_audio_enabled = bool.Parse(playlist_elt.Attribute("front_audio").Value);
            else
                item.m_b_audio_enabled = (bool?)playlist_elt.Attribute("audio_enabled") ?? true;

            if (playlist_elt.Attribute("front_audio_volume") != null)
                item.m_audio_volume = double.Parse(playlist_elt.Attribute("front_audio_volume").Value);
            else
                item.m_audio_volume = (double?)playlist_elt.Attribute("audio_volume") ?? 0;

            item.m_in_timecode = (double?)playlist_elt.Attribute("in") ?? 0;
            item.m_out_timecode = (double?)playlist_elt.Attribute("out") ?? 0;
            item.m_start_timecode = (double?)playlist_elt.Attribute("start") ?? 0;
            item.m_end_timecode = (double?)playlist_elt.Attribute("end") ?? 0;
            item.m_speed = (double?)playlist_elt.Attribute("speed") ?? 100;
            item.m_b_use_transition = (bool?)playlist_elt.Attribute("use_transition") ?? true;
            item.m_transition_duration = (double?)playlist_elt.Attribute("transition") ?? ms_default_transition_duration;
            item.m_end_time = (double?)playlist_elt.Attribute("end_time") ?? 0;
            item.m_file_path = (string)playlist_elt.Attribute("file_path");
            item.m_recorded_desc.m_track_no = (int?)playlist_elt.Attribute("track_num") ?? -1;
            item.m_recorded_desc.m_input_no = (int?)playlist_elt.Attribute("input_num") ?? -1;
            item.m_transition_Effectpath = (string)playlist_elt.Attribute("transition_path") ?? null;
            item.EffectAudioFilePath = (string)playlist_elt.Attribute("effect_audio_filepath") ?? null;
            item.EffectReverseAudioFilePath = (string)playlist_elt.Attribute("effect_reverse_audio_filepath") ?? null;
            item.m_transition_name = (string)playlist_elt.Attribute("transition_name");
            item.m_transition_default_length = (double?)playlist_elt.Attribute("transition_default_length") ?? 0;
            item.m_transition_reverse = (bool?)playlist_elt.Attribute("m_reverse") ?? false;
            item.m_duration = item.m_out_timecode - item.m_in_timecode;

            ms_default_transition_path = (string)playlist_elt.Attribute("transition_default_path");
            ms_transition_name = (string)playlist_elt.Attribute("transition_default_name");
            ms_default_transition_multiplier = (double?)playlist_elt.Attribute("transition_multiplier") ?? 1.0;
            ms_default_EffectAudioFilePath = (string)playlist_elt.Attribute("effect_audio_default_path");

            if (!string.IsNullOrEmpty(item.m_file_path))
            {
                // The audio level is read from the path exactly as stored.
                item.m_recorded_audio_level = AudioLevelUtils.GetRecordedAudioLevelFromFile(item.m_file_path);
            }

            try
            {
                playlist_elt.Elements("keyframe").ToArray().ForEach(x => 
                {
                    PtzKeyframe kf = new PtzKeyframe() { Parent = item, Pan = (double)x.Attribute("pan"), Zoom = (double)x.Attribute("zoom"), Tilt = (double)x.Attribute("tilt"), Timecode = (double)x.Attribute("timecode"), RealTimecode = (string)x.Attribute("time") };
                    KeyframeCollection.AddKeyframe(item, kf); 
                }
              );
            }
            catch
            {
                item.KeyframeLoadingError = true;
                if(!KeyframeCollection.Error)
                {
                    KeyframeCollection.Error = true;
                    NotificationSystem.Instance.AddMessage("Error loading keyframes.", PriorityLevel.Critical, false, false);
                }
            }
            return item;
        }
        #endregion

        #region Creation
       
        public static readonly double m_transition_cut_duration = 0.0;

        /// <summary>
        /// Cached mask where -1 means not yet computed; once computed it is never recomputed.
        /// </summary>
        static int ms_media_missing_mask = -1;
        /// <summary>
        /// Cached bitset of inputs on missing drives where -1 means not yet built; the first call
        /// to GetCameraStateMask fixes its content from then on.
        /// </summary>
        static int ms_cameras_missing_bits = -1;
        /// <summary>
        /// Shared defaults copied into each new item by the two non-copy constructors, written by
        /// Save and overwritten by Load.
        /// </summary>
        public static double ms_default_transition_multiplier = 1.0;
        public static double ms_default_transition_duration = 0.0;
        /// <summary>
        /// A default name of CUT makes new items start with UseTransition false; any other name
        /// turns it on.
        /// </summary>
        public static string ms_transition_name = "CUT";
        public static string ms_default_transition_path = string.Empty;
        public static string ms_default_EffectAudioFilePath= string.Empty;
        
        
        /// <summary>
        /// Returns one bit just above the output bits: with 4 outputs, bits 0..3 are outputs and
        /// the mask is 1 &lt;&lt; 4 = 16. If the model is null on the first call, 0 is cached and
        /// no item is marked missing afterwards.
        /// </summary>
        public static int GetMediaMissingMask()
        {
            if (-1 == ms_media_missing_mask)
            {
                ms_media_missing_mask = 0;
                MainModel pModel = (System.Windows.Application.Current as App).Model;

                if (pModel != null)
                {
                    int outputs = pModel.NumOutputs;
                    ms_media_missing_mask |= (1 << outputs);
                }
            }

            return ms_media_missing_mask;
        }

        /// <summary>
        /// Overload without a show; if it runs first, the cache is fixed at 0 and no camera is
        /// reported missing later.
        /// </summary>
        static int GetCameraStateMask(int input_no)
        {
            return GetCameraStateMask(input_no, null);
        }

        /// <summary>
        /// Each input number n reported by the show sets bit n - 1 of the cache; the lookup tests
        /// bit input_no and returns the missing-media mask when it is set, or 0, so callers can OR
        /// the result into State.
        /// </summary>
        public static int GetCameraStateMask(int input_no, Show show)
        {
            if (-1 == ms_cameras_missing_bits)
            {
                ms_cameras_missing_bits = 0;

                if (show != null)
                {
                    IEnumerable<int> recorded_inputs_missing = show.GetRecordedInputsMissingDrives();
                    foreach(int recorded_input_no in recorded_inputs_missing)
                    {
                        ms_cameras_missing_bits |= 1 << (recorded_input_no-1);
                    }
                }
            }

            int mask = 1 << input_no;

            if (0 == (ms_cameras_missing_bits & mask))
                return 0;

            return GetMediaMissingMask();
        }

        /// <summary>
        /// Builds a file clip with no recorded track; duration and EndTime start as out minus in,
        /// transition settings come from the static defaults, and the recorded audio level is read
        /// from the file at once.
        /// </summary>
        public PlayListItem(string file_path, double framerate, string id, string name, double starttc, double endtc, double intc, double outtc)
        {
            m_recorded_desc.m_track_no = m_recorded_desc.m_input_no = -1;
            m_file_path = file_path;
            m_frame_rate = framerate;
            m_id = id;
            m_name = name;
            m_start_timecode = starttc;
            m_end_timecode = endtc;
            m_in_timecode = intc;
            m_out_timecode = outtc;
            m_duration = m_out_timecode - m_in_timecode;
            m_b_audio_enabled = true;
            m_audio_volume = 0.0;
            m_speed = 100.0;
            // UseTransition is on unless the shared default transition name is CUT.
            m_b_use_transition = ms_transition_name != "CUT" ? true : false;
            m_transition_Effectpath = ms_default_transition_path;
            m_transition_name = ms_transition_name;
            m_effect_audio_filePath = ms_default_EffectAudioFilePath;
            m_transition_reverse = false;
            m_transition_multiplier = ms_default_transition_multiplier;
            m_transition_default_length = ms_default_transition_duration;
            // Duration follows the usual rule, e.g. default multiplier 1.0 and default length 0.0
            // give 0.
            m_transition_duration = m_transition_multiplier * m_transition_default_length;
            m_transition_audio_level = 0.0;
            m_b_transition_audio_enabled = true;
            m_end_time = m_out_timecode - m_in_timecode;

            m_recorded_audio_level = AudioLevelUtils.GetRecordedAudioLevelFromFile(m_file_path);
        }

        /// <summary>
        /// Builds a clip from a recorded track and camera input, with no file path and no recorded
        /// audio level; for a non-negative camera the show-less camera lookup may add the
        /// missing-media bit.
        /// </summary>
        public PlayListItem(int track_no, int camera_no, double framerate, string id, string name, double starttc, double endtc, double intc, double outtc)
        {
            m_file_path = null;
            m_recorded_desc.m_track_no = track_no;
            m_recorded_desc.m_input_no = camera_no;
            m_frame_rate = framerate;
            m_id = id;
            m_name = name;
            m_start_timecode = starttc;
            m_end_timecode = endtc;
            m_in_timecode = intc;
            m_out_timecode = outtc;
            m_duration = m_out_timecode - m_in_timecode;
            m_b_audio_enabled = true;
            m_audio_volume = 0.0;
            m_speed = 100.0;
            m_b_use_transition = ms_transition_name != "CUT" ? true : false;
            m_transition_Effectpath = ms_default_transition_path;
            m_transition_name = ms_transition_name;
            m_effect_audio_filePath = ms_default_EffectAudioFilePath;
            m_transition_reverse = false;
            m_transition_multiplier = ms_default_transition_multiplier;
            m_transition_default_length = ms_default_transition_duration;
            m_transition_duration = m_transition_multiplier * m_transition_default_length;
            m_transition_audio_level = 0.0;
            m_b_transition_audio_enabled = true;
            m_end_time = m_out_timecode - m_in_timecode;

            if (0 <= camera_no)
                m_state |= GetCameraStateMask(camera_no);
        }

        /// <summary>
        /// Copies settings and gives the copy new PtzKeyframe instances parented to it;
        /// TransitionReverse is reset to false, the duration is re-derived from in and out, and
        /// State, Parent, the GUIDs and event subscribers are not carried over.
        /// </summary>
        public PlayListItem(PlayListItem rhs)
        {
            m_recorded_desc.m_track_no = rhs.m_recorded_desc.m_track_no;
            m_recorded_desc.m_input_no = rhs.m_recorded_desc.m_input_no;
            m_file_path = rhs.m_file_path;
            m_frame_rate = rhs.m_frame_rate;
            m_id = rhs.m_id;
            m_name = rhs.m_name;
            m_start_timecode = rhs.m_start_timecode;
            m_end_timecode = rhs.m_end_timecode;
            m_in_timecode = rhs.m_in_timecode;
            m_out_timecode = rhs.m_out_timecode;
            m_duration = m_out_timecode - m_in_timecode;
            m_b_audio_enabled = rhs.m_b_audio_enabled;
            m_audio_volume = rhs.m_audio_volume;
            m_speed = rhs.m_speed;
            m_b_use_transition = rhs.m_b_use_transition;
            m_transition_duration = rhs.m_transition_duration;
            m_transition_name = rhs.m_transition_name;
            m_transition_default_length = rhs.m_transition_default_length;
            m_transition_reverse = false;
            m_transition_multiplier = rhs.m_transition_multiplier;
            m_transition_audio_level = rhs.m_transition_audio_level;
            m_b_transition_audio_enabled = rhs.m_b_transition_audio_enabled;
            TransitionEffectPath = rhs.TransitionEffectPath;
            EffectAudioFilePath = rhs.EffectAudioFilePath;
            EffectReverseAudioFilePath = rhs.EffectReverseAudioFilePath;

            rhs.GetKeyframes().ForEach(x => KeyframeCollection.AddKeyframe(this, new PtzKeyframe(x, this)));

            m_end_time = rhs.m_end_time;

            m_recorded_audio_level = rhs.m_recorded_audio_level;
        }

        /// <summary>
        /// Leaves every field at its type default, so speed is 0 and GetDuration returns 0 until
        /// Load or other code sets it.
        /// </summary>
        public PlayListItem() { } // Default empty constructor for serialization

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises PropertyChanged synchronously on the caller's thread, and only when someone is
        /// subscribed.
        /// </summary>
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Carries a parameter name and a flag that is true from SignalScrubEvent and false from
        /// SignalParamSetEvent.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<UIChangedParamEventArgs> UIChangedParamEvent;

        /// <summary>
        /// Raises UIChangedParamEvent with the flag true, while SignalParamSetEvent, used by
        /// UpdateIn and UpdateOut, passes false.
        /// </summary>
        public void SignalScrubEvent(string param_name)
        {
            if (UIChangedParamEvent != null)
                UIChangedParamEvent(this, new UIChangedParamEventArgs(param_name, true));
        }

        public void SignalParamSetEvent(string param_name)
        {
            if (UIChangedParamEvent != null)
                UIChangedParamEvent(this, new UIChangedParamEventArgs(param_name, false));

        }

        /// <summary>
        /// Not serialized, like the other events, so bindings must subscribe again after
        /// deserialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}
