/*
 * Defines protocol-buffer "lite" message code for one output entry: a small audio settings message
 * (a dB level that defaults to -20 and an AGC flag) and the builder for output_type, which holds
 * H.264 video codec settings, AAC audio codec settings, those audio settings, a repeated list of
 * muxers and two integer output numbers. Values reach a message either through the Builder's
 * setters and merges or by parsing a coded stream, where each wire tag is routed to a field. The
 * builder works copy-on-write: it points at a shared read-only message and copies it only on the
 * first change. BuildPartial freezes the message so later builder edits copy again. Sorted name
 * tables map field names to tags for inputs that give names instead of numbers.
 */
#pragma warning disable 414, 1591, 0612, 612
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  #region switcher

  public sealed partial class switcher : pb::GeneratedMessageLite<switcher, switcher.Builder> {
  
    #region Nested types
    public static partial class Types {

      public sealed partial class ntrecord : pb::GeneratedMessageLite<ntrecord, ntrecord.Builder> {
        #region Nested types
        public static partial class Types {

          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            #region Nested types
            public static partial class Types {

              public sealed partial class output_type : pb::GeneratedMessageLite<output_type, output_type.Builder> {
                #region Nested types
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public static partial class Types {

                  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                  public sealed partial class audio_settings_type : pb::GeneratedMessageLite<audio_settings_type, audio_settings_type.Builder> {
                  /// <summary>
                  /// Shared frozen instance with no fields set; DefaultInstance and
                  /// DefaultInstanceForType both return it, so it must never be changed after
                  /// MakeReadOnly.
                  /// </summary>
                  private static readonly audio_settings_type defaultInstance = new audio_settings_type().MakeReadOnly();
                  /// <summary>
                  /// Names are kept in ordinal sorted order, and each index lines up with the tag
                  /// at the same index in the tag table below.
                  /// </summary>
                  private static readonly string[] _audioSettingsTypeFieldNames = new string[] { "agc_enabled", "level_db" };
                  /// <summary>
                  /// Each tag is field number times 8 plus wire type: 160 is agc_enabled (field 20,
                  /// varint) and 85 is level_db (field 10, 32-bit fixed).
                  /// </summary>
                  private static readonly uint[] _audioSettingsTypeFieldTags = new uint[] { 160, 85 };
                  
                  /// <summary>
                  /// Private, so outside code gets instances only through DefaultInstance or
                  /// parsing and building.
                  /// </summary>
                  private audio_settings_type() { }
                  
                  public static audio_settings_type DefaultInstance {
                    get { return defaultInstance; }
                  }
                  
                  public override audio_settings_type DefaultInstanceForType {
                    get { return DefaultInstance; }
                  }
                  
                  protected override audio_settings_type ThisMessage {
                    get { return this; }
                  }

                  public const int LevelDbFieldNumber = 10;
                  private bool hasLevelDb;
                  /// <summary>
                  /// When level_db is absent, LevelDb still returns -20, so callers must check
                  /// HasLevelDb to tell "unset" from an explicit -20.
                  /// </summary>
                  private float levelDb_ = -20F;
                  public bool HasLevelDb {
                    get { return hasLevelDb; }
                  }
                  public float LevelDb {
                    get { return levelDb_; }
                  }
                  
                  public const int AgcEnabledFieldNumber = 20;
                  private bool hasAgcEnabled;
                  /// <summary>
                  /// When absent, AgcEnabled reads as false, the same as an explicit false;
                  /// HasAgcEnabled is the only way to tell them apart.
                  /// </summary>
                  private bool agcEnabled_;
                  public bool HasAgcEnabled {
                    get { return hasAgcEnabled; }
                  }
                  public bool AgcEnabled {
                    get { return agcEnabled_; }
                  }
                  
                  /// <summary>
                  /// The message has no required fields, so any combination of set and unset
                  /// fields, including none, counts as complete.
                  /// </summary>
                  public override bool IsInitialized {
                    get {
                      return true;
                    }
                  }
                  
                  /// <summary>
                  /// Writes only fields whose has-flag is set, in field-number order (10 then 20),
                  /// so an empty message writes zero bytes.
                  /// </summary>
                  public override void WriteTo(pb::ICodedOutputStream output) {
                    // Reading SerializedSize here computes the size and stores it in the memo
                    // field before any bytes are written.
                    int size = SerializedSize;
                    string[] field_names = _audioSettingsTypeFieldNames;
                    if (hasLevelDb) {
                      // field_names[1] is "level_db" because the name table is sorted by name, not
                      // by field number.
                      output.WriteFloat(10, field_names[1], LevelDb);
                    }
                    if (hasAgcEnabled) {
                      output.WriteBool(20, field_names[0], AgcEnabled);
                    }
                  }
                  
                  /// <summary>
                  /// A value of -1 means "not yet computed"; the message is not changed after it is
                  /// frozen, so a cached size stays valid.
                  /// </summary>
                  private int memoizedSerializedSize = -1;
                  public override int SerializedSize {
                    get {
                      int size = memoizedSerializedSize;
                      if (size != -1) return size;
                      
                      // Worked size with both fields set: level_db costs 1 tag byte plus 4 float
                      // bytes = 5, and agc_enabled costs 2 tag bytes (160 needs two varint bytes)
                      // plus 1 = 3, for a total of 8.
                      size = 0;
                      if (hasLevelDb) {
                        size += pb::CodedOutputStream.ComputeFloatSize(10, LevelDb);
                      }
                      if (hasAgcEnabled) {
                        size += pb::CodedOutputStream.ComputeBoolSize(20, AgcEnabled);
                      }
                      memoizedSerializedSize = size;
                      return size;
                    }
                  }
                  
                  /// <summary>
                  /// Starts from the runtime type's hash and XORs in only fields that are present,
                  /// which matches Equals ignoring the values of absent fields.
                  /// </summary>
                  public override int GetHashCode() {
                    int hash = GetType().GetHashCode();
                    if (hasLevelDb) hash ^= levelDb_.GetHashCode();
                    if (hasAgcEnabled) hash ^= agcEnabled_.GetHashCode();
                    return hash;
                  }
                  
                  /// <summary>
                  /// Two messages are equal when the same fields are present and those present
                  /// fields hold equal values; a non-audio_settings_type or null argument gives
                  /// false.
                  /// </summary>
                  public override bool Equals(object obj) {
                    audio_settings_type other = obj as audio_settings_type;
                    if (other == null) return false;
                    // float.Equals treats NaN as equal to NaN, so two messages that both carry a
                    // NaN level compare equal.
                    if (hasLevelDb != other.hasLevelDb || (hasLevelDb && !levelDb_.Equals(other.levelDb_))) return false;
                    if (hasAgcEnabled != other.hasAgcEnabled || (hasAgcEnabled && !agcEnabled_.Equals(other.agcEnabled_))) return false;
                    return true;
                  }
                  
                }
                }
                #endregion
                /// <summary>
                /// Freezes the muxers list so it rejects further changes, then returns the same
                /// instance; used for the default instance and by BuildPartial.
                /// </summary>
                private output_type MakeReadOnly() {
                  muxers_.MakeReadOnly();
                  return this;
                }
                
                /// <summary>
                /// Reads a length prefix and then a message of that many bytes, which lets several
                /// messages be read one after another from one stream.
                /// </summary>
                public static output_type ParseDelimitedFrom(global::System.IO.Stream input) {
                  return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
                }
                public static output_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
                }
                /// <summary>
                /// Parses into a fresh builder and finishes with BuildParsed; the cast is needed
                /// because the base MergeFrom returns the base builder type.
                /// </summary>
                public static output_type ParseFrom(pb::ICodedInputStream input) {
                  return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
                }
                public static output_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
                }
                /// <summary>
                /// A new builder starts from the shared default instance and allocates nothing
                /// until it is first changed.
                /// </summary>
                public static Builder CreateBuilder() { return new Builder(); }
                /// <summary>
                /// ToBuilder starts a builder that shares this message; the copy happens only when
                /// the builder is first changed.
                /// </summary>
                public override Builder ToBuilder() { return CreateBuilder(this); }
                public override Builder CreateBuilderForType() { return new Builder(); }
                public static Builder CreateBuilder(output_type prototype) {
                  return new Builder(prototype);
                }
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public sealed partial class Builder : pb::GeneratedBuilderLite<output_type, Builder> {
                  /// <summary>
                  /// True while result is a shared or already built message that must not be
                  /// changed; PrepareBuilder clears it after making a private copy.
                  /// </summary>
                  private bool resultIsReadOnly;
                  private output_type result;
                  
                  protected override Builder ThisBuilder {
                    get { return this; }
                  }
                  
                  /// <summary>
                  /// Starts read-only on the default instance, so setting any field first triggers
                  /// a copy in PrepareBuilder.
                  /// </summary>
                  public Builder() {
                    result = output_type.DefaultInstance;
                    resultIsReadOnly = true;
                  }
                  /// <summary>
                  /// Holds the prototype itself rather than a copy; the read-only flag makes the
                  /// first change copy it, so the prototype stays as it was.
                  /// </summary>
                  internal Builder(output_type cloneFrom) {
                    result = cloneFrom;
                    resultIsReadOnly = true;
                  }
                  
                  /// <summary>
                  /// Copy-on-write step that every mutating member calls first: when result is
                  /// shared, it makes a new message and merges the old fields into it.
                  /// </summary>
                  private output_type PrepareBuilder() {
                    if (resultIsReadOnly) {
                      output_type original = result;
                      result = new output_type();
                      // The flag has to be cleared before MergeFrom runs, because MergeFrom calls
                      // PrepareBuilder itself and would otherwise copy again in an endless loop.
                      resultIsReadOnly = false;
                      MergeFrom(original);
                    }
                    return result;
                  }
                  
                  public override bool IsInitialized {
                    get { return result.IsInitialized; }
                  }
                  
                  /// <summary>
                  /// Even reading the message through this property forces the private copy,
                  /// because the caller may go on to change it.
                  /// </summary>
                  protected override output_type MessageBeingBuilt {
                    get { return PrepareBuilder(); }
                  }
                  
                  /// <summary>
                  /// Drops all fields by pointing back at the shared default instance instead of
                  /// clearing each field.
                  /// </summary>
                  public override Builder Clear() {
                    result = output_type.DefaultInstance;
                    resultIsReadOnly = true;
                    return this;
                  }

                  /// <summary>
                  /// A read-only result can be shared by both builders, since each copies before
                  /// writing; a result that is being changed has to be copied field by field.
                  /// </summary>
                  public override Builder Clone() {
                    if (resultIsReadOnly) {
                      return new Builder(result);
                    } else {
                      return new Builder().MergeFrom(result);
                    }
                  }
                  
                  public override output_type DefaultInstanceForType {
                    get {
                      return global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.DefaultInstance;
                    }
                  }
                  
                  /// <summary>
                  /// Calling it twice without changes in between returns the same instance; a
                  /// builder that was never changed returns the shared default or the prototype as
                  /// it is.
                  /// </summary>
                  public override output_type BuildPartial() {
                    if (resultIsReadOnly) {
                      return result;
                    }
                    // Marking the result read-only here means any later change to this builder
                    // copies first, so the returned message stays frozen.
                    resultIsReadOnly = true;
                    return result.MakeReadOnly();
                  }
                  
                  /// <summary>
                  /// Sends messages of the same type to the typed overload and leaves any other
                  /// message type to the base class.
                  /// </summary>
                  public override Builder MergeFrom(pb::IMessageLite other) {
                    if (other is output_type) {
                      return MergeFrom((output_type) other);
                    } else {
                      base.MergeFrom(other);
                      return this;
                    }
                  }
                  
                  /// <summary>
                  /// Merge rules: sub-messages merge field by field, muxers are appended after the
                  /// existing ones, and the two integers are overwritten only when present in
                  /// other.
                  /// </summary>
                  public override Builder MergeFrom(output_type other) {
                    // Merging the shared default instance adds nothing, so it returns early
                    // without copying the result.
                    if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.DefaultInstance) return this;
                    PrepareBuilder();
                    if (other.HasVideoCodecSettings) {
                      MergeVideoCodecSettings(other.VideoCodecSettings);
                    }
                    if (other.HasAudioCodecSettings) {
                      MergeAudioCodecSettings(other.AudioCodecSettings);
                    }
                    if (other.HasAudioSettings) {
                      MergeAudioSettings(other.AudioSettings);
                    }
                    // Appends rather than replaces, so merging a message with 2 muxers into a
                    // builder holding 1 leaves 3.
                    if (other.muxers_.Count != 0) {
                      result.muxers_.Add(other.muxers_);
                    }
                    if (other.HasSwitcherOutputNo) {
                      SwitcherOutputNo = other.SwitcherOutputNo;
                    }
                    if (other.HasAudioMixerOutputNo) {
                      AudioMixerOutputNo = other.AudioMixerOutputNo;
                    }
                    return this;
                  }
                  
                  public override Builder MergeFrom(pb::ICodedInputStream input) {
                    return MergeFrom(input, pb::ExtensionRegistry.Empty);
                  }
                  
                  /// <summary>
                  /// Reads tags until the input ends or an end-group tag arrives, sending each
                  /// field to its case; repeated occurrences of a message field merge into what is
                  /// already there.
                  /// </summary>
                  public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                    PrepareBuilder();
                    uint tag;
                    string field_name;
                    while (input.ReadTag(out tag, out field_name)) {
                      // A zero tag that comes with a name means the input identified the field by
                      // name, so the name is turned into its numeric tag before the switch.
                      if(tag == 0 && field_name != null) {
                        // Ordinal binary search only works because the name table is kept in
                        // sorted order.
                        int field_ordinal = global::System.Array.BinarySearch(_outputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                        if (field_ordinal >= 0)
                        tag = _outputTypeFieldTags[field_ordinal];
                        else {
                          // A name that is not in the table is kept as an unknown field and the
                          // loop moves on to the next tag.
                          ParseUnknownField(input, extensionRegistry, tag, field_name);
                          continue;
                        }
                      }
                      switch (tag) {
                        // A zero tag left over here is not a valid field and aborts the parse with
                        // an exception.
                        case 0: {
                          throw pb::InvalidProtocolBufferException.InvalidTag();
                        }
                        default: {
                          // An end-group tag marks the end of this message when it is nested as a
                          // group, so parsing stops and returns to the caller.
                          if (pb::WireFormat.IsEndGroupTag(tag)) {
                            return this;
                          }
                          ParseUnknownField(input, extensionRegistry, tag, field_name);
                          break;
                        }
                        // Tag 82 is field 10 with the length-delimited wire type (10 × 8 + 2);
                        // 162, 242 and 322 follow the same rule for fields 20, 30 and 40.
                        case 82: {
                          stream_out.Types.h264.Types.settings.Builder subBuilder = stream_out.Types.h264.Types.settings.CreateBuilder();
                          // Seeding the sub-builder with the current value makes a second
                          // occurrence of the field merge into the first instead of replacing it.
                          if (result.hasVideoCodecSettings) {
                            subBuilder.MergeFrom(VideoCodecSettings);
                          }
                          input.ReadMessage(subBuilder, extensionRegistry);
                          // Assigning through the property goes through the setter, which does the
                          // null check and copy-on-write.
                          VideoCodecSettings = subBuilder.BuildPartial();
                          break;
                        }
                        case 162: {
                          stream_out.Types.aac.Types.settings.Builder subBuilder = stream_out.Types.aac.Types.settings.CreateBuilder();
                          if (result.hasAudioCodecSettings) {
                            subBuilder.MergeFrom(AudioCodecSettings);
                          }
                          input.ReadMessage(subBuilder, extensionRegistry);
                          AudioCodecSettings = subBuilder.BuildPartial();
                          break;
                        }
                        case 242: {
                          output_type.Types.audio_settings_type.Builder subBuilder = output_type.Types.audio_settings_type.CreateBuilder();
                          if (result.hasAudioSettings) {
                            subBuilder.MergeFrom(AudioSettings);
                          }
                          input.ReadMessage(subBuilder, extensionRegistry);
                          AudioSettings = subBuilder.BuildPartial();
                          break;
                        }
                        // Each occurrence parses one muxer_type, using the default instance as the
                        // template, and appends it to the live list.
                        case 322: {
                          input.ReadMessageArray(tag, field_name, result.muxers_, global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.DefaultInstance, extensionRegistry);
                          break;
                        }
                        // Tags 400 and 480 are fields 50 and 60 read as varints; ReadInt32 writes
                        // straight into the field and its return value sets the has-flag.
                        case 400: {
                          result.hasSwitcherOutputNo = input.ReadInt32(ref result.switcherOutputNo_);
                          break;
                        }
                        case 480: {
                          result.hasAudioMixerOutputNo = input.ReadInt32(ref result.audioMixerOutputNo_);
                          break;
                        }
                      }
                    }
                    
                    return this;
                  }
                  
                  public bool HasVideoCodecSettings {
                    get { return result.hasVideoCodecSettings; }
                  }
                  public stream_out.Types.h264.Types.settings VideoCodecSettings {
                    get { return result.VideoCodecSettings; }
                    set { SetVideoCodecSettings(value); }
                  }
                  /// <summary>
                  /// The null check comes before PrepareBuilder, so passing null throws without
                  /// copying the message.
                  /// </summary>
                  public Builder SetVideoCodecSettings(stream_out.Types.h264.Types.settings value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasVideoCodecSettings = true;
                    result.videoCodecSettings_ = value;
                    return this;
                  }
                  public Builder SetVideoCodecSettings(stream_out.Types.h264.Types.settings.Builder builderForValue) {
                    pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                    PrepareBuilder();
                    result.hasVideoCodecSettings = true;
                    // Build takes a snapshot of the given builder now, so later changes to that
                    // builder do not reach this field.
                    result.videoCodecSettings_ = builderForValue.Build();
                    return this;
                  }
                  /// <summary>
                  /// If a non-default value is already present, fields from value are merged over
                  /// it through a temporary builder; otherwise value simply takes the slot.
                  /// </summary>
                  public Builder MergeVideoCodecSettings(stream_out.Types.h264.Types.settings value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    if (result.hasVideoCodecSettings &&
                        result.videoCodecSettings_ != stream_out.Types.h264.Types.settings.DefaultInstance) {
                        result.videoCodecSettings_ = stream_out.Types.h264.Types.settings.CreateBuilder(result.videoCodecSettings_).MergeFrom(value).BuildPartial();
                    }
                    else {
                      result.videoCodecSettings_ = value;
                    }
                    result.hasVideoCodecSettings = true;
                    return this;
                  }
                  /// <summary>
                  /// Clearing sets the has-flag to false and drops the stored message reference.
                  /// </summary>
                  public Builder ClearVideoCodecSettings() {
                    PrepareBuilder();
                    result.hasVideoCodecSettings = false;
                    result.videoCodecSettings_ = null;
                    return this;
                  }
                  
                  public bool HasAudioCodecSettings {
                    get { return result.hasAudioCodecSettings; }
                  }
                  public stream_out.Types.aac.Types.settings AudioCodecSettings {
                    get { return result.AudioCodecSettings; }
                    set { SetAudioCodecSettings(value); }
                  }
                  public Builder SetAudioCodecSettings(stream_out.Types.aac.Types.settings value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasAudioCodecSettings = true;
                    result.audioCodecSettings_ = value;
                    return this;
                  }
                  public Builder SetAudioCodecSettings(stream_out.Types.aac.Types.settings.Builder builderForValue) {
                    pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                    PrepareBuilder();
                    result.hasAudioCodecSettings = true;
                    result.audioCodecSettings_ = builderForValue.Build();
                    return this;
                  }
                  /// <summary>
                  /// Uses the same merge-or-replace rule as MergeVideoCodecSettings, applied to the
                  /// AAC settings.
                  /// </summary>
                  public Builder MergeAudioCodecSettings(stream_out.Types.aac.Types.settings value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    if (result.hasAudioCodecSettings &&
                        result.audioCodecSettings_ != stream_out.Types.aac.Types.settings.DefaultInstance) {
                        result.audioCodecSettings_ = stream_out.Types.aac.Types.settings.CreateBuilder(result.audioCodecSettings_).MergeFrom(value).BuildPartial();
                    }
                    else {
                      result.audioCodecSettings_ = value;
                    }
                    result.hasAudioCodecSettings = true;
                    return this;
                  }
                  public Builder ClearAudioCodecSettings() {
                    PrepareBuilder();
                    result.hasAudioCodecSettings = false;
                    result.audioCodecSettings_ = null;
                    return this;
                  }
                  
                  public bool HasAudioSettings {
                    get { return result.hasAudioSettings; }
                  }
                  public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type AudioSettings {
                    get { return result.AudioSettings; }
                    set { SetAudioSettings(value); }
                  }
                  public Builder SetAudioSettings(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasAudioSettings = true;
                    result.audioSettings_ = value;
                    return this;
                  }
                  public Builder SetAudioSettings(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type.Builder builderForValue) {
                    pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                    PrepareBuilder();
                    result.hasAudioSettings = true;
                    result.audioSettings_ = builderForValue.Build();
                    return this;
                  }
                  /// <summary>
                  /// Merging another audio_settings_type keeps level_db or agc_enabled from the
                  /// existing value unless value has that field set.
                  /// </summary>
                  public Builder MergeAudioSettings(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    if (result.hasAudioSettings &&
                        result.audioSettings_ != global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type.DefaultInstance) {
                        result.audioSettings_ = global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type.CreateBuilder(result.audioSettings_).MergeFrom(value).BuildPartial();
                    }
                    else {
                      result.audioSettings_ = value;
                    }
                    result.hasAudioSettings = true;
                    return this;
                  }
                  public Builder ClearAudioSettings() {
                    PrepareBuilder();
                    result.hasAudioSettings = false;
                    result.audioSettings_ = null;
                    return this;
                  }
                  
                  /// <summary>
                  /// Returns the builder's live list after the copy-on-write step, so adding to or
                  /// removing from it changes the message being built.
                  /// </summary>
                  public pbc::IPopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type> MuxersList {
                    get { return PrepareBuilder().muxers_; }
                  }
                  /// <summary>
                  /// Reads the current result without forcing a copy, since counting does not
                  /// change anything.
                  /// </summary>
                  public int MuxersCount {
                    get { return result.MuxersCount; }
                  }
                  public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type GetMuxers(int index) {
                    return result.GetMuxers(index);
                  }
                  /// <summary>
                  /// Replaces the element already at index in the live list; it does not append.
                  /// </summary>
                  public Builder SetMuxers(int index, global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.muxers_[index] = value;
                    return this;
                  }
                  public Builder SetMuxers(int index, global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Builder builderForValue) {
                    pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                    PrepareBuilder();
                    result.muxers_[index] = builderForValue.Build();
                    return this;
                  }
                  public Builder AddMuxers(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.muxers_.Add(value);
                    return this;
                  }
                  public Builder AddMuxers(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Builder builderForValue) {
                    pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                    PrepareBuilder();
                    result.muxers_.Add(builderForValue.Build());
                    return this;
                  }
                  /// <summary>
                  /// Appends every element of values, in order, after the existing muxers.
                  /// </summary>
                  public Builder AddRangeMuxers(scg::IEnumerable<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type> values) {
                    PrepareBuilder();
                    result.muxers_.Add(values);
                    return this;
                  }
                  public Builder ClearMuxers() {
                    PrepareBuilder();
                    result.muxers_.Clear();
                    return this;
                  }
                  
                  public bool HasSwitcherOutputNo {
                    get { return result.hasSwitcherOutputNo; }
                  }
                  public int SwitcherOutputNo {
                    get { return result.SwitcherOutputNo; }
                    set { SetSwitcherOutputNo(value); }
                  }
                  /// <summary>
                  /// Any int is accepted, including 0 and negative numbers, and setting it marks
                  /// the field as present.
                  /// </summary>
                  public Builder SetSwitcherOutputNo(int value) {
                    PrepareBuilder();
                    result.hasSwitcherOutputNo = true;
                    result.switcherOutputNo_ = value;
                    return this;
                  }
                  /// <summary>
                  /// Resets the value to 0 along with the flag, so an unset field reads the same as
                  /// an explicit 0 unless HasSwitcherOutputNo is checked.
                  /// </summary>
                  public Builder ClearSwitcherOutputNo() {
                    PrepareBuilder();
                    result.hasSwitcherOutputNo = false;
                    result.switcherOutputNo_ = 0;
                    return this;
                  }
                  
                  public bool HasAudioMixerOutputNo {
                    get { return result.hasAudioMixerOutputNo; }
                  }
                  public int AudioMixerOutputNo {
                    get { return result.AudioMixerOutputNo; }
                    set { SetAudioMixerOutputNo(value); }
                  }
                  public Builder SetAudioMixerOutputNo(int value) {
                    PrepareBuilder();
                    result.hasAudioMixerOutputNo = true;
                    result.audioMixerOutputNo_ = value;
                    return this;
                  }
                  /// <summary>
                  /// Resets the value to 0 and the has-flag, so AudioMixerOutputNo then reads 0 and
                  /// merges no longer copy it to other builders.
                  /// </summary>
                  public Builder ClearAudioMixerOutputNo() {
                    PrepareBuilder();
                    result.hasAudioMixerOutputNo = false;
                    result.audioMixerOutputNo_ = 0;
                    return this;
                  }
                }
                /// <summary>
                /// Builds and freezes the shared default instance and fills the name and tag tables
                /// used by the stream parser.
                /// </summary>
                static output_type() {
                  defaultInstance = new output_type().MakeReadOnly();
                  // The names are sorted ordinally for the binary search, and each index matches
                  // the tag at the same index below, e.g. "muxers" at index 3 goes with 322.
                  _outputTypeFieldNames = new string[] { "audio_codec_settings", "audio_mixer_output_no", "audio_settings", "muxers", "switcher_output_no", "video_codec_settings" };
                  _outputTypeFieldTags = new uint[] { 162, 480, 242, 322, 400, 82 };
                  // Reading Descriptor makes the HardwareCodecs class run its static
                  // initialization before this type is used; the comparison result itself is
                  // thrown away.
                  object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
                }
              }
              
            }
            #endregion
            
          }

        }
        #endregion
        
      }

    }
    #endregion
    
  }
  #endregion
  
}

#endregion Designer generated code
