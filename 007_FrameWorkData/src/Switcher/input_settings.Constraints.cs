/*
 * Defines the builder accessors for an object-tracking message's limit, tolerance, smoothness,
 * constraints, minimum size and preview fields, and the complete constraints message with its five
 * optional fields. Both builders work copy-on-write. Their mutators call PrepareBuilder first,
 * which swaps a shared read-only instance for a private copy before a field and its presence flag
 * are written. Every field keeps a has-flag beside its value, and serialization, equality,
 * hashing, printing and merging all check that flag, so an unset field is skipped even though its
 * value slot holds an initializer default. Parsing runs through a fresh builder that reads wire
 * tags or field names into the result, then builds it.
 */
namespace FrameWork.Data.Switcher {
  public sealed partial class input_settings : Google.ProtocolBuffers.GeneratedMessageLite<input_settings, input_settings.Builder> {
    public static partial class Types {
      public sealed partial class physical_input_type : Google.ProtocolBuffers.GeneratedMessageLite<physical_input_type, physical_input_type.Builder> {
        public static partial class Types {
          public sealed partial class object_tracking_type : Google.ProtocolBuffers.GeneratedMessageLite<object_tracking_type, object_tracking_type.Builder> {

            public sealed partial class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<object_tracking_type, Builder> {
              /// <summary>
              /// Replaces any existing limit outright. A null value throws before PrepareBuilder
              /// runs, so a rejected call leaves the builder untouched and triggers no copy.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetLimit(global::FrameWork.Data.Switcher.input_settings.Types.limit_type value) {
                Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasLimit = true;
                result.limit_ = value;
                return this;
              }
              /// <summary>
              /// The builder is turned into a message during this call and that message is stored,
              /// so later edits to builderForValue do not reach this field. Null throws before any
              /// state changes.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetLimit(global::FrameWork.Data.Switcher.input_settings.Types.limit_type.Builder builderForValue) {
                Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasLimit = true;
                result.limit_ = builderForValue.Build();
                return this;
              }
              /// <summary>
              /// Combines value with the current limit instead of replacing it. The two are merged
              /// only when a limit is already set and is not the shared default instance. Otherwise
              /// value is stored as given.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder MergeLimit(global::FrameWork.Data.Switcher.input_settings.Types.limit_type value) {
                Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                // This is a reference comparison with the default instance. Merging into an empty
                // default would yield only value, so that case falls through to the plain
                // assignment.
                if (result.hasLimit &&
                    result.limit_ != global::FrameWork.Data.Switcher.input_settings.Types.limit_type.DefaultInstance) {
                  // A new builder is seeded with the current limit, so the stored message itself
                  // is never modified. BuildPartial stores the merged result without an
                  // initialization check.
                  result.limit_ = global::FrameWork.Data.Switcher.input_settings.Types.limit_type.CreateBuilder(result.limit_).MergeFrom(value).BuildPartial();
                } else {
                  result.limit_ = value;
                }
                result.hasLimit = true;
                return this;
              }
              /// <summary>
              /// Drops the presence flag and releases the stored message reference.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder ClearLimit() {
                PrepareBuilder();
                result.hasLimit = false;
                result.limit_ = null;
                return this;
              }

              /// <summary>
              /// Reads go straight to result without calling PrepareBuilder, because reading does
              /// not need the private copy.
              /// </summary>
              public bool HasToleranceC {
                get { return result.hasToleranceC; }
              }
              public float ToleranceC {
                get { return result.ToleranceC; }
                set { SetToleranceC(value); }
              }
              /// <summary>
              /// Floats have no null check, so any value is accepted, including NaN and negative
              /// numbers.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetToleranceC(float value) {
                PrepareBuilder();
                result.hasToleranceC = true;
                result.toleranceC_ = value;
                return this;
              }
              /// <summary>
              /// Clearing writes 0.7F back rather than zero, so a later read returns that value
              /// until the field is set again.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder ClearToleranceC() {
                PrepareBuilder();
                result.hasToleranceC = false;
                result.toleranceC_ = 0.7F;
                return this;
              }

