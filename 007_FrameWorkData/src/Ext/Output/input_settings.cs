/*
 * Models one protocol buffer message of input settings. It holds a list of video entries, a list
 * of audio entries and one optional genlock entry, and each entry is a nested message with its own
 * builder. Every message is read-only once built. Its Builder shares the current instance until
 * the first write, then PrepareBuilder copies it into a fresh, writable one, and BuildPartial
 * freezes that copy and hands it out. ParseFrom creates a builder, runs MergeFrom's tag loop over
 * the input and builds the result. WriteTo emits only fields whose has-flag is set or whose list
 * is non-empty. The field-name arrays are kept in sorted order so a field name can be
 * binary-searched and mapped to its wire tag.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;

namespace FrameWork.Data.Ext.Output {
  /// <summary>
  /// The top-level message. The constructor is private, so instances come only from
  /// DefaultInstance, the static ParseFrom helpers or a Builder. The DebuggerNonUserCode attribute
  /// makes debuggers step over this code.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class input_settings : Google.ProtocolBuffers.GeneratedMessageLite<input_settings, input_settings.Builder> {
    private input_settings() { }
    /// <summary>
    /// A shared empty instance with its lists already frozen. Builder() and Clear() point at it
    /// without copying, and MergeFrom compares against it by reference to skip work.
    /// </summary>
    private static readonly input_settings defaultInstance = new input_settings().MakeReadOnly();
    /// <summary>
    /// Must stay in ordinal sorted order, because MergeFrom looks names up with Array.BinarySearch.
    /// WriteTo also indexes into it, so field_names[2] is "video_outputs" only while this order
    /// holds.
    /// </summary>
    private static readonly string[] _inputSettingsFieldNames = new string[] { "audio_outputs", "genlock_type", "video_outputs" };
    /// <summary>
    /// Parallel to the name array: each tag is (field number &lt;&lt; 3) | wire type. For example,
    /// video_outputs is 100 &lt;&lt; 3 | 2 = 802, audio_outputs is 110 &lt;&lt; 3 | 2 = 882 and
    /// genlock_type is 120 &lt;&lt; 3 | 2 = 962, where 2 marks a length-delimited embedded message.
    /// </summary>
    private static readonly uint[] _inputSettingsFieldTags = new uint[] { 882, 962, 802 };
    
    public static input_settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override input_settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    /// <summary>
    /// Lets the shared base-class code hand back this concrete type instead of the generic base.
    /// </summary>
    protected override input_settings ThisMessage {
      get { return this; }
    }

    #region input_settings

    /// <summary>
    /// The schema field number, not the wire tag. Tag 802 is derived from it by shifting left three
    /// bits and adding the wire type.
    /// </summary>
    public const int VideoOutputsFieldNumber = 100;
    /// <summary>
    /// Holds every parsed or added video entry in insertion order. MakeReadOnly freezes this list,
    /// so on a built message it can no longer change.
    /// </summary>
    private Google.ProtocolBuffers.Collections.PopsicleList<global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type> videoOutputs_ = new Google.ProtocolBuffers.Collections.PopsicleList<global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type>();
    /// <summary>
    /// Returns the internal list itself, not a copy. On a built message the list is frozen, so
    /// callers read it but cannot edit the message through it.
    /// </summary>
    public scg::IList<global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type> VideoOutputsList {
      get { return videoOutputs_; }
    }
    public int VideoOutputsCount {
      get { return videoOutputs_.Count; }
    }
    /// <summary>
    /// Plain list indexing, so an index outside 0..VideoOutputsCount-1 throws the list's
    /// out-of-range exception.
    /// </summary>
    public global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type GetVideoOutputs(int index) {
      return videoOutputs_[index];
    }
    public const int AudioOutputsFieldNumber = 110;
    private Google.ProtocolBuffers.Collections.PopsicleList<global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type> audioOutputs_ = new Google.ProtocolBuffers.Collections.PopsicleList<global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type>();
    public scg::IList<global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type> AudioOutputsList {
      get { return audioOutputs_; }
    }
    public int AudioOutputsCount {
      get { return audioOutputs_.Count; }
    }
    public global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type GetAudioOutputs(int index) {
      return audioOutputs_[index];
    }
    public const int GenlockTypeFieldNumber = 120;
    /// <summary>
    /// Presence is tracked apart from the value. genlockType_ stays null until a builder sets it,
    /// and HasGenlockType is how callers tell "unset" from "set to an empty entry".
    /// </summary>
    private bool hasGenlockType;
    private global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type genlockType_;
    public bool HasGenlockType {
      get { return hasGenlockType; }
    }
    public global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type GenlockType {
      // Never returns null. An unset field reads as the shared empty genlock_input_type, so check
      // HasGenlockType when absence matters.
      get { return genlockType_ ?? global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.DefaultInstance; }
    }
    #endregion
    
    /// <summary>
    /// No field of this message is required, so the check is always true and BuildParsed cannot
    /// reject input for missing fields.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    /// <summary>
    /// Emits fields in ascending field-number order (100, 110, 120). The second argument names each
    /// field by indexing the sorted name array, for streams that write names as well as numbers.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int _aSerialized = SerializedSize;
      string[] field_names = _inputSettingsFieldNames;
      if (videoOutputs_.Count > 0) {
        // WriteMessageArray writes each entry as its own tag-802 record with a length prefix, so
        // an empty list writes nothing at all.
        output.WriteMessageArray(100, field_names[2], videoOutputs_);
      }
      if (audioOutputs_.Count > 0) {
        // field_names[0] is "audio_outputs" under the sorted order.
        output.WriteMessageArray(110, field_names[0], audioOutputs_);
      }
      if (hasGenlockType) {
        // Only written when the has-flag is set, so a cleared genlock entry leaves no bytes on the
        // wire.
        output.WriteMessage(120, field_names[1], GenlockType);
      }
    }
    
    /// <summary>
    /// -1 marks "not yet computed". Any real size is zero or more, and an empty message has size 0.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        // Returns the cached value after the first call. This relies on a built message not
        // changing afterwards.
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type element in VideoOutputsList) {
          // ComputeMessageSize counts the two-byte tag (802 needs two varint bytes because it is
          // at least 128), the length varint and the entry's own size.
          size += pb::CodedOutputStream.ComputeMessageSize(100, element);
        }
        foreach (global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type element in AudioOutputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(110, element);
        }
        if (hasGenlockType) {
          // Computed through the GenlockType getter, so it never touches a null reference when the
          // flag is set.
          size += pb::CodedOutputStream.ComputeMessageSize(120, GenlockType);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// Seeds with the type's hash and XORs in each present value. XOR ignores element order while
    /// Equals compares position by position; equal messages still always get equal hashes.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach (global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type element in VideoOutputsList) {
        hash ^= element.GetHashCode();
      }
      foreach (global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type element in AudioOutputsList) {
        hash ^= element.GetHashCode();
      }
      // Uses genlockType_ directly. Every setter path rejects null and sets the flag together with
      // the value, so a set flag means the field is non-null.
      if (hasGenlockType) hash ^= genlockType_.GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Compares lists element by element in order and the optional entry by flag and value. Two
    /// messages that differ only in unset fields' leftover values still count as equal.
    /// </summary>
    public override bool Equals(object obj) {
      input_settings other = obj as input_settings;
      if (other == null) return false;
      // Checking the counts first lets the index loop below read other's list without going out of
      // range.
      if (videoOutputs_.Count != other.videoOutputs_.Count) return false;
      for (int ix = 0; ix < videoOutputs_.Count; ix++) {
        if (!videoOutputs_[ix].Equals(other.videoOutputs_[ix])) return false;
      }
      if (audioOutputs_.Count != other.audioOutputs_.Count) return false;
      for (int ix = 0; ix < audioOutputs_.Count; ix++) {
        if (!audioOutputs_[ix].Equals(other.audioOutputs_[ix])) return false;
      }
      // Unequal when only one side has the genlock entry. When both have it, the nested message's
      // own Equals decides.
      if (hasGenlockType != other.hasGenlockType || (hasGenlockType && !genlockType_.Equals(other.genlockType_))) return false;
      return true;
    }
    
    /// <summary>
    /// Writes a readable text form. Lists print every element, and the genlock entry prints only
    /// when its flag is set.
    /// </summary>
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("video_outputs", videoOutputs_, writer);
      PrintField("audio_outputs", audioOutputs_, writer);
      PrintField("genlock_type", hasGenlockType, genlockType_, writer);
    }
    #region MessageLite methods
    /// <summary>
    /// Each ParseFrom overload follows the same path: a fresh builder, MergeFrom over the input,
    /// then BuildParsed to freeze and return the result. An extension registry, when given, is
    /// passed down to the parse loop.
    /// </summary>
    public static input_settings ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static input_settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static input_settings ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static input_settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static input_settings ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static input_settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// Reads a varint length prefix first and parses only that many bytes. This lets several
    /// messages sit one after another in one stream.
    /// </summary>
    public static input_settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }
    public static input_settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }
    public static input_settings ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static input_settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    #endregion
    
    /// <summary>
    /// Freezes both lists in place and returns the same instance. BuildPartial calls it so a
    /// handed-out message cannot change afterwards.
    /// </summary>
    private input_settings MakeReadOnly() {
      videoOutputs_.MakeReadOnly();
      audioOutputs_.MakeReadOnly();
      return this;
    }
    
    /// <summary>
    /// CreateBuilder() starts from the shared empty instance. CreateBuilder(prototype) starts from
    /// prototype without copying it until the first write.
    /// </summary>
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(input_settings prototype) {
      return new Builder(prototype);
    }
    
    /// <summary>
    /// Touching ExtOutput.Descriptor makes ExtOutput's static initializer run before this type is
    /// first used. The comparison's result is discarded.
    /// </summary>
    static input_settings() {
      object.ReferenceEquals(ExtOutput.Descriptor, null);
    }
    
    /// <summary>
    /// A copy-on-write builder: `result` may be shared with a built message or the default instance
    /// until PrepareBuilder makes a private, writable copy.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<input_settings, Builder> {
      /// <summary>
      /// True while `result` must not be modified, because it is the shared default, a prototype or
      /// an already built message.
      /// </summary>
      private bool resultIsReadOnly;
      private input_settings result;
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Shares cloneFrom as is. Marking it read-only makes the first write copy it, so the
      /// prototype itself is never changed.
      /// </summary>
      internal Builder(input_settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Called before every write. For example, with `result` as a built message holding two video
      /// entries, it makes a new instance, clears the read-only flag and merges the two entries in.
      /// Later writes then touch only the copy.
      /// </summary>
      private input_settings PrepareBuilder() {
        if (resultIsReadOnly) {
          input_settings original = result;
          result = new input_settings();
          // Cleared before merging, because MergeFrom calls PrepareBuilder itself. Leaving the
          // flag set would make that call copy again and recurse.
          resultIsReadOnly = false;
          // For a fresh builder, original is the default instance, and MergeFrom returns at once,
          // leaving an empty message.
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      /// <summary>
      /// The base builder's generic helpers reach the message through this property, so they also
      /// trigger the copy before writing.
      /// </summary>
      protected override input_settings MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Drops all edits by pointing back at the shared empty instance; no data is cleared in
      /// place.
      /// </summary>
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A read-only result can be shared between both builders, because each copies before
      /// writing. A writable result is merged into a new builder, so the clone never shares mutable
      /// lists.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override input_settings DefaultInstanceForType {
        get { return global::FrameWork.Data.Ext.Output.input_settings.DefaultInstance; }
      }
      
      /// <summary>
      /// Freezes and returns the builder's own instance instead of copying it. The builder is
      /// read-only again afterwards, so any further edit copies first and leaves the returned
      /// message untouched.
      /// </summary>
      public override input_settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      /// <summary>
      /// Routes same-type messages to the typed merge. Other message types fall through to the base
      /// builder's handling.
      /// </summary>
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is input_settings) {
          return MergeFrom((input_settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      /// <summary>
      /// Lists are appended, not replaced, and the genlock entry is merged field by field. For
      /// example, merging a message with one video entry into a builder holding two leaves three.
      /// </summary>
      public override Builder MergeFrom(input_settings other) {
        // A reference check: the empty default has nothing to merge, and returning early also
        // avoids a needless PrepareBuilder copy.
        if (other == global::FrameWork.Data.Ext.Output.input_settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.videoOutputs_.Count != 0) {
          // Adds every element of the other list at the end. Elements are messages that cannot
          // change once built, so sharing them is harmless.
          result.videoOutputs_.Add(other.videoOutputs_);
        }
        if (other.audioOutputs_.Count != 0) {
          result.audioOutputs_.Add(other.audioOutputs_);
        }
        if (other.HasGenlockType) {
          // Uses MergeGenlockType instead of a plain set, so fields present only in this builder's
          // current entry survive.
          MergeGenlockType(other.GenlockType);
        }
        return this;
      }
      
      /// <summary>
      /// Without a registry, parsing uses the empty one.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Reads tag after tag until the input ends, appending repeated entries and merging embedded
      /// ones. It returns early only on an end-group tag, so it can also parse a message nested
      /// inside a group.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag = 0;
        string field_name = null;
        // ReadTag returns false at the end of input. field_name is filled only by inputs that
        // carry field names.
        while (input.ReadTag(out tag, out field_name)) {
          // A zero tag with a name means the input identified the field by name. The sorted name
          // array maps it back to a numeric tag, for example "genlock_type" at index 1 becomes
          // 962.
          if (tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_inputSettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if (field_ordinal >= 0) {
              tag = _inputSettingsFieldTags[field_ordinal];
            } else {
              // A name not in the schema is handed to ParseUnknownField and skipped without
              // reaching the switch.
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch (tag) {
            // Tag 0 never belongs to a valid field, so without a name it is malformed input and
            // parsing stops with an exception.
            case 0: {
              throw pb::InvalidProtocolBufferException.InvalidTag();
            }
            default: {
              // An end-group tag closes an enclosing group; returning here hands control back to
              // the caller that opened it.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              // Any other tag outside this schema is passed to ParseUnknownField, which lets newer
              // writers add fields without breaking this reader.
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
            case 802: {
              // Appends the parsed entries to the existing list. Several tag-802 records in a row
              // therefore accumulate instead of overwriting each other.
              input.ReadMessageArray(tag, field_name, result.videoOutputs_, global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 882: {
              input.ReadMessageArray(tag, field_name, result.audioOutputs_, global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 962: {
              // An embedded message that appears more than once must merge with the earlier
              // occurrence. The sub-builder is therefore seeded with the current entry before
              // reading.
              global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.Builder subBuilder = global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.CreateBuilder();
              if (result.hasGenlockType) {
                subBuilder.MergeFrom(GenlockType);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              // Goes through SetGenlockType, which sets the has-flag along with the value.
              GenlockType = subBuilder.BuildPartial();
              break;
            }
          }
        }
        return this;
      }
      
      #region input_settings
      /// <summary>
      /// Returns the writable list after forcing a private copy. Edits through it change this
      /// builder's message directly until the next BuildPartial freezes it.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type> VideoOutputsList { 
        get { return PrepareBuilder().videoOutputs_; }
      }
      public int VideoOutputsCount {
        // Reads go to `result` without PrepareBuilder, so counting or reading never triggers a
        // copy.
        get { return result.VideoOutputsCount; }
      }
      public global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type GetVideoOutputs(int index) {
        return result.GetVideoOutputs(index);
      }
      /// <summary>
      /// Replaces the entry at index. A null value throws before anything is copied, and an index
      /// outside the current list throws from the list.
      /// </summary>
      public Builder SetVideoOutputs(int index, global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.videoOutputs_[index] = value;
        return this;
      }
      /// <summary>
      /// Builds the sub-builder first, so the list stores an immutable entry, and later edits to
      /// builderForValue do not reach this list.
      /// </summary>
      public Builder SetVideoOutputs(int index, global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.videoOutputs_[index] = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Appends at the end; a null value is rejected before the copy.
      /// </summary>
      public Builder AddVideoOutputs(global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.videoOutputs_.Add(value);
        return this;
      }
      public Builder AddVideoOutputs(global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.videoOutputs_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends every element of values in order, after the copy.
      /// </summary>
      public Builder AddRangeVideoOutputs(scg::IEnumerable<global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type> values) {
        PrepareBuilder();
        result.videoOutputs_.Add(values);
        return this;
      }
      /// <summary>
      /// Empties only this builder's private copy; messages built earlier keep their entries.
      /// </summary>
      public Builder ClearVideoOutputs() {
        PrepareBuilder();
        result.videoOutputs_.Clear();
        return this;
      }
      
      /// <summary>
      /// Same copy-then-expose rule as VideoOutputsList, for the audio entries.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type> AudioOutputsList { 
        get { return PrepareBuilder().audioOutputs_; }
      }
      public int AudioOutputsCount {
        get { return result.AudioOutputsCount; }
      }
      public global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type GetAudioOutputs(int index) {
        return result.GetAudioOutputs(index);
      }
      public Builder SetAudioOutputs(int index, global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioOutputs_[index] = value;
        return this;
      }
      public Builder SetAudioOutputs(int index, global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioOutputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddAudioOutputs(global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioOutputs_.Add(value);
        return this;
      }
      public Builder AddAudioOutputs(global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioOutputs_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends all given audio entries in their enumeration order.
      /// </summary>
      public Builder AddRangeAudioOutputs(scg::IEnumerable<global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type> values) {
        PrepareBuilder();
        result.audioOutputs_.Add(values);
        return this;
      }
      public Builder ClearAudioOutputs() {
        PrepareBuilder();
        result.audioOutputs_.Clear();
        return this;
      }
      
      /// <summary>
      /// Reads the flag without copying, like the other getters.
      /// </summary>
      public bool HasGenlockType {
        get { return result.hasGenlockType; }
      }
      /// <summary>
      /// The getter inherits the message's rule and never yields null. The setter throws on null
      /// through SetGenlockType.
      /// </summary>
      public global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type GenlockType {
        get { return result.GenlockType; }
        set { SetGenlockType(value); }
      }
      /// <summary>
      /// Replaces the whole entry. Unlike MergeGenlockType, fields of the previous entry are not
      /// kept.
      /// </summary>
      public Builder SetGenlockType(global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasGenlockType = true;
        result.genlockType_ = value;
        return this;
      }
      public Builder SetGenlockType(global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasGenlockType = true;
        result.genlockType_ = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// When an entry is already present and is not the shared empty one, the two are merged field
      /// by field. For example, existing {enabled=true} merged with {offset=5} gives {enabled=true,
      /// offset=5}. Otherwise value is stored as is.
      /// </summary>
      public Builder MergeGenlockType(global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasGenlockType &&
            result.genlockType_ != global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.DefaultInstance) {
            result.genlockType_ = global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.CreateBuilder(result.genlockType_).MergeFrom(value).BuildPartial();
        } else {
          result.genlockType_ = value;
        }
        result.hasGenlockType = true;
        return this;
      }
      /// <summary>
      /// Sets the value back to null. The getter then falls back to the empty default, and WriteTo
      /// skips the field.
      /// </summary>
      public Builder ClearGenlockType() {
        PrepareBuilder();
        result.hasGenlockType = false;
        result.genlockType_ = null;
        return this;
      }
      #endregion

    }
    
    #region Nested types
    /// <summary>
    /// Holds the three entry message types used by the top-level message's fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class Types {
      /// <summary>
      /// One video entry: two strings, a list of format names, two flags, a format number and a
      /// third string, each scalar with its own has-flag.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class video_input_type : Google.ProtocolBuffers.GeneratedMessageLite<video_input_type, video_input_type.Builder> {
        private video_input_type() { }
        /// <summary>
        /// A shared, frozen empty instance. Its format-name list is frozen, and every scalar has
        /// its has-flag clear.
        /// </summary>
        private static readonly video_input_type defaultInstance = new video_input_type().MakeReadOnly();
        /// <summary>
        /// Sorted for the binary search in MergeFrom; WriteTo indexes this exact order, for example
        /// field_names[6] is "name".
        /// </summary>
        private static readonly string[] _videoInputTypeFieldNames = new string[] { "available", "clocked", "fc3_destination", "format_names", "format_no", "manufacturer", "name" };
        /// <summary>
        /// Parallel wire tags. For example, name 100 &lt;&lt; 3 | 2 = 802, available 115 &lt;&lt; 3
        /// | 0 = 920 (varint bool), format_no 120 &lt;&lt; 3 = 960 and fc3_destination 130 &lt;&lt;
        /// 3 | 2 = 1042.
        /// </summary>
        private static readonly uint[] _videoInputTypeFieldTags = new uint[] { 920, 1120, 1042, 882, 960, 810, 802 };
        
        public static video_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override video_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override video_input_type ThisMessage {
          get { return this; }
        }

        #region video_input_type

        public const int NameFieldNumber = 100;
        private bool hasName;
        /// <summary>
        /// Starts as the empty string rather than null, so Name is never null even when HasName is
        /// false.
        /// </summary>
        private string name_ = "";
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        public const int ManufacturerFieldNumber = 101;
        private bool hasManufacturer;
        private string manufacturer_ = "";
        public bool HasManufacturer {
          get { return hasManufacturer; }
        }
        public string Manufacturer {
          get { return manufacturer_; }
        }
        public const int FormatNamesFieldNumber = 110;
        /// <summary>
        /// The format names in insertion order. MakeReadOnly freezes this list on a built message.
        /// </summary>
        private Google.ProtocolBuffers.Collections.PopsicleList<string> formatNames_ = new Google.ProtocolBuffers.Collections.PopsicleList<string>();
        public scg::IList<string> FormatNamesList {
          // Unlike the top-level lists, this one is wrapped in a read-only view before it is
          // returned.
          get { return pbc::Lists.AsReadOnly(formatNames_); }
        }
        public int FormatNamesCount {
          get { return formatNames_.Count; }
        }
        public string GetFormatNames(int index) {
          return formatNames_[index];
        }
        public const int AvailableFieldNumber = 115;
        private bool hasAvailable;
        /// <summary>
        /// Reads false when unset; use HasAvailable to tell unset from an explicit false.
        /// </summary>
        private bool available_;
        public bool HasAvailable {
          get { return hasAvailable; }
        }
        public bool Available {
          get { return available_; }
        }
        public const int FormatNoFieldNumber = 120;
        private bool hasFormatNo;
        /// <summary>
        /// Reads 0 when unset, and the builder's Clear method resets it to 0.
        /// </summary>
        private int formatNo_;
        public bool HasFormatNo {
          get { return hasFormatNo; }
        }
        public int FormatNo {
          get { return formatNo_; }
        }
        public const int Fc3DestinationFieldNumber = 130;
        private bool hasFc3Destination;
        private string fc3Destination_ = "";
        public bool HasFc3Destination {
          get { return hasFc3Destination; }
        }
        public string Fc3Destination {
          get { return fc3Destination_; }
        }
        public const int ClockedFieldNumber = 140;
        private bool hasClocked;
        private bool clocked_;
        public bool HasClocked {
          get { return hasClocked; }
        }
        public bool Clocked {
          get { return clocked_; }
        }
        #endregion
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Emits the fields in ascending field-number order, skipping unset ones. The index into
        /// field_names follows the sorted name order, not the field order.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int _aSerialized = SerializedSize;
          string[] field_names = _videoInputTypeFieldNames;
          if (hasName) {
            output.WriteString(100, field_names[6], Name);
          }
          if (hasManufacturer) {
            output.WriteString(101, field_names[5], Manufacturer);
          }
          if (formatNames_.Count > 0) {
            // Writes each name as its own tag-882 record; an empty list writes nothing.
            output.WriteStringArray(110, field_names[3], formatNames_);
          }
          if (hasAvailable) {
            // A bool takes one varint byte after its two-byte tag, so three bytes in all.
            output.WriteBool(115, field_names[0], Available);
          }
          if (hasFormatNo) {
            output.WriteInt32(120, field_names[4], FormatNo);
          }
          if (hasFc3Destination) {
            output.WriteString(130, field_names[2], Fc3Destination);
          }
          if (hasClocked) {
            output.WriteBool(140, field_names[1], Clocked);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            // Returns the cached size after the first call.
            if (size != -1) return size;
            
            size = 0;
            if (hasName) {
              // The string size counts tag, length varint and UTF-8 bytes. For example, "abc"
              // gives 2 + 1 + 3 = 6 bytes.
              size += pb::CodedOutputStream.ComputeStringSize(100, Name);
            }
            if (hasManufacturer) {
              size += pb::CodedOutputStream.ComputeStringSize(101, Manufacturer);
            }
            {
              // Adds up each name's length prefix and UTF-8 bytes without tags; the tags are added
              // below.
              int dataSize = 0;
              foreach (string element in FormatNamesList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              // Tag 882 is at least 128 and below 16384, so it takes two varint bytes, and each
              // name adds two. Three names therefore add six bytes beyond dataSize.
              size += 2 * formatNames_.Count;
            }
            if (hasAvailable) {
              size += pb::CodedOutputStream.ComputeBoolSize(115, Available);
            }
            if (hasFormatNo) {
              // An Int32 varint is one to five bytes for non-negative values and ten for negative
              // ones, plus the two-byte tag for 960.
              size += pb::CodedOutputStream.ComputeInt32Size(120, FormatNo);
            }
            if (hasFc3Destination) {
              size += pb::CodedOutputStream.ComputeStringSize(130, Fc3Destination);
            }
            if (hasClocked) {
              size += pb::CodedOutputStream.ComputeBoolSize(140, Clocked);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// XORs the hash of each present scalar and each format name into the type's hash. Unset
        /// fields contribute nothing, whatever their stored values.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasManufacturer) hash ^= manufacturer_.GetHashCode();
          foreach (string element in FormatNamesList) {
            hash ^= element.GetHashCode();
          }
          if (hasAvailable) hash ^= available_.GetHashCode();
          if (hasFormatNo) hash ^= formatNo_.GetHashCode();
          if (hasFc3Destination) hash ^= fc3Destination_.GetHashCode();
          if (hasClocked) hash ^= clocked_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          video_input_type other = obj as video_input_type;
          if (other == null) return false;
          // Unequal if only one side has a name; when both do, the strings are compared with
          // ordinal string equality.
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasManufacturer != other.hasManufacturer || (hasManufacturer && !manufacturer_.Equals(other.manufacturer_))) return false;
          // The lengths must match before the element-wise loop reads other's list by index.
          if (formatNames_.Count != other.formatNames_.Count) return false;
          for (int ix = 0; ix < formatNames_.Count; ix++) {
            if (!formatNames_[ix].Equals(other.formatNames_[ix])) return false;
          }
          if (hasAvailable != other.hasAvailable || (hasAvailable && !available_.Equals(other.available_))) return false;
          if (hasFormatNo != other.hasFormatNo || (hasFormatNo && !formatNo_.Equals(other.formatNo_))) return false;
          if (hasFc3Destination != other.hasFc3Destination || (hasFc3Destination && !fc3Destination_.Equals(other.fc3Destination_))) return false;
          if (hasClocked != other.hasClocked || (hasClocked && !clocked_.Equals(other.clocked_))) return false;
          return true;
        }
        
        /// <summary>
        /// Prints each scalar only when its has-flag is set, and the format names as a list.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("name", hasName, name_, writer);
          PrintField("manufacturer", hasManufacturer, manufacturer_, writer);
          PrintField("format_names", formatNames_, writer);
          PrintField("available", hasAvailable, available_, writer);
          PrintField("format_no", hasFormatNo, formatNo_, writer);
          PrintField("fc3_destination", hasFc3Destination, fc3Destination_, writer);
          PrintField("clocked", hasClocked, clocked_, writer);
        }
        #region MessageLite methods
        /// <summary>
        /// Parses through a new builder and BuildParsed. The other overloads differ only in input
        /// type, registry, or a varint length prefix for the delimited forms.
        /// </summary>
        public static video_input_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static video_input_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static video_input_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static video_input_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static video_input_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static video_input_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static video_input_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static video_input_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static video_input_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static video_input_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        #endregion
        
        /// <summary>
        /// Only the list needs freezing; the scalar fields have no setters on the message itself.
        /// </summary>
        private video_input_type MakeReadOnly() {
          formatNames_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(video_input_type prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Forces ExtOutput's static initialization before this type is first used; the result is
        /// discarded.
        /// </summary>
        static video_input_type() {
          object.ReferenceEquals(ExtOutput.Descriptor, null);
        }
        
        /// <summary>
        /// Copy-on-write builder for a video entry. It shares `result` until the first write, then
        /// works on a private copy.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<video_input_type, Builder> {
          private bool resultIsReadOnly;
          private video_input_type result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          public Builder() {
            // Starts on the shared empty entry; the first setter call copies it.
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          
          internal Builder(video_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Copies a shared or built instance before any write. The flag is cleared first, so the
          /// nested MergeFrom's own PrepareBuilder call does not copy again.
          /// </summary>
          private video_input_type PrepareBuilder() {
            if (resultIsReadOnly) {
              video_input_type original = result;
              result = new video_input_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override video_input_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          
          /// <summary>
          /// A read-only result can be shared by both builders; a writable one is merged into a new
          /// builder so the clone owns separate lists.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override video_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Freezes the list and returns the builder's own instance. Later edits copy first, so
          /// the returned entry stays fixed.
          /// </summary>
          public override video_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is video_input_type) {
              return MergeFrom((video_input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Scalars present in other overwrite this builder's values, and format names are
          /// appended. For example, merging {name "B", formats [x]} into {name "A", formats [y]}
          /// gives name "B" and formats [y, x].
          /// </summary>
          public override Builder MergeFrom(video_input_type other) {
            // A reference check against the empty default: nothing to merge, and no copy is made.
            if (other == global::FrameWork.Data.Ext.Output.input_settings.Types.video_input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasName) {
              // Goes through the property setter to SetName, whose own PrepareBuilder call finds
              // the copy already made.
              Name = other.Name;
            }
            if (other.HasManufacturer) {
              Manufacturer = other.Manufacturer;
            }
            if (other.formatNames_.Count != 0) {
              // Appends all of other's names after the current ones.
              result.formatNames_.Add(other.formatNames_);
            }
            if (other.HasAvailable) {
              Available = other.Available;
            }
            if (other.HasFormatNo) {
              FormatNo = other.FormatNo;
            }
            if (other.HasFc3Destination) {
              Fc3Destination = other.Fc3Destination;
            }
            if (other.HasClocked) {
              Clocked = other.Clocked;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads records until the input ends or an end-group tag arrives. Unknown tags and
          /// unknown names go to ParseUnknownField, and tag 0 without a name throws.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag = 0;
            string field_name = null;
            while (input.ReadTag(out tag, out field_name)) {
              // Named input is turned into a numeric tag through the sorted name array. For
              // example, "manufacturer" at index 5 becomes 810.
              if (tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_videoInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if (field_ordinal >= 0) {
                  tag = _videoInputTypeFieldTags[field_ordinal];
                } else {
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
                case 802: {
                  // ReadString fills name_ through the ref and returns whether it read a value;
                  // that result becomes the has-flag. A repeated tag overwrites the earlier value.
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 810: {
                  result.hasManufacturer = input.ReadString(ref result.manufacturer_);
                  break;
                }
                case 882: {
                  // Each tag-882 record adds one more name to the end of the list.
                  input.ReadStringArray(tag, field_name, result.formatNames_);
                  break;
                }
                case 920: {
                  // A varint bool at tag 920, the shifted form of field number 115.
                  result.hasAvailable = input.ReadBool(ref result.available_);
                  break;
                }
                case 960: {
                  // Tag 960 is field 120 as a varint Int32; a repeated record keeps the last
                  // value.
                  result.hasFormatNo = input.ReadInt32(ref result.formatNo_);
                  break;
                }
                case 1042: {
                  // Tag 1042 is field 130 as a length-delimited string.
                  result.hasFc3Destination = input.ReadString(ref result.fc3Destination_);
                  break;
                }
                case 1120: {
                  // Tag 1120 is field 140 as a varint bool.
                  result.hasClocked = input.ReadBool(ref result.clocked_);
                  break;
                }
              }
            }
            return this;
          }
          
          #region video_input_type
          public bool HasName {
            get { return result.hasName; }
          }
          public string Name {
            get { return result.Name; }
            set { SetName(value); }
          }
          /// <summary>
          /// Null is rejected before the copy, so a failed call leaves the builder unchanged.
          /// </summary>
          public Builder SetName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasName = true;
            result.name_ = value;
            return this;
          }
          /// <summary>
          /// Resets to the empty string as well as clearing the flag, so Name reads "" afterwards.
          /// </summary>
          public Builder ClearName() {
            PrepareBuilder();
            result.hasName = false;
            result.name_ = "";
            return this;
          }
          
          public bool HasManufacturer {
            get { return result.hasManufacturer; }
          }
          public string Manufacturer {
            get { return result.Manufacturer; }
            set { SetManufacturer(value); }
          }
          public Builder SetManufacturer(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasManufacturer = true;
            result.manufacturer_ = value;
            return this;
          }
          public Builder ClearManufacturer() {
            PrepareBuilder();
            result.hasManufacturer = false;
            result.manufacturer_ = "";
            return this;
          }
          
          /// <summary>
          /// Exposes the builder's private, writable list after forcing the copy; it is frozen at
          /// the next BuildPartial.
          /// </summary>
          public pbc::IPopsicleList<string> FormatNamesList { 
            get { return PrepareBuilder().formatNames_; }
          }
          public int FormatNamesCount {
            get { return result.FormatNamesCount; }
          }
          public string GetFormatNames(int index) {
            return result.GetFormatNames(index);
          }
          /// <summary>
          /// Replaces the name at index. A null value throws first; an index outside the list
          /// throws from the list.
          /// </summary>
          public Builder SetFormatNames(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.formatNames_[index] = value;
            return this;
          }
          public Builder AddFormatNames(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.formatNames_.Add(value);
            return this;
          }
          /// <summary>
          /// Appends each element of values in order.
          /// </summary>
          public Builder AddRangeFormatNames(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.formatNames_.Add(values);
            return this;
          }
          public Builder ClearFormatNames() {
            PrepareBuilder();
            result.formatNames_.Clear();
            return this;
          }
          
          public bool HasAvailable {
            get { return result.hasAvailable; }
          }
          public bool Available {
            get { return result.Available; }
            set { SetAvailable(value); }
          }
          /// <summary>
          /// No null check is needed for a bool; setting false still marks the field present.
          /// </summary>
          public Builder SetAvailable(bool value) {
            PrepareBuilder();
            result.hasAvailable = true;
            result.available_ = value;
            return this;
          }
          /// <summary>
          /// Resets the value to false and marks the field absent, so WriteTo skips it.
          /// </summary>
          public Builder ClearAvailable() {
            PrepareBuilder();
            result.hasAvailable = false;
            result.available_ = false;
            return this;
          }
          
          public bool HasFormatNo {
            get { return result.hasFormatNo; }
          }
          public int FormatNo {
            get { return result.FormatNo; }
            set { SetFormatNo(value); }
          }
          /// <summary>
          /// Any Int32 is accepted, including negatives, which cost ten varint bytes on the wire.
          /// </summary>
          public Builder SetFormatNo(int value) {
            PrepareBuilder();
            result.hasFormatNo = true;
            result.formatNo_ = value;
            return this;
          }
          public Builder ClearFormatNo() {
            PrepareBuilder();
            result.hasFormatNo = false;
            result.formatNo_ = 0;
            return this;
          }
          
          public bool HasFc3Destination {
            get { return result.hasFc3Destination; }
          }
          public string Fc3Destination {
            get { return result.Fc3Destination; }
            set { SetFc3Destination(value); }
          }
          /// <summary>
          /// Like SetName, this rejects null before copying.
          /// </summary>
          public Builder SetFc3Destination(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasFc3Destination = true;
            result.fc3Destination_ = value;
            return this;
          }
          public Builder ClearFc3Destination() {
            PrepareBuilder();
            result.hasFc3Destination = false;
            result.fc3Destination_ = "";
            return this;
          }
          
          public bool HasClocked {
            get { return result.hasClocked; }
          }
          public bool Clocked {
            get { return result.Clocked; }
            set { SetClocked(value); }
          }
          /// <summary>
          /// Marks the field present even when the value is false.
          /// </summary>
          public Builder SetClocked(bool value) {
            PrepareBuilder();
            result.hasClocked = true;
            result.clocked_ = value;
            return this;
          }
          public Builder ClearClocked() {
            PrepareBuilder();
            result.hasClocked = false;
            result.clocked_ = false;
            return this;
          }
          #endregion

        }
      }
      /// <summary>
      /// One audio entry. It has the same fields as a video entry plus a float gain, and its
      /// clocked field uses a different field number. It also has a device-level Int32 whose unset
      /// value is -1 rather than 0.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class audio_input_type : Google.ProtocolBuffers.GeneratedMessageLite<audio_input_type, audio_input_type.Builder> {
        private audio_input_type() { }
        /// <summary>
        /// Shared frozen empty instance. Builders start from it, and MergeFrom skips it by
        /// reference.
        /// </summary>
        private static readonly audio_input_type defaultInstance = new audio_input_type().MakeReadOnly();
        /// <summary>
        /// Kept in ordinal sorted order for the binary search. WriteTo's indexes, such as
        /// field_names[8] for "windows_device_level", depend on this order.
        /// </summary>
        private static readonly string[] _audioInputTypeFieldNames = new string[] { "audio_gain_db", "available", "clocked", "fc3_destination", "format_names", "format_no", "manufacturer", "name", "windows_device_level" };
        /// <summary>
        /// Parallel wire tags. For example, audio_gain_db 140 &lt;&lt; 3 | 5 = 1125 (a fixed 32-bit
        /// float), clocked 150 &lt;&lt; 3 = 1200 and windows_device_level 160 &lt;&lt; 3 = 1280.
        /// </summary>
        private static readonly uint[] _audioInputTypeFieldTags = new uint[] { 1125, 920, 1200, 1042, 882, 960, 810, 802, 1280 };
        
        public static audio_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override audio_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override audio_input_type ThisMessage {
          get { return this; }
        }

        #region audio_input_type

        public const int NameFieldNumber = 100;
        private bool hasName;
        private string name_ = "";
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        public const int ManufacturerFieldNumber = 101;
        private bool hasManufacturer;
        private string manufacturer_ = "";
        public bool HasManufacturer {
          get { return hasManufacturer; }
        }
        public string Manufacturer {
          get { return manufacturer_; }
        }
        public const int FormatNamesFieldNumber = 110;
        private Google.ProtocolBuffers.Collections.PopsicleList<string> formatNames_ = new Google.ProtocolBuffers.Collections.PopsicleList<string>();
        /// <summary>
        /// Returns a read-only view over the internal list of format names.
        /// </summary>
        public scg::IList<string> FormatNamesList {
          get { return pbc::Lists.AsReadOnly(formatNames_); }
        }
        public int FormatNamesCount {
          get { return formatNames_.Count; }
        }
        public string GetFormatNames(int index) {
          return formatNames_[index];
        }
        public const int AvailableFieldNumber = 115;
        private bool hasAvailable;
        private bool available_;
        public bool HasAvailable {
          get { return hasAvailable; }
        }
        public bool Available {
          get { return available_; }
        }
        public const int FormatNoFieldNumber = 120;
        private bool hasFormatNo;
        private int formatNo_;
        public bool HasFormatNo {
          get { return hasFormatNo; }
        }
        public int FormatNo {
          get { return formatNo_; }
        }
        public const int Fc3DestinationFieldNumber = 130;
        private bool hasFc3Destination;
        private string fc3Destination_ = "";
        public bool HasFc3Destination {
          get { return hasFc3Destination; }
        }
        public string Fc3Destination {
          get { return fc3Destination_; }
        }
        public const int AudioGainDbFieldNumber = 140;
        private bool hasAudioGainDb;
        /// <summary>
        /// Reads 0 when unset; HasAudioGainDb tells whether a value was received.
        /// </summary>
        private float audioGainDb_;
        public bool HasAudioGainDb {
          get { return hasAudioGainDb; }
        }
        public float AudioGainDb {
          get { return audioGainDb_; }
        }
        /// <summary>
        /// Field number 150 here, unlike 140 in the video entry, so the two entry types do not
        /// share a clocked tag.
        /// </summary>
        public const int ClockedFieldNumber = 150;
        private bool hasClocked;
        private bool clocked_;
        public bool HasClocked {
          get { return hasClocked; }
        }
        public bool Clocked {
          get { return clocked_; }
        }
        public const int WindowsDeviceLevelFieldNumber = 160;
        private bool hasWindowsDeviceLevel;
        /// <summary>
        /// Starts at -1, so WindowsDeviceLevel reads -1 when never set. ClearWindowsDeviceLevel
        /// restores -1 too.
        /// </summary>
        private int windowsDeviceLevel_ = -1;
        public bool HasWindowsDeviceLevel {
          get { return hasWindowsDeviceLevel; }
        }
        public int WindowsDeviceLevel {
          get { return windowsDeviceLevel_; }
        }
        #endregion
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Writes present fields in field-number order from 100 to 160. The name index follows the
        /// sorted name array, for example field_names[0] for the gain.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int _aSerialized = SerializedSize;
          string[] field_names = _audioInputTypeFieldNames;
          if (hasName) {
            output.WriteString(100, field_names[7], Name);
          }
          if (hasManufacturer) {
            output.WriteString(101, field_names[6], Manufacturer);
          }
          if (formatNames_.Count > 0) {
            // One tag-882 record per name; skipped when the list is empty.
            output.WriteStringArray(110, field_names[4], formatNames_);
          }
          if (hasAvailable) {
            output.WriteBool(115, field_names[1], Available);
          }
          if (hasFormatNo) {
            output.WriteInt32(120, field_names[5], FormatNo);
          }
          if (hasFc3Destination) {
            output.WriteString(130, field_names[3], Fc3Destination);
          }
          if (hasAudioGainDb) {
            // A float is written as four little-endian bytes after its tag.
            output.WriteFloat(140, field_names[0], AudioGainDb);
          }
          if (hasClocked) {
            output.WriteBool(150, field_names[2], Clocked);
          }
          if (hasWindowsDeviceLevel) {
            output.WriteInt32(160, field_names[8], WindowsDeviceLevel);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            // Sums only the fields present, in the same way WriteTo emits them, then caches the
            // total.
            if (hasName) {
              size += pb::CodedOutputStream.ComputeStringSize(100, Name);
            }
            if (hasManufacturer) {
              size += pb::CodedOutputStream.ComputeStringSize(101, Manufacturer);
            }
            {
              int dataSize = 0;
              foreach (string element in FormatNamesList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              // Every name's tag 882 needs two varint bytes, hence two bytes per element.
              size += 2 * formatNames_.Count;
            }
            if (hasAvailable) {
              size += pb::CodedOutputStream.ComputeBoolSize(115, Available);
            }
            if (hasFormatNo) {
              size += pb::CodedOutputStream.ComputeInt32Size(120, FormatNo);
            }
            if (hasFc3Destination) {
              size += pb::CodedOutputStream.ComputeStringSize(130, Fc3Destination);
            }
            if (hasAudioGainDb) {
              // A two-byte tag plus four fixed bytes gives six bytes for the gain.
              size += pb::CodedOutputStream.ComputeFloatSize(140, AudioGainDb);
            }
            if (hasClocked) {
              size += pb::CodedOutputStream.ComputeBoolSize(150, Clocked);
            }
            if (hasWindowsDeviceLevel) {
              // A varint Int32 of -1 takes ten bytes, so the default-looking value costs 2 + 10 =
              // 12 bytes when it is explicitly set.
              size += pb::CodedOutputStream.ComputeInt32Size(160, WindowsDeviceLevel);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// XOR over present fields. The float and int are hashed through their own GetHashCode.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasManufacturer) hash ^= manufacturer_.GetHashCode();
          foreach (string element in FormatNamesList) {
            hash ^= element.GetHashCode();
          }
          if (hasAvailable) hash ^= available_.GetHashCode();
          if (hasFormatNo) hash ^= formatNo_.GetHashCode();
          if (hasFc3Destination) hash ^= fc3Destination_.GetHashCode();
          if (hasAudioGainDb) hash ^= audioGainDb_.GetHashCode();
          if (hasClocked) hash ^= clocked_.GetHashCode();
          if (hasWindowsDeviceLevel) hash ^= windowsDeviceLevel_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          audio_input_type other = obj as audio_input_type;
          if (other == null) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasManufacturer != other.hasManufacturer || (hasManufacturer && !manufacturer_.Equals(other.manufacturer_))) return false;
          if (formatNames_.Count != other.formatNames_.Count) return false;
          for (int ix = 0; ix < formatNames_.Count; ix++) {
            if (!formatNames_[ix].Equals(other.formatNames_[ix])) return false;
          }
          if (hasAvailable != other.hasAvailable || (hasAvailable && !available_.Equals(other.available_))) return false;
          if (hasFormatNo != other.hasFormatNo || (hasFormatNo && !formatNo_.Equals(other.formatNo_))) return false;
          if (hasFc3Destination != other.hasFc3Destination || (hasFc3Destination && !fc3Destination_.Equals(other.fc3Destination_))) return false;
          // Uses float.Equals rather than ==, so two NaN gains compare equal, which keeps Equals
          // consistent with GetHashCode.
          if (hasAudioGainDb != other.hasAudioGainDb || (hasAudioGainDb && !audioGainDb_.Equals(other.audioGainDb_))) return false;
          if (hasClocked != other.hasClocked || (hasClocked && !clocked_.Equals(other.clocked_))) return false;
          // Compared only when both sides have the flag. An unset -1 and a set -1 are therefore
          // unequal.
          if (hasWindowsDeviceLevel != other.hasWindowsDeviceLevel || (hasWindowsDeviceLevel && !windowsDeviceLevel_.Equals(other.windowsDeviceLevel_))) return false;
          return true;
        }
        
        /// <summary>
        /// Text output follows field-number order and includes only fields whose flag is set.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("name", hasName, name_, writer);
          PrintField("manufacturer", hasManufacturer, manufacturer_, writer);
          PrintField("format_names", formatNames_, writer);
          PrintField("available", hasAvailable, available_, writer);
          PrintField("format_no", hasFormatNo, formatNo_, writer);
          PrintField("fc3_destination", hasFc3Destination, fc3Destination_, writer);
          PrintField("audio_gain_db", hasAudioGainDb, audioGainDb_, writer);
          PrintField("clocked", hasClocked, clocked_, writer);
          PrintField("windows_device_level", hasWindowsDeviceLevel, windowsDeviceLevel_, writer);
        }
        #region MessageLite methods
        /// <summary>
        /// Every overload builds a new builder, merges the input and returns BuildParsed's frozen
        /// result; only the input form differs.
        /// </summary>
        public static audio_input_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static audio_input_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static audio_input_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static audio_input_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static audio_input_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static audio_input_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static audio_input_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static audio_input_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static audio_input_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static audio_input_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        #endregion
        
        /// <summary>
        /// Freezes the format-name list; the scalar fields cannot change on a built instance
        /// anyway.
        /// </summary>
        private audio_input_type MakeReadOnly() {
          formatNames_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(audio_input_type prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Forces ExtOutput's static setup first; the comparison's value is not used.
        /// </summary>
        static audio_input_type() {
          object.ReferenceEquals(ExtOutput.Descriptor, null);
        }
        
        /// <summary>
        /// Copy-on-write builder for an audio entry. Reads go straight to `result`, and writes
        /// first pass through PrepareBuilder.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<audio_input_type, Builder> {
          private bool resultIsReadOnly;
          private audio_input_type result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          
          internal Builder(audio_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Replaces a shared or built `result` with a private copy that has the same field
          /// values. The read-only flag is cleared before merging to stop the nested call from
          /// copying again.
          /// </summary>
          private audio_input_type PrepareBuilder() {
            if (resultIsReadOnly) {
              audio_input_type original = result;
              result = new audio_input_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override audio_input_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          
          /// <summary>
          /// Shares a read-only result, or merges a writable one into a new builder so the two
          /// never edit the same list.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override audio_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Freezes and hands out the builder's instance without copying; further edits on this
          /// builder start a new copy.
          /// </summary>
          public override audio_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is audio_input_type) {
              return MergeFrom((audio_input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Copies each present scalar from other, overwriting this builder's value, and appends
          /// other's format names. Fields absent in other keep their current values, including a
          /// default -1 device level.
          /// </summary>
          public override Builder MergeFrom(audio_input_type other) {
            if (other == global::FrameWork.Data.Ext.Output.input_settings.Types.audio_input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasName) {
              Name = other.Name;
            }
            if (other.HasManufacturer) {
              Manufacturer = other.Manufacturer;
            }
            if (other.formatNames_.Count != 0) {
              result.formatNames_.Add(other.formatNames_);
            }
            if (other.HasAvailable) {
              Available = other.Available;
            }
            if (other.HasFormatNo) {
              FormatNo = other.FormatNo;
            }
            if (other.HasFc3Destination) {
              Fc3Destination = other.Fc3Destination;
            }
            if (other.HasAudioGainDb) {
              // The property setter goes to SetAudioGainDb, which sets the flag as well as the
              // value.
              AudioGainDb = other.AudioGainDb;
            }
            if (other.HasClocked) {
              Clocked = other.Clocked;
            }
            if (other.HasWindowsDeviceLevel) {
              WindowsDeviceLevel = other.WindowsDeviceLevel;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// The same tag loop as the other entry types, with three more cases for gain, the moved
          /// clocked tag and the device level.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag = 0;
            string field_name = null;
            while (input.ReadTag(out tag, out field_name)) {
              // A name is mapped back to its numeric tag, for example "audio_gain_db" at index 0
              // becomes 1125.
              if (tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_audioInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if (field_ordinal >= 0) {
                  tag = _audioInputTypeFieldTags[field_ordinal];
                } else {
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
                case 802: {
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 810: {
                  result.hasManufacturer = input.ReadString(ref result.manufacturer_);
                  break;
                }
                case 882: {
                  input.ReadStringArray(tag, field_name, result.formatNames_);
                  break;
                }
                case 920: {
                  result.hasAvailable = input.ReadBool(ref result.available_);
                  break;
                }
                case 960: {
                  result.hasFormatNo = input.ReadInt32(ref result.formatNo_);
                  break;
                }
                case 1042: {
                  result.hasFc3Destination = input.ReadString(ref result.fc3Destination_);
                  break;
                }
                case 1125: {
                  // Tag 1125 carries a fixed-width float; the has-flag comes from whether the read
                  // succeeded.
                  result.hasAudioGainDb = input.ReadFloat(ref result.audioGainDb_);
                  break;
                }
                case 1200: {
                  // Tag 1200 is field 150 in this type, not 140 as in the video entry.
                  result.hasClocked = input.ReadBool(ref result.clocked_);
                  break;
                }
                case 1280: {
                  // Tag 1280 reads a varint Int32; a negative value arrives as a ten-byte varint.
                  result.hasWindowsDeviceLevel = input.ReadInt32(ref result.windowsDeviceLevel_);
                  break;
                }
              }
            }
            return this;
          }
          
          #region audio_input_type
          public bool HasName {
            get { return result.hasName; }
          }
          public string Name {
            get { return result.Name; }
            set { SetName(value); }
          }
          /// <summary>
          /// Rejects null before copying, so the builder is left untouched on failure.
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
            result.name_ = "";
            return this;
          }
          
          public bool HasManufacturer {
            get { return result.hasManufacturer; }
          }
          public string Manufacturer {
            get { return result.Manufacturer; }
            set { SetManufacturer(value); }
          }
          public Builder SetManufacturer(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasManufacturer = true;
            result.manufacturer_ = value;
            return this;
          }
          public Builder ClearManufacturer() {
            PrepareBuilder();
            result.hasManufacturer = false;
            result.manufacturer_ = "";
            return this;
          }
          
          /// <summary>
          /// Forces the copy and returns the writable list; it is frozen again at the next
          /// BuildPartial.
          /// </summary>
          public pbc::IPopsicleList<string> FormatNamesList { 
            get { return PrepareBuilder().formatNames_; }
          }
          public int FormatNamesCount {
            get { return result.FormatNamesCount; }
          }
          public string GetFormatNames(int index) {
            return result.GetFormatNames(index);
          }
          public Builder SetFormatNames(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.formatNames_[index] = value;
            return this;
          }
          public Builder AddFormatNames(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.formatNames_.Add(value);
            return this;
          }
          /// <summary>
          /// Adds every element of values after the existing names.
          /// </summary>
          public Builder AddRangeFormatNames(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.formatNames_.Add(values);
            return this;
          }
          public Builder ClearFormatNames() {
            PrepareBuilder();
            result.formatNames_.Clear();
            return this;
          }
          
          public bool HasAvailable {
            get { return result.hasAvailable; }
          }
          public bool Available {
            get { return result.Available; }
            set { SetAvailable(value); }
          }
          public Builder SetAvailable(bool value) {
            PrepareBuilder();
            result.hasAvailable = true;
            result.available_ = value;
            return this;
          }
          public Builder ClearAvailable() {
            PrepareBuilder();
            result.hasAvailable = false;
            result.available_ = false;
            return this;
          }
          
          public bool HasFormatNo {
            get { return result.hasFormatNo; }
          }
          public int FormatNo {
            get { return result.FormatNo; }
            set { SetFormatNo(value); }
          }
          public Builder SetFormatNo(int value) {
            PrepareBuilder();
            result.hasFormatNo = true;
            result.formatNo_ = value;
            return this;
          }
          public Builder ClearFormatNo() {
            PrepareBuilder();
            result.hasFormatNo = false;
            result.formatNo_ = 0;
            return this;
          }
          
          public bool HasFc3Destination {
            get { return result.hasFc3Destination; }
          }
          public string Fc3Destination {
            get { return result.Fc3Destination; }
            set { SetFc3Destination(value); }
          }
          public Builder SetFc3Destination(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasFc3Destination = true;
            result.fc3Destination_ = value;
            return this;
          }
          public Builder ClearFc3Destination() {
            PrepareBuilder();
            result.hasFc3Destination = false;
            result.fc3Destination_ = "";
            return this;
          }
          
          public bool HasAudioGainDb {
            get { return result.hasAudioGainDb; }
          }
          public float AudioGainDb {
            get { return result.AudioGainDb; }
            set { SetAudioGainDb(value); }
          }
          /// <summary>
          /// Any float is accepted, including NaN, and the field is marked present.
          /// </summary>
          public Builder SetAudioGainDb(float value) {
            PrepareBuilder();
            result.hasAudioGainDb = true;
            result.audioGainDb_ = value;
            return this;
          }
          /// <summary>
          /// Resets the gain to 0 and marks it absent, so it is neither written nor compared.
          /// </summary>
          public Builder ClearAudioGainDb() {
            PrepareBuilder();
            result.hasAudioGainDb = false;
            result.audioGainDb_ = 0F;
            return this;
          }
          
          public bool HasClocked {
            get { return result.hasClocked; }
          }
          public bool Clocked {
            get { return result.Clocked; }
            set { SetClocked(value); }
          }
          public Builder SetClocked(bool value) {
            PrepareBuilder();
            result.hasClocked = true;
            result.clocked_ = value;
            return this;
          }
          public Builder ClearClocked() {
            PrepareBuilder();
            result.hasClocked = false;
            result.clocked_ = false;
            return this;
          }
          
          public bool HasWindowsDeviceLevel {
            get { return result.hasWindowsDeviceLevel; }
          }
          public int WindowsDeviceLevel {
            get { return result.WindowsDeviceLevel; }
            set { SetWindowsDeviceLevel(value); }
          }
          /// <summary>
          /// Setting -1 explicitly differs from leaving it unset: the flag becomes true, and the
          /// value is written and compared.
          /// </summary>
          public Builder SetWindowsDeviceLevel(int value) {
            PrepareBuilder();
            result.hasWindowsDeviceLevel = true;
            result.windowsDeviceLevel_ = value;
            return this;
          }
          /// <summary>
          /// Restores the -1 starting value, not 0, so the getter reads the same as on a new entry.
          /// </summary>
          public Builder ClearWindowsDeviceLevel() {
            PrepareBuilder();
            result.hasWindowsDeviceLevel = false;
            result.windowsDeviceLevel_ = -1;
            return this;
          }
          #endregion

        }
      }
      /// <summary>
      /// The genlock entry: flags, an unsigned offset and four doubles. It has no lists, so
      /// freezing it needs no work.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class genlock_input_type : Google.ProtocolBuffers.GeneratedMessageLite<genlock_input_type, genlock_input_type.Builder> {
        private genlock_input_type() { }
        private static readonly genlock_input_type defaultInstance = new genlock_input_type().MakeReadOnly();
        /// <summary>
        /// Sorted by ordinal order so MergeFrom can binary-search names. "horizontal_frame_delay"
        /// sorts before "horizontal_frame_delay2", as a prefix does.
        /// </summary>
        private static readonly string[] _genlockInputTypeFieldNames = new string[] { "genlock_enabled", "genlock_offset", "genlock_status_locked", "genlock_wait_timeout", "horizontal_frame_delay", "horizontal_frame_delay2", "vertical_frame_delay", "vertical_frame_delay2" };
        /// <summary>
        /// Parallel wire tags. For example, genlock_enabled 100 &lt;&lt; 3 = 800, genlock_offset
        /// 110 &lt;&lt; 3 = 880 as a varint, and vertical_frame_delay 120 &lt;&lt; 3 | 1 = 961,
        /// where 1 marks a fixed 64-bit double.
        /// </summary>
        private static readonly uint[] _genlockInputTypeFieldTags = new uint[] { 800, 880, 1120, 1200, 1041, 1081, 961, 1001 };
        
        public static genlock_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override genlock_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override genlock_input_type ThisMessage {
          get { return this; }
        }

        #region genlock_input_type

        public const int GenlockEnabledFieldNumber = 100;
        private bool hasGenlockEnabled;
        private bool genlockEnabled_;
        public bool HasGenlockEnabled {
          get { return hasGenlockEnabled; }
        }
        public bool GenlockEnabled {
          get { return genlockEnabled_; }
        }
        public const int GenlockOffsetFieldNumber = 110;
        private bool hasGenlockOffset;
        /// <summary>
        /// Reads 0 when unset; HasGenlockOffset tells whether it was received.
        /// </summary>
        private ulong genlockOffset_;
        public bool HasGenlockOffset {
          get { return hasGenlockOffset; }
        }
        /// <summary>
        /// ulong is not a CLS-compliant type, so the property is marked to keep the assembly's
        /// compliance checks quiet.
        /// </summary>
        [global::System.CLSCompliant(false)]
        public ulong GenlockOffset {
          get { return genlockOffset_; }
        }
        public const int VerticalFrameDelayFieldNumber = 120;
        private bool hasVerticalFrameDelay;
        private double verticalFrameDelay_;
        public bool HasVerticalFrameDelay {
          get { return hasVerticalFrameDelay; }
        }
        public double VerticalFrameDelay {
          get { return verticalFrameDelay_; }
        }
        public const int HorizontalFrameDelayFieldNumber = 130;
        private bool hasHorizontalFrameDelay;
        private double horizontalFrameDelay_;
        public bool HasHorizontalFrameDelay {
          get { return hasHorizontalFrameDelay; }
        }
        public double HorizontalFrameDelay {
          get { return horizontalFrameDelay_; }
        }
        /// <summary>
        /// Field number 125 sits between 120 and 130 even though it is declared after 130. WriteTo
        /// follows the numbers, not the declaration order.
        /// </summary>
        public const int VerticalFrameDelay2FieldNumber = 125;
        private bool hasVerticalFrameDelay2;
        private double verticalFrameDelay2_;
        public bool HasVerticalFrameDelay2 {
          get { return hasVerticalFrameDelay2; }
        }
        public double VerticalFrameDelay2 {
          get { return verticalFrameDelay2_; }
        }
        public const int HorizontalFrameDelay2FieldNumber = 135;
        private bool hasHorizontalFrameDelay2;
        private double horizontalFrameDelay2_;
        public bool HasHorizontalFrameDelay2 {
          get { return hasHorizontalFrameDelay2; }
        }
        public double HorizontalFrameDelay2 {
          get { return horizontalFrameDelay2_; }
        }
        public const int GenlockStatusLockedFieldNumber = 140;
        private bool hasGenlockStatusLocked;
        private bool genlockStatusLocked_;
        public bool HasGenlockStatusLocked {
          get { return hasGenlockStatusLocked; }
        }
        public bool GenlockStatusLocked {
          get { return genlockStatusLocked_; }
        }
        public const int GenlockWaitTimeoutFieldNumber = 150;
        private bool hasGenlockWaitTimeout;
        private bool genlockWaitTimeout_;
        public bool HasGenlockWaitTimeout {
          get { return hasGenlockWaitTimeout; }
        }
        public bool GenlockWaitTimeout {
          get { return genlockWaitTimeout_; }
        }
        #endregion
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Writes present fields in field-number order 100, 110, 120, 125, 130, 135, 140, 150,
        /// picking each name by its sorted index.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int _aSerialized = SerializedSize;
          string[] field_names = _genlockInputTypeFieldNames;
          if (hasGenlockEnabled) {
            output.WriteBool(100, field_names[0], GenlockEnabled);
          }
          if (hasGenlockOffset) {
            // The offset is a varint, from one byte for small values up to ten bytes for the
            // largest ulong.
            output.WriteUInt64(110, field_names[1], GenlockOffset);
          }
          if (hasVerticalFrameDelay) {
            // A double is eight fixed bytes after its tag; with tag 961's two bytes, that makes
            // ten.
            output.WriteDouble(120, field_names[6], VerticalFrameDelay);
          }
          if (hasVerticalFrameDelay2) {
            output.WriteDouble(125, field_names[7], VerticalFrameDelay2);
          }
          if (hasHorizontalFrameDelay) {
            output.WriteDouble(130, field_names[4], HorizontalFrameDelay);
          }
          if (hasHorizontalFrameDelay2) {
            output.WriteDouble(135, field_names[5], HorizontalFrameDelay2);
          }
          if (hasGenlockStatusLocked) {
            output.WriteBool(140, field_names[2], GenlockStatusLocked);
          }
          if (hasGenlockWaitTimeout) {
            output.WriteBool(150, field_names[3], GenlockWaitTimeout);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            // The cached total is used after the first call.
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasGenlockEnabled) {
              // The tag 800 takes two varint bytes and the bool one, so three bytes in all.
              size += pb::CodedOutputStream.ComputeBoolSize(100, GenlockEnabled);
            }
            if (hasGenlockOffset) {
              // The size grows with the offset's magnitude. For example, 5 takes one byte and 300
              // takes two, each plus two tag bytes.
              size += pb::CodedOutputStream.ComputeUInt64Size(110, GenlockOffset);
            }
            if (hasVerticalFrameDelay) {
              size += pb::CodedOutputStream.ComputeDoubleSize(120, VerticalFrameDelay);
            }
            if (hasHorizontalFrameDelay) {
              size += pb::CodedOutputStream.ComputeDoubleSize(130, HorizontalFrameDelay);
            }
            // The addition order differs from WriteTo's, but a sum does not depend on order.
            if (hasVerticalFrameDelay2) {
              size += pb::CodedOutputStream.ComputeDoubleSize(125, VerticalFrameDelay2);
            }
            if (hasHorizontalFrameDelay2) {
              size += pb::CodedOutputStream.ComputeDoubleSize(135, HorizontalFrameDelay2);
            }
            if (hasGenlockStatusLocked) {
              size += pb::CodedOutputStream.ComputeBoolSize(140, GenlockStatusLocked);
            }
            if (hasGenlockWaitTimeout) {
              size += pb::CodedOutputStream.ComputeBoolSize(150, GenlockWaitTimeout);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// Only present fields feed the XOR. double.GetHashCode is used for the delays, matching
        /// double.Equals in Equals.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasGenlockEnabled) hash ^= genlockEnabled_.GetHashCode();
          if (hasGenlockOffset) hash ^= genlockOffset_.GetHashCode();
          if (hasVerticalFrameDelay) hash ^= verticalFrameDelay_.GetHashCode();
          if (hasHorizontalFrameDelay) hash ^= horizontalFrameDelay_.GetHashCode();
          if (hasVerticalFrameDelay2) hash ^= verticalFrameDelay2_.GetHashCode();
          if (hasHorizontalFrameDelay2) hash ^= horizontalFrameDelay2_.GetHashCode();
          if (hasGenlockStatusLocked) hash ^= genlockStatusLocked_.GetHashCode();
          if (hasGenlockWaitTimeout) hash ^= genlockWaitTimeout_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          genlock_input_type other = obj as genlock_input_type;
          if (other == null) return false;
          if (hasGenlockEnabled != other.hasGenlockEnabled || (hasGenlockEnabled && !genlockEnabled_.Equals(other.genlockEnabled_))) return false;
          if (hasGenlockOffset != other.hasGenlockOffset || (hasGenlockOffset && !genlockOffset_.Equals(other.genlockOffset_))) return false;
          // double.Equals treats two NaN delays as equal, so Equals and GetHashCode agree for NaN
          // values.
          if (hasVerticalFrameDelay != other.hasVerticalFrameDelay || (hasVerticalFrameDelay && !verticalFrameDelay_.Equals(other.verticalFrameDelay_))) return false;
          if (hasHorizontalFrameDelay != other.hasHorizontalFrameDelay || (hasHorizontalFrameDelay && !horizontalFrameDelay_.Equals(other.horizontalFrameDelay_))) return false;
          if (hasVerticalFrameDelay2 != other.hasVerticalFrameDelay2 || (hasVerticalFrameDelay2 && !verticalFrameDelay2_.Equals(other.verticalFrameDelay2_))) return false;
          if (hasHorizontalFrameDelay2 != other.hasHorizontalFrameDelay2 || (hasHorizontalFrameDelay2 && !horizontalFrameDelay2_.Equals(other.horizontalFrameDelay2_))) return false;
          if (hasGenlockStatusLocked != other.hasGenlockStatusLocked || (hasGenlockStatusLocked && !genlockStatusLocked_.Equals(other.genlockStatusLocked_))) return false;
          if (hasGenlockWaitTimeout != other.hasGenlockWaitTimeout || (hasGenlockWaitTimeout && !genlockWaitTimeout_.Equals(other.genlockWaitTimeout_))) return false;
          return true;
        }
        
        /// <summary>
        /// Prints present fields in the same field-number order that WriteTo uses.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("genlock_enabled", hasGenlockEnabled, genlockEnabled_, writer);
          PrintField("genlock_offset", hasGenlockOffset, genlockOffset_, writer);
          PrintField("vertical_frame_delay", hasVerticalFrameDelay, verticalFrameDelay_, writer);
          PrintField("vertical_frame_delay2", hasVerticalFrameDelay2, verticalFrameDelay2_, writer);
          PrintField("horizontal_frame_delay", hasHorizontalFrameDelay, horizontalFrameDelay_, writer);
          PrintField("horizontal_frame_delay2", hasHorizontalFrameDelay2, horizontalFrameDelay2_, writer);
          PrintField("genlock_status_locked", hasGenlockStatusLocked, genlockStatusLocked_, writer);
          PrintField("genlock_wait_timeout", hasGenlockWaitTimeout, genlockWaitTimeout_, writer);
        }
        #region MessageLite methods
        /// <summary>
        /// Parses through a fresh builder and BuildParsed. With no required fields, only malformed
        /// bytes can make the overloads fail.
        /// </summary>
        public static genlock_input_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static genlock_input_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static genlock_input_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static genlock_input_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static genlock_input_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static genlock_input_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static genlock_input_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static genlock_input_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static genlock_input_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static genlock_input_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        #endregion
        
        /// <summary>
        /// There is no list to freeze, so the same instance is returned.
        /// </summary>
        private genlock_input_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(genlock_input_type prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Runs ExtOutput's static initialization before this type is used; the comparison result
        /// is ignored.
        /// </summary>
        static genlock_input_type() {
          object.ReferenceEquals(ExtOutput.Descriptor, null);
        }
        
        /// <summary>
        /// Copy-on-write builder for the genlock entry, also used as the sub-builder when the
        /// top-level parser merges repeated genlock records.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<genlock_input_type, Builder> {
          private bool resultIsReadOnly;
          private genlock_input_type result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          
          internal Builder(genlock_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Copies a shared or built instance into a private one before the first write, clearing
          /// the flag first so the nested merge does not copy again.
          /// </summary>
          private genlock_input_type PrepareBuilder() {
            if (resultIsReadOnly) {
              genlock_input_type original = result;
              result = new genlock_input_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override genlock_input_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          
          /// <summary>
          /// Shares a read-only result between both builders; otherwise merges it into a new
          /// builder.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override genlock_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Returns this builder's instance as the built message and marks it read-only. Later
          /// edits work on a fresh copy, so the returned entry keeps its values.
          /// </summary>
          public override genlock_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is genlock_input_type) {
              return MergeFrom((genlock_input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Each field present in other overwrites this builder's value, and absent fields are
          /// left alone. For example, {enabled=true} merged into {offset=5} gives both.
          /// </summary>
          public override Builder MergeFrom(genlock_input_type other) {
            // A reference check against the shared empty entry skips both the merge and the copy.
            if (other == global::FrameWork.Data.Ext.Output.input_settings.Types.genlock_input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasGenlockEnabled) {
              GenlockEnabled = other.GenlockEnabled;
            }
            if (other.HasGenlockOffset) {
              GenlockOffset = other.GenlockOffset;
            }
            if (other.HasVerticalFrameDelay) {
              VerticalFrameDelay = other.VerticalFrameDelay;
            }
            if (other.HasHorizontalFrameDelay) {
              HorizontalFrameDelay = other.HorizontalFrameDelay;
            }
            if (other.HasVerticalFrameDelay2) {
              VerticalFrameDelay2 = other.VerticalFrameDelay2;
            }
            if (other.HasHorizontalFrameDelay2) {
              HorizontalFrameDelay2 = other.HorizontalFrameDelay2;
            }
            if (other.HasGenlockStatusLocked) {
              GenlockStatusLocked = other.GenlockStatusLocked;
            }
            if (other.HasGenlockWaitTimeout) {
              GenlockWaitTimeout = other.GenlockWaitTimeout;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads until the input ends or an end-group tag arrives. Names map to tags through the
          /// sorted array, unknown data goes to ParseUnknownField, and tag 0 throws.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag = 0;
            string field_name = null;
            while (input.ReadTag(out tag, out field_name)) {
              if (tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_genlockInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if (field_ordinal >= 0) {
                  tag = _genlockInputTypeFieldTags[field_ordinal];
                } else {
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
                case 800: {
                  // Tag 800 is field 100 as a varint bool.
                  result.hasGenlockEnabled = input.ReadBool(ref result.genlockEnabled_);
                  break;
                }
                case 880: {
                  // Tag 880 is field 110 as an unsigned varint; a repeated record keeps the last
                  // value.
                  result.hasGenlockOffset = input.ReadUInt64(ref result.genlockOffset_);
                  break;
                }
                case 961: {
                  // Tag 961 is field 120 as a fixed 64-bit double.
                  result.hasVerticalFrameDelay = input.ReadDouble(ref result.verticalFrameDelay_);
                  break;
                }
                case 1001: {
                  // Tag 1001 is field 125: 125 << 3 | 1.
                  result.hasVerticalFrameDelay2 = input.ReadDouble(ref result.verticalFrameDelay2_);
                  break;
                }
                case 1041: {
                  // Tag 1041 is field 130: 130 << 3 | 1.
                  result.hasHorizontalFrameDelay = input.ReadDouble(ref result.horizontalFrameDelay_);
                  break;
                }
                case 1081: {
                  // Tag 1081 is field 135: 135 << 3 | 1.
                  result.hasHorizontalFrameDelay2 = input.ReadDouble(ref result.horizontalFrameDelay2_);
                  break;
                }
                case 1120: {
                  // Tag 1120 is field 140 as a varint bool.
                  result.hasGenlockStatusLocked = input.ReadBool(ref result.genlockStatusLocked_);
                  break;
                }
                case 1200: {
                  // Tag 1200 is field 150 as a varint bool.
                  result.hasGenlockWaitTimeout = input.ReadBool(ref result.genlockWaitTimeout_);
                  break;
                }
              }
            }
            return this;
          }
          
          #region genlock_input_type
          public bool HasGenlockEnabled {
            get { return result.hasGenlockEnabled; }
          }
          public bool GenlockEnabled {
            get { return result.GenlockEnabled; }
            set { SetGenlockEnabled(value); }
          }
          /// <summary>
          /// Marks the field present even for false, so an explicit false is written and compared.
          /// </summary>
          public Builder SetGenlockEnabled(bool value) {
            PrepareBuilder();
            result.hasGenlockEnabled = true;
            result.genlockEnabled_ = value;
            return this;
          }
          public Builder ClearGenlockEnabled() {
            PrepareBuilder();
            result.hasGenlockEnabled = false;
            result.genlockEnabled_ = false;
            return this;
          }
          
          public bool HasGenlockOffset {
            get { return result.hasGenlockOffset; }
          }
          [global::System.CLSCompliant(false)]
          public ulong GenlockOffset {
            get { return result.GenlockOffset; }
            set { SetGenlockOffset(value); }
          }
          [global::System.CLSCompliant(false)]
          public Builder SetGenlockOffset(ulong value) {
            PrepareBuilder();
            result.hasGenlockOffset = true;
            result.genlockOffset_ = value;
            return this;
          }
          public Builder ClearGenlockOffset() {
            PrepareBuilder();
            result.hasGenlockOffset = false;
            // Resets to zero and clears the flag, so the offset is neither written nor counted in
            // Equals.
            result.genlockOffset_ = 0UL;
            return this;
          }
          
          public bool HasVerticalFrameDelay {
            get { return result.hasVerticalFrameDelay; }
          }
          public double VerticalFrameDelay {
            get { return result.VerticalFrameDelay; }
            set { SetVerticalFrameDelay(value); }
          }
          /// <summary>
          /// Any double is stored, including NaN or infinities, and the field is marked present.
          /// </summary>
          public Builder SetVerticalFrameDelay(double value) {
            PrepareBuilder();
            result.hasVerticalFrameDelay = true;
            result.verticalFrameDelay_ = value;
            return this;
          }
          public Builder ClearVerticalFrameDelay() {
            PrepareBuilder();
            result.hasVerticalFrameDelay = false;
            // Resets to 0 and marks the field absent.
            result.verticalFrameDelay_ = 0D;
            return this;
          }
          
          public bool HasHorizontalFrameDelay {
            get { return result.hasHorizontalFrameDelay; }
          }
          public double HorizontalFrameDelay {
            get { return result.HorizontalFrameDelay; }
            set { SetHorizontalFrameDelay(value); }
          }
          public Builder SetHorizontalFrameDelay(double value) {
            PrepareBuilder();
            result.hasHorizontalFrameDelay = true;
            result.horizontalFrameDelay_ = value;
            return this;
          }
          public Builder ClearHorizontalFrameDelay() {
            PrepareBuilder();
            result.hasHorizontalFrameDelay = false;
            result.horizontalFrameDelay_ = 0D;
            return this;
          }
          
          public bool HasVerticalFrameDelay2 {
            get { return result.hasVerticalFrameDelay2; }
          }
          public double VerticalFrameDelay2 {
            get { return result.VerticalFrameDelay2; }
            set { SetVerticalFrameDelay2(value); }
          }
          public Builder SetVerticalFrameDelay2(double value) {
            PrepareBuilder();
            result.hasVerticalFrameDelay2 = true;
            result.verticalFrameDelay2_ = value;
            return this;
          }
          public Builder ClearVerticalFrameDelay2() {
            PrepareBuilder();
            result.hasVerticalFrameDelay2 = false;
            result.verticalFrameDelay2_ = 0D;
            return this;
          }
          
          public bool HasHorizontalFrameDelay2 {
            get { return result.hasHorizontalFrameDelay2; }
          }
          public double HorizontalFrameDelay2 {
            get { return result.HorizontalFrameDelay2; }
            set { SetHorizontalFrameDelay2(value); }
          }
          /// <summary>
          /// Sets field 135, which WriteTo emits after field 130 and before 140.
          /// </summary>
          public Builder SetHorizontalFrameDelay2(double value) {
            PrepareBuilder();
            result.hasHorizontalFrameDelay2 = true;
            result.horizontalFrameDelay2_ = value;
            return this;
          }
          public Builder ClearHorizontalFrameDelay2() {
            PrepareBuilder();
            result.hasHorizontalFrameDelay2 = false;
            result.horizontalFrameDelay2_ = 0D;
            return this;
          }
          
          public bool HasGenlockStatusLocked {
            get { return result.hasGenlockStatusLocked; }
          }
          public bool GenlockStatusLocked {
            get { return result.GenlockStatusLocked; }
            set { SetGenlockStatusLocked(value); }
          }
          public Builder SetGenlockStatusLocked(bool value) {
            PrepareBuilder();
            result.hasGenlockStatusLocked = true;
            result.genlockStatusLocked_ = value;
            return this;
          }
          /// <summary>
          /// Resets to false and clears the flag, so the field drops out of WriteTo, SerializedSize
          /// and Equals.
          /// </summary>
          public Builder ClearGenlockStatusLocked() {
            PrepareBuilder();
            result.hasGenlockStatusLocked = false;
            result.genlockStatusLocked_ = false;
            return this;
          }
          
          public bool HasGenlockWaitTimeout {
            get { return result.hasGenlockWaitTimeout; }
          }
          public bool GenlockWaitTimeout {
            get { return result.GenlockWaitTimeout; }
            set { SetGenlockWaitTimeout(value); }
          }
          public Builder SetGenlockWaitTimeout(bool value) {
            PrepareBuilder();
            result.hasGenlockWaitTimeout = true;
            result.genlockWaitTimeout_ = value;
            return this;
          }
          /// <summary>
          /// Clears the flag along with the value, so the entry no longer reports this field as
          /// present.
          /// </summary>
          public Builder ClearGenlockWaitTimeout() {
            PrepareBuilder();
            result.hasGenlockWaitTimeout = false;
            result.genlockWaitTimeout_ = false;
            return this;
          }
          #endregion

        }
      }
    }
    #endregion
    
  }
}
