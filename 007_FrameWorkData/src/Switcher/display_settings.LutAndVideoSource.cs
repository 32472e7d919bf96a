/*
 * Holds part of a protocol-buffer-lite message model for switcher display settings: more builder
 * members of display_settings for its window procamp list and its switcher windows sub-message,
 * plus the nested lut_type and video_source_type messages. Each message keeps a value field and a
 * has-flag per field, so only fields that were set or read from input are written, hashed,
 * compared and printed. A built message does not change. Its Builder edits a private copy that
 * PrepareBuilder makes on the first change, and BuildPartial hands that copy out and marks it
 * read-only again. Parsing runs through a fresh Builder's MergeFrom overloads, which turn wire
 * tags, or field names in name-based input, into field assignments.
 */
#pragma warning disable 1591, 0612, 0618
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {
  #region Messages

  public sealed partial class display_settings : pb::GeneratedMessageLite<display_settings, display_settings.Builder> {
    public sealed partial class Builder : pb::GeneratedBuilderLite<display_settings, display_settings.Builder> {

      /// <summary>
      /// Builds the passed builder at call time and appends the resulting message, so later changes
      /// to builderForValue do not reach the list. A null builder throws before anything changes.
      /// </summary>
      public Builder AddWindowProcamps(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.windowProcamps_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends each message of values, in enumeration order, after the entries already in the
      /// list.
      /// </summary>
      public Builder AddRangeWindowProcamps(scg::IEnumerable<global::FrameWork.Data.Switcher.input_settings.Types.procamp_type> values) {
        PrepareBuilder();
        result.windowProcamps_.Add(values);
        return this;
      }
      /// <summary>
      /// Removes every entry from the window procamp list. Unlike the singular fields, there is no
      /// has-flag to reset.
      /// </summary>
      public Builder ClearWindowProcamps() {
        PrepareBuilder();
        result.windowProcamps_.Clear();
        return this;
      }
      /// <summary>
      /// Becomes true once SetSwitcherWindows or MergeSwitcherWindows stores a value, and false
      /// again after ClearSwitcherWindows.
      /// </summary>
      public bool HasSwitcherWindows {
        get { return result.hasSwitcherWindows; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type SwitcherWindows {
        get { return result.SwitcherWindows; }
        set { SetSwitcherWindows(value); }
      }
      /// <summary>
      /// Replaces any current switcher windows message outright, rather than merging field by field
      /// as MergeSwitcherWindows does. A null value throws before the builder changes.
      /// </summary>
      public Builder SetSwitcherWindows(global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasSwitcherWindows = true;
        result.switcherWindows_ = value;
        return this;
      }
      /// <summary>
      /// Builds builderForValue now and stores that message, so edits made to that builder
      /// afterwards are not seen here.
      /// </summary>
      public Builder SetSwitcherWindows(global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasSwitcherWindows = true;
        result.switcherWindows_ = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Combines value into the stored switcher windows message: fields set in value overwrite,
      /// and fields unset in value keep their current contents.
      /// </summary>
      public Builder MergeSwitcherWindows(global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        // A field-by-field merge is done only when a non-default message is already stored. With
        // nothing stored, or only the shared default instance, value is taken as it is.
        if (result.hasSwitcherWindows &&
            result.switcherWindows_ != global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type.DefaultInstance) {
          // Example: the stored message has fields A=1 and B=2 and value sets only B=5, so the
          // builder seeded from the stored message ends with A=1 and B=5. BuildPartial returns it
          // without the completeness check that Build makes.
          result.switcherWindows_ = global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type.CreateBuilder(result.switcherWindows_).MergeFrom(value).BuildPartial();
        } else {
          result.switcherWindows_ = value;
        }
        // Set in both branches so the merged value counts as present for writing and equality.
        result.hasSwitcherWindows = true;
        return this;
      }
      public Builder ClearSwitcherWindows() {
        PrepareBuilder();
        result.hasSwitcherWindows = false;
        // Drops the reference along with the flag, so no stale sub-message stays behind.
        result.switcherWindows_ = null;
        return this;
      }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class lut_type : pb::GeneratedMessageLite<lut_type, lut_type.Builder> {
      /// <summary>
      /// Shared empty instance with no has-flags set. Builders start from it, and MergeFrom treats
      /// it as having nothing to merge.
      /// </summary>
      private static readonly lut_type defaultInstance = new lut_type().MakeReadOnly();
      /// <summary>
      /// Kept in ordinal sort order because MergeFrom looks names up with Array.BinarySearch. The
      /// tag at the same index in _lutTypeFieldTags must stay aligned with each name.
      /// </summary>
      private static readonly string[] _lutTypeFieldNames = new string[] { "file_path", "id", "name" };
      /// <summary>
      /// Each tag is the field number times 8 plus wire type 2 for length-delimited strings: name
      /// 100 gives 802, file_path 101 gives 810 and id 102 gives 818, listed in the order of the
      /// sorted names.
      /// </summary>
      private static readonly uint[] _lutTypeFieldTags = new uint[] { 810, 818, 802 };
      
      public const int NameFieldNumber = 100;
      private bool hasName;
      private string name_ = "";

      public const int FilePathFieldNumber = 101;
      private bool hasFilePath;
      private string filePath_ = "";

      public const int IdFieldNumber = 102;
      private bool hasId;
      /// <summary>
      /// Id returns this default when the field is not set, and ClearId restores it. It is not
      /// written out unless hasId is set.
      /// </summary>
      private string id_ = "00000000-0000-0000-0000-000000000001";
      /// <summary>
      /// -1 marks the size as not yet computed. SerializedSize fills this on first use and returns
      /// the cached value afterwards, which relies on a built message not changing.
      /// </summary>
      private int memoizedSerializedSize = -1;

      /// <summary>
      /// Private, so instances come only from the default instance and from builders.
      /// </summary>
      private lut_type() { }
      
      public static lut_type DefaultInstance {
        get { return defaultInstance; }
      }
      
      public override lut_type DefaultInstanceForType {
        get { return DefaultInstance; }
      }
      
      protected override lut_type ThisMessage {
        get { return this; }
      }
      

      public bool HasName {
        get { return hasName; }
      }
      public string Name {
        get { return name_; }
      }

      public bool HasFilePath {
        get { return hasFilePath; }
      }
      public string FilePath {
        get { return filePath_; }
      }

      public bool HasId {
        get { return hasId; }
      }
      public string Id {
        get { return id_; }
      }
      
      /// <summary>
      /// lut_type has no required field, so every instance counts as complete.
      /// </summary>
      public override bool IsInitialized {
        get {
          return true;
        }
      }
      
      /// <summary>
      /// Writes only fields whose has-flag is set, in field-number order 100, 101, 102. Each index
      /// picks that field's entry from the alphabetically sorted name array, for example 2 for
      /// "name".
      /// </summary>
      public override void WriteTo(pb::ICodedOutputStream output) {
        // Reading SerializedSize here fills memoizedSerializedSize as a side effect.
        int size = SerializedSize;
        string[] field_names = _lutTypeFieldNames;
        if (hasName) {
          output.WriteString(100, field_names[2], Name);
        }
        if (hasFilePath) {
          output.WriteString(101, field_names[0], FilePath);
        }
        if (hasId) {
          output.WriteString(102, field_names[1], Id);
        }
      }
      
      public override int SerializedSize {
        get {
          // Returns at once once a size is cached. A size of 0, for an instance with no fields
          // set, is cached too, since only -1 means unknown.
          int size = memoizedSerializedSize;
          if (size != -1) return size;
          
          size = 0;
          // Each string costs tag, length prefix and UTF-8 bytes. Example: Name "ab" takes 2 bytes
          // for tag 802 as a varint, 1 length byte and 2 data bytes, so 5.
          if (hasName) {
            size += pb::CodedOutputStream.ComputeStringSize(100, Name);
          }
          if (hasFilePath) {
            size += pb::CodedOutputStream.ComputeStringSize(101, FilePath);
          }
          if (hasId) {
            size += pb::CodedOutputStream.ComputeStringSize(102, Id);
          }
          memoizedSerializedSize = size;
          return size;
        }
      }
      
      /// <summary>
      /// Starts from the type's hash and XORs in each set field, so an unset field adds nothing, in
      /// line with Equals, which ignores the values of unset fields.
      /// </summary>
      public override int GetHashCode() {
        int hash = GetType().GetHashCode();
        if (hasName) hash ^= name_.GetHashCode();
        if (hasFilePath) hash ^= filePath_.GetHashCode();
        if (hasId) hash ^= id_.GetHashCode();
        return hash;
      }
      
      public override bool Equals(object obj) {
        lut_type other = obj as lut_type;
        if (other == null) return false;
        // Presence must match first, and values are compared only when both have the field. Two
        // instances that differ only in the value behind an unset field are therefore equal.
        if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
        if (hasFilePath != other.hasFilePath || (hasFilePath && !filePath_.Equals(other.filePath_))) return false;
        if (hasId != other.hasId || (hasId && !id_.Equals(other.id_))) return false;
        return true;
      }


      public override void PrintTo(global::System.IO.TextWriter writer) {
        PrintField("name", hasName, name_, writer);
        PrintField("file_path", hasFilePath, filePath_, writer);
        PrintField("id", hasId, id_, writer);
      }

      
      /// <summary>
      /// Each ParseFrom overload starts from a fresh builder, merges the input and returns
      /// BuildParsed's message. With empty input every has-flag stays false.
      /// </summary>
      public static lut_type ParseFrom(pb::ByteString data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static lut_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }
      public static lut_type ParseFrom(byte[] data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static lut_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }
      public static lut_type ParseFrom(global::System.IO.Stream input) {
        return CreateBuilder().MergeFrom(input).BuildParsed();
      }
      public static lut_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
      }
      /// <summary>
      /// Expects a length prefix before the message bytes, so several messages can follow one
      /// another in one stream.
      /// </summary>
      public static lut_type ParseDelimitedFrom(global::System.IO.Stream input) {
        return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
      }
      public static lut_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
      }
      public static lut_type ParseFrom(pb::ICodedInputStream input) {
        return CreateBuilder().MergeFrom(input).BuildParsed();
      }
      public static lut_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
      }
      /// <summary>
      /// Has nothing to freeze in lut_type, which holds only strings. It returns the same instance
      /// so it can be chained in the default-instance initializer and in BuildPartial.
      /// </summary>
      private lut_type MakeReadOnly() {
        
        return this;
      }
      
      public static Builder CreateBuilder() { return new Builder(); }
      public override Builder ToBuilder() { return CreateBuilder(this); }
      public override Builder CreateBuilderForType() { return new Builder(); }
      /// <summary>
      /// The new builder shares prototype read-only. The first edit copies it, so prototype itself
      /// is never changed.
      /// </summary>
      public static Builder CreateBuilder(lut_type prototype) {
        return new Builder(prototype);
      }
      
      static lut_type() {
        // Reading the Descriptor property makes SwitcherDisplaySettings' static initialization run
        // before lut_type is used. The comparison's result is discarded.
        object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettings.Descriptor, null);
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class Builder : pb::GeneratedBuilderLite<lut_type, Builder> {
        /// <summary>
        /// True while result is shared (the default instance, a prototype or an already-built
        /// message). Any edit must first copy it through PrepareBuilder.
        /// </summary>
        private bool resultIsReadOnly;
        private lut_type result;
            
        protected override Builder ThisBuilder {
          get { return this; }
        }
        
        /// <summary>
        /// Starts on the shared default instance without allocating. A copy is made only when a
        /// field is first set.
        /// </summary>
        public Builder() {
          result = DefaultInstance;
          resultIsReadOnly = true;
        }
        internal Builder(lut_type cloneFrom) {
          result = cloneFrom;
          resultIsReadOnly = true;
        }
        
        /// <summary>
        /// Copy-on-write step: when result is shared, makes a new lut_type, marks it writable and
        /// copies the old fields into it with MergeFrom. When the old result is the default
        /// instance, MergeFrom returns early and the copy stays empty.
        /// </summary>
        private lut_type PrepareBuilder() {
          if (resultIsReadOnly) {
            lut_type original = result;
            result = new lut_type();
            // Must be cleared before the MergeFrom call below, because that call runs
            // PrepareBuilder again and would otherwise recurse without end.
            resultIsReadOnly = false;
            MergeFrom(original);
          }
          return result;
        }
        
        public override bool IsInitialized {
          get { return result.IsInitialized; }
        }
        
        protected override lut_type MessageBeingBuilt {
          get { return PrepareBuilder(); }
        }
        
        /// <summary>
        /// Drops all edits by pointing back at the shared default instance instead of resetting
        /// fields one by one. The next edit copies again.
        /// </summary>
        public override Builder Clear() {
          result = DefaultInstance;
          resultIsReadOnly = true;
          return this;
        }

        /// <summary>
        /// A read-only result is shared by both builders, since either one copies it before
        /// editing. A writable result is copied into a new builder, so edits to one builder never
        /// show in the other.
        /// </summary>
        public override Builder Clone() {
          if (resultIsReadOnly) {
            return new Builder(result);
          } else {
            return new Builder().MergeFrom(result);
          }
        }
        
        public override lut_type DefaultInstanceForType {
          get { return global::FrameWork.Data.Switcher.display_settings.Types.lut_type.DefaultInstance; }
        }
        
        /// <summary>
        /// Hands out the current result and marks it read-only, so a later edit on this builder
        /// copies first and the returned message is left unchanged. Calling it twice without edits
        /// in between returns the same instance.
        /// </summary>
        public override lut_type BuildPartial() {
          if (resultIsReadOnly) {
            return result;
          }
          resultIsReadOnly = true;
          return result.MakeReadOnly();
        }

        /// <summary>
        /// Merges field by field when other is a lut_type. Any other message type goes to the base
        /// class's generic merge.
        /// </summary>
        public override Builder MergeFrom(pb::IMessageLite other) {
          if (other is lut_type) {
            return MergeFrom((lut_type) other);
          } else {
            base.MergeFrom(other);
            return this;
          }
        }
        
        /// <summary>
        /// Fields set in other overwrite this builder's values through the setters, and fields
        /// unset in other are left alone. Example: the builder has Name "a" and Id "x" and other
        /// sets only Name "b", so the builder ends with Name "b" and Id "x".
        /// </summary>
        public override Builder MergeFrom(lut_type other) {
          // Merging the default instance would change nothing, so it returns without calling
          // PrepareBuilder and without making a copy.
          if (other == global::FrameWork.Data.Switcher.display_settings.Types.lut_type.DefaultInstance) return this;
          PrepareBuilder();
          if (other.HasName) {
            Name = other.Name;
          }
          if (other.HasFilePath) {
            FilePath = other.FilePath;
          }
          if (other.HasId) {
            Id = other.Id;
          }
          return this;
        }
         
        public override Builder MergeFrom(pb::ICodedInputStream input) {
          return MergeFrom(input, pb::ExtensionRegistry.Empty);
        }
        
        /// <summary>
        /// Reads tags until the input ends or an end-group tag appears, storing each known field
        /// and passing the rest to ParseUnknownField. A field seen twice keeps the last value read.
        /// </summary>
        public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          PrepareBuilder();
          uint tag;
          string field_name;
          while (input.ReadTag(out tag, out field_name)) {
            // A zero tag with a field name comes from name-based input, so the name is looked up
            // to find its tag. Example: "id" is found at index 1, giving tag 818, which then falls
            // into case 818.
            if(tag == 0 && field_name != null) {
              int field_ordinal = global::System.Array.BinarySearch(_lutTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
              if(field_ordinal >= 0)
                tag = _lutTypeFieldTags[field_ordinal];
              else {
                // An unknown name is handed to ParseUnknownField, and the loop moves on to the
                // next field.
                ParseUnknownField(input, extensionRegistry, tag, field_name);
                continue;
              }
            }
            switch (tag) {
              // A zero tag with no name is not a valid field, so parsing stops with
              // InvalidProtocolBufferException.
              case 0: {
                throw pb::InvalidProtocolBufferException.InvalidTag();
              }
              default: {
                // An end-group tag ends this message when it is nested as a group, returning
                // control to whoever reads the outer message.
                if (pb::WireFormat.IsEndGroupTag(tag)) {
                  return this;
                }
                ParseUnknownField(input, extensionRegistry, tag, field_name);
                break;
              }
              case 802: {
                // ReadString fills the field by reference, and its return value sets the has-flag.
                result.hasName = input.ReadString(ref result.name_);
                break;
              }
              case 810: {
                result.hasFilePath = input.ReadString(ref result.filePath_);
                break;
              }
              case 818: {
                result.hasId = input.ReadString(ref result.id_);
                break;
              }
            }
          }
          
          return this;
        }
        
        
        public bool HasName {
          get { return result.hasName; }
        }
        public string Name {
          get { return result.Name; }
          set { SetName(value); }
        }
        /// <summary>
        /// A null value is rejected by ThrowIfNull before PrepareBuilder runs, so the builder is
        /// neither copied nor changed.
        /// </summary>
        public Builder SetName(string value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          PrepareBuilder();
          result.hasName = true;
          result.name_ = value;
          return this;
        }
        public Builder ClearName() {
          PrepareBuilder();
          result.hasName = false;
          // Resets to the field's initializer value, so Name reads the same as on a fresh
          // instance.
          result.name_ = "";
          return this;
        }
        
        public bool HasFilePath {
          get { return result.hasFilePath; }
        }
        public string FilePath {
          get { return result.FilePath; }
          set { SetFilePath(value); }
        }
        public Builder SetFilePath(string value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          PrepareBuilder();
          result.hasFilePath = true;
          result.filePath_ = value;
          return this;
        }
        public Builder ClearFilePath() {
          PrepareBuilder();
          result.hasFilePath = false;
          result.filePath_ = "";
          return this;
        }
        
        public bool HasId {
          get { return result.hasId; }
        }
        public string Id {
          get { return result.Id; }
          set { SetId(value); }
        }
        public Builder SetId(string value) {
          pb::ThrowHelper.ThrowIfNull(value, "value");
          PrepareBuilder();
          result.hasId = true;
          result.id_ = value;
          return this;
        }
        public Builder ClearId() {
          PrepareBuilder();
          result.hasId = false;
          // Restores the same default string as the id_ initializer, not an empty string, so Id
          // after ClearId matches a fresh instance. The two literals have to stay equal.
          result.id_ = "00000000-0000-0000-0000-000000000001";
          return this;
        }
      }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class video_source_type : pb::GeneratedMessageLite<video_source_type, video_source_type.Builder> {
      /// <summary>
      /// Shared empty instance that builders start from and that MergeFrom skips.
      /// </summary>
      private static readonly video_source_type defaultInstance = new video_source_type().MakeReadOnly();
      /// <summary>
      /// Sorted ordinally for lookup by name. The tag at each index in _videoSourceTypeFieldTags
      /// belongs to the name at the same index.
      /// </summary>
      private static readonly string[] _videoSourceTypeFieldNames = new string[] { "audio_row_number", "audio_type", "enabled", "rect", "video_row_number", "video_type", "window_procamp_number", "window_settings" };
      /// <summary>
      /// Each tag is the field number times 8 plus the wire type. Varint 0 covers bool, enum and
      /// int32 fields, for example enabled 100 gives 800 and window_procamp_number 270 gives 2160.
      /// Length-delimited 2 covers sub-messages, for example rect 250 gives 2002 and
      /// window_settings 260 gives 2082.
      /// </summary>
      private static readonly uint[] _videoSourceTypeFieldTags = new uint[] { 1688, 1680, 800, 2002, 1608, 1600, 2160, 2082 };
      
      public const int EnabledFieldNumber = 100;
      private bool hasEnabled;
      /// <summary>
      /// Enabled reads true when the field was never set. That default is not written out, since
      /// hasEnabled stays false.
      /// </summary>
      private bool enabled_ = true;

      public const int VideoTypeFieldNumber = 200;
      private bool hasVideoType;
      /// <summary>
      /// Holds the enum's zero value until set.
      /// </summary>
      private global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum videoType_;
      public const int VideoRowNumberFieldNumber = 201;
      private bool hasVideoRowNumber;
      private int videoRowNumber_;

      public const int AudioTypeFieldNumber = 210;
      private bool hasAudioType;
      private global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum audioType_;
      public const int AudioRowNumberFieldNumber = 211;
      private bool hasAudioRowNumber;
      private int audioRowNumber_;

      public const int RectFieldNumber = 250;
      private bool hasRect;
      /// <summary>
      /// Null until set. The Rect getter substitutes the region_type default instance, so callers
      /// never get null.
      /// </summary>
      private global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type rect_;

      public const int WindowSettingsFieldNumber = 260;
      private bool hasWindowSettings;
      private global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type windowSettings_;

      public const int WindowProcampNumberFieldNumber = 270;
      private bool hasWindowProcampNumber;
      /// <summary>
      /// WindowProcampNumber returns -1, not 0, when the field was never set.
      /// </summary>
      private int windowProcampNumber_ = -1;
      private int memoizedSerializedSize = -1;

      private video_source_type() { }
      
      public static video_source_type DefaultInstance {
        get { return defaultInstance; }
      }
      
      public override video_source_type DefaultInstanceForType {
        get { return DefaultInstance; }
      }
      
      protected override video_source_type ThisMessage {
        get { return this; }
      }
      

      public bool HasEnabled {
        get { return hasEnabled; }
      }
      public bool Enabled {
        get { return enabled_; }
      }

      public bool HasVideoType {
        get { return hasVideoType; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum VideoType {
        get { return videoType_; }
      }

      public bool HasVideoRowNumber {
        get { return hasVideoRowNumber; }
      }
      public int VideoRowNumber {
        get { return videoRowNumber_; }
      }

      public bool HasAudioType {
        get { return hasAudioType; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum AudioType {
        get { return audioType_; }
      }

      public bool HasAudioRowNumber {
        get { return hasAudioRowNumber; }
      }
      public int AudioRowNumber {
        get { return audioRowNumber_; }
      }

      public bool HasRect {
        get { return hasRect; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type Rect {
        get { return rect_ ?? global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.DefaultInstance; }
      }

      public bool HasWindowSettings {
        get { return hasWindowSettings; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type WindowSettings {
        get { return windowSettings_ ?? global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.DefaultInstance; }
      }

      public bool HasWindowProcampNumber {
        get { return hasWindowProcampNumber; }
      }
      public int WindowProcampNumber {
        get { return windowProcampNumber_; }
      }
      
      public override bool IsInitialized {
        get {
          return true;
        }
      }
      
      /// <summary>
      /// Writes set fields in ascending field-number order. Each index into the sorted name array
      /// picks that field's name, for example 2 for "enabled" and 7 for "window_settings".
      /// </summary>
      public override void WriteTo(pb::ICodedOutputStream output) {
        int size = SerializedSize;
        string[] field_names = _videoSourceTypeFieldNames;
        if (hasEnabled) {
          output.WriteBool(100, field_names[2], Enabled);
        }
        if (hasVideoType) {
          // An enum is passed both as its int value and as the enum itself.
          output.WriteEnum(200, field_names[5], (int) VideoType, VideoType);
        }
        if (hasVideoRowNumber) {
          output.WriteInt32(201, field_names[4], VideoRowNumber);
        }
        if (hasAudioType) {
          output.WriteEnum(210, field_names[1], (int) AudioType, AudioType);
        }
        if (hasAudioRowNumber) {
          output.WriteInt32(211, field_names[0], AudioRowNumber);
        }
        if (hasRect) {
          output.WriteMessage(250, field_names[3], Rect);
        }
        if (hasWindowSettings) {
          output.WriteMessage(260, field_names[7], WindowSettings);
        }
        if (hasWindowProcampNumber) {
          output.WriteInt32(270, field_names[6], WindowProcampNumber);
        }
      }
      
      /// <summary>
      /// Uses the same caching as lut_type, where -1 means not computed. Example: with only Enabled
      /// set, the size is 2 bytes for tag 800 as a varint plus 1 byte for the bool, so 3.
      /// </summary>
      public override int SerializedSize {
        get {
          int size = memoizedSerializedSize;
          if (size != -1) return size;
          
          size = 0;
          if (hasEnabled) {
            size += pb::CodedOutputStream.ComputeBoolSize(100, Enabled);
          }
          if (hasVideoType) {
            size += pb::CodedOutputStream.ComputeEnumSize(200, (int) VideoType);
          }
          if (hasVideoRowNumber) {
            size += pb::CodedOutputStream.ComputeInt32Size(201, VideoRowNumber);
          }
          if (hasAudioType) {
            size += pb::CodedOutputStream.ComputeEnumSize(210, (int) AudioType);
          }
          if (hasAudioRowNumber) {
            size += pb::CodedOutputStream.ComputeInt32Size(211, AudioRowNumber);
          }
          if (hasRect) {
            // ComputeMessageSize counts the tag, a length prefix and the sub-message's own
            // serialized size.
            size += pb::CodedOutputStream.ComputeMessageSize(250, Rect);
          }
          if (hasWindowSettings) {
            size += pb::CodedOutputStream.ComputeMessageSize(260, WindowSettings);
          }
          if (hasWindowProcampNumber) {
            size += pb::CodedOutputStream.ComputeInt32Size(270, WindowProcampNumber);
          }
          memoizedSerializedSize = size;
          return size;
        }
      }
      
      public override int GetHashCode() {
        int hash = GetType().GetHashCode();
        if (hasEnabled) hash ^= enabled_.GetHashCode();
        if (hasVideoType) hash ^= videoType_.GetHashCode();
        if (hasVideoRowNumber) hash ^= videoRowNumber_.GetHashCode();
        if (hasAudioType) hash ^= audioType_.GetHashCode();
        if (hasAudioRowNumber) hash ^= audioRowNumber_.GetHashCode();
        // rect_ is hashed only when hasRect is set, and its own GetHashCode covers its fields.
        if (hasRect) hash ^= rect_.GetHashCode();
        if (hasWindowSettings) hash ^= windowSettings_.GetHashCode();
        if (hasWindowProcampNumber) hash ^= windowProcampNumber_.GetHashCode();
        return hash;
      }
      
      public override bool Equals(object obj) {
        video_source_type other = obj as video_source_type;
        if (other == null) return false;
        if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
        if (hasVideoType != other.hasVideoType || (hasVideoType && !videoType_.Equals(other.videoType_))) return false;
        if (hasVideoRowNumber != other.hasVideoRowNumber || (hasVideoRowNumber && !videoRowNumber_.Equals(other.videoRowNumber_))) return false;
        if (hasAudioType != other.hasAudioType || (hasAudioType && !audioType_.Equals(other.audioType_))) return false;
        if (hasAudioRowNumber != other.hasAudioRowNumber || (hasAudioRowNumber && !audioRowNumber_.Equals(other.audioRowNumber_))) return false;
        // Sub-messages compare with their own Equals, so two separately built rects with the same
        // set fields count as equal.
        if (hasRect != other.hasRect || (hasRect && !rect_.Equals(other.rect_))) return false;
        if (hasWindowSettings != other.hasWindowSettings || (hasWindowSettings && !windowSettings_.Equals(other.windowSettings_))) return false;
        if (hasWindowProcampNumber != other.hasWindowProcampNumber || (hasWindowProcampNumber && !windowProcampNumber_.Equals(other.windowProcampNumber_))) return false;
        return true;
      }


      public override void PrintTo(global::System.IO.TextWriter writer) {
        PrintField("enabled", hasEnabled, enabled_, writer);
        PrintField("video_type", hasVideoType, videoType_, writer);
        PrintField("video_row_number", hasVideoRowNumber, videoRowNumber_, writer);
        PrintField("audio_type", hasAudioType, audioType_, writer);
        PrintField("audio_row_number", hasAudioRowNumber, audioRowNumber_, writer);
        PrintField("rect", hasRect, rect_, writer);
        PrintField("window_settings", hasWindowSettings, windowSettings_, writer);
        PrintField("window_procamp_number", hasWindowProcampNumber, windowProcampNumber_, writer);
      }

      
      /// <summary>
      /// Each overload starts a fresh builder, merges the input and returns BuildParsed's message.
      /// The registry overloads pass the ExtensionRegistry on to the merge.
      /// </summary>
      public static video_source_type ParseFrom(pb::ByteString data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static video_source_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }
      public static video_source_type ParseFrom(byte[] data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static video_source_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }
    }
    }
    
  }
  #endregion
  
}

#endregion Designer generated code