              public bool HasSmoothness {
                get { return result.hasSmoothness; }
              }
              public float Smoothness {
                get { return result.Smoothness; }
                set { SetSmoothness(value); }
              }
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetSmoothness(float value) {
                PrepareBuilder();
                result.hasSmoothness = true;
                result.smoothness_ = value;
                return this;
              }
              /// <summary>
              /// As with ToleranceC, clearing restores a fixed value, here 0.3F, not zero.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder ClearSmoothness() {
                PrepareBuilder();
                result.hasSmoothness = false;
                result.smoothness_ = 0.3F;
                return this;
              }

              public bool HasConstraints {
                get { return result.hasConstraints; }
              }
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type Constraints {
                get { return result.Constraints; }
                set { SetConstraints(value); }
              }
              /// <summary>
              /// Same pattern as SetLimit: null throws first, then the given constraints message
              /// replaces any existing one.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetConstraints(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type value) {
                Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasConstraints = true;
                result.constraints_ = value;
                return this;
              }
              /// <summary>
              /// Like the limit overload, the builder is turned into a message at this call, so
              /// later edits to builderForValue do not reach this field.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetConstraints(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.Builder builderForValue) {
                Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasConstraints = true;
                result.constraints_ = builderForValue.Build();
                return this;
              }
              /// <summary>
              /// Merges field-wise into a copy of the current constraints when one is set and is
              /// not the shared default. Fields unset in value leave existing ones alone.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder MergeConstraints(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type value) {
                Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasConstraints &&
                    result.constraints_ != global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.DefaultInstance) {
                  result.constraints_ = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.CreateBuilder(result.constraints_).MergeFrom(value).BuildPartial();
                } else {
                  result.constraints_ = value;
                }
                result.hasConstraints = true;
                return this;
              }
              /// <summary>
              /// Drops the presence flag and releases the stored constraints reference.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder ClearConstraints() {
                PrepareBuilder();
                result.hasConstraints = false;
                result.constraints_ = null;
                return this;
              }

              public bool HasMinimumSize {
                get { return result.hasMinimumSize; }
              }
              public float MinimumSize {
                get { return result.MinimumSize; }
                set { SetMinimumSize(value); }
              }
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetMinimumSize(float value) {
                PrepareBuilder();
                result.hasMinimumSize = true;
                result.minimumSize_ = value;
                return this;
              }
              /// <summary>
              /// Clearing writes 0.02F back into the slot rather than zero.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder ClearMinimumSize() {
                PrepareBuilder();
                result.hasMinimumSize = false;
                result.minimumSize_ = 0.02F;
                return this;
              }

              public bool HasPreview {
                get { return result.hasPreview; }
              }
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum Preview {
                get { return result.Preview; }
                set { SetPreview(value); }
              }
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder SetPreview(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum value) {
                PrepareBuilder();
                result.hasPreview = true;
                result.preview_ = value;
                return this;
              }
              /// <summary>
              /// Clearing resets the enum to preview_none along with dropping the presence flag.
              /// </summary>
              public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder ClearPreview() {
                PrepareBuilder();
                result.hasPreview = false;
                result.preview_ = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.preview_enum.preview_none;
                return this;
              }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static partial class Types {
              [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
              public sealed partial class constraints_type : Google.ProtocolBuffers.GeneratedMessageLite<constraints_type, constraints_type.Builder> {
                /// <summary>
                /// This is the shared empty message. MakeReadOnly returns the same object, so this
                /// is a newly constructed message with every field at its initializer value and
                /// every has-flag false.
                /// </summary>
                private static readonly constraints_type defaultInstance = new constraints_type().MakeReadOnly();
                /// <summary>
                /// Names are kept in ordinal string order, which the BinarySearch in the stream
                /// MergeFrom relies on. The tag array below is parallel, so any new name needs its
                /// tag inserted at the same index.
                /// </summary>
                private static readonly string[] _constraintsTypeFieldNames = new string[] { "aspect_ratio", "size", "track_aspect", "track_rotation", "track_size" };
                /// <summary>
                /// Each tag is the field number shifted left three bits plus the wire type. For
                /// example, track_rotation is 100*8+0=800 (varint bool), size is 103*8+5=829 and
                /// aspect_ratio is 104*8+5=837 (both 32-bit floats).
                /// </summary>
                private static readonly uint[] _constraintsTypeFieldTags = new uint[] { 837, 829, 816, 800, 808 };

                /// <summary>
                /// Each field pairs a has-flag with a value slot, and the getter returns the slot's
                /// initializer while the flag is false. For example, TrackRotation reads true on an
                /// empty message even though HasTrackRotation is false.
                /// </summary>
                public const int TrackRotationFieldNumber = 100;
                private bool hasTrackRotation;
                private bool trackRotation_ = true;

                public const int TrackSizeFieldNumber = 101;
                private bool hasTrackSize;
                private bool trackSize_ = true;

                public const int TrackAspectFieldNumber = 102;
                private bool hasTrackAspect;
                /// <summary>
                /// Unlike the two fields above, this slot starts false.
                /// </summary>
                private bool trackAspect_;

                public const int SizeFieldNumber = 103;
                private bool hasSize;
                private float size_ = 1F;

                public const int AspectRatioFieldNumber = 104;
                private bool hasAspectRatio;
                private float aspectRatio_ = 1.7778F;
                /// <summary>
                /// Cached byte count for SerializedSize; -1 means it has not been computed yet.
                /// </summary>
                private int memoizedSerializedSize = -1;

                /// <summary>
                /// The constructor is private, so instances come only from the builder, parsing or
                /// DefaultInstance.
                /// </summary>
                private constraints_type() { }

                public static constraints_type DefaultInstance {
                  get { return defaultInstance; }
                }

                public override constraints_type DefaultInstanceForType {
                  get { return DefaultInstance; }
                }

                protected override constraints_type ThisMessage {
                  get { return this; }
                }


                public bool HasTrackRotation {
                  get { return hasTrackRotation; }
                }
                public bool TrackRotation {
                  get { return trackRotation_; }
                }

                public bool HasTrackSize {
                  get { return hasTrackSize; }
                }
                public bool TrackSize {
                  get { return trackSize_; }
                }

                public bool HasTrackAspect {
                  get { return hasTrackAspect; }
                }
                public bool TrackAspect {
                  get { return trackAspect_; }
                }

                public bool HasSize {
                  get { return hasSize; }
                }
                public float Size {
                  get { return size_; }
                }

                public bool HasAspectRatio {
                  get { return hasAspectRatio; }
                }
                public float AspectRatio {
                  get { return aspectRatio_; }
                }

                /// <summary>
                /// No field here is required, so every instance counts as initialized, including
                /// the default.
                /// </summary>
                public override bool IsInitialized {
                  get {
                    return true;
                  }
                }

                /// <summary>
                /// Writes only fields whose has-flag is set, in field-number order 100 through 104.
                /// Each write indexes field_names for its own name, for example index 3 is
                /// track_rotation. Reading SerializedSize first fills the size cache.
                /// </summary>
                public override void WriteTo(Google.ProtocolBuffers.ICodedOutputStream output) {
                  int size = SerializedSize;
                  string[] field_names = _constraintsTypeFieldNames;
                  if (hasTrackRotation) {
                    output.WriteBool(100, field_names[3], TrackRotation);
                  }
                  if (hasTrackSize) {
                    output.WriteBool(101, field_names[4], TrackSize);
                  }
                  if (hasTrackAspect) {
                    output.WriteBool(102, field_names[2], TrackAspect);
                  }
                  if (hasSize) {
                    output.WriteFloat(103, field_names[1], Size);
                  }
                  if (hasAspectRatio) {
                    output.WriteFloat(104, field_names[0], AspectRatio);
                  }
                }

                /// <summary>
                /// Returns the cached count when one exists; otherwise it sums the encoded size of
                /// each present field. For example, with only track_rotation and size set: a
                /// two-byte tag plus one byte for the bool, and a two-byte tag plus four bytes for
                /// the float, gives 9.
                /// </summary>
                public override int SerializedSize {
                  get {
                    int size = memoizedSerializedSize;
                    if (size != -1) {
                      return size;
                    }

                    size = 0;
                    if (hasTrackRotation) {
                      size += Google.ProtocolBuffers.CodedOutputStream.ComputeBoolSize(100, TrackRotation);
                    }
                    if (hasTrackSize) {
                      size += Google.ProtocolBuffers.CodedOutputStream.ComputeBoolSize(101, TrackSize);
                    }
                    if (hasTrackAspect) {
                      size += Google.ProtocolBuffers.CodedOutputStream.ComputeBoolSize(102, TrackAspect);
                    }
                    if (hasSize) {
                      size += Google.ProtocolBuffers.CodedOutputStream.ComputeFloatSize(103, Size);
                    }
                    if (hasAspectRatio) {
                      size += Google.ProtocolBuffers.CodedOutputStream.ComputeFloatSize(104, AspectRatio);
                    }
                    // The total is cached here, so later calls skip the summing.
                    memoizedSerializedSize = size;
                    return size;
                  }
                }
                /// <summary>
                /// Starts from the type's hash and XORs in each present field's value hash, so
                /// unset fields add nothing. Messages that compare Equal therefore produce the same
                /// hash.
                /// </summary>
                public override int GetHashCode() {
                  int hash = GetType().GetHashCode();
                  if (hasTrackRotation) hash ^= trackRotation_.GetHashCode();
                  if (hasTrackSize) hash ^= trackSize_.GetHashCode();
                  if (hasTrackAspect) hash ^= trackAspect_.GetHashCode();
                  if (hasSize) hash ^= size_.GetHashCode();
                  if (hasAspectRatio) hash ^= aspectRatio_.GetHashCode();
                  return hash;
                }

                /// <summary>
                /// Two messages are equal only when every field has the same presence flag and,
                /// where present, the same value. An explicitly set field holding its default is
                /// not equal to an unset one, and float.Equals treats NaN as equal to NaN.
                /// </summary>
                public override bool Equals(object obj) {
                  constraints_type other = obj as constraints_type;
                  if (other == null) return false;
                  if (hasTrackRotation != other.hasTrackRotation || (hasTrackRotation && !trackRotation_.Equals(other.trackRotation_))) return false;
                  if (hasTrackSize != other.hasTrackSize || (hasTrackSize && !trackSize_.Equals(other.trackSize_))) return false;
                  if (hasTrackAspect != other.hasTrackAspect || (hasTrackAspect && !trackAspect_.Equals(other.trackAspect_))) return false;
                  if (hasSize != other.hasSize || (hasSize && !size_.Equals(other.size_))) return false;
                  if (hasAspectRatio != other.hasAspectRatio || (hasAspectRatio && !aspectRatio_.Equals(other.aspectRatio_))) return false;
                  return true;
                }

                /// <summary>
                /// Passes each field's wire name and has-flag along with its value, in field-number
                /// order.
                /// </summary>
                public override void PrintTo(global::System.IO.TextWriter writer) {
                  PrintField("track_rotation", hasTrackRotation, trackRotation_, writer);
                  PrintField("track_size", hasTrackSize, trackSize_, writer);
                  PrintField("track_aspect", hasTrackAspect, trackAspect_, writer);
                  PrintField("size", hasSize, size_, writer);
                  PrintField("aspect_ratio", hasAspectRatio, aspectRatio_, writer);
                }
                /// <summary>
                /// Each ParseFrom and ParseDelimitedFrom overload creates a fresh builder, merges
                /// the input into it and returns the built message. The delimited forms read one
                /// length-prefixed message from the stream.
                /// </summary>
                public static constraints_type ParseFrom(Google.ProtocolBuffers.ByteString data) {
                  return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static constraints_type ParseFrom(Google.ProtocolBuffers.ByteString data, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
                }
                public static constraints_type ParseFrom(byte[] data) {
                  return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static constraints_type ParseFrom(byte[] data, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
                }
                public static constraints_type ParseFrom(global::System.IO.Stream input) {
                  return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                public static constraints_type ParseFrom(global::System.IO.Stream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
                }
                public static constraints_type ParseDelimitedFrom(global::System.IO.Stream input) {
                  return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
                }
                public static constraints_type ParseDelimitedFrom(global::System.IO.Stream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
                }
                public static constraints_type ParseFrom(Google.ProtocolBuffers.ICodedInputStream input) {
                  return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                public static constraints_type ParseFrom(Google.ProtocolBuffers.ICodedInputStream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
                }
                /// <summary>
                /// Returns the same instance unchanged. Read-only status is tracked by the
                /// builder's flag, not by the message.
                /// </summary>
                private constraints_type MakeReadOnly() {
                  return this;
                }

                /// <summary>
                /// CreateBuilder() starts from the default instance. CreateBuilder(prototype) and
                /// ToBuilder start from an existing message, which stays shared until the first
                /// write copies it.
                /// </summary>
                public static Builder CreateBuilder() { return new Builder(); }
                public override Builder ToBuilder() { return CreateBuilder(this); }
                public override Builder CreateBuilderForType() { return new Builder(); }
                public static Builder CreateBuilder(constraints_type prototype) {
                  return new Builder(prototype);
                }

                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public sealed partial class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<constraints_type, Builder> {
                  /// <summary>
                  /// True while result may be shared with other holders and must be copied before
                  /// any write.
                  /// </summary>
                  private bool resultIsReadOnly;
                  private constraints_type result;

                  protected override Builder ThisBuilder {
                    get { return this; }
                  }

                  /// <summary>
                  /// A new builder points at the shared default instance and copies it only on the
                  /// first write.
                  /// </summary>
                  public Builder() {
                    result = constraints_type.DefaultInstance;
                    resultIsReadOnly = true;
                  }
                  /// <summary>
                  /// The prototype is shared, not copied, until PrepareBuilder runs.
                  /// </summary>
                  internal Builder(constraints_type cloneFrom) {
                    result = cloneFrom;
                    resultIsReadOnly = true;
                  }

                  /// <summary>
                  /// This is the copy-on-write step. When result is shared, a new private message
                  /// is created and the old one merged into it. The flag is cleared before
                  /// MergeFrom, because MergeFrom calls PrepareBuilder itself and would otherwise
                  /// recurse. Merging from the default instance returns early, so a fresh builder's
                  /// first write costs only the allocation.
                  /// </summary>
                  private constraints_type PrepareBuilder() {
                    if (resultIsReadOnly) {
                      constraints_type original = result;
                      result = new constraints_type();
                      resultIsReadOnly = false;
                      MergeFrom(original);
                    }
                    return result;
                  }

                  public override bool IsInitialized {
                    get { return result.IsInitialized; }
                  }

                  /// <summary>
                  /// Getting the message being built forces the private copy, since the caller may
                  /// write to it.
                  /// </summary>
                  protected override constraints_type MessageBeingBuilt {
                    get { return PrepareBuilder(); }
                  }

                  /// <summary>
                  /// Resets without allocating by pointing back at the shared default instance.
                  /// </summary>
                  public override Builder Clear() {
                    result = constraints_type.DefaultInstance;
                    resultIsReadOnly = true;
                    return this;
                  }

                  /// <summary>
                  /// A read-only result can be shared by both builders, since each one copies
                  /// before writing. A private result is copied through MergeFrom, so the two
                  /// builders never write to the same object.
                  /// </summary>
                  public override Builder Clone() {
                    if (resultIsReadOnly) {
                      return new Builder(result);
                    } else {
                      return new Builder().MergeFrom(result);
                    }
                  }

                  public override constraints_type DefaultInstanceForType {
                    get { return global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.DefaultInstance; }
                  }

                  /// <summary>
                  /// Hands out result and marks it read-only, so a later write on this builder
                  /// copies first instead of changing the message already returned. Calling it
                  /// twice with no writes in between returns the same instance.
                  /// </summary>
                  public override constraints_type BuildPartial() {
                    if (resultIsReadOnly) {
                      return result;
                    }
                    resultIsReadOnly = true;
                    return result.MakeReadOnly();
                  }

                  /// <summary>
                  /// Same-type messages go to the field-wise merge; any other message goes to the
                  /// base implementation.
                  /// </summary>
                  public override Builder MergeFrom(Google.ProtocolBuffers.IMessageLite other) {
                    if (other is constraints_type) {
                      return MergeFrom((constraints_type)other);
                    } else {
                      base.MergeFrom(other);
                      return this;
                    }
                  }

                  /// <summary>
                  /// Copies only fields the other message has set, so its unset fields never
                  /// overwrite values here. The default instance is skipped by reference, since it
                  /// has no fields set.
                  /// </summary>
                  public override Builder MergeFrom(constraints_type other) {
                    if (other == global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.DefaultInstance) return this;
                    PrepareBuilder();
                    if (other.HasTrackRotation) {
                      TrackRotation = other.TrackRotation;
                    }
                    if (other.HasTrackSize) {
                      TrackSize = other.TrackSize;
                    }
                    if (other.HasTrackAspect) {
                      TrackAspect = other.TrackAspect;
                    }
                    if (other.HasSize) {
                      Size = other.Size;
                    }
                    if (other.HasAspectRatio) {
                      AspectRatio = other.AspectRatio;
                    }
                    return this;
                  }

                  /// <summary>
                  /// Parses with an empty extension registry.
                  /// </summary>
                  public override Builder MergeFrom(Google.ProtocolBuffers.ICodedInputStream input) {
                    return MergeFrom(input, Google.ProtocolBuffers.ExtensionRegistry.Empty);
                  }
                  #pragma warning disable 0675
                  /// <summary>
                  /// Reads tag after tag until the input ends. A zero tag with a field name comes
                  /// from name-keyed input: the name is looked up in the sorted name table and
                  /// replaced by its wire tag, and an unknown name goes to ParseUnknownField and is
                  /// skipped. A plain zero tag throws, and an end-group tag stops reading so that
                  /// an enclosing group parse can continue.
                  /// </summary>
                  public override Builder MergeFrom(Google.ProtocolBuffers.ICodedInputStream input, Google.ProtocolBuffers.ExtensionRegistry extensionRegistry) {
                    PrepareBuilder();
                    uint tag;
                    string field_name;
                    while (input.ReadTag(out tag, out field_name)) {
                      if(tag == 0 && field_name != null) {
                        // For example, the name "size" is found at index 1, so the tag becomes 829
                        // and is handled by the float case below.
                        int field_ordinal = global::System.Array.BinarySearch(_constraintsTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                        if(field_ordinal >= 0)
                          tag = _constraintsTypeFieldTags[field_ordinal];
                        else {
                          ParseUnknownField(input, extensionRegistry, tag, field_name);
                          continue;
                        }
                      }
                      switch (tag) {
                        case 0: {
                          throw Google.ProtocolBuffers.InvalidProtocolBufferException.InvalidTag();
                        }
                        default: {
                          if (Google.ProtocolBuffers.WireFormat.IsEndGroupTag(tag)) {
                            return this;
                          }
                          // Unrecognised numeric tags are passed on rather than rejected, so input
                          // carrying newer fields still parses.
                          ParseUnknownField(input, extensionRegistry, tag, field_name);
                          break;
                        }
                        case 800: {
                          // Each read stores into the value slot and sets the has-flag from the
                          // read's return value.
                          result.hasTrackRotation = input.ReadBool(ref result.trackRotation_);
                          break;
                        }
                        case 808: {
                          result.hasTrackSize = input.ReadBool(ref result.trackSize_);
                          break;
                        }
                        case 816: {
                          result.hasTrackAspect = input.ReadBool(ref result.trackAspect_);
                          break;
                        }
                        case 829: {
                          // Cases 829 and 837 carry the 32-bit wire type, matching the float
                          // fields 103 and 104.
                          result.hasSize = input.ReadFloat(ref result.size_);
                          break;
                        }
                        case 837: {
                          result.hasAspectRatio = input.ReadFloat(ref result.aspectRatio_);
                          break;
                        }
                      }
                    }

                    return this;
                  }


                  /// <summary>
                  /// Reads result directly, without forcing a copy.
                  /// </summary>
                  public bool HasTrackRotation {
                    get { return result.hasTrackRotation; }
                  }
                  /// <summary>
                  /// The setter delegates to SetTrackRotation, the same path MergeFrom uses when it
                  /// copies this field.
                  /// </summary>
                  public bool TrackRotation {
                    get { return result.TrackRotation; }
                    set { SetTrackRotation(value); }
                  }
                }
                /// <summary>
                /// Reading SwitcherInputSettings.Descriptor runs that class's static initialization
                /// before this type is used. The result of the comparison itself is discarded.
                /// </summary>
                static constraints_type() {
                  object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
                }
              }
              
            }

          }
        }

      }
    }

  }
}
