/*
 * Holds a settings message for a simulated input, with its builder, and the enums and constraints
 * builder nested under the physical input type, all for a protocol buffers lite runtime. A built
 * message is never changed in place. A Builder first shares a read-only instance, either the
 * default or a prototype, copies it on the first change, and marks it read-only again in
 * BuildPartial, so the next change copies again. Parsing reads tags from a coded stream, turns
 * field names into tags when the stream gives names, and merges repeated nested messages. Writing
 * emits each present field in field-number order after computing a cached size.
 */
#pragma warning disable 1591, 0612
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
      public sealed partial class physical_input_type : pb::GeneratedMessageLite<physical_input_type, physical_input_type.Builder> {
        #region Nested types
        public static partial class Types {
          /// <summary>
          /// Each number has two names. Code that compares enum values treats frame_sync_type_on
          /// and FrameSyncOn as equal, because only the number is stored.
          /// </summary>
          public enum frame_sync_type_enum {
            frame_sync_type_off = 0,
            frame_sync_type_on = 1,
            frame_sync_type_on_with_jitter = 2,
            FrameSyncOff = 0,
            FrameSyncOn = 1,
            FrameSyncAuto = 2,
          }

          public sealed partial class object_tracking_type : pb::GeneratedMessageLite<object_tracking_type, object_tracking_type.Builder> {
            #region Nested types
            public static partial class Types {
              public enum preview_enum {
                preview_none = 0,
                preview_alpha = 1,
                preview_outline = 2,
                preview_all = 3,
                /// <summary>
                /// INPUT is the only value with a single name; the four values before it also get
                /// the upper-case aliases below.
                /// </summary>
                INPUT = 4,
                // The names the tracker control uses for the same values.
                PREVIEW_OFF = preview_none,
                PREVIEW_ALPHA = preview_alpha,
                PREVIEW_OUTLINE = preview_outline,
                PREVIEW_ALL = preview_all,
              }

              public sealed partial class constraints_type : pb::GeneratedMessageLite<constraints_type, constraints_type.Builder> {
                public sealed partial class Builder : pb::GeneratedBuilderLite<constraints_type, Builder> {
                  #region ConstraintsTypeType fields
                  /// <summary>
                  /// Each setter in this builder first calls PrepareBuilder so that result is a
                  /// private copy, then sets the presence flag and the value, and returns the
                  /// builder so calls can be chained.
                  /// </summary>
                  public Builder SetTrackRotation(bool value) {
                    PrepareBuilder();
                    result.hasTrackRotation = true;
                    result.trackRotation_ = value;
                    return this;
                  }
                  /// <summary>
                  /// Clearing drops the presence flag but stores true as the value, so the stored
                  /// field reads true rather than false after a clear.
                  /// </summary>
                  public Builder ClearTrackRotation() {
                    PrepareBuilder();
                    result.hasTrackRotation = false;
                    result.trackRotation_ = true;
                    return this;
                  }

                  /// <summary>
                  /// Presence is read straight from result without PrepareBuilder, so checking or
                  /// reading a field never forces a copy.
                  /// </summary>
                  public bool HasTrackSize {
                    get { return result.hasTrackSize; }
                  }
                  public bool TrackSize {
                    get { return result.TrackSize; }
                    set { SetTrackSize(value); }
                  }
                  public Builder SetTrackSize(bool value) {
                    PrepareBuilder();
                    result.hasTrackSize = true;
                    result.trackSize_ = value;
                    return this;
                  }
                  /// <summary>
                  /// As with rotation, a cleared size flag leaves the stored value at true.
                  /// </summary>
                  public Builder ClearTrackSize() {
                    PrepareBuilder();
                    result.hasTrackSize = false;
                    result.trackSize_ = true;
                    return this;
                  }

                  public bool HasTrackAspect {
                    get { return result.hasTrackAspect; }
                  }
                  public bool TrackAspect {
                    get { return result.TrackAspect; }
                    set { SetTrackAspect(value); }
                  }
                  public Builder SetTrackAspect(bool value) {
                    PrepareBuilder();
                    result.hasTrackAspect = true;
                    result.trackAspect_ = value;
                    return this;
                  }
                  /// <summary>
                  /// Unlike the two flags above, clearing aspect tracking stores false.
                  /// </summary>
                  public Builder ClearTrackAspect() {
                    PrepareBuilder();
                    result.hasTrackAspect = false;
                    result.trackAspect_ = false;
                    return this;
                  }

                  public bool HasSize {
                    get { return result.hasSize; }
                  }
                  public float Size {
                    get { return result.Size; }
                    set { SetSize(value); }
                  }
                  public Builder SetSize(float value) {
                    PrepareBuilder();
                    result.hasSize = true;
                    result.size_ = value;
                    return this;
                  }
                  /// <summary>
                  /// Clearing stores 1F as the value while the flag becomes false.
                  /// </summary>
                  public Builder ClearSize() {
                    PrepareBuilder();
                    result.hasSize = false;
                    result.size_ = 1F;
                    return this;
                  }

                  public bool HasAspectRatio {
                    get { return result.hasAspectRatio; }
                  }
                  public float AspectRatio {
                    get { return result.AspectRatio; }
                    set { SetAspectRatio(value); }
                  }
                  public Builder SetAspectRatio(float value) {
                    PrepareBuilder();
                    result.hasAspectRatio = true;
                    result.aspectRatio_ = value;
                    return this;
                  }
                  /// <summary>
                  /// Clearing stores 1.7778F as the value while the flag becomes false.
                  /// </summary>
                  public Builder ClearAspectRatio() {
                    PrepareBuilder();
                    result.hasAspectRatio = false;
                    result.aspectRatio_ = 1.7778F;
                    return this;
                  }
                  #endregion
                }
              }
            }
            #endregion
          }
        }
        #endregion
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]

      public sealed partial class simulated_input_type : pb::GeneratedMessageLite<simulated_input_type, simulated_input_type.Builder> {
        /// <summary>
        /// The constructor is private, so instances come only from the shared default instance and
        /// from the Builder.
        /// </summary>
        private simulated_input_type() { }
        /// <summary>
        /// The single shared empty message, with every presence flag false; builders start from it
        /// and MergeFrom compares against it by reference.
        /// </summary>
        private static readonly simulated_input_type defaultInstance = new simulated_input_type().MakeReadOnly();
        
        public static simulated_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override simulated_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override simulated_input_type ThisMessage {
          get { return this; }
        }
        
        /// <summary>
        /// Field numbers on the wire; the tags in _simulatedInputTypeFieldTags are built from these
        /// with the wire type in the low three bits.
        /// </summary>
        public const int GenerateAlphaFieldNumber = 90;
        /// <summary>
        /// Each field is paired with a has-flag, and that flag, not the value, decides whether the
        /// field is written, hashed, compared or merged.
        /// </summary>
        private bool hasGenerateAlpha;
        private bool generateAlpha_;
        public const int ProcampFieldNumber = 100;
        private bool hasProcamp;
        private global::FrameWork.Data.Switcher.input_settings.Types.procamp_type procamp_;
        public const int MatteFieldNumber = 110;
        private bool hasMatte;
        private global::FrameWork.Data.Switcher.input_settings.Types.matte_type matte_;
        public const int CropFieldNumber = 120;
        private bool hasCrop;
        private global::FrameWork.Data.Switcher.input_settings.Types.cropping_type crop_;
        public const int LutFieldNumber = 121;
        private bool hasLut;
        private global::FrameWork.Data.Switcher.display_settings.Types.lut_type lut_;

        public bool HasGenerateAlpha {
          get { return hasGenerateAlpha; }
        }
        public bool GenerateAlpha {
          get { return generateAlpha_; }
        }

        public bool HasProcamp {
          get { return hasProcamp; }
        }
        /// <summary>
        /// A null nested message reads as the nested type's default instance, so callers never get
        /// null even when the field is unset.
        /// </summary>
        public global::FrameWork.Data.Switcher.input_settings.Types.procamp_type Procamp {
          get { return procamp_ ?? global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance; }
        }

        public bool HasMatte {
          get { return hasMatte; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.matte_type Matte {
          get { return matte_ ?? global::FrameWork.Data.Switcher.input_settings.Types.matte_type.DefaultInstance; }
        }

        public bool HasCrop {
          get { return hasCrop; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.cropping_type Crop {
          get { return crop_ ?? global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance; }
        }

        public bool HasLut {
          get { return hasLut; }
        }
        public global::FrameWork.Data.Switcher.display_settings.Types.lut_type Lut {
          get { return lut_ ?? global::FrameWork.Data.Switcher.display_settings.Types.lut_type.DefaultInstance; }
        }

        /// <summary>
        /// No field is required, so a message of this type is always complete, even when it is
        /// empty.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// The names are in ordinal order so the parser can BinarySearch them, and each tag sits at
        /// the same index as its name. For example, generate_alpha is field 90 with varint wire
        /// type 0, giving 90*8+0 = 720, and procamp is field 100, length-delimited type 2, giving
        /// 100*8+2 = 802.
        /// </summary>
        private static readonly string[] _simulatedInputTypeFieldNames = new string[] { "crop", "generate_alpha", "lut", "matte", "procamp" };
        private static readonly uint[] _simulatedInputTypeFieldTags = new uint[] { 962, 720, 970, 882, 802 };
        public override void WriteTo(pb::ICodedOutputStream output) {
          // Reading SerializedSize here fills memoizedSerializedSize before any field is written.
          int size = SerializedSize;
          string[] field_names = _simulatedInputTypeFieldNames;
          // Indexes point into the sorted name array: 1 is generate_alpha, 4 is procamp, 3 is
          // matte, 0 is crop and 2 is lut. The writes run in field-number order 90, 100, 110, 120,
          // 121.
          if (hasGenerateAlpha) {
            output.WriteBool(90, field_names[1], GenerateAlpha);
          }
          if (hasProcamp) {
            output.WriteMessage(100, field_names[4], Procamp);
          }
          if (hasMatte) {
            output.WriteMessage(110, field_names[3], Matte);
          }
          if (hasCrop) {
            output.WriteMessage(120, field_names[0], Crop);
          }
          if (hasLut) {
            output.WriteMessage(121, field_names[2], Lut);
          }
        }
        
        /// <summary>
        /// -1 means the size is not yet computed; any real size is zero or more.
        /// </summary>
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            // If only generate_alpha is set, tag 720 takes two varint bytes and the bool takes
            // one, so the size is 3. An empty message has size 0.
            size = 0;
            if (hasGenerateAlpha) {
              size += pb::CodedOutputStream.ComputeBoolSize(90, GenerateAlpha);
            }
            if (hasProcamp) {
              size += pb::CodedOutputStream.ComputeMessageSize(100, Procamp);
            }
            if (hasMatte) {
              size += pb::CodedOutputStream.ComputeMessageSize(110, Matte);
            }
            if (hasCrop) {
              size += pb::CodedOutputStream.ComputeMessageSize(120, Crop);
            }
            if (hasLut) {
              size += pb::CodedOutputStream.ComputeMessageSize(121, Lut);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// Starts from the type's hash and XORs in only the fields that are present, so unset
        /// fields change nothing, which matches Equals ignoring values behind false flags.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasGenerateAlpha) hash ^= generateAlpha_.GetHashCode();
          if (hasProcamp) hash ^= Procamp.GetHashCode();
          if (hasMatte) hash ^= Matte.GetHashCode();
          if (hasCrop) hash ^= Crop.GetHashCode();
          if (hasLut) hash ^= Lut.GetHashCode();
          return hash;
        }

        /// <summary>
        /// Returns false for null or another type. Each field must agree on presence, and values
        /// are compared only when both sides have the field, so two messages holding different
        /// leftover values in an unset field still compare equal.
        /// </summary>
        public override bool Equals(object obj) {
          simulated_input_type other = obj as simulated_input_type;
          if (other == null) return false;
          if (hasGenerateAlpha != other.hasGenerateAlpha || (hasGenerateAlpha && !generateAlpha_.Equals(other.generateAlpha_))) return false;
          // The stored fields are compared, not the getters; presence is checked first so a field
          // is only read when it was set.
          if (hasProcamp != other.hasProcamp || (hasProcamp && !procamp_.Equals(other.procamp_))) return false;
          if (hasMatte != other.hasMatte || (hasMatte && !matte_.Equals(other.matte_))) return false;
          if (hasCrop != other.hasCrop || (hasCrop && !crop_.Equals(other.crop_))) return false;
          if (hasLut != other.hasLut || (hasLut && !lut_.Equals(other.lut_))) return false;
          return true;
        }

        /// <summary>
        /// Each field is printed by name, with its presence flag passed alongside the raw stored
        /// value.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("generate_alpha", hasGenerateAlpha, generateAlpha_, writer);
          PrintField("procamp", hasProcamp, procamp_, writer);
          PrintField("matte", hasMatte, matte_, writer);
          PrintField("crop", hasCrop, crop_, writer);
          PrintField("lut", hasLut, lut_, writer);
        }

        /// <summary>
        /// Every ParseFrom overload builds a fresh builder, merges the input into it and returns
        /// the result of BuildParsed; the overloads with a registry pass it on for extensions.
        /// </summary>
        public static simulated_input_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static simulated_input_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static simulated_input_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static simulated_input_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static simulated_input_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static simulated_input_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        /// <summary>
        /// The delimited forms read a length prefix first, so several messages can follow each
        /// other on one stream.
        /// </summary>
        public static simulated_input_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static simulated_input_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static simulated_input_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static simulated_input_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        /// <summary>
        /// Returns the same instance unchanged; whether a message may still be changed is tracked
        /// by the builder's resultIsReadOnly flag.
        /// </summary>
        private simulated_input_type MakeReadOnly() {
          return this;
        }

        /// <summary>
        /// CreateBuilder with a prototype, and ToBuilder, share the existing message until the
        /// first change makes PrepareBuilder copy it.
        /// </summary>
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(simulated_input_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]

        public sealed partial class Builder : pb::GeneratedBuilderLite<simulated_input_type, Builder> {
          /// <summary>
          /// When resultIsReadOnly is true, result may be shared with callers or be the default
          /// instance, and it must be copied before any write.
          /// </summary>
          private bool resultIsReadOnly;
          private simulated_input_type result;
          
          /// <summary>
          /// A new builder shares the default instance instead of allocating; the first setter
          /// triggers the copy.
          /// </summary>
          public Builder() {
            result = simulated_input_type.DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(simulated_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          /// <summary>
          /// Copy-on-write step. It makes a new empty message, clears the read-only flag, then
          /// merges the old contents in. Clearing the flag first matters: MergeFrom calls
          /// PrepareBuilder again, and with the flag false that inner call returns at once instead
          /// of copying again. When the old message is the default instance, MergeFrom returns
          /// early and leaves the new message empty.
          /// </summary>
          private simulated_input_type PrepareBuilder() {
            if (resultIsReadOnly) {
              simulated_input_type original = result;
              result = new simulated_input_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          /// <summary>
          /// The base builder reaches the message through this property, so it always gets a
          /// writable copy.
          /// </summary>
          protected override simulated_input_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          /// <summary>
          /// Drops the current contents by pointing back at the shared default; nothing is copied
          /// until the next change.
          /// </summary>
          public override Builder Clear() {
            result = simulated_input_type.DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          
          /// <summary>
          /// A read-only result can be shared by the clone. A writable one is copied through
          /// MergeFrom so the two builders never write to the same message.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }

          public override simulated_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Marks the result read-only before handing it out, so a later setter on this builder
          /// copies first and leaves the returned message unchanged. Called twice with no change in
          /// between, it returns the same instance.
          /// </summary>
          public override simulated_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          /// <summary>
          /// Messages of this type go to the typed merge; any other message is handed to the base
          /// class.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is simulated_input_type) {
              return MergeFrom((simulated_input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Merging the default instance changes nothing, so the method returns before
          /// PrepareBuilder and avoids a needless copy.
          /// </summary>
          public override Builder MergeFrom(simulated_input_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasGenerateAlpha) {
              // The bool field simply takes the other value, while nested messages are merged
              // field by field through the Merge methods.
              GenerateAlpha = other.GenerateAlpha;
            }
            if (other.HasProcamp) {
              MergeProcamp(other.Procamp);
            }
            if (other.HasMatte) {
              MergeMatte(other.Matte);
            }
            if (other.HasCrop) {
              MergeCrop(other.Crop);
            }
            if (other.HasLut) {
              MergeLut(other.Lut);
            }
            return this;
          }

          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads tags until ReadTag returns false at the end of input. Each known tag is decoded
          /// into the prepared result; anything else goes to ParseUnknownField.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              // A zero tag with a name means the stream identifies fields by name. The name is
              // looked up in the sorted array, and its index gives the matching numeric tag.
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_simulatedInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _simulatedInputTypeFieldTags[field_ordinal];
                else {
                  // An unknown name is handed to ParseUnknownField, and the loop moves to the next
                  // field.
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  continue;
                }
              }
              switch (tag) {
                // A zero tag with no name is never valid in the wire format and stops parsing with
                // an exception.
                case 0: {
                  throw pb::InvalidProtocolBufferException.InvalidTag();
                }
                default: {
                  // An end-group tag means this message was read as a group, so control returns to
                  // the caller that opened the group.
                  if (pb::WireFormat.IsEndGroupTag(tag)) {
                    return this;
                  }
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  break;
                }
                case 720: {
                  // ReadBool writes the value into the field by reference and returns whether it
                  // read one; that result becomes the presence flag.
                  result.hasGenerateAlpha = input.ReadBool(ref result.generateAlpha_);
                  break;
                }
                case 802: {
                  // If the same nested field appears again, the new bytes are merged into what was
                  // already read rather than replacing it, as the wire format requires.
                  global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.CreateBuilder();
                  if (result.hasProcamp) {
                    subBuilder.MergeFrom(Procamp);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  // Assigning through the Procamp property goes through SetProcamp, which sets the
                  // presence flag.
                  Procamp = subBuilder.BuildPartial();
                  break;
                }
                case 882: {
                  global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.matte_type.CreateBuilder();
                  if (result.hasMatte) {
                    subBuilder.MergeFrom(Matte);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Matte = subBuilder.BuildPartial();
                  break;
                }
                case 962: {
                  global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.CreateBuilder();
                  if (result.hasCrop) {
                    subBuilder.MergeFrom(Crop);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Crop = subBuilder.BuildPartial();
                  break;
                }
                case 970: {
                  global::FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings.Types.lut_type.CreateBuilder();
                  if (result.hasLut) {
                    subBuilder.MergeFrom(Lut);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Lut = subBuilder.BuildPartial();
                  break;
                }
              }
            }
            
            // Reached when the input runs out; a message read from a whole buffer or stream ends
            // here rather than at an end-group tag.
            return this;
          }
          #region SimulatedInputTypeType fields
          public bool HasGenerateAlpha {
            get { return result.hasGenerateAlpha; }
          }
          public bool GenerateAlpha {
            get { return result.GenerateAlpha; }
            set { SetGenerateAlpha(value); }
          }
          /// <summary>
          /// Sets the value and the presence flag together, so even a false value is written when
          /// the message is serialized.
          /// </summary>
          public Builder SetGenerateAlpha(bool value) {
            PrepareBuilder();
            result.hasGenerateAlpha = true;
            result.generateAlpha_ = value;
            return this;
          }
          /// <summary>
          /// Clearing stores false and drops the flag, so the field is left out of writes, hashes
          /// and comparisons.
          /// </summary>
          public Builder ClearGenerateAlpha() {
            PrepareBuilder();
            result.hasGenerateAlpha = false;
            result.generateAlpha_ = false;
            return this;
          }

          public bool HasProcamp {
            get { return result.hasProcamp; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.procamp_type Procamp {
            get { return result.Procamp; }
            set { SetProcamp(value); }
          }
          /// <summary>
          /// Null is rejected before PrepareBuilder, so a failed call leaves the builder unchanged.
          /// </summary>
          public Builder SetProcamp(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasProcamp = true;
            result.procamp_ = value;
            return this;
          }
          /// <summary>
          /// The nested builder's Build result is stored, so later changes to that builder do not
          /// reach this message.
          /// </summary>
          public Builder SetProcamp(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasProcamp = true;
            result.procamp_ = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// If a non-default procamp is already present, the incoming fields are merged over a
          /// copy of it, and fields set in value win. Otherwise value is stored directly. Either
          /// way, the field is marked present afterwards.
          /// </summary>
          public Builder MergeProcamp(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasProcamp &&
                result.procamp_ != global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance) {
                result.procamp_ = global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.CreateBuilder(result.procamp_).MergeFrom(value).BuildPartial();
            } else {
              result.procamp_ = value;
            }
            result.hasProcamp = true;
            return this;
          }
          /// <summary>
          /// Nulls the field, so the Procamp getter falls back to the default instance.
          /// </summary>
          public Builder ClearProcamp() {
            PrepareBuilder();
            result.hasProcamp = false;
            result.procamp_ = null;
            return this;
          }

          public bool HasMatte {
            get { return result.hasMatte; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.matte_type Matte {
            get { return result.Matte; }
            set { SetMatte(value); }
          }
          /// <summary>
          /// The Matte setters and MergeMatte follow the same null check, copy-on-write and
          /// presence rules as the procamp ones.
          /// </summary>
          public Builder SetMatte(global::FrameWork.Data.Switcher.input_settings.Types.matte_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasMatte = true;
            result.matte_ = value;
            return this;
          }
          public Builder SetMatte(global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasMatte = true;
            result.matte_ = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// As with procamp, merging over an unset or default matte stores value itself instead of
          /// building a merged copy.
          /// </summary>
          public Builder MergeMatte(global::FrameWork.Data.Switcher.input_settings.Types.matte_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasMatte &&
                result.matte_ != global::FrameWork.Data.Switcher.input_settings.Types.matte_type.DefaultInstance) {
                result.matte_ = global::FrameWork.Data.Switcher.input_settings.Types.matte_type.CreateBuilder(result.matte_).MergeFrom(value).BuildPartial();
            } else {
              result.matte_ = value;
            }
            result.hasMatte = true;
            return this;
          }
          /// <summary>
          /// Nulls matte_ so the getter falls back to matte_type.DefaultInstance.
          /// </summary>
          public Builder ClearMatte() {
            PrepareBuilder();
            result.hasMatte = false;
            result.matte_ = null;
            return this;
          }

          public bool HasCrop {
            get { return result.hasCrop; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.cropping_type Crop {
            get { return result.Crop; }
            set { SetCrop(value); }
          }
          /// <summary>
          /// Crop follows the same pattern: null is rejected and the presence flag is set along
          /// with the value.
          /// </summary>
          public Builder SetCrop(global::FrameWork.Data.Switcher.input_settings.Types.cropping_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCrop = true;
            result.crop_ = value;
            return this;
          }
          public Builder SetCrop(global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasCrop = true;
            result.crop_ = builderForValue.Build();
            return this;
          }
          #endregion
        }
        /// <summary>
        /// Touching SwitcherInputSettings.Descriptor makes that class run its static initialization
        /// before this type is first used; the result of the comparison is discarded.
        /// </summary>
        static simulated_input_type() {
          object.ReferenceEquals(SwitcherInputSettings.Descriptor, null);
        }
      }
    }
    #endregion
    
  }
  #endregion
}

#endregion Designer generated code
