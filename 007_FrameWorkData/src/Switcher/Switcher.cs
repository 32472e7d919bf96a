/*
 * Defines an immutable protocol-buffer message with three optional fields (a clock enum, a
 * source-name string and a locked flag), plus builder members for the crop and lut fields of a
 * nested simulated-input message. Every change goes through a Builder. The Builder shares an
 * existing message until its first edit, copies it in PrepareBuilder, and marks it read-only again
 * in BuildPartial. The ParseFrom overloads each create a builder, feed the input to its tag-switch
 * MergeFrom loop, and build the result. WriteTo, SerializedSize, Equals and GetHashCode consider
 * only fields whose has-flag is set, so presence, not value, decides what goes on the wire and
 * what counts as equal.
 */
#region Designer generated code
using pb = global::Google.ProtocolBuffers;

namespace FrameWork.Data.Switcher {
  public sealed partial class input_settings : Google.ProtocolBuffers.GeneratedMessageLite<input_settings, input_settings.Builder> {
    public static partial class Types {
    public sealed partial class simulated_input_type : Google.ProtocolBuffers.GeneratedMessageLite<simulated_input_type, simulated_input_type.Builder> {
      public sealed partial class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<simulated_input_type, simulated_input_type.Builder> {
        /// <summary>
        /// If a non-default crop is already present, the two are combined field by field: a builder
        /// is seeded from the current crop and value is merged over it. Otherwise value simply
        /// replaces the stored crop. Either way the crop is marked present afterwards.
        /// </summary>
        public simulated_input_type.Builder MergeCrop(global::FrameWork.Data.Switcher.input_settings.Types.cropping_type value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          PrepareBuilder();
          // The reference check against DefaultInstance skips the merge when the stored crop is
          // the shared empty instance, since merging into it would only reproduce value.
          if (result.hasCrop && result.crop_ != global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance) {
            result.crop_ = global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.CreateBuilder(result.crop_).MergeFrom(value).BuildPartial();
          } else {
            result.crop_ = value;
          }
          result.hasCrop = true;
          return this;
        }
        /// <summary>
        /// Drops presence and the stored reference, so later serialization of this message omits
        /// the crop.
        /// </summary>
        public simulated_input_type.Builder ClearCrop() {
          PrepareBuilder();
          result.hasCrop = false;
          result.crop_ = null;
          return this;
        }
        public bool HasLut {
          get { return result.hasLut; }
        }
        public global::FrameWork.Data.Switcher.display_settings.Types.lut_type Lut {
          get { return result.Lut; }
          set { SetLut(value); }
        }
        public simulated_input_type.Builder SetLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          PrepareBuilder();
          result.hasLut = true;
          result.lut_ = value;
          return this;
        }
        /// <summary>
        /// Stores builderForValue.Build() as it is at call time, so edits made to that builder
        /// after this call do not reach the stored lut.
        /// </summary>
        public simulated_input_type.Builder SetLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder builderForValue) {
          pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
          PrepareBuilder();
          result.hasLut = true;
          result.lut_ = builderForValue.Build();
          return this;
        }
        /// <summary>
        /// Follows the same rule as MergeCrop: it merges over a present, non-default lut and
        /// otherwise replaces it.
        /// </summary>
        public simulated_input_type.Builder MergeLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          PrepareBuilder();
          if (result.hasLut && result.lut_ != global::FrameWork.Data.Switcher.display_settings.Types.lut_type.DefaultInstance) {
            result.lut_ = global::FrameWork.Data.Switcher.display_settings.Types.lut_type.CreateBuilder(result.lut_).MergeFrom(value).BuildPartial();
          } else {
            result.lut_ = value;
          }
          result.hasLut = true;
          return this;
        }
        public simulated_input_type.Builder ClearLut() {
          PrepareBuilder();
          result.hasLut = false;
          result.lut_ = null;
          return this;
        }
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class sync_settings_type : Google.ProtocolBuffers.GeneratedMessageLite<sync_settings_type, sync_settings_type.Builder> {
      /// <summary>
      /// A shared empty message that every fresh Builder starts from. Builders copy it before their
      /// first edit, so it stays empty.
      /// </summary>
      private static readonly sync_settings_type defaultInstance = new sync_settings_type().MakeReadOnly();
      /// <summary>
      /// Must stay sorted in ordinal order, because the parse loop binary-searches it. Entries are
      /// index-aligned with _syncSettingsTypeFieldTags, and WriteTo picks names by these indexes.
      /// </summary>
      private static readonly string[] _syncSettingsTypeFieldNames = new string[] { "clock", "ndi_genlock_locked", "ndi_genlock_source_name" };
      /// <summary>
      /// Each tag is the field number shifted left by three, plus the wire type. For example, clock
      /// is 100&lt;&lt;3 | 0 = 800, the source name is 110&lt;&lt;3 | 2 = 882 (length-delimited),
      /// and locked is 120&lt;&lt;3 | 0 = 960.
      /// </summary>
      private static readonly uint[] _syncSettingsTypeFieldTags = new uint[] { 800, 960, 882 };
      private sync_settings_type() { }
      public static sync_settings_type DefaultInstance {
        get { return defaultInstance; }
      }
      public override sync_settings_type DefaultInstanceForType {
        get { return DefaultInstance; }
      }
      protected override sync_settings_type ThisMessage {
        get { return this; }
      }
      public const int ClockFieldNumber = 100;
      private bool hasClock;
      private global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Types.clock_type clock_;
      public bool HasClock {
        get { return hasClock; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Types.clock_type Clock {
        get { return clock_; }
      }
      public const int NdiGenlockSourceNameFieldNumber = 110;
      private bool hasNdiGenlockSourceName;
      private string ndiGenlockSourceName_ = "";
      public bool HasNdiGenlockSourceName {
        get { return hasNdiGenlockSourceName; }
      }
      public string NdiGenlockSourceName {
        get { return ndiGenlockSourceName_; }
      }
      public const int NdiGenlockLockedFieldNumber = 120;
      private bool hasNdiGenlockLocked;
      private bool ndiGenlockLocked_;
      public bool HasNdiGenlockLocked {
        get { return hasNdiGenlockLocked; }
      }
      public bool NdiGenlockLocked {
        get { return ndiGenlockLocked_; }
      }
      /// <summary>
      /// The message has no required fields, so any combination of set and unset fields is valid.
      /// </summary>
      public override bool IsInitialized {
        get {
          return true;
        }
      }
      /// <summary>
      /// Fields are written in field-number order (100, 110, 120), and field_names is indexed by
      /// the sorted name table rather than by that order. Absent fields produce no bytes.
      /// </summary>
      public override void WriteTo(pb::ICodedOutputStream output) {
        int size = SerializedSize;
        string[] field_names = _syncSettingsTypeFieldNames;
        if (hasClock) {
          output.WriteEnum(100, field_names[0], (int) Clock, Clock);
        }
        if (hasNdiGenlockSourceName) {
          output.WriteString(110, field_names[2], NdiGenlockSourceName);
        }
        if (hasNdiGenlockLocked) {
          output.WriteBool(120, field_names[1], NdiGenlockLocked);
        }
      }
      /// <summary>
      /// Holds -1 until SerializedSize is first read, then caches the size. This relies on the
      /// message not changing after it is built.
      /// </summary>
      private int memoizedSerializedSize = -1;
      public override int SerializedSize {
        get {
          int size = memoizedSerializedSize;
          if (size != -1) return size;
        
          size = 0;
          if (hasClock) {
            size += pb::CodedOutputStream.ComputeEnumSize(100, (int) Clock);
          }
          if (hasNdiGenlockSourceName) {
            size += pb::CodedOutputStream.ComputeStringSize(110, NdiGenlockSourceName);
          }
          if (hasNdiGenlockLocked) {
            size += pb::CodedOutputStream.ComputeBoolSize(120, NdiGenlockLocked);
          }
          memoizedSerializedSize = size;
          return size;
        }
      }
      /// <summary>
      /// Starts from the type's hash and XORs in only the fields that are present, so an unset
      /// field and a field holding its default value hash differently.
      /// </summary>
      public override int GetHashCode() {
        int hash = GetType().GetHashCode();
        if (hasClock) hash ^= clock_.GetHashCode();
        if (hasNdiGenlockSourceName) hash ^= ndiGenlockSourceName_.GetHashCode();
        if (hasNdiGenlockLocked) hash ^= ndiGenlockLocked_.GetHashCode();
        return hash;
      }
      
      /// <summary>
      /// Two messages are equal only when each field has the same presence in both and, where
      /// present, the same value.
      /// </summary>
      public override bool Equals(object obj) {
        sync_settings_type other = obj as sync_settings_type;
        if (other == null) return false;
        if (hasClock != other.hasClock || (hasClock && !clock_.Equals(other.clock_))) return false;
        if (hasNdiGenlockSourceName != other.hasNdiGenlockSourceName || (hasNdiGenlockSourceName && !ndiGenlockSourceName_.Equals(other.ndiGenlockSourceName_))) return false;
        if (hasNdiGenlockLocked != other.hasNdiGenlockLocked || (hasNdiGenlockLocked && !ndiGenlockLocked_.Equals(other.ndiGenlockLocked_))) return false;
        return true;
      }
      
      public override void PrintTo(global::System.IO.TextWriter writer) {
        PrintField("clock", hasClock, clock_, writer);
        PrintField("ndi_genlock_source_name", hasNdiGenlockSourceName, ndiGenlockSourceName_, writer);
        PrintField("ndi_genlock_locked", hasNdiGenlockLocked, ndiGenlockLocked_, writer);
      }
      
      #region MessageLite methods
      /// <summary>
      /// Each overload starts a new builder, merges the input and returns it via BuildParsed.
      /// Fields missing from the input keep their defaults and stay marked absent.
      /// </summary>
      public static sync_settings_type ParseFrom(pb::ByteString data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static sync_settings_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }
      public static sync_settings_type ParseFrom(byte[] data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static sync_settings_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }
      public static sync_settings_type ParseFrom(global::System.IO.Stream input) {
        return CreateBuilder().MergeFrom(input).BuildParsed();
      }
      public static sync_settings_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
      }
      /// <summary>
      /// Reads a varint length prefix first and consumes only that many bytes, so several messages
      /// can be read one after another from the same stream.
      /// </summary>
      public static sync_settings_type ParseDelimitedFrom(global::System.IO.Stream input) {
        return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
      }
      public static sync_settings_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
      }
      public static sync_settings_type ParseFrom(pb::ICodedInputStream input) {
        return CreateBuilder().MergeFrom(input).BuildParsed();
      }
      public static sync_settings_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
      }
      /// <summary>
      /// Returns the same instance and sets no flag. Read-only status is tracked only by the owning
      /// Builder's resultIsReadOnly.
      /// </summary>
      private sync_settings_type MakeReadOnly() {
        return this;
      }
      
