/*
 * Defines Protocol Buffers lite messages for a muxer. The outer muxer message has no fields. A
 * nested settings message carries an optional container format enum (field 100) and an optional
 * metadata string (field 110). A message is never changed through its own public members; changes
 * go through its nested Builder, which shares an existing instance until the first write and then
 * copies it in PrepareBuilder. Parsing runs from the static ParseFrom overloads into a new
 * Builder's MergeFrom, which stores recognised fields straight into the builder's result, and
 * BuildParsed returns that result; serialization writes only fields whose has-flag is set.
 */
#pragma warning disable 1591, 0612
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  #region Messages
  /// <summary>
  /// Message with no declared fields: it serializes to zero bytes, every muxer equals every other,
  /// and its hash depends only on the type.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class muxer : pb::GeneratedMessageLite<muxer, muxer.Builder> {
    /// <summary>
    /// Shared empty instance that new builders start from. MakeReadOnly returns the same object, so
    /// nothing is frozen here; a builder's resultIsReadOnly flag is what keeps a shared or built
    /// message from being written.
    /// </summary>
    private static readonly muxer defaultInstance = new muxer().MakeReadOnly();
    /// <summary>
    /// Parallel arrays for name-keyed input: a name found here by binary search maps to the tag at
    /// the same index. Both are empty, so MergeFrom sends every named field to ParseUnknownField.
    /// </summary>
    private static readonly string[] _muxerFieldNames = new string[] { };
    private static readonly uint[] _muxerFieldTags = new uint[] { };

    /// <summary>
    /// -1 means the size has not been computed yet; SerializedSize stores the real count on first
    /// read.
    /// </summary>
    private int memoizedSerializedSize = -1;
    private muxer() {
    }
    
    public static muxer DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override muxer DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override muxer ThisMessage {
      get { return this; }
    }
    
    /// <summary>
    /// Always true because no field is required, so building never fails for missing fields.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    #region MessageLite methods
    /// <summary>
    /// Nothing is written because there are no fields; reading SerializedSize still fills the size
    /// cache.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _muxerFieldNames;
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
    
    /// <summary>
    /// Only the runtime type contributes, so all muxer instances hash alike, which matches Equals
    /// below.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Any non-null muxer equals any other because there is nothing to compare; null or another
    /// type gives false.
    /// </summary>
    public override bool Equals(object obj) {
      muxer other = obj as muxer;
      if (other == null) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
    }
    #endregion
    
    #region Static methods
    /// <summary>
    /// Each overload parses through a new Builder and BuildParsed; the ExtensionRegistry variants
    /// pass the registry on to MergeFrom's unknown-field handling.
    /// </summary>
    public static muxer ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static muxer ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static muxer ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static muxer ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static muxer ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static muxer ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// The delimited variants read a length prefix first, so several messages can be read one after
    /// another from the same stream.
    /// </summary>
    public static muxer ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static muxer ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static muxer ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static muxer ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private muxer MakeReadOnly() {
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    /// <summary>
    /// ToBuilder shares this message until the first change; CreateBuilderForType starts from the
    /// empty default instead.
    /// </summary>
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(muxer prototype) {
      return new Builder(prototype);
    }
    #endregion
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<muxer, Builder> {
      /// <summary>
      /// True while result may be shared (the default instance, a prototype or a message already
      /// handed out by BuildPartial), meaning it must be copied before any write.
      /// </summary>
      private bool resultIsReadOnly;
      private muxer result;
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(muxer cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Copy-on-write step: swaps in a new message and merges the old contents into it. The flag
      /// must be cleared before MergeFrom, because MergeFrom calls PrepareBuilder again and would
      /// otherwise keep making new copies without end.
      /// </summary>
      private muxer PrepareBuilder() {
        if (resultIsReadOnly) {
          muxer original = result;
          result = new muxer();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      /// <summary>
      /// Reading this forces the copy, so the caller gets a writable message owned by this builder
      /// alone.
      /// </summary>
      protected override muxer MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Drops the current message without copying by pointing back at the shared default instance.
      /// </summary>
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A read-only result can be shared with the clone; a writable one is merged into a new
      /// builder so the two builders never write to the same object.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override muxer DefaultInstanceForType {
        get { return muxer.DefaultInstance; }
      }
      
      /// <summary>
      /// Hands out result and marks it read-only, so a later change on this builder copies first
      /// instead of altering the returned message.
      /// </summary>
      public override muxer BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      /// <summary>
      /// Another muxer takes the typed merge; any other message type goes to the base class
      /// handling.
      /// </summary>
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is muxer) {
          return MergeFrom((muxer) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(muxer other) {
        // Merging the default instance returns early without a copy; otherwise only the copy
        // happens, as there are no fields to bring over.
        if (other == muxer.DefaultInstance) return this;
        PrepareBuilder();
        return this;
      }

      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Reads tags until ReadTag returns false. A tag of 0 with a field name is looked up by name;
      /// since no names are listed, it goes to ParseUnknownField. A plain 0 tag is invalid, an
      /// end-group tag ends this nested message, and any other tag is passed to ParseUnknownField.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_muxerFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _muxerFieldTags[field_ordinal];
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
    /// Reading the descriptor forces the HardwareCodecs descriptor class to initialise before any
    /// muxer is used.
    /// </summary>
    static muxer() {
      object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
    }
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class Types {
      /// <summary>
      /// Container settings. Each field has its own has-flag, so a field set explicitly to its
      /// default value is still written, while an unset field is left out.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
        private static readonly settings defaultInstance = new settings().MakeReadOnly();
        /// <summary>
        /// Names must stay in ordinal order for the BinarySearch in MergeFrom, and each tag lines
        /// up with its name by index: 800 is field 100 shifted left three bits with wire type 0
        /// (varint enum), and 882 is field 110 shifted with wire type 2 (length-delimited string).
        /// </summary>
        private static readonly string[] _settingsFieldNames = new string[] { "format", "metadata" };
        private static readonly uint[] _settingsFieldTags = new uint[] { 800, 882 };
        
        public const int FormatFieldNumber = 100;
        private bool hasFormat;
        /// <summary>
        /// mp4 is the default here, in ClearFormat, and in what Format returns while hasFormat is
        /// false.
        /// </summary>
        private global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format format_ = global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_mp4;
        public const int MetadataFieldNumber = 110;
        private bool hasMetadata;
        private string metadata_ = "";
        private int memoizedSerializedSize = -1;
        private settings() {
        }
        
        public static settings DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override settings DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override settings ThisMessage {
          get { return this; }
        }
        
        public bool HasFormat {
          get { return hasFormat; }
        }
        public global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format Format {
          get { return format_; }
        }
        
        public bool HasMetadata {
          get { return hasMetadata; }
        }
        public string Metadata {
          get { return metadata_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        #region MessageLite methods
        /// <summary>
        /// Writes fields in field-number order and only when set; the enum goes out as its int
        /// value.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _settingsFieldNames;
          if (hasFormat) {
            output.WriteEnum(100, field_names[0], (int) Format, Format);
          }
          if (hasMetadata) {
            output.WriteString(110, field_names[1], Metadata);
          }
        }
        
        /// <summary>
        /// Sums only the set fields. For example, format set to mp4 alone costs two bytes for tag
        /// 800 as a varint plus one byte for the value 10, giving 3; metadata "abc" alone costs two
        /// tag bytes, one length byte and three data bytes, giving 6.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasFormat) {
              size += pb::CodedOutputStream.ComputeEnumSize(100, (int) Format);
            }
            if (hasMetadata) {
              size += pb::CodedOutputStream.ComputeStringSize(110, Metadata);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// XORs each set field's hash onto the type's hash, so unset fields have no effect and
        /// equal messages hash alike.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasFormat) hash ^= format_.GetHashCode();
          if (hasMetadata) hash ^= metadata_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Equal when each field is either unset in both or set in both with equal values; a field
        /// set to its default does not equal the same field left unset.
        /// </summary>
        public override bool Equals(object obj) {
          settings other = obj as settings;
          if (other == null) return false;
          if (hasFormat != other.hasFormat || (hasFormat && !format_.Equals(other.format_))) return false;
          if (hasMetadata != other.hasMetadata || (hasMetadata && !metadata_.Equals(other.metadata_))) return false;
          return true;
        }

        /// <summary>
        /// PrintField is passed each has-flag along with the value.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("format", hasFormat, format_, writer);
          PrintField("metadata", hasMetadata, metadata_, writer);
        }
        #endregion
        
        #region Static methods
        public static settings ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static settings ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static settings ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static settings ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static settings ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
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
        #endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : pb::GeneratedBuilderLite<settings, Builder> {
          /// <summary>
          /// Same copy-on-write scheme as the outer Builder: true while result may be shared and
          /// must be copied before a write.
          /// </summary>
          private bool resultIsReadOnly;
          private settings result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(settings cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// The flag is cleared before MergeFrom for the same reason as in the outer Builder:
          /// MergeFrom calls PrepareBuilder and the setters call it again.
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
            result = DefaultInstance;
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
            get { return global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.DefaultInstance; }
          }
          
          /// <summary>
          /// After this the returned message is shared, so the next setter on this builder copies
          /// it first.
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
          /// Copies only the fields set in other, so fields unset there keep this builder's values.
          /// The writes go through the setters, which repeat the PrepareBuilder check.
          /// </summary>
          public override Builder MergeFrom(settings other) {
            if (other == global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasFormat) {
              Format = other.Format;
            }
            if (other.HasMetadata) {
              Metadata = other.Metadata;
            }
            return this;
          }

          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Same loop as the outer message with two known fields; each matching case overwrites
          /// the stored value, so when a field appears twice the last one wins.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              // A name found in the sorted names array is replaced by its tag, so named and
              // numbered input share the cases below; an unknown name goes to ParseUnknownField.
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
                // hasFormat is set only when ReadEnum returns true; otherwise the flag keeps its
                // prior state.
                case 800: {
                  object unknown;
                  if(input.ReadEnum(ref result.format_, out unknown)) {
                    result.hasFormat = true;
                  } else if(unknown is int) {
                  }
                  
                  break;
                }
                // The has-flag takes ReadString's result directly, so it reflects whether a value
                // was read.
                case 882: {
                  result.hasMetadata = input.ReadString(ref result.metadata_);
                  break;
                }
              }
            }
            
            
            return this;
          }
          
          
          public bool HasFormat {
            get { return result.hasFormat; }
          }
          public global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format Format {
            get { return result.Format; }
            set { SetFormat(value); }
          }
          /// <summary>
          /// Writes into result after the copy-on-write step; the value is not checked against the
          /// four named members.
          /// </summary>
          public Builder SetFormat(global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format value) {
            PrepareBuilder();
            result.hasFormat = true;
            result.format_ = value;
            return this;
          }
          /// <summary>
          /// Resets to mp4, the value a new message has, and clears the flag so the field is no
          /// longer written.
          /// </summary>
          public Builder ClearFormat() {
            PrepareBuilder();
            result.hasFormat = false;
            result.format_ = global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Types.e_container_format.container_format_mp4;
            return this;
          }
          
          public bool HasMetadata {
            get { return result.hasMetadata; }
          }
          public string Metadata {
            get { return result.Metadata; }
            set { SetMetadata(value); }
          }
          /// <summary>
          /// Null is rejected before any copy is made, so a failed call leaves the builder
          /// unchanged; an empty string is accepted and, with hasMetadata true, is still written.
          /// </summary>
          public Builder SetMetadata(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasMetadata = true;
            result.metadata_ = value;
            return this;
          }
          /// <summary>
          /// Clearing restores the empty string and the unset flag, matching a new message.
          /// </summary>
          public Builder ClearMetadata() {
            PrepareBuilder();
            result.hasMetadata = false;
            result.metadata_ = "";
            return this;
          }
        }
        /// <summary>
        /// Reading the descriptor here forces the HardwareCodecs descriptor class to initialise
        /// before settings is used, as in the outer message.
        /// </summary>
        static settings() {
          object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static class Types {
        /// <summary>
        /// Numbered from 10; container_format_mp4 is the field default used by the initializer and
        /// by ClearFormat.
        /// </summary>
        public enum e_container_format {
          container_format_mp4 = 10,
          container_format_flv = 11,
          container_format_mkv = 12,
          container_format_mpegts = 13,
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
