/*
 * Protocol Buffers lite message code for two nested messages under a switcher record's output
 * settings: audio_settings_type, with a float level in decibels and an automatic gain control
 * flag, and muxer_type, with nested muxer settings, a file name and a nested status. Every
 * ParseFrom overload makes a fresh Builder, streams the input into it through MergeFrom and
 * finishes with BuildParsed. The Builder is copy-on-write: it shares an existing message until the
 * first change, then copies it into a private instance. Reading, writing, equality and hashing all
 * depend on each field's has-flag rather than on its stored value.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  #region Messages
  public sealed partial class switcher : pb::GeneratedMessageLite<switcher, switcher.Builder> {
    public static partial class Types {
      public sealed partial class ntrecord : pb::GeneratedMessageLite<ntrecord, ntrecord.Builder> {
        public static partial class Types {
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            public static partial class Types {
              public sealed partial class output_type : pb::GeneratedMessageLite<output_type, output_type.Builder> {
                public static partial class Types {
                  public sealed partial class audio_settings_type : pb::GeneratedMessageLite<audio_settings_type, audio_settings_type.Builder> {
                    /// <summary>
                    /// Each field is passed with its presence flag, so only fields that were set or
                    /// parsed appear in the text output.
                    /// </summary>
                    public override void PrintTo(global::System.IO.TextWriter writer) {
                      PrintField("level_db", hasLevelDb, levelDb_, writer);
                      PrintField("agc_enabled", hasAgcEnabled, agcEnabled_, writer);
                    }
                    #region Static Methods
                    /// <summary>
                    /// Each overload below follows the same path: an empty builder, MergeFrom on
                    /// the source, then BuildParsed, which reports an uninitialized result as a
                    /// parse error rather than returning it.
                    /// </summary>
                    public static audio_settings_type ParseFrom(pb::ByteString data) {
                      return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
                    }
                    public static audio_settings_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
                    }
                    public static audio_settings_type ParseFrom(byte[] data) {
                      return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
                    }
                    public static audio_settings_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
                    }
                    public static audio_settings_type ParseFrom(global::System.IO.Stream input) {
                      return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
                    }
                    public static audio_settings_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
                    }
                    /// <summary>
                    /// Unlike ParseFrom, this reads a varint length prefix first and consumes only
                    /// that many bytes, so several messages can be read one after another from one
                    /// stream.
                    /// </summary>
                    public static audio_settings_type ParseDelimitedFrom(global::System.IO.Stream input) {
                      return ((Builder) CreateBuilder()).MergeDelimitedFrom(input).BuildParsed();
                    }
                    public static audio_settings_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
                    }
                    public static audio_settings_type ParseFrom(pb::ICodedInputStream input) {
                      return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
                    }
                    public static audio_settings_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
                    }
                    /// <summary>
                    /// Nothing is frozen here; the message counts as read-only only because the
                    /// builder's resultIsReadOnly flag stops it from being written again.
                    /// </summary>
                    private audio_settings_type MakeReadOnly() {
                      return this;
                    }
                    
                    public static Builder CreateBuilder() { return new Builder(); }
                    /// <summary>
                    /// The new builder shares this instance until its first change, so ToBuilder
                    /// costs no copy if the builder is only read.
                    /// </summary>
                    public override Builder ToBuilder() { return CreateBuilder(this); }
                    public override Builder CreateBuilderForType() { return new Builder(); }
                    public static Builder CreateBuilder(audio_settings_type prototype) {
                      return new Builder(prototype);
                    }
                    #endregion
                    /// <summary>
                    /// Reading the outer descriptor forces its static setup to run before this type
                    /// is used; the comparison result is discarded.
                    /// </summary>
                    static audio_settings_type() {
                      object.ReferenceEquals(HardwareCodecs.Descriptor, null);
                    }
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                    public sealed class Builder : pb::GeneratedBuilderLite<audio_settings_type, Builder> {
                      /// <summary>
                      /// True while result is shared with DefaultInstance, a prototype or an
                      /// already built message, meaning it must be copied before any write.
                      /// </summary>
                      private bool resultIsReadOnly;
                      private audio_settings_type result;
                      protected override Builder ThisBuilder {
                        get { return this; }
                      }
                      /// <summary>
                      /// Starts on the shared default instance; PrepareBuilder copies it only once
                      /// a setter or merge runs.
                      /// </summary>
                      public Builder() {
                        result = DefaultInstance;
                        resultIsReadOnly = true;
                      }
                      internal Builder(audio_settings_type cloneFrom) {
                        result = cloneFrom;
                        resultIsReadOnly = true;
                      }
                      
                      /// <summary>
                      /// Copy-on-write step called before every mutation: if result is shared, a
                      /// fresh instance is created, marked writable, and the old values are merged
                      /// in. Clearing the flag before MergeFrom matters, because MergeFrom calls
                      /// PrepareBuilder again and would otherwise loop. When the original is the
                      /// default instance the merge returns at once and the copy keeps default
                      /// values.
                      /// </summary>
                      private audio_settings_type PrepareBuilder() {
                        if (resultIsReadOnly) {
                          audio_settings_type original = result;
                          result = new audio_settings_type();
                          resultIsReadOnly = false;
                          MergeFrom(original);
                        }
                        return result;
                      }
                      
                      public override bool IsInitialized {
                        get { return result.IsInitialized; }
                      }
                      
                      /// <summary>
                      /// The base builder reaches the message through this, so any generic access
                      /// also triggers the copy and never touches a shared instance.
                      /// </summary>
                      protected override audio_settings_type MessageBeingBuilt {
                        get { return PrepareBuilder(); }
                      }
                      
                      /// <summary>
                      /// Goes back to sharing the default instance instead of resetting fields one
                      /// by one; the next write copies it again.
                      /// </summary>
                      public override Builder Clear() {
                        result = DefaultInstance;
                        resultIsReadOnly = true;
                        return this;
                      }
                      /// <summary>
                      /// A shared result can simply be shared again; a writable one is merged into
                      /// a new builder so the two builders never write the same instance.
                      /// </summary>
                      public override Builder Clone() {
                        if (resultIsReadOnly) {
                          return new Builder(result);
                        } else {
                          return new Builder().MergeFrom(result);
                        }
                      }
                      
                      public override audio_settings_type DefaultInstanceForType {
                        get { return global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type.DefaultInstance; }
                      }
                      
                      /// <summary>
                      /// Marks the result shared before handing it out, so a later setter on this
                      /// builder copies it first and the returned message is not changed
                      /// afterwards. Calling it twice in a row returns the same instance.
                      /// </summary>
                      public override audio_settings_type BuildPartial() {
                        if (resultIsReadOnly) {
                          return result;
                        }
                        resultIsReadOnly = true;
                        return result.MakeReadOnly();
                      }
                      
                      /// <summary>
                      /// Messages of another type go to the base implementation; only a real
                      /// audio_settings_type takes the field-by-field path below.
                      /// </summary>
                      public override Builder MergeFrom(pb::IMessageLite other) {
                        if (other is audio_settings_type) {
                          return MergeFrom((audio_settings_type) other);
                        } else {
                          base.MergeFrom(other);
                          return this;
                        }
                      }
                      
                      /// <summary>
                      /// Copies only the fields that are present in other, so present fields
                      /// overwrite and absent ones keep this builder's values. For example, merging
                      /// a message with only AgcEnabled set to true into one with LevelDb -6 yields
                      /// LevelDb -6 and AgcEnabled true. The default instance carries nothing, so
                      /// it returns early without copying.
                      /// </summary>
                      public override Builder MergeFrom(audio_settings_type other) {
                        if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type.DefaultInstance) return this;
                        PrepareBuilder();
                        if (other.HasLevelDb) {
                          LevelDb = other.LevelDb;
                        }
                        if (other.HasAgcEnabled) {
                          AgcEnabled = other.AgcEnabled;
                        }
                        return this;
                      }

                      /// <summary>
                      /// Uses the empty extension registry, so extensions found in the input are
                      /// handled as unknown fields.
                      /// </summary>
                      public override Builder MergeFrom(pb::ICodedInputStream input) {
                        return MergeFrom(input, pb::ExtensionRegistry.Empty);
                      }

                      /// <summary>
                      /// Reads tags until the input ends or an end-group tag appears, storing known
                      /// fields straight into the private result.
                      /// </summary>
                      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                        PrepareBuilder();
                        uint tag;
                        string field_name;
                        while (input.ReadTag(out tag, out field_name)) {
                          // A zero tag with a name comes from inputs that identify fields by name;
                          // the name is looked up in the sorted name array and swapped for the tag
                          // at the same index. BinarySearch with ordinal comparison only works
                          // while the names stay sorted and the tag array stays parallel to them.
                          if(tag == 0 && field_name != null) {
                            int field_ordinal = global::System.Array.BinarySearch(_audioSettingsTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                            if(field_ordinal >= 0)
                              tag = _audioSettingsTypeFieldTags[field_ordinal];
                            else {
                              ParseUnknownField(input, extensionRegistry, tag, field_name);
                              continue;
                            }
                          }
                          switch (tag) {
                            // A real zero tag is never valid on the wire, so the input is rejected
                            // rather than skipped.
                            case 0: {
                              throw pb::InvalidProtocolBufferException.InvalidTag();
                            }
                            default: {
                              // Ends this message when the input reaches the end of an enclosing
                              // group, leaving the rest to the caller.
                              if (pb::WireFormat.IsEndGroupTag(tag)) {
                                return this;
                              }
                              ParseUnknownField(input, extensionRegistry, tag, field_name);
                              break;
                            }
                            // Tag 85 is field 10 with wire type 5 (10 << 3 | 5), a 32-bit fixed
                            // float; the read's return value becomes the presence flag.
                            case 85: {
                              result.hasLevelDb = input.ReadFloat(ref result.levelDb_);
                              break;
                            }
                            // Tag 160 is field 20 with wire type 0 (20 << 3 | 0), a varint read as
                            // a bool.
                            case 160: {
                              result.hasAgcEnabled = input.ReadBool(ref result.agcEnabled_);
                              break;
                            }
                          }
                        }
                        
                        
                        return this;
                      }
                      
                      
                      public bool HasLevelDb {
                        get { return result.hasLevelDb; }
                      }
                      public float LevelDb {
                        get { return result.LevelDb; }
                        set { SetLevelDb(value); }
                      }
                      /// <summary>
                      /// Setting any value, even one equal to the default, marks the field present,
                      /// so it is written and counted in equality.
                      /// </summary>
                      public Builder SetLevelDb(float value) {
                        PrepareBuilder();
                        result.hasLevelDb = true;
                        result.levelDb_ = value;
                        return this;
                      }
                      /// <summary>
                      /// Resets both the flag and the stored value to -20, so reads after clearing
                      /// return that level instead of a leftover value.
                      /// </summary>
                      public Builder ClearLevelDb() {
                        PrepareBuilder();
                        result.hasLevelDb = false;
                        result.levelDb_ = -20F;
                        return this;
                      }
                      
                      public bool HasAgcEnabled {
                        get { return result.hasAgcEnabled; }
                      }
                      public bool AgcEnabled {
                        get { return result.AgcEnabled; }
                        set { SetAgcEnabled(value); }
                      }
                      public Builder SetAgcEnabled(bool value) {
                        PrepareBuilder();
                        result.hasAgcEnabled = true;
                        result.agcEnabled_ = value;
                        return this;
                      }
                      /// <summary>
                      /// Clearing stores false, so AgcEnabled reads false after this call.
                      /// </summary>
                      public Builder ClearAgcEnabled() {
                        PrepareBuilder();
                        result.hasAgcEnabled = false;
                        result.agcEnabled_ = false;
                        return this;
                      }
                    }
                  }
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                  public sealed partial class muxer_type : pb::GeneratedMessageLite<muxer_type, muxer_type.Builder> {
                    /// <summary>
                    /// Built once when the type is first used and shared by every builder that has
                    /// not yet been changed.
                    /// </summary>
                    private static readonly muxer_type defaultInstance = new muxer_type().MakeReadOnly();
                    /// <summary>
                    /// Names are in ordinal order for binary search; each tag at the same index is
                    /// the wire tag for that name: filename field 20 (162), muxer_settings field 10
                    /// (82) and status field 100 (802), each with wire type 2 for length-delimited
                    /// data.
                    /// </summary>
                    private static readonly string[] _muxerTypeFieldNames = new string[] { "filename", "muxer_settings", "status" };
                    private static readonly uint[] _muxerTypeFieldTags = new uint[] { 162, 82, 802 };

                    private muxer_type() { }
                    public static muxer_type DefaultInstance {
                      get { return defaultInstance; }
                    }
                    
                    public override muxer_type DefaultInstanceForType {
                      get { return defaultInstance; }
                    }
                    
                    protected override muxer_type ThisMessage {
                      get { return this; }
                    }
                    
                    public const int MuxerSettingsFieldNumber = 10;
                    private bool hasMuxerSettings;
                    private global::FrameWork.Data.HardwareCodecs.muxer.Types.settings muxerSettings_;
                    public bool HasMuxerSettings {
                      get { return hasMuxerSettings; }
                    }
                    /// <summary>
                    /// Falls back to the default settings instance when no value is stored, so
                    /// callers never get null even when the field is absent.
                    /// </summary>
                    public global::FrameWork.Data.HardwareCodecs.muxer.Types.settings MuxerSettings {
                      get { return muxerSettings_ ?? global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.DefaultInstance; }
                    }
                    
                    public const int FilenameFieldNumber = 20;
                    private bool hasFilename;
                    /// <summary>
                    /// Starts as an empty string, so Filename never returns null for an unset
                    /// field.
                    /// </summary>
                    private string filename_ = "";
                    public bool HasFilename {
                      get { return hasFilename; }
                    }
                    public string Filename {
                      get { return filename_; }
                    }
                    
                    public const int StatusFieldNumber = 100;
                    private bool hasStatus;
                    private global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type status_;
                    public bool HasStatus {
                      get { return hasStatus; }
                    }
                    /// <summary>
                    /// Like MuxerSettings, an absent status reads as the default status instance.
                    /// </summary>
                    public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type Status {
                      get { return status_ ?? global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.DefaultInstance; }
                    }
                    
                    /// <summary>
                    /// No fields are checked, so every muxer_type counts as initialized and
                    /// BuildParsed never rejects one for a missing field.
                    /// </summary>
                    public override bool IsInitialized {
                      get {
                        return true;
                      }
                    }
                    
                    /// <summary>
                    /// Reads SerializedSize first so the size is cached before writing, then writes
                    /// the present fields in field-number order 10, 20, 100; field_names indexes
                    /// come from the sorted name array (1 muxer_settings, 0 filename, 2 status).
                    /// </summary>
                    public override void WriteTo(pb::ICodedOutputStream output) {
                      int size = SerializedSize;
                      string[] field_names = _muxerTypeFieldNames;
                      if (hasMuxerSettings) {
                        output.WriteMessage(10, field_names[1], MuxerSettings);
                      }
                      if (hasFilename) {
                        output.WriteString(20, field_names[0], Filename);
                      }
                      if (hasStatus) {
                        output.WriteMessage(100, field_names[2], Status);
                      }
                    }
                    
                    /// <summary>
                    /// -1 means not yet computed; the cached value assumes the fields do not change
                    /// after the first size request.
                    /// </summary>
                    private int memoizedSerializedSize = -1;
                    public override int SerializedSize {
                      get {
                        int size = memoizedSerializedSize;
                        // Sums the tag, length prefix and payload of each present field; absent
                        // fields add nothing, so a message with no fields set has size 0.
                        if (size != -1) return size;
                        
                        size = 0;
                        if (hasMuxerSettings) {
                          size += pb::CodedOutputStream.ComputeMessageSize(10, MuxerSettings);
                        }
                        if (hasFilename) {
                          size += pb::CodedOutputStream.ComputeStringSize(20, Filename);
                        }
                        if (hasStatus) {
                          size += pb::CodedOutputStream.ComputeMessageSize(100, Status);
                        }
                        memoizedSerializedSize = size;
                        return size;
                      }
                    }
                    /// <summary>
                    /// Begins from the type's hash and XORs in only present fields, matching
                    /// Equals, which ignores the values of absent fields.
                    /// </summary>
                    public override int GetHashCode() {
                      int hash = GetType().GetHashCode();
                      if (hasMuxerSettings) {
                        hash ^= muxerSettings_.GetHashCode();
                      }
                      if (hasFilename) {
                        hash ^= filename_.GetHashCode();
                      }
                      if (hasStatus) {
                        hash ^= status_.GetHashCode();
                      }
                      return hash;
                    }
                    
                    /// <summary>
                    /// Two messages are equal only when every field has the same presence, and each
                    /// present field has an equal value; a value stored behind a false flag is not
                    /// compared.
                    /// </summary>
                    public override bool Equals(object obj) {
                      muxer_type other = obj as muxer_type;
                      if (other == null) return false;
                      if (hasMuxerSettings != other.hasMuxerSettings || (hasMuxerSettings && !muxerSettings_.Equals(other.muxerSettings_))) return false;
                      if (hasFilename != other.hasFilename || (hasFilename && !filename_.Equals(other.filename_))) return false;
                      if (hasStatus != other.hasStatus || (hasStatus && !status_.Equals(other.status_))) return false;
                      return true;
                    }
                    
                    public override void PrintTo(global::System.IO.TextWriter writer) {
                      PrintField("muxer_settings", hasMuxerSettings, muxerSettings_, writer);
                      PrintField("filename", hasFilename, filename_, writer);
                      PrintField("status", hasStatus, status_, writer);
                    }
                    #region Static Methods
                    /// <summary>
                    /// Same parse path as in audio_settings_type: a new builder, MergeFrom and
                    /// BuildParsed for each input kind.
                    /// </summary>
                    public static muxer_type ParseFrom(pb::ByteString data) {
                      return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
                    }
                    public static muxer_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
                    }
                    public static muxer_type ParseFrom(byte[] data) {
                      return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
                    }
                    public static muxer_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
                    }
                    public static muxer_type ParseFrom(global::System.IO.Stream input) {
                      return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
                    }
                    public static muxer_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
                    }
                    /// <summary>
                    /// Reads a length prefix before the message body, as with audio_settings_type.
                    /// </summary>
                    public static muxer_type ParseDelimitedFrom(global::System.IO.Stream input) {
                      return ((Builder) CreateBuilder()).MergeDelimitedFrom(input).BuildParsed();
                    }
                    public static muxer_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
                    }
                    public static muxer_type ParseFrom(pb::ICodedInputStream input) {
                      return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
                    }
                    public static muxer_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
                    }
                    /// <summary>
                    /// Returns the same instance; the default instance above is created through it.
                    /// </summary>
                    private muxer_type MakeReadOnly() {
                      return this;
                    }
                    
                    public static Builder CreateBuilder() { return new Builder(); }
                    /// <summary>
                    /// The returned builder shares this message until its first change.
                    /// </summary>
                    public override Builder ToBuilder() { return CreateBuilder(this); }
                    public override Builder CreateBuilderForType() { return new Builder(); }
                    public static Builder CreateBuilder(muxer_type prototype) {
                      return new Builder(prototype);
                    }
                    #endregion
                    /// <summary>
                    /// Touches the outer descriptor so its static setup runs before this type is
                    /// used.
                    /// </summary>
                    static muxer_type() {
                      object.ReferenceEquals(HardwareCodecs.Descriptor, null);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  }
  #endregion
  
}
