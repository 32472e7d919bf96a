/*
 * Protocol Buffers lite message types nested under switcher: status_type holds one optional codec
 * status enum for an encoder's stream settings, ntrecord has no fields at all, and ntrecord's
 * settings holds a repeated list of outputs. Each message keeps a shared empty DefaultInstance,
 * and its Builder starts out pointing at a read-only instance (the default or a prototype). The
 * Builder copies that instance into a private one on the first change and hands it back from
 * BuildPartial. The static ParseFrom and ParseDelimitedFrom helpers create a fresh builder, merge
 * the input into it and finish with BuildParsed. The stream_type builder's MergeStatus and
 * ClearStatus edit the status_type held inside a stream_type.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  #region Messages
  public sealed partial class switcher : pb::GeneratedMessageLite<switcher, switcher.Builder> {
    #region Nested types
    public static partial class Types {
      public sealed partial class encoder : pb::GeneratedMessageLite<encoder, encoder.Builder> {
        #region Nested types
        public static partial class Types {
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            #region Nested types
            public static partial class Types {
              public sealed partial class stream_type : pb::GeneratedMessageLite<stream_type, stream_type.Builder> {
                public sealed partial class Builder : pb::GeneratedBuilderLite<stream_type, Builder> {

                  /// <summary>
                  /// When a non-default status is already stored, MergeStatus merges value into it
                  /// rather than replacing it: it copies the stored status into a status_type
                  /// builder, lays value's set fields over it and stores the BuildPartial result.
                  /// For example, a stored codec_status_open merged with a value that has no codec
                  /// status stays open, and merged with codec_status_error it becomes error. A null
                  /// value throws before PrepareBuilder runs.
                  /// </summary>
                  public Builder MergeStatus(global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    // This compares by reference against the shared default. When nothing is
                    // stored yet, or the stored status is the default, value itself is stored by
                    // the else branch.
                    if (result.hasStatus && result.status_ != global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.DefaultInstance) {
                      result.status_ = global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.CreateBuilder(result.status_).MergeFrom(value).BuildPartial();
                    } else {
                      result.status_ = value;
                    }
                    // The presence flag is set on both branches, so a merged default value still
                    // counts as present.
                    result.hasStatus = true;
                    return this;
                  }
                  /// <summary>
                  /// Clears the flag and the reference together, so the two never disagree.
                  /// </summary>
                  public Builder ClearStatus() {
                    PrepareBuilder();
                    result.hasStatus = false;
                    result.status_ = null;
                    return this;
                  }
                }
                #region Nested types
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public static partial class Types {
                  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                  public sealed partial class status_type : pb::GeneratedMessageLite<status_type, status_type.Builder> {
                    /// <summary>
                    /// This is the one shared empty instance. Builders start from it, and MergeFrom
                    /// treats a reference to it as having nothing to merge.
                    /// </summary>
                    private static readonly status_type defaultInstance = new status_type().MakeReadOnly();
                    /// <summary>
                    /// The names and tags arrays run in parallel: the name at position i pairs with
                    /// the tag at position i.
                    /// </summary>
                    private static readonly string[] _statusTypeFieldNames = new string[] { "codec_status" };
                    /// <summary>
                    /// 280 is field number 35 shifted left three bits with wire type 0 (varint),
                    /// which is the encoded key of codec_status.
                    /// </summary>
                    private static readonly uint[] _statusTypeFieldTags = new uint[] { 280 };

                    public const int CodecStatusFieldNumber = 35;
                    private bool hasCodecStatus;
                    /// <summary>
                    /// When the field is unset, CodecStatus reads codec_status_closed. Only
                    /// HasCodecStatus tells an unset field from an explicitly closed one.
                    /// </summary>
                    private global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Types.e_codec_status codecStatus_ = global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Types.e_codec_status.codec_status_closed;
                    /// <summary>
                    /// -1 means the size has not been computed yet; any real size is 0 or more.
                    /// </summary>
                    private int memoizedSerializedSize = -1;

                    private status_type() { }

                    public static status_type DefaultInstance {
                      get { return defaultInstance; }
                    }

                    public override status_type DefaultInstanceForType {
                      get { return DefaultInstance; }
                    }

                    protected override status_type ThisMessage {
                      get { return this; }
                    }

                    public bool HasCodecStatus {
                      get { return hasCodecStatus; }
                    }
                    public global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Types.e_codec_status CodecStatus {
                      get { return codecStatus_; }
                    }

                    public override bool IsInitialized {
                      get {
                        return true;
                      }
                    }

                    public override void WriteTo(pb::ICodedOutputStream output) {
                      // Reading SerializedSize here fills memoizedSerializedSize before anything
                      // is written.
                      int size = SerializedSize;
                      string[] field_names = _statusTypeFieldNames;
                      if (hasCodecStatus) {
                        // Writes field 35 only when present, passing the enum both as its int
                        // value and as itself, together with the field's name.
                        output.WriteEnum(35, field_names[0], (int) CodecStatus, CodecStatus);
                      }
                    }

                    public override int SerializedSize {
                      get {
                        int size = memoizedSerializedSize;
                        // Every call after the first returns the cached value.
                        if (size != -1) return size;
      
                        size = 0;
                        if (hasCodecStatus) {
                          // Worked size: the key 280 needs two varint bytes, and each of 100, 110
                          // and 120 fits in one byte, so a set field with any listed value costs 3
                          // bytes and an unset field costs 0.
                          size += pb::CodedOutputStream.ComputeEnumSize(35, (int) CodecStatus);
                        }
                        memoizedSerializedSize = size;
                        return size;
                      }
                    }

                    public override int GetHashCode() {
                      // The hash starts from the runtime type, so an unset status_type hashes to
                      // the type's hash alone.
                      int hash = GetType().GetHashCode();
                      if (hasCodecStatus) hash ^= codecStatus_.GetHashCode();
                      return hash;
                    }

                    public override bool Equals(object obj) {
                      status_type other = obj as status_type;
                      if (other == null) return false;
                      // Presence is compared before the value. An unset instance and one
                      // explicitly set to closed are unequal, even though both read
                      // codec_status_closed.
                      if (hasCodecStatus != other.hasCodecStatus || (hasCodecStatus && !codecStatus_.Equals(other.codecStatus_))) return false;
                      return true;
                    }

                    public override void PrintTo(global::System.IO.TextWriter writer) {
                      // The presence flag is passed along so that PrintField can tell whether the
                      // field is set.
                      PrintField("codec_status", hasCodecStatus, codecStatus_, writer);
                    }

                    /// <summary>
                    /// Every ParseFrom overload follows the same path: new builder, MergeFrom on
                    /// the input, then BuildParsed. The registry overloads pass the extension
                    /// registry through unchanged.
                    /// </summary>
                    public static status_type ParseFrom(pb::ByteString data) {
                      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
                    }
                    public static status_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
                    }
                    public static status_type ParseFrom(byte[] data) {
                      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
                    }
                    public static status_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
                    }
                    public static status_type ParseFrom(global::System.IO.Stream input) {
                      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
                    }
                    public static status_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
                    }
                    /// <summary>
                    /// The delimited variants first read a varint length prefix and then parse
                    /// exactly that many bytes, so several messages can follow one another in a
                    /// single stream.
                    /// </summary>
                    public static status_type ParseDelimitedFrom(global::System.IO.Stream input) {
                      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
                    }
                    public static status_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
                    }
                    public static status_type ParseFrom(pb::ICodedInputStream input) {
                      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
                    }
                    public static status_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
                    }
                    /// <summary>
                    /// Returns the same instance unchanged. Read-only behaviour comes from the
                    /// builder's resultIsReadOnly flag, not from anything done here.
                    /// </summary>
                    private status_type MakeReadOnly() {
                      return this;
                    }

                    public static Builder CreateBuilder() { return new Builder(); }
                    /// <summary>
                    /// ToBuilder hands this instance to a builder as read-only, so nothing is
                    /// copied until the first change.
                    /// </summary>
                    public override Builder ToBuilder() { return CreateBuilder(this); }
                    public override Builder CreateBuilderForType() { return new Builder(); }
                    public static Builder CreateBuilder(status_type prototype) {
                      return new Builder(prototype);
                    }

                    static status_type() {
                      // Reading HardwareCodecs.Descriptor makes that type's static initialization
                      // run before status_type is first used. The comparison result itself is
                      // discarded.
                      object.ReferenceEquals(HardwareCodecs.Descriptor, null);
                    }

                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                    public sealed partial class Builder : pb::GeneratedBuilderLite<status_type, Builder> {
                      /// <summary>
                      /// When this flag is true, result may be shared with other builders or
                      /// callers and must not be mutated in place.
                      /// </summary>
                      private bool resultIsReadOnly;
                      private status_type result;

                      protected override Builder ThisBuilder {
                        get { return this; }
                      }

                      public Builder() {
                        // A new builder shares the default instance until something is set.
                        result = status_type.DefaultInstance;
                        resultIsReadOnly = true;
                      }
                      internal Builder(status_type cloneFrom) {
                        // Shares the prototype, so building without changes returns that same
                        // object.
                        result = cloneFrom;
                        resultIsReadOnly = true;
                      }

                      /// <summary>
                      /// Copy-on-write: on the first mutation, the shared instance is swapped for a
                      /// fresh status_type and the old values are merged in. The flag is cleared
                      /// before MergeFrom, so the PrepareBuilder call inside MergeFrom returns at
                      /// once instead of recursing. When the original is DefaultInstance, MergeFrom
                      /// returns early and the fresh instance stays empty.
                      /// </summary>
                      private status_type PrepareBuilder() {
                        if (resultIsReadOnly) {
                          status_type original = result;
                          result = new status_type();
                          resultIsReadOnly = false;
                          MergeFrom(original);
                        }
                        return result;
                      }

                      public override bool IsInitialized {
                        get { return result.IsInitialized; }
                      }

                      protected override status_type MessageBeingBuilt {
                        // Asking for the message under construction forces the private copy first.
                        get { return PrepareBuilder(); }
                      }

                      /// <summary>
                      /// Reset points back at the shared default without allocating; the next
                      /// setter makes a new copy.
                      /// </summary>
                      public override Builder Clear() {
                        result = status_type.DefaultInstance;
                        resultIsReadOnly = true;
                        return this;
                      }

                      /// <summary>
                      /// A read-only result can be shared by the clone. A private result is merged
                      /// into a new builder so that the two builders never share a mutable
                      /// instance.
                      /// </summary>
                      public override Builder Clone() {
                        if (resultIsReadOnly) {
                          return new Builder(result);
                        } else {
                          return new Builder().MergeFrom(result);
                        }
                      }

                      public override status_type DefaultInstanceForType {
                        get { return status_type.DefaultInstance; }
                      }

                      /// <summary>
                      /// Marking result read-only here means a later setter on this builder copies
                      /// first, so the message already returned does not change. Calling
                      /// BuildPartial twice with no change in between returns the same instance.
                      /// </summary>
                      public override status_type BuildPartial() {
                        if (resultIsReadOnly) {
                          return result;
                        }
                        resultIsReadOnly = true;
                        return result.MakeReadOnly();
                      }

                      /// <summary>
                      /// Only a status_type goes to the typed merge; any other message type is
                      /// handed to the base builder.
                      /// </summary>
                      public override Builder MergeFrom(pb::IMessageLite other) {
                        if (other is status_type) {
                          return MergeFrom((status_type) other);
                        } else {
                          base.MergeFrom(other);
                          return this;
                        }
                      }

                      public override Builder MergeFrom(status_type other) {
                        // Merging the shared default is a no-op and skips the copy that
                        // PrepareBuilder would make.
                        if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.DefaultInstance) return this;
                        PrepareBuilder();
                        // Only fields set in other are copied, so merging an unset status never
                        // clears a value already held.
                        if (other.HasCodecStatus) {
                          CodecStatus = other.CodecStatus;
                        }
                        return this;
                      }

                      public override Builder MergeFrom(pb::ICodedInputStream input) {
                        // The binary reader with no registry uses the empty registry, so extension
                        // fields are not resolved.
                        return MergeFrom(input, pb::ExtensionRegistry.Empty);
                      }

                      public bool HasCodecStatus {
                        // Reads the flag from result without forcing a copy.
                        get { return result.hasCodecStatus; }
                      }
                      public global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Types.e_codec_status CodecStatus {
                        get { return result.CodecStatus; }
                        // Assigning the property goes through SetCodecStatus, which forces the
                        // private copy and marks the field present.
                        set { SetCodecStatus(value); }
                      }
                      public Builder SetCodecStatus(global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Types.e_codec_status value) {
                        PrepareBuilder();
                        result.hasCodecStatus = true;
                        result.codecStatus_ = value;
                        return this;
                      }
                      public Builder ClearCodecStatus() {
                        PrepareBuilder();
                        result.hasCodecStatus = false;
                        // Clearing restores the closed default and drops the flag, matching a
                        // freshly built instance.
                        result.codecStatus_ = global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Types.e_codec_status.codec_status_closed;
                        return this;
                      }
                    }
                    #region Nested types
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                    public static class Types {
                      /// <summary>
                      /// These numbers are written as varint ints on the wire, so each listed value
                      /// takes one byte. codec_status_closed is the value used when the field is
                      /// unset.
                      /// </summary>
                      public enum e_codec_status {
                        codec_status_closed = 100,
                        codec_status_open = 110,
                        codec_status_error = 120,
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
        }
        #endregion
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class ntrecord : pb::GeneratedMessageLite<ntrecord, ntrecord.Builder> {
        /// <summary>
        /// ntrecord declares no fields, so its names and tags arrays are empty.
        /// </summary>
        private static readonly ntrecord defaultInstance = new ntrecord().MakeReadOnly();
        private static readonly string[] _ntrecordFieldNames = new string[] { };
        private static readonly uint[] _ntrecordFieldTags = new uint[] { };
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

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          // No fields means nothing is written: every ntrecord serializes to zero bytes.
          int size = SerializedSize;
          string[] field_names = _ntrecordFieldNames;
        }

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            // With no fields, the computed and cached size is always 0.
            size = 0;
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          // The hash is the type's hash alone, which agrees with Equals returning true for any two
          // ntrecord instances.
          int hash = GetType().GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          ntrecord other = obj as ntrecord;
          // Any non-null ntrecord equals any other, since there is no field that could differ.
          if (other == null) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
        }

        /// <summary>
        /// Same pattern as status_type: fresh builder, merge, BuildParsed. Every field found in the
        /// input goes to unknown-field handling.
        /// </summary>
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
        /// As with status_type, read-only behaviour comes from the builder flag.
        /// </summary>
        private ntrecord MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(ntrecord prototype) {
          return new Builder(prototype);
        }

        static ntrecord() {
          // Forces HardwareCodecs' static initialization before ntrecord is first used.
          object.ReferenceEquals(HardwareCodecs.Descriptor, null);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : pb::GeneratedBuilderLite<ntrecord, Builder> {
          private bool resultIsReadOnly;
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
          /// Same copy-on-write step as status_type's builder. Clearing the flag before MergeFrom
          /// keeps the nested PrepareBuilder call from recursing.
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

          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }

          public override ntrecord DefaultInstanceForType {
            get { return ntrecord.DefaultInstance; }
          }

          /// <summary>
          /// Once marked read-only, the returned message is not mutated by later builder calls,
          /// because they copy first.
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

          public override Builder MergeFrom(ntrecord other) {
            // There are no fields to copy, so merging a non-default ntrecord only forces the
            // private copy.
            if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.DefaultInstance) return this;
            PrepareBuilder();
            return this;
          }

          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }

          /// <summary>
          /// Reads tags until ReadTag returns false, which marks the end of the input.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              // Tag 0 with a field name comes from name-based input. The names array is empty, so
              // BinarySearch returns a negative value for every name, and each named field goes to
              // ParseUnknownField.
              if (tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_ntrecordFieldNames, field_name, global::System.StringComparer.Ordinal);
                if (field_ordinal >= 0) {
                  tag = _ntrecordFieldTags[field_ordinal];
                } else {
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  continue;
                }
              }
              switch (tag) {
                case 0: {
                  // A tag of 0 without a name is not a valid field key, so parsing stops with an
                  // exception.
                  throw pb::InvalidProtocolBufferException.InvalidTag();
                }
                default: {
                  // An end-group tag means this message was nested in a group. Returning here
                  // hands the rest of the input back to the enclosing parser.
                  if (pb::WireFormat.IsEndGroupTag(tag)) {
                    return this;
                  }
                  // Since ntrecord has no fields, every other tag is passed to ParseUnknownField.
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  break;
                }
              }
            }
            return this;
          }
        }
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            /// <summary>
            /// ntrecord's settings message has one repeated field, outputs.
            /// </summary>
            private static readonly settings defaultInstance = new settings().MakeReadOnly();
            private static readonly string[] _settingsFieldNames = new string[] { "outputs" };
            /// <summary>
            /// 82 is field number 10 shifted left three bits with wire type 2 (length-delimited),
            /// which is the encoding used for each embedded output_type message.
            /// </summary>
            private static readonly uint[] _settingsFieldTags = new uint[] { 82 };

            public const int OutputsFieldNumber = 10;
            /// <summary>
            /// Each instance gets its own list, created together with the instance.
            /// </summary>
            private pbc::PopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type> outputs_ = new pbc::PopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type>();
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

            public scg::IList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type> OutputsList {
              // Returns the stored list object itself as an IList, not a copy.
              get { return outputs_; }
            }
            public int OutputsCount {
              get { return outputs_.Count; }
            }
            /// <summary>
            /// index must be between 0 and OutputsCount - 1.
            /// </summary>
            public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type GetOutputs(int index) {
              return outputs_[index];
            }

            public override bool IsInitialized {
              get {
                // Reports initialized whatever the outputs list holds; the entries are not
                // checked.
                return true;
              }
            }
          }
        }
        #endregion
      }
    }
    #endregion
  }
  #endregion
}
