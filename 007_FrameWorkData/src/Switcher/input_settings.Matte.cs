/*
 * Holds the optional spill-suppression values (a tolerance and a smoothness float) and the matte
 * builder's parsing and property code, built on the protocol-buffers-lite library. Messages are
 * read-only once built, and every change goes through a Builder. A Builder shares an existing
 * read-only message until its first edit, then PrepareBuilder copies it. Parsing runs from the
 * static ParseFrom helpers into Builder.MergeFrom, which maps wire tags or field names to fields
 * and sets a has-flag for each field it reads. The matte builder reads its nested color,
 * spill-suppression and garbage-matte values through sub-builders and merges them into any value
 * already present. Spill suppression writes, hashes and compares only the fields whose has-flag is
 * set.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {
  #region Messages
  public sealed partial class input_settings : pb::GeneratedMessageLite<input_settings, input_settings.Builder> {
    #region Nested types
    public static partial class Types {
      #region Messages
      public sealed partial class matte_type : pb::GeneratedMessageLite<matte_type, matte_type.Builder> {
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          #region Messages
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class spill_suppression_type : pb::GeneratedMessageLite<spill_suppression_type, spill_suppression_type.Builder> {
            /// <summary>
            /// Shared empty message with no field set. DefaultInstance, a new Builder and Clear all
            /// point at this one object, and the typed MergeFrom compares against it by reference
            /// to skip merges that have nothing to copy.
            /// </summary>
            private static readonly spill_suppression_type defaultInstance = new spill_suppression_type().MakeReadOnly();
            /// <summary>
            /// Names are sorted by ordinal string order, not by field number, because the parser
            /// looks them up with Array.BinarySearch; any added name must keep the array sorted.
            /// </summary>
            private static readonly string[] _spillSuppressionTypeFieldNames = new string[] { "smoothness", "tolerance" };
            /// <summary>
            /// Wire tags parallel to the names array, index for index. 813 is field 101 shifted
            /// left by three (808) plus wire type 5 for a 32-bit float, and 805 is field 100 built
            /// the same way (800 + 5).
            /// </summary>
            private static readonly uint[] _spillSuppressionTypeFieldTags = new uint[] { 813, 805 };
            
            #region Constructors
            /// <summary>
            /// Private, so instances come only from the default instance or from a Builder.
            /// </summary>
            private spill_suppression_type() { }
            #endregion
            
            public static spill_suppression_type DefaultInstance {
              get {
                return defaultInstance;
              }
            }
            
            public override spill_suppression_type DefaultInstanceForType {
              get {
                return DefaultInstance;
              }
            }
            
            protected override spill_suppression_type ThisMessage {
              get {
                return this;
              }
            }
            
            /// <summary>
            /// Each optional field pairs a has-flag with its value, and the flag, not the value,
            /// decides whether the field is written, hashed, compared or merged. A tolerance
            /// explicitly set to 0 therefore differs from one never set, and only the builder
            /// writes these fields.
            /// </summary>
            public const int ToleranceFieldNumber = 100;
            private bool hasTolerance;
            private float tolerance_;
            public bool HasTolerance {
              get { return hasTolerance; }
            }
            public float Tolerance {
              get { return tolerance_; }
            }
            
            public const int SmoothnessFieldNumber = 101;
            private bool hasSmoothness;
            private float smoothness_;
            public bool HasSmoothness {
              get { return hasSmoothness; }
            }
            public float Smoothness {
              get { return smoothness_; }
            }
            
            /// <summary>
            /// No field is required, so every instance, including the empty default, counts as
            /// complete.
            /// </summary>
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            /// <summary>
            /// Writes tolerance before smoothness, in field-number order, and skips any field whose
            /// has-flag is false. field_names[1] is "tolerance" because the names array is sorted
            /// by name, not by field number.
            /// </summary>
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _spillSuppressionTypeFieldNames;
              if (hasTolerance) {
                output.WriteFloat(100, field_names[1], Tolerance);
              }
              if (hasSmoothness) {
                output.WriteFloat(101, field_names[0], Smoothness);
              }
            }
            
            /// <summary>
            /// Computed once and cached. Each set float costs a two-byte varint tag (805 and 813
            /// are both above 127) plus four data bytes, so a message with both fields set is 6 + 6
            /// = 12 bytes and the empty default is 0.
            /// </summary>
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasTolerance) {
                  size += pb::CodedOutputStream.ComputeFloatSize(100, Tolerance);
                }
                if (hasSmoothness) {
                  size += pb::CodedOutputStream.ComputeFloatSize(101, Smoothness);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            /// <summary>
            /// -1 marks the size as not yet computed; a real size is never negative, so the two
            /// cannot collide.
            /// </summary>
            private int memoizedSerializedSize = -1;
            
            /// <summary>
            /// Starts from the type's hash and XORs in each set field. Unset fields add nothing, so
            /// two messages that are equal under Equals also hash the same.
            /// </summary>
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasTolerance) hash ^= tolerance_.GetHashCode();
              if (hasSmoothness) hash ^= smoothness_.GetHashCode();
              return hash;
            }
            
            /// <summary>
            /// Equal only to another spill_suppression_type with the same has-flags and, for each
            /// present field, the same value. Using float.Equals treats NaN as equal to NaN, unlike
            /// ==.
            /// </summary>
            public override bool Equals(object obj) {
              spill_suppression_type other = obj as spill_suppression_type;
              if (other == null) return false;
              if (hasTolerance != other.hasTolerance || (hasTolerance && !tolerance_.Equals(other.tolerance_))) return false;
              if (hasSmoothness != other.hasSmoothness || (hasSmoothness && !smoothness_.Equals(other.smoothness_))) return false;
              return true;
            }
            
            /// <summary>
            /// Passes tolerance then smoothness, in field-number order, each with its has-flag, to
            /// the base PrintField helper.
            /// </summary>
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("tolerance", hasTolerance, tolerance_, writer);
              PrintField("smoothness", hasSmoothness, smoothness_, writer);
            }
            #region MessageLite methods
            
            /// <summary>
            /// Each ParseFrom overload merges the input into a fresh builder and returns
            /// BuildParsed. The overloads differ only in the input source and in whether an
            /// extension registry is passed.
            /// </summary>
            public static spill_suppression_type ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }
            public static spill_suppression_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }
            public static spill_suppression_type ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }
            public static spill_suppression_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }
            public static spill_suppression_type ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }
            public static spill_suppression_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }
            /// <summary>
            /// Delimited variants read a length-prefixed message, so several messages can be read
            /// one after another from the same stream.
            /// </summary>
            public static spill_suppression_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }
            public static spill_suppression_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }
            public static spill_suppression_type ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }
            public static spill_suppression_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }
            /// <summary>
            /// Nothing is frozen on the instance itself; read-only status lives in the builder's
            /// resultIsReadOnly flag, and the builder copies before any later edit.
            /// </summary>
            private spill_suppression_type MakeReadOnly() {
              return this;
            }
            /// <summary>
            /// CreateBuilder() starts from the empty default. ToBuilder and
            /// CreateBuilder(prototype) start a builder that shares the given instance until its
            /// first change.
            /// </summary>
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(spill_suppression_type prototype) {
              return new Builder(prototype);
            }
            
            #endregion
            
            /// <summary>
            /// Reads SwitcherInputSettings.Descriptor and discards the result; the access alone
            /// makes that class's static initialization run before this type is used.
            /// </summary>
            static spill_suppression_type() {
              object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<spill_suppression_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              #region Constructors
              /// <summary>
              /// Both constructors start by sharing an existing read-only message instead of
              /// allocating one; PrepareBuilder copies it on the first change.
              /// </summary>
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(spill_suppression_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              #endregion
              
              /// <summary>
              /// True while result is shared: with the default instance, with a prototype, or with
              /// a message already handed out by BuildPartial. It must be cleared before result is
              /// written to.
              /// </summary>
              private bool resultIsReadOnly;
              private spill_suppression_type result;
              
              /// <summary>
              /// Copy-on-write step, run before every change. The flag is cleared before
              /// MergeFrom(original) because that MergeFrom calls PrepareBuilder again; with the
              /// flag still set it would copy again without end. Example: new
              /// Builder(msg).SetTolerance(0.5f) copies msg's set fields into a new instance, then
              /// sets tolerance, and leaves msg unchanged.
              /// </summary>
              private spill_suppression_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  spill_suppression_type original = result;
                  result = new spill_suppression_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              /// <summary>
              /// Routing through PrepareBuilder means the base class always gets a writable copy,
              /// never the shared instance.
              /// </summary>
              protected override spill_suppression_type MessageBeingBuilt {
                get { return PrepareBuilder(); }
              }
              
              /// <summary>
              /// Drops the working copy and shares the default instance again, rather than
              /// resetting fields one by one.
              /// </summary>
              public override Builder Clear() {
                result = DefaultInstance;
                resultIsReadOnly = true;
                return this;
              }
              
              /// <summary>
              /// A shared read-only result can also be shared with the new builder. A writable one
              /// is copied field by field, so the two builders never change the same object.
              /// </summary>
              public override Builder Clone() {
                if (resultIsReadOnly) {
                  return new Builder(result);
                } else {
                  return new Builder().MergeFrom(result);
                }
              }
              
              public override spill_suppression_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.DefaultInstance; }
              }
              
              /// <summary>
              /// Returns the shared instance as is when nothing was changed. Otherwise it marks the
              /// working copy read-only and hands it out, so the next change on this builder makes
              /// a fresh copy instead of altering the returned message.
              /// </summary>
              public override spill_suppression_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              /// <summary>
              /// Dispatches to the typed overload when the types match; any other message type goes
              /// to the base implementation.
              /// </summary>
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is spill_suppression_type) {
                  return MergeFrom((spill_suppression_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              /// <summary>
              /// Copies only the fields that are set on other, so fields set here but not on other
              /// are kept. Merging {smoothness = 0.5} into {tolerance = 0.2} gives {tolerance =
              /// 0.2, smoothness = 0.5}, and a field set on both takes other's value.
              /// </summary>
              public override Builder MergeFrom(spill_suppression_type other) {
                if (other == global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasTolerance) {
                  Tolerance = other.Tolerance;
                }
                if (other.HasSmoothness) {
                  Smoothness = other.Smoothness;
                }
                return this;
              }
              
              public override Builder MergeFrom(pb::ICodedInputStream input) {
                return MergeFrom(input, pb::ExtensionRegistry.Empty);
              }
              
              /// <summary>
              /// Reads tags until ReadTag reports none left or an end-group tag closes an enclosing
              /// group. If a field occurs again in the input, the later value overwrites the
              /// earlier one.
              /// </summary>
              public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                PrepareBuilder();
                uint tag;
                string field_name;
                while (input.ReadTag(out tag, out field_name)) {
                  // Tag 0 with a field name means the input named the field instead of giving a
                  // tag. The name is mapped to its wire tag: "tolerance" is found at index 1 and
                  // becomes 805.
                  if(tag == 0 && field_name != null) {
                    int field_ordinal = global::System.Array.BinarySearch(_spillSuppressionTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _spillSuppressionTypeFieldTags[field_ordinal];
                    else {
                      // BinarySearch returns a negative index for a name not in the array; such a
                      // field goes to ParseUnknownField, and the loop moves on.
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      continue;
                    }
                  }
                  switch (tag) {
                    case 0: {
                      // Tag 0 without a name is not a valid field tag, so parsing stops with an
                      // exception.
                      throw pb::InvalidProtocolBufferException.InvalidTag();
                    }
                    default: {
                      // An end-group tag ends this message when it was read as a group inside
                      // another message; returning lets the outer parser continue.
                      if (pb::WireFormat.IsEndGroupTag(tag)) {
                        return this;
                      }
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      break;
                    }
                    case 805: {
                      // ReadFloat fills the field by reference, and its return value becomes the
                      // has-flag.
                      result.hasTolerance = input.ReadFloat(ref result.tolerance_);
                      break;
                    }
                    case 813: {
                      result.hasSmoothness = input.ReadFloat(ref result.smoothness_);
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              #region Properties
              public bool HasTolerance {
                get { return result.hasTolerance; }
              }
              public float Tolerance {
                get { return result.Tolerance; }
                // Assigning the property is the same as calling SetTolerance, copy-on-write
                // included.
                set { SetTolerance(value); }
              }
              /// <summary>
              /// Each setter first copies a shared result, then sets both the value and its
              /// has-flag, and returns the builder so calls can be chained.
              /// </summary>
              public Builder SetTolerance(float value) {
                PrepareBuilder();
                result.hasTolerance = true;
                result.tolerance_ = value;
                return this;
              }
              /// <summary>
              /// Clears the has-flag, so the field is no longer written, hashed or compared, and
              /// resets the stored value to 0.
              /// </summary>
              public Builder ClearTolerance() {
                PrepareBuilder();
                result.hasTolerance = false;
                result.tolerance_ = 0F;
                return this;
              }
              
              public bool HasSmoothness {
                get { return result.hasSmoothness; }
              }
              public float Smoothness {
                get { return result.Smoothness; }
                set { SetSmoothness(value); }
              }
              public Builder SetSmoothness(float value) {
                PrepareBuilder();
                result.hasSmoothness = true;
                result.smoothness_ = value;
                return this;
              }
              #endregion
              
            }
          }
          
          #endregion
        }
        #endregion
        
        public sealed partial class Builder : pb::GeneratedBuilderLite<matte_type, Builder> {
            
            /// <summary>
            /// Parses the matte message in the same way as the spill-suppression builder. Names map
            /// to tags through _matteTypeFieldNames and _matteTypeFieldTags, which must be sorted
            /// and parallel in the same way. Scalar fields are read in place, and the three nested
            /// messages are read through sub-builders.
            /// </summary>
            public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              PrepareBuilder();
              uint tag;
              string field_name;
              while (input.ReadTag(out tag, out field_name)) {
                if(tag == 0 && field_name != null) {
                  int field_ordinal = global::System.Array.BinarySearch(_matteTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                  if(field_ordinal >= 0)
                    tag = _matteTypeFieldTags[field_ordinal];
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
                  // Bool fields use wire type 0: 800 is field 100 shifted left by three, and 808
                  // is field 101.
                  case 800: {
                    result.hasEnabled = input.ReadBool(ref result.enabled_);
                    break;
                  }
                  case 808: {
                    result.hasUseLivematteUltra = input.ReadBool(ref result.useLivematteUltra_);
                    break;
                  }
                  // 882 is field 110 with wire type 2 (880 + 2), a length-delimited nested
                  // message. A color already present seeds the sub-builder, so a second occurrence
                  // in the input merges into the first instead of replacing it. Assigning Color
                  // goes through SetColor, which also sets the has-flag.
                  case 882: {
                    global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder();
                    if (result.hasColor) {
                      subBuilder.MergeFrom(Color);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    Color = subBuilder.BuildPartial();
                    break;
                  }
                  // 920 is field 115 as a bool (115 shifted left by three, wire type 0).
                  case 920: {
                    result.hasLuminanceKey = input.ReadBool(ref result.luminanceKey_);
                    break;
                  }
                  // 962 is field 120 as a nested message (960 + 2). It merges into any spill
                  // suppression already read, in the same way as color.
                  case 962: {
                    global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.CreateBuilder();
                    if (result.hasSpillSuppression) {
                      subBuilder.MergeFrom(SpillSuppression);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    SpillSuppression = subBuilder.BuildPartial();
                    break;
                  }
                  // Float fields use wire type 5: 1045, 1053 and 1061 are fields 130, 131 and 132
                  // (1040 + 5, 1048 + 5, 1056 + 5).
                  case 1045: {
                    result.hasToleranceC = input.ReadFloat(ref result.toleranceC_);
                    break;
                  }
                  case 1053: {
                    result.hasToleranceY = input.ReadFloat(ref result.toleranceY_);
                    break;
                  }
                  case 1061: {
                    result.hasSmoothness = input.ReadFloat(ref result.smoothness_);
                    break;
                  }
                  // 1122 is field 140 as a nested message (1120 + 2). The garbage matte merges
                  // into an existing one in the same way as the other nested fields.
                  case 1122: {
                    global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.CreateBuilder();
                    if (result.hasGarbageMatte) {
                      subBuilder.MergeFrom(GarbageMatte);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    GarbageMatte = subBuilder.BuildPartial();
                    break;
                  }
                }
              }
              
              return this;
            }
            
            
            #region Properties
            /// <summary>
            /// Has-flags and values are read straight from result without PrepareBuilder, so
            /// reading never triggers a copy.
            /// </summary>
            public bool HasEnabled {
              get { return result.hasEnabled; }
            }
            public bool Enabled {
              get { return result.Enabled; }
              set { SetEnabled(value); }
            }
            public Builder SetEnabled(bool value) {
              PrepareBuilder();
              result.hasEnabled = true;
              result.enabled_ = value;
              return this;
            }
            public Builder ClearEnabled() {
              PrepareBuilder();
              result.hasEnabled = false;
              result.enabled_ = false;
              return this;
            }
            
            public bool HasUseLivematteUltra {
              get { return result.hasUseLivematteUltra; }
            }
            public bool UseLivematteUltra {
              get { return result.UseLivematteUltra; }
              set { SetUseLivematteUltra(value); }
            }
            public Builder SetUseLivematteUltra(bool value) {
              PrepareBuilder();
              result.hasUseLivematteUltra = true;
              result.useLivematteUltra_ = value;
              return this;
            }
            public Builder ClearUseLivematteUltra() {
              PrepareBuilder();
              result.hasUseLivematteUltra = false;
              result.useLivematteUltra_ = false;
              return this;
            }
            
            public bool HasColor {
              get { return result.hasColor; }
            }
            public global::FrameWork.Data.Switcher.input_settings.Types.color_type Color {
              get { return result.Color; }
              set { SetColor(value); }
            }
            /// <summary>
            /// Rejects null before PrepareBuilder runs, so a failed call leaves the builder exactly
            /// as it was.
            /// </summary>
            public Builder SetColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              result.hasColor = true;
              result.color_ = value;
              return this;
            }
            /// <summary>
            /// Calls Build on builderForValue at this moment and stores the message it returns.
            /// </summary>
            public Builder SetColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder builderForValue) {
              pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
              PrepareBuilder();
              result.hasColor = true;
              result.color_ = builderForValue.Build();
              return this;
            }
            /// <summary>
            /// Merges field by field through a color_type builder only when a color is set and is
            /// not the shared default instance. Otherwise value simply replaces the stored
            /// reference. Either way the has-flag ends up set.
            /// </summary>
            public Builder MergeColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              if (result.hasColor &&
                  result.color_ != global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance) {
                  result.color_ = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder(result.color_).MergeFrom(value).BuildPartial();
              } else {
                result.color_ = value;
              }
              result.hasColor = true;
              return this;
            }
            /// <summary>
            /// Clears the has-flag and sets the stored reference to null instead of to the default
            /// instance.
            /// </summary>
            public Builder ClearColor() {
              PrepareBuilder();
              result.hasColor = false;
              result.color_ = null;
              return this;
            }
            
            public bool HasLuminanceKey {
              get { return result.hasLuminanceKey; }
            }
            public bool LuminanceKey {
              get { return result.LuminanceKey; }
              set { SetLuminanceKey(value); }
            }
            public Builder SetLuminanceKey(bool value) {
              PrepareBuilder();
              result.hasLuminanceKey = true;
              result.luminanceKey_ = value;
              return this;
            }
            public Builder ClearLuminanceKey() {
              PrepareBuilder();
              result.hasLuminanceKey = false;
              result.luminanceKey_ = false;
              return this;
            }
            
            public bool HasSpillSuppression {
              get { return result.hasSpillSuppression; }
            }
            public global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type SpillSuppression {
              get { return result.SpillSuppression; }
              set { SetSpillSuppression(value); }
            }
            /// <summary>
            /// Same null check and copy-on-write order as SetColor, then stores the message and
            /// sets its has-flag.
            /// </summary>
            public Builder SetSpillSuppression(global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              result.hasSpillSuppression = true;
              result.spillSuppression_ = value;
              return this;
            }
            /// <summary>
            /// Builds builderForValue now and stores that message, after the null check.
            /// </summary>
            public Builder SetSpillSuppression(global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.Builder builderForValue) {
              pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
              PrepareBuilder();
              result.hasSpillSuppression = true;
              result.spillSuppression_ = builderForValue.Build();
              return this;
            }
            /// <summary>
            /// When a non-default spill suppression is already set, the two are combined with the
            /// typed MergeFrom above. An existing {tolerance = 0.2} merged with {smoothness = 0.5}
            /// ends with both fields set, and a field set in both takes value's number. Otherwise
            /// value is stored as given.
            /// </summary>
            public Builder MergeSpillSuppression(global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              if (result.hasSpillSuppression &&
                  result.spillSuppression_ != global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.DefaultInstance) {
                  result.spillSuppression_ = global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.CreateBuilder(result.spillSuppression_).MergeFrom(value).BuildPartial();
              } else {
                result.spillSuppression_ = value;
              }
              result.hasSpillSuppression = true;
              return this;
            }
            public Builder ClearSpillSuppression() {
              PrepareBuilder();
              result.hasSpillSuppression = false;
              result.spillSuppression_ = null;
              return this;
            }
            
            public bool HasToleranceC {
              get { return result.hasToleranceC; }
            }
            public float ToleranceC {
              get { return result.ToleranceC; }
              set { SetToleranceC(value); }
            }
            public Builder SetToleranceC(float value) {
              PrepareBuilder();
              result.hasToleranceC = true;
              result.toleranceC_ = value;
              return this;
            }
            /// <summary>
            /// Resets the stored value to 0.7F rather than to zero, so after clearing HasToleranceC
            /// is false while the field still holds a nonzero number.
            /// </summary>
            public Builder ClearToleranceC() {
              PrepareBuilder();
              result.hasToleranceC = false;
              result.toleranceC_ = 0.7F;
              return this;
            }
            
            public bool HasToleranceY {
              get { return result.hasToleranceY; }
            }
            public float ToleranceY {
              get { return result.ToleranceY; }
              set { SetToleranceY(value); }
            }
            public Builder SetToleranceY(float value) {
              PrepareBuilder();
              result.hasToleranceY = true;
              result.toleranceY_ = value;
              return this;
            }
            /// <summary>
            /// Resets to 0, unlike ToleranceC and Smoothness, which reset to nonzero values.
            /// </summary>
            public Builder ClearToleranceY() {
              PrepareBuilder();
              result.hasToleranceY = false;
              result.toleranceY_ = 0F;
              return this;
            }
            
            public bool HasSmoothness {
              get { return result.hasSmoothness; }
            }
            public float Smoothness {
              get { return result.Smoothness; }
              set { SetSmoothness(value); }
            }
            public Builder SetSmoothness(float value) {
              PrepareBuilder();
              result.hasSmoothness = true;
              result.smoothness_ = value;
              return this;
            }
            /// <summary>
            /// Resets the stored value to 0.3F, so a cleared smoothness still holds a nonzero
            /// number with its has-flag false.
            /// </summary>
            public Builder ClearSmoothness() {
              PrepareBuilder();
              result.hasSmoothness = false;
              result.smoothness_ = 0.3F;
              return this;
            }
            
            public bool HasGarbageMatte {
              get { return result.hasGarbageMatte; }
            }
            public global::FrameWork.Data.Switcher.input_settings.Types.cropping_type GarbageMatte {
              get { return result.GarbageMatte; }
              set { SetGarbageMatte(value); }
            }
            /// <summary>
            /// Null is rejected before anything changes, then the message is stored and its
            /// has-flag set.
            /// </summary>
            public Builder SetGarbageMatte(global::FrameWork.Data.Switcher.input_settings.Types.cropping_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              result.hasGarbageMatte = true;
              result.garbageMatte_ = value;
              return this;
            }
            public Builder SetGarbageMatte(global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder builderForValue) {
              pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
              PrepareBuilder();
              result.hasGarbageMatte = true;
              result.garbageMatte_ = builderForValue.Build();
              return this;
            }
            /// <summary>
            /// Merges into an existing non-default garbage matte through a cropping_type builder;
            /// otherwise value is stored directly. The has-flag is set in both cases.
            /// </summary>
            public Builder MergeGarbageMatte(global::FrameWork.Data.Switcher.input_settings.Types.cropping_type value) {
              pb::ThrowHelper.ThrowIfNull(value, "value");
              PrepareBuilder();
              if (result.hasGarbageMatte &&
                  result.garbageMatte_ != global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance) {
                  result.garbageMatte_ = global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.CreateBuilder(result.garbageMatte_).MergeFrom(value).BuildPartial();
              } else {
                result.garbageMatte_ = value;
              }
              result.hasGarbageMatte = true;
              return this;
            }
            /// <summary>
            /// Clears the has-flag and drops the stored reference.
            /// </summary>
            public Builder ClearGarbageMatte() {
              PrepareBuilder();
              result.hasGarbageMatte = false;
              result.garbageMatte_ = null;
              return this;
            }
            #endregion
            
        }
      }
      #endregion
      
    }
    #endregion
    
    #region Static variables
    #endregion
  }
  
  #endregion
  
}

#endregion Designer generated code
