#pragma warning disable 1591, 0612
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  /// <summary>
  /// Root message with no fields of its own; its nested Types holds the uncompressed and compressed
  /// message families. Its size is always 0 bytes, and every instance equals every other.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class stream_in : pb::GeneratedMessageLite<stream_in, stream_in.Builder> {
    /// <summary>
    /// Shared empty instance behind DefaultInstance. Builders start from it, and MergeFrom
    /// recognises it by reference as having nothing to copy. MakeReadOnly returns the same object,
    /// so this is the instance built on this line.
    /// </summary>
    private static readonly stream_in defaultInstance = new stream_in().MakeReadOnly();
    /// <summary>
    /// Name and tag tables for name-based lookup while parsing. Both are empty because stream_in
    /// declares no fields, so every named field in the input goes to ParseUnknownField.
    /// </summary>
    private static readonly string[] _streamInFieldNames = new string[] { };
    private static readonly uint[] _streamInFieldTags = new uint[] { };
    
    /// <summary>
    /// Cache for SerializedSize; -1 means not yet computed. For this field-less message the cache
    /// holds 0 after the first read.
    /// </summary>
    private int memoizedSerializedSize = -1;
    
    /// <summary>
    /// Private, so within this code new instances come only from the default-instance initializer
    /// and Builder.PrepareBuilder.
    /// </summary>
    private stream_in() { }
    
    public static stream_in DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override stream_in DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override stream_in ThisMessage {
      get { return this; }
    }
    
    /// <summary>
    /// Always true because no required fields are declared, so there is nothing that can be
    /// missing.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    /// <summary>
    /// There are no fields, so nothing is written. Reading SerializedSize first still fills the
    /// size cache, as in every other WriteTo here.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _streamInFieldNames;
    }
    /// <summary>
    /// Returns the cached value once it is not -1. Otherwise it sums the set fields, which here is
    /// 0, stores the sum and returns it.
    /// </summary>
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// The hash comes from the runtime type alone, which matches Equals treating all stream_in
    /// instances as equal.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Any non-null stream_in is equal to any other because there are no fields to compare. Null or
    /// another type gives false.
    /// </summary>
    public override bool Equals(object obj) {
      stream_in other = obj as stream_in;
      if (other == null) return false;
      return true;
    }
    /// <summary>
    /// Prints nothing because there are no fields to pass to PrintField.
    /// </summary>
    public override void PrintTo(global::System.IO.TextWriter writer) {
    }
    /// <summary>
    /// Every parse overload takes the same path: CreateBuilder, then the MergeFrom overload for
    /// that input kind, then BuildParsed. The cast turns the chained MergeFrom result back into
    /// this Builder type so BuildParsed can be called on it.
    /// </summary>
    public static stream_in ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static stream_in ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static stream_in ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static stream_in ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static stream_in ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static stream_in ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// The delimited variants call MergeDelimitedFrom, which reads a length prefix before the
    /// message bytes. This lets several messages sit one after another in a single stream.
    /// </summary>
    public static stream_in ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }
    public static stream_in ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// A coded input stream goes straight into the tag loop of Builder.MergeFrom(ICodedInputStream,
    /// ExtensionRegistry), here with the empty registry.
    /// </summary>
    public static stream_in ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static stream_in ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// Returns the same instance unchanged. Builders never write to an instance once it has been
    /// handed out, because PrepareBuilder copies it first.
    /// </summary>
    private stream_in MakeReadOnly() {
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    /// <summary>
    /// ToBuilder and CreateBuilder(prototype) wrap the given instance without copying it. The copy
    /// is made by PrepareBuilder on the first change.
    /// </summary>
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(stream_in prototype) {
      return new Builder(prototype);
    }
    
    /// <summary>
    /// Builder that shares its starting instance until something changes it, then works on a
    /// private copy.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<stream_in, Builder> {
      /// <summary>
      /// True while result may be shared with callers: the default instance, a prototype, or a
      /// message already returned by BuildPartial. Every mutating path calls PrepareBuilder first,
      /// which swaps in a private copy and clears this flag.
      /// </summary>
      private bool resultIsReadOnly;
      private stream_in result;
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      
      public Builder() {
        result = stream_in.DefaultInstance;
        resultIsReadOnly = true;
      }
      
      internal Builder(stream_in cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Copy-on-write step. The flag is cleared before MergeFrom(original) because that MergeFrom
      /// calls PrepareBuilder again; with the flag still set, the two would call each other without
      /// end. When original is the default instance, MergeFrom returns at once.
      /// </summary>
      private stream_in PrepareBuilder() {
        if (resultIsReadOnly) {
          stream_in original = result;
          result = new stream_in();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      /// <summary>
      /// Reads result directly instead of going through PrepareBuilder, so checking this never
      /// forces a copy.
      /// </summary>
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      /// <summary>
      /// Goes through PrepareBuilder, so the message obtained this way is always this builder's
      /// private copy, never a shared instance.
      /// </summary>
      protected override stream_in MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Returns to the shared default instance without allocating; the next change copies again.
      /// </summary>
      public override Builder Clear() {
        result = stream_in.DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A shared result can also be shared by the clone. A private result is copied into a new
      /// builder through MergeFrom, so the two builders never write to the same instance.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override stream_in DefaultInstanceForType {
        get { return stream_in.DefaultInstance; }
      }
      
      /// <summary>
      /// Hands out result and marks it shared, so any later setter or merge on this builder copies
      /// first and the returned message stays as it was. Two calls with no change in between return
      /// the same instance.
      /// </summary>
      public override stream_in BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      /// <summary>
      /// Same-type messages take the typed MergeFrom. Any other message type is passed to the base
      /// implementation.
      /// </summary>
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is stream_in) {
          return MergeFrom((stream_in) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      /// <summary>
      /// There are no fields to copy. The reference check skips the default instance entirely; any
      /// other instance only makes result private through PrepareBuilder.
      /// </summary>
      public override Builder MergeFrom(stream_in other) {
        if (other == stream_in.DefaultInstance) return this;
        PrepareBuilder();
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Reads tags until ReadTag returns false at the end of input. A tag of 0 with a field name
      /// comes from name-based input: the name is looked up in the sorted name table by ordinal
      /// binary search and replaced by its wire tag. A missing name goes to ParseUnknownField,
      /// which for stream_in is every name.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_streamInFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _streamInFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch (tag) {
            case 0: {
              // A zero tag with no name is not a valid wire tag, so parsing stops with
              // InvalidProtocolBufferException.
              throw pb::InvalidProtocolBufferException.InvalidTag();
            }
            default: {
              // An end-group tag closes this message when it is read as a group inside another
              // message, so the loop returns to the enclosing reader.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              // Any other tag belongs to a field stream_in does not declare and is handed to
              // ParseUnknownField along with the registry.
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
          }
        }
        
        
        return this;
      }
    }
    /// <summary>
    /// Reads HardwareCodecs.Descriptor so that class is initialized before stream_in is first used.
    /// The comparison result is discarded.
    /// </summary>
    static stream_in() {
      object.ReferenceEquals(HardwareCodecs.Descriptor, null);
    }
    
  /// <summary>
  /// Container for the nested message types, reached as stream_in.Types.uncompressed and
  /// stream_in.Types.compressed.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class Types {
    /// <summary>
    /// Field-less container whose nested Types.settings carries the uncompressed format fields. Its
    /// size, equality, parse and builder logic behave as in stream_in: size 0, all instances equal,
    /// every tag unknown.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class uncompressed : pb::GeneratedMessageLite<uncompressed, uncompressed.Builder> {
      /// <summary>
      /// Shared empty instance; MergeFrom(uncompressed) returns immediately when handed this exact
      /// reference.
      /// </summary>
      private static readonly uncompressed defaultInstance = new uncompressed().MakeReadOnly();
      /// <summary>
      /// Empty because uncompressed declares no fields, so name-based input always falls through to
      /// ParseUnknownField.
      /// </summary>
      private static readonly string[] _uncompressedFieldNames = new string[] { };
      private static readonly uint[] _uncompressedFieldTags = new uint[] { };
      
      /// <summary>
      /// Holds 0 after the first SerializedSize call and -1 before it.
      /// </summary>
      private int memoizedSerializedSize = -1;
      
      private uncompressed() { }
      
      public static uncompressed DefaultInstance {
        get { return defaultInstance; }
      }
      
      public override uncompressed DefaultInstanceForType {
        get { return DefaultInstance; }
      }
      
      protected override uncompressed ThisMessage {
        get { return this; }
      }
      
      public override bool IsInitialized {
        get {
          return true;
        }
      }
      
      /// <summary>
      /// Nothing to emit; reading SerializedSize only fills the cache.
      /// </summary>
      public override void WriteTo(pb::ICodedOutputStream output) {
        int size = SerializedSize;
        string[] field_names = _uncompressedFieldNames;
      }
      public override int SerializedSize {
        get {
          int size = memoizedSerializedSize;
          if (size != -1) return size;
          
          size = 0;
          memoizedSerializedSize = size;
          return size;
        }
      }
      
      public override int GetHashCode() {
        int hash = GetType().GetHashCode();
        return hash;
      }
      
      /// <summary>
      /// Every non-null uncompressed equals every other, and GetHashCode agrees by hashing only the
      /// type.
      /// </summary>
      public override bool Equals(object obj) {
        uncompressed other = obj as uncompressed;
        if (other == null) return false;
        return true;
      }
      public override void PrintTo(global::System.IO.TextWriter writer) {
      }
      public static uncompressed ParseFrom(pb::ByteString data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
      }
      public static uncompressed ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
      }
      public static uncompressed ParseFrom(byte[] data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
      }
      public static uncompressed ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
      }
      public static uncompressed ParseFrom(global::System.IO.Stream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
      }
      public static uncompressed ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
      }
      public static uncompressed ParseDelimitedFrom(global::System.IO.Stream input) {
        return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
      }
      public static uncompressed ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
      }
      public static uncompressed ParseFrom(pb::ICodedInputStream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
      }
      public static uncompressed ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
      }
      /// <summary>
      /// Returns the instance unchanged; the builder protects it by copying before any change.
      /// </summary>
      private uncompressed MakeReadOnly() {
        return this;
      }
      
      public static Builder CreateBuilder() { return new Builder(); }
      public override Builder ToBuilder() { return CreateBuilder(this); }
      public override Builder CreateBuilderForType() { return new Builder(); }
      public static Builder CreateBuilder(uncompressed prototype) {
        return new Builder(prototype);
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class Builder : pb::GeneratedBuilderLite<uncompressed, Builder> {
        /// <summary>
        /// True while result is shared with the default instance, a prototype or a built message.
        /// Setters and merges must call PrepareBuilder to clear it before writing.
        /// </summary>
        private bool resultIsReadOnly;
        private uncompressed result;
        
        protected override Builder ThisBuilder {
          get { return this; }
        }
        
        public Builder() {
          result = uncompressed.DefaultInstance;
          resultIsReadOnly = true;
        }
        
        internal Builder(uncompressed cloneFrom) {
          result = cloneFrom;
          resultIsReadOnly = true;
        }
        
        /// <summary>
        /// Allocates a private uncompressed and merges the shared one into it. The flag is cleared
        /// first so that the nested MergeFrom, which also calls PrepareBuilder, does not copy
        /// again.
        /// </summary>
        private uncompressed PrepareBuilder() {
          if (resultIsReadOnly) {
            uncompressed original = result;
            result = new uncompressed();
            resultIsReadOnly = false;
            MergeFrom(original);
          }
          return result;
        }
        
        public override bool IsInitialized {
          get { return result.IsInitialized; }
        }
        
        protected override uncompressed MessageBeingBuilt {
          get { return PrepareBuilder(); }
        }
        
        public override Builder Clear() {
          result = uncompressed.DefaultInstance;
          resultIsReadOnly = true;
          return this;
        }
        
        public override Builder Clone() {
          if (resultIsReadOnly) {
            return new Builder(result);
          } else {
            return new Builder().MergeFrom(result);
          }
        }
        
        public override uncompressed DefaultInstanceForType {
          get { return uncompressed.DefaultInstance; }
        }
        
        /// <summary>
        /// Marks result shared and returns it, so later changes on this builder work on a fresh
        /// copy.
        /// </summary>
        public override uncompressed BuildPartial() {
          if (resultIsReadOnly) {
            return result;
          }
          resultIsReadOnly = true;
          return result.MakeReadOnly();
        }
        
        public override Builder MergeFrom(pb::IMessageLite other) {
          if (other is uncompressed) {
            return MergeFrom((uncompressed) other);
          } else {
            base.MergeFrom(other);
            return this;
          }
        }
        
        /// <summary>
        /// Besides skipping the default instance by reference, merging only makes result private;
        /// there are no fields to carry over.
        /// </summary>
        public override Builder MergeFrom(uncompressed other) {
          if (other == uncompressed.DefaultInstance) return this;
          PrepareBuilder();
          return this;
        }
        
        public override Builder MergeFrom(pb::ICodedInputStream input) {
          return MergeFrom(input, pb::ExtensionRegistry.Empty);
        }
        
        /// <summary>
        /// Same tag loop as stream_in. The name table is empty, so every tag except 0 and an
        /// end-group tag goes to ParseUnknownField.
        /// </summary>
        public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          PrepareBuilder();
          uint tag;
          string field_name;
          while (input.ReadTag(out tag, out field_name)) {
            if(tag == 0 && field_name != null) {
              int field_ordinal = global::System.Array.BinarySearch(_uncompressedFieldNames, field_name, global::System.StringComparer.Ordinal);
              if(field_ordinal >= 0)
                tag = _uncompressedFieldTags[field_ordinal];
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
            }
          }
          
          
          return this;
        }
      }
      /// <summary>
      /// Forces HardwareCodecs to initialize before uncompressed is used.
      /// </summary>
      static uncompressed() {
        object.ReferenceEquals(HardwareCodecs.Descriptor, null);
      }
      #region Nested types
      /// <summary>
      /// Nested types of uncompressed, reached as stream_in.Types.uncompressed.Types.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public static class Types {
        /// <summary>
        /// Frame size, pixel data format and a path string for uncompressed input. Unset fields
        /// read as xres 1920, yres 1080, e_data_format_UYVY and an empty path, but they are neither
        /// written nor compared.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
          private static readonly settings defaultInstance = new settings().MakeReadOnly();
          /// <summary>
          /// The two tables are parallel and kept in ordinal name order for Array.BinarySearch.
          /// Each tag is the field number shifted left three bits plus the wire type: xres gives
          /// 100 &lt;&lt; 3 | 0 = 800 (varint), and lut_path gives 130 &lt;&lt; 3 | 2 = 1042
          /// (length-delimited). A new field needs its name in sorted position and its tag at the
          /// same index.
          /// </summary>
          private static readonly string[] _settingsFieldNames = new string[] { "data_format", "lut_path", "xres", "yres" };
          private static readonly uint[] _settingsFieldTags = new uint[] { 960, 1042, 800, 880 };
          
          #region Nested types
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public static class Types {
            /// <summary>
            /// Values travel as varints of their integer value. For example,
            /// e_data_format_compressed_16 = 10 takes one byte and e_data_format_none = 1000 takes
            /// two.
            /// </summary>
            public enum e_data_format {
              e_data_format_UYVY = 0,
              e_data_format_UYVY_A = 1,
              e_data_format_NV12 = 2,
              e_data_format_YV12 = 3,
              e_data_format_YUVA = 4,
              e_data_format_BGRA = 5,
              e_data_format_compressed = 6,
              e_data_format_compressed_with_alpha = 7,
              e_data_format_P216 = 8,
              e_data_format_PA16 = 9,
              e_data_format_compressed_16 = 10,
              e_data_format_none = 1000,
            }
            
          }
          #endregion
          
          /// <summary>
          /// Field 100, defaulting to 1920. hasXres records presence separately from the value, so
          /// an explicitly set 1920 is written while an unset one is not.
          /// </summary>
          public const int XresFieldNumber = 100;
          private bool hasXres;
          private int xres_ = 1920;
          
          /// <summary>
          /// Field 110, defaulting to 1080, with its own presence flag.
          /// </summary>
          public const int YresFieldNumber = 110;
          private bool hasYres;
          private int yres_ = 1080;
          
          /// <summary>
          /// Has no initializer, so it starts at the enum's zero value, e_data_format_UYVY;
          /// ClearDataFormat restores that same value.
          /// </summary>
          public const int DataFormatFieldNumber = 120;
          private bool hasDataFormat;
          private global::FrameWork.Data.HardwareCodecs.stream_in.Types.uncompressed.Types.settings.Types.e_data_format dataFormat_;
          
          /// <summary>
          /// Starts as the empty string rather than null, so LutPath does not return null while
          /// unset. SetLutPath passes its value through ThrowIfNull before storing it.
          /// </summary>
          public const int LutPathFieldNumber = 130;
          private bool hasLutPath;
          private string lutPath_ = "";
          
          /// <summary>
          /// -1 until SerializedSize first runs, then the byte count of the set fields.
          /// </summary>
          private int memoizedSerializedSize = -1;
          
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
          /// Each Has property reports presence, and the matching value property returns the stored
          /// field, which is the declared default when unset.
          /// </summary>
          public bool HasXres {
            get { return hasXres; }
          }
          public int Xres {
            get { return xres_; }
          }
          
          public bool HasYres {
            get { return hasYres; }
          }
          public int Yres {
            get { return yres_; }
          }
          
          public bool HasDataFormat {
            get { return hasDataFormat; }
          }
          public global::FrameWork.Data.HardwareCodecs.stream_in.Types.uncompressed.Types.settings.Types.e_data_format DataFormat {
            get { return dataFormat_; }
          }
          
          public bool HasLutPath {
            get { return hasLutPath; }
          }
          public string LutPath {
            get { return lutPath_; }
          }
          
          /// <summary>
          /// Always true because none of the four fields is required.
          /// </summary>
          public override bool IsInitialized {
            get {
              return true;
            }
          }
          
          /// <summary>
          /// Writes set fields in field-number order: 100, 110, 120, 130. The names come from the
          /// sorted table, so the indexes follow alphabetical order rather than field order: xres
          /// is field_names[2], yres is [3], data_format is [0] and lut_path is [1].
          /// </summary>
          public override void WriteTo(pb::ICodedOutputStream output) {
            int size = SerializedSize;
            string[] field_names = _settingsFieldNames;
            if (hasXres) {
              output.WriteInt32(100, field_names[2], Xres);
            }
            if (hasYres) {
              output.WriteInt32(110, field_names[3], Yres);
            }
            if (hasDataFormat) {
              output.WriteEnum(120, field_names[0], (int) DataFormat, DataFormat);
            }
            if (hasLutPath) {
              output.WriteString(130, field_names[1], LutPath);
            }
          }
          /// <summary>
          /// Sums the tag and value sizes of each set field and caches the total. For example, xres
          /// 1920 needs two varint bytes for tag 800 and two for 1920, giving 4; a data format of
          /// NV12 needs two bytes for tag 960 plus one for 2, giving 3; together that is 7.
          /// </summary>
          public override int SerializedSize {
            get {
              int size = memoizedSerializedSize;
              if (size != -1) return size;
              
              size = 0;
              if (hasXres) {
                size += pb::CodedOutputStream.ComputeInt32Size(100, Xres);
              }
              if (hasYres) {
                size += pb::CodedOutputStream.ComputeInt32Size(110, Yres);
              }
              if (hasDataFormat) {
                size += pb::CodedOutputStream.ComputeEnumSize(120, (int) DataFormat);
              }
              // A string costs its tag, a length prefix and its UTF-8 bytes; "abc" gives 2 + 1 + 3
              // = 6.
              if (hasLutPath) {
                size += pb::CodedOutputStream.ComputeStringSize(130, LutPath);
              }
              memoizedSerializedSize = size;
              return size;
            }
          }
          
          /// <summary>
          /// Starts from the type's hash and XORs in each set field. Unset fields leave the hash
          /// unchanged whatever value they hold, which keeps it consistent with Equals.
          /// </summary>
          public override int GetHashCode() {
            int hash = GetType().GetHashCode();
            if (hasXres) hash ^= xres_.GetHashCode();
            if (hasYres) hash ^= yres_.GetHashCode();
            if (hasDataFormat) hash ^= dataFormat_.GetHashCode();
            if (hasLutPath) hash ^= lutPath_.GetHashCode();
            return hash;
          }
          
          /// <summary>
          /// Equal only when the same fields are set and every set value matches. An explicit xres
          /// of 1920 therefore differs from an unset one, even though both getters return 1920.
          /// </summary>
          public override bool Equals(object obj) {
            settings other = obj as settings;
            if (other == null) return false;
            if (hasXres != other.hasXres || (hasXres && !xres_.Equals(other.xres_))) return false;
            if (hasYres != other.hasYres || (hasYres && !yres_.Equals(other.yres_))) return false;
            if (hasDataFormat != other.hasDataFormat || (hasDataFormat && !dataFormat_.Equals(other.dataFormat_))) return false;
            if (hasLutPath != other.hasLutPath || (hasLutPath && !lutPath_.Equals(other.lutPath_))) return false;
            return true;
          }
          /// <summary>
          /// Each value is passed to PrintField together with its has-flag, in field-number order.
          /// </summary>
          public override void PrintTo(global::System.IO.TextWriter writer) {
            PrintField("xres", hasXres, xres_, writer);
            PrintField("yres", hasYres, yres_, writer);
            PrintField("data_format", hasDataFormat, dataFormat_, writer);
            PrintField("lut_path", hasLutPath, lutPath_, writer);
          }
          /// <summary>
          /// Same parse path as stream_in. Fields absent from the input stay unset and keep their
          /// declared defaults.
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
          /// Returns the instance unchanged; the Builder's copy-on-write keeps handed-out settings
          /// from changing.
          /// </summary>
          private settings MakeReadOnly() {
            return this;
          }
          
          public static Builder CreateBuilder() { return new Builder(); }
          public override Builder ToBuilder() { return CreateBuilder(this); }
          public override Builder CreateBuilderForType() { return new Builder(); }
          public static Builder CreateBuilder(settings prototype) {
            return new Builder(prototype);
          }
          
          /// <summary>
          /// Builder with a setter and a clearer per field on top of the copy-on-write pattern.
          /// Each one calls PrepareBuilder before writing into result.
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed class Builder : pb::GeneratedBuilderLite<settings, Builder> {
            /// <summary>
            /// Set when result may be shared; cleared by PrepareBuilder once result is a private
            /// copy that the setters may write.
            /// </summary>
            private bool resultIsReadOnly;
            private settings result;
            
            protected override Builder ThisBuilder {
              get { return this; }
            }
            
            public Builder() {
              result = settings.DefaultInstance;
              resultIsReadOnly = true;
            }
            
            internal Builder(settings cloneFrom) {
              result = cloneFrom;
              resultIsReadOnly = true;
            }
            
            /// <summary>
            /// On the first change, copies the set fields of the shared instance into a new
            /// settings through MergeFrom(settings). Fields not set there keep the defaults from
            /// the field initializers.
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
            
            protected override settings MessageBeingBuilt {
              get { return PrepareBuilder(); }
            }
            
            public override Builder Clear() {
              result = settings.DefaultInstance;
              resultIsReadOnly = true;
              return this;
            }
            
            /// <summary>
            /// A shared result is passed to the new builder as is; a private one is copied field by
            /// field so the two builders stay independent.
            /// </summary>
            public override Builder Clone() {
              if (resultIsReadOnly) {
                return new Builder(result);
              } else {
                return new Builder().MergeFrom(result);
              }
            }
            
            public override settings DefaultInstanceForType {
              get { return settings.DefaultInstance; }
            }
            
            /// <summary>
            /// After this returns, the next setter call on the builder copies result first, so the
            /// returned settings stays as it is.
            /// </summary>
            public override settings BuildPartial() {
              if (resultIsReadOnly) {
                return result;
              }
              resultIsReadOnly = true;
              return result.MakeReadOnly();
            }
            
            public override Builder MergeFrom(pb::IMessageLite other) {
              if (other is settings) {
                return MergeFrom((settings) other);
              } else {
                base.MergeFrom(other);
                return this;
              }
            }
            
            /// <summary>
            /// Copies only the fields set on other and overwrites this builder's values for those.
            /// For example, merging {xres 1280} into {xres 1920, yres 720} gives {xres 1280, yres
            /// 720}. The default instance is skipped by reference.
            /// </summary>
            public override Builder MergeFrom(settings other) {
              if (other == settings.DefaultInstance) return this;
              PrepareBuilder();
              // Assigning through the builder properties calls the Set methods, so the has-flags
              // are set along with the values.
              if (other.HasXres) {
                Xres = other.Xres;
              }
              if (other.HasYres) {
                Yres = other.Yres;
              }
              if (other.HasDataFormat) {
                DataFormat = other.DataFormat;
              }
              if (other.HasLutPath) {
                LutPath = other.LutPath;
              }
              return this;
            }
            
            public override Builder MergeFrom(pb::ICodedInputStream input) {
              return MergeFrom(input, pb::ExtensionRegistry.Empty);
            }
            
            /// <summary>
            /// Name-based input is first mapped through the sorted table, for example "yres" to
            /// 880, and then the switch matches the wire tag just as for binary input.
            /// </summary>
            public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              PrepareBuilder();
              uint tag;
              string field_name;
              while (input.ReadTag(out tag, out field_name)) {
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
                  // ReadInt32 writes the value into the field by reference, and its bool result
                  // becomes the has-flag.
                  case 800: {
                    result.hasXres = input.ReadInt32(ref result.xres_);
                    break;
                  }
                  // Tag 880 is field 110 with wire type 0.
                  case 880: {
                    result.hasYres = input.ReadInt32(ref result.yres_);
                    break;
                  }
                  // Tag 960 is field 120, an enum varint. The field is marked set only when
                  // ReadEnum reports success; otherwise the has-flag is left as it was.
                  case 960: {
                    object unknown;
                    if(input.ReadEnum(ref result.dataFormat_, out unknown)) {
                      result.hasDataFormat = true;
                    } else if(unknown is int) {
                    }
                    break;
                  }
                  // Tag 1042 is field 130 with wire type 2, a length-prefixed string stored by
                  // reference together with its presence.
                  case 1042: {
                    result.hasLutPath = input.ReadString(ref result.lutPath_);
                    break;
                  }
                }
              }
              
              
              return this;
            }
            
            
            /// <summary>
            /// Builder accessors read result directly, so reading never forces a copy; only the Set
            /// and Clear methods do.
            /// </summary>
            public bool HasXres {
              get { return result.hasXres; }
            }
            public int Xres {
              get { return result.Xres; }
              set { SetXres(value); }
            }
            /// <summary>
            /// There is no range check: any int, including 0 and negative values, is stored and
            /// marked set.
            /// </summary>
            public Builder SetXres(int value) {
              PrepareBuilder();
              result.hasXres = true;
              result.xres_ = value;
              return this;
            }
            /// <summary>
            /// Clearing restores 1920 as well as the flag, so the getter afterwards matches a field
            /// that was never set, and Equals treats the two alike.
            /// </summary>
            public Builder ClearXres() {
              PrepareBuilder();
              result.hasXres = false;
              result.xres_ = 1920;
              return this;
            }
            
            public bool HasYres {
              get { return result.hasYres; }
            }
            public int Yres {
              get { return result.Yres; }
              set { SetYres(value); }
            }
            /// <summary>
            /// Stores any int for yres and marks it set.
            /// </summary>
            public Builder SetYres(int value) {
              PrepareBuilder();
              result.hasYres = true;
              result.yres_ = value;
              return this;
            }
            /// <summary>
            /// Restores 1080 together with clearing the flag.
            /// </summary>
            public Builder ClearYres() {
              PrepareBuilder();
              result.hasYres = false;
              result.yres_ = 1080;
              return this;
            }
            
            public bool HasDataFormat {
              get { return result.hasDataFormat; }
            }
            public global::FrameWork.Data.HardwareCodecs.stream_in.Types.uncompressed.Types.settings.Types.e_data_format DataFormat {
              get { return result.DataFormat; }
              set { SetDataFormat(value); }
            }
            /// <summary>
            /// Any value of the enum type is stored and marked set, including an integer cast to it
            /// that names no declared member.
            /// </summary>
            public Builder SetDataFormat(global::FrameWork.Data.HardwareCodecs.stream_in.Types.uncompressed.Types.settings.Types.e_data_format value) {
              PrepareBuilder();
              result.hasDataFormat = true;
              result.dataFormat_ = value;
              return this;
            }
            /// <summary>
            /// Restores the zero value e_data_format_UYVY, matching the field's uninitialized
            /// default.
            /// </summary>
            public Builder ClearDataFormat() {
              PrepareBuilder();
              result.hasDataFormat = false;
              result.dataFormat_ = global::FrameWork.Data.HardwareCodecs.stream_in.Types.uncompressed.Types.settings.Types.e_data_format.e_data_format_UYVY;
              return this;
            }
            
            public bool HasLutPath {
              get { return result.hasLutPath; }
            }
            public string LutPath {
              get { return result.LutPath; }
              set { SetLutPath(value); }
            }
            /// <summary>
            /// The null check runs before PrepareBuilder, so a rejected call leaves result uncopied
            /// and unchanged.
            /// </summary>
            public Builder SetLutPath(string value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              result.hasLutPath = true;
              result.lutPath_ = value;
              return this;
            }
            /// <summary>
            /// Restores the empty string along with clearing the flag.
            /// </summary>
            public Builder ClearLutPath() {
              PrepareBuilder();
              result.hasLutPath = false;
              result.lutPath_ = "";
              return this;
            }
          }
          /// <summary>
          /// Forces HardwareCodecs to initialize before settings is used.
          /// </summary>
          static settings() {
            object.ReferenceEquals(HardwareCodecs.Descriptor, null);
          }
        }
        
      }
      #endregion
      
    }
    
    /// <summary>
    /// Field-less container for compressed input. Its nested Types holds the decoder settings and
    /// stream_settings messages; on its own it sizes to 0 and all instances compare equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class compressed : pb::GeneratedMessageLite<compressed, compressed.Builder> {
      /// <summary>
      /// Shared empty instance that builders start from and that MergeFrom skips by reference.
      /// </summary>
      private static readonly compressed defaultInstance = new compressed().MakeReadOnly();
      private static readonly string[] _compressedFieldNames = new string[] { };
      private static readonly uint[] _compressedFieldTags = new uint[] { };
      
      private int memoizedSerializedSize = -1;
      
      private compressed() { }
      
      public static compressed DefaultInstance {
        get { return defaultInstance; }
      }
      
      public override compressed DefaultInstanceForType {
        get { return DefaultInstance; }
      }
      
      protected override compressed ThisMessage {
        get { return this; }
      }
      
      public override bool IsInitialized {
        get {
          return true;
        }
      }
      
      /// <summary>
      /// Writes nothing; the size read only fills the cache.
      /// </summary>
      public override void WriteTo(pb::ICodedOutputStream output) {
        int size = SerializedSize;
        string[] field_names = _compressedFieldNames;
      }
      public override int SerializedSize {
        get {
          int size = memoizedSerializedSize;
          if (size != -1) return size;
          
          size = 0;
          memoizedSerializedSize = size;
          return size;
        }
      }
      
      public override int GetHashCode() {
        int hash = GetType().GetHashCode();
        return hash;
      }
      
      public override bool Equals(object obj) {
        compressed other = obj as compressed;
        if (other == null) return false;
        return true;
      }
      public override void PrintTo(global::System.IO.TextWriter writer) {
      }
      public static compressed ParseFrom(pb::ByteString data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
      }
      public static compressed ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
      }
      public static compressed ParseFrom(byte[] data) {
        return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
      }
      public static compressed ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
      }
      public static compressed ParseFrom(global::System.IO.Stream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
      }
      public static compressed ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
      }
      public static compressed ParseDelimitedFrom(global::System.IO.Stream input) {
        return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
      }
      public static compressed ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
      }
      public static compressed ParseFrom(pb::ICodedInputStream input) {
        return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
      }
      public static compressed ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
      }
      private compressed MakeReadOnly() {
        return this;
      }
      
      public static Builder CreateBuilder() { return new Builder(); }
      public override Builder ToBuilder() { return CreateBuilder(this); }
      public override Builder CreateBuilderForType() { return new Builder(); }
      public static Builder CreateBuilder(compressed prototype) {
        return new Builder(prototype);
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class Builder : pb::GeneratedBuilderLite<compressed, Builder> {
        private bool resultIsReadOnly;
        private compressed result;
        
        protected override Builder ThisBuilder {
          get { return this; }
        }
        
        public Builder() {
          result = compressed.DefaultInstance;
          resultIsReadOnly = true;
        }
        
        internal Builder(compressed cloneFrom) {
          result = cloneFrom;
          resultIsReadOnly = true;
        }
        
        /// <summary>
        /// Makes result private on the first change, clearing the flag before merging so that the
        /// nested PrepareBuilder call is a no-op.
        /// </summary>
        private compressed PrepareBuilder() {
          if (resultIsReadOnly) {
            compressed original = result;
            result = new compressed();
            resultIsReadOnly = false;
            MergeFrom(original);
          }
          return result;
        }
        
        public override bool IsInitialized {
          get { return result.IsInitialized; }
        }
        
        protected override compressed MessageBeingBuilt {
          get { return PrepareBuilder(); }
        }
        
        public override Builder Clear() {
          result = compressed.DefaultInstance;
          resultIsReadOnly = true;
          return this;
        }
        
        public override Builder Clone() {
          if (resultIsReadOnly) {
            return new Builder(result);
          } else {
            return new Builder().MergeFrom(result);
          }
        }
        
        public override compressed DefaultInstanceForType {
          get { return compressed.DefaultInstance; }
        }
        
        public override compressed BuildPartial() {
          if (resultIsReadOnly) {
            return result;
          }
          resultIsReadOnly = true;
          return result.MakeReadOnly();
        }
        
        public override Builder MergeFrom(pb::IMessageLite other) {
          if (other is compressed) {
            return MergeFrom((compressed) other);
          } else {
            base.MergeFrom(other);
            return this;
          }
        }
        
        /// <summary>
        /// There are no fields to merge; apart from the default-instance shortcut this only makes
        /// result private.
        /// </summary>
        public override Builder MergeFrom(compressed other) {
          if (other == compressed.DefaultInstance) return this;
          PrepareBuilder();
          return this;
        }
        
        public override Builder MergeFrom(pb::ICodedInputStream input) {
          return MergeFrom(input, pb::ExtensionRegistry.Empty);
        }
        
        /// <summary>
        /// Every tag other than 0 or an end-group tag is unknown to compressed and goes to
        /// ParseUnknownField.
        /// </summary>
        public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          PrepareBuilder();
          uint tag;
          string field_name;
          while (input.ReadTag(out tag, out field_name)) {
            if(tag == 0 && field_name != null) {
              int field_ordinal = global::System.Array.BinarySearch(_compressedFieldNames, field_name, global::System.StringComparer.Ordinal);
              if(field_ordinal >= 0)
                tag = _compressedFieldTags[field_ordinal];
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
            }
          }
          
          
          return this;
        }
      }
      /// <summary>
      /// Forces HardwareCodecs to initialize before compressed is used.
      /// </summary>
      static compressed() {
        object.ReferenceEquals(HardwareCodecs.Descriptor, null);
      }
      #region Nested types
      /// <summary>
      /// Nested types of compressed, reached as stream_in.Types.compressed.Types.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public static class Types {
        /// <summary>
        /// Codec choice plus two flags for compressed input; unset fields read as e_codec_H264,
        /// true and false. The codec field is named DataFormat and uses field number 120, as in the
        /// uncompressed settings, but its type is e_codec.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
          private static readonly settings defaultInstance = new settings().MakeReadOnly();
          /// <summary>
          /// All three are varint fields, listed in ordinal name order: data_format 120 &lt;&lt; 3
          /// = 960, ignore_display_order 130 &lt;&lt; 3 = 1040 and p016_output_supported 140
          /// &lt;&lt; 3 = 1120. Field 130 here is a bool, so its tag is 1040 rather than the 1042
          /// of the string field 130 in the uncompressed settings.
          /// </summary>
          private static readonly string[] _settingsFieldNames = new string[] { "data_format", "ignore_display_order", "p016_output_supported" };
          private static readonly uint[] _settingsFieldTags = new uint[] { 960, 1040, 1120 };
          
          #region Nested types
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public static class Types {
            /// <summary>
            /// e_codec_none is -1. A negative int32 varint is sign-extended to ten bytes, so with
            /// the two-byte tag that field costs 12 bytes, against 3 for e_codec_H264.
            /// </summary>
            public enum e_codec {
              e_codec_MPEG1 = 0,
              e_codec_MPEG2 = 1,
              e_codec_MPEG4 = 2,
              e_codec_VC1 = 3,
              e_codec_H264 = 4,
              e_codec_JPEG = 5,
              e_codec_H264_SVC = 6,
              e_codec_H264_MVC = 7,
              e_codec_HEVC = 8,
              e_codec_none = -1,
            }
            
          }
          #endregion
          
          public const int DataFormatFieldNumber = 120;
          private bool hasDataFormat;
          /// <summary>
          /// Initialized to e_codec_H264 (4) rather than the zero value e_codec_MPEG1.
          /// ClearDataFormat restores the same value.
          /// </summary>
          private global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.settings.Types.e_codec dataFormat_ = global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.settings.Types.e_codec.e_codec_H264;
          
          public const int IgnoreDisplayOrderFieldNumber = 130;
          private bool hasIgnoreDisplayOrder;
          /// <summary>
          /// Defaults to true, so an unset field already reads true. Only
          /// SetIgnoreDisplayOrder(false) makes it read false, and it also marks the field set.
          /// </summary>
          private bool ignoreDisplayOrder_ = true;
          
          public const int P016OutputSupportedFieldNumber = 140;
          private bool hasP016OutputSupported;
          /// <summary>
          /// Defaults to false, the same value ClearP016OutputSupported restores.
          /// </summary>
          private bool p016OutputSupported_ = false;
          
          private int memoizedSerializedSize = -1;
          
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
          
          public bool HasDataFormat {
            get { return hasDataFormat; }
          }
          public global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.settings.Types.e_codec DataFormat {
            get { return dataFormat_; }
          }
          
          public bool HasIgnoreDisplayOrder {
            get { return hasIgnoreDisplayOrder; }
          }
          public bool IgnoreDisplayOrder {
            get { return ignoreDisplayOrder_; }
          }
          
          public bool HasP016OutputSupported {
            get { return hasP016OutputSupported; }
          }
          public bool P016OutputSupported {
            get { return p016OutputSupported_; }
          }
          
          public override bool IsInitialized {
            get {
              return true;
            }
          }
          
          /// <summary>
          /// Writes fields 120, 130 and 140 in order. Here the sorted name indexes 0, 1 and 2
          /// happen to follow field order.
          /// </summary>
          public override void WriteTo(pb::ICodedOutputStream output) {
            int size = SerializedSize;
            string[] field_names = _settingsFieldNames;
            if (hasDataFormat) {
              output.WriteEnum(120, field_names[0], (int) DataFormat, DataFormat);
            }
            if (hasIgnoreDisplayOrder) {
              output.WriteBool(130, field_names[1], IgnoreDisplayOrder);
            }
            if (hasP016OutputSupported) {
              output.WriteBool(140, field_names[2], P016OutputSupported);
            }
          }
          /// <summary>
          /// With all three set (H264, true, true), each costs a two-byte tag plus one value byte,
          /// so 3 + 3 + 3 = 9. Nothing set gives 0.
          /// </summary>
          public override int SerializedSize {
            get {
              int size = memoizedSerializedSize;
              if (size != -1) return size;
              
              size = 0;
              if (hasDataFormat) {
                size += pb::CodedOutputStream.ComputeEnumSize(120, (int) DataFormat);
              }
              if (hasIgnoreDisplayOrder) {
                size += pb::CodedOutputStream.ComputeBoolSize(130, IgnoreDisplayOrder);
              }
              if (hasP016OutputSupported) {
                size += pb::CodedOutputStream.ComputeBoolSize(140, P016OutputSupported);
              }
              memoizedSerializedSize = size;
              return size;
            }
          }
          
          /// <summary>
          /// bool.GetHashCode gives 1 for true and 0 for false, so a set flag holding false adds
          /// nothing to the hash. Equals still tells the two cases apart through the has-flags.
          /// </summary>
          public override int GetHashCode() {
            int hash = GetType().GetHashCode();
            if (hasDataFormat) hash ^= dataFormat_.GetHashCode();
            if (hasIgnoreDisplayOrder) hash ^= ignoreDisplayOrder_.GetHashCode();
            if (hasP016OutputSupported) hash ^= p016OutputSupported_.GetHashCode();
            return hash;
          }
          
          /// <summary>
          /// Compares presence first and values only where both are set, so an unset
          /// IgnoreDisplayOrder and an explicit true are unequal.
          /// </summary>
          public override bool Equals(object obj) {
            settings other = obj as settings;
            if (other == null) return false;
            if (hasDataFormat != other.hasDataFormat || (hasDataFormat && !dataFormat_.Equals(other.dataFormat_))) return false;
            if (hasIgnoreDisplayOrder != other.hasIgnoreDisplayOrder || (hasIgnoreDisplayOrder && !ignoreDisplayOrder_.Equals(other.ignoreDisplayOrder_))) return false;
            if (hasP016OutputSupported != other.hasP016OutputSupported || (hasP016OutputSupported && !p016OutputSupported_.Equals(other.p016OutputSupported_))) return false;
            return true;
          }
          /// <summary>
          /// Prints the three fields in field-number order, each with its has-flag.
          /// </summary>
          public override void PrintTo(global::System.IO.TextWriter writer) {
            PrintField("data_format", hasDataFormat, dataFormat_, writer);
            PrintField("ignore_display_order", hasIgnoreDisplayOrder, ignoreDisplayOrder_, writer);
            PrintField("p016_output_supported", hasP016OutputSupported, p016OutputSupported_, writer);
          }
          /// <summary>
          /// Same parse path as the other messages; a codec value that ReadEnum does not accept
          /// leaves DataFormat unset.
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
          private settings MakeReadOnly() {
            return this;
          }
          
          public static Builder CreateBuilder() { return new Builder(); }
          public override Builder ToBuilder() { return CreateBuilder(this); }
          public override Builder CreateBuilderForType() { return new Builder(); }
          public static Builder CreateBuilder(settings prototype) {
            return new Builder(prototype);
          }
          
          /// <summary>
          /// Copy-on-write builder for the compressed settings; each Set and Clear method makes
          /// result private before writing.
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed class Builder : pb::GeneratedBuilderLite<settings, Builder> {
            private bool resultIsReadOnly;
            private settings result;
            
            protected override Builder ThisBuilder {
              get { return this; }
            }
            
            public Builder() {
              result = settings.DefaultInstance;
              resultIsReadOnly = true;
            }
            
            internal Builder(settings cloneFrom) {
              result = cloneFrom;
              resultIsReadOnly = true;
            }
            
            /// <summary>
            /// Clears the shared flag before MergeFrom(original), so the PrepareBuilder call inside
            /// MergeFrom returns the new instance instead of copying again.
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
            
            protected override settings MessageBeingBuilt {
              get { return PrepareBuilder(); }
            }
            
            public override Builder Clear() {
              result = settings.DefaultInstance;
              resultIsReadOnly = true;
              return this;
            }
            
            public override Builder Clone() {
              if (resultIsReadOnly) {
                return new Builder(result);
              } else {
                return new Builder().MergeFrom(result);
              }
            }
            
            public override settings DefaultInstanceForType {
              get { return settings.DefaultInstance; }
            }
            
            /// <summary>
            /// Marks result shared and returns it; the builder's next change starts from a copy.
            /// </summary>
            public override settings BuildPartial() {
              if (resultIsReadOnly) {
                return result;
              }
              resultIsReadOnly = true;
              return result.MakeReadOnly();
            }
            
            public override Builder MergeFrom(pb::IMessageLite other) {
              if (other is settings) {
                return MergeFrom((settings) other);
              } else {
                base.MergeFrom(other);
                return this;
              }
            }
            
            /// <summary>
            /// Copies only set fields. A source with IgnoreDisplayOrder explicitly false overrides
            /// a true here, while a source that leaves it unset does not.
            /// </summary>
            public override Builder MergeFrom(settings other) {
              if (other == settings.DefaultInstance) return this;
              PrepareBuilder();
              if (other.HasDataFormat) {
                DataFormat = other.DataFormat;
              }
              if (other.HasIgnoreDisplayOrder) {
                IgnoreDisplayOrder = other.IgnoreDisplayOrder;
              }
              if (other.HasP016OutputSupported) {
                P016OutputSupported = other.P016OutputSupported;
              }
              return this;
            }
            
            public override Builder MergeFrom(pb::ICodedInputStream input) {
              return MergeFrom(input, pb::ExtensionRegistry.Empty);
            }
            
            /// <summary>
            /// Maps field names through the sorted table, for example "p016_output_supported" to
            /// 1120, before dispatching on the tag.
            /// </summary>
            public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              PrepareBuilder();
              uint tag;
              string field_name;
              while (input.ReadTag(out tag, out field_name)) {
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
                  // Marks DataFormat set only when ReadEnum succeeds; otherwise the has-flag is
                  // left unchanged.
                  case 960: {
                    object unknown;
                    if(input.ReadEnum(ref result.dataFormat_, out unknown)) {
                      result.hasDataFormat = true;
                    } else if(unknown is int) {
                    }
                    break;
                  }
                  // Tag 1040 is field 130 read as a bool. ReadBool stores the value by reference,
                  // and its result becomes the has-flag.
                  case 1040: {
                    result.hasIgnoreDisplayOrder = input.ReadBool(ref result.ignoreDisplayOrder_);
                    break;
                  }
                  // Tag 1120 is field 140, read the same way.
                  case 1120: {
                    result.hasP016OutputSupported = input.ReadBool(ref result.p016OutputSupported_);
                    break;
                  }
                }
              }
              
              
              return this;
            }
            
            
            public bool HasDataFormat {
              get { return result.hasDataFormat; }
            }
            public global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.settings.Types.e_codec DataFormat {
              get { return result.DataFormat; }
              set { SetDataFormat(value); }
            }
            /// <summary>
            /// Stores any e_codec value, including e_codec_none, and marks it set.
            /// </summary>
            public Builder SetDataFormat(global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.settings.Types.e_codec value) {
              PrepareBuilder();
              result.hasDataFormat = true;
              result.dataFormat_ = value;
              return this;
            }
            /// <summary>
            /// Restores e_codec_H264 rather than the enum's zero value, matching the field
            /// initializer.
            /// </summary>
            public Builder ClearDataFormat() {
              PrepareBuilder();
              result.hasDataFormat = false;
              result.dataFormat_ = global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.settings.Types.e_codec.e_codec_H264;
              return this;
            }
            
            public bool HasIgnoreDisplayOrder {
              get { return result.hasIgnoreDisplayOrder; }
            }
            public bool IgnoreDisplayOrder {
              get { return result.IgnoreDisplayOrder; }
              set { SetIgnoreDisplayOrder(value); }
            }
            public Builder SetIgnoreDisplayOrder(bool value) {
              PrepareBuilder();
              result.hasIgnoreDisplayOrder = true;
              result.ignoreDisplayOrder_ = value;
              return this;
            }
            /// <summary>
            /// Restores true, the declared default, along with clearing the flag.
            /// </summary>
            public Builder ClearIgnoreDisplayOrder() {
              PrepareBuilder();
              result.hasIgnoreDisplayOrder = false;
              result.ignoreDisplayOrder_ = true;
              return this;
            }
            
            public bool HasP016OutputSupported {
              get { return result.hasP016OutputSupported; }
            }
            public bool P016OutputSupported {
              get { return result.P016OutputSupported; }
              set { SetP016OutputSupported(value); }
            }
            public Builder SetP016OutputSupported(bool value) {
              PrepareBuilder();
              result.hasP016OutputSupported = true;
              result.p016OutputSupported_ = value;
              return this;
            }
            /// <summary>
            /// Restores false along with clearing the flag.
            /// </summary>
            public Builder ClearP016OutputSupported() {
              PrepareBuilder();
              result.hasP016OutputSupported = false;
              result.p016OutputSupported_ = false;
              return this;
            }
          }
          /// <summary>
          /// Forces HardwareCodecs to initialize before this settings type is used.
          /// </summary>
          static settings() {
            object.ReferenceEquals(HardwareCodecs.Descriptor, null);
          }
        }
        /// <summary>
        /// Per-stream values for compressed input: frame size, a nested frame_rate_type, and the
        /// progressive, aspect ratio, bit depth and BT.2020 matrix settings. Unset fields read as
        /// 1920 by 1080, the frame_rate_type default instance, true, 0, 8 and false.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class stream_settings : pb::GeneratedMessageLite<stream_settings, stream_settings.Builder> {
          private static readonly stream_settings defaultInstance = new stream_settings().MakeReadOnly();
          /// <summary>
          /// Three wire types appear here. 245 is field 30 &lt;&lt; 3 | 5, a fixed 32-bit float;
          /// 162 is field 20 &lt;&lt; 3 | 2, the length-prefixed frame rate message; the rest are
          /// varints, such as 280 = 35 &lt;&lt; 3. Names stay in ordinal order, with the tags at
          /// matching indexes.
          /// </summary>
          private static readonly string[] _streamSettingsFieldNames = new string[] { "aspect_ratio", "decoder_output_bit_depth", "frame_rate", "matrix_coefficients_bt2020", "progressive", "xres", "yres" };
          private static readonly uint[] _streamSettingsFieldTags = new uint[] { 245, 280, 162, 320, 200, 800, 880 };
          
          #region Nested types
          /// <summary>
          /// Holds frame_rate_type, the message type of the frame_rate field.
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public static class Types {
            /// <summary>
            /// Message with two int fields, N (field 10) and D (field 11), which read as 60000 and
            /// 1001 when unset.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed class frame_rate_type : pb::GeneratedMessageLite<frame_rate_type, frame_rate_type.Builder> {
              private static readonly frame_rate_type defaultInstance = new frame_rate_type().MakeReadOnly();
              /// <summary>
              /// Ordinal order puts "d" before "n", so index 0 is D with tag 88 = 11 &lt;&lt; 3 and
              /// index 1 is N with tag 80 = 10 &lt;&lt; 3. That is why WriteTo takes N's name from
              /// field_names[1].
              /// </summary>
              private static readonly string[] _frameRateTypeFieldNames = new string[] { "d", "n" };
              private static readonly uint[] _frameRateTypeFieldTags = new uint[] { 88, 80 };
              
              public const int NFieldNumber = 10;
              private bool hasN;
              /// <summary>
              /// Defaults to 60000, which is also what ClearN restores.
              /// </summary>
              private int n_ = 60000;
              
              public const int DFieldNumber = 11;
              private bool hasD;
              /// <summary>
              /// Defaults to 1001, which is also what ClearD restores.
              /// </summary>
              private int d_ = 1001;
              
              private int memoizedSerializedSize = -1;
              
              private frame_rate_type() { }
              
              public static frame_rate_type DefaultInstance {
                get { return defaultInstance; }
              }
              
              public override frame_rate_type DefaultInstanceForType {
                get { return DefaultInstance; }
              }
              
              protected override frame_rate_type ThisMessage {
                get { return this; }
              }
              
              public bool HasN {
                get { return hasN; }
              }
              public int N {
                get { return n_; }
              }
              
              public bool HasD {
                get { return hasD; }
              }
              public int D {
                get { return d_; }
              }
              
              public override bool IsInitialized {
                get {
                  return true;
                }
              }
              
              /// <summary>
              /// Writes N then D in field-number order, each only when its has-flag is set.
              /// </summary>
              public override void WriteTo(pb::ICodedOutputStream output) {
                int size = SerializedSize;
                string[] field_names = _frameRateTypeFieldNames;
                if (hasN) {
                  output.WriteInt32(10, field_names[1], N);
                }
                if (hasD) {
                  output.WriteInt32(11, field_names[0], D);
                }
              }
              /// <summary>
              /// N of 60000 needs a one-byte tag and a three-byte varint, 4 bytes; D of 1001 needs
              /// a one-byte tag and two bytes, 3 bytes. Both set give 7. Unset fields add nothing
              /// even though their getters return those numbers.
              /// </summary>
              public override int SerializedSize {
                get {
                  int size = memoizedSerializedSize;
                  if (size != -1) return size;
                  
                  size = 0;
                  if (hasN) {
                    size += pb::CodedOutputStream.ComputeInt32Size(10, N);
                  }
                  if (hasD) {
                    size += pb::CodedOutputStream.ComputeInt32Size(11, D);
                  }
                  memoizedSerializedSize = size;
                  return size;
                }
              }
              
              /// <summary>
              /// XORs the set fields into the type hash; unset fields do not contribute.
              /// </summary>
              public override int GetHashCode() {
                int hash = GetType().GetHashCode();
                if (hasN) hash ^= n_.GetHashCode();
                if (hasD) hash ^= d_.GetHashCode();
                return hash;
              }
              
              /// <summary>
              /// Equal when N and D have matching presence, and matching values where set.
              /// </summary>
              public override bool Equals(object obj) {
                frame_rate_type other = obj as frame_rate_type;
                if (other == null) return false;
                if (hasN != other.hasN || (hasN && !n_.Equals(other.n_))) return false;
                if (hasD != other.hasD || (hasD && !d_.Equals(other.d_))) return false;
                return true;
              }
              public override void PrintTo(global::System.IO.TextWriter writer) {
                PrintField("n", hasN, n_, writer);
                PrintField("d", hasD, d_, writer);
              }
              public static frame_rate_type ParseFrom(pb::ByteString data) {
                return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
              }
              public static frame_rate_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
              }
              public static frame_rate_type ParseFrom(byte[] data) {
                return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
              }
              public static frame_rate_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
              }
              public static frame_rate_type ParseFrom(global::System.IO.Stream input) {
                return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
              }
              public static frame_rate_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
              }
              public static frame_rate_type ParseDelimitedFrom(global::System.IO.Stream input) {
                return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
              }
              public static frame_rate_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
              }
              public static frame_rate_type ParseFrom(pb::ICodedInputStream input) {
                return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
              }
              public static frame_rate_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
              }
              private frame_rate_type MakeReadOnly() {
                return this;
              }
              
              public static Builder CreateBuilder() { return new Builder(); }
              public override Builder ToBuilder() { return CreateBuilder(this); }
              public override Builder CreateBuilderForType() { return new Builder(); }
              public static Builder CreateBuilder(frame_rate_type prototype) {
                return new Builder(prototype);
              }
              
              /// <summary>
              /// Copy-on-write builder for the frame rate. stream_settings also uses it, through
              /// CreateBuilder(prototype), to merge one frame rate into another without changing
              /// either.
              /// </summary>
              [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
              public sealed class Builder : pb::GeneratedBuilderLite<frame_rate_type, Builder> {
                private bool resultIsReadOnly;
                private frame_rate_type result;
                
                protected override Builder ThisBuilder {
                  get { return this; }
                }
                
                public Builder() {
                  result = frame_rate_type.DefaultInstance;
                  resultIsReadOnly = true;
                }
                
                internal Builder(frame_rate_type cloneFrom) {
                  result = cloneFrom;
                  resultIsReadOnly = true;
                }
                
                /// <summary>
                /// Clears the shared flag before copying, so the PrepareBuilder call inside
                /// MergeFrom does not start another copy.
                /// </summary>
                private frame_rate_type PrepareBuilder() {
                  if (resultIsReadOnly) {
                    frame_rate_type original = result;
                    result = new frame_rate_type();
                    resultIsReadOnly = false;
                    MergeFrom(original);
                  }
                  return result;
                }
                
                public override bool IsInitialized {
                  get { return result.IsInitialized; }
                }
                
                protected override frame_rate_type MessageBeingBuilt {
                  get { return PrepareBuilder(); }
                }
                
                public override Builder Clear() {
                  result = frame_rate_type.DefaultInstance;
                  resultIsReadOnly = true;
                  return this;
                }
                
                public override Builder Clone() {
                  if (resultIsReadOnly) {
                    return new Builder(result);
                  } else {
                    return new Builder().MergeFrom(result);
                  }
                }
                
                public override frame_rate_type DefaultInstanceForType {
                  get { return frame_rate_type.DefaultInstance; }
                }
                
                /// <summary>
                /// Marks result shared and returns it; stream_settings stores the returned instance
                /// by reference.
                /// </summary>
                public override frame_rate_type BuildPartial() {
                  if (resultIsReadOnly) {
                    return result;
                  }
                  resultIsReadOnly = true;
                  return result.MakeReadOnly();
                }
                
                public override Builder MergeFrom(pb::IMessageLite other) {
                  if (other is frame_rate_type) {
                    return MergeFrom((frame_rate_type) other);
                  } else {
                    base.MergeFrom(other);
                    return this;
                  }
                }
                
                /// <summary>
                /// Copies only set fields. Merging {n 30000} into {n 60000, d 1001} gives {n 30000,
                /// d 1001}.
                /// </summary>
                public override Builder MergeFrom(frame_rate_type other) {
                  if (other == frame_rate_type.DefaultInstance) return this;
                  PrepareBuilder();
                  if (other.HasN) {
                    N = other.N;
                  }
                  if (other.HasD) {
                    D = other.D;
                  }
                  return this;
                }
                
                public override Builder MergeFrom(pb::ICodedInputStream input) {
                  return MergeFrom(input, pb::ExtensionRegistry.Empty);
                }
                
                /// <summary>
                /// Tag loop as in the other messages, with "d" mapping to 88 and "n" to 80 for
                /// name-based input.
                /// </summary>
                public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                  PrepareBuilder();
                  uint tag;
                  string field_name;
                  while (input.ReadTag(out tag, out field_name)) {
                    if(tag == 0 && field_name != null) {
                      int field_ordinal = global::System.Array.BinarySearch(_frameRateTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                      if(field_ordinal >= 0)
                        tag = _frameRateTypeFieldTags[field_ordinal];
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
                      // Tag 80 is field 10; ReadInt32's result becomes the has-flag.
                      case 80: {
                        result.hasN = input.ReadInt32(ref result.n_);
                        break;
                      }
                      // Tag 88 is field 11, read the same way.
                      case 88: {
                        result.hasD = input.ReadInt32(ref result.d_);
                        break;
                      }
                    }
                  }
                  
                  
                  return this;
                }
                
                
                public bool HasN {
                  get { return result.hasN; }
                }
                public int N {
                  get { return result.N; }
                  set { SetN(value); }
                }
                /// <summary>
                /// Stores any int, including 0 and negative values, and marks N set.
                /// </summary>
                public Builder SetN(int value) {
                  PrepareBuilder();
                  result.hasN = true;
                  result.n_ = value;
                  return this;
                }
                /// <summary>
                /// Restores 60000 along with clearing the flag.
                /// </summary>
                public Builder ClearN() {
                  PrepareBuilder();
                  result.hasN = false;
                  result.n_ = 60000;
                  return this;
                }
                
                public bool HasD {
                  get { return result.hasD; }
                }
                public int D {
                  get { return result.D; }
                  set { SetD(value); }
                }
                /// <summary>
                /// Stores any int and marks D set.
                /// </summary>
                public Builder SetD(int value) {
                  PrepareBuilder();
                  result.hasD = true;
                  result.d_ = value;
                  return this;
                }
                /// <summary>
                /// Restores 1001 along with clearing the flag.
                /// </summary>
                public Builder ClearD() {
                  PrepareBuilder();
                  result.hasD = false;
                  result.d_ = 1001;
                  return this;
                }
              }
              /// <summary>
              /// Forces HardwareCodecs to initialize before frame_rate_type is used.
              /// </summary>
              static frame_rate_type() {
                object.ReferenceEquals(HardwareCodecs.Descriptor, null);
              }
            }
            
          }
          #endregion
          
          /// <summary>
          /// Same field number, tag and 1920 default as xres in the uncompressed settings.
          /// </summary>
          public const int XresFieldNumber = 100;
          private bool hasXres;
          private int xres_ = 1920;
          
          /// <summary>
          /// Same field number, tag and 1080 default as yres in the uncompressed settings.
          /// </summary>
          public const int YresFieldNumber = 110;
          private bool hasYres;
          private int yres_ = 1080;
          
          public const int FrameRateFieldNumber = 20;
          private bool hasFrameRate;
          /// <summary>
          /// Null until set. The FrameRate getter substitutes the frame_rate_type default instance,
          /// while hasFrameRate says whether a value was actually set.
          /// </summary>
          private global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type frameRate_;
          
          public const int ProgressiveFieldNumber = 25;
          private bool hasProgressive;
          /// <summary>
          /// Defaults to true, so only an explicit false changes what readers see.
          /// </summary>
          private bool progressive_ = true;
          
          public const int AspectRatioFieldNumber = 30;
          private bool hasAspectRatio;
          /// <summary>
          /// Defaults to 0 and is stored as a fixed four-byte float on the wire.
          /// </summary>
          private float aspectRatio_;
          
          public const int DecoderOutputBitDepthFieldNumber = 35;
          private bool hasDecoderOutputBitDepth;
          /// <summary>
          /// Defaults to 8, which is also what ClearDecoderOutputBitDepth restores.
          /// </summary>
          private int decoderOutputBitDepth_ = 8;
          
          public const int MatrixCoefficientsBt2020FieldNumber = 40;
          private bool hasMatrixCoefficientsBt2020;
          /// <summary>
          /// Defaults to false, the same value the clearer restores.
          /// </summary>
          private bool matrixCoefficientsBt2020_ = false;
          
          private int memoizedSerializedSize = -1;
          
          private stream_settings() { }
          
          public static stream_settings DefaultInstance {
            get { return defaultInstance; }
          }
          
          public override stream_settings DefaultInstanceForType {
            get { return DefaultInstance; }
          }
          
          protected override stream_settings ThisMessage {
            get { return this; }
          }
          
          public bool HasXres {
            get { return hasXres; }
          }
          public int Xres {
            get { return xres_; }
          }
          
          public bool HasYres {
            get { return hasYres; }
          }
          public int Yres {
            get { return yres_; }
          }
          
          public bool HasFrameRate {
            get { return hasFrameRate; }
          }
          /// <summary>
          /// Never returns null: the default instance stands in for an unset field, so callers can
          /// read N and D without checking HasFrameRate.
          /// </summary>
          public global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type FrameRate {
            get { return frameRate_ ?? global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type.DefaultInstance; }
          }
          
          public bool HasProgressive {
            get { return hasProgressive; }
          }
          public bool Progressive {
            get { return progressive_; }
          }
          
          public bool HasAspectRatio {
            get { return hasAspectRatio; }
          }
          public float AspectRatio {
            get { return aspectRatio_; }
          }
          
          public bool HasDecoderOutputBitDepth {
            get { return hasDecoderOutputBitDepth; }
          }
          public int DecoderOutputBitDepth {
            get { return decoderOutputBitDepth_; }
          }
          
          public bool HasMatrixCoefficientsBt2020 {
            get { return hasMatrixCoefficientsBt2020; }
          }
          public bool MatrixCoefficientsBt2020 {
            get { return matrixCoefficientsBt2020_; }
          }
          
          /// <summary>
          /// Always true because none of the seven fields, including the nested frame rate, is
          /// required.
          /// </summary>
          public override bool IsInitialized {
            get {
              return true;
            }
          }
          
          /// <summary>
          /// Writes in field-number order 20, 25, 30, 35, 40, 100, 110, which differs from the
          /// order SerializedSize adds them; the total is the same. WriteMessage puts the nested
          /// frame rate's length before its bytes.
          /// </summary>
          public override void WriteTo(pb::ICodedOutputStream output) {
            int size = SerializedSize;
            string[] field_names = _streamSettingsFieldNames;
            if (hasFrameRate) {
              output.WriteMessage(20, field_names[2], FrameRate);
            }
            if (hasProgressive) {
              output.WriteBool(25, field_names[4], Progressive);
            }
            if (hasAspectRatio) {
              output.WriteFloat(30, field_names[0], AspectRatio);
            }
            if (hasDecoderOutputBitDepth) {
              output.WriteInt32(35, field_names[1], DecoderOutputBitDepth);
            }
            if (hasMatrixCoefficientsBt2020) {
              output.WriteBool(40, field_names[3], MatrixCoefficientsBt2020);
            }
            if (hasXres) {
              output.WriteInt32(100, field_names[5], Xres);
            }
            if (hasYres) {
              output.WriteInt32(110, field_names[6], Yres);
            }
          }
          /// <summary>
          /// For xres 1920, yres 1080 and a frame rate with both fields set: 4 + 4 for the size
          /// fields, plus 2 for tag 162, 1 length byte and 7 content bytes for the frame rate, 18
          /// in all. A set aspect ratio always adds 2 + 4 = 6 whatever its value.
          /// </summary>
          public override int SerializedSize {
            get {
              int size = memoizedSerializedSize;
              if (size != -1) return size;
              
              size = 0;
              if (hasXres) {
                size += pb::CodedOutputStream.ComputeInt32Size(100, Xres);
              }
              if (hasYres) {
                size += pb::CodedOutputStream.ComputeInt32Size(110, Yres);
              }
              if (hasFrameRate) {
                size += pb::CodedOutputStream.ComputeMessageSize(20, FrameRate);
              }
              if (hasProgressive) {
                size += pb::CodedOutputStream.ComputeBoolSize(25, Progressive);
              }
              if (hasAspectRatio) {
                size += pb::CodedOutputStream.ComputeFloatSize(30, AspectRatio);
              }
              if (hasDecoderOutputBitDepth) {
                size += pb::CodedOutputStream.ComputeInt32Size(35, DecoderOutputBitDepth);
              }
              if (hasMatrixCoefficientsBt2020) {
                size += pb::CodedOutputStream.ComputeBoolSize(40, MatrixCoefficientsBt2020);
              }
              memoizedSerializedSize = size;
              return size;
            }
          }
          
          /// <summary>
          /// frameRate_ is only dereferenced when hasFrameRate is set. A set frame rate contributes
          /// its own field-based hash.
          /// </summary>
          public override int GetHashCode() {
            int hash = GetType().GetHashCode();
            if (hasXres) hash ^= xres_.GetHashCode();
            if (hasYres) hash ^= yres_.GetHashCode();
            if (hasFrameRate) hash ^= frameRate_.GetHashCode();
            if (hasProgressive) hash ^= progressive_.GetHashCode();
            if (hasAspectRatio) hash ^= aspectRatio_.GetHashCode();
            if (hasDecoderOutputBitDepth) hash ^= decoderOutputBitDepth_.GetHashCode();
            if (hasMatrixCoefficientsBt2020) hash ^= matrixCoefficientsBt2020_.GetHashCode();
            return hash;
          }
          
          /// <summary>
          /// The frame rate compares through frame_rate_type.Equals, field by field with presence.
          /// The aspect ratio uses float.Equals, under which NaN equals NaN.
          /// </summary>
          public override bool Equals(object obj) {
            stream_settings other = obj as stream_settings;
            if (other == null) return false;
            if (hasXres != other.hasXres || (hasXres && !xres_.Equals(other.xres_))) return false;
            if (hasYres != other.hasYres || (hasYres && !yres_.Equals(other.yres_))) return false;
            if (hasFrameRate != other.hasFrameRate || (hasFrameRate && !frameRate_.Equals(other.frameRate_))) return false;
            if (hasProgressive != other.hasProgressive || (hasProgressive && !progressive_.Equals(other.progressive_))) return false;
            if (hasAspectRatio != other.hasAspectRatio || (hasAspectRatio && !aspectRatio_.Equals(other.aspectRatio_))) return false;
            if (hasDecoderOutputBitDepth != other.hasDecoderOutputBitDepth || (hasDecoderOutputBitDepth && !decoderOutputBitDepth_.Equals(other.decoderOutputBitDepth_))) return false;
            if (hasMatrixCoefficientsBt2020 != other.hasMatrixCoefficientsBt2020 || (hasMatrixCoefficientsBt2020 && !matrixCoefficientsBt2020_.Equals(other.matrixCoefficientsBt2020_))) return false;
            return true;
          }
          /// <summary>
          /// Prints in field-number order, passing the raw frameRate_ together with its has-flag.
          /// </summary>
          public override void PrintTo(global::System.IO.TextWriter writer) {
            PrintField("frame_rate", hasFrameRate, frameRate_, writer);
            PrintField("progressive", hasProgressive, progressive_, writer);
            PrintField("aspect_ratio", hasAspectRatio, aspectRatio_, writer);
            PrintField("decoder_output_bit_depth", hasDecoderOutputBitDepth, decoderOutputBitDepth_, writer);
            PrintField("matrix_coefficients_bt2020", hasMatrixCoefficientsBt2020, matrixCoefficientsBt2020_, writer);
            PrintField("xres", hasXres, xres_, writer);
            PrintField("yres", hasYres, yres_, writer);
          }
          /// <summary>
          /// Same parse path as the other messages. Repeated frame_rate fields in the input are
          /// merged rather than replaced, as the tag loop below shows.
          /// </summary>
          public static stream_settings ParseFrom(pb::ByteString data) {
            return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
          }
          public static stream_settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
          }
          public static stream_settings ParseFrom(byte[] data) {
            return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
          }
          public static stream_settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
          }
          public static stream_settings ParseFrom(global::System.IO.Stream input) {
            return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
          }
          public static stream_settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
          }
          public static stream_settings ParseDelimitedFrom(global::System.IO.Stream input) {
            return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
          }
          public static stream_settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
          }
          public static stream_settings ParseFrom(pb::ICodedInputStream input) {
            return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
          }
          public static stream_settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
          }
          private stream_settings MakeReadOnly() {
            return this;
          }
          
          public static Builder CreateBuilder() { return new Builder(); }
          public override Builder ToBuilder() { return CreateBuilder(this); }
          public override Builder CreateBuilderForType() { return new Builder(); }
          public static Builder CreateBuilder(stream_settings prototype) {
            return new Builder(prototype);
          }
          
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed class Builder : pb::GeneratedBuilderLite<stream_settings, Builder> {
            /// <summary>
            /// Set while result may be shared. It is cleared by PrepareBuilder before any setter or
            /// MergeFrameRate writes into result.
            /// </summary>
            private bool resultIsReadOnly;
            private stream_settings result;
            
            protected override Builder ThisBuilder {
              get { return this; }
            }
            
            public Builder() {
              result = stream_settings.DefaultInstance;
              resultIsReadOnly = true;
            }
            
            internal Builder(stream_settings cloneFrom) {
              result = cloneFrom;
              resultIsReadOnly = true;
            }
            
            /// <summary>
            /// The private copy takes the nested frame rate by reference, because MergeFrameRate on
            /// an unset field stores the given instance. Later merges build a new frame_rate_type
            /// instead of editing the shared one.
            /// </summary>
            private stream_settings PrepareBuilder() {
              if (resultIsReadOnly) {
                stream_settings original = result;
                result = new stream_settings();
                resultIsReadOnly = false;
                MergeFrom(original);
              }
              return result;
            }
            
            public override bool IsInitialized {
              get { return result.IsInitialized; }
            }
            
            protected override stream_settings MessageBeingBuilt {
              get { return PrepareBuilder(); }
            }
            
            public override Builder Clear() {
              result = stream_settings.DefaultInstance;
              resultIsReadOnly = true;
              return this;
            }
            
            public override Builder Clone() {
              if (resultIsReadOnly) {
                return new Builder(result);
              } else {
                return new Builder().MergeFrom(result);
              }
            }
            
            public override stream_settings DefaultInstanceForType {
              get { return stream_settings.DefaultInstance; }
            }
            
            /// <summary>
            /// Marks result shared and returns it, so the nested frame rate and every scalar stay
            /// as returned.
            /// </summary>
            public override stream_settings BuildPartial() {
              if (resultIsReadOnly) {
                return result;
              }
              resultIsReadOnly = true;
              return result.MakeReadOnly();
            }
            
            public override Builder MergeFrom(pb::IMessageLite other) {
              if (other is stream_settings) {
                return MergeFrom((stream_settings) other);
              } else {
                base.MergeFrom(other);
                return this;
              }
            }
            
            /// <summary>
            /// Scalars overwrite. The frame rate is merged field by field through MergeFrameRate,
            /// so merging {frame_rate {d 1000}} into {frame_rate {n 24000, d 1001}} gives n 24000
            /// and d 1000.
            /// </summary>
            public override Builder MergeFrom(stream_settings other) {
              if (other == stream_settings.DefaultInstance) return this;
              PrepareBuilder();
              if (other.HasXres) {
                Xres = other.Xres;
              }
              if (other.HasYres) {
                Yres = other.Yres;
              }
              if (other.HasFrameRate) {
                MergeFrameRate(other.FrameRate);
              }
              if (other.HasProgressive) {
                Progressive = other.Progressive;
              }
              if (other.HasAspectRatio) {
                AspectRatio = other.AspectRatio;
              }
              if (other.HasDecoderOutputBitDepth) {
                DecoderOutputBitDepth = other.DecoderOutputBitDepth;
              }
              if (other.HasMatrixCoefficientsBt2020) {
                MatrixCoefficientsBt2020 = other.MatrixCoefficientsBt2020;
              }
              return this;
            }
            
            public override Builder MergeFrom(pb::ICodedInputStream input) {
              return MergeFrom(input, pb::ExtensionRegistry.Empty);
            }
            
            /// <summary>
            /// Dispatches seven known tags. Name-based input maps names such as "aspect_ratio" to
            /// 245 through the sorted table first.
            /// </summary>
            public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              PrepareBuilder();
              uint tag;
              string field_name;
              while (input.ReadTag(out tag, out field_name)) {
                if(tag == 0 && field_name != null) {
                  int field_ordinal = global::System.Array.BinarySearch(_streamSettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
                  if(field_ordinal >= 0)
                    tag = _streamSettingsFieldTags[field_ordinal];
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
                  // A frame rate read earlier is merged into: the sub-builder starts from the
                  // current FrameRate when one is set, ReadMessage reads the length-prefixed bytes
                  // into it, and the result goes through the FrameRate setter, which also sets the
                  // has-flag.
                  case 162: {
                    global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type.Builder subBuilder = global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type.CreateBuilder();
                    if (result.hasFrameRate) {
                      subBuilder.MergeFrom(FrameRate);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    FrameRate = subBuilder.BuildPartial();
                    break;
                  }
                  // Tag 200 is field 25, a bool varint.
                  case 200: {
                    result.hasProgressive = input.ReadBool(ref result.progressive_);
                    break;
                  }
                  // Tag 245 is field 30 with wire type 5, four little-endian bytes read as a
                  // float.
                  case 245: {
                    result.hasAspectRatio = input.ReadFloat(ref result.aspectRatio_);
                    break;
                  }
                  // Tag 280 is field 35, an int32 varint.
                  case 280: {
                    result.hasDecoderOutputBitDepth = input.ReadInt32(ref result.decoderOutputBitDepth_);
                    break;
                  }
                  // Tag 320 is field 40, a bool varint.
                  case 320: {
                    result.hasMatrixCoefficientsBt2020 = input.ReadBool(ref result.matrixCoefficientsBt2020_);
                    break;
                  }
                  // Tags 800 and 880 match those of the uncompressed settings, because the field
                  // numbers 100 and 110 are the same.
                  case 800: {
                    result.hasXres = input.ReadInt32(ref result.xres_);
                    break;
                  }
                  case 880: {
                    result.hasYres = input.ReadInt32(ref result.yres_);
                    break;
                  }
                }
              }
              
              
              return this;
            }
            
            
            public bool HasXres {
              get { return result.hasXres; }
            }
            public int Xres {
              get { return result.Xres; }
              set { SetXres(value); }
            }
            /// <summary>
            /// Stores any int, with no range check, and marks xres set.
            /// </summary>
            public Builder SetXres(int value) {
              PrepareBuilder();
              result.hasXres = true;
              result.xres_ = value;
              return this;
            }
            /// <summary>
            /// Restores 1920 along with clearing the flag.
            /// </summary>
            public Builder ClearXres() {
              PrepareBuilder();
              result.hasXres = false;
              result.xres_ = 1920;
              return this;
            }
            
            public bool HasYres {
              get { return result.hasYres; }
            }
            public int Yres {
              get { return result.Yres; }
              set { SetYres(value); }
            }
            public Builder SetYres(int value) {
              PrepareBuilder();
              result.hasYres = true;
              result.yres_ = value;
              return this;
            }
            /// <summary>
            /// Restores 1080 along with clearing the flag.
            /// </summary>
            public Builder ClearYres() {
              PrepareBuilder();
              result.hasYres = false;
              result.yres_ = 1080;
              return this;
            }
            
            public bool HasFrameRate {
              get { return result.hasFrameRate; }
            }
            public global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type FrameRate {
              get { return result.FrameRate; }
              set { SetFrameRate(value); }
            }
            /// <summary>
            /// After the null check, stores the given message by reference; no copy is made.
            /// </summary>
            public Builder SetFrameRate(global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              result.hasFrameRate = true;
              result.frameRate_ = value;
              return this;
            }
            /// <summary>
            /// Calls Build on the given builder and stores what it returns, after rejecting a null
            /// builder.
            /// </summary>
            public Builder SetFrameRate(global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type.Builder builderForValue) {
              pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
              PrepareBuilder();
              result.hasFrameRate = true;
              result.frameRate_ = builderForValue.Build();
              return this;
            }
            /// <summary>
            /// When a non-default frame rate is already set, a builder over it merges in value's
            /// set fields, and the result replaces the reference; otherwise value itself is stored.
            /// Either way the previous frame_rate_type instance is not written to, and hasFrameRate
            /// ends up true.
            /// </summary>
            public Builder MergeFrameRate(global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              if (result.hasFrameRate &&
                  result.frameRate_ != global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type.DefaultInstance) {
                result.frameRate_ = global::FrameWork.Data.HardwareCodecs.stream_in.Types.compressed.Types.stream_settings.Types.frame_rate_type.CreateBuilder(result.frameRate_).MergeFrom(value).BuildPartial();
              } else {
                result.frameRate_ = value;
              }
              result.hasFrameRate = true;
              return this;
            }
            /// <summary>
            /// Puts the field back to null, so the getter returns the default instance again.
            /// </summary>
            public Builder ClearFrameRate() {
              PrepareBuilder();
              result.hasFrameRate = false;
              result.frameRate_ = null;
              return this;
            }
            
            public bool HasProgressive {
              get { return result.hasProgressive; }
            }
            public bool Progressive {
              get { return result.Progressive; }
              set { SetProgressive(value); }
            }
            /// <summary>
            /// Marks progressive set even when the value equals the default true, so it will then
            /// be written and compared.
            /// </summary>
            public Builder SetProgressive(bool value) {
              PrepareBuilder();
              result.hasProgressive = true;
              result.progressive_ = value;
              return this;
            }
            /// <summary>
            /// Restores true along with clearing the flag.
            /// </summary>
            public Builder ClearProgressive() {
              PrepareBuilder();
              result.hasProgressive = false;
              result.progressive_ = true;
              return this;
            }
            
            public bool HasAspectRatio {
              get { return result.hasAspectRatio; }
            }
            public float AspectRatio {
              get { return result.AspectRatio; }
              set { SetAspectRatio(value); }
            }
            /// <summary>
            /// Stores any float, including NaN and infinities, and marks it set.
            /// </summary>
            public Builder SetAspectRatio(float value) {
              PrepareBuilder();
              result.hasAspectRatio = true;
              result.aspectRatio_ = value;
              return this;
            }
            /// <summary>
            /// Restores 0 along with clearing the flag.
            /// </summary>
            public Builder ClearAspectRatio() {
              PrepareBuilder();
              result.hasAspectRatio = false;
              result.aspectRatio_ = 0F;
              return this;
            }
            
            public bool HasDecoderOutputBitDepth {
              get { return result.hasDecoderOutputBitDepth; }
            }
            public int DecoderOutputBitDepth {
              get { return result.DecoderOutputBitDepth; }
              set { SetDecoderOutputBitDepth(value); }
            }
            /// <summary>
            /// Stores any int and marks it set; a value of 8 then costs 3 bytes on the wire.
            /// </summary>
            public Builder SetDecoderOutputBitDepth(int value) {
              PrepareBuilder();
              result.hasDecoderOutputBitDepth = true;
              result.decoderOutputBitDepth_ = value;
              return this;
            }
            /// <summary>
            /// Restores 8 along with clearing the flag.
            /// </summary>
            public Builder ClearDecoderOutputBitDepth() {
              PrepareBuilder();
              result.hasDecoderOutputBitDepth = false;
              result.decoderOutputBitDepth_ = 8;
              return this;
            }
            
            public bool HasMatrixCoefficientsBt2020 {
              get { return result.hasMatrixCoefficientsBt2020; }
            }
            public bool MatrixCoefficientsBt2020 {
              get { return result.MatrixCoefficientsBt2020; }
              set { SetMatrixCoefficientsBt2020(value); }
            }
            public Builder SetMatrixCoefficientsBt2020(bool value) {
              PrepareBuilder();
              result.hasMatrixCoefficientsBt2020 = true;
              result.matrixCoefficientsBt2020_ = value;
              return this;
            }
            /// <summary>
            /// Restores false along with clearing the flag.
            /// </summary>
            public Builder ClearMatrixCoefficientsBt2020() {
              PrepareBuilder();
              result.hasMatrixCoefficientsBt2020 = false;
              result.matrixCoefficientsBt2020_ = false;
              return this;
            }
          }
          /// <summary>
          /// Forces HardwareCodecs to initialize before stream_settings is used.
          /// </summary>
          static stream_settings() {
            object.ReferenceEquals(HardwareCodecs.Descriptor, null);
          }
        }
        
      }
      #endregion
      
    }
    
  }
  }
  
  /// <summary>
  /// Descriptor holder for the hardware codec messages; the lite runtime has no descriptors, so it
  /// stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class HardwareCodecs {
    /// <summary>
    /// Read by the static constructor of each message type. It is never assigned, so reading it
    /// only triggers this class's initialization.
    /// </summary>
    internal static readonly object Descriptor;
  }
}

#endregion Designer generated code
