/*
 * Defines a protocol buffer message, ntrecord, that carries a repeated list of recorder_type
 * entries and two optional 64-bit timestamps, together with the nested recorder_type message and
 * its sixteen optional scalar fields. Each message pairs every field with a has-flag, and WriteTo,
 * SerializedSize, Equals and GetHashCode all look only at fields whose flag is set. A message is
 * filled through its nested Builder, which shares the default instance or a prototype until its
 * first edit and then copies it. Values reach a builder through setters, merges or stream parsing,
 * and BuildPartial hands the instance out and marks it read-only. Reading maps either a numeric
 * wire tag or, when the input supplies only a name, a field name looked up in a sorted table, to
 * the matching field.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Network.Output {
  
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class ntrecord : pb::GeneratedMessageLite<ntrecord, ntrecord.Builder> {
    /// <summary>
    /// The one shared empty ntrecord: no has-flag is set and its recorders list is frozen by
    /// MakeReadOnly. Every new Builder starts from it, and Clear returns to it.
    /// </summary>
    private static readonly ntrecord defaultInstance = new ntrecord().MakeReadOnly();
    /// <summary>
    /// Proto field names in ordinal sort order. MergeFrom looks them up with Array.BinarySearch, so
    /// this array must stay sorted and aligned with _ntrecordFieldTags, or a name would resolve to
    /// the wrong tag or to none.
    /// </summary>
    private static readonly string[] _ntrecordFieldNames = new string[] { "recorders", "timestamp_in", "timestamp_out" };
    /// <summary>
    /// Wire tags in the same order as the names, each worked out as field number times 8 plus the
    /// wire type. recorders is 1000*8+2 = 8002 (length-delimited message), timestamp_in is 1001*8+0
    /// = 8008 and timestamp_out is 1002*8+0 = 8016 (varint).
    /// </summary>
    private static readonly uint[] _ntrecordFieldTags = new uint[] { 8002, 8008, 8016 };
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class recorder_type : pb::GeneratedMessageLite<recorder_type, recorder_type.Builder> {
        /// <summary>
        /// Shared empty recorder_type with every has-flag false. It is what recorder_type.Builder
        /// starts from and what Clear restores.
        /// </summary>
        private static readonly recorder_type defaultInstance = new recorder_type().MakeReadOnly();
        /// <summary>
        /// Names sorted alphabetically rather than by field number, so BinarySearch works on them.
        /// WriteTo therefore picks each name by its sorted index, for example field_names[3] for
        /// can_record and field_names[13] for path.
        /// </summary>
        private static readonly string[] _recorderTypeFieldNames = new string[] { "audio_level", "audio_vu", "auto_gain_control", "can_record", "enabled", "error", "force_shq", "frame_rate_d", "frame_rate_n", "last_timecode", "manual_naming", "manual_rebuild", "num_frames_written", "path", "requires_video", "start_timecode" };
        /// <summary>
        /// Tags aligned with the sorted names: audio_level maps to 90*8+5 = 725 (32-bit float),
        /// path to 30*8+2 = 242 (length-delimited string), and can_record to 10*8+0 = 80 (varint).
        /// Any change to a field number or type must update this table and the parse switch
        /// together.
        /// </summary>
        private static readonly uint[] _recorderTypeFieldTags = new uint[] { 725, 805, 880, 80, 160, 1200, 1280, 640, 560, 400, 960, 1040, 480, 242, 1120, 320 };
        
        /// <summary>
        /// Field numbers run from 10 to 160 in steps of ten. Each field has a number constant, a
        /// has-flag and a backing value, and the flag, not the value, records whether the field is
        /// present.
        /// </summary>
        public const int CanRecordFieldNumber = 10;
        private bool hasCanRecord;
        private bool canRecord_;

        public const int EnabledFieldNumber = 20;
        private bool hasEnabled;
        private bool enabled_;

        public const int PathFieldNumber = 30;
        private bool hasPath;
        /// <summary>
        /// Path starts as the empty string, so the getter never returns null, even when HasPath is
        /// false.
        /// </summary>
        private string path_ = "";

        public const int StartTimecodeFieldNumber = 40;
        private bool hasStartTimecode;
        /// <summary>
        /// While the field is unset the getter returns -1, and ClearStartTimecode restores -1. A
        /// value explicitly set to -1 is still present: HasStartTimecode is true and the field is
        /// written out.
        /// </summary>
        private long startTimecode_ = -1L;

        public const int LastTimecodeFieldNumber = 50;
        private bool hasLastTimecode;
        private long lastTimecode_ = -1L;

        public const int NumFramesWrittenFieldNumber = 60;
        private bool hasNumFramesWritten;
        /// <summary>
        /// Same -1 default as the two timecodes. Only HasNumFramesWritten tells a stored -1 apart
        /// from a missing value.
        /// </summary>
        private long numFramesWritten_ = -1L;

        public const int FrameRateNFieldNumber = 70;
        private bool hasFrameRateN;
        private int frameRateN_;

        public const int FrameRateDFieldNumber = 80;
        private bool hasFrameRateD;
        /// <summary>
        /// The denominator defaults to 1 while frameRateN_ defaults to 0, so an empty message reads
        /// as the pair 0 and 1. ClearFrameRateD puts the 1 back.
        /// </summary>
        private int frameRateD_ = 1;

        public const int AudioLevelFieldNumber = 90;
        private bool hasAudioLevel;
        /// <summary>
        /// The non-zero default 0.1F is what AudioLevel returns when nothing was set, and
        /// ClearAudioLevel restores it. audioVu_ defaults to 0 instead.
        /// </summary>
        private float audioLevel_ = 0.1F;

        public const int AudioVuFieldNumber = 100;
        private bool hasAudioVu;
        private float audioVu_;

        public const int AutoGainControlFieldNumber = 110;
        private bool hasAutoGainControl;
        private bool autoGainControl_;

        public const int ManualNamingFieldNumber = 120;
        private bool hasManualNaming;
        private bool manualNaming_;

        public const int ManualRebuildFieldNumber = 130;
        private bool hasManualRebuild;
        private bool manualRebuild_;

        public const int RequiresVideoFieldNumber = 140;
        private bool hasRequiresVideo;
        private bool requiresVideo_;

        public const int ErrorFieldNumber = 150;
        private bool hasError;
        private bool error_;

        public const int ForceShqFieldNumber = 160;
        private bool hasForceShq;
        private bool forceShq_;

        /// <summary>
        /// A cache for SerializedSize, where -1 means not yet computed. It holds only while the
        /// fields stay unchanged after the first computation, which the builder's copy-on-write
        /// keeps true for built messages.
        /// </summary>
        private int memoizedSerializedSize = -1;
        
        /// <summary>
        /// The constructor is private, so instances come only from the default instance or from a
        /// builder's PrepareBuilder.
        /// </summary>
        private recorder_type() { }
        
        public static recorder_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override recorder_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override recorder_type ThisMessage {
          get { return this; }
        }

        public bool HasCanRecord {
          get { return hasCanRecord; }
        }
        public bool CanRecord {
          get { return canRecord_; }
        }

        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }

        public bool HasPath {
          get { return hasPath; }
        }
        public string Path {
          get { return path_; }
        }

        public bool HasStartTimecode {
          get { return hasStartTimecode; }
        }
        public long StartTimecode {
          get { return startTimecode_; }
        }

        public bool HasLastTimecode {
          get { return hasLastTimecode; }
        }
        public long LastTimecode {
          get { return lastTimecode_; }
        }

        public bool HasNumFramesWritten {
          get { return hasNumFramesWritten; }
        }
        public long NumFramesWritten {
          get { return numFramesWritten_; }
        }

        public bool HasFrameRateN {
          get { return hasFrameRateN; }
        }
        public int FrameRateN {
          get { return frameRateN_; }
        }

        public bool HasFrameRateD {
          get { return hasFrameRateD; }
        }
        public int FrameRateD {
          get { return frameRateD_; }
        }

        public bool HasAudioLevel {
          get { return hasAudioLevel; }
        }
        public float AudioLevel {
          get { return audioLevel_; }
        }

        public bool HasAudioVu {
          get { return hasAudioVu; }
        }
        public float AudioVu {
          get { return audioVu_; }
        }

        public bool HasAutoGainControl {
          get { return hasAutoGainControl; }
        }
        public bool AutoGainControl {
          get { return autoGainControl_; }
        }

        public bool HasManualNaming {
          get { return hasManualNaming; }
        }
        public bool ManualNaming {
          get { return manualNaming_; }
        }

        public bool HasManualRebuild {
          get { return hasManualRebuild; }
        }
        public bool ManualRebuild {
          get { return manualRebuild_; }
        }

        public bool HasRequiresVideo {
          get { return hasRequiresVideo; }
        }
        public bool RequiresVideo {
          get { return requiresVideo_; }
        }

        public bool HasError {
          get { return hasError; }
        }
        public bool Error {
          get { return error_; }
        }

        public bool HasForceShq {
          get { return hasForceShq; }
        }
        public bool ForceShq {
          get { return forceShq_; }
        }

        /// <summary>
        /// No field here is checked, so every recorder_type, including an empty one, counts as
        /// initialized.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Emits each present field in field-number order, from 10 up to 160. Every write passes
        /// the field number together with the field's name taken from the sorted table by index.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _recorderTypeFieldNames;
          // Only fields whose has-flag is set are written, whatever their values. A message with
          // only Path set produces one entry, and an empty message produces zero bytes.
          if (hasCanRecord) {
            output.WriteBool(10, field_names[3], CanRecord);
          }
          if (hasEnabled) {
            output.WriteBool(20, field_names[4], Enabled);
          }
          if (hasPath) {
            output.WriteString(30, field_names[13], Path);
          }
          if (hasStartTimecode) {
            output.WriteInt64(40, field_names[15], StartTimecode);
          }
          if (hasLastTimecode) {
            output.WriteInt64(50, field_names[9], LastTimecode);
          }
          if (hasNumFramesWritten) {
            output.WriteInt64(60, field_names[12], NumFramesWritten);
          }
          if (hasFrameRateN) {
            output.WriteInt32(70, field_names[8], FrameRateN);
          }
          if (hasFrameRateD) {
            output.WriteInt32(80, field_names[7], FrameRateD);
          }
          if (hasAudioLevel) {
            output.WriteFloat(90, field_names[0], AudioLevel);
          }
          if (hasAudioVu) {
            output.WriteFloat(100, field_names[1], AudioVu);
          }
          if (hasAutoGainControl) {
            output.WriteBool(110, field_names[2], AutoGainControl);
          }
          if (hasManualNaming) {
            output.WriteBool(120, field_names[10], ManualNaming);
          }
          if (hasManualRebuild) {
            output.WriteBool(130, field_names[11], ManualRebuild);
          }
          if (hasRequiresVideo) {
            output.WriteBool(140, field_names[14], RequiresVideo);
          }
          if (hasError) {
            output.WriteBool(150, field_names[5], Error);
          }
          if (hasForceShq) {
            output.WriteBool(160, field_names[6], ForceShq);
          }
        }
        
        /// <summary>
        /// Adds up the encoded size of each present field, using the library's size helpers with
        /// the same field numbers WriteTo uses, so the result matches what WriteTo emits.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            // Worked size: field 10 has tag 80, which fits in one varint byte, and the bool takes
            // one more byte, so the total is 2. Field 20 has tag 160, which needs two bytes, so
            // the total is 3.
            if (hasCanRecord) {
              size += pb::CodedOutputStream.ComputeBoolSize(10, CanRecord);
            }
            if (hasEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(20, Enabled);
            }
            if (hasPath) {
              size += pb::CodedOutputStream.ComputeStringSize(30, Path);
            }
            // Negative int64 values take ten varint bytes. A StartTimecode explicitly set to -1
            // therefore costs 2 tag bytes (tag 320) plus 10, for 12 bytes.
            if (hasStartTimecode) {
              size += pb::CodedOutputStream.ComputeInt64Size(40, StartTimecode);
            }
            if (hasLastTimecode) {
              size += pb::CodedOutputStream.ComputeInt64Size(50, LastTimecode);
            }
            if (hasNumFramesWritten) {
              size += pb::CodedOutputStream.ComputeInt64Size(60, NumFramesWritten);
            }
            if (hasFrameRateN) {
              size += pb::CodedOutputStream.ComputeInt32Size(70, FrameRateN);
            }
            if (hasFrameRateD) {
              size += pb::CodedOutputStream.ComputeInt32Size(80, FrameRateD);
            }
            if (hasAudioLevel) {
              // A float is fixed at four bytes, so audio_level costs 2 tag bytes (tag 725) plus 4,
              // for 6, whatever its value.
              size += pb::CodedOutputStream.ComputeFloatSize(90, AudioLevel);
            }
            if (hasAudioVu) {
              size += pb::CodedOutputStream.ComputeFloatSize(100, AudioVu);
            }
            if (hasAutoGainControl) {
              size += pb::CodedOutputStream.ComputeBoolSize(110, AutoGainControl);
            }
            if (hasManualNaming) {
              size += pb::CodedOutputStream.ComputeBoolSize(120, ManualNaming);
            }
            if (hasManualRebuild) {
              size += pb::CodedOutputStream.ComputeBoolSize(130, ManualRebuild);
            }
            if (hasRequiresVideo) {
              size += pb::CodedOutputStream.ComputeBoolSize(140, RequiresVideo);
            }
            if (hasError) {
              size += pb::CodedOutputStream.ComputeBoolSize(150, Error);
            }
            if (hasForceShq) {
              size += pb::CodedOutputStream.ComputeBoolSize(160, ForceShq);
            }
            // The sum is stored, so later calls, including the one at the start of WriteTo, return
            // it without walking the fields again.
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// Starts from the type's hash and XORs in the hash of each present field. Absent fields
        /// leave the hash alone, so two messages that Equals treats as equal always hash the same.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasCanRecord) hash ^= canRecord_.GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          if (hasPath) hash ^= path_.GetHashCode();
          if (hasStartTimecode) hash ^= startTimecode_.GetHashCode();
          if (hasLastTimecode) hash ^= lastTimecode_.GetHashCode();
          if (hasNumFramesWritten) hash ^= numFramesWritten_.GetHashCode();
          if (hasFrameRateN) hash ^= frameRateN_.GetHashCode();
          if (hasFrameRateD) hash ^= frameRateD_.GetHashCode();
          if (hasAudioLevel) hash ^= audioLevel_.GetHashCode();
          if (hasAudioVu) hash ^= audioVu_.GetHashCode();
          if (hasAutoGainControl) hash ^= autoGainControl_.GetHashCode();
          if (hasManualNaming) hash ^= manualNaming_.GetHashCode();
          if (hasManualRebuild) hash ^= manualRebuild_.GetHashCode();
          if (hasRequiresVideo) hash ^= requiresVideo_.GetHashCode();
          if (hasError) hash ^= error_.GetHashCode();
          if (hasForceShq) hash ^= forceShq_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Two messages are equal only if every field has the same has-flag and, where set, an
        /// equal value. A field explicitly set to its default is not equal to the same field left
        /// unset. float.Equals counts NaN equal to NaN.
        /// </summary>
        public override bool Equals(object obj) {
          recorder_type other = obj as recorder_type;
          if (other == null) return false;
          if (hasCanRecord != other.hasCanRecord || (hasCanRecord && !canRecord_.Equals(other.canRecord_))) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          if (hasPath != other.hasPath || (hasPath && !path_.Equals(other.path_))) return false;
          if (hasStartTimecode != other.hasStartTimecode || (hasStartTimecode && !startTimecode_.Equals(other.startTimecode_))) return false;
          if (hasLastTimecode != other.hasLastTimecode || (hasLastTimecode && !lastTimecode_.Equals(other.lastTimecode_))) return false;
          if (hasNumFramesWritten != other.hasNumFramesWritten || (hasNumFramesWritten && !numFramesWritten_.Equals(other.numFramesWritten_))) return false;
          if (hasFrameRateN != other.hasFrameRateN || (hasFrameRateN && !frameRateN_.Equals(other.frameRateN_))) return false;
          if (hasFrameRateD != other.hasFrameRateD || (hasFrameRateD && !frameRateD_.Equals(other.frameRateD_))) return false;
          if (hasAudioLevel != other.hasAudioLevel || (hasAudioLevel && !audioLevel_.Equals(other.audioLevel_))) return false;
          if (hasAudioVu != other.hasAudioVu || (hasAudioVu && !audioVu_.Equals(other.audioVu_))) return false;
          if (hasAutoGainControl != other.hasAutoGainControl || (hasAutoGainControl && !autoGainControl_.Equals(other.autoGainControl_))) return false;
          if (hasManualNaming != other.hasManualNaming || (hasManualNaming && !manualNaming_.Equals(other.manualNaming_))) return false;
          if (hasManualRebuild != other.hasManualRebuild || (hasManualRebuild && !manualRebuild_.Equals(other.manualRebuild_))) return false;
          if (hasRequiresVideo != other.hasRequiresVideo || (hasRequiresVideo && !requiresVideo_.Equals(other.requiresVideo_))) return false;
          if (hasError != other.hasError || (hasError && !error_.Equals(other.error_))) return false;
          if (hasForceShq != other.hasForceShq || (hasForceShq && !forceShq_.Equals(other.forceShq_))) return false;
          return true;
        }
        
        /// <summary>
        /// Prints fields in field-number order under their proto names, handing each has-flag to
        /// PrintField along with the value.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("can_record", hasCanRecord, canRecord_, writer);
          PrintField("enabled", hasEnabled, enabled_, writer);
          PrintField("path", hasPath, path_, writer);
          PrintField("start_timecode", hasStartTimecode, startTimecode_, writer);
          PrintField("last_timecode", hasLastTimecode, lastTimecode_, writer);
          PrintField("num_frames_written", hasNumFramesWritten, numFramesWritten_, writer);
          PrintField("frame_rate_n", hasFrameRateN, frameRateN_, writer);
          PrintField("frame_rate_d", hasFrameRateD, frameRateD_, writer);
          PrintField("audio_level", hasAudioLevel, audioLevel_, writer);
          PrintField("audio_vu", hasAudioVu, audioVu_, writer);
          PrintField("auto_gain_control", hasAutoGainControl, autoGainControl_, writer);
          PrintField("manual_naming", hasManualNaming, manualNaming_, writer);
          PrintField("manual_rebuild", hasManualRebuild, manualRebuild_, writer);
          PrintField("requires_video", hasRequiresVideo, requiresVideo_, writer);
          PrintField("error", hasError, error_, writer);
          PrintField("force_shq", hasForceShq, forceShq_, writer);
        }
        #region MessageLite Methods
        /// <summary>
        /// Every ParseFrom overload follows the same path: it makes a fresh Builder, merges the
        /// input into it and returns BuildParsed. The overloads differ only in their input source
        /// and in whether they take an extension registry.
        /// </summary>
        public static recorder_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static recorder_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static recorder_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static recorder_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static recorder_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static recorder_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// The delimited forms read a length prefix before the message body, so several messages
        /// written one after another to a stream can be read back one at a time.
        /// </summary>
        public static recorder_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static recorder_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static recorder_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static recorder_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// recorder_type has no repeated field to freeze, so making it read-only needs no work.
        /// Immutability comes from the builder not touching an instance again once resultIsReadOnly
        /// is set.
        /// </summary>
        private recorder_type MakeReadOnly() {
          return this;
        }
        
        /// <summary>
        /// ToBuilder and CreateBuilder(prototype) share the given message until the first edit.
        /// CreateBuilder() and CreateBuilderForType start from the default instance.
        /// </summary>
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(recorder_type prototype) {
          return new Builder(prototype);
        }
        #endregion
        
        /// <summary>
        /// Reading NetworkOutput.Descriptor makes that class initialize before this type is used.
        /// The comparison result is thrown away.
        /// </summary>
        static recorder_type() {
          object.ReferenceEquals(NetworkOutput.Descriptor, null);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<recorder_type, Builder> {
          /// <summary>
          /// When true, result is shared, either the default instance, a prototype or an already
          /// built message, and must be copied before any field is changed.
          /// </summary>
          private bool resultIsReadOnly;
          private recorder_type result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          public Builder() {
            result = recorder_type.DefaultInstance;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Starts from an existing message without copying it. The copy is made only if a setter,
          /// merge or parse later calls PrepareBuilder.
          /// </summary>
          internal Builder(recorder_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Copy-on-write: on the first edit it replaces a shared result with a new instance and
          /// copies the old one's present fields into it. For example, ToBuilder on a message with
          /// Path set, followed by SetEnabled, produces a new instance holding both fields while
          /// the original keeps only Path.
          /// </summary>
          private recorder_type PrepareBuilder() {
            if (resultIsReadOnly) {
              recorder_type original = result;
              result = new recorder_type();
              resultIsReadOnly = false;
              // The new instance already holds the field defaults, so copying from the default
              // instance returns at once and leaves it blank.
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          /// <summary>
          /// Base-class helpers that write through MessageBeingBuilt receive the private copy,
          /// never the shared instance.
          /// </summary>
          protected override recorder_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          /// <summary>
          /// Drops all edits by pointing back at the shared default instance. The next edit
          /// allocates a fresh copy.
          /// </summary>
          public override Builder Clear() {
            result = recorder_type.DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }

          /// <summary>
          /// A read-only result cannot change, so the clone can share it. A result still being
          /// edited is copied through MergeFrom, so the two builders do not affect each other.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }

          public override recorder_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Hands out the current instance and marks it read-only. A later edit on this builder
          /// goes through PrepareBuilder and copies, so the returned message does not change.
          /// </summary>
          public override recorder_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          /// <summary>
          /// Messages of this type use the typed merge below. Any other message type is passed to
          /// the base class.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is recorder_type) {
              return MergeFrom((recorder_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Copies only the fields set in other, through the public setters, so they also become
          /// set here. Fields unset in other keep their current values. Merging {Path="a"} into
          /// {Path="b", Enabled=true} gives {Path="a", Enabled=true}.
          /// </summary>
          public override Builder MergeFrom(recorder_type other) {
            // The default instance has no field set, so merging it changes nothing, and the early
            // return also avoids a needless copy.
            if (other == global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasCanRecord) {
              CanRecord = other.CanRecord;
            }
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
            if (other.HasPath) {
              Path = other.Path;
            }
            if (other.HasStartTimecode) {
              StartTimecode = other.StartTimecode;
            }
            if (other.HasLastTimecode) {
              LastTimecode = other.LastTimecode;
            }
            if (other.HasNumFramesWritten) {
              NumFramesWritten = other.NumFramesWritten;
            }
            if (other.HasFrameRateN) {
              FrameRateN = other.FrameRateN;
            }
            if (other.HasFrameRateD) {
              FrameRateD = other.FrameRateD;
            }
            if (other.HasAudioLevel) {
              AudioLevel = other.AudioLevel;
            }
            if (other.HasAudioVu) {
              AudioVu = other.AudioVu;
            }
            if (other.HasAutoGainControl) {
              AutoGainControl = other.AutoGainControl;
            }
            if (other.HasManualNaming) {
              ManualNaming = other.ManualNaming;
            }
            if (other.HasManualRebuild) {
              ManualRebuild = other.ManualRebuild;
            }
            if (other.HasRequiresVideo) {
              RequiresVideo = other.RequiresVideo;
            }
            if (other.HasError) {
              Error = other.Error;
            }
            if (other.HasForceShq) {
              ForceShq = other.ForceShq;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads fields until ReadTag reports no more input. A scalar field that appears more
          /// than once keeps its last value, because each read overwrites the backing field and
          /// sets its flag.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
            // Input that supplies a field name instead of a numeric tag is mapped through the
            // sorted name table. "enabled" is found at index 4, which gives tag 160, and that tag
            // then goes through the normal switch.
            if(tag == 0 && field_name != null) {
              int field_ordinal = global::System.Array.BinarySearch(_recorderTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
              if(field_ordinal >= 0)
                tag = _recorderTypeFieldTags[field_ordinal];
              else {
                // A name missing from the table is handed to ParseUnknownField, and the loop moves
                // on to the next field.
                ParseUnknownField(input, extensionRegistry, tag, field_name);
                continue;
              }
            }
            switch (tag) {
              // Tag 0 is never valid on the wire, so reaching it here means the input is
              // malformed, and parsing stops with an exception.
              case 0: {
                throw pb::InvalidProtocolBufferException.InvalidTag();
              }
              default: {
                // An end-group tag ends this message when it is embedded as a group, so the
                // builder returns without reading further. Any other unrecognized tag is passed to
                // ParseUnknownField.
                if (pb::WireFormat.IsEndGroupTag(tag)) {
                  return this;
                }
                ParseUnknownField(input, extensionRegistry, tag, field_name);
                break;
              }
              case 80: {
                // The has-flag takes ReadBool's return value, so the field counts as present only
                // when a value was actually read into canRecord_.
                result.hasCanRecord = input.ReadBool(ref result.canRecord_);
                break;
              }
              case 160: {
                result.hasEnabled = input.ReadBool(ref result.enabled_);
                break;
              }
              case 242: {
                // The string is read straight into path_. SetPath's null check is not involved
                // here.
                result.hasPath = input.ReadString(ref result.path_);
                break;
              }
              case 320: {
                result.hasStartTimecode = input.ReadInt64(ref result.startTimecode_);
                break;
              }
              case 400: {
                result.hasLastTimecode = input.ReadInt64(ref result.lastTimecode_);
                break;
              }
              case 480: {
                result.hasNumFramesWritten = input.ReadInt64(ref result.numFramesWritten_);
                break;
              }
              case 560: {
                result.hasFrameRateN = input.ReadInt32(ref result.frameRateN_);
                break;
              }
              case 640: {
                result.hasFrameRateD = input.ReadInt32(ref result.frameRateD_);
                break;
              }
              case 725: {
                // Tag 725 carries wire type 5, so four fixed bytes are read as a float, not a
                // varint.
                result.hasAudioLevel = input.ReadFloat(ref result.audioLevel_);
                break;
              }
              case 805: {
                result.hasAudioVu = input.ReadFloat(ref result.audioVu_);
                break;
              }
              case 880: {
                result.hasAutoGainControl = input.ReadBool(ref result.autoGainControl_);
                break;
              }
              case 960: {
                result.hasManualNaming = input.ReadBool(ref result.manualNaming_);
                break;
              }
              case 1040: {
                result.hasManualRebuild = input.ReadBool(ref result.manualRebuild_);
                break;
              }
              case 1120: {
                result.hasRequiresVideo = input.ReadBool(ref result.requiresVideo_);
                break;
              }
              case 1200: {
                result.hasError = input.ReadBool(ref result.error_);
                break;
              }
              case 1280: {
                result.hasForceShq = input.ReadBool(ref result.forceShq_);
                break;
              }
            }
            }
            return this;
          }
          
          
          /// <summary>
          /// Builder getters read result directly and do not call PrepareBuilder, so reading never
          /// forces a copy.
          /// </summary>
          public bool HasCanRecord {
            get { return result.hasCanRecord; }
          }
          public bool CanRecord {
            get { return result.CanRecord; }
            set { SetCanRecord(value); }
          }
          /// <summary>
          /// Each setter first calls PrepareBuilder, so a shared instance is copied before the flag
          /// and value change. The setter returns the builder so calls can be chained.
          /// </summary>
          public Builder SetCanRecord(bool value) {
            PrepareBuilder();
            result.hasCanRecord = true;
            result.canRecord_ = value;
            return this;
          }
          /// <summary>
          /// Clearing restores the field's default value as well as its flag, so the getter returns
          /// false again.
          /// </summary>
          public Builder ClearCanRecord() {
            PrepareBuilder();
            result.hasCanRecord = false;
            result.canRecord_ = false;
            return this;
          }
          
          public bool HasEnabled {
            get { return result.hasEnabled; }
          }
          public bool Enabled {
            get { return result.Enabled; }
            set { SetEnabled(value); }
          }
          public Builder SetEnabled(bool value) {
            PrepareBuilder();
            result.hasEnabled = true;
            result.enabled_ = value;
            return this;
          }
          public Builder ClearEnabled() {
            PrepareBuilder();
            result.hasEnabled = false;
            result.enabled_ = false;
            return this;
          }
          
          public bool HasPath {
            get { return result.hasPath; }
          }
          public string Path {
            get { return result.Path; }
            set { SetPath(value); }
          }
          public Builder SetPath(string value) {
            // Null is rejected before PrepareBuilder, so a failed call leaves the builder
            // unchanged and makes no copy.
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasPath = true;
            result.path_ = value;
            return this;
          }
          public Builder ClearPath() {
            PrepareBuilder();
            result.hasPath = false;
            // The empty string is restored, matching the field initializer, so Path never reads
            // back as null.
            result.path_ = "";
            return this;
          }
          
          public bool HasStartTimecode {
            get { return result.hasStartTimecode; }
          }
          public long StartTimecode {
            get { return result.StartTimecode; }
            set { SetStartTimecode(value); }
          }
          public Builder SetStartTimecode(long value) {
            PrepareBuilder();
            result.hasStartTimecode = true;
            result.startTimecode_ = value;
            return this;
          }
          public Builder ClearStartTimecode() {
            PrepareBuilder();
            result.hasStartTimecode = false;
            // The -1 default is restored, matching the field initializer. The same holds for
            // ClearLastTimecode and ClearNumFramesWritten.
            result.startTimecode_ = -1L;
            return this;
          }
          
          public bool HasLastTimecode {
            get { return result.hasLastTimecode; }
          }
          public long LastTimecode {
            get { return result.LastTimecode; }
            set { SetLastTimecode(value); }
          }
          public Builder SetLastTimecode(long value) {
            PrepareBuilder();
            result.hasLastTimecode = true;
            result.lastTimecode_ = value;
            return this;
          }
          public Builder ClearLastTimecode() {
            PrepareBuilder();
            result.hasLastTimecode = false;
            result.lastTimecode_ = -1L;
            return this;
          }
          
          public bool HasNumFramesWritten {
            get { return result.hasNumFramesWritten; }
          }
          public long NumFramesWritten {
            get { return result.NumFramesWritten; }
            set { SetNumFramesWritten(value); }
          }
          public Builder SetNumFramesWritten(long value) {
            PrepareBuilder();
            result.hasNumFramesWritten = true;
            result.numFramesWritten_ = value;
            return this;
          }
          public Builder ClearNumFramesWritten() {
            PrepareBuilder();
            result.hasNumFramesWritten = false;
            result.numFramesWritten_ = -1L;
            return this;
          }
          
          public bool HasFrameRateN {
            get { return result.hasFrameRateN; }
          }
          public int FrameRateN {
            get { return result.FrameRateN; }
            set { SetFrameRateN(value); }
          }
          public Builder SetFrameRateN(int value) {
            PrepareBuilder();
            result.hasFrameRateN = true;
            result.frameRateN_ = value;
            return this;
          }
          public Builder ClearFrameRateN() {
            PrepareBuilder();
            result.hasFrameRateN = false;
            result.frameRateN_ = 0;
            return this;
          }
          
          public bool HasFrameRateD {
            get { return result.hasFrameRateD; }
          }
          public int FrameRateD {
            get { return result.FrameRateD; }
            set { SetFrameRateD(value); }
          }
          public Builder SetFrameRateD(int value) {
            PrepareBuilder();
            result.hasFrameRateD = true;
            result.frameRateD_ = value;
            return this;
          }
          public Builder ClearFrameRateD() {
            PrepareBuilder();
            result.hasFrameRateD = false;
            // The denominator goes back to 1, not 0, matching frameRateD_'s initializer.
            result.frameRateD_ = 1;
            return this;
          }
          
          public bool HasAudioLevel {
            get { return result.hasAudioLevel; }
          }
          public float AudioLevel {
            get { return result.AudioLevel; }
            set { SetAudioLevel(value); }
          }
          public Builder SetAudioLevel(float value) {
            PrepareBuilder();
            result.hasAudioLevel = true;
            result.audioLevel_ = value;
            return this;
          }
          public Builder ClearAudioLevel() {
            PrepareBuilder();
            result.hasAudioLevel = false;
            // Clearing puts back the 0.1F default, so AudioLevel reads 0.1 again with
            // HasAudioLevel false.
            result.audioLevel_ = 0.1F;
            return this;
          }
          
          public bool HasAudioVu {
            get { return result.hasAudioVu; }
          }
          public float AudioVu {
            get { return result.AudioVu; }
            set { SetAudioVu(value); }
          }
          public Builder SetAudioVu(float value) {
            PrepareBuilder();
            result.hasAudioVu = true;
            result.audioVu_ = value;
            return this;
          }
          public Builder ClearAudioVu() {
            PrepareBuilder();
            result.hasAudioVu = false;
            result.audioVu_ = 0F;
            return this;
          }
          
          public bool HasAutoGainControl {
            get { return result.hasAutoGainControl; }
          }
          public bool AutoGainControl {
            get { return result.AutoGainControl; }
            set { SetAutoGainControl(value); }
          }
          public Builder SetAutoGainControl(bool value) {
            PrepareBuilder();
            result.hasAutoGainControl = true;
            result.autoGainControl_ = value;
            return this;
          }
          public Builder ClearAutoGainControl() {
            PrepareBuilder();
            result.hasAutoGainControl = false;
            result.autoGainControl_ = false;
            return this;
          }
          
          public bool HasManualNaming {
            get { return result.hasManualNaming; }
          }
          public bool ManualNaming {
            get { return result.ManualNaming; }
            set { SetManualNaming(value); }
          }
          public Builder SetManualNaming(bool value) {
            PrepareBuilder();
            result.hasManualNaming = true;
            result.manualNaming_ = value;
            return this;
          }
          public Builder ClearManualNaming() {
            PrepareBuilder();
            result.hasManualNaming = false;
            result.manualNaming_ = false;
            return this;
          }
          
          public bool HasManualRebuild {
            get { return result.hasManualRebuild; }
          }
          public bool ManualRebuild {
            get { return result.ManualRebuild; }
            set { SetManualRebuild(value); }
          }
          public Builder SetManualRebuild(bool value) {
            PrepareBuilder();
            result.hasManualRebuild = true;
            result.manualRebuild_ = value;
            return this;
          }
          public Builder ClearManualRebuild() {
            PrepareBuilder();
            result.hasManualRebuild = false;
            result.manualRebuild_ = false;
            return this;
          }
          
          public bool HasRequiresVideo {
            get { return result.hasRequiresVideo; }
          }
          public bool RequiresVideo {
            get { return result.RequiresVideo; }
            set { SetRequiresVideo(value); }
          }
          public Builder SetRequiresVideo(bool value) {
            PrepareBuilder();
            result.hasRequiresVideo = true;
            result.requiresVideo_ = value;
            return this;
          }
          public Builder ClearRequiresVideo() {
            PrepareBuilder();
            result.hasRequiresVideo = false;
            result.requiresVideo_ = false;
            return this;
          }
          
          public bool HasError {
            get { return result.hasError; }
          }
          public bool Error {
            get { return result.Error; }
            set { SetError(value); }
          }
          public Builder SetError(bool value) {
            PrepareBuilder();
            result.hasError = true;
            result.error_ = value;
            return this;
          }
          public Builder ClearError() {
            PrepareBuilder();
            result.hasError = false;
            result.error_ = false;
            return this;
          }
          
          public bool HasForceShq {
            get { return result.hasForceShq; }
          }
          public bool ForceShq {
            get { return result.ForceShq; }
            set { SetForceShq(value); }
          }
          public Builder SetForceShq(bool value) {
            PrepareBuilder();
            result.hasForceShq = true;
            result.forceShq_ = value;
            return this;
          }
          public Builder ClearForceShq() {
            PrepareBuilder();
            result.hasForceShq = false;
            result.forceShq_ = false;
            return this;
          }
        }
      }
    }
    #endregion
    
    
    /// <summary>
    /// Repeated field number 1000. It has no has-flag: an empty list means absent.
    /// </summary>
    public const int RecordersFieldNumber = 1000;
    /// <summary>
    /// A list that stays writable while a builder owns the message and is frozen by MakeReadOnly
    /// once the message is built or used as a default instance.
    /// </summary>
    private pbc::PopsicleList<global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type> recorders_ = new pbc::PopsicleList<global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type>();

    public const int TimestampInFieldNumber = 1001;
    private bool hasTimestampIn;
    /// <summary>
    /// Both timestamps default to 0, unlike the -1 defaults inside recorder_type, and their Clear
    /// methods restore 0.
    /// </summary>
    private long timestampIn_;

    public const int TimestampOutFieldNumber = 1002;
    private bool hasTimestampOut;
    private long timestampOut_;

    private int memoizedSerializedSize = -1;
    
    private ntrecord() { }
    
    public static ntrecord DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override ntrecord DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override ntrecord ThisMessage {
      get { return this; }
    }
    
    /// <summary>
    /// Returns the message's own list, which is frozen once the message is built. Changes go
    /// through the builder's RecordersList or its Add and Set methods.
    /// </summary>
    public scg::IList<global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type> RecordersList {
      get { return recorders_; }
    }
    public int RecordersCount {
      get { return recorders_.Count; }
    }
    /// <summary>
    /// Reads a recorder by position, where index must lie between 0 and RecordersCount minus 1.
    /// </summary>
    public global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type GetRecorders(int index) {
      return recorders_[index];
    }
    
    public bool HasTimestampIn {
      get { return hasTimestampIn; }
    }
    public long TimestampIn {
      get { return timestampIn_; }
    }
    
    public bool HasTimestampOut {
      get { return hasTimestampOut; }
    }
    public long TimestampOut {
      get { return timestampOut_; }
    }
    
    /// <summary>
    /// Nothing here is required, and recorder_type always reports initialized, so every ntrecord is
    /// initialized too.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    /// <summary>
    /// Writes the recorders first as one length-delimited entry per element under field 1000, then
    /// the timestamps whose flags are set. An empty list writes nothing at all for field 1000.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _ntrecordFieldNames;
      if (recorders_.Count > 0) {
        output.WriteMessageArray(1000, field_names[0], recorders_);
      }
      if (hasTimestampIn) {
        output.WriteInt64(1001, field_names[1], TimestampIn);
      }
      if (hasTimestampOut) {
        output.WriteInt64(1002, field_names[2], TimestampOut);
      }
    }
    
    /// <summary>
    /// Each recorder costs its tag (8002 needs two varint bytes), a varint length and its own size.
    /// A recorder with only can_record set is 2 bytes, so it adds 2+1+2 = 5.
    /// </summary>
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type element in RecordersList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1000, element);
        }
        if (hasTimestampIn) {
          size += pb::CodedOutputStream.ComputeInt64Size(1001, TimestampIn);
        }
        if (hasTimestampOut) {
          size += pb::CodedOutputStream.ComputeInt64Size(1002, TimestampOut);
        }
        // The cached total includes every recorder's size, so it holds only while the list and the
        // timestamps stay unchanged, which freezing the list after build keeps true.
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// Recorder hashes are XORed in, so the order of the list does not change the hash, while
    /// Equals still tells two orderings apart.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type i in recorders_)
        hash ^= i.GetHashCode();
      if (hasTimestampIn) hash ^= timestampIn_.GetHashCode();
      if (hasTimestampOut) hash ^= timestampOut_.GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Recorders are compared pairwise in order after the counts match, so [a, b] and [b, a] are
    /// not equal. The timestamps then follow the same has-flag rule as recorder_type.
    /// </summary>
    public override bool Equals(object obj) {
      ntrecord other = obj as ntrecord;
      if (other == null) return false;
      if (recorders_.Count != other.recorders_.Count) return false;
      for (int ix = 0; ix < recorders_.Count; ix++)
        if (!recorders_[ix].Equals(other.recorders_[ix])) return false;
      if (hasTimestampIn != other.hasTimestampIn || (hasTimestampIn && !timestampIn_.Equals(other.timestampIn_))) return false;
      if (hasTimestampOut != other.hasTimestampOut || (hasTimestampOut && !timestampOut_.Equals(other.timestampOut_))) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("recorders", recorders_, writer);
      PrintField("timestamp_in", hasTimestampIn, timestampIn_, writer);
      PrintField("timestamp_out", hasTimestampOut, timestampOut_, writer);
    }
    #region MessageLite Methods
    public static ntrecord ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static ntrecord ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static ntrecord ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static ntrecord ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static ntrecord ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static ntrecord ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    public static ntrecord ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }
    public static ntrecord ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }
    public static ntrecord ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static ntrecord ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// Freezing the list is what makes a built ntrecord immutable, since its other fields are only
    /// set through the builder.
    /// </summary>
    private ntrecord MakeReadOnly() {
      recorders_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(ntrecord prototype) {
      return new Builder(prototype);
    }
    #endregion
    
    static ntrecord() {
      object.ReferenceEquals(NetworkOutput.Descriptor, null);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<ntrecord, Builder> {
      private bool resultIsReadOnly;
      /// <summary>
      /// Either a shared read-only message or this builder's private copy, depending on
      /// resultIsReadOnly.
      /// </summary>
      private ntrecord result;
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      
      public Builder() {
        result = ntrecord.DefaultInstance;
        resultIsReadOnly = true;
      }
      
      internal Builder(ntrecord cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// The fresh instance gets its own empty list, and MergeFrom appends the original's recorders
      /// to it, so the builder never edits the prototype's frozen list.
      /// </summary>
      private ntrecord PrepareBuilder() {
        if (resultIsReadOnly) {
          ntrecord original = result;
          result = new ntrecord();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override ntrecord MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      public override Builder Clear() {
        result = ntrecord.DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }

      /// <summary>
      /// A read-only result can be shared. One still being edited is copied, giving the clone its
      /// own recorders list.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }

      public override ntrecord DefaultInstanceForType {
        get { return global::FrameWork.Data.Network.Output.ntrecord.DefaultInstance; }
      }
      
      /// <summary>
      /// Freezes the recorders list and marks the result read-only, so a later AddRecorders on this
      /// builder copies first and the built message stays unchanged.
      /// </summary>
      public override ntrecord BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is ntrecord) {
          return MergeFrom((ntrecord) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      /// <summary>
      /// Recorders are appended, not replaced: merging a message with 3 recorders into a builder
      /// holding 2 leaves 5. Timestamps set in other overwrite those here, and unset ones are left
      /// alone.
      /// </summary>
      public override Builder MergeFrom(ntrecord other) {
        if (other == global::FrameWork.Data.Network.Output.ntrecord.DefaultInstance) return this;
        PrepareBuilder();
        if (other.recorders_.Count != 0) {
          result.recorders_.Add(other.recorders_);
        }
        if (other.HasTimestampIn) {
          TimestampIn = other.TimestampIn;
        }
        if (other.HasTimestampOut) {
          TimestampOut = other.TimestampOut;
        }
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Follows the same loop as recorder_type's parser: it maps names to tags, rejects tag 0,
      /// stops at an end-group tag and passes unknown fields on.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
        if(tag == 0 && field_name != null) {
          int field_ordinal = global::System.Array.BinarySearch(_ntrecordFieldNames, field_name, global::System.StringComparer.Ordinal);
          if(field_ordinal >= 0)
            tag = _ntrecordFieldTags[field_ordinal];
          else {
            ParseUnknownField(input, extensionRegistry, tag, field_name);
            continue;
          }
        }
        switch (tag) {
          case 0: {
            throw pb::InvalidProtocolBufferException.InvalidTag();
          }
          default: {
            if (pb::WireFormat.IsEndGroupTag(tag)) {
              return this;
            }
            ParseUnknownField(input, extensionRegistry, tag, field_name);
            break;
          }
          case 8002: {
            // Each recorder read for tag 8002 is appended to the builder's list, so repeated
            // entries, even when split across the input, add up in order.
            input.ReadMessageArray(tag, field_name, result.recorders_, global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type.DefaultInstance, extensionRegistry);
            break;
          }
          case 8008: {
            // Reading into timestampIn_ sets HasTimestampIn only when a value was read. A repeated
            // occurrence overwrites the earlier value.
            result.hasTimestampIn = input.ReadInt64(ref result.timestampIn_);
            break;
          }
          case 8016: {
            result.hasTimestampOut = input.ReadInt64(ref result.timestampOut_);
            break;
          }
        }
        }
        return this;
      }
      
      /// <summary>
      /// Calls PrepareBuilder, so the list returned is the builder's private, writable copy. Edits
      /// to it change what the next build returns.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type> RecordersList {
        get { return PrepareBuilder().recorders_; }
      }
      /// <summary>
      /// Reads the count and elements from result without copying, so a shared instance stays
      /// shared.
      /// </summary>
      public int RecordersCount {
        get { return result.RecordersCount; }
      }
      public global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type GetRecorders(int index) {
        return result.GetRecorders(index);
      }
      /// <summary>
      /// Replaces the entry at an existing index. Null is refused before any copy is made, and the
      /// index must already be within the list.
      /// </summary>
      public Builder SetRecorders(int index, global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.recorders_[index] = value;
        return this;
      }
      /// <summary>
      /// The nested builder is built at call time, and the built message is what gets stored.
      /// </summary>
      public Builder SetRecorders(int index, global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.recorders_[index] = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Appends one recorder after refusing null and making sure the list is a private copy.
      /// </summary>
      public Builder AddRecorders(global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.recorders_.Add(value);
        return this;
      }
      public Builder AddRecorders(global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.recorders_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends every element of values in order after PrepareBuilder, leaving the existing
      /// entries in place.
      /// </summary>
      public Builder AddRangeRecorders(scg::IEnumerable<global::FrameWork.Data.Network.Output.ntrecord.Types.recorder_type> values) {
        PrepareBuilder();
        result.recorders_.Add(values);
        return this;
      }
      /// <summary>
      /// Empties the private copy only, so the source message or default instance keeps its
      /// recorders.
      /// </summary>
      public Builder ClearRecorders() {
        PrepareBuilder();
        result.recorders_.Clear();
        return this;
      }
      
      public bool HasTimestampIn {
        get { return result.hasTimestampIn; }
      }
      public long TimestampIn {
        get { return result.TimestampIn; }
        set { SetTimestampIn(value); }
      }
      /// <summary>
      /// Sets the flag along with the value, so a TimestampIn of 0 is still written out, even
      /// though 0 is also the default.
      /// </summary>
      public Builder SetTimestampIn(long value) {
        PrepareBuilder();
        result.hasTimestampIn = true;
        result.timestampIn_ = value;
        return this;
      }
      public Builder ClearTimestampIn() {
        PrepareBuilder();
        result.hasTimestampIn = false;
        // Restores the 0 default and clears the flag, so the field is left out of WriteTo,
        // SerializedSize, Equals and GetHashCode.
        result.timestampIn_ = 0L;
        return this;
      }
      
      public bool HasTimestampOut {
        get { return result.hasTimestampOut; }
      }
      public long TimestampOut {
        get { return result.TimestampOut; }
        set { SetTimestampOut(value); }
      }
      public Builder SetTimestampOut(long value) {
        PrepareBuilder();
        result.hasTimestampOut = true;
        result.timestampOut_ = value;
        return this;
      }
      public Builder ClearTimestampOut() {
        PrepareBuilder();
        result.hasTimestampOut = false;
        // Like ClearTimestampIn, this resets the value to 0 and marks it absent, so the message no
        // longer carries field 1002.
        result.timestampOut_ = 0L;
        return this;
      }
    }
  }
  
  #endregion
  
}

#endregion Designer generated code
