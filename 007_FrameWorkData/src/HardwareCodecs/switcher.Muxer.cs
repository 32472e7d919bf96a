/*
 * Defines a builder for the nested muxer_type message and the status_type message it contains,
 * using the lite protocol-buffers runtime. The builder shares an immutable message until the first
 * change, then copies it and edits the copy. It fills the copy from setters, from another message,
 * or by reading a coded stream tag by tag. status_type holds four optional fields, each paired
 * with a has-flag. Those flags decide what is written, counted in the size, hashed, compared and
 * printed, and its static ParseFrom overloads run bytes through a fresh builder.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  public sealed partial class switcher : pb::GeneratedMessageLite<switcher, switcher.Builder> {
    public static partial class Types {
    public sealed partial class ntrecord : pb::GeneratedMessageLite<ntrecord, ntrecord.Builder> {
      public static partial class Types {
      public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
        public static partial class Types {
        public sealed partial class output_type : pb::GeneratedMessageLite<output_type, output_type.Builder> {
          public static partial class Types {
          public sealed partial class muxer_type : pb::GeneratedMessageLite<muxer_type, muxer_type.Builder> {
            /// <summary>
            /// Mutable builder for muxer_type: set, merge or clear fields, then call BuildPartial
            /// (or the base Build) to get the message; the same builder can keep being used
            /// afterwards.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed class Builder : pb::GeneratedBuilderLite<muxer_type, Builder> {
              /// <summary>
              /// True while result may be shared with a caller or be the default instance, so the
              /// next change must copy it first.
              /// </summary>
              private bool resultIsReadOnly;
              /// <summary>
              /// The message being assembled; it is handed out as the built message, which is why
              /// writes go through PrepareBuilder.
              /// </summary>
              private muxer_type result;
              
              protected override Builder ThisBuilder {
                get { return this; }
              }
              /// <summary>
              /// Starts from the shared default instance without copying; nothing is allocated
              /// until the first change.
              /// </summary>
              public Builder() {
                result = muxer_type.DefaultInstance;
                resultIsReadOnly = true;
              }
              /// <summary>
              /// Used by ToBuilder-style calls: the prototype is shared read-only and only copied
              /// if the builder is changed.
              /// </summary>
              internal Builder(muxer_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              /// <summary>
              /// Copy-on-write gate that every mutator calls before touching result. When result is
              /// shared, it makes a fresh empty message and merges the old fields into it.
              /// resultIsReadOnly is cleared before MergeFrom, so the nested PrepareBuilder call
              /// inside MergeFrom does not copy a second time.
              /// </summary>
              private muxer_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  muxer_type original = result;
                  result = new muxer_type();
                  resultIsReadOnly = false;
                  // The copy is made through MergeFrom, so message fields are carried over by the
                  // MergeMuxerSettings and MergeStatus paths.
                  MergeFrom(original);
                }
                return result;
              }
              /// <summary>
              /// Reads the current result directly, without copying, since checking does not change
              /// anything.
              /// </summary>
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              protected override muxer_type MessageBeingBuilt {
                get { return PrepareBuilder(); }
              }
              
              /// <summary>
              /// Drops all fields by pointing back at the shared default instance, which costs no
              /// copy; the next write copies it.
              /// </summary>
              public override Builder Clear() {
                result = muxer_type.DefaultInstance;
                resultIsReadOnly = true;
                return this;
              }
              
              /// <summary>
              /// A shared result can be shared again by the clone. A private, still-mutable result
              /// must be copied into the new builder so the two builders don't edit one object.
              /// </summary>
              public override Builder Clone() {
                if (resultIsReadOnly) {
                  return new Builder(result);
                } else {
                  return new Builder().MergeFrom(result);
                }
              }
              
              public override muxer_type DefaultInstanceForType {
                get { return global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.DefaultInstance; }
              }
              
              /// <summary>
              /// Marks result as shared and returns it. Any later setter on this builder then
              /// copies first, so the returned message is not changed behind the caller's back.
              /// Calling it twice without changes in between returns the same object.
              /// </summary>
              public override muxer_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              /// <summary>
              /// Messages of another type go to the base-class merge; muxer_type takes the
              /// field-by-field overload below.
              /// </summary>
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is muxer_type) {
                  return MergeFrom((muxer_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              public override Builder MergeFrom(muxer_type other) {
                // Merging the shared default adds nothing, so it returns before PrepareBuilder and
                // avoids a needless copy.
                if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.DefaultInstance) return this;
                PrepareBuilder();
                // Message fields are merged recursively, while the string field is overwritten;
                // fields the other message lacks are left as they are.
                if (other.HasMuxerSettings) {
                  MergeMuxerSettings(other.MuxerSettings);
                }
                if (other.HasFilename) {
                  Filename = other.Filename;
                }
                if (other.HasStatus) {
                  MergeStatus(other.Status);
                }
                return this;
              }
              
              public override Builder MergeFrom(pb::ICodedInputStream input) {
                return MergeFrom(input, pb::ExtensionRegistry.Empty);
              }
              
              /// <summary>
              /// Reads fields until the stream ends or an end-group tag is met. A field that is
              /// already set is merged with the incoming copy, not replaced. Unrecognised tags are
              /// passed to ParseUnknownField.
              /// </summary>
              public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                PrepareBuilder();
                uint tag;
                string field_name;
                while (input.ReadTag(out tag, out field_name)) {
                  // A zero tag with a name comes from a reader that identifies fields by name. The
                  // name is looked up by binary search in the sorted _muxerTypeFieldNames, and the
                  // tag at the same index in _muxerTypeFieldTags replaces it.
                  if(tag == 0 && field_name != null) {
                    int field_ordinal = global::System.Array.BinarySearch(_muxerTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _muxerTypeFieldTags[field_ordinal];
                    else {
                      // An unknown field name is handed to ParseUnknownField, and the loop
                      // continues with the next field.
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      continue;
                    }
                  }
                  // Case values are full wire tags, field number times 8 plus wire type: 82 is
                  // field 10 (10*8+2), 162 is field 20, and 802 is field 100, all length-delimited
                  // (type 2).
                  switch (tag) {
                    // A zero tag that no name resolved is not a valid protobuf tag, so parsing
                    // stops with an exception.
                    case 0: {
                      throw pb::InvalidProtocolBufferException.InvalidTag();
                    }
                    default: {
                      // An end-group tag means this message was nested as a group, and its caller
                      // reads on from here.
                      if (pb::WireFormat.IsEndGroupTag(tag)) {
                        return this;
                      }
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      break;
                    }
                    case 82: {
                      global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Builder subBuilder = global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.CreateBuilder();
                      // If settings were already read, for example from an earlier occurrence of
                      // field 10, they seed the sub-builder so the new bytes merge into them.
                      if (result.hasMuxerSettings) {
                        subBuilder.MergeFrom(MuxerSettings);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      MuxerSettings = subBuilder.BuildPartial();
                      break;
                    }
                    case 162: {
                      // ReadString fills filename_ by reference and returns whether it succeeded;
                      // that result becomes the has-flag.
                      result.hasFilename = input.ReadString(ref result.filename_);
                      break;
                    }
                    case 802: {
                      global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Builder subBuilder = global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.CreateBuilder();
                      // Same merge-into-existing approach as field 10, applied to the nested
                      // status message.
                      if (result.hasStatus) {
                        subBuilder.MergeFrom(Status);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      Status = subBuilder.BuildPartial();
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              public bool HasMuxerSettings {
                get { return result.hasMuxerSettings; }
              }
              public global::FrameWork.Data.HardwareCodecs.muxer.Types.settings MuxerSettings {
                get { return result.MuxerSettings; }
                set { SetMuxerSettings(value); }
              }
              /// <summary>
              /// Replaces any existing settings outright; null is rejected with an exception before
              /// the builder is copied.
              /// </summary>
              public Builder SetMuxerSettings(global::FrameWork.Data.HardwareCodecs.muxer.Types.settings value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasMuxerSettings = true;
                result.muxerSettings_ = value;
                return this;
              }
              /// <summary>
              /// Stores the message built from the given builder, not the builder itself.
              /// </summary>
              public Builder SetMuxerSettings(global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasMuxerSettings = true;
                result.muxerSettings_ = builderForValue.Build();
                return this;
              }
              /// <summary>
              /// Merges value into the current settings. If none are set, or the current value is
              /// the shared default, value is stored directly instead of building a merged copy.
              /// </summary>
              public Builder MergeMuxerSettings(global::FrameWork.Data.HardwareCodecs.muxer.Types.settings value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasMuxerSettings &&
                    result.muxerSettings_ != global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.DefaultInstance) {
                    result.muxerSettings_ = global::FrameWork.Data.HardwareCodecs.muxer.Types.settings.CreateBuilder(result.muxerSettings_).MergeFrom(value).BuildPartial();
                } else {
                  result.muxerSettings_ = value;
                }
                result.hasMuxerSettings = true;
                return this;
              }
              /// <summary>
              /// Unsets the field; the has-flag is what serialization and equality go by.
              /// </summary>
              public Builder ClearMuxerSettings() {
                PrepareBuilder();
                result.hasMuxerSettings = false;
                result.muxerSettings_ = null;
                return this;
              }
              
              public bool HasFilename {
                get { return result.hasFilename; }
              }
              public string Filename {
                get { return result.Filename; }
                set { SetFilename(value); }
              }
              /// <summary>
              /// A null filename throws; an empty string is accepted and still counts as set.
              /// </summary>
              public Builder SetFilename(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasFilename = true;
                result.filename_ = value;
                return this;
              }
              /// <summary>
              /// Restores the empty-string default along with clearing the flag, so the getter
              /// returns "" rather than a stale name.
              /// </summary>
              public Builder ClearFilename() {
                PrepareBuilder();
                result.hasFilename = false;
                result.filename_ = "";
                return this;
              }
              
              public bool HasStatus {
                get { return result.hasStatus; }
              }
              public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type Status {
                get { return result.Status; }
                set { SetStatus(value); }
              }
              public Builder SetStatus(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasStatus = true;
                result.status_ = value;
                return this;
              }
              public Builder SetStatus(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasStatus = true;
                result.status_ = builderForValue.Build();
                return this;
              }
              /// <summary>
              /// Same merge rule as MergeMuxerSettings: merge into an existing non-default status,
              /// otherwise adopt value as is.
              /// </summary>
              public Builder MergeStatus(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasStatus &&
                    result.status_ != global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.DefaultInstance) {
                    result.status_ = global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.CreateBuilder(result.status_).MergeFrom(value).BuildPartial();
                } else {
                  result.status_ = value;
                }
                result.hasStatus = true;
                return this;
              }
              /// <summary>
              /// Clearing leaves the field null with its flag off; the message getter decides what
              /// callers then see.
              /// </summary>
              public Builder ClearStatus() {
                PrepareBuilder();
                result.hasStatus = false;
                result.status_ = null;
                return this;
              }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static partial class Types {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class status_type : pb::GeneratedMessageLite<status_type, status_type.Builder> {
              /// <summary>
              /// Shared empty message returned by DefaultInstance; builders start from it and merge
              /// code checks against it.
              /// </summary>
              private static readonly status_type defaultInstance = new status_type().MakeReadOnly();
              /// <summary>
              /// Field names in ordinal (alphabetical) order, so a name lookup can binary-search
              /// them; WriteTo reads names from here by index.
              /// </summary>
              private static readonly string[] _statusTypeFieldNames = new string[] { "codec_error", "codec_message", "codec_status", "no_frames_written" };
              /// <summary>
              /// Wire tags at the same indexes as the names above: 290 = 36*8+2 and 298 = 37*8+2
              /// for the two strings, 160 = 20*8+0 and 80 = 10*8+0 for the two varints.
              /// </summary>
              private static readonly uint[] _statusTypeFieldTags = new uint[] { 290, 298, 160, 80 };
              
            /// <summary>
            /// Each field below is a field-number constant, a has-flag and a backing value; the
            /// flag, not the value, marks presence.
            /// </summary>
            public const int NoFramesWrittenFieldNumber = 10;
            private bool hasNoFramesWritten;
            private long noFramesWritten_;



            public const int CodecStatusFieldNumber = 20;
            private bool hasCodecStatus;
            /// <summary>
            /// When the field is unset, CodecStatus returns codec_status_closed, but HasCodecStatus
            /// stays false and nothing is written.
            /// </summary>
            private global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status codecStatus_ = global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status.codec_status_closed;



            public const int CodecErrorFieldNumber = 36;
            private bool hasCodecError;
            private string codecError_ = "";



            public const int CodecMessageFieldNumber = 37;
            private bool hasCodecMessage;
            private string codecMessage_ = "";

            /// <summary>
            /// Cached wire size; -1 means not yet computed.
            /// </summary>
            private int memoizedSerializedSize = -1;

            /// <summary>
            /// Private so instances come only from DefaultInstance or from the builder.
            /// </summary>
            private status_type() {}
            public static status_type DefaultInstance {
              get { return defaultInstance; }
            }

            public override status_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }

            protected override status_type ThisMessage {
              get { return this; }
            }
            public bool HasNoFramesWritten {
              get { return hasNoFramesWritten; }
            }
            public long NoFramesWritten {
              get { return noFramesWritten_; }
            }

            public bool HasCodecStatus {
              get { return hasCodecStatus; }
            }
            public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.Types.e_codec_status CodecStatus {
              get { return codecStatus_; }
            }

            public bool HasCodecError {
              get { return hasCodecError; }
            }
            public string CodecError {
              get { return codecError_; }
            }

            public bool HasCodecMessage {
              get { return hasCodecMessage; }
            }
            public string CodecMessage {
              get { return codecMessage_; }
            }
            
            /// <summary>
            /// No field here is required, so any instance counts as initialized.
            /// </summary>
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            /// <summary>
            /// Writes only the fields whose has-flag is set, in field-number order 10, 20, 36, 37.
            /// Each name is taken from _statusTypeFieldNames by index, e.g. index 3 for
            /// no_frames_written.
            /// </summary>
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _statusTypeFieldNames;
              if (hasNoFramesWritten) {
                output.WriteInt64(10, field_names[3], NoFramesWritten);
              }
              if (hasCodecStatus) {
                output.WriteEnum(20, field_names[2], (int) CodecStatus, CodecStatus);
              }
              if (hasCodecError) {
                output.WriteString(36, field_names[0], CodecError);
              }
              if (hasCodecMessage) {
                output.WriteString(37, field_names[1], CodecMessage);
              }
            }
            
            /// <summary>
            /// Sums the tag-plus-value size of each set field and stores the total in
            /// memoizedSerializedSize. Later calls return the cached figure without recomputing it.
            /// </summary>
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasNoFramesWritten) {
                  size += pb::CodedOutputStream.ComputeInt64Size(10, NoFramesWritten);
                }
                if (hasCodecStatus) {
                  size += pb::CodedOutputStream.ComputeEnumSize(20, (int) CodecStatus);
                }
                if (hasCodecError) {
                  size += pb::CodedOutputStream.ComputeStringSize(36, CodecError);
                }
                if (hasCodecMessage) {
                  size += pb::CodedOutputStream.ComputeStringSize(37, CodecMessage);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            /// <summary>
            /// Starts from the type's hash so different message types with equal values hash apart,
            /// then XORs in each set field; unset fields add nothing.
            /// </summary>
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasNoFramesWritten) hash ^= noFramesWritten_.GetHashCode();
              if (hasCodecStatus) hash ^= codecStatus_.GetHashCode();
              if (hasCodecError) hash ^= codecError_.GetHashCode();
              if (hasCodecMessage) hash ^= codecMessage_.GetHashCode();
              return hash;
            }
            
            /// <summary>
            /// Two messages are equal only if each field is set in both or in neither, and set
            /// fields hold equal values. An unset field with a default value therefore differs from
            /// a set field with that same value.
            /// </summary>
            public override bool Equals(object obj) {
              status_type other = obj as status_type;
              if (other == null) return false;
              if (hasNoFramesWritten != other.hasNoFramesWritten ||
                  (hasNoFramesWritten && !noFramesWritten_.Equals(other.noFramesWritten_))) return false;
              if (hasCodecStatus != other.hasCodecStatus ||
                  (hasCodecStatus && !codecStatus_.Equals(other.codecStatus_))) return false;
              if (hasCodecError != other.hasCodecError ||
                  (hasCodecError && !codecError_.Equals(other.codecError_))) return false;
              if (hasCodecMessage != other.hasCodecMessage ||
                  (hasCodecMessage && !codecMessage_.Equals(other.codecMessage_))) return false;
              return true;
            }
            
            /// <summary>
            /// Prints all four fields by their proto names; PrintField gets the has-flag, so it can
            /// skip unset ones.
            /// </summary>
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("no_frames_written", hasNoFramesWritten, noFramesWritten_, writer);
              PrintField("codec_status", hasCodecStatus, codecStatus_, writer);
              PrintField("codec_error", hasCodecError, codecError_, writer);
              PrintField("codec_message", hasCodecMessage, codecMessage_, writer);
            }
            #region Static Methods
            /// <summary>
            /// Each ParseFrom overload merges the input into a new builder and finishes with
            /// BuildParsed; they differ only in the input source and whether an extension registry
            /// is supplied.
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
            /// Reads a length prefix first, then only that many bytes, so several messages can be
            /// read one after another from one stream.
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
            /// Returns the same instance, since status_type exposes no way to change its fields.
            /// </summary>
            private status_type MakeReadOnly() {
              return this;
            }
            
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            /// <summary>
            /// The builder starts out sharing prototype and copies it only when first changed.
            /// </summary>
            public static Builder CreateBuilder(status_type prototype) {
              return new Builder(prototype);
            }

            #endregion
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
    
  }
}

#pragma warning restore 1591, 0612, 3021, 8981
#endregion