      public static Builder CreateBuilder() { return new Builder(); }
      public override Builder ToBuilder() { return CreateBuilder(this); }
      public override Builder CreateBuilderForType() { return new Builder(); }
      public static Builder CreateBuilder(sync_settings_type prototype) {
        return new Builder(prototype);
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<sync_settings_type, Builder> {
        /// <summary>
        /// True while result may be shared with other holders (DefaultInstance, a prototype, or a
        /// message already handed out by BuildPartial), so it must not be written to.
        /// </summary>
        private bool resultIsReadOnly;
        private sync_settings_type result;
        
        protected override Builder ThisBuilder {
          get { return this; }
        }
        public Builder() {
          result = DefaultInstance;
          resultIsReadOnly = true;
        }
        internal Builder(sync_settings_type cloneFrom) {
          result = cloneFrom;
          resultIsReadOnly = true;
        }
        
        /// <summary>
        /// Copy-on-write: on the first mutation after construction, Clear or BuildPartial, a new
        /// message is allocated and the shared one is merged into it. Every setter calls this
        /// before touching result, and skipping it would modify messages other code still holds.
        /// </summary>
        private sync_settings_type PrepareBuilder() {
          if (resultIsReadOnly) {
            sync_settings_type original = result;
            result = new sync_settings_type();
            resultIsReadOnly = false;
            MergeFrom(original);
          }
          return result;
        }
        public override bool IsInitialized {
          get { return result.IsInitialized; }
        }
        
        protected override sync_settings_type MessageBeingBuilt {
          get { return PrepareBuilder(); }
        }
        
        /// <summary>
        /// Points back at the shared empty instance rather than resetting fields, so the next edit
        /// copies it again.
        /// </summary>
        public override Builder Clear() {
          result = DefaultInstance;
          resultIsReadOnly = true;
          return this;
        }
        /// <summary>
        /// A read-only result can be shared by both builders. A writable one is merged into a fresh
        /// builder, so the two builders never write to the same message.
        /// </summary>
        public override Builder Clone() {
          if (resultIsReadOnly) {
            return new Builder(result);
          } else {
            return new Builder().MergeFrom(result);
          }
        }
        
        public override sync_settings_type DefaultInstanceForType {
          get { return global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.DefaultInstance; }
        }
        
        /// <summary>
        /// Hands out result and flips the flag, so any later setter on this builder copies first
        /// and the returned message stays unchanged.
        /// </summary>
        public override sync_settings_type BuildPartial() {
          if (resultIsReadOnly) {
            return result;
          }
          resultIsReadOnly = true;
          return result.MakeReadOnly();
        }
        
        /// <summary>
        /// Non-matching message types fall through to the base class merge.
        /// </summary>
        public override Builder MergeFrom(pb::IMessageLite other) {
          if (other is sync_settings_type) {
            return MergeFrom((sync_settings_type) other);
          } else {
            base.MergeFrom(other);
            return this;
          }
        }
        
        public override Builder MergeFrom(sync_settings_type other) {
          // A reference check against the empty instance only. A different but empty message still
          // triggers PrepareBuilder and then copies nothing.
          if (other == global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.DefaultInstance) return this;
          PrepareBuilder();
          // Only fields present in other overwrite this builder, and fields absent there keep
          // their current values.
          if (other.HasClock) {
            Clock = other.Clock;
          }
          if (other.HasNdiGenlockSourceName) {
            NdiGenlockSourceName = other.NdiGenlockSourceName;
          }
          if (other.HasNdiGenlockLocked) {
            NdiGenlockLocked = other.NdiGenlockLocked;
          }
          return this;
        }
        
        public override Builder MergeFrom(pb::ICodedInputStream input) {
          return MergeFrom(input, pb::ExtensionRegistry.Empty);
        }
        /// <summary>
        /// Reads tags until the input ends or an end-group tag closes an enclosing group. Known
        /// tags fill result directly, and anything else is handed to ParseUnknownField.
        /// </summary>
        public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          PrepareBuilder();
          uint tag;
          string field_name;
          while (input.ReadTag(out tag, out field_name)) {
            // A zero tag with a field name comes from input that identifies fields by name. The
            // name is mapped to its numeric tag so the same switch handles both forms, and
            // unmatched names are treated as unknown fields.
            if(tag == 0 && field_name != null) {
              int field_ordinal = global::System.Array.BinarySearch(_syncSettingsTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
              if(field_ordinal >= 0)
                tag = _syncSettingsTypeFieldTags[field_ordinal];
              else {
                ParseUnknownField(input, extensionRegistry, tag, field_name);
                continue;
              }
            }
            switch (tag) {
              // A real zero tag is never valid on the wire, so parsing stops with an exception.
              case 0: {
                throw pb::InvalidProtocolBufferException.InvalidTag();
              }
              default: {
                // Returning on an end-group tag lets this builder parse a message nested as a
                // group inside another one.
                if (pb::WireFormat.IsEndGroupTag(tag)) {
                  return this;
                }
                ParseUnknownField(input, extensionRegistry, tag, field_name);
                break;
              }
              case 800: {
                object unknown;
                // hasClock is set only when ReadEnum reports success. Otherwise the previous clock
                // value and presence stay as they were.
                if(input.ReadEnum(ref result.clock_, out unknown)) {
                  result.hasClock = true;
                }
                break;
              }
              case 882: {
                // The presence flag takes ReadString's result, so a failed read leaves the field
                // marked absent.
                result.hasNdiGenlockSourceName = input.ReadString(ref result.ndiGenlockSourceName_);
                break;
              }
              case 960: {
                result.hasNdiGenlockLocked = input.ReadBool(ref result.ndiGenlockLocked_);
                break;
              }
            }
          }
          
          return this;
        }
        
        
        public bool HasClock {
          get { return result.hasClock; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Types.clock_type Clock {
          get { return result.Clock; }
          set { SetClock(value); }
        }
        /// <summary>
        /// No null check is needed because the value is an enum.
        /// </summary>
        public Builder SetClock(global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Types.clock_type value) {
          PrepareBuilder();
          result.hasClock = true;
          result.clock_ = value;
          return this;
        }
        public Builder ClearClock() {
          PrepareBuilder();
          result.hasClock = false;
          // Resets to the enum's zero member, which matches the value of a message that never set
          // clock.
          result.clock_ = global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Types.clock_type.clock_type_legacy_xml;
          return this;
        }
        
        public bool HasNdiGenlockSourceName {
          get { return result.hasNdiGenlockSourceName; }
        }
        public string NdiGenlockSourceName {
          get { return result.NdiGenlockSourceName; }
          set { SetNdiGenlockSourceName(value); }
        }
        public Builder SetNdiGenlockSourceName(string value) {
          // Null is rejected before PrepareBuilder, so a failed call leaves the builder unchanged.
          pb::ThrowHelper.ThrowIfNull(value, "value");
          PrepareBuilder();
          result.hasNdiGenlockSourceName = true;
          result.ndiGenlockSourceName_ = value;
          return this;
        }
        public Builder ClearNdiGenlockSourceName() {
          PrepareBuilder();
          result.hasNdiGenlockSourceName = false;
          // Restores the same initial value the field has in a fresh message, so a cleared field
          // and a never-set one compare the same apart from presence.
          result.ndiGenlockSourceName_ = "";
          return this;
        }
        
        public bool HasNdiGenlockLocked {
          get { return result.hasNdiGenlockLocked; }
        }
        public bool NdiGenlockLocked {
          get { return result.NdiGenlockLocked; }
          set { SetNdiGenlockLocked(value); }
        }
        public Builder SetNdiGenlockLocked(bool value) {
          PrepareBuilder();
          result.hasNdiGenlockLocked = true;
          result.ndiGenlockLocked_ = value;
          return this;
        }
        public Builder ClearNdiGenlockLocked() {
          PrepareBuilder();
          result.hasNdiGenlockLocked = false;
          // As with the other clear methods, the value returns to its initial state and presence
          // is dropped.
          result.ndiGenlockLocked_ = false;
          return this;
        }
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public static partial class Types {
      /// <summary>
      /// The later members are aliases that reuse values 1 to 5, so converting one of those numbers
      /// to text can yield either name. Parsing accepts both.
      /// </summary>
      public enum clock_type {
        @clock_type_legacy_xml = 0,
        @clock_type_internal_video_clock = 1,
        @clock_type_internal_system_clock = 2,
        @clock_type_internal_GPU_clock = 3,
        @clock_type_external_video_clock = 4,
        @clock_type_external_NDI_genlock = 5,
        // The names 031's synchronization panel gives the clocks.
        Internal = clock_type_internal_video_clock,
        Internal_System = clock_type_internal_system_clock,
        Internal_GPU = clock_type_internal_GPU_clock,
        Ext = clock_type_external_video_clock,
        NDI_Genlock = clock_type_external_NDI_genlock,
      }
      
      }
      
      /// <summary>
      /// Reading this field runs SwitcherInputSettings' static initialization the first time this
      /// type is used. The value read is discarded.
      /// </summary>
      static sync_settings_type() {
        object registry = global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor;
      }
    }
    }
  }
  
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class SwitcherLayoutUI {
    internal static readonly object Descriptor;
    /// <summary>
    /// Adds nothing to the registry passed in, so calling it leaves that registry unchanged.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    static SwitcherLayoutUI() {
      Descriptor = null;
    }
  }
  #endregion
  
}
#endregion Designer generated code
