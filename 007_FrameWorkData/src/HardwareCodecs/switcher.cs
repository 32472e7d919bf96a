/*
 * Declares the protobuf-lite message stream_type, nested in switcher.encoder.settings, and its
 * copy-on-write Builder, plus the part of settings.Builder that parses and edits the repeated
 * streams list of stream_type entries. A stream_type holds four optional fields: an h264 settings
 * sub-message, an output index, a destination string and a status sub-message. Each field has its
 * own presence flag, and serialization, sizing, hashing, equality and printing all use those
 * flags. Parsing goes through a builder that copies its shared message before the first write,
 * fills it from the input, and hands back a message through BuildPartial or BuildParsed.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;

namespace FrameWork.Data.HardwareCodecs {
  public sealed partial class switcher : global::Google.ProtocolBuffers.GeneratedMessageLite<switcher, switcher.Builder> {
    public static partial class Types {
      public sealed partial class encoder : global::Google.ProtocolBuffers.GeneratedMessageLite<encoder, encoder.Builder> {
        public static partial class Types {
          public sealed partial class settings : global::Google.ProtocolBuffers.GeneratedMessageLite<settings, settings.Builder> {
            public sealed partial class Builder : global::Google.ProtocolBuffers.GeneratedBuilderLite<settings, settings.Builder> {
              /// <summary>
              /// Reads fields from the input until ReadTag returns false or an end-group tag
              /// appears, and adds them to this settings builder. It calls PrepareBuilder first, so
              /// the parsed streams go into a private copy and never into a message this builder
              /// still shares.
              /// </summary>
              public override settings.Builder MergeFrom(pb::ICodedInputStream input,
                                                         pb::ExtensionRegistry extensionRegistry) {
                PrepareBuilder();
                uint tag;
                string field_name;
                while (input.ReadTag(out tag, out field_name)) {
                  // A zero tag with a field name comes from an input that names fields instead of
                  // numbering them. The name is looked up by ordinal binary search in
                  // _settingsFieldNames, which only works if that array is sorted ordinally, and
                  // the match is mapped through _settingsFieldTags. That array must stay in the
                  // same order as the names.
                  if(tag == 0 && field_name != null) {
                    int field_ordinal = global::System.Array.BinarySearch(_settingsFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _settingsFieldTags[field_ordinal];
                    else {
                      // A name that is not in the table goes to ParseUnknownField, and the loop
                      // moves on to the next tag without reaching the switch.
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      continue;
                    }
                  }
                  switch (tag) {
                    case 0: {
                      // A tag still zero at this point had no usable field name, so it is not a
                      // valid wire tag and parsing stops with an exception.
                      throw pb::InvalidProtocolBufferException.InvalidTag();
                    }
                    default: {
                      // An end-group tag closes the enclosing group, so this call returns and the
                      // caller goes on reading. Any other unrecognized tag is handed to
                      // ParseUnknownField, and the loop continues.
                      if (pb::WireFormat.IsEndGroupTag(tag)) {
                        return this;
                      }
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      break;
                    }
                    // 82 is field number 10 with wire type 2 (10 << 3 | 2 = 82), the
                    // length-delimited form of the streams field.
                    case 82: {
                      // Each occurrence of tag 82 appends stream_type messages to result.streams_.
                      // Entries parsed earlier stay in the list, so streams spread over the input
                      // all build up in one list.
                      input.ReadMessageArray(tag, field_name, result.streams_, global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.DefaultInstance, extensionRegistry);
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              
              /// <summary>
              /// Calls PrepareBuilder before returning the live list, so edits made through it
              /// change this builder's own copy and not a shared message.
              /// </summary>
              public pbc::IPopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type> StreamsList {
                get { return PrepareBuilder().streams_; }
              }
              /// <summary>
              /// Count and indexed read use result directly with no copy, because reading cannot
              /// change a shared message.
              /// </summary>
              public int StreamsCount {
                get { return result.StreamsCount; }
              }
              public global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type GetStreams(int index) {
                return result.GetStreams(index);
              }
              /// <summary>
              /// Replaces the entry at index. The bounds check comes from the list's indexer, not
              /// from this method; null is rejected first.
              /// </summary>
              public Builder SetStreams(int index, global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.streams_[index] = value;
                return this;
              }
              /// <summary>
              /// Stores the message that builderForValue.Build() returns, not the builder.
              /// </summary>
              public Builder SetStreams(int index, global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.streams_[index] = builderForValue.Build();
                return this;
              }
              public Builder AddStreams(global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.streams_.Add(value);
                return this;
              }
              public Builder AddStreams(global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.streams_.Add(builderForValue.Build());
                return this;
              }
              /// <summary>
              /// Appends every element of values in order, after the copy-on-write step.
              /// </summary>
              public Builder AddRangeStreams(scg::IEnumerable<global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type> values) {
                PrepareBuilder();
                result.streams_.Add(values);
                return this;
              }
              /// <summary>
              /// Empties the streams list in this builder's own copy. Messages built from this
              /// builder earlier keep their lists.
              /// </summary>
              public Builder ClearStreams() {
                PrepareBuilder();
                result.streams_.Clear();
                return this;
              }
            }
            [global::System.Diagnostics.DebuggerNonUserCode]
            public static partial class Types {
              [global::System.Diagnostics.DebuggerNonUserCode]
              public sealed partial class stream_type : global::Google.ProtocolBuffers.GeneratedMessageLite<stream_type, stream_type.Builder> {
                /// <summary>
                /// The shared default, with every field absent. Builders start from it, and the
                /// message getters fall back to its sub-message equivalents when nothing is set.
                /// </summary>
                private static readonly stream_type defaultInstance = new stream_type().MakeReadOnly();
                /// <summary>
                /// Field names sorted ordinally for the binary search in MergeFrom.
                /// _streamTypeFieldTags runs in parallel: codec_settings→82, fc3_destination→242,
                /// output_to_use→160, status→802. Each tag is field number &lt;&lt; 3 | wire type,
                /// so output_to_use is 20 &lt;&lt; 3 | 0 = 160 (varint) and status is 100 &lt;&lt;
                /// 3 | 2 = 802. Reordering one array without the other breaks name-based parsing.
                /// </summary>
                private static readonly string[] _streamTypeFieldNames = new string[] { "codec_settings", "fc3_destination", "output_to_use", "status" };
                private static readonly uint[] _streamTypeFieldTags = new uint[] { 82, 242, 160, 802 };
                
                
                
                /// <summary>
                /// Each field has a number and a presence flag next to its value, so "absent" and
                /// "set to the default" can be told apart.
                /// </summary>
                public const int CodecSettingsFieldNumber = 10;
                private bool hasCodecSettings;
                private global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings codecSettings_;
                
                
                
                
                public const int OutputToUseFieldNumber = 20;
                private bool hasOutputToUse;
                /// <summary>
                /// Absent reads as -1, not 0. ClearOutputToUse resets it to -1 as well.
                /// </summary>
                private int outputToUse_ = -1;
                
                
                
                
                public const int Fc3DestinationFieldNumber = 30;
                private bool hasFc3Destination;
                /// <summary>
                /// Absent reads as the empty string, which ClearFc3Destination restores.
                /// </summary>
                private string fc3Destination_ = "";
                
                
                
                
                public const int StatusFieldNumber = 100;
                private bool hasStatus;
                private global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type status_;
                
                /// <summary>
                /// -1 marks the size as not yet computed. SerializedSize fills it on first use and
                /// returns the stored value after that.
                /// </summary>
                private int memoizedSerializedSize = -1;
                
                /// <summary>
                /// Private, so instances come only from the default instance and from the Builder.
                /// </summary>
                private stream_type() { }
                
                public static stream_type DefaultInstance {
                  get { return defaultInstance; }
                }
                
                public override stream_type DefaultInstanceForType {
                  get { return DefaultInstance; }
                }
                
                protected override stream_type ThisMessage {
                  get { return this; }
                }
                
                
                public bool HasCodecSettings {
                  get { return hasCodecSettings; }
                }
                public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings CodecSettings {
                  // Returns the h264 settings DefaultInstance instead of null when the field was
                  // never set or was cleared, so callers can read nested values without a null
                  // check. HasCodecSettings is the only way to tell presence.
                  get { return codecSettings_ ?? global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.DefaultInstance; }
                }
                
                
                public bool HasOutputToUse {
                  get { return hasOutputToUse; }
                }
                /// <summary>
                /// Gives -1 when the field is absent; check HasOutputToUse to tell that apart from
                /// an explicit -1.
                /// </summary>
                public int OutputToUse {
                  get { return outputToUse_; }
                }
                
                
                public bool HasFc3Destination {
                  get { return hasFc3Destination; }
                }
                public string Fc3Destination {
                  get { return fc3Destination_; }
                }
                
                
                public bool HasStatus {
                  get { return hasStatus; }
                }
                public global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type Status {
                  // Like CodecSettings, falls back to the status_type default instance when the
                  // field is null.
                  get { return status_ ?? global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.DefaultInstance; }
                }
                
                /// <summary>
                /// Always true, because this message itself checks no required fields.
                /// </summary>
                public override bool IsInitialized {
                  get {
                    return true;
                  }
                }
                
                /// <summary>
                /// Writes only the fields whose presence flag is set, in ascending field-number
                /// order (10, 20, 30, 100). The name index follows the sorted name table, so
                /// output_to_use is field_names[2] and fc3_destination is field_names[1]. Reading
                /// SerializedSize first fills the cached size before any bytes are written.
                /// </summary>
                public override void WriteTo(pb::ICodedOutputStream output) {
                  int size = SerializedSize;
                  string[] field_names = _streamTypeFieldNames;
                  if (hasCodecSettings) {
                    output.WriteMessage(10, field_names[0], CodecSettings);
                  }
                  if (hasOutputToUse) {
                    output.WriteInt32(20, field_names[2], OutputToUse);
                  }
                  if (hasFc3Destination) {
                    output.WriteString(30, field_names[1], Fc3Destination);
                  }
                  if (hasStatus) {
                    output.WriteMessage(100, field_names[3], Status);
                  }
                }
                
                /// <summary>
                /// Adds up the encoded size of each present field, tag included, and stores the
                /// total in memoizedSerializedSize. A message with no fields set comes out to 0,
                /// and that 0 is cached too, because only -1 means "not computed".
                /// </summary>
                public override int SerializedSize {
                  get {
                    int size = memoizedSerializedSize;
                    if (size != -1) return size;
                    
                    size = 0;
                    if (hasCodecSettings) {
                      size += pb::CodedOutputStream.ComputeMessageSize(10, CodecSettings);
                    }
                    if (hasOutputToUse) {
                      size += pb::CodedOutputStream.ComputeInt32Size(20, OutputToUse);
                    }
                    if (hasFc3Destination) {
                      size += pb::CodedOutputStream.ComputeStringSize(30, Fc3Destination);
                    }
                    if (hasStatus) {
                      size += pb::CodedOutputStream.ComputeMessageSize(100, Status);
                    }
                    memoizedSerializedSize = size;
                    return size;
                  }
                }
                
                /// <summary>
                /// Starts from the runtime type's hash and XORs in the hash of each present field,
                /// so two messages with the same present values hash alike whatever they hold in
                /// absent fields.
                /// </summary>
                public override int GetHashCode() {
                  int hash = GetType().GetHashCode();
                  if (hasCodecSettings) hash ^= CodecSettings.GetHashCode();
                  if (hasOutputToUse) hash ^= OutputToUse.GetHashCode();
                  if (hasFc3Destination) hash ^= Fc3Destination.GetHashCode();
                  if (hasStatus) hash ^= Status.GetHashCode();
                  return hash;
                }
                
                /// <summary>
                /// Presence must match field by field. Values are compared only for fields both
                /// sides have, so an absent field with a leftover value and an absent field with
                /// the default count as equal.
                /// </summary>
                public override bool Equals(object obj) {
                  stream_type other = obj as stream_type;
                  if (other == null) return false;
                  if (hasCodecSettings != other.hasCodecSettings || (hasCodecSettings && !CodecSettings.Equals(other.CodecSettings))) return false;
                  if (hasOutputToUse != other.hasOutputToUse || (hasOutputToUse && !OutputToUse.Equals(other.OutputToUse))) return false;
                  if (hasFc3Destination != other.hasFc3Destination || (hasFc3Destination && !Fc3Destination.Equals(other.Fc3Destination))) return false;
                  if (hasStatus != other.hasStatus || (hasStatus && !Status.Equals(other.Status))) return false;
                  return true;
                }
                
                /// <summary>
                /// Passes each field's name, presence flag and raw stored value to PrintField,
                /// which gets the presence flag along with each value.
                /// </summary>
                public override void PrintTo(global::System.IO.TextWriter writer) {
                  PrintField("codec_settings", hasCodecSettings, codecSettings_, writer);
                  PrintField("output_to_use", hasOutputToUse, outputToUse_, writer);
                  PrintField("fc3_destination", hasFc3Destination, fc3Destination_, writer);
                  PrintField("status", hasStatus, status_, writer);
                }

                /// <summary>
                /// Every ParseFrom overload builds a fresh Builder, merges the given source into
                /// it, and returns the result of BuildParsed.
                /// </summary>
                public static stream_type ParseFrom(pb::ByteString data) {
					return CreateBuilder().MergeFrom(data).BuildParsed();
				}

				public static stream_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
					return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
				}

				public static stream_type ParseFrom(byte[] data) {
					return CreateBuilder().MergeFrom(data).BuildParsed();
				}

				public static stream_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
					return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
				}

				public static stream_type ParseFrom(global::System.IO.Stream input) {
					return CreateBuilder().MergeFrom(input).BuildParsed();
				}

				public static stream_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
					return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
				}

				/// <summary>
				/// The delimited form reads a length prefix first, so several messages can be read
				/// one after another from the same stream.
				/// </summary>
				public static stream_type ParseDelimitedFrom(global::System.IO.Stream input) {
					return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
				}
				public static stream_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
					return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
				}

				public static stream_type ParseFrom(pb::ICodedInputStream input) {
					return CreateBuilder().MergeFrom(input).BuildParsed();
				}

				public static stream_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
					return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
				}
                
                /// <summary>
                /// Returns the same instance unchanged. Read-only state is tracked by the builder's
                /// resultIsReadOnly flag, not on the message.
                /// </summary>
                private stream_type MakeReadOnly() {
                  return this;
                }
                
                public static Builder CreateBuilder() {
                  return new Builder();
                }
                /// <summary>
                /// The new builder shares this instance until its first change, when PrepareBuilder
                /// copies it.
                /// </summary>
                public override Builder ToBuilder() {
                  return CreateBuilder(this);
                }
                public override Builder CreateBuilderForType() {
                  return new Builder();
                }
                public static Builder CreateBuilder(stream_type prototype) {
                  return new Builder(prototype);
                }
                
                /// <summary>
                /// Reads the HardwareCodecs descriptor so that its static initialization runs
                /// before stream_type is first used. The comparison's result is thrown away.
                /// </summary>
                static stream_type() {
                  object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
                }
                
                [global::System.Diagnostics.DebuggerNonUserCode]
                public sealed partial class Builder : global::Google.ProtocolBuffers.GeneratedBuilderLite<stream_type, Builder> {
                  /// <summary>
                  /// While true, result is shared (the default instance, a prototype or an already
                  /// built message) and must not be written. PrepareBuilder clears the flag after
                  /// making a private copy.
                  /// </summary>
                  private bool resultIsReadOnly;
                  private stream_type result;
                  
                  protected override Builder ThisBuilder {
                    get { return this; }
                  }
                  
                  /// <summary>
                  /// Starts by sharing the default instance, so creating a builder allocates no
                  /// message until a field is written.
                  /// </summary>
                  public Builder() {
                    result = stream_type.DefaultInstance;
                    resultIsReadOnly = true;
                  }
                  
                  /// <summary>
                  /// Shares cloneFrom without copying. PrepareBuilder copies it on the first
                  /// change, so the prototype is never modified.
                  /// </summary>
                  internal Builder(stream_type cloneFrom) {
                    result = cloneFrom;
                    resultIsReadOnly = true;
                  }
                  
                  /// <summary>
                  /// Copy-on-write step that every mutator calls before touching result. It swaps
                  /// in a new empty message, clears the read-only flag, and merges the old shared
                  /// content into it. When the old content is the default instance, MergeFrom
                  /// returns at once and no fields are copied.
                  /// </summary>
                  private stream_type PrepareBuilder() {
                    if (resultIsReadOnly) {
                      stream_type original = result;
                      result = new stream_type();
                      resultIsReadOnly = false;
                      MergeFrom(original);
                    }
                    return result;
                  }
                  
                  public override bool IsInitialized {
                    get { return result.IsInitialized; }
                  }
                  
                  /// <summary>
                  /// Calls PrepareBuilder, so the base builder always gets a message it is allowed
                  /// to change.
                  /// </summary>
                  protected override stream_type MessageBeingBuilt {
                    get { return PrepareBuilder(); }
                  }
                  
                  /// <summary>
                  /// Points back at the shared default instead of clearing fields one by one. The
                  /// next change makes a new copy.
                  /// </summary>
                  public override Builder Clear() {
                    result = stream_type.DefaultInstance;
                    resultIsReadOnly = true;
                    return this;
                  }
                  
                  /// <summary>
                  /// A read-only builder's clone can share the same result. A builder holding
                  /// private changes gives the clone its own copy through MergeFrom, so the two
                  /// builders never change each other's message.
                  /// </summary>
                  public override Builder Clone() {
                    if (resultIsReadOnly) {
                      return new Builder(result);
                    } else {
                      return new Builder().MergeFrom(result);
                    }
                  }
                  public override stream_type DefaultInstanceForType {
                    get { return global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.DefaultInstance; }
                  }
                  
                  /// <summary>
                  /// Marks result read-only before returning it. A later change on this builder
                  /// then copies first and cannot alter the message already handed out. No
                  /// IsInitialized check is made here.
                  /// </summary>
                  public override stream_type BuildPartial() {
                    if (resultIsReadOnly) {
                      return result;
                    }
                    resultIsReadOnly = true;
                    return result.MakeReadOnly();
                  }
                  
                  /// <summary>
                  /// A stream_type argument goes to the typed, field-by-field merge. Other message
                  /// types go to the base class.
                  /// </summary>
                  public override Builder MergeFrom(pb::IMessageLite other) {
                    if (other is stream_type) {
                      return MergeFrom((stream_type) other);
                    } else {
                      base.MergeFrom(other);
                      return this;
                    }
                  }
                  
                  /// <summary>
                  /// The default instance is skipped by reference, since it has nothing to
                  /// contribute. Otherwise scalar fields that are present in other overwrite this
                  /// builder's values, and sub-messages are merged through MergeCodecSettings and
                  /// MergeStatus instead of replaced.
                  /// </summary>
                  public override Builder MergeFrom(stream_type other) {
                    if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.DefaultInstance) return this;
                    PrepareBuilder();
                    if (other.HasCodecSettings) {
                      MergeCodecSettings(other.CodecSettings);
                    }
                    if (other.HasOutputToUse) {
                      OutputToUse = other.OutputToUse;
                    }
                    if (other.HasFc3Destination) {
                      Fc3Destination = other.Fc3Destination;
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
                  /// Same tag loop as the settings parser: field names are mapped through the
                  /// sorted tables, zero tags throw, end-group tags return, and unknown tags go to
                  /// ParseUnknownField. A scalar field that appears more than once keeps its last
                  /// value.
                  /// </summary>
                  public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                    PrepareBuilder();
                    uint tag;
                    string field_name;
                    while (input.ReadTag(out tag, out field_name)) {
                      if(tag == 0 && field_name != null) {
                        int field_ordinal = global::System.Array.BinarySearch(_streamTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                        if(field_ordinal >= 0)
                          tag = _streamTypeFieldTags[field_ordinal];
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
                        // Seeds a sub-builder with any codec settings already present, then reads
                        // the new bytes into it. A second occurrence of field 10 therefore merges
                        // into the first instead of replacing it.
                        case 82: {
                          global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Builder subBuilder = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.CreateBuilder();
                          if (result.hasCodecSettings) {
                            subBuilder.MergeFrom(CodecSettings);
                          }
                          input.ReadMessage(subBuilder, extensionRegistry);
                          CodecSettings = subBuilder.BuildPartial();
                          break;
                        }
                        case 160: {
                          // ReadInt32 writes straight into the backing field, and its return value
                          // becomes the presence flag.
                          result.hasOutputToUse = input.ReadInt32(ref result.outputToUse_);
                          break;
                        }
                        case 242: {
                          // Reads the string into fc3Destination_ and records presence from the
                          // call's result.
                          result.hasFc3Destination = input.ReadString(ref result.fc3Destination_);
                          break;
                        }
                        // Handled like codec_settings: earlier status content is merged with the
                        // newly read bytes before the result is stored through the Status setter.
                        case 802: {
                          global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Builder subBuilder = global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.CreateBuilder();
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
                  
                  
                  public bool HasCodecSettings {
                    get { return result.hasCodecSettings; }
                  }
                  /// <summary>
                  /// The setter goes through SetCodecSettings, so assigning null throws instead of
                  /// clearing; use ClearCodecSettings to remove the field.
                  /// </summary>
                  public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings CodecSettings {
                    get { return result.CodecSettings; }
                    set { SetCodecSettings(value); }
                  }
                  public Builder SetCodecSettings(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasCodecSettings = true;
                    result.codecSettings_ = value;
                    return this;
                  }
                  public Builder SetCodecSettings(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Builder builderForValue) {
                    pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                    PrepareBuilder();
                    result.hasCodecSettings = true;
                    result.codecSettings_ = builderForValue.Build();
                    return this;
                  }
                  /// <summary>
                  /// Only when a non-default value is already present is it merged with value in a
                  /// builder seeded from the existing settings. If the field is absent or holds the
                  /// default instance, value is stored as is. In both cases the field ends up
                  /// marked present.
                  /// </summary>
                  public Builder MergeCodecSettings(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    if (result.hasCodecSettings &&
                        result.codecSettings_ != global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.DefaultInstance) {
                      result.codecSettings_ = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.CreateBuilder(result.codecSettings_).MergeFrom(value).BuildPartial();
                    } else {
                      result.codecSettings_ = value;
                    }
                    result.hasCodecSettings = true;
                    return this;
                  }
                  /// <summary>
                  /// Sets the field to null, and the CodecSettings getter then falls back to the
                  /// default instance.
                  /// </summary>
                  public Builder ClearCodecSettings() {
                    PrepareBuilder();
                    result.hasCodecSettings = false;
                    result.codecSettings_ = null;
                    return this;
                  }
                  
                  
                  public bool HasOutputToUse {
                    get { return result.hasOutputToUse; }
                  }
                  public int OutputToUse {
                    get { return result.OutputToUse; }
                    set { SetOutputToUse(value); }
                  }
                  /// <summary>
                  /// Marks the field present even when value equals the -1 default, so an explicit
                  /// -1 is still written out.
                  /// </summary>
                  public Builder SetOutputToUse(int value) {
                    PrepareBuilder();
                    result.hasOutputToUse = true;
                    result.outputToUse_ = value;
                    return this;
                  }
                  public Builder ClearOutputToUse() {
                    PrepareBuilder();
                    result.hasOutputToUse = false;
                    result.outputToUse_ = -1;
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
                  /// Rejects null. An empty string is accepted, and because the presence flag is
                  /// set it is still serialized.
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
                  
                  
                  public bool HasStatus {
                    get { return result.hasStatus; }
                  }
                  public global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type Status {
                    get { return result.Status; }
                    set { SetStatus(value); }
                  }
                  /// <summary>
                  /// Rejects null and marks status present. Unlike codec settings, there is no
                  /// merge here; any earlier status is replaced.
                  /// </summary>
                  public Builder SetStatus(global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasStatus = true;
                    result.status_ = value;
                    return this;
                  }
                  /// <summary>
                  /// Stores the message that builderForValue.Build() returns, so the field holds
                  /// that message and not the builder.
                  /// </summary>
                  public Builder SetStatus(global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type.Types.status_type.Builder builderForValue) {
                    pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                    PrepareBuilder();
                    result.hasStatus = true;
                    result.status_ = builderForValue.Build();
                    return this;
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
