/*
 * Declares, inside nested partial message classes, the codec status enum, the static setup and the
 * builder for the status_type message, which carries a frame count, a codec status and two
 * strings. The static constructor creates the shared read-only default instance and the
 * name-to-tag tables used when input names its fields. It then touches HardwareCodecs.Descriptor
 * so that class is initialized first. The builder works copy-on-write: it points at a shared
 * frozen message until the first change, when PrepareBuilder copies it into a private one, and
 * BuildPartial freezes that copy. Each field has a has-flag beside its value, so merging can tell
 * a field that is set from one that is not.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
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
                    public static partial class Types {
                      public sealed partial class status_type : pb::GeneratedMessageLite<status_type, status_type.Builder> {
                        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                        public static class Types {
                          /// <summary>
                          /// Members carry explicit numbers, and codec_status is stored in protobuf
                          /// data as one of these numbers; codec_status_closed is the value
                          /// ClearCodecStatus restores.
                          /// </summary>
                          public enum e_codec_status {
                            codec_status_open = 110,
                            codec_status_error = 120,
                            codec_status_closed = 130,
                          }
        
                        }

                        #region Static variables and constructor
                        static status_type() {
                          // The default instance is built first: the builders below point at it
                          // and MergeFrom compares against it.
                          defaultInstance = new status_type().MakeReadOnly();
                          // Names must stay in ordinal sorted order for Array.BinarySearch, and
                          // each tag sits at the same index as its name; for example,
                          // "codec_status" at index 2 maps to tag 160.
                          _statusTypeFieldNames = new string[] { "codec_error", "codec_message", "codec_status", "no_frames_written" };
                          // In each tag the low three bits give the wire type: 80 and 160 are
                          // varints (the int64 count and the enum), while 290 and 298 are
                          // length-delimited strings.
                          _statusTypeFieldTags = new uint[] { 290, 298, 160, 80 };
                          // The result is discarded; reading the field makes sure HardwareCodecs
                          // is initialized before this type is used.
                          object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
                        }
                        #endregion
                        
                        #region Builder
                        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                        public sealed class Builder : pb::GeneratedBuilderLite<status_type, Builder> {
                          /// <summary>
                          /// True while result is a shared frozen message; every setter calls
                          /// PrepareBuilder to swap in a private copy first.
                          /// </summary>
                          private bool resultIsReadOnly;
                          private status_type result;
                  
                          protected override Builder ThisBuilder {
                            get { return this; }
                          }

                          public Builder() {
                            // No allocation happens until the first change.
                            result = DefaultInstance;
                            resultIsReadOnly = true;
                          }
                  
                          internal Builder(status_type cloneFrom) {
                            result = cloneFrom;
                            resultIsReadOnly = true;
                          }
                  
                          /// <summary>
                          /// The flag is cleared before MergeFrom(original) because MergeFrom calls
                          /// PrepareBuilder again; with the flag still set, that call would copy
                          /// again and recurse without end.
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
                            get { return PrepareBuilder(); }
                          }
                  
                          public override Builder Clear() {
                            // Returns to the shared default without allocating; all four has-flags
                            // read false again.
                            result = DefaultInstance;
                            resultIsReadOnly = true;
                            return this;
                          }
                  
                          public override Builder Clone() {
                            // A frozen result can be shared; a mutable one is copied so the two
                            // builders don't write to the same message.
                            if (resultIsReadOnly) {
                              return new Builder(result);
                            } else {
                              return new Builder().MergeFrom(result);
                            }
                          }

                          public override status_type DefaultInstanceForType {
                            get { return global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.DefaultInstance; }
                          }
                  
                          /// <summary>
                          /// Freezes and returns the working copy and marks it shared again, so the
                          /// next change on this builder copies first and the returned message
                          /// keeps its values.
                          /// </summary>
                          public override status_type BuildPartial() {
                            if (resultIsReadOnly) {
                              return result;
                            }
                            resultIsReadOnly = true;
                            return result.MakeReadOnly();
                          }

                          public override Builder MergeFrom(pb::IMessageLite other) {
                            if (other is status_type) {
                              return MergeFrom((status_type) other);
                            } else {
                              base.MergeFrom(other);
                              return this;
                            }
                          }
                  
                          public override Builder MergeFrom(status_type other) {
                            // Merging the empty default changes nothing, so it returns before any
                            // copy is made.
                            if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type.Types.status_type.DefaultInstance) return this;
                            PrepareBuilder();
                            // Only fields set in the other message overwrite this builder's
                            // values, and unset ones leave them alone. Example: a builder with
                            // CodecStatus open, merged with a message holding only CodecError "x",
                            // ends with status open and error "x". Values go through the property
                            // setters, so the same null checks apply.
                            if (other.HasNoFramesWritten) {
                              NoFramesWritten = other.NoFramesWritten;
                            }
                            if (other.HasCodecStatus) {
                              CodecStatus = other.CodecStatus;
                            }
                            if (other.HasCodecError) {
                              CodecError = other.CodecError;
                            }
                            if (other.HasCodecMessage) {
                              CodecMessage = other.CodecMessage;
                            }
                            return this;
                          }
                  
                          public override Builder MergeFrom(pb::ICodedInputStream input) {
                            return MergeFrom(input, pb::ExtensionRegistry.Empty);
                          }
                  
                          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                            PrepareBuilder();
                            uint tag;
                            string field_name;
                            while (input.ReadTag(out tag, out field_name)) {
                              // Input that names a field with tag 0 gets its tag from the sorted
                              // name table; an unknown name is skipped.
                              if(tag == 0 && field_name != null) {
                                int field_ordinal = global::System.Array.BinarySearch(_statusTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                                if(field_ordinal >= 0)
                                  tag = _statusTypeFieldTags[field_ordinal];
                                else {
                                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                                  continue;
                                }
                              }
                              switch (tag) {
                                case 0: {
                                  // A zero tag with no name is not a valid tag.
                                  throw pb::InvalidProtocolBufferException.InvalidTag();
                                }
                                default: {
                                  // An end-group tag means this message was nested as a group and
                                  // is complete.
                                  if (pb::WireFormat.IsEndGroupTag(tag)) {
                                    return this;
                                  }
                                  // Any other tag is skipped as an unknown field.
                                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                                  break;
                                }
                                case 80: {
                                  // The return value of ReadInt64 becomes the has-flag, so the
                                  // flag shows whether the read succeeded.
                                  result.hasNoFramesWritten = input.ReadInt64(ref result.noFramesWritten_);
                                  break;
                                }
                                case 160: {
                                  object unknown;
                                  // HasCodecStatus is set only when ReadEnum reports success;
                                  // whatever lands in unknown is dropped, and the flag keeps its
                                  // previous value.
                                  if(input.ReadEnum(ref result.codecStatus_, out unknown)) {
                                    result.hasCodecStatus = true;
                                  }
                                  break;
                                }
                                case 290: {
                                  // Both string fields are read the same way, with the read's
                                  // result stored as the has-flag.
                                  result.hasCodecError = input.ReadString(ref result.codecError_);
                                  break;
                                }
                                case 298: {
                                  result.hasCodecMessage = input.ReadString(ref result.codecMessage_);
                                  break;
                                }
                              }
                            }
                  
                  
                            return this;
                          }
                  
                  
                          public bool HasNoFramesWritten {
                            // Getters read result directly; only changes call PrepareBuilder.
                            get { return result.hasNoFramesWritten; }
                          }
                          public long NoFramesWritten {
                            get { return result.NoFramesWritten; }
                            // The setter forwards to SetNoFramesWritten so the copy-on-write step
                            // runs.
                            set { SetNoFramesWritten(value); }
                          }
                          public Builder SetNoFramesWritten(long value) {
                            PrepareBuilder();
                            result.hasNoFramesWritten = true;
                            result.noFramesWritten_ = value;
                            return this;
                          }
                          public Builder ClearNoFramesWritten() {
                            PrepareBuilder();
                            result.hasNoFramesWritten = false;
                            // Clearing resets both the flag and the value, so a cleared field
                            // reads back as 0 with HasNoFramesWritten false.
                            result.noFramesWritten_ = 0L;
                            return this;
                          }
                  
                          public bool HasCodecStatus {
                            get { return result.hasCodecStatus; }
                          }
                          public status_type.Types.e_codec_status CodecStatus {
                            get { return result.CodecStatus; }
                            set { SetCodecStatus(value); }
                          }
                          public Builder SetCodecStatus(status_type.Types.e_codec_status value) {
                            PrepareBuilder();
                            result.hasCodecStatus = true;
                            result.codecStatus_ = value;
                            return this;
                          }
                          public Builder ClearCodecStatus() {
                            PrepareBuilder();
                            result.hasCodecStatus = false;
                            // Resets to codec_status_closed rather than the lowest-numbered
                            // member, codec_status_open.
                            result.codecStatus_ = status_type.Types.e_codec_status.codec_status_closed;
                            return this;
                          }
                  
                          public bool HasCodecError {
                            get { return result.hasCodecError; }
                          }
                          public string CodecError {
                            get { return result.CodecError; }
                            set { SetCodecError(value); }
                          }
                          public Builder SetCodecError(string value) {
                            // Null is rejected before any copy is made; ClearCodecError unsets the
                            // field by storing an empty string and clearing the flag.
                            pb::ThrowHelper.ThrowIfNull(value, "value");
                            PrepareBuilder();
                            result.hasCodecError = true;
                            result.codecError_ = value;
                            return this;
                          }
                          public Builder ClearCodecError() {
                            PrepareBuilder();
                            result.hasCodecError = false;
                            result.codecError_ = "";
                            return this;
                          }
                  
                          public bool HasCodecMessage {
                            get { return result.hasCodecMessage; }
                          }
                          public string CodecMessage {
                            get { return result.CodecMessage; }
                            set { SetCodecMessage(value); }
                          }
                          public Builder SetCodecMessage(string value) {
                            // Same rule as CodecError: null throws, and ClearCodecMessage is the
                            // way to unset the field.
                            pb::ThrowHelper.ThrowIfNull(value, "value");
                            PrepareBuilder();
                            result.hasCodecMessage = true;
                            result.codecMessage_ = value;
                            return this;
                          }
                          public Builder ClearCodecMessage() {
                            PrepareBuilder();
                            result.hasCodecMessage = false;
                            result.codecMessage_ = "";
                            return this;
                          }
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
