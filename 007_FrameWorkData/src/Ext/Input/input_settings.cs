/*
 * Defines an immutable protocol-buffer message that carries two repeated lists: one of video input
 * descriptions and one of audio input descriptions, each a nested message type with its own
 * optional and repeated fields. Every message type pairs a frozen instance with a Builder. The
 * builder points at a shared instance until its first change, then copies it into a private
 * mutable instance, and BuildPartial freezes that instance and hands it out. WriteTo emits set
 * fields in field-number order with tags derived from the field numbers, and SerializedSize caches
 * its total. Parsing goes through a builder's MergeFrom, which dispatches on each wire tag, can
 * map a field name to its tag by binary search, and passes unrecognised input to
 * ParseUnknownField.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Ext.Input {
  /// <summary>
  /// Top-level message whose only fields are the two repeated lists of nested messages: field 100
  /// holds video inputs and field 110 holds audio inputs. An instance returned by a builder or a
  /// parse has both lists frozen by MakeReadOnly.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class input_settings : pb::GeneratedMessageLite<input_settings, input_settings.Builder> {

    /// <summary>
    /// Shared empty instance, frozen when the type is initialised. New builders start from it,
    /// Clear returns to it, and MergeFrom returns early when handed it.
    /// </summary>
    private static readonly input_settings defaultInstance = new input_settings().MakeReadOnly();
    /// <summary>
    /// Field names kept in ordinal sort order so that Array.BinarySearch in MergeFrom can find
    /// them. Index i pairs with the tag at index i of the tags array, and WriteTo picks names by
    /// fixed index. Adding a field therefore means inserting it at its sorted position in both
    /// arrays and updating those indexes.
    /// </summary>
    private static readonly string[] _inputSettingsFieldNames = new string[] { "audio_inputs", "video_inputs" };
    /// <summary>
    /// Each tag is the field number times 8 plus the wire type: 882 = 110*8+2 for audio_inputs and
    /// 802 = 100*8+2 for video_inputs. Wire type 2 marks a length-delimited nested message.
    /// </summary>
    private static readonly uint[] _inputSettingsFieldTags = new uint[] { 882, 802 };
    
    #region Extensions
    /// <summary>
    /// Holds the two nested message types used as list elements of input_settings. Each has its own
    /// builder, its own name and tag tables, and its own cached size.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class Types {
      /// <summary>
      /// One video input entry. It has two optional strings, a repeated string list of format
      /// names, an optional bool and int, two more repeated lists (strings and ints), two optional
      /// bools, another repeated string list and an optional int. Each optional field keeps a
      /// has-flag beside its value, so a field explicitly set to its default still serialises,
      /// while an unset field is skipped.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class video_input_type : pb::GeneratedMessageLite<video_input_type, video_input_type.Builder> {
        private static readonly video_input_type defaultInstance = new video_input_type().MakeReadOnly();
        /// <summary>
        /// Sorted ordinally for the binary search in MergeFrom. WriteTo reads names by fixed
        /// position, for example index 7 is "name" and index 8 is "switcher_rows", so reordering
        /// breaks both paths.
        /// </summary>
        private static readonly string[] _videoInputTypeFieldNames = new string[] { "alpha_index", "alpha_input_names", "available", "fc3_destination", "format_names", "format_no", "manufacturer", "name", "switcher_rows", "tally_preview", "tally_program" };
        /// <summary>
        /// Parallel to the names array, each entry being field number*8 + wire type. For example,
        /// name is 100*8+2 = 802 (length-delimited), available is 115*8+0 = 920 (varint),
        /// switcher_rows is 140*8+0 = 1120 and alpha_index is 161*8+0 = 1288.
        /// </summary>
        private static readonly uint[] _videoInputTypeFieldTags = new uint[] { 1288, 1282, 920, 1042, 882, 960, 810, 802, 1120, 1208, 1200 };
        
        /// <summary>
        /// Each optional field has a public number constant, a has-flag and a backing value. The
        /// getter returns the backing value even while the flag is false, so an empty Name alone
        /// does not show whether the field was set.
        /// </summary>
        public const int NameFieldNumber = 100;
        private bool hasName;
        private string name_ = "";
        public const int ManufacturerFieldNumber = 101;
        private bool hasManufacturer;
        private string manufacturer_ = "";
        public const int FormatNamesFieldNumber = 110;
        /// <summary>
        /// Repeated fields are PopsicleLists, mutable while a builder fills them and frozen by
        /// MakeReadOnly. They carry no has-flag and count as present exactly when non-empty.
        /// </summary>
        private pbc::PopsicleList<string> formatNames_ = new pbc::PopsicleList<string>();
        public const int AvailableFieldNumber = 115;
        private bool hasAvailable;
        private bool available_;
        public const int FormatNoFieldNumber = 120;
        private bool hasFormatNo;
        private int formatNo_;
        public const int Fc3DestinationFieldNumber = 130;
        private pbc::PopsicleList<string> fc3Destination_ = new pbc::PopsicleList<string>();
        public const int SwitcherRowsFieldNumber = 140;
        private pbc::PopsicleList<int> switcherRows_ = new pbc::PopsicleList<int>();
        public const int TallyProgramFieldNumber = 150;
        private bool hasTallyProgram;
        private bool tallyProgram_;
        public const int TallyPreviewFieldNumber = 151;
        private bool hasTallyPreview;
        private bool tallyPreview_;
        public const int AlphaInputNamesFieldNumber = 160;
        private pbc::PopsicleList<string> alphaInputNames_ = new pbc::PopsicleList<string>();
        public const int AlphaIndexFieldNumber = 161;
        private bool hasAlphaIndex;
        private int alphaIndex_;
        /// <summary>
        /// A value of -1 means not yet computed. SerializedSize stores the total here on first read
        /// and returns it unchanged afterwards.
        /// </summary>
        private int memoizedSerializedSize = -1;
        
        /// <summary>
        /// Private, so outside code obtains instances only through DefaultInstance, a Builder or a
        /// parse.
        /// </summary>
        private video_input_type() { }
        
        public static video_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override video_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override video_input_type ThisMessage {
          get { return this; }
        }
        
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        
        public bool HasManufacturer {
          get { return hasManufacturer; }
        }
        public string Manufacturer {
          get { return manufacturer_; }
        }
        
        /// <summary>
        /// Callers get a read-only wrapper around the list, whereas the builder works on the raw
        /// list itself.
        /// </summary>
        public scg::IList<string> FormatNamesList {
          get { return pbc::Lists.AsReadOnly(formatNames_); }
        }
        public int FormatNamesCount {
          get { return formatNames_.Count; }
        }
        /// <summary>
        /// Indexes the list directly, so an index outside 0..FormatNamesCount-1 throws from the
        /// list.
        /// </summary>
        public string GetFormatNames(int index) {
          return formatNames_[index];
        }
        
        public bool HasAvailable {
          get { return hasAvailable; }
        }
        public bool Available {
          get { return available_; }
        }
        
        public bool HasFormatNo {
          get { return hasFormatNo; }
        }
        public int FormatNo {
          get { return formatNo_; }
        }
        
        public scg::IList<string> Fc3DestinationList {
          get { return pbc::Lists.AsReadOnly(fc3Destination_); }
        }
        public int Fc3DestinationCount {
          get { return fc3Destination_.Count; }
        }
        public string GetFc3Destination(int index) {
          return fc3Destination_[index];
        }
        
        /// <summary>
        /// The int list returns boxed-free int values. Its wire size depends on each value, as
        /// traced in SerializedSize.
        /// </summary>
        public scg::IList<int> SwitcherRowsList {
          get { return pbc::Lists.AsReadOnly(switcherRows_); }
        }
        public int SwitcherRowsCount {
          get { return switcherRows_.Count; }
        }
        public int GetSwitcherRows(int index) {
          return switcherRows_[index];
        }
        
        public bool HasTallyProgram {
          get { return hasTallyProgram; }
        }
        public bool TallyProgram {
          get { return tallyProgram_; }
        }
        
        public bool HasTallyPreview {
          get { return hasTallyPreview; }
        }
        public bool TallyPreview {
          get { return tallyPreview_; }
        }
        
        public scg::IList<string> AlphaInputNamesList {
          get { return pbc::Lists.AsReadOnly(alphaInputNames_); }
        }
        public int AlphaInputNamesCount {
          get { return alphaInputNames_.Count; }
        }
        public string GetAlphaInputNames(int index) {
          return alphaInputNames_[index];
        }
        
        public bool HasAlphaIndex {
          get { return hasAlphaIndex; }
        }
        public int AlphaIndex {
          get { return alphaIndex_; }
        }
        
        /// <summary>
        /// No field is checked, so every instance counts as initialised, the empty default
        /// included.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Emits each set optional field and each non-empty repeated field in ascending field
        /// number, with both the number and the name from the sorted array. Fields never set, and
        /// lists left empty, produce no bytes at all.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _videoInputTypeFieldNames;
          if (hasName) {
            output.WriteString(100, field_names[7], Name);
          }
          if (hasManufacturer) {
            output.WriteString(101, field_names[6], Manufacturer);
          }
          if (formatNames_.Count > 0) {
            output.WriteStringArray(110, field_names[4], formatNames_);
          }
          if (hasAvailable) {
            output.WriteBool(115, field_names[2], Available);
          }
          if (hasFormatNo) {
            output.WriteInt32(120, field_names[5], FormatNo);
          }
          if (fc3Destination_.Count > 0) {
            output.WriteStringArray(130, field_names[3], fc3Destination_);
          }
          if (switcherRows_.Count > 0) {
            // Each row goes out as its own tagged varint under field 140, which is what the
            // 2-bytes-per-element term in SerializedSize counts.
            output.WriteInt32Array(140, field_names[8], switcherRows_);
          }
          if (hasTallyProgram) {
            output.WriteBool(150, field_names[10], TallyProgram);
          }
          if (hasTallyPreview) {
            output.WriteBool(151, field_names[9], TallyPreview);
          }
          if (alphaInputNames_.Count > 0) {
            output.WriteStringArray(160, field_names[1], alphaInputNames_);
          }
          if (hasAlphaIndex) {
            output.WriteInt32(161, field_names[0], AlphaIndex);
          }
        }
        
        /// <summary>
        /// Adds up the encoded size of exactly the fields WriteTo would emit, then stores it in
        /// memoizedSerializedSize. Nothing in this class resets that cache once it is set.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasName) {
              // ComputeStringSize counts the tag, the length varint and the UTF-8 bytes. Tag 802
              // exceeds 127, so its varint takes two bytes. For example, Name "Cam" costs 2+1+3 =
              // 6.
              size += pb::CodedOutputStream.ComputeStringSize(100, Name);
            }
            if (hasManufacturer) {
              size += pb::CodedOutputStream.ComputeStringSize(101, Manufacturer);
            }
            {
              // Each string costs its length prefix plus its bytes, and each occurrence also needs
              // its own 2-byte tag (882), added as 2 * Count. For example, ["PAL","NTSC"] costs
              // (1+3)+(1+4) data bytes plus 4 tag bytes, 13 in total.
              int dataSize = 0;
              foreach (string element in FormatNamesList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              // The constant 2 holds because every repeated field's tag in this message lies
              // between 128 and 16383, so each tag varint is exactly two bytes.
              size += 2 * formatNames_.Count;
            }
            if (hasAvailable) {
              size += pb::CodedOutputStream.ComputeBoolSize(115, Available);
            }
            if (hasFormatNo) {
              size += pb::CodedOutputStream.ComputeInt32Size(120, FormatNo);
            }
            {
              int dataSize = 0;
              foreach (string element in Fc3DestinationList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 2 * fc3Destination_.Count;
            }
            {
              // Each int is a varint: 5 costs 1 byte, 300 costs 2 and any negative value costs 10.
              // For example, [5, 300] costs 3 data bytes plus 2*2 tag bytes, 7 in total.
              int dataSize = 0;
              foreach (int element in SwitcherRowsList) {
                dataSize += pb::CodedOutputStream.ComputeInt32SizeNoTag(element);
              }
              size += dataSize;
              size += 2 * switcherRows_.Count;
            }
            if (hasTallyProgram) {
              size += pb::CodedOutputStream.ComputeBoolSize(150, TallyProgram);
            }
            if (hasTallyPreview) {
              size += pb::CodedOutputStream.ComputeBoolSize(151, TallyPreview);
            }
            {
              int dataSize = 0;
              foreach (string element in AlphaInputNamesList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 2 * alphaInputNames_.Count;
            }
            if (hasAlphaIndex) {
              // The 1288 tag also needs two bytes, so a set AlphaIndex of 3 costs 2+1 = 3.
              size += pb::CodedOutputStream.ComputeInt32Size(161, AlphaIndex);
            }
            // The total is cached even when it is 0, which distinguishes an empty message from the
            // -1 "not computed" marker.
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// Starts from the runtime type's hash and XORs in every set optional value and every list
        /// element. As a result, list order does not change the hash, and two equal elements in one
        /// list cancel out. Messages equal under Equals still hash alike, because both methods look
        /// at the same fields.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasManufacturer) hash ^= manufacturer_.GetHashCode();
          foreach(string i in formatNames_)
            hash ^= i.GetHashCode();
          if (hasAvailable) hash ^= available_.GetHashCode();
          if (hasFormatNo) hash ^= formatNo_.GetHashCode();
          foreach(string i in fc3Destination_)
            hash ^= i.GetHashCode();
          foreach(int i in switcherRows_)
            hash ^= i.GetHashCode();
          if (hasTallyProgram) hash ^= tallyProgram_.GetHashCode();
          if (hasTallyPreview) hash ^= tallyPreview_.GetHashCode();
          foreach(string i in alphaInputNames_)
            hash ^= i.GetHashCode();
          if (hasAlphaIndex) hash ^= alphaIndex_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Two messages are equal when each optional field has the same has-flag and, if set, the
        /// same value, and each list has the same length and the same elements in the same order.
        /// Values of unset fields are not compared, so a field cleared through the builder equals
        /// one never set.
        /// </summary>
        public override bool Equals(object obj) {
          video_input_type other = obj as video_input_type;
          if (other == null) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasManufacturer != other.hasManufacturer || (hasManufacturer && !manufacturer_.Equals(other.manufacturer_))) return false;
          if(formatNames_.Count != other.formatNames_.Count) return false;
          for(int ix=0; ix < formatNames_.Count; ix++) {
            if(!formatNames_[ix].Equals(other.formatNames_[ix])) return false;
          }
          if (hasAvailable != other.hasAvailable || (hasAvailable && !available_.Equals(other.available_))) return false;
          if (hasFormatNo != other.hasFormatNo || (hasFormatNo && !formatNo_.Equals(other.formatNo_))) return false;
          if(fc3Destination_.Count != other.fc3Destination_.Count) return false;
          for(int ix=0; ix < fc3Destination_.Count; ix++) {
            if(!fc3Destination_[ix].Equals(other.fc3Destination_[ix])) return false;
          }
          if(switcherRows_.Count != other.switcherRows_.Count) return false;
          for(int ix=0; ix < switcherRows_.Count; ix++) {
            if(!switcherRows_[ix].Equals(other.switcherRows_[ix])) return false;
          }
          if (hasTallyProgram != other.hasTallyProgram || (hasTallyProgram && !tallyProgram_.Equals(other.tallyProgram_))) return false;
          if (hasTallyPreview != other.hasTallyPreview || (hasTallyPreview && !tallyPreview_.Equals(other.tallyPreview_))) return false;
          if(alphaInputNames_.Count != other.alphaInputNames_.Count) return false;
          for(int ix=0; ix < alphaInputNames_.Count; ix++) {
            if(!alphaInputNames_[ix].Equals(other.alphaInputNames_[ix])) return false;
          }
          if (hasAlphaIndex != other.hasAlphaIndex || (hasAlphaIndex && !alphaIndex_.Equals(other.alphaIndex_))) return false;
          return true;
        }
        
        /// <summary>
        /// Text rendering: optional fields pass their has-flag together with the value, and lists
        /// are passed whole.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("name", hasName, name_, writer);
          PrintField("manufacturer", hasManufacturer, manufacturer_, writer);
          PrintField("format_names", formatNames_, writer);
          PrintField("available", hasAvailable, available_, writer);
          PrintField("format_no", hasFormatNo, formatNo_, writer);
          PrintField("fc3_destination", fc3Destination_, writer);
          PrintField("switcher_rows", switcherRows_, writer);
          PrintField("tally_program", hasTallyProgram, tallyProgram_, writer);
          PrintField("tally_preview", hasTallyPreview, tallyPreview_, writer);
          PrintField("alpha_input_names", alphaInputNames_, writer);
          PrintField("alpha_index", hasAlphaIndex, alphaIndex_, writer);
        }
        /// <summary>
        /// Every ParseFrom overload starts a fresh builder, merges the whole input into it and
        /// returns BuildParsed. The ExtensionRegistry overloads pass the registry on to the
        /// unknown-field handling in MergeFrom.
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
        /// <summary>
        /// Reads a varint length prefix and then only that many bytes. Several messages can
        /// therefore be read back to back from one stream.
        /// </summary>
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
        /// <summary>
        /// Freezes the four lists in place and returns the same object. The message exposes no
        /// setters for its scalar fields, so after this its public members cannot alter it.
        /// </summary>
        private video_input_type MakeReadOnly() {
          formatNames_.MakeReadOnly();
          fc3Destination_.MakeReadOnly();
          switcherRows_.MakeReadOnly();
          alphaInputNames_.MakeReadOnly();
          return this;
        }
        
        /// <summary>
        /// ToBuilder hands this instance to a builder without copying it. The copy happens only on
        /// that builder's first change.
        /// </summary>
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(video_input_type prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Copy-on-write builder. While resultIsReadOnly is true, result may be shared with other
        /// code; once PrepareBuilder has run, result is a private instance being filled in. Every
        /// mutator calls PrepareBuilder before writing, and BuildPartial freezes result and returns
        /// it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : pb::GeneratedBuilderLite<video_input_type, Builder> {
          /// <summary>
          /// True while result may be shared, for example the default instance, a prototype given
          /// to the constructor, or a message already returned by BuildPartial.
          /// </summary>
          bool resultIsReadOnly;
          video_input_type result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          /// <summary>
          /// Begins on the shared default instance, so nothing is allocated until the first change.
          /// </summary>
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Uses the given message as its starting point. Because it is marked read-only, later
          /// changes go to a copy and never touch cloneFrom.
          /// </summary>
          internal Builder(video_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// On the first change after construction, Clear or BuildPartial, this swaps in a new
          /// empty instance and merges the old one into it. The flag is cleared before MergeFrom
          /// because MergeFrom itself calls PrepareBuilder. With the flag still set, that inner
          /// call would start another copy and recurse without end.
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
          
          /// <summary>
          /// Delegates to the message, which has no required fields, so this is always true.
          /// </summary>
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          /// <summary>
          /// The base builder class reaches the message through this property, so any access from
          /// there also triggers the copy.
          /// </summary>
          protected override video_input_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          /// <summary>
          /// Returns to the shared default rather than clearing fields one by one. An instance
          /// already returned by BuildPartial keeps its contents.
          /// </summary>
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          /// <summary>
          /// A builder still on a shared instance lets the clone share it too. Otherwise the clone
          /// merges the private instance into its own fresh copy, so the two builders never write
          /// to the same object.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override video_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Freezes result and marks it shared, so the returned object stays unchanged: the next
          /// setter on this builder copies it first. Calling this twice with no change between
          /// returns the same object both times.
          /// </summary>
          public override video_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          /// <summary>
          /// Other message types go to the base class merge rather than to the typed overload.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is video_input_type) {
              return MergeFrom((video_input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Optional fields set in other overwrite those here, going through the setters, which
          /// null-check and raise has-flags. Repeated fields are appended, not replaced: merging
          /// format_names ["A"] into ["B"] gives ["B","A"]. Fields unset in other leave this
          /// builder's values alone.
          /// </summary>
          public override Builder MergeFrom(video_input_type other) {
            // Merging the empty default would change nothing, and returning here also skips
            // PrepareBuilder, so no copy is made.
            if (other == global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type.DefaultInstance) return this;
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
            if (other.fc3Destination_.Count != 0) {
              result.fc3Destination_.Add(other.fc3Destination_);
            }
            if (other.switcherRows_.Count != 0) {
              result.switcherRows_.Add(other.switcherRows_);
            }
            if (other.HasTallyProgram) {
              TallyProgram = other.TallyProgram;
            }
            if (other.HasTallyPreview) {
              TallyPreview = other.TallyPreview;
            }
            if (other.alphaInputNames_.Count != 0) {
              result.alphaInputNames_.Add(other.alphaInputNames_);
            }
            if (other.HasAlphaIndex) {
              AlphaIndex = other.AlphaIndex;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads tags until ReadTag reports the end of input and stores each known field into
          /// result. It returns early at an end-group tag, so the message can also be read as a
          /// group inside an enclosing one.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              // A zero tag with a name means the input names its fields. The name is looked up in
              // the sorted array and replaced by the matching tag, and unknown names go to
              // ParseUnknownField before the loop continues.
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_videoInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _videoInputTypeFieldTags[field_ordinal];
                else {
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  continue;
                }
              }
              switch (tag) {
                // A zero tag is never valid in the protocol-buffer wire format, so it aborts the
                // parse with an exception.
                case 0: {
                  throw pb::InvalidProtocolBufferException.InvalidTag();
                }
                default: {
                  // Unrecognised tags are not errors: they are passed to ParseUnknownField, so
                  // input carrying extra fields still parses.
                  if (pb::WireFormat.IsEndGroupTag(tag)) {
                    return this;
                  }
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  break;
                }
                case 802: {
                  // ReadString fills the field by reference, and its return value becomes the
                  // has-flag.
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 810: {
                  result.hasManufacturer = input.ReadString(ref result.manufacturer_);
                  break;
                }
                case 882: {
                  // Each occurrence of a repeated tag appends to the list. Entries scattered
                  // through the input therefore all end up in one list, in input order.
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
                  input.ReadStringArray(tag, field_name, result.fc3Destination_);
                  break;
                }
                // 1122 is field 140 with wire type 2, the packed form. Both the packed form and
                // the one-tag-per-value form are read into the same list.
                case 1122:
                case 1120: {
                  input.ReadInt32Array(tag, field_name, result.switcherRows_);
                  break;
                }
                case 1200: {
                  result.hasTallyProgram = input.ReadBool(ref result.tallyProgram_);
                  break;
                }
                case 1208: {
                  result.hasTallyPreview = input.ReadBool(ref result.tallyPreview_);
                  break;
                }
                case 1282: {
                  input.ReadStringArray(tag, field_name, result.alphaInputNames_);
                  break;
                }
                case 1288: {
                  // If a singular field appears more than once in the input, the last value read
                  // wins.
                  result.hasAlphaIndex = input.ReadInt32(ref result.alphaIndex_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          #region Properties
          /// <summary>
          /// Builder getters read result directly and never copy. Only setters, clears and the list
          /// properties call PrepareBuilder.
          /// </summary>
          public bool HasName {
            get { return result.hasName; }
          }
          public string Name {
            get { return result.Name; }
            set { SetName(value); }
          }
          /// <summary>
          /// ThrowIfNull runs before PrepareBuilder, so the null check happens before any copy or
          /// change to result.
          /// </summary>
          public Builder SetName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasName = true;
            result.name_ = value;
            return this;
          }
          /// <summary>
          /// Restores the empty-string default and drops the has-flag, so the field is skipped on
          /// write and ignored by Equals.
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
          /// Returns the live mutable list and triggers the copy. Even a read through this property
          /// detaches the builder from a shared instance, and edits made through the list go
          /// straight into the message being built.
          /// </summary>
          public pbc::IPopsicleList<string> FormatNamesList {
            get { return PrepareBuilder().formatNames_; }
          }
          /// <summary>
          /// Reads result without PrepareBuilder, so counting never triggers a copy.
          /// </summary>
          public int FormatNamesCount {
            get { return result.FormatNamesCount; }
          }
          public string GetFormatNames(int index) {
            return result.GetFormatNames(index);
          }
          /// <summary>
          /// Replaces an existing entry, so the index must already be within the list.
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
          /// Appends the values in enumeration order after any existing entries.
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
          /// <summary>
          /// Resets the value along with the flag, so later reads match a fresh instance.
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
          /// Any int is accepted. A negative value still serialises, at 10 bytes as a varint.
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
          
          public pbc::IPopsicleList<string> Fc3DestinationList {
            get { return PrepareBuilder().fc3Destination_; }
          }
          public int Fc3DestinationCount {
            get { return result.Fc3DestinationCount; }
          }
          public string GetFc3Destination(int index) {
            return result.GetFc3Destination(index);
          }
          public Builder SetFc3Destination(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.fc3Destination_[index] = value;
            return this;
          }
          public Builder AddFc3Destination(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.fc3Destination_.Add(value);
            return this;
          }
          public Builder AddRangeFc3Destination(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.fc3Destination_.Add(values);
            return this;
          }
          public Builder ClearFc3Destination() {
            PrepareBuilder();
            result.fc3Destination_.Clear();
            return this;
          }
          
          /// <summary>
          /// Same live-list behaviour as FormatNamesList, for ints.
          /// </summary>
          public pbc::IPopsicleList<int> SwitcherRowsList {
            get { return PrepareBuilder().switcherRows_; }
          }
          public int SwitcherRowsCount {
            get { return result.SwitcherRowsCount; }
          }
          public int GetSwitcherRows(int index) {
            return result.GetSwitcherRows(index);
          }
          /// <summary>
          /// Overwrites an existing row in place. The index must already exist.
          /// </summary>
          public Builder SetSwitcherRows(int index, int value) {
            PrepareBuilder();
            result.switcherRows_[index] = value;
            return this;
          }
          public Builder AddSwitcherRows(int value) {
            PrepareBuilder();
            result.switcherRows_.Add(value);
            return this;
          }
          public Builder AddRangeSwitcherRows(scg::IEnumerable<int> values) {
            PrepareBuilder();
            result.switcherRows_.Add(values);
            return this;
          }
          public Builder ClearSwitcherRows() {
            PrepareBuilder();
            result.switcherRows_.Clear();
            return this;
          }
          
          public bool HasTallyProgram {
            get { return result.hasTallyProgram; }
          }
          public bool TallyProgram {
            get { return result.TallyProgram; }
            set { SetTallyProgram(value); }
          }
          public Builder SetTallyProgram(bool value) {
            PrepareBuilder();
            result.hasTallyProgram = true;
            result.tallyProgram_ = value;
            return this;
          }
          public Builder ClearTallyProgram() {
            PrepareBuilder();
            result.hasTallyProgram = false;
            result.tallyProgram_ = false;
            return this;
          }
          
          public bool HasTallyPreview {
            get { return result.hasTallyPreview; }
          }
          public bool TallyPreview {
            get { return result.TallyPreview; }
            set { SetTallyPreview(value); }
          }
          public Builder SetTallyPreview(bool value) {
            PrepareBuilder();
            result.hasTallyPreview = true;
            result.tallyPreview_ = value;
            return this;
          }
          public Builder ClearTallyPreview() {
            PrepareBuilder();
            result.hasTallyPreview = false;
            result.tallyPreview_ = false;
            return this;
          }
          
          /// <summary>
          /// Same live-list behaviour as FormatNamesList.
          /// </summary>
          public pbc::IPopsicleList<string> AlphaInputNamesList {
            get { return PrepareBuilder().alphaInputNames_; }
          }
          public int AlphaInputNamesCount {
            get { return result.AlphaInputNamesCount; }
          }
          public string GetAlphaInputNames(int index) {
            return result.GetAlphaInputNames(index);
          }
          public Builder SetAlphaInputNames(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.alphaInputNames_[index] = value;
            return this;
          }
          public Builder AddAlphaInputNames(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.alphaInputNames_.Add(value);
            return this;
          }
          public Builder AddRangeAlphaInputNames(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.alphaInputNames_.Add(values);
            return this;
          }
          public Builder ClearAlphaInputNames() {
            PrepareBuilder();
            result.alphaInputNames_.Clear();
            return this;
          }
          
          public bool HasAlphaIndex {
            get { return result.hasAlphaIndex; }
          }
          public int AlphaIndex {
            get { return result.AlphaIndex; }
            set { SetAlphaIndex(value); }
          }
          /// <summary>
          /// Setting 0 still raises the has-flag, so the field is written and counts in Equals,
          /// unlike a cleared field.
          /// </summary>
          public Builder SetAlphaIndex(int value) {
            PrepareBuilder();
            result.hasAlphaIndex = true;
            result.alphaIndex_ = value;
            return this;
          }
          public Builder ClearAlphaIndex() {
            PrepareBuilder();
            result.hasAlphaIndex = false;
            result.alphaIndex_ = 0;
            return this;
          }
          #endregion
        }
        /// <summary>
        /// Reads ExtInput.Descriptor before this type is first used and discards the value, so that
        /// class's static setup has run by then.
        /// </summary>
        static video_input_type() {
          _ = global::FrameWork.Data.Ext.Input.ExtInput.Descriptor;
        }
      }
      
      /// <summary>
      /// One audio input entry. It has the same first six fields, with the same numbers and tags as
      /// video_input_type, then three optional floats and two optional ints. The two ints default
      /// to -1 instead of 0.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class audio_input_type : pb::GeneratedMessageLite<audio_input_type, audio_input_type.Builder> {
        private static readonly audio_input_type defaultInstance = new audio_input_type().MakeReadOnly();
        /// <summary>
        /// Sorted ordinally for the binary search. "audio..." sorts before "available" because 'u'
        /// precedes 'v', and WriteTo depends on these positions, for example index 8 is "name".
        /// </summary>
        private static readonly string[] _audioInputTypeFieldNames = new string[] { "audio_gain_db", "audio_gain_db_left", "audio_gain_db_right", "available", "fc3_destination", "format_names", "format_no", "manufacturer", "name", "windows_device_level", "windows_device_mic_gain" };
        /// <summary>
        /// The three floats use wire type 5, fixed 32-bit: 140*8+5 = 1125, 141*8+5 = 1133, 142*8+5
        /// = 1141. The two ints are varints: 160*8 = 1280 and 170*8 = 1360.
        /// </summary>
        private static readonly uint[] _audioInputTypeFieldTags = new uint[] { 1125, 1133, 1141, 920, 1042, 882, 960, 810, 802, 1280, 1360 };
        
        public const int NameFieldNumber = 100;
        private bool hasName;
        private string name_ = "";
        public const int ManufacturerFieldNumber = 101;
        private bool hasManufacturer;
        private string manufacturer_ = "";
        public const int FormatNamesFieldNumber = 110;
        private pbc::PopsicleList<string> formatNames_ = new pbc::PopsicleList<string>();
        public const int AvailableFieldNumber = 115;
        private bool hasAvailable;
        private bool available_;
        public const int FormatNoFieldNumber = 120;
        private bool hasFormatNo;
        private int formatNo_;
        public const int Fc3DestinationFieldNumber = 130;
        private pbc::PopsicleList<string> fc3Destination_ = new pbc::PopsicleList<string>();
        public const int AudioGainDbFieldNumber = 140;
        private bool hasAudioGainDb;
        /// <summary>
        /// Float fields start at 0 and are reset to 0 by their clear methods, just as the has-flags
        /// start false.
        /// </summary>
        private float audioGainDb_;
        public const int AudioGainDbLeftFieldNumber = 141;
        private bool hasAudioGainDbLeft;
        private float audioGainDbLeft_;
        public const int AudioGainDbRightFieldNumber = 142;
        private bool hasAudioGainDbRight;
        private float audioGainDbRight_;
        public const int WindowsDeviceLevelFieldNumber = 160;
        private bool hasWindowsDeviceLevel;
        /// <summary>
        /// Starts at -1, and ClearWindowsDeviceLevel resets it to -1. Reading the value without
        /// checking HasWindowsDeviceLevel yields -1, not 0. A set value of -1 is still written,
        /// costing 10 bytes as a negative varint.
        /// </summary>
        private int windowsDeviceLevel_ = -1;
        public const int WindowsDeviceMicGainFieldNumber = 170;
        private bool hasWindowsDeviceMicGain;
        /// <summary>
        /// Same -1 default and reset as the device level field.
        /// </summary>
        private int windowsDeviceMicGain_ = -1;
        private int memoizedSerializedSize = -1;
        
        private audio_input_type() { }
        
        public static audio_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override audio_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override audio_input_type ThisMessage {
          get { return this; }
        }
        
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        
        public bool HasManufacturer {
          get { return hasManufacturer; }
        }
        public string Manufacturer {
          get { return manufacturer_; }
        }
        
        public scg::IList<string> FormatNamesList {
          get { return pbc::Lists.AsReadOnly(formatNames_); }
        }
        public int FormatNamesCount {
          get { return formatNames_.Count; }
        }
        public string GetFormatNames(int index) {
          return formatNames_[index];
        }
        
        public bool HasAvailable {
          get { return hasAvailable; }
        }
        public bool Available {
          get { return available_; }
        }
        
        public bool HasFormatNo {
          get { return hasFormatNo; }
        }
        public int FormatNo {
          get { return formatNo_; }
        }
        
        public scg::IList<string> Fc3DestinationList {
          get { return pbc::Lists.AsReadOnly(fc3Destination_); }
        }
        public int Fc3DestinationCount {
          get { return fc3Destination_.Count; }
        }
        public string GetFc3Destination(int index) {
          return fc3Destination_[index];
        }
        
        public bool HasAudioGainDb {
          get { return hasAudioGainDb; }
        }
        public float AudioGainDb {
          get { return audioGainDb_; }
        }
        
        public bool HasAudioGainDbLeft {
          get { return hasAudioGainDbLeft; }
        }
        public float AudioGainDbLeft {
          get { return audioGainDbLeft_; }
        }
        
        public bool HasAudioGainDbRight {
          get { return hasAudioGainDbRight; }
        }
        public float AudioGainDbRight {
          get { return audioGainDbRight_; }
        }
        
        public bool HasWindowsDeviceLevel {
          get { return hasWindowsDeviceLevel; }
        }
        public int WindowsDeviceLevel {
          get { return windowsDeviceLevel_; }
        }
        
        public bool HasWindowsDeviceMicGain {
          get { return hasWindowsDeviceMicGain; }
        }
        public int WindowsDeviceMicGain {
          get { return windowsDeviceMicGain_; }
        }
        
        /// <summary>
        /// No field is checked, so every instance, the default included, counts as initialised.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Emits set fields in ascending field number, with names picked by position in the sorted
        /// array. Gains go out as fixed 4-byte floats under 140 to 142.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _audioInputTypeFieldNames;
          if (hasName) {
            output.WriteString(100, field_names[8], Name);
          }
          if (hasManufacturer) {
            output.WriteString(101, field_names[7], Manufacturer);
          }
          if (formatNames_.Count > 0) {
            output.WriteStringArray(110, field_names[5], formatNames_);
          }
          if (hasAvailable) {
            output.WriteBool(115, field_names[3], Available);
          }
          if (hasFormatNo) {
            output.WriteInt32(120, field_names[6], FormatNo);
          }
          if (fc3Destination_.Count > 0) {
            output.WriteStringArray(130, field_names[4], fc3Destination_);
          }
          if (hasAudioGainDb) {
            output.WriteFloat(140, field_names[0], AudioGainDb);
          }
          if (hasAudioGainDbLeft) {
            output.WriteFloat(141, field_names[1], AudioGainDbLeft);
          }
          if (hasAudioGainDbRight) {
            output.WriteFloat(142, field_names[2], AudioGainDbRight);
          }
          if (hasWindowsDeviceLevel) {
            output.WriteInt32(160, field_names[9], WindowsDeviceLevel);
          }
          if (hasWindowsDeviceMicGain) {
            output.WriteInt32(170, field_names[10], WindowsDeviceMicGain);
          }
        }
        
        /// <summary>
        /// Sums the encoded size of the fields WriteTo would emit and caches it. Nothing here
        /// clears the cache once set.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasName) {
              size += pb::CodedOutputStream.ComputeStringSize(100, Name);
            }
            if (hasManufacturer) {
              size += pb::CodedOutputStream.ComputeStringSize(101, Manufacturer);
            }
            {
              // Each string costs its length prefix plus bytes, plus a 2-byte tag per element. For
              // example, ["48k"] costs 1+3+2 = 6.
              int dataSize = 0;
              foreach (string element in FormatNamesList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 2 * formatNames_.Count;
            }
            if (hasAvailable) {
              size += pb::CodedOutputStream.ComputeBoolSize(115, Available);
            }
            if (hasFormatNo) {
              size += pb::CodedOutputStream.ComputeInt32Size(120, FormatNo);
            }
            {
              int dataSize = 0;
              foreach (string element in Fc3DestinationList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 2 * fc3Destination_.Count;
            }
            // ComputeFloatSize is a 2-byte tag plus 4 fixed bytes, so each set gain costs 6
            // whatever its value.
            if (hasAudioGainDb) {
              size += pb::CodedOutputStream.ComputeFloatSize(140, AudioGainDb);
            }
            if (hasAudioGainDbLeft) {
              size += pb::CodedOutputStream.ComputeFloatSize(141, AudioGainDbLeft);
            }
            if (hasAudioGainDbRight) {
              size += pb::CodedOutputStream.ComputeFloatSize(142, AudioGainDbRight);
            }
            // An int of 0..127 costs 2+1 = 3 here, and the -1 default costs 2+10 = 12 when set.
            if (hasWindowsDeviceLevel) {
              size += pb::CodedOutputStream.ComputeInt32Size(160, WindowsDeviceLevel);
            }
            if (hasWindowsDeviceMicGain) {
              size += pb::CodedOutputStream.ComputeInt32Size(170, WindowsDeviceMicGain);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// XOR of the type hash and every set value or list element. List order does not affect the
        /// result, and equal list elements cancel out.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasManufacturer) hash ^= manufacturer_.GetHashCode();
          foreach(string i in formatNames_)
            hash ^= i.GetHashCode();
          if (hasAvailable) hash ^= available_.GetHashCode();
          if (hasFormatNo) hash ^= formatNo_.GetHashCode();
          foreach(string i in fc3Destination_)
            hash ^= i.GetHashCode();
          if (hasAudioGainDb) hash ^= audioGainDb_.GetHashCode();
          if (hasAudioGainDbLeft) hash ^= audioGainDbLeft_.GetHashCode();
          if (hasAudioGainDbRight) hash ^= audioGainDbRight_.GetHashCode();
          if (hasWindowsDeviceLevel) hash ^= windowsDeviceLevel_.GetHashCode();
          if (hasWindowsDeviceMicGain) hash ^= windowsDeviceMicGain_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Set-for-set, value-for-value comparison. Lists must match in length and order, and unset
        /// values are ignored.
        /// </summary>
        public override bool Equals(object obj) {
          audio_input_type other = obj as audio_input_type;
          if (other == null) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasManufacturer != other.hasManufacturer || (hasManufacturer && !manufacturer_.Equals(other.manufacturer_))) return false;
          if(formatNames_.Count != other.formatNames_.Count) return false;
          for(int ix=0; ix < formatNames_.Count; ix++) {
            if(!formatNames_[ix].Equals(other.formatNames_[ix])) return false;
          }
          if (hasAvailable != other.hasAvailable || (hasAvailable && !available_.Equals(other.available_))) return false;
          if (hasFormatNo != other.hasFormatNo || (hasFormatNo && !formatNo_.Equals(other.formatNo_))) return false;
          if(fc3Destination_.Count != other.fc3Destination_.Count) return false;
          for(int ix=0; ix < fc3Destination_.Count; ix++) {
            if(!fc3Destination_[ix].Equals(other.fc3Destination_[ix])) return false;
          }
          // Floats compare with float.Equals, under which NaN equals NaN, so two messages holding
          // NaN gains are equal.
          if (hasAudioGainDb != other.hasAudioGainDb || (hasAudioGainDb && !audioGainDb_.Equals(other.audioGainDb_))) return false;
          if (hasAudioGainDbLeft != other.hasAudioGainDbLeft || (hasAudioGainDbLeft && !audioGainDbLeft_.Equals(other.audioGainDbLeft_))) return false;
          if (hasAudioGainDbRight != other.hasAudioGainDbRight || (hasAudioGainDbRight && !audioGainDbRight_.Equals(other.audioGainDbRight_))) return false;
          if (hasWindowsDeviceLevel != other.hasWindowsDeviceLevel || (hasWindowsDeviceLevel && !windowsDeviceLevel_.Equals(other.windowsDeviceLevel_))) return false;
          if (hasWindowsDeviceMicGain != other.hasWindowsDeviceMicGain || (hasWindowsDeviceMicGain && !windowsDeviceMicGain_.Equals(other.windowsDeviceMicGain_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("name", hasName, name_, writer);
          PrintField("manufacturer", hasManufacturer, manufacturer_, writer);
          PrintField("format_names", formatNames_, writer);
          PrintField("available", hasAvailable, available_, writer);
          PrintField("format_no", hasFormatNo, formatNo_, writer);
          PrintField("fc3_destination", fc3Destination_, writer);
          PrintField("audio_gain_db", hasAudioGainDb, audioGainDb_, writer);
          PrintField("audio_gain_db_left", hasAudioGainDbLeft, audioGainDbLeft_, writer);
          PrintField("audio_gain_db_right", hasAudioGainDbRight, audioGainDbRight_, writer);
          PrintField("windows_device_level", hasWindowsDeviceLevel, windowsDeviceLevel_, writer);
          PrintField("windows_device_mic_gain", hasWindowsDeviceMicGain, windowsDeviceMicGain_, writer);
        }
        /// <summary>
        /// Every ParseFrom overload merges the whole input into a fresh builder and returns
        /// BuildParsed.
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
        /// <summary>
        /// Reads a varint length prefix, then exactly that many bytes.
        /// </summary>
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
        /// <summary>
        /// Only the two string lists need freezing, since the message exposes no setters for its
        /// scalar fields.
        /// </summary>
        private audio_input_type MakeReadOnly() {
          formatNames_.MakeReadOnly();
          fc3Destination_.MakeReadOnly();
          return this;
        }
        
        /// <summary>
        /// ToBuilder shares this instance with the new builder until the builder's first change.
        /// </summary>
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(audio_input_type prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Copy-on-write builder on the same pattern as the video builder: result is shared while
        /// resultIsReadOnly is true and is copied by PrepareBuilder before the first write.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : pb::GeneratedBuilderLite<audio_input_type, Builder> {
          /// <summary>
          /// True while result may be shared, such as the default instance, a prototype, or a
          /// message already returned by BuildPartial.
          /// </summary>
          bool resultIsReadOnly;
          audio_input_type result;
          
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
          /// Clears the flag before merging, because MergeFrom calls PrepareBuilder again and would
          /// otherwise recurse.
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
          
          /// <summary>
          /// Returns to the shared default. Messages already built are not affected.
          /// </summary>
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          /// <summary>
          /// Shares result while it is read-only; otherwise the clone merges it into a fresh
          /// private copy.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override audio_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Freezes and returns result. The next setter copies it, so the returned message stays
          /// fixed.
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
          /// Set optional fields in other overwrite these through the setters, and string lists are
          /// appended. A set WindowsDeviceLevel of -1 in other also overwrites, because only the
          /// has-flag decides.
          /// </summary>
          public override Builder MergeFrom(audio_input_type other) {
            if (other == global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type.DefaultInstance) return this;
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
            if (other.fc3Destination_.Count != 0) {
              result.fc3Destination_.Add(other.fc3Destination_);
            }
            if (other.HasAudioGainDb) {
              AudioGainDb = other.AudioGainDb;
            }
            if (other.HasAudioGainDbLeft) {
              AudioGainDbLeft = other.AudioGainDbLeft;
            }
            if (other.HasAudioGainDbRight) {
              AudioGainDbRight = other.AudioGainDbRight;
            }
            if (other.HasWindowsDeviceLevel) {
              WindowsDeviceLevel = other.WindowsDeviceLevel;
            }
            if (other.HasWindowsDeviceMicGain) {
              WindowsDeviceMicGain = other.WindowsDeviceMicGain;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Dispatches on each tag, or on the tag found for a field name, and skips anything
          /// unknown. Every field here is singular or a string list, so only these tag forms are
          /// handled.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_audioInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _audioInputTypeFieldTags[field_ordinal];
                else {
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  continue;
                }
              }
              switch (tag) {
                // A zero tag is never valid in the wire format and aborts the parse.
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
                  input.ReadStringArray(tag, field_name, result.fc3Destination_);
                  break;
                }
                // Tag 1125 carries wire type 5, so ReadFloat consumes exactly four bytes. A gain
                // sent under any other wire type falls to the default case.
                case 1125: {
                  result.hasAudioGainDb = input.ReadFloat(ref result.audioGainDb_);
                  break;
                }
                case 1133: {
                  result.hasAudioGainDbLeft = input.ReadFloat(ref result.audioGainDbLeft_);
                  break;
                }
                case 1141: {
                  result.hasAudioGainDbRight = input.ReadFloat(ref result.audioGainDbRight_);
                  break;
                }
                case 1280: {
                  // Varint read into the field that otherwise holds -1. The has-flag records that
                  // it came from the input.
                  result.hasWindowsDeviceLevel = input.ReadInt32(ref result.windowsDeviceLevel_);
                  break;
                }
                case 1360: {
                  result.hasWindowsDeviceMicGain = input.ReadInt32(ref result.windowsDeviceMicGain_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          #region Properties
          /// <summary>
          /// Getters read result directly and never copy. Setters, clears and the list properties
          /// call PrepareBuilder.
          /// </summary>
          public bool HasName {
            get { return result.hasName; }
          }
          public string Name {
            get { return result.Name; }
            set { SetName(value); }
          }
          /// <summary>
          /// The null check runs before PrepareBuilder, ahead of any copy or change.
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
          /// Returns the live list and triggers the copy. Edits through it go straight into the
          /// message being built.
          /// </summary>
          public pbc::IPopsicleList<string> FormatNamesList {
            get { return PrepareBuilder().formatNames_; }
          }
          /// <summary>
          /// Reads result without copying.
          /// </summary>
          public int FormatNamesCount {
            get { return result.FormatNamesCount; }
          }
          public string GetFormatNames(int index) {
            return result.GetFormatNames(index);
          }
          /// <summary>
          /// The index must already exist in the list.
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
          
          public pbc::IPopsicleList<string> Fc3DestinationList {
            get { return PrepareBuilder().fc3Destination_; }
          }
          public int Fc3DestinationCount {
            get { return result.Fc3DestinationCount; }
          }
          public string GetFc3Destination(int index) {
            return result.GetFc3Destination(index);
          }
          public Builder SetFc3Destination(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.fc3Destination_[index] = value;
            return this;
          }
          public Builder AddFc3Destination(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.fc3Destination_.Add(value);
            return this;
          }
          public Builder AddRangeFc3Destination(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.fc3Destination_.Add(values);
            return this;
          }
          public Builder ClearFc3Destination() {
            PrepareBuilder();
            result.fc3Destination_.Clear();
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
          /// Any float is stored as given, NaN and infinities included. Each set value costs 6
          /// bytes when written.
          /// </summary>
          public Builder SetAudioGainDb(float value) {
            PrepareBuilder();
            result.hasAudioGainDb = true;
            result.audioGainDb_ = value;
            return this;
          }
          /// <summary>
          /// Resets to 0F and drops the flag, so the field is skipped on write.
          /// </summary>
          public Builder ClearAudioGainDb() {
            PrepareBuilder();
            result.hasAudioGainDb = false;
            result.audioGainDb_ = 0F;
            return this;
          }
          
          public bool HasAudioGainDbLeft {
            get { return result.hasAudioGainDbLeft; }
          }
          public float AudioGainDbLeft {
            get { return result.AudioGainDbLeft; }
            set { SetAudioGainDbLeft(value); }
          }
          public Builder SetAudioGainDbLeft(float value) {
            PrepareBuilder();
            result.hasAudioGainDbLeft = true;
            result.audioGainDbLeft_ = value;
            return this;
          }
          public Builder ClearAudioGainDbLeft() {
            PrepareBuilder();
            result.hasAudioGainDbLeft = false;
            result.audioGainDbLeft_ = 0F;
            return this;
          }
          
          public bool HasAudioGainDbRight {
            get { return result.hasAudioGainDbRight; }
          }
          public float AudioGainDbRight {
            get { return result.AudioGainDbRight; }
            set { SetAudioGainDbRight(value); }
          }
          public Builder SetAudioGainDbRight(float value) {
            PrepareBuilder();
            result.hasAudioGainDbRight = true;
            result.audioGainDbRight_ = value;
            return this;
          }
          public Builder ClearAudioGainDbRight() {
            PrepareBuilder();
            result.hasAudioGainDbRight = false;
            result.audioGainDbRight_ = 0F;
            return this;
          }
          
          public bool HasWindowsDeviceLevel {
            get { return result.hasWindowsDeviceLevel; }
          }
          public int WindowsDeviceLevel {
            get { return result.WindowsDeviceLevel; }
            set { SetWindowsDeviceLevel(value); }
          }
          public Builder SetWindowsDeviceLevel(int value) {
            PrepareBuilder();
            result.hasWindowsDeviceLevel = true;
            result.windowsDeviceLevel_ = value;
            return this;
          }
          /// <summary>
          /// Resets to -1 rather than 0, matching the field's initial value.
          /// </summary>
          public Builder ClearWindowsDeviceLevel() {
            PrepareBuilder();
            result.hasWindowsDeviceLevel = false;
            result.windowsDeviceLevel_ = -1;
            return this;
          }
          
          public bool HasWindowsDeviceMicGain {
            get { return result.hasWindowsDeviceMicGain; }
          }
          public int WindowsDeviceMicGain {
            get { return result.WindowsDeviceMicGain; }
            set { SetWindowsDeviceMicGain(value); }
          }
          public Builder SetWindowsDeviceMicGain(int value) {
            PrepareBuilder();
            result.hasWindowsDeviceMicGain = true;
            result.windowsDeviceMicGain_ = value;
            return this;
          }
          /// <summary>
          /// Resets to -1 rather than 0, matching the field's initial value.
          /// </summary>
          public Builder ClearWindowsDeviceMicGain() {
            PrepareBuilder();
            result.hasWindowsDeviceMicGain = false;
            result.windowsDeviceMicGain_ = -1;
            return this;
          }
          #endregion
        }
        /// <summary>
        /// Reads ExtInput.Descriptor and discards the value, so that class's static setup runs
        /// before this type is used.
        /// </summary>
        static audio_input_type() {
          _ = global::FrameWork.Data.Ext.Input.ExtInput.Descriptor;
        }
      }
      
    }
    #endregion
    
    
    /// <summary>
    /// Field 100 holds video_input_type elements and field 110 holds audio_input_type elements.
    /// </summary>
    public const int VideoInputsFieldNumber = 100;
    private pbc::PopsicleList<global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type> videoInputs_ = new pbc::PopsicleList<global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type>();
    public const int AudioInputsFieldNumber = 110;
    private pbc::PopsicleList<global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type> audioInputs_ = new pbc::PopsicleList<global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type>();
    /// <summary>
    /// A value of -1 means the total size has not been computed yet.
    /// </summary>
    private int memoizedSerializedSize = -1;
    
    /// <summary>
    /// Private, so instances come only from DefaultInstance, a Builder or a parse.
    /// </summary>
    private input_settings() { }

    public static input_settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override input_settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override input_settings ThisMessage {
      get { return this; }
    }
    
    /// <summary>
    /// Returns the list itself rather than a read-only wrapper. On an instance from BuildPartial or
    /// a parse, MakeReadOnly has frozen it.
    /// </summary>
    public scg::IList<global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type> VideoInputsList {
      get { return videoInputs_; }
    }
    public int VideoInputsCount {
      get { return videoInputs_.Count; }
    }
    /// <summary>
    /// Indexes the list directly, so an index outside 0..VideoInputsCount-1 throws.
    /// </summary>
    public global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type GetVideoInputs(int index) {
      return videoInputs_[index];
    }
    
    public scg::IList<global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type> AudioInputsList {
      get { return audioInputs_; }
    }
    public int AudioInputsCount {
      get { return audioInputs_.Count; }
    }
    public global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type GetAudioInputs(int index) {
      return audioInputs_[index];
    }
    
    /// <summary>
    /// Always true, and no element message is consulted either.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    /// <summary>
    /// Writes each element as a length-delimited nested message: video under 100, then audio under
    /// 110. field_names[1] is "video_inputs" because the name array is sorted.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _inputSettingsFieldNames;
      if (videoInputs_.Count > 0) {
        output.WriteMessageArray(100, field_names[1], videoInputs_);
      }
      if (audioInputs_.Count > 0) {
        output.WriteMessageArray(110, field_names[0], audioInputs_);
      }
    }
    
    /// <summary>
    /// ComputeMessageSize adds a 2-byte tag, the length prefix and the element's own
    /// SerializedSize, which each element caches. For example, a video element of 6 bytes costs
    /// 2+1+6 = 9. An empty message totals 0.
    /// </summary>
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type element in VideoInputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(100, element);
        }
        foreach (global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type element in AudioInputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(110, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// XORs each element's hash into the type hash. Element order does not change the result, and
    /// two equal elements cancel.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type i in videoInputs_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type i in audioInputs_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Both lists must have the same length and element-wise equal messages in the same order. The
    /// nested Equals does the field comparison.
    /// </summary>
    public override bool Equals(object obj) {
      input_settings other = obj as input_settings;
      if (other == null) return false;
      if(videoInputs_.Count != other.videoInputs_.Count) return false;
      for(int ix=0; ix < videoInputs_.Count; ix++) {
        if(!videoInputs_[ix].Equals(other.videoInputs_[ix])) return false;
      }
      if(audioInputs_.Count != other.audioInputs_.Count) return false;
      for(int ix=0; ix < audioInputs_.Count; ix++) {
        if(!audioInputs_[ix].Equals(other.audioInputs_[ix])) return false;
      }
      return true;
    }
    
    /// <summary>
    /// Prints both lists, with the elements rendered through their own PrintTo.
    /// </summary>
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("video_inputs", videoInputs_, writer);
      PrintField("audio_inputs", audioInputs_, writer);
    }
    /// <summary>
    /// Every ParseFrom overload merges the whole input into a new builder, parsing nested entries
    /// along the way, and returns BuildParsed.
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
    /// Reads a varint length prefix, then only that many bytes, so consecutive settings messages
    /// can share one stream.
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
    /// <summary>
    /// Freezes both lists in place and returns the same object.
    /// </summary>
    private input_settings MakeReadOnly() {
      videoInputs_.MakeReadOnly();
      audioInputs_.MakeReadOnly();
      return this;
    }
    
    /// <summary>
    /// ToBuilder shares this instance with the builder until its first change.
    /// </summary>
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(input_settings prototype) {
      return new Builder(prototype);
    }
    
    /// <summary>
    /// Copy-on-write builder for the top-level message: result is shared while resultIsReadOnly is
    /// true, PrepareBuilder copies it before any change, and BuildPartial freezes it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<input_settings, Builder> {
      /// <summary>
      /// True while result may be shared, for example the default, a prototype, or a message
      /// already handed out.
      /// </summary>
      bool resultIsReadOnly;
      input_settings result;
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      
      internal Builder(input_settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Clears the flag before MergeFrom, which calls PrepareBuilder itself and would otherwise
      /// recurse. The copy holds the same element objects as the original.
      /// </summary>
      private input_settings PrepareBuilder() {
        if (resultIsReadOnly) {
          input_settings original = result;
          result = new input_settings();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override input_settings MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Returns to the shared default without touching messages already built.
      /// </summary>
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      /// <summary>
      /// Shares a read-only result; otherwise the new builder merges it into its own copy of the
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
        get { return global::FrameWork.Data.Ext.Input.input_settings.DefaultInstance; }
      }
      
      /// <summary>
      /// Freezes the lists and returns result. Further changes through this builder go to a copy.
      /// </summary>
      public override input_settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      /// <summary>
      /// Non-matching message types go to the base class merge.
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
      /// Appends other's elements after the existing ones. The element messages are shared by
      /// reference, not copied.
      /// </summary>
      public override Builder MergeFrom(input_settings other) {
        if (other == global::FrameWork.Data.Ext.Input.input_settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.videoInputs_.Count != 0) {
          result.videoInputs_.Add(other.videoInputs_);
        }
        if (other.audioInputs_.Count != 0) {
          result.audioInputs_.Add(other.audioInputs_);
        }
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Reads until the end of input or an end-group tag. Nested entries are parsed under tags 802
      /// and 882, and anything else goes to ParseUnknownField.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          // A zero tag with a name is resolved by binary search in the sorted name array, and
          // unknown names are skipped.
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_inputSettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _inputSettingsFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch (tag) {
            // A zero tag is never valid in the wire format and aborts the parse.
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
              // Each occurrence parses one nested message, using the default instance as
              // prototype, and appends it. The extension registry is passed through to the nested
              // parse.
              input.ReadMessageArray(tag, field_name, result.videoInputs_, global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 882: {
              input.ReadMessageArray(tag, field_name, result.audioInputs_, global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      #region Properties
      /// <summary>
      /// Returns the live list and triggers the copy, so edits through it go straight into the
      /// message being built.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type> VideoInputsList {
        get { return PrepareBuilder().videoInputs_; }
      }
      /// <summary>
      /// Reads result without copying.
      /// </summary>
      public int VideoInputsCount {
        get { return result.VideoInputsCount; }
      }
      public global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type GetVideoInputs(int index) {
        return result.GetVideoInputs(index);
      }
      /// <summary>
      /// Null is checked before PrepareBuilder. The index must already exist in the list.
      /// </summary>
      public Builder SetVideoInputs(int index, global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.videoInputs_[index] = value;
        return this;
      }
      /// <summary>
      /// Builds the given builder immediately and stores the result, so later changes to
      /// builderForValue do not reach this list.
      /// </summary>
      public Builder SetVideoInputs(int index, global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.videoInputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddVideoInputs(global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.videoInputs_.Add(value);
        return this;
      }
      /// <summary>
      /// Builds at call time, as in the indexed overload, so the list holds a snapshot of the
      /// builder.
      /// </summary>
      public Builder AddVideoInputs(global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.videoInputs_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends the messages in enumeration order after existing entries.
      /// </summary>
      public Builder AddRangeVideoInputs(scg::IEnumerable<global::FrameWork.Data.Ext.Input.input_settings.Types.video_input_type> values) {
        PrepareBuilder();
        result.videoInputs_.Add(values);
        return this;
      }
      /// <summary>
      /// Empties the list of the private copy only. Messages built earlier keep their lists.
      /// </summary>
      public Builder ClearVideoInputs() {
        PrepareBuilder();
        result.videoInputs_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type> AudioInputsList {
        get { return PrepareBuilder().audioInputs_; }
      }
      public int AudioInputsCount {
        get { return result.AudioInputsCount; }
      }
      public global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type GetAudioInputs(int index) {
        return result.GetAudioInputs(index);
      }
      /// <summary>
      /// Null is checked before PrepareBuilder. The index must already be in range.
      /// </summary>
      public Builder SetAudioInputs(int index, global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioInputs_[index] = value;
        return this;
      }
      /// <summary>
      /// Stores a snapshot built at call time, so later edits to builderForValue are not seen here.
      /// </summary>
      public Builder SetAudioInputs(int index, global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioInputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddAudioInputs(global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioInputs_.Add(value);
        return this;
      }
      /// <summary>
      /// Builds at call time and appends the result.
      /// </summary>
      public Builder AddAudioInputs(global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioInputs_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends the messages in enumeration order.
      /// </summary>
      public Builder AddRangeAudioInputs(scg::IEnumerable<global::FrameWork.Data.Ext.Input.input_settings.Types.audio_input_type> values) {
        PrepareBuilder();
        result.audioInputs_.Add(values);
        return this;
      }
      /// <summary>
      /// Empties only the builder's private list.
      /// </summary>
      public Builder ClearAudioInputs() {
        PrepareBuilder();
        result.audioInputs_.Clear();
        return this;
      }
      #endregion
    }
    /// <summary>
    /// Reads ExtInput.Descriptor and discards the value, so that class's static setup has run
    /// before this type is first used.
    /// </summary>
    static input_settings() {
      _ = global::FrameWork.Data.Ext.Input.ExtInput.Descriptor;
    }
  }
  
}
