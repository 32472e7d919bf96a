/*
 * Models one replay clip: either a segment of a media file (track number -1, with a file path) or
 * a mark on a recorded track (track number set, no path). The clip keeps source bounds (start/end)
 * and an editable in/out range with a derived duration. Bound property setters only store a value
 * and raise a flag; the IDataErrorInfo indexer later clamps the value, clears the flag and raises
 * PropertyChanged. Save/Load round-trip the clip through XML, and Publish writes a separate
 * import/mark element. Keyframe edits go to the static KeyframeCollection keyed on the clip and
 * then raise KeyFrameChangedEvent, while m_state carries output bits plus missing-source bits from
 * the static mask helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Newtonsoft.Json;
using Components.UI.Config;
using System.Xml.Linq;
using System.Windows;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The events are marked [field: NonSerialized], so their subscribers are left out when an
    /// instance is serialized.
    /// </summary>
    [Serializable]
    public class Clip  : INotifyPropertyChanged, IDataErrorInfo, IKeyframeCollection
    {
		/// <summary>
		/// Every constructor fills m_aliases with exactly this many entries, one per input. The
		/// Load methods overwrite at most that many from "setting" elements.
		/// </summary>
		public static readonly int ms_max_inputs = 8;
        /// <summary>
        /// IsNative is true when this is null or empty. The track-based constructors never set it,
        /// so marks on recorded tracks count as native.
        /// </summary>
        public string m_file_path;

        /// <summary>
        /// The id, parent id and track number all start at -1. A track number of -1 marks a
        /// file-based clip, and GetEndTC, RefreshOutsForPlayback, Publish, Save and both Load
        /// methods branch on it.
        /// </summary>
        int m_id = -1;
        int m_parent_id = -1;
        int m_track_no = -1;
        double m_frame_rate;
        double m_audio_level;
        bool m_b_audio;
        /// <summary>
        /// Read from the file by the path-based constructors and by Load for file clips. The
        /// track-based constructors leave it null.
        /// </summary>
        double? m_recorded_audio_level;
        /// <summary>
        /// Keyed by int. Written as JSON by Save, and read back by the first Load, only when
        /// EnableTagging2023 is on.
        /// </summary>
        Dictionary<int, string> m_titles = new Dictionary<int, string>();

        /// <summary>
        /// False only for the open-ended constructors. Those also set out, end and duration to
        /// double.MaxValue. The InTC/OutTC/Duration setters ignore input until Complete sets this
        /// to true.
        /// </summary>
        bool m_b_completed;

        /// <summary>
        /// Start and end are the outer bounds. The validation indexer clamps the in point to start
        /// and the out point to GetEndTC().
        /// </summary>
        double m_start_tc;
        double m_end_tc;

        double m_in_tc;
        /// <summary>
        /// Set by the InTC setter and consumed once by the indexer's "InTC" branch, so each edit is
        /// validated a single time.
        /// </summary>
        bool m_b_validate_in;

        double m_out_tc;
        /// <summary>
        /// Set by the OutTC setter and consumed once by the indexer's "OutTC" branch.
        /// </summary>
        bool m_b_validate_out;

        double m_duration;
        /// <summary>
        /// Set by the Duration setter and consumed once by the indexer's "Duration" branch.
        /// </summary>
        bool m_b_validate_duration;

        ClipAliasCollection m_aliases;

        /// <summary>
        /// Generated by the field initializer for every instance, the copy constructor included, so
        /// a copy never shares this value with its source.
        /// </summary>
        private readonly Guid m_kfSwapId = Guid.NewGuid();

        /// <summary>
        /// Also gets a fresh Guid per instance, but unlike KfSwapId it can be reassigned through
        /// KeyframeCollectionID.
        /// </summary>
        private Guid m_Keyframe_collection_id = Guid.NewGuid();

        public Guid KfSwapId
        {
            get { return m_kfSwapId; }
        }

        public Guid KeyframeCollectionID
        {
            get => m_Keyframe_collection_id;
            set => m_Keyframe_collection_id = value;
        }

        // Saved as is.
        List<PtzKeyframe> m_keyframes;

        // Events

        [field: NonSerialized]
        public event EventHandler KeyFrameChangedEvent;

        /// <summary>
        /// Asks KeyframeCollection for this clip's keyframes on every read. Nothing is cached on
        /// the clip.
        /// </summary>
        public bool HasKeyframes => KeyframeCollection.GetOrInstantiateKeyframes(this).Any();

        /// <summary>
        /// Passes -2 in place of an angle. The overload below forwards the caller's angle instead.
        /// </summary>
        public void ClearAllKeyFrames()
        {
            // The event is raised only after the collection call returns. If that call throws,
            // listeners are not told.
            KeyframeCollection.ClearKeyframes(this, -2);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void ClearAllKeyFrames(int angle)
        {
            KeyframeCollection.ClearKeyframes(this, angle);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void AddKeyframe(PtzKeyframe keyframe)
        {
            KeyframeCollection.AddKeyframe(this, keyframe);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Forwards manualInsert unchanged. How an existing keyframe is matched is decided inside
        /// KeyframeCollection.
        /// </summary>
        public void AddOrUpdateKeyframe(PtzKeyframe keyframe, bool manualInsert)
        {
            KeyframeCollection.AddOrUpdateKeyframe(this, keyframe, manualInsert);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises KeyFrameChangedEvent without touching the collection, so listeners can be
        /// refreshed on demand.
        /// </summary>
        public void TriggerKeyframeUpdate()
        {
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Like the other keyframe mutators, this forwards to KeyframeCollection and then raises
        /// KeyFrameChangedEvent.
        /// </summary>
        public void RemoveKeyframe(PtzKeyframe keyframe)
        {
            KeyframeCollection.RemoveKeyframe(this, keyframe);
            KeyFrameChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The names passed in are string literals and must match the property names exactly, or
        /// bindings on them will not refresh.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        [field: NonSerialized]
        public event EventHandler<UIChangedParamEventArgs> UIChangedParamEvent;

        /// <summary>
        /// SignalScrubEvent passes true and SignalParamSetEvent passes false as the second
        /// argument. Both send the same parameter name.
        /// </summary>
        public void SignalScrubEvent(string param_name)
        {
            UIChangedParamEvent?.Invoke(this, new UIChangedParamEventArgs(param_name, true));
        }

        public void SignalParamSetEvent(string param_name)
        {
            UIChangedParamEvent?.Invoke(this, new UIChangedParamEventArgs(param_name, false));
        }

        /// <summary>
        /// Set by Load when reading this clip's keyframe elements throws. It is never cleared
        /// afterwards.
        /// </summary>
        public bool KeyframeLoadingError { get; private set; }

        /// <summary>
        /// Bit mask. IsOnOutput tests bit 1 &lt;&lt; output, and the missing-source helpers set
        /// bits from NumOutputs upward. Example: with 4 outputs, bit 4 is the first input bit.
        /// </summary>
        [NonSerialized]
        int m_state;        // ENGINE ONLY! GUI Gets this initialized from the engine status
    
        /// <summary>
        /// In and out also become start and end, so the clip spans its whole source range. Example:
        /// in 10, out 25 gives start 10, end 25 and duration 15. The track number stays -1, making
        /// this a file clip.
        /// </summary>
        public Clip( string file_path, double frame_rate, double in_point, double out_point, string alias )
        {
            m_file_path = file_path;
            m_frame_rate = frame_rate;

            m_audio_level = 0;
            m_b_audio = true;

            m_in_tc = m_start_tc = in_point;
            m_out_tc = m_end_tc = out_point;
            m_duration = m_out_tc - m_in_tc; 

            m_b_completed = true;

            m_aliases = new ClipAliasCollection();
            // The same alias is copied into all ms_max_inputs slots.
            for (int i = 0; i < ms_max_inputs; i++ )
                m_aliases.Add( alias );

            // A file clip gets its recorded level from the file itself. The track-based
            // constructors leave it null.
            m_recorded_audio_level = AudioLevelUtils.GetRecordedAudioLevelFromFile(m_file_path);

        }
        /// <summary>
        /// Start/end and in/out are stored as given, with no ordering check. Duration is out minus
        /// in only, so in 12 and out 30 give duration 18 whatever the bounds are.
        /// </summary>
        public Clip(string file_path, double frame_rate, double start_timecode, double end_timecode,
            double in_timecode, double out_timecode, string alias)
        {
            m_file_path = file_path;
            m_frame_rate = frame_rate;

            m_audio_level = 0;
            m_b_audio = true;

            m_start_tc = start_timecode;
            m_end_tc = end_timecode;
            m_in_tc = in_timecode;
            m_out_tc = out_timecode;
            m_duration = m_out_tc - m_in_tc;

            m_b_completed = true;

            m_aliases = new ClipAliasCollection();
            for (int i = 0; i < ms_max_inputs; i++)
                m_aliases.Add(alias);

            m_recorded_audio_level = AudioLevelUtils.GetRecordedAudioLevelFromFile(m_file_path);

        }
        // Hard Capture, Normal Track
        public Clip(int track_no, double frame_rate, double start_timecode, double end_timecode,
            double in_timecode, double out_timecode)
        {
            // The track-based constructors set no file path, so IsNative is true for these clips.
            m_track_no = track_no;
            m_frame_rate = frame_rate;

            m_audio_level = 0;
            m_b_audio = true;

            m_start_tc = start_timecode;
            m_end_tc = end_timecode;
            m_in_tc = in_timecode;
            m_out_tc = out_timecode;
            m_duration = m_out_tc - m_in_tc;

            m_b_completed = true;

            m_aliases = new ClipAliasCollection();
            for (int i = 0; i < ms_max_inputs; i++)
                m_aliases.Add("");

            // With a null show, the first call caches a mask of 0. If a Load with a show has
            // already cached a mask, that cached value is used here instead.
            m_state |= GetCamerasMissingMask(null);

        }
        // CIR, Normal Track
        public Clip(int track_no, double frame_rate, double start_timecode, double in_timecode)
        {
            m_track_no = track_no;
            m_frame_rate = frame_rate;

            m_audio_level = 0;
            m_b_audio = true;

            m_start_tc = start_timecode;
            m_in_tc = in_timecode;
            // Open-ended: out, end and duration stay at double.MaxValue until Complete or
            // RefreshOutsForPlayback supplies a real out point.
            m_out_tc = m_end_tc = m_duration = double.MaxValue;

            // While this is false, the InTC/OutTC/Duration setters drop every value. UpdateIn and
            // UpdateOut still change the points directly.
            m_b_completed = false;

            m_aliases = new ClipAliasCollection();
            for (int i = 0; i < ms_max_inputs; i++)
                m_aliases.Add("");

            m_state |= GetCamerasMissingMask(null);
        }
        // CIR, Temporary Track
        public Clip(int track_no, double frame_rate, double start_timecode,
            double in_timecode, bool temporary)
        {
            m_track_no = track_no;
            m_frame_rate = frame_rate;

            m_audio_level = 0;
            m_b_audio = true;

            m_start_tc = start_timecode;
            m_in_tc = in_timecode;
            // Same open-ended setup as the constructor above: out, end and duration are
            // double.MaxValue and the clip is not completed.
            m_out_tc = m_end_tc = m_duration = double.MaxValue;

            m_b_completed = false;

            m_aliases = new ClipAliasCollection();
            for (int i = 0; i < ms_max_inputs; i++)
                m_aliases.Add("");

            m_state |= GetCamerasMissingMask(null);
        }
        /// <summary>
        /// Copies the id, path, track, timing, audio settings and aliases. The parent id, titles
        /// and m_state are not taken from rhs, and both Guids come fresh from their field
        /// initializers.
        /// </summary>
        public Clip(Clip rhs)
        {
            m_id = rhs.m_id;
            m_file_path = rhs.m_file_path;
            m_track_no = rhs.m_track_no;
            m_frame_rate = rhs.m_frame_rate;

            m_audio_level = rhs.m_audio_level;
            m_b_audio = rhs.m_b_audio;

            m_b_completed = rhs.m_b_completed;

            m_start_tc = rhs.m_start_tc;
            m_end_tc = rhs.m_end_tc;

            m_in_tc = rhs.m_in_tc;
            m_out_tc = rhs.m_out_tc;
            m_duration = rhs.m_duration;

            m_recorded_audio_level = rhs.m_recorded_audio_level;

            // Uses a new alias collection filled with rhs's entries, so adding or replacing
            // entries on the copy leaves rhs's collection unchanged.
            m_aliases = new ClipAliasCollection();
            foreach (string s in rhs.m_aliases)
            {
                m_aliases.Add(s);
            }

			// m_state starts from the cached camera mask, not from rhs.State.
			m_state |= GetCamerasMissingMask(null);
			
		}

        /// <summary>
        /// A track clip asks the application model for that track's current end, because m_end_tc
        /// can still be double.MaxValue while recording. A file clip returns its stored end.
        /// </summary>
        protected double GetEndTC()
        {
            if (-1 != m_track_no)
            {
                double start_tc;
                double end_tc;

                ((App)Application.Current).Model.GetTrackInfo(m_track_no, out start_tc, out end_tc);
                return end_tc;
            }
            else
                return m_end_tc;
        }
        /// <summary>
        /// Returns out and end for playback. A track clip whose end is still double.MaxValue gets
        /// its real end fetched once the track is no longer being recorded. Returns false when that
        /// track is the one still recording.
        /// </summary>
        public bool RefreshOutsForPlayback(out double pb_out, out double pb_end)
        {
            bool b_continue = true;

            pb_out = OutTC;
            pb_end = EndTC;

            // File clips, and track clips that already have a real end, take the early path. Both
            // out values come straight from the fields.
            if (-1 != m_track_no && double.MaxValue == pb_end)
            {
                MainModel model = ((App)Application.Current).Model;
                // Example: while recording track 5, a clip on track 3 is resolved, but a clip on
                // track 5 makes the method return false.
                if (!model.Recording || m_track_no < model.TrackNo)
                {
                    double start_tc;
                    model.GetTrackInfo(m_track_no, out start_tc, out pb_end);
                    // Stores the fetched end, so the next call skips this branch.
                    m_end_tc = pb_end;
                    if (!this.Completed)
                    {
                        // Complete clamps the out point to at least the in point. The completed
                        // flag is then set, so the setters work from here on.
                        Complete(pb_end, false);
                        // Re-read because Complete has just replaced the double.MaxValue out
                        // point.
                        pb_out = OutTC;
                    }
                }
                else
                    b_continue = false;
            }

            return b_continue;
        }
        /// <summary>
        /// Bypasses the indexer's validation. It refuses an in point after the out point only for
        /// completed clips. The start bound is never checked here.
        /// </summary>
        public void UpdateIn(double in_timecode, bool b_signal_param_set)
        {
            if (m_b_completed && in_timecode > m_out_tc)
                return;

            m_in_tc = in_timecode;
            NotifyPropertyChanged("InTC");
            // An open clip keeps its double.MaxValue duration, because out minus in would not mean
            // anything yet.
            if (m_b_completed)
            {
                m_duration = m_out_tc - m_in_tc;
                NotifyPropertyChanged("Duration");
            }

            if (b_signal_param_set)
                SignalParamSetEvent("In");
        }
        /// <summary>
        /// Sets the out point, ends the open-ended state and raises change events for OutTC,
        /// Duration and Completed.
        /// </summary>
        public void Complete(double out_timecode, bool b_signal_param_set)
        {
            // Example: with in at 12, Complete(10) stores out 12 and duration 0 instead of a
            // negative length.
            out_timecode = Math.Max(out_timecode, m_in_tc);
            m_b_completed = true;
            m_out_tc = out_timecode;
            m_duration = m_out_tc - m_in_tc;
            NotifyPropertyChanged("OutTC");
            NotifyPropertyChanged("Duration");
            NotifyPropertyChanged("Completed");

            if (b_signal_param_set)
                SignalParamSetEvent("Out");
        }
        /// <summary>
        /// Silently ignores an out point below in. The end bound and the completed flag are not
        /// checked, so an open clip can get a finite out point here while staying not completed.
        /// </summary>
        public void UpdateOut(double out_timecode, bool b_signal_param_set)
        {
            if (out_timecode < m_in_tc)
                return;

            m_out_tc = out_timecode;
            m_duration = m_out_tc - m_in_tc;
            NotifyPropertyChanged("OutTC");
            NotifyPropertyChanged("Duration");

            if (b_signal_param_set)
                SignalParamSetEvent("Out");
        }
        /// <summary>
        /// Writes a file clip as an "import" element and a track clip as a "mark" element with one
        /// "camera" child per alias. In and out are formatted with the frame rate, not written as
        /// raw seconds.
        /// </summary>
        public void Publish(Components.UI.Config.Config2.Show show, XElement parent)
        {
            XElement elt = null;
            if (-1 == m_track_no)
            {
                elt = new XElement("import");
                // The id combines parent and own id. Example: parent 2 and id 7 give "2-7".
                elt.SetAttributeValue("id", String.Format("{0}-{1}", ParentID, ID));
                // Only the first alias is published for a file clip.
                elt.SetAttributeValue("tag", m_aliases[0]);
                elt.SetAttributeValue("path", m_file_path);
                elt.SetAttributeValue("in", Framework.UI.TimeCodeUtilities.ConvertSecondsToString(m_in_tc, m_frame_rate));
                elt.SetAttributeValue("out", Framework.UI.TimeCodeUtilities.ConvertSecondsToString(m_out_tc, m_frame_rate));
            }
            else
            {
                elt = new XElement("mark");
                elt.SetAttributeValue("id", String.Format("{0}-{1}", ParentID, ID));
                elt.SetAttributeValue("in", Framework.UI.TimeCodeUtilities.ConvertSecondsToString(m_in_tc, m_frame_rate));
                elt.SetAttributeValue("out", Framework.UI.TimeCodeUtilities.ConvertSecondsToString(m_out_tc, m_frame_rate));

                for (int i = 0; i < m_aliases.Count; i++)
                {
                    XElement setting = new XElement("camera");
                    setting.SetAttributeValue("angle", i);
                    setting.SetAttributeValue("tag", m_aliases[i]);
                    // The angle attribute counts from 0, but the path lookup is passed i + 1
                    // together with the track number.
                    setting.SetAttributeValue("path", show.ToNativePath(i + 1, m_track_no));
                    elt.Add(setting);
                }
            }

            parent.Add(elt);
        }
        /// <summary>
        /// Writes raw seconds for start/end/in/out under the names Load reads back. Duration is not
        /// written, because Load recomputes it as out minus in. Parent id and m_state are not
        /// saved.
        /// </summary>
        public void Save(Components.UI.Config.Config2.Show show, XElement clip_elt)
        {
            clip_elt.SetAttributeValue("id", m_id);

            clip_elt.SetAttributeValue("frame_rate", m_frame_rate);

            clip_elt.SetAttributeValue("audio_level", m_audio_level);
            clip_elt.SetAttributeValue("audio_enabled", m_b_audio);

            clip_elt.SetAttributeValue("start", m_start_tc);
            clip_elt.SetAttributeValue("end", m_end_tc);
            clip_elt.SetAttributeValue("in", m_in_tc);
            clip_elt.SetAttributeValue("out", m_out_tc);

            // Titles are written only when tagging is on, and the first Load also checks that flag
            // before reading them.
            if (((MainWindow)Application.Current.MainWindow).EnableTagging2023)
                clip_elt.SetAttributeValue("exported_titles", JsonConvert.SerializeObject(m_titles));

            clip_elt.SetAttributeValue("track", m_track_no);

            // Only file clips store a path. With a show it goes through ToSerializePath; otherwise
            // it is written as is.
            if (-1 == m_track_no)
                clip_elt.SetAttributeValue("path", (show != null) ? show.ToSerializePath(FilePath) : FilePath);

            for (int i = 0; i < m_aliases.Count; i++)
            {
                XElement setting = new XElement("setting");
                setting.SetAttributeValue("alias", m_aliases[i]);
                clip_elt.Add(setting);
            }

            GetKeyframes().ForEach(x =>
            {
                XElement keyframe = new XElement("keyframe");
                keyframe.SetAttributeValue("pan", x.Pan);
                keyframe.SetAttributeValue("zoom", x.Zoom);
                keyframe.SetAttributeValue("tilt", x.Tilt);
                // The angle attribute is written only when the keyframe has one, and Load sets
                // Angle only when that attribute is present.
                if (x.Angle != null)
                    keyframe.SetAttributeValue("angle", x.Angle.Value);
                keyframe.SetAttributeValue("timecode", x.Timecode);
                keyframe.SetAttributeValue("time", x.RealTimecode);
                clip_elt.Add(keyframe);
            });
        }
        /// <summary>
        /// Starts from the parameterless constructor, which gives a completed clip with blank
        /// aliases, then fills fields from attributes. Defaults for missing attributes: id 0, frame
        /// rate 1.0, audio 0 and enabled, timecodes 0, track -1.
        /// </summary>
        public static Clip Load(Components.UI.Config.Config2.Show show, XElement clip_elt)
        {
            Clip aClip = new Clip();

            aClip.m_id = (int?)clip_elt.Attribute("id") ?? 0;

            aClip.m_frame_rate = (double?)clip_elt.Attribute("frame_rate") ?? 1.0;

            aClip.m_audio_level = (double?)clip_elt.Attribute("audio_level") ?? 0;
            aClip.m_b_audio = (bool?)clip_elt.Attribute("audio_enabled") ?? true;

            aClip.m_start_tc = (double?)clip_elt.Attribute("start") ?? 0;
            aClip.m_end_tc = (double?)clip_elt.Attribute("end") ?? 0;
            aClip.m_in_tc = (double?)clip_elt.Attribute("in") ?? 0;
            aClip.m_out_tc = (double?)clip_elt.Attribute("out") ?? 0;
            aClip.m_duration = aClip.m_out_tc - aClip.m_in_tc;

            string exported_titles = (string)clip_elt.Attribute("exported_titles") ?? "";
            if (!string.IsNullOrEmpty(exported_titles) && ((MainWindow)Application.Current.MainWindow).EnableTagging2023)
            {
                // Malformed JSON is swallowed, and the titles keep the empty dictionary from the
                // field initializer.
                try
                {
                    aClip.m_titles = JsonConvert.DeserializeObject<Dictionary<int, string>>(exported_titles);
                }
                catch { }
            }

            aClip.m_track_no = (int?)clip_elt.Attribute("track") ?? -1;
            if (-1 == aClip.m_track_no)
            {
                bool b_drive_missing_folder = false;
                // The show converts the stored path back to a native one and reports through the
                // ref flag whether the drive or folder is missing.
                aClip.m_file_path = show.ToNativePath((string)clip_elt.Attribute("path"),
                    ref b_drive_missing_folder);

                // Sets one bit per input above the output bits. Example: with 3 inputs and 4
                // outputs that is 16 + 32 + 64 = 112.
                if (b_drive_missing_folder)
                    aClip.m_state |= GetFileMissingMask();

                aClip.m_recorded_audio_level = AudioLevelUtils.GetRecordedAudioLevelFromFile(aClip.m_file_path);
            }
            else
            {
                // Track clips take the cached camera mask, which the first call with a non-null
                // show builds from the show's missing drives.
                aClip.m_state |= GetCamerasMissingMask(show);

                // The attribute is read again here: a track clip with no saved audio level gets
                // MainModel.RecordedAudioLevelOffset and audio on, replacing the 0 default set
                // above.
                if (null == (double?)clip_elt.Attribute("audio_level"))
                {
                    aClip.m_audio_level = MainModel.RecordedAudioLevelOffset;
                    aClip.m_b_audio = true;
                }
            }

            // Aliases are assigned in document order. Settings beyond the collection size are
            // ignored, and missing ones leave "".
            IEnumerable<XElement> elements = clip_elt.Elements("setting");
            int i = 0;
            foreach (XElement element in elements)
            {
                aClip.m_aliases[i] = (string)element.Attribute("alias");
                if (++i == aClip.m_aliases.Count)
                    break;
            }

            try
            {
                // The explicit casts throw when pan, zoom, tilt or timecode is missing or not
                // numeric. Any exception that escapes the loop lands in the catch below.
                clip_elt.Elements("keyframe").ToArray().ForEach(x =>
                {
                    var keyframe = new PtzKeyframe
                    {
                        Parent = aClip,
                        Pan = (double)x.Attribute("pan"),
                        Zoom = (double)x.Attribute("zoom"),
                        Tilt = (double)x.Attribute("tilt"),
                        Timecode = (double)x.Attribute("timecode"),
                        RealTimecode = (string)x.Attribute("time"),
                    };

                    // Angle stays unset when the attribute is absent, matching Save, which writes
                    // it only for keyframes that have one.
                    if (x.HasAttribute("angle"))
                        keyframe.Angle = (int?)x.Attribute("angle");

                    KeyframeCollection.AddKeyframe(aClip, keyframe);
                });
            }
            catch
            {
                // Marks this clip even if some keyframes were added before the failure.
                aClip.KeyframeLoadingError = true;
                // KeyframeCollection.Error is shared, so while it stays set, later clips that fail
                // do not post another "Error loading keyframes." message.
                if (!KeyframeCollection.Error)
                {
                    KeyframeCollection.Error = true;
                    NotificationSystem.Instance.AddMessage("Error loading keyframes.", PriorityLevel.required);
                }
            }

            return aClip;
        }
        /// <summary>
        /// Same parsing as the Load above, but the path is used as stored and no titles are read.
        /// No missing-drive or camera bits are added to m_state.
        /// </summary>
        public static Clip Load(XElement clip_elt)
        {
            Clip aClip = new Clip();

            aClip.m_id = (int?)clip_elt.Attribute("id") ?? 0;

            aClip.m_frame_rate = (double?)clip_elt.Attribute("frame_rate") ?? 1.0;

            aClip.m_audio_level = (double?)clip_elt.Attribute("audio_level") ?? 0;
            aClip.m_b_audio = (bool?)clip_elt.Attribute("audio_enabled") ?? true;

            aClip.m_start_tc = (double?)clip_elt.Attribute("start") ?? 0;
            aClip.m_end_tc = (double?)clip_elt.Attribute("end") ?? 0;
            aClip.m_in_tc = (double?)clip_elt.Attribute("in") ?? 0;
            aClip.m_out_tc = (double?)clip_elt.Attribute("out") ?? 0;
            aClip.m_duration = aClip.m_out_tc - aClip.m_in_tc; 

            aClip.m_track_no = (int?)clip_elt.Attribute("track") ?? -1;
            if (-1 == aClip.m_track_no)
            {
                aClip.m_file_path = (string)clip_elt.Attribute("path");

                aClip.m_recorded_audio_level = AudioLevelUtils.GetRecordedAudioLevelFromFile(aClip.m_file_path);
            }
            else
            {
                // As in the other Load, a track clip without a saved audio level gets the recorded
                // offset and audio on.
                if (null == (double?)clip_elt.Attribute("audio_level"))
                {
                    aClip.m_audio_level = MainModel.RecordedAudioLevelOffset;
                    aClip.m_b_audio = true;
                }
            }

            IEnumerable<XElement> elements = clip_elt.Elements("setting");
            int i = 0;
            foreach (XElement element in elements)
            {
                aClip.m_aliases[i] = (string)element.Attribute("alias");
                if (++i == aClip.m_aliases.Count)
                    break;
            }

            // Same keyframe parsing and shared error reporting as the other Load.
            try
            {
                clip_elt.Elements("keyframe").ToArray().ForEach(x =>
                {
                    var keyframe = new PtzKeyframe
                    {
                        Parent = aClip,
                        Pan = (double)x.Attribute("pan"),
                        Zoom = (double)x.Attribute("zoom"),
                        Tilt = (double)x.Attribute("tilt"),
                        Timecode = (double)x.Attribute("timecode"),
                        RealTimecode = (string)x.Attribute("time"),
                    };

                    if (x.HasAttribute("angle"))
                        keyframe.Angle = (int?)x.Attribute("angle");

                    KeyframeCollection.AddKeyframe(aClip, keyframe);
                });
            }
            catch
            {
                aClip.KeyframeLoadingError = true;

                if (!KeyframeCollection.Error)
                {
                    KeyframeCollection.Error = true;
                    NotificationSystem.Instance.AddMessage("Error loading keyframes.", PriorityLevel.required);
                }
            }

            return aClip;
        }

        /// <summary>
        /// -1 means the mask has not been computed yet. The first call builds and caches it, and
        /// every later call returns the cached value whatever show it is given.
        /// </summary>
        static int ms_cameras_missing_mask = -1;
        public static int GetCamerasMissingMask(Components.UI.Config.Config2.Show show)
        {
            if (-1 == ms_cameras_missing_mask)
            {
                ms_cameras_missing_mask = 0;

                if (null != show)
                {
                    MainModel model = ((App)Application.Current).Model;
                    if (null != model)
                    {
                        int num_outputs = model.NumOutputs;
                        foreach (int drive_missing in show.GetRecordedInputsMissingDrives())
                            ms_cameras_missing_mask |= (1 << (num_outputs + (drive_missing - 1)));
                    }
                }
            }
            return ms_cameras_missing_mask;
        }

        /// <summary>
        /// Caches the output count on first use, or 0 if there is no model then.
        /// </summary>
        static int ms_num_outputs = -1;
        public static int GetInputMissingMask(int input_no)
        {
            if (-1 == ms_num_outputs)
            {
                ms_num_outputs = 0;
                MainModel model = ((App)Application.Current).Model;
                if (null != model)
                {
                    ms_num_outputs = model.NumOutputs;
                }
            }

            // input_no counts from 0. Example: with 4 outputs, input 2 gives 1 << 6 = 64.
            return (1 << (ms_num_outputs + input_no));
        }

        /// <summary>
        /// Cached the same way as the camera mask. It sets the bits of every input at once, as used
        /// when a file clip's drive is missing.
        /// </summary>
        static int ms_file_missing_mask = -1;
        public static int GetFileMissingMask()
        {
            if (-1 == ms_file_missing_mask)
            {
                ms_file_missing_mask = 0;
                MainModel model = ((App)Application.Current).Model;
                if (null != model)
                {
                    int num_inputs = model.NumInputs;
                    int num_outputs = model.NumOutputs;

                    for (int i = 0; i < num_inputs; i++)
                        ms_file_missing_mask |= (1 << (num_outputs + i));
                }
            }
            return ms_file_missing_mask;
        }

        /// <summary>
        /// Used by both Load methods. Track number and ids keep their -1 initializers, frame rate
        /// stays 0, and the clip counts as completed so the setters accept edits.
        /// </summary>
        public Clip()
        {
            m_b_completed = true;

            m_aliases = new ClipAliasCollection();
            for (int i = 0; i < ms_max_inputs; i++)
                m_aliases.Add("");
        }

        /// <summary>
        /// Performs the validation that the setters deferred. It runs only for a name whose flag is
        /// set, clears that flag, clamps the value, raises change events and returns an error
        /// message, or null when the value was valid. Reading it can therefore change the clip.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string error = null;

                if (name == "InTC")
                {
                    if (m_b_validate_in)
                    {
                        m_b_validate_in = false;

                        // Example: start 5, out 20, user enters 3. The in point becomes 5,
                        // duration becomes 15, and the start-timecode message is returned.
                        if (m_in_tc < m_start_tc)
                        {
                            m_in_tc = m_start_tc;
                            error = "In point before start timecode.";
                        }
                        else if (m_in_tc > m_out_tc)
                        {
                            m_in_tc = m_out_tc;
                            error = "In point after out point.";
                        }

                        NotifyPropertyChanged("InTC");

                        double new_duration = m_out_tc - m_in_tc;
                        if (new_duration != m_duration)
                        {
                            m_duration = new_duration;
                            NotifyPropertyChanged("Duration");
                        }
                    }
                }
                else if (name == "OutTC")
                {
                    if (m_b_validate_out)
                    {
                        m_b_validate_out = false;

                        // Uses the live track end for track clips, so an out point can be clamped
                        // against a track that is still growing.
                        double end_tc = GetEndTC();

                        if (m_out_tc > end_tc)
                        {
                            m_out_tc = end_tc;
                            error = "Out point after end timecode.";
                        }
                        else if (m_out_tc < m_in_tc)
                        {
                            m_out_tc = m_in_tc;
                            error = "Out point before in point.";
                        }

                        NotifyPropertyChanged("OutTC");

                        // Duration is raised only when the clamp actually changed it.
                        double new_duration = m_out_tc - m_in_tc;
                        if (new_duration != m_duration)
                        {
                            m_duration = new_duration;
                            NotifyPropertyChanged("Duration");
                        }
                    }
                }
                else if (name == "Duration" && m_b_validate_duration)
                {
                    m_b_validate_duration = false;

                    // A zero or negative duration moves the out point back onto the in point and
                    // stores 0.
                    if (m_duration <= 0)
                    {
                        if (m_out_tc != m_in_tc)
                        {
                            m_out_tc = m_in_tc;
                            NotifyPropertyChanged("OutTC");
                        }
                        m_duration = 0;
                        error = "Negative duration.";
                    }
                    else
                    {
                        // adjust is how far the requested duration differs from the current out-in
                        // span. The out point moves by that amount, and the in point absorbs any
                        // overflow past the end.
                        double delta = m_out_tc - m_in_tc;
                        double adjust = m_duration - delta;
                        if (adjust != 0)
                        {
                            double old_out_tc = m_out_tc;

                            double end_tc = GetEndTC();

                            m_out_tc += adjust;
                            if (m_out_tc > end_tc)
                            {
                                // Example: start 0, end 100, in 70, out 90, duration 50. Out
                                // becomes 120, the overflow is 20, so out is 100 and in is 50,
                                // keeping duration 50.
                                adjust = m_out_tc - end_tc;
                                m_out_tc = end_tc;

                                double old_in_tc = m_in_tc;

                                m_in_tc -= adjust;
                                if (m_in_tc < m_start_tc)
                                {
                                    // Example: the same clip asked for duration 150 pushes in to
                                    // -50. In is clamped to 0, and the duration is then recomputed
                                    // as 100.
                                    m_in_tc = m_start_tc;
                                    error = "Duration greater then max.";
                                }
                                 
                                if (old_in_tc != m_in_tc)
                                    NotifyPropertyChanged("InTC"); 
                            }
                            if (old_out_tc != m_out_tc)
                                NotifyPropertyChanged("OutTC");
                            
                            if (null != error)
                                m_duration = m_out_tc - m_in_tc;
                        }
                    }
                    // Raised whenever the Duration branch runs, even if nothing changed, so the
                    // bound value shows the clamped result.
                    NotifyPropertyChanged("Duration");
                }

                return error;
            }
        }
        /// <summary>
        /// No object-wide error is reported; all validation is per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        #region Properties

        /// <summary>
        /// ID and ParentID raise PropertyChanged only when the value actually changes.
        /// </summary>
        public int ID
        {
            get 
            {
                return m_id;
            }
            set
            {
                if (m_id != value)
                {
                    m_id = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }
        public int ParentID
        {
            get
            {
                return m_parent_id;
            }
            set
            {
                if (m_parent_id != value)
                {
                    m_parent_id = value;
                    NotifyPropertyChanged("ParentID");
                }
            }
        }

        public string FilePath
        {
            get
            {
                return m_file_path;
            }
            set
            {
                m_file_path = value;
            }
        }

        public int TrackNo
        {
            get
            {
                return m_track_no;
            }
            set
            {
                m_track_no = value;
            }
        }

        /// <summary>
        /// True for track clips and false for file clips, which gives InvalidateKfIconState its
        /// per-angle versus all-columns split.
        /// </summary>
        public bool IsNative
        {
            get { return string.IsNullOrEmpty(m_file_path); }
        }

        public double FrameRate
        {
            get
            {
                return m_frame_rate;
            }
            set
            {
                m_frame_rate = value;
            }
        }

        /// <summary>
        /// AudioLevel and AudioEnabled raise PropertyChanged and then the param-set event, only on
        /// a real change.
        /// </summary>
        public double AudioLevel
        {
            get
            {
                return m_audio_level;
            }
            set
            {
                if (m_audio_level != value)
                {
                    m_audio_level = value;
                    NotifyPropertyChanged("AudioLevel");
                    SignalParamSetEvent("AudioLevel");
                }
            }
        }
        public bool AudioEnabled
        {
            get
            {
                return m_b_audio;
            }
            set
            {
                if (m_b_audio != value)
                {
                    m_b_audio = value;
                    NotifyPropertyChanged("AudioEnabled");
                    SignalParamSetEvent("AudioEnabled");
                }
            }
        }
        /// <summary>
        /// No change event is raised, so a binding on this does not refresh when it is set.
        /// </summary>
        public double? RecordedAudioLevel
        {
            get
            {
                return m_recorded_audio_level;
            }
            set
            {
                m_recorded_audio_level = value;
            }
        }

        /// <summary>
        /// Read-only. Only Complete and the constructors or Load set the underlying flag.
        /// </summary>
        public bool Completed
        {
            get
            {
                return m_b_completed;
            }
        }
        /// <summary>
        /// InTC, OutTC and Duration store unchecked values and raise no event themselves. The
        /// indexer later clamps the value and notifies. Values are ignored while the clip is open
        /// or unchanged.
        /// </summary>
        public double InTC
        {
            get
            {
                return m_in_tc;
            }
            set
            {
                if (m_b_completed && m_in_tc != value)
                {
                    m_in_tc = value;
                    m_b_validate_in = true;
                }
            }
        }
        public double OutTC
        {
            get
            {
                return m_out_tc;
            }
            set
            {
                if (m_b_completed && m_out_tc != value)
                {
                    m_out_tc = value;
                    m_b_validate_out = true;
                }
            }
        }
        public double Duration
        {
            get
            {
                return m_duration;
            }
            set
            {
                if (m_b_completed && m_duration != value)
                {
                    m_duration = value;
                    m_b_validate_duration = true;
                }
            }
        }
        public double StartTC
        {
            get
            {
                return m_start_tc;
            }
            set
            {
                m_start_tc = value;
            }
        }
        public double EndTC
        {
            get
            {
                return m_end_tc;
            }
            set
            {
                m_end_tc = value;
            }
        }

        /// <summary>
        /// For an open-ended clip the end is double.MaxValue, so this is close to that value rather
        /// than a real length.
        /// </summary>
        public double MaxDuration
        {
            get
            {
                return (m_end_tc - m_start_tc);
            }
        }

        public Dictionary<int, string> Titles
        {
            get => m_titles;
            set => m_titles = value;
        }

        /// <summary>
        /// Changes made inside the Titles dictionary raise nothing by themselves, so callers call
        /// this to refresh bindings on Titles.
        /// </summary>
        public void TriggerTitlesUpdate()
        {
            NotifyPropertyChanged("Titles");
        }

        public ClipAliasCollection Aliases
        {
            get
            {
                return m_aliases;
            }
            set
            {
                m_aliases = value;
            }
        }

        /// <summary>
        /// Every keyframe reader goes through KeyframeCollection with this clip as the key.
        /// </summary>
        public ReadOnlyCollection<PtzKeyframe> GetKeyframes()
        {
            return KeyframeCollection.GetOrInstantiateKeyframes(this);
        }

        /// <summary>
        /// Copies the current keyframes into m_keyframes, the list kept on the clip itself.
        /// </summary>
        public void SaveKeyframeState()
        {
            m_keyframes = GetKeyframes().ToList();
        }

        public void RestoreKeyframeState()
        {
            // Does nothing without a snapshot. Each saved keyframe is reattached to this clip and
            // added back through AddKeyframe, which raises KeyFrameChangedEvent once per keyframe.
            // Existing keyframes are not cleared first.
            m_keyframes?.ForEach(x =>
            {
                x.Parent = this;
                AddKeyframe(x);
            });
        }

        [NonSerializedProperty]
        public int State
        {
            get
            {
                return m_state;
            }
            // Raises PropertyChanged only on a real change. The constructors and Load write
            // m_state directly, without notification.
            set
            {
                if (value != m_state)
                {
                    m_state = value;
                    NotifyPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Example: output 2 tests mask 4. The output bits sit below the NumOutputs-based bits used
        /// by the missing masks.
        /// </summary>
        public bool IsOnOutput(int output)
        {
            int mask = (1 << output);
            return (0 != (m_state & mask));
        }

        #endregion
        /// <summary>
        /// The work touches WPF elements, so it goes through NetUtilities.InvokeIfNecessary.
        /// </summary>
        public void InvalidateKfIconState()
        {
            NetUtilities.InvokeIfNecessary(() => invalidateKfIconState());
        }

        private void invalidateKfIconState()
        {
            // Only grids that exist and are visible are updated; a hidden grid is skipped.
            ReplayDataGrid dataGrid0 = (((MainWindow)Application.Current.MainWindow)).SS_Clips_0;
            ReplayDataGrid dataGrid1 = (((MainWindow)Application.Current.MainWindow)).SS_Clips_1;

            if (dataGrid0 != null && dataGrid0.IsVisible)
                InvalidateKfIconState(dataGrid0);

            if (dataGrid1 != null && dataGrid1.IsVisible)
                InvalidateKfIconState(dataGrid1);
        }

        /// <summary>
        /// Walks 11 cells starting at column index 4 and pairs loop index i with keyframe angle i.
        /// The first cell without a KeyIcon ends the whole loop, leaving the later columns as they
        /// were.
        /// </summary>
        private void InvalidateKfIconState(ReplayDataGrid dataGrid)
        {
            if (dataGrid == null)
                return;

            for (var i = 0; i < 11; i++)
            {
                var colIndex = i + 4;
                var dataGridCell = DataGridUtils.GetCell(dataGrid, this, colIndex, false);
                var keyIcon = dataGridCell?.Template.FindName("KeyIcon", dataGridCell) as Grid;

                if (keyIcon == null)
                    return;

                // For a file clip, every icon shows or hides together based on HasKeyframes, which
                // queries the collection again on each pass.
                if (!IsNative && !HasKeyframes)
                {
                    if (keyIcon != null) keyIcon.Visibility = Visibility.Hidden;
                }
                else if (!IsNative && HasKeyframes)
                {
                    if (keyIcon != null) keyIcon.Visibility = Visibility.Visible;
                }
                else if (IsNative)
                {
                    // For a native clip, each column's icon shows only when some keyframe has
                    // Angle equal to that column's i. Example: keyframes at angles 0 and 3 show
                    // icons in columns 4 and 7.
                    var cameraKeyframes = GetKeyframes().Any(x => x.Angle == i);

                    if (!cameraKeyframes)
                    {
                        if (keyIcon != null) keyIcon.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        if (keyIcon != null) keyIcon.Visibility = Visibility.Visible;
                    }
                }
            }
        }
    }
}
