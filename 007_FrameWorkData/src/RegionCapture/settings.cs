/*
 * Holds capture settings as Protocol Buffers messages: a top-level list of presets, where each
 * preset carries an active flag, texts for a name, application, executable path and browser URL,
 * an auto-assign flag, a window width and height, and its own list of regions, and each region
 * carries four integer edges, a name, an assigned input number and an auto-assignable flag. Every
 * message type pairs an immutable instance with a Builder that copies on the first write. Parsing
 * runs through the Builder's MergeFrom loop, which dispatches on wire tags. Writing goes through
 * WriteTo, and its byte count through SerializedSize, which caches its result on the message.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.RegionCapture {
  /// <summary>
  /// Top-level message with one repeated field of presets. Instances come from the shared default
  /// instance, from a Builder, or from the static parse methods, and the presets list is made
  /// read-only when a Builder hands the message out.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
    /// <summary>
    /// Shared empty message, already read-only. New and cleared Builders point at it until their
    /// first write, and MergeFrom returns at once when given it.
    /// </summary>
    private static readonly settings defaultInstance = new settings().MakeReadOnly();
    /// <summary>
    /// Field names sorted in ordinal order, with the wire tags at the same positions below.
    /// MergeFrom finds names here with Array.BinarySearch, so an entry added out of order would
    /// make lookups miss and send known fields to ParseUnknownField.
    /// </summary>
    private static readonly string[] _settingsFieldNames = new string[] { "regioncapture_presets" };
    /// <summary>
    /// Wire tag is the field number shifted left by three, ORed with the wire type: field 1 with
    /// length-delimited type 2 gives 1*8+2 = 10, which MergeFrom matches in its switch.
    /// </summary>
    private static readonly uint[] _settingsFieldTags = new uint[] { 10 };

    public const int RegioncapturePresetsFieldNumber = 1;
    /// <summary>
    /// Backing list for the presets. Builders change it only on their own private copy, and
    /// MakeReadOnly freezes it before the message is returned from BuildPartial.
    /// </summary>
    private pbc::PopsicleList<global::FrameWork.Data.RegionCapture.settings.Types.preset_type> regioncapturePresets_ = new pbc::PopsicleList<global::FrameWork.Data.RegionCapture.settings.Types.preset_type>();
    /// <summary>
    /// Minus one means the size has not been worked out yet. SerializedSize fills it in on first
    /// use and returns the stored value after that.
    /// </summary>
    private int memoizedSerializedSize = -1;

    static settings() {
      // The comparison's result is thrown away. Reading the static Descriptor member makes the
      // RegionCapture type run its static initialization before this message type is used.
      object.ReferenceEquals(FrameWork.Data.RegionCapture.RegionCapture.Descriptor, null);
    }
    
    /// <summary>
    /// Private, so outside code gets instances only through DefaultInstance, a Builder or
    /// ParseFrom.
    /// </summary>
    private settings() { }
    
    public static settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override settings ThisMessage {
      get { return this; }
    }
    
    /// <summary>
    /// Returns the backing list itself rather than a copy. On a message a Builder has handed out,
    /// that list has been made read-only.
    /// </summary>
    public global::System.Collections.Generic.IList<global::FrameWork.Data.RegionCapture.settings.Types.preset_type> RegioncapturePresetsList {
      get { return regioncapturePresets_; }
    }
    public int RegioncapturePresetsCount {
      get { return regioncapturePresets_.Count; }
    }
    /// <summary>
    /// Index must be within 0 to RegioncapturePresetsCount minus one; the list indexer decides what
    /// happens otherwise.
    /// </summary>
    public global::FrameWork.Data.RegionCapture.settings.Types.preset_type GetRegioncapturePresets(int index) {
      return regioncapturePresets_[index];
    }
    
    /// <summary>
    /// No field is required, so this returns true with no checks, and building or parsing never
    /// fails because a value is missing.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _settingsFieldNames;
      // An empty list writes nothing at all, so the default instance serializes to zero bytes.
      // Otherwise each preset is written as its own length-delimited record under field 1.
      if (regioncapturePresets_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], regioncapturePresets_);
      }
    }
    
    /// <summary>
    /// Sums the encoded length of every preset. For example, one preset whose own size is 6 costs 1
    /// tag byte, 1 length byte and 6 body bytes, 8 in all. The total is stored so later calls skip
    /// the loop.
    /// </summary>
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.RegionCapture.settings.Types.preset_type element in RegioncapturePresetsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    /// <summary>
    /// Starts from the type's hash and XORs in each preset's hash. Messages that Equals calls equal
    /// hold the same elements, so they get equal hashes.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach (global::FrameWork.Data.RegionCapture.settings.Types.preset_type i in regioncapturePresets_)
        hash ^= i.GetHashCode();

      return hash;
    }

    /// <summary>
    /// Equal only when the other object is also a settings with the same number of presets and each
    /// pair matches at the same position, so one list in a different order is not equal.
    /// </summary>
    public override bool Equals(object obj) {
      settings other = obj as settings;
      if (other == null) return false;
      if (regioncapturePresets_.Count != other.regioncapturePresets_.Count) return false;
      for (int ix=0; ix < regioncapturePresets_.Count; ix++)
        if (!regioncapturePresets_[ix].Equals(other.regioncapturePresets_[ix])) return false;
      return true;
    }
    
    /// <summary>
    /// Writes the list in readable text form under the field's schema name.
    /// </summary>
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("regioncapture_presets", regioncapturePresets_, writer);
    }

    /// <summary>
    /// Each ParseFrom overload makes a fresh Builder, merges the input into it and returns
    /// BuildParsed's message; the overloads differ only in the input source and the extension
    /// registry passed on.
    /// </summary>
    public static settings ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static settings ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static settings ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// Reads a length prefix first and then exactly that many bytes, so several messages can sit
    /// one after another in one stream.
    /// </summary>
    public static settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }
    public static settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }
    public static settings ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// Freezes the presets list and returns the same instance, so the call can sit in an
    /// initializer or a return statement.
    /// </summary>
    private settings MakeReadOnly() {
      regioncapturePresets_.MakeReadOnly();
      return this;
    }
    public static Builder CreateBuilder() { return new Builder(); }
    /// <summary>
    /// The new Builder shares this instance until its first write, so turning a message into a
    /// builder costs nothing until it is changed.
    /// </summary>
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(settings prototype) {
      return new Builder(prototype);
    }
    
    /// <summary>
    /// Copy-on-write builder: result points at a shared read-only message until a setter, adder or
    /// merge calls PrepareBuilder, which swaps in a private copy.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<settings, Builder> {
      /// <summary>
      /// True while result is shared (the default instance, a prototype or a message already
      /// returned by BuildPartial) and so must not be written to.
      /// </summary>
      private bool resultIsReadOnly;
      private settings result;

      protected override Builder ThisBuilder {
        get { return this; }
      }

      /// <summary>
      /// Starts from the shared empty message; nothing is allocated until the first change.
      /// </summary>
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Shares the given message as is. The read-only flag makes the first write copy it instead
      /// of changing the caller's message.
      /// </summary>
      internal Builder(settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Makes result writable. If result is shared, a new empty message replaces it and the old
      /// contents are merged back in. The flag is cleared before that merge because MergeFrom calls
      /// PrepareBuilder again, and with the flag still set that inner call would recurse without
      /// end.
      /// </summary>
      private settings PrepareBuilder() {
        if (resultIsReadOnly) {
          settings original = result;
          result = new settings();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      /// <summary>
      /// The base builder reaches the message through this property, so it always gets the private
      /// writable copy.
      /// </summary>
      protected override settings MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Drops any changes by pointing back at the shared empty message; the old private copy is
      /// left behind.
      /// </summary>
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A shared result can be shared by the clone as well. A private one is merged into a fresh
      /// Builder so the two builders never write to the same instance.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override settings DefaultInstanceForType {
        get { return global::FrameWork.Data.RegionCapture.settings.DefaultInstance; }
      }
      
      /// <summary>
      /// Hands out result and marks it shared again, so a later change on this Builder copies first
      /// and the returned message stays as it was. Calling it twice without changes in between
      /// returns the same instance.
      /// </summary>
      public override settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      /// <summary>
      /// Type-specific merge for settings; any other message kind is handed to the base builder.
      /// </summary>
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is settings) {
          return MergeFrom((settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      /// <summary>
      /// Appends the other message's presets to this one's; nothing is replaced. For example, a
      /// builder holding 2 presets merged with a message holding 3 ends up with 5 in the other
      /// message's order after its own.
      /// </summary>
      public override Builder MergeFrom(settings other) {
        if (other == global::FrameWork.Data.RegionCapture.settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.regioncapturePresets_.Count != 0) {
          result.regioncapturePresets_.Add(other.regioncapturePresets_);
        }
        return this;
      }
      
      /// <summary>
      /// Same as the overload below with an empty extension registry.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Reads tags until the input reports none left. Each known tag fills the matching field,
      /// unknown tags go to ParseUnknownField, and an end-group tag stops early so the caller
      /// reading an enclosing group can take over.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          // Input that reports a field name with tag 0 is looked up by name. A hit gives the tag
          // from the parallel array, for example "regioncapture_presets" gives 10, and a miss
          // skips the field and reads on.
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_settingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _settingsFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch (tag) {
            // Zero is never a valid tag, so the parse fails here.
            case 0: {
              throw pb::InvalidProtocolBufferException.InvalidTag();
            }
            default: {
              // An end-group tag means this message was read as part of a group, so control
              // returns to the caller without reading further.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
            case 10: {
              // Parses the nested preset and appends it, so repeated occurrences of tag 10 add to
              // the list rather than replace it.
              input.ReadMessageArray(tag, field_name, result.regioncapturePresets_, global::FrameWork.Data.RegionCapture.settings.Types.preset_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      /// <summary>
      /// Returns the writable list after PrepareBuilder, so edits made through it land directly in
      /// the builder's private message.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.RegionCapture.settings.Types.preset_type> RegioncapturePresetsList {
        get { return PrepareBuilder().regioncapturePresets_; }
      }
      /// <summary>
      /// Reads result without calling PrepareBuilder, so looking at counts or elements never copies
      /// the message.
      /// </summary>
      public int RegioncapturePresetsCount {
        get { return result.RegioncapturePresetsCount; }
      }
      public global::FrameWork.Data.RegionCapture.settings.Types.preset_type GetRegioncapturePresets(int index) {
        return result.GetRegioncapturePresets(index);
      }
      /// <summary>
      /// Replaces the preset at an existing position. A null value throws before any copy is made,
      /// and the index must already be within the list.
      /// </summary>
      public Builder SetRegioncapturePresets(int index, global::FrameWork.Data.RegionCapture.settings.Types.preset_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.regioncapturePresets_[index] = value;
        return this;
      }
      /// <summary>
      /// Builds the given preset builder at this call and stores that message, so later changes to
      /// that builder do not reach this list.
      /// </summary>
      public Builder SetRegioncapturePresets(int index, global::FrameWork.Data.RegionCapture.settings.Types.preset_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.regioncapturePresets_[index] = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Null is refused before the copy, so a failed call leaves result untouched.
      /// </summary>
      public Builder AddRegioncapturePresets(global::FrameWork.Data.RegionCapture.settings.Types.preset_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.regioncapturePresets_.Add(value);
        return this;
      }
      public Builder AddRegioncapturePresets(global::FrameWork.Data.RegionCapture.settings.Types.preset_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.regioncapturePresets_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends every element of the sequence in enumeration order.
      /// </summary>
      public Builder AddRangeRegioncapturePresets(scg::IEnumerable<global::FrameWork.Data.RegionCapture.settings.Types.preset_type> values) {
        PrepareBuilder();
        result.regioncapturePresets_.Add(values);
        return this;
      }
      /// <summary>
      /// Empties the private copy's list; the shared message it came from keeps its presets.
      /// </summary>
      public Builder ClearRegioncapturePresets() {
        PrepareBuilder();
        result.regioncapturePresets_.Clear();
        return this;
      }
    }
    
    ///Container for the nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class Types {
      /// <summary>
      /// One rectangular region given by four integer edges, with a name, an assigned input number
      /// and an auto-assignable flag. Every field has its own has-flag, so an explicit zero is told
      /// apart from a field never set.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class region_type : pb::GeneratedMessageLite<region_type, region_type.Builder> {
        /// <summary>
        /// Shared empty region with every has-flag false and every value at its default.
        /// </summary>
        private static readonly region_type defaultInstance = new region_type().MakeReadOnly();
        /// <summary>
        /// Names in ordinal order, so their positions do not follow field numbers; WriteTo indexes
        /// this array by position, for example [3] for left.
        /// </summary>
        private static readonly string[] _regionTypeFieldNames = new string[] { "assigned_input", "auto_assignable", "bottom", "left", "name", "right", "top" };
        /// <summary>
        /// Each tag is the field number times eight plus the wire type: left is 10*8+0 = 80 and
        /// name is 50*8+2 = 402, the length-delimited type for text.
        /// </summary>
        private static readonly uint[] _regionTypeFieldTags = new uint[] { 480, 560, 320, 80, 402, 240, 160 };

        /// <summary>
        /// Field numbers are used as they stand by WriteTo and SerializedSize; the tag array above
        /// and the MergeFrom cases must change along with them.
        /// </summary>
        public const int LeftFieldNumber = 10;
        /// <summary>
        /// Set only when a value was given, by a setter, a merge or a parse. WriteTo,
        /// SerializedSize, Equals and GetHashCode all skip the field while it is false.
        /// </summary>
        private bool hasLeft;
        private int left_;
        public const int TopFieldNumber = 20;
        private bool hasTop;
        private int top_;
        public const int RightFieldNumber = 30;
        private bool hasRight;
        private int right_;
        public const int BottomFieldNumber = 40;
        private bool hasBottom;
        private int bottom_;
        public const int NameFieldNumber = 50;
        private bool hasName;
        /// <summary>
        /// Starts as the empty string rather than null, so Name is never null even when no name was
        /// set.
        /// </summary>
        private string name_ = "";
        public const int AssignedInputFieldNumber = 60;
        private bool hasAssignedInput;
        private int assignedInput_;
        public const int AutoAssignableFieldNumber = 70;
        private bool hasAutoAssignable;
        private bool autoAssignable_;
        /// <summary>
        /// Minus one means not yet worked out; see SerializedSize.
        /// </summary>
        private int memoizedSerializedSize = -1;

        static region_type() {
          // Touches RegionCapture.Descriptor so that type's static setup runs first; the result is
          // not used.
          object.ReferenceEquals(FrameWork.Data.RegionCapture.RegionCapture.Descriptor, null);
        }
        
        private region_type() { }
        
        public static region_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override region_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override region_type ThisMessage {
          get { return this; }
        }
        
        /// <summary>
        /// Tells an unset edge from one set to zero; Left alone returns 0 in both cases.
        /// </summary>
        public bool HasLeft {
          get { return hasLeft; }
        }
        public int Left {
          get { return left_; }
        }
        
        public bool HasTop {
          get { return hasTop; }
        }
        public int Top {
          get { return top_; }
        }
        
        public bool HasRight {
          get { return hasRight; }
        }
        public int Right {
          get { return right_; }
        }
        
        public bool HasBottom {
          get { return hasBottom; }
        }
        public int Bottom {
          get { return bottom_; }
        }
        
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        
        public bool HasAssignedInput {
          get { return hasAssignedInput; }
        }
        public int AssignedInput {
          get { return assignedInput_; }
        }
        
        public bool HasAutoAssignable {
          get { return hasAutoAssignable; }
        }
        public bool AutoAssignable {
          get { return autoAssignable_; }
        }
        
        /// <summary>
        /// No field is required, so this always returns true.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Writes only fields whose has-flag is set, in field-number order. A region with only Left
        /// set to 0 still writes that field, while an empty region writes nothing.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _regionTypeFieldNames;
          if (hasLeft) {
            // field_names[3] is "left" in the sorted names array; the position, not the field
            // number, picks the name.
            output.WriteInt32(10, field_names[3], Left);
          }
          if (hasTop) {
            output.WriteInt32(20, field_names[6], Top);
          }
          if (hasRight) {
            output.WriteInt32(30, field_names[5], Right);
          }
          if (hasBottom) {
            output.WriteInt32(40, field_names[2], Bottom);
          }
          if (hasName) {
            // Text is written with a length prefix under field 50, wire tag 402.
            output.WriteString(50, field_names[4], Name);
          }
          if (hasAssignedInput) {
            output.WriteInt32(60, field_names[0], AssignedInput);
          }
          if (hasAutoAssignable) {
            output.WriteBool(70, field_names[1], AutoAssignable);
          }
        }
        
        /// <summary>
        /// Adds the cost of each set field. For example, Left = 5 costs 1 tag byte and 1 value
        /// byte, 2 in all, while Top = 5 costs 3, because tag 160 needs two varint bytes. A
        /// negative int32 value takes ten bytes.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasLeft) {
              size += pb::CodedOutputStream.ComputeInt32Size(10, Left);
            }
            if (hasTop) {
              size += pb::CodedOutputStream.ComputeInt32Size(20, Top);
            }
            if (hasRight) {
              size += pb::CodedOutputStream.ComputeInt32Size(30, Right);
            }
            if (hasBottom) {
              size += pb::CodedOutputStream.ComputeInt32Size(40, Bottom);
            }
            if (hasName) {
              // Costs the tag, the length prefix and the text bytes: name "abc" is 2 + 1 + 3 = 6.
              size += pb::CodedOutputStream.ComputeStringSize(50, Name);
            }
            if (hasAssignedInput) {
              size += pb::CodedOutputStream.ComputeInt32Size(60, AssignedInput);
            }
            if (hasAutoAssignable) {
              size += pb::CodedOutputStream.ComputeBoolSize(70, AutoAssignable);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// XORs in only the fields that are set, so an unset field and one set to its default give
        /// different hashes.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasLeft) hash ^= left_.GetHashCode();
          if (hasTop) hash ^= top_.GetHashCode();
          if (hasRight) hash ^= right_.GetHashCode();
          if (hasBottom) hash ^= bottom_.GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasAssignedInput) hash ^= assignedInput_.GetHashCode();
          if (hasAutoAssignable) hash ^= autoAssignable_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Two regions match only when every has-flag agrees and every set value is equal. Left set
        /// to 0 on one and left unset on the other counts as different.
        /// </summary>
        public override bool Equals(object obj) {
          region_type other = obj as region_type;
          if (other == null) return false;
          if (hasLeft != other.hasLeft || (hasLeft && !left_.Equals(other.left_))) return false;
          if (hasTop != other.hasTop || (hasTop && !top_.Equals(other.top_))) return false;
          if (hasRight != other.hasRight || (hasRight && !right_.Equals(other.right_))) return false;
          if (hasBottom != other.hasBottom || (hasBottom && !bottom_.Equals(other.bottom_))) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasAssignedInput != other.hasAssignedInput || (hasAssignedInput && !assignedInput_.Equals(other.assignedInput_))) return false;
          if (hasAutoAssignable != other.hasAutoAssignable || (hasAutoAssignable && !autoAssignable_.Equals(other.autoAssignable_))) return false;
          return true;
        }
        
        /// <summary>
        /// Each PrintField call gets the has-flag, so unset fields can be left out of the text.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("left", hasLeft, left_, writer);
          PrintField("top", hasTop, top_, writer);
          PrintField("right", hasRight, right_, writer);
          PrintField("bottom", hasBottom, bottom_, writer);
          PrintField("name", hasName, name_, writer);
          PrintField("assigned_input", hasAssignedInput, assignedInput_, writer);
          PrintField("auto_assignable", hasAutoAssignable, autoAssignable_, writer);
        }
        
        /// <summary>
        /// Each overload parses through a fresh Builder and returns BuildParsed's message; they
        /// differ only in the input and registry.
        /// </summary>
        public static region_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static region_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static region_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static region_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static region_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static region_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// Reads a length prefix and then that many bytes, so several regions can follow one
        /// another in a stream.
        /// </summary>
        public static region_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static region_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static region_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static region_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// There is no list to freeze, so this only returns the instance; whether it may change is
        /// tracked by the Builder's flag alone.
        /// </summary>
        private region_type MakeReadOnly() {
          return this;
        }
        /// <summary>
        /// CreateBuilder starts empty; ToBuilder and CreateBuilder(prototype) start from a message
        /// they share until the first write.
        /// </summary>
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(region_type prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Copy-on-write builder for regions: reads go to result directly, and every write first
        /// calls PrepareBuilder.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : pb::GeneratedBuilderLite<region_type, Builder> {
          /// <summary>
          /// True while result is shared and must be copied before a write.
          /// </summary>
          private bool resultIsReadOnly;
          private region_type result;

          protected override Builder ThisBuilder {
            get { return this; }
          }

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Keeps the caller's region as the starting point without copying it.
          /// </summary>
          internal Builder(region_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Swaps a shared result for a new region with the same contents. The flag is cleared
          /// before MergeFrom because MergeFrom calls back here, and clearing it first stops that
          /// call from copying again.
          /// </summary>
          private region_type PrepareBuilder() {
            if (resultIsReadOnly) {
              region_type original = result;
              result = new region_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override region_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          /// <summary>
          /// Goes back to the shared empty region, dropping all field values.
          /// </summary>
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          
          /// <summary>
          /// Shares a read-only result; otherwise copies it into a fresh builder so the two never
          /// write to the same message.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override region_type DefaultInstanceForType {
            get { return global::FrameWork.Data.RegionCapture.settings.Types.region_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Returns result and marks it shared, so a later change on this Builder copies first and
          /// the returned region does not change.
          /// </summary>
          public override region_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          /// <summary>
          /// Regions merge field by field; any other message type goes to the base builder.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is region_type) {
              return MergeFrom((region_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Copies each field that is set on the other region and overwrites the value here;
          /// fields unset there keep their current values. Merging the shared empty region returns
          /// at once.
          /// </summary>
          public override Builder MergeFrom(region_type other) {
            if (other == global::FrameWork.Data.RegionCapture.settings.Types.region_type.DefaultInstance) return this;
            PrepareBuilder();
            // Assigns through the builder's property setters, which call PrepareBuilder again;
            // that is a no-op here because the copy was made just above.
            if (other.HasLeft) {
              Left = other.Left;
            }
            if (other.HasTop) {
              Top = other.Top;
            }
            if (other.HasRight) {
              Right = other.Right;
            }
            if (other.HasBottom) {
              Bottom = other.Bottom;
            }
            if (other.HasName) {
              Name = other.Name;
            }
            if (other.HasAssignedInput) {
              AssignedInput = other.AssignedInput;
            }
            if (other.HasAutoAssignable) {
              AutoAssignable = other.AutoAssignable;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads tags until input runs out, fills fields by tag, stops on an end-group tag and
          /// passes unknown tags to ParseUnknownField.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              // Resolves a reported field name to its tag through the sorted names array, for
              // example "top" to 160. An unknown name is skipped and the loop reads on.
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_regionTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _regionTypeFieldTags[field_ordinal];
                else {
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  continue;
                }
              }
              switch (tag) {
                // Tag zero is not valid and fails the parse.
                case 0: {
                  throw pb::InvalidProtocolBufferException.InvalidTag();
                }
                default: {
                  // An end-group tag hands control back to the caller that is reading the
                  // enclosing group.
                  if (pb::WireFormat.IsEndGroupTag(tag)) {
                    return this;
                  }
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  break;
                }
                // Tag 80 is field 10 as a varint. The has-flag takes the read's return value, and
                // a later repeat of the same tag overwrites the earlier value.
                case 80: {
                  result.hasLeft = input.ReadInt32(ref result.left_);
                  break;
                }
                case 160: {
                  result.hasTop = input.ReadInt32(ref result.top_);
                  break;
                }
                case 240: {
                  result.hasRight = input.ReadInt32(ref result.right_);
                  break;
                }
                case 320: {
                  result.hasBottom = input.ReadInt32(ref result.bottom_);
                  break;
                }
                // Tag 402 is field 50 as length-delimited text.
                case 402: {
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 480: {
                  result.hasAssignedInput = input.ReadInt32(ref result.assignedInput_);
                  break;
                }
                // Tag 560 is field 70 as a varint read as a bool.
                case 560: {
                  result.hasAutoAssignable = input.ReadBool(ref result.autoAssignable_);
                  break;
                }
              }
            }
            
            
            return this;
          }
          
          
          /// <summary>
          /// Reads result's flag directly without copying.
          /// </summary>
          public bool HasLeft {
            get { return result.hasLeft; }
          }
          /// <summary>
          /// The setter goes through SetLeft, so assigning the property also copies a shared result
          /// first.
          /// </summary>
          public int Left {
            get { return result.Left; }
            set { SetLeft(value); }
          }
          /// <summary>
          /// Sets the flag and the value together, so a set value of 0 is still written out.
          /// </summary>
          public Builder SetLeft(int value) {
            PrepareBuilder();
            result.hasLeft = true;
            result.left_ = value;
            return this;
          }
          /// <summary>
          /// Clears the flag and puts the value back to 0, so the field drops out of WriteTo,
          /// Equals and the hash.
          /// </summary>
          public Builder ClearLeft() {
            PrepareBuilder();
            result.hasLeft = false;
            result.left_ = 0;
            return this;
          }
          
          public bool HasTop {
            get { return result.hasTop; }
          }
          public int Top {
            get { return result.Top; }
            set { SetTop(value); }
          }
          public Builder SetTop(int value) {
            PrepareBuilder();
            result.hasTop = true;
            result.top_ = value;
            return this;
          }
          public Builder ClearTop() {
            PrepareBuilder();
            result.hasTop = false;
            result.top_ = 0;
            return this;
          }
          
          public bool HasRight {
            get { return result.hasRight; }
          }
          public int Right {
            get { return result.Right; }
            set { SetRight(value); }
          }
          public Builder SetRight(int value) {
            PrepareBuilder();
            result.hasRight = true;
            result.right_ = value;
            return this;
          }
          public Builder ClearRight() {
            PrepareBuilder();
            result.hasRight = false;
            result.right_ = 0;
            return this;
          }
          
          public bool HasBottom {
            get { return result.hasBottom; }
          }
          public int Bottom {
            get { return result.Bottom; }
            set { SetBottom(value); }
          }
          public Builder SetBottom(int value) {
            PrepareBuilder();
            result.hasBottom = true;
            result.bottom_ = value;
            return this;
          }
          public Builder ClearBottom() {
            PrepareBuilder();
            result.hasBottom = false;
            result.bottom_ = 0;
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
          /// Null is refused before PrepareBuilder, so a failed call leaves the builder unchanged.
          /// Use ClearName to remove the name.
          /// </summary>
          public Builder SetName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasName = true;
            result.name_ = value;
            return this;
          }
          /// <summary>
          /// Resets to the empty string, matching a fresh region, and clears the flag.
          /// </summary>
          public Builder ClearName() {
            PrepareBuilder();
            result.hasName = false;
            result.name_ = "";
            return this;
          }
          
          public bool HasAssignedInput {
            get { return result.hasAssignedInput; }
          }
          public int AssignedInput {
            get { return result.AssignedInput; }
            set { SetAssignedInput(value); }
          }
          public Builder SetAssignedInput(int value) {
            PrepareBuilder();
            result.hasAssignedInput = true;
            result.assignedInput_ = value;
            return this;
          }
          public Builder ClearAssignedInput() {
            PrepareBuilder();
            result.hasAssignedInput = false;
            result.assignedInput_ = 0;
            return this;
          }
          
          public bool HasAutoAssignable {
            get { return result.hasAutoAssignable; }
          }
          public bool AutoAssignable {
            get { return result.AutoAssignable; }
            set { SetAutoAssignable(value); }
          }
          /// <summary>
          /// Setting false still marks the field as set, so it is written as an explicit false.
          /// </summary>
          public Builder SetAutoAssignable(bool value) {
            PrepareBuilder();
            result.hasAutoAssignable = true;
            result.autoAssignable_ = value;
            return this;
          }
          /// <summary>
          /// Clears the flag and sets the value back to false.
          /// </summary>
          public Builder ClearAutoAssignable() {
            PrepareBuilder();
            result.hasAutoAssignable = false;
            result.autoAssignable_ = false;
            return this;
          }
        }
      }
      
      /// <summary>
      /// A preset: an active flag, four text fields, an auto-assign flag, a window width and
      /// height, and a repeated list of regions. Scalar fields carry has-flags, while the region
      /// list is empty by default.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class preset_type : pb::GeneratedMessageLite<preset_type, preset_type.Builder> {
        /// <summary>
        /// Shared empty preset whose regions list is already read-only.
        /// </summary>
        private static readonly preset_type defaultInstance = new preset_type().MakeReadOnly();
        /// <summary>
        /// Sorted ordinally so MergeFrom can binary search it: "window_height" comes before
        /// "window_width" because 'h' sorts before 'w'.
        /// </summary>
        private static readonly string[] _presetTypeFieldNames = new string[] { "app_name", "auto_assign", "browser_url", "exe_path", "is_active", "name", "regions", "window_height", "window_width" };
        /// <summary>
        /// Each tag is the field number times eight plus the wire type: is_active is 10*8+0 = 80,
        /// name is 20*8+2 = 162 and regions is 100*8+2 = 802.
        /// </summary>
        private static readonly uint[] _presetTypeFieldTags = new uint[] { 242, 400, 482, 322, 80, 162, 802, 600, 560 };

        public const int IsActiveFieldNumber = 10;
        private bool hasIsActive;
        private bool isActive_;
        public const int NameFieldNumber = 20;
        private bool hasName;
        private string name_ = "";
        public const int AppNameFieldNumber = 30;
        private bool hasAppName;
        private string appName_ = "";
        public const int ExePathFieldNumber = 40;
        private bool hasExePath;
        private string exePath_ = "";
        public const int AutoAssignFieldNumber = 50;
        private bool hasAutoAssign;
        private bool autoAssign_;
        public const int BrowserUrlFieldNumber = 60;
        private bool hasBrowserUrl;
        private string browserUrl_ = "";
        public const int WindowWidthFieldNumber = 70;
        private bool hasWindowWidth;
        private int windowWidth_;
        /// <summary>
        /// Window height uses field number 75, so its tag is 75*8+0 = 600.
        /// </summary>
        public const int WindowHeightFieldNumber = 75;
        private bool hasWindowHeight;
        private int windowHeight_;
        public const int RegionsFieldNumber = 100;
        /// <summary>
        /// Backing list for the regions, frozen by MakeReadOnly once the preset is handed out.
        /// </summary>
        private pbc::PopsicleList<global::FrameWork.Data.RegionCapture.settings.Types.region_type> regions_ = new pbc::PopsicleList<global::FrameWork.Data.RegionCapture.settings.Types.region_type>();
        /// <summary>
        /// Minus one until SerializedSize first runs.
        /// </summary>
        private int memoizedSerializedSize = -1;

        static preset_type() {
          // Reads RegionCapture.Descriptor only to make that type's static setup run first.
          object.ReferenceEquals(FrameWork.Data.RegionCapture.RegionCapture.Descriptor, null);
        }
        
        private preset_type() { }
        
        public static preset_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override preset_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override preset_type ThisMessage {
          get { return this; }
        }
        
        /// <summary>
        /// Tells an unset active flag from an explicit false.
        /// </summary>
        public bool HasIsActive {
          get { return hasIsActive; }
        }
        public bool IsActive {
          get { return isActive_; }
        }
        
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        
        public bool HasAppName {
          get { return hasAppName; }
        }
        public string AppName {
          get { return appName_; }
        }
        
        public bool HasExePath {
          get { return hasExePath; }
        }
        public string ExePath {
          get { return exePath_; }
        }
        
        public bool HasAutoAssign {
          get { return hasAutoAssign; }
        }
        public bool AutoAssign {
          get { return autoAssign_; }
        }
        
        public bool HasBrowserUrl {
          get { return hasBrowserUrl; }
        }
        public string BrowserUrl {
          get { return browserUrl_; }
        }
        
        public bool HasWindowWidth {
          get { return hasWindowWidth; }
        }
        public int WindowWidth {
          get { return windowWidth_; }
        }
        
        public bool HasWindowHeight {
          get { return hasWindowHeight; }
        }
        public int WindowHeight {
          get { return windowHeight_; }
        }
        
        /// <summary>
        /// Returns the backing list itself; on a preset a Builder has handed out, it is read-only.
        /// </summary>
        public global::System.Collections.Generic.IList<global::FrameWork.Data.RegionCapture.settings.Types.region_type> RegionsList {
          get { return regions_; }
        }
        public int RegionsCount {
          get { return regions_.Count; }
        }
        /// <summary>
        /// Index must fall within 0 to RegionsCount minus one.
        /// </summary>
        public global::FrameWork.Data.RegionCapture.settings.Types.region_type GetRegions(int index) {
          return regions_[index];
        }
        
        /// <summary>
        /// No required fields, so this is always true.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Writes set scalar fields in field-number order, then every region under field 100, each
        /// region framed by its own length.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _presetTypeFieldNames;
          if (hasIsActive) {
            output.WriteBool(10, field_names[4], IsActive);
          }
          if (hasName) {
            output.WriteString(20, field_names[5], Name);
          }
          if (hasAppName) {
            output.WriteString(30, field_names[0], AppName);
          }
          if (hasExePath) {
            output.WriteString(40, field_names[3], ExePath);
          }
          if (hasAutoAssign) {
            output.WriteBool(50, field_names[1], AutoAssign);
          }
          if (hasBrowserUrl) {
            output.WriteString(60, field_names[2], BrowserUrl);
          }
          if (hasWindowWidth) {
            output.WriteInt32(70, field_names[8], WindowWidth);
          }
          if (hasWindowHeight) {
            output.WriteInt32(75, field_names[7], WindowHeight);
          }
          // An empty region list writes nothing, so no field 100 appears in the output.
          if (regions_.Count > 0) {
            output.WriteMessageArray(100, field_names[6], regions_);
          }
        }
        
        /// <summary>
        /// Adds each set field's cost, then each region's framed size. For example, IsActive = true
        /// costs 1 tag byte and 1 value byte, 2 in all, and WindowHeight = 1080 costs 2 tag bytes
        /// and 2 value bytes, 4 in all.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasIsActive) {
              size += pb::CodedOutputStream.ComputeBoolSize(10, IsActive);
            }
            if (hasName) {
              size += pb::CodedOutputStream.ComputeStringSize(20, Name);
            }
            if (hasAppName) {
              size += pb::CodedOutputStream.ComputeStringSize(30, AppName);
            }
            if (hasExePath) {
              size += pb::CodedOutputStream.ComputeStringSize(40, ExePath);
            }
            if (hasAutoAssign) {
              size += pb::CodedOutputStream.ComputeBoolSize(50, AutoAssign);
            }
            if (hasBrowserUrl) {
              size += pb::CodedOutputStream.ComputeStringSize(60, BrowserUrl);
            }
            if (hasWindowWidth) {
              size += pb::CodedOutputStream.ComputeInt32Size(70, WindowWidth);
            }
            if (hasWindowHeight) {
              size += pb::CodedOutputStream.ComputeInt32Size(75, WindowHeight);
            }
            // Each region costs 2 tag bytes for field 100, its length prefix and its own
            // SerializedSize.
            foreach (global::FrameWork.Data.RegionCapture.settings.Types.region_type element in RegionsList) {
              size += pb::CodedOutputStream.ComputeMessageSize(100, element);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// Mixes in set scalars and then every region hash by XOR; presets that Equals calls equal
        /// get equal hashes.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasIsActive) hash ^= isActive_.GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasAppName) hash ^= appName_.GetHashCode();
          if (hasExePath) hash ^= exePath_.GetHashCode();
          if (hasAutoAssign) hash ^= autoAssign_.GetHashCode();
          if (hasBrowserUrl) hash ^= browserUrl_.GetHashCode();
          if (hasWindowWidth) hash ^= windowWidth_.GetHashCode();
          if (hasWindowHeight) hash ^= windowHeight_.GetHashCode();
          foreach (global::FrameWork.Data.RegionCapture.settings.Types.region_type i in regions_)
            hash ^= i.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Compares has-flags and set values field by field, then the region lists by count and by
        /// position.
        /// </summary>
        public override bool Equals(object obj) {
          preset_type other = obj as preset_type;
          if (other == null) return false;
          if (hasIsActive != other.hasIsActive || (hasIsActive && !isActive_.Equals(other.isActive_))) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasAppName != other.hasAppName || (hasAppName && !appName_.Equals(other.appName_))) return false;
          if (hasExePath != other.hasExePath || (hasExePath && !exePath_.Equals(other.exePath_))) return false;
          if (hasAutoAssign != other.hasAutoAssign || (hasAutoAssign && !autoAssign_.Equals(other.autoAssign_))) return false;
          if (hasBrowserUrl != other.hasBrowserUrl || (hasBrowserUrl && !browserUrl_.Equals(other.browserUrl_))) return false;
          if (hasWindowWidth != other.hasWindowWidth || (hasWindowWidth && !windowWidth_.Equals(other.windowWidth_))) return false;
          if (hasWindowHeight != other.hasWindowHeight || (hasWindowHeight && !windowHeight_.Equals(other.windowHeight_))) return false;
          // Lists of different length are unequal at once; lists of equal length must match
          // element by element in order.
          if (regions_.Count != other.regions_.Count) return false;
          for (int ix=0; ix < regions_.Count; ix++)
            if (!regions_[ix].Equals(other.regions_[ix])) return false;
          return true;
        }
        
        /// <summary>
        /// The regions line takes the list itself; each scalar line gets its has-flag so unset
        /// fields can be left out.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("is_active", hasIsActive, isActive_, writer);
          PrintField("name", hasName, name_, writer);
          PrintField("app_name", hasAppName, appName_, writer);
          PrintField("exe_path", hasExePath, exePath_, writer);
          PrintField("auto_assign", hasAutoAssign, autoAssign_, writer);
          PrintField("browser_url", hasBrowserUrl, browserUrl_, writer);
          PrintField("window_width", hasWindowWidth, windowWidth_, writer);
          PrintField("window_height", hasWindowHeight, windowHeight_, writer);
          PrintField("regions", regions_, writer);
        }
        
        /// <summary>
        /// Each overload parses through a fresh Builder and returns BuildParsed's message; they
        /// differ only in the input and registry.
        /// </summary>
        public static preset_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static preset_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static preset_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static preset_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static preset_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static preset_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// Reads a length prefix and then that many bytes, so several presets can follow one
        /// another in a stream.
        /// </summary>
        public static preset_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static preset_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static preset_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static preset_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// Freezes the region list and returns the same instance.
        /// </summary>
        private preset_type MakeReadOnly() {
          regions_.MakeReadOnly();
          return this;
        }
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(preset_type prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Copy-on-write builder for presets; writes go through PrepareBuilder, and reads use
        /// result as it stands.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : pb::GeneratedBuilderLite<preset_type, Builder> {
          /// <summary>
          /// True while result is shared and must be copied before any write.
          /// </summary>
          private bool resultIsReadOnly;
          private preset_type result;

          protected override Builder ThisBuilder {
            get { return this; }
          }

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Shares the given preset until the first change.
          /// </summary>
          internal Builder(preset_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Replaces a shared result with a fresh preset and merges the old contents in. The flag
          /// is cleared first so the nested MergeFrom, which calls back here, does not copy again.
          /// </summary>
          private preset_type PrepareBuilder() {
            if (resultIsReadOnly) {
              preset_type original = result;
              result = new preset_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override preset_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          /// <summary>
          /// Goes back to the shared empty preset, dropping all fields and regions.
          /// </summary>
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          
          /// <summary>
          /// Shares a read-only result; otherwise merges it into a fresh builder so the two
          /// builders stay independent.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override preset_type DefaultInstanceForType {
            get { return global::FrameWork.Data.RegionCapture.settings.Types.preset_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Freezes and returns result, and marks it shared so further edits on this Builder start
          /// from a copy.
          /// </summary>
          public override preset_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          /// <summary>
          /// Presets merge through the typed overload below; other message types go to the base
          /// builder.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is preset_type) {
              return MergeFrom((preset_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Set scalar fields of the other preset overwrite these; unset ones leave these alone.
          /// Merging the shared empty preset does nothing.
          /// </summary>
          public override Builder MergeFrom(preset_type other) {
            if (other == global::FrameWork.Data.RegionCapture.settings.Types.preset_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasIsActive) {
              IsActive = other.IsActive;
            }
            if (other.HasName) {
              Name = other.Name;
            }
            if (other.HasAppName) {
              AppName = other.AppName;
            }
            if (other.HasExePath) {
              ExePath = other.ExePath;
            }
            if (other.HasAutoAssign) {
              AutoAssign = other.AutoAssign;
            }
            if (other.HasBrowserUrl) {
              BrowserUrl = other.BrowserUrl;
            }
            if (other.HasWindowWidth) {
              WindowWidth = other.WindowWidth;
            }
            if (other.HasWindowHeight) {
              WindowHeight = other.WindowHeight;
            }
            // Regions are appended, not replaced: 1 region here plus 2 there leaves 3, with the
            // other preset's regions last.
            if (other.regions_.Count != 0) {
              result.regions_.Add(other.regions_);
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads tags until input runs out, fills the field each known tag names, stops on an
          /// end-group tag and passes unknown tags to ParseUnknownField.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              // Maps a reported field name to its tag, for example "window_width" to 560. Unknown
              // names are skipped and the loop reads on.
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_presetTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _presetTypeFieldTags[field_ordinal];
                else {
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  continue;
                }
              }
              switch (tag) {
                // Tag zero is not valid and fails the parse.
                case 0: {
                  throw pb::InvalidProtocolBufferException.InvalidTag();
                }
                default: {
                  // An end-group tag hands control back to whoever is reading the enclosing group.
                  if (pb::WireFormat.IsEndGroupTag(tag)) {
                    return this;
                  }
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  break;
                }
                // Tag 80 is field 10 as a varint bool; the has-flag takes the read's return value.
                case 80: {
                  result.hasIsActive = input.ReadBool(ref result.isActive_);
                  break;
                }
                // Tag 162 is field 20 as length-delimited text.
                case 162: {
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 242: {
                  result.hasAppName = input.ReadString(ref result.appName_);
                  break;
                }
                case 322: {
                  result.hasExePath = input.ReadString(ref result.exePath_);
                  break;
                }
                case 400: {
                  result.hasAutoAssign = input.ReadBool(ref result.autoAssign_);
                  break;
                }
                case 482: {
                  result.hasBrowserUrl = input.ReadString(ref result.browserUrl_);
                  break;
                }
                case 560: {
                  result.hasWindowWidth = input.ReadInt32(ref result.windowWidth_);
                  break;
                }
                // Tag 600 is field 75 as a varint; a repeat of the tag overwrites the earlier
                // value.
                case 600: {
                  result.hasWindowHeight = input.ReadInt32(ref result.windowHeight_);
                  break;
                }
                // Each region occurrence is parsed as a nested message and appended, so regions
                // accumulate across the input.
                case 802: {
                  input.ReadMessageArray(tag, field_name, result.regions_, global::FrameWork.Data.RegionCapture.settings.Types.region_type.DefaultInstance, extensionRegistry);
                  break;
                }
              }
            }
            
            
            return this;
          }
          
          
          /// <summary>
          /// Reads result's flag directly, with no copy.
          /// </summary>
          public bool HasIsActive {
            get { return result.hasIsActive; }
          }
          public bool IsActive {
            get { return result.IsActive; }
            set { SetIsActive(value); }
          }
          /// <summary>
          /// Sets both the has-flag and the value, so false is kept as an explicit value.
          /// </summary>
          public Builder SetIsActive(bool value) {
            PrepareBuilder();
            result.hasIsActive = true;
            result.isActive_ = value;
            return this;
          }
          public Builder ClearIsActive() {
            PrepareBuilder();
            result.hasIsActive = false;
            result.isActive_ = false;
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
          /// Null throws before PrepareBuilder runs; use ClearName to remove the name.
          /// </summary>
          public Builder SetName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasName = true;
            result.name_ = value;
            return this;
          }
          /// <summary>
          /// Resets to the empty string and clears the flag, matching a fresh preset.
          /// </summary>
          public Builder ClearName() {
            PrepareBuilder();
            result.hasName = false;
            result.name_ = "";
            return this;
          }
          
          public bool HasAppName {
            get { return result.hasAppName; }
          }
          public string AppName {
            get { return result.AppName; }
            set { SetAppName(value); }
          }
          public Builder SetAppName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasAppName = true;
            result.appName_ = value;
            return this;
          }
          public Builder ClearAppName() {
            PrepareBuilder();
            result.hasAppName = false;
            result.appName_ = "";
            return this;
          }
          
          public bool HasExePath {
            get { return result.hasExePath; }
          }
          public string ExePath {
            get { return result.ExePath; }
            set { SetExePath(value); }
          }
          public Builder SetExePath(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasExePath = true;
            result.exePath_ = value;
            return this;
          }
          public Builder ClearExePath() {
            PrepareBuilder();
            result.hasExePath = false;
            result.exePath_ = "";
            return this;
          }
          
          public bool HasAutoAssign {
            get { return result.hasAutoAssign; }
          }
          public bool AutoAssign {
            get { return result.AutoAssign; }
            set { SetAutoAssign(value); }
          }
          public Builder SetAutoAssign(bool value) {
            PrepareBuilder();
            result.hasAutoAssign = true;
            result.autoAssign_ = value;
            return this;
          }
          public Builder ClearAutoAssign() {
            PrepareBuilder();
            result.hasAutoAssign = false;
            result.autoAssign_ = false;
            return this;
          }
          
          public bool HasBrowserUrl {
            get { return result.hasBrowserUrl; }
          }
          public string BrowserUrl {
            get { return result.BrowserUrl; }
            set { SetBrowserUrl(value); }
          }
          /// <summary>
          /// Same null rule as the other text setters; the flag and value change together.
          /// </summary>
          public Builder SetBrowserUrl(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasBrowserUrl = true;
            result.browserUrl_ = value;
            return this;
          }
          public Builder ClearBrowserUrl() {
            PrepareBuilder();
            result.hasBrowserUrl = false;
            result.browserUrl_ = "";
            return this;
          }
          
          public bool HasWindowWidth {
            get { return result.hasWindowWidth; }
          }
          public int WindowWidth {
            get { return result.WindowWidth; }
            set { SetWindowWidth(value); }
          }
          /// <summary>
          /// Any int32 is accepted, including zero and negative values; the has-flag marks it as
          /// set.
          /// </summary>
          public Builder SetWindowWidth(int value) {
            PrepareBuilder();
            result.hasWindowWidth = true;
            result.windowWidth_ = value;
            return this;
          }
          public Builder ClearWindowWidth() {
            PrepareBuilder();
            result.hasWindowWidth = false;
            result.windowWidth_ = 0;
            return this;
          }
          
          public bool HasWindowHeight {
            get { return result.hasWindowHeight; }
          }
          public int WindowHeight {
            get { return result.WindowHeight; }
            set { SetWindowHeight(value); }
          }
          /// <summary>
          /// Sets field 75; like the width, zero still counts as set and is written out.
          /// </summary>
          public Builder SetWindowHeight(int value) {
            PrepareBuilder();
            result.hasWindowHeight = true;
            result.windowHeight_ = value;
            return this;
          }
          /// <summary>
          /// Clears the flag and zeroes the value, so the field leaves the output.
          /// </summary>
          public Builder ClearWindowHeight() {
            PrepareBuilder();
            result.hasWindowHeight = false;
            result.windowHeight_ = 0;
            return this;
          }
          
          /// <summary>
          /// Returns the private writable list, so changes made through it alter this builder's
          /// preset directly.
          /// </summary>
          public pbc::IPopsicleList<global::FrameWork.Data.RegionCapture.settings.Types.region_type> RegionsList {
            get { return PrepareBuilder().regions_; }
          }
          /// <summary>
          /// Reads result without copying, so counting and reading regions never allocate.
          /// </summary>
          public int RegionsCount {
            get { return result.RegionsCount; }
          }
          public global::FrameWork.Data.RegionCapture.settings.Types.region_type GetRegions(int index) {
            return result.GetRegions(index);
          }
          /// <summary>
          /// Replaces the region at an existing position; null throws before any copy is made.
          /// </summary>
          public Builder SetRegions(int index, global::FrameWork.Data.RegionCapture.settings.Types.region_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.regions_[index] = value;
            return this;
          }
          /// <summary>
          /// Builds the region builder at this call and stores that message, so later edits to that
          /// builder do not reach this list.
          /// </summary>
          public Builder SetRegions(int index, global::FrameWork.Data.RegionCapture.settings.Types.region_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.regions_[index] = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// Appends one region; null is refused first, so a failed call leaves result untouched.
          /// </summary>
          public Builder AddRegions(global::FrameWork.Data.RegionCapture.settings.Types.region_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.regions_.Add(value);
            return this;
          }
          public Builder AddRegions(global::FrameWork.Data.RegionCapture.settings.Types.region_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.regions_.Add(builderForValue.Build());
            return this;
          }
          /// <summary>
          /// Appends every region from the sequence in enumeration order.
          /// </summary>
          public Builder AddRangeRegions(scg::IEnumerable<global::FrameWork.Data.RegionCapture.settings.Types.region_type> values) {
            PrepareBuilder();
            result.regions_.Add(values);
            return this;
          }
          /// <summary>
          /// Empties the private copy's region list; the shared message it came from is not
          /// changed.
          /// </summary>
          public Builder ClearRegions() {
            PrepareBuilder();
            result.regions_.Clear();
            return this;
          }
        }
      }
    }
    
  }
}

#endregion Designer generated code
