/*
 * Holds a protocol-buffers lite message, nested in input_settings, that carries optional
 * picture-adjustment values: an enabled flag, fifteen floats (contrast, contrast mid, brightness,
 * saturation, hue, and U/V and R/G/B offsets and gains) and a nested color_type white balance.
 * Each value has a presence flag, and writing, sizing, hashing, comparing and printing all act
 * only on fields whose flag is set. The message exposes getters only; every change goes through
 * the nested Builder, which edits a private copy made on its first mutation and hands that copy
 * out when built. Parsing also runs through the Builder: ParseFrom creates one, MergeFrom reads
 * tags into its fields, and BuildParsed returns the message.
 */
using pb = global::Google.ProtocolBuffers;

namespace FrameWork.Data.Switcher { 
  public sealed partial class input_settings : pb::GeneratedMessageLite<input_settings, input_settings.Builder> {
    public static partial class Types {
      public sealed partial class procamp_type : pb::GeneratedMessageLite<procamp_type, procamp_type.Builder> {
        /// <summary>
        /// Each Has* property reports whether the field was set or read, apart from its value; an
        /// unset field still returns whatever its backing field holds, so check Has* wherever
        /// absence must be told apart from a default.
        /// </summary>
        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }

        public bool HasContrast {
          get { return hasContrast; }
        }
        public float Contrast {
          get { return contrast_; }
        }

        public bool HasContrastMid {
          get { return hasContrastMid; }
        }
        public float ContrastMid {
          get { return contrastMid_; }
        }

        public bool HasBrightness {
          get { return hasBrightness; }
        }
        public float Brightness {
          get { return brightness_; }
        }

        public bool HasSaturation {
          get { return hasSaturation; }
        }
        public float Saturation {
          get { return saturation_; }
        }

        public bool HasHue {
          get { return hasHue; }
        }
        public float Hue {
          get { return hue_; }
        }

        public bool HasUOffset {
          get { return hasUOffset; }
        }
        public float UOffset {
          get { return uOffset_; }
        }

        public bool HasVOffset {
          get { return hasVOffset; }
        }
        public float VOffset {
          get { return vOffset_; }
        }

        public bool HasUGain {
          get { return hasUGain; }
        }
        public float UGain {
          get { return uGain_; }
        }

        public bool HasVGain {
          get { return hasVGain; }
        }
        public float VGain {
          get { return vGain_; }
        }

        public bool HasROffset {
          get { return hasROffset; }
        }
        public float ROffset {
          get { return rOffset_; }
        }

        public bool HasGOffset {
          get { return hasGOffset; }
        }
        public float GOffset {
          get { return gOffset_; }
        }

        public bool HasBOffset {
          get { return hasBOffset; }
        }
        public float BOffset {
          get { return bOffset_; }
        }

        public bool HasRGain {
          get { return hasRGain; }
        }
        public float RGain {
          get { return rGain_; }
        }

        public bool HasGGain {
          get { return hasGGain; }
        }
        public float GGain {
          get { return gGain_; }
        }

        public bool HasBGain {
          get { return hasBGain; }
        }
        public float BGain {
          get { return bGain_; }
        }

        public bool HasWhiteBalance {
          get { return hasWhiteBalance; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.color_type WhiteBalance {
          // Never returns null: when whiteBalance_ is null the shared color_type default instance
          // comes back, so callers can read sub-fields without a null check but must use
          // HasWhiteBalance to know whether one was really set.
          get { return whiteBalance_ ?? global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance; }
        }

        /// <summary>
        /// No presence check is made here, so a message with no fields set at all still counts as
        /// complete.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Fields go out in field-number order, each with its number and its text name; the name
        /// index points into the alphabetically sorted name array, which is why the indices look
        /// shuffled, e.g. "enabled" sorts sixth and so sits at index 5.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          // Reading SerializedSize first fills the memoized size before any bytes are written.
          int size = SerializedSize;
          string[] field_names = _procampTypeFieldNames;
          if (hasEnabled) {
            output.WriteBool(EnabledFieldNumber, field_names[5], Enabled);
          }
          if (hasContrast) {
            // The literal 100 is the contrast field number; it matches tag 805 in the parser,
            // since 805 = 100 << 3 | 5, wire type 5 being a 32-bit value.
            output.WriteFloat(100, field_names[3], Contrast);
          }
          if (hasContrastMid) {
            output.WriteFloat(ContrastMidFieldNumber, field_names[4], ContrastMid);
          }
          if (hasBrightness) {
            output.WriteFloat(BrightnessFieldNumber, field_names[2], Brightness);
          }
          if (hasSaturation) {
            output.WriteFloat(SaturationFieldNumber, field_names[11], Saturation);
          }
          if (hasHue) {
            output.WriteFloat(HueFieldNumber, field_names[8], Hue);
          }
          if (hasUOffset) {
            output.WriteFloat(UOffsetFieldNumber, field_names[13], UOffset);
          }
          if (hasVOffset) {
            output.WriteFloat(VOffsetFieldNumber, field_names[15], VOffset);
          }
          if (hasUGain) {
            output.WriteFloat(UGainFieldNumber, field_names[12], UGain);
          }
          if (hasVGain) {
            output.WriteFloat(VGainFieldNumber, field_names[14], VGain);
          }
          if (hasROffset) {
            output.WriteFloat(ROffsetFieldNumber, field_names[10], ROffset);
          }
          if (hasGOffset) {
            output.WriteFloat(GOffsetFieldNumber, field_names[7], GOffset);
          }
          if (hasBOffset) {
            output.WriteFloat(BOffsetFieldNumber, field_names[1], BOffset);
          }
          if (hasRGain) {
            output.WriteFloat(RGainFieldNumber, field_names[9], RGain);
          }
          if (hasGGain) {
            output.WriteFloat(GGainFieldNumber, field_names[6], GGain);
          }
          if (hasBGain) {
            output.WriteFloat(BGainFieldNumber, field_names[0], BGain);
          }
          if (hasWhiteBalance) {
            // Field 130 is written as a length-delimited nested message; its tag in the parser is
            // 1042 = 130 << 3 | 2.
            output.WriteMessage(130, field_names[16], WhiteBalance);
          }
        }
        
        /// <summary>
        /// memoizedSerializedSize of -1 marks the size as not yet computed; after the first call
        /// the sum is cached and returned without recounting.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasEnabled) {
              // Worked sizes: enabled is field 50 with tag 400, which needs two varint bytes, plus
              // one byte of value, so 3 bytes; a float such as contrast, tag 805, takes 2 tag
              // bytes plus 4 value bytes, so 6.
              size += pb::CodedOutputStream.ComputeBoolSize(EnabledFieldNumber, Enabled);
            }
            if (hasContrast) {
              size += pb::CodedOutputStream.ComputeFloatSize(100, Contrast);
            }
            if (hasContrastMid) {
              size += pb::CodedOutputStream.ComputeFloatSize(ContrastMidFieldNumber, ContrastMid);
            }
            if (hasBrightness) {
              size += pb::CodedOutputStream.ComputeFloatSize(BrightnessFieldNumber, Brightness);
            }
            if (hasSaturation) {
              size += pb::CodedOutputStream.ComputeFloatSize(SaturationFieldNumber, Saturation);
            }
            if (hasHue) {
              size += pb::CodedOutputStream.ComputeFloatSize(HueFieldNumber, Hue);
            }
            if (hasUOffset) {
              size += pb::CodedOutputStream.ComputeFloatSize(UOffsetFieldNumber, UOffset);
            }
            if (hasVOffset) {
              size += pb::CodedOutputStream.ComputeFloatSize(VOffsetFieldNumber, VOffset);
            }
            if (hasUGain) {
              size += pb::CodedOutputStream.ComputeFloatSize(UGainFieldNumber, UGain);
            }
            if (hasVGain) {
              size += pb::CodedOutputStream.ComputeFloatSize(VGainFieldNumber, VGain);
            }
            if (hasROffset) {
              size += pb::CodedOutputStream.ComputeFloatSize(ROffsetFieldNumber, ROffset);
            }
            if (hasGOffset) {
              size += pb::CodedOutputStream.ComputeFloatSize(GOffsetFieldNumber, GOffset);
            }
            if (hasBOffset) {
              size += pb::CodedOutputStream.ComputeFloatSize(BOffsetFieldNumber, BOffset);
            }
            if (hasRGain) {
              size += pb::CodedOutputStream.ComputeFloatSize(RGainFieldNumber, RGain);
            }
            if (hasGGain) {
              size += pb::CodedOutputStream.ComputeFloatSize(GGainFieldNumber, GGain);
            }
            if (hasBGain) {
              size += pb::CodedOutputStream.ComputeFloatSize(BGainFieldNumber, BGain);
            }
            if (hasWhiteBalance) {
              // The nested message costs its tag (1042, two bytes) plus a length prefix plus the
              // white balance's own serialized size.
              size += pb::CodedOutputStream.ComputeMessageSize(130, WhiteBalance);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        /// <summary>
        /// Starts from the type's hash and XORs in only fields whose flag is set, so unset fields
        /// never affect the hash, matching Equals, which also ignores values of unset fields.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          if (hasContrast) hash ^= contrast_.GetHashCode();
          if (hasContrastMid) hash ^= contrastMid_.GetHashCode();
          if (hasBrightness) hash ^= brightness_.GetHashCode();
          if (hasSaturation) hash ^= saturation_.GetHashCode();
          if (hasHue) hash ^= hue_.GetHashCode();
          if (hasUOffset) hash ^= uOffset_.GetHashCode();
          if (hasVOffset) hash ^= vOffset_.GetHashCode();
          if (hasUGain) hash ^= uGain_.GetHashCode();
          if (hasVGain) hash ^= vGain_.GetHashCode();
          if (hasROffset) hash ^= rOffset_.GetHashCode();
          if (hasGOffset) hash ^= gOffset_.GetHashCode();
          if (hasBOffset) hash ^= bOffset_.GetHashCode();
          if (hasRGain) hash ^= rGain_.GetHashCode();
          if (hasGGain) hash ^= gGain_.GetHashCode();
          if (hasBGain) hash ^= bGain_.GetHashCode();
          if (hasWhiteBalance) hash ^= whiteBalance_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Two messages match only if every presence flag matches and every present value matches;
        /// contrast set to 1 on one side and unset on the other makes them unequal even if the
        /// unset side reads back the same number.
        /// </summary>
        public override bool Equals(object obj) {
          procamp_type other = obj as procamp_type;
          if (other == null) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          // float.Equals treats NaN as equal to NaN, so a message holding a NaN float still equals
          // itself and its copies.
          if (hasContrast != other.hasContrast || (hasContrast && !contrast_.Equals(other.contrast_))) return false;
          if (hasContrastMid != other.hasContrastMid || (hasContrastMid && !contrastMid_.Equals(other.contrastMid_))) return false;
          if (hasBrightness != other.hasBrightness || (hasBrightness && !brightness_.Equals(other.brightness_))) return false;
          if (hasSaturation != other.hasSaturation || (hasSaturation && !saturation_.Equals(other.saturation_))) return false;
          if (hasHue != other.hasHue || (hasHue && !hue_.Equals(other.hue_))) return false;
          if (hasUOffset != other.hasUOffset || (hasUOffset && !uOffset_.Equals(other.uOffset_))) return false;
          if (hasVOffset != other.hasVOffset || (hasVOffset && !vOffset_.Equals(other.vOffset_))) return false;
          if (hasUGain != other.hasUGain || (hasUGain && !uGain_.Equals(other.uGain_))) return false;
          if (hasVGain != other.hasVGain || (hasVGain && !vGain_.Equals(other.vGain_))) return false;
          if (hasROffset != other.hasROffset || (hasROffset && !rOffset_.Equals(other.rOffset_))) return false;
          if (hasGOffset != other.hasGOffset || (hasGOffset && !gOffset_.Equals(other.gOffset_))) return false;
          if (hasBOffset != other.hasBOffset || (hasBOffset && !bOffset_.Equals(other.bOffset_))) return false;
          if (hasRGain != other.hasRGain || (hasRGain && !rGain_.Equals(other.rGain_))) return false;
          if (hasGGain != other.hasGGain || (hasGGain && !gGain_.Equals(other.gGain_))) return false;
          if (hasBGain != other.hasBGain || (hasBGain && !bGain_.Equals(other.bGain_))) return false;
          // The white balance comparison delegates to color_type's own Equals and only runs when
          // both sides have it set.
          if (hasWhiteBalance != other.hasWhiteBalance || (hasWhiteBalance && !whiteBalance_.Equals(other.whiteBalance_))) return false;
          return true;
        }
        
        /// <summary>
        /// Prints fields under their text names in field-number order; PrintField receives each
        /// presence flag along with the value.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("enabled", hasEnabled, enabled_, writer);
          PrintField("contrast", hasContrast, contrast_, writer);
          PrintField("contrast_mid", hasContrastMid, contrastMid_, writer);
          PrintField("brightness", hasBrightness, brightness_, writer);
          PrintField("saturation", hasSaturation, saturation_, writer);
          PrintField("hue", hasHue, hue_, writer);
          PrintField("u_offset", hasUOffset, uOffset_, writer);
          PrintField("v_offset", hasVOffset, vOffset_, writer);
          PrintField("u_gain", hasUGain, uGain_, writer);
          PrintField("v_gain", hasVGain, vGain_, writer);
          PrintField("r_offset", hasROffset, rOffset_, writer);
          PrintField("g_offset", hasGOffset, gOffset_, writer);
          PrintField("b_offset", hasBOffset, bOffset_, writer);
          PrintField("r_gain", hasRGain, rGain_, writer);
          PrintField("g_gain", hasGGain, gGain_, writer);
          PrintField("b_gain", hasBGain, bGain_, writer);
          PrintField("white_balance", hasWhiteBalance, whiteBalance_, writer);
        }
        /// <summary>
        /// All ParseFrom and ParseDelimitedFrom overloads follow one path: a fresh Builder merges
        /// the input, then BuildParsed turns it into the returned message.
        /// </summary>
        public static procamp_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        /// <summary>
        /// The extension registry is passed through to MergeFrom, where it reaches
        /// ParseUnknownField for tags this message does not know.
        /// </summary>
        public static procamp_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static procamp_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static procamp_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static procamp_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static procamp_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// The delimited forms read a length prefix before the message, so several messages can be
        /// read one after another from the same stream.
        /// </summary>
        public static procamp_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static procamp_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static procamp_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static procamp_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// Returns the instance unchanged; whether a message may still be written is tracked by the
        /// Builder's resultIsReadOnly flag, not by the message.
        /// </summary>
        private procamp_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        /// <summary>
        /// ToBuilder starts a builder that shares this message until its first change, when
        /// PrepareBuilder copies it.
        /// </summary>
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(procamp_type prototype) {
          return new Builder(prototype);
        }

        /// <summary>
        /// Builds the shared default instance with no fields set, then the two lookup tables the
        /// parser uses for name-keyed input.
        /// </summary>
        static procamp_type() {
          defaultInstance = new procamp_type().MakeReadOnly();
          // Names must stay in ordinal sort order because MergeFrom finds them with
          // Array.BinarySearch under StringComparer.Ordinal.
          string[] field_names = new string[] { "b_gain", "b_offset", "brightness", "contrast", "contrast_mid", "enabled", "g_gain", "g_offset", "hue", "r_gain", "r_offset", "saturation", "u_gain", "u_offset", "v_gain", "v_offset", "white_balance" };
          _procampTypeFieldNames = field_names;
          // Parallel to the name array, index for index: "b_gain" at 0 pairs with 1005 = 125 << 3
          // | 5, and "white_balance" at 16 pairs with 1042; reordering one array without the other
          // maps names to the wrong fields.
          _procampTypeFieldTags = new uint[] { 1005, 981, 821, 805, 813, 400, 997, 973, 837, 989, 965, 829, 861, 845, 869, 853, 1042 };
          // Reading Descriptor forces SwitcherInputSettings' static initialization to run before
          // this type finishes its own.
          object obj = global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor;
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<procamp_type, Builder> {
          /// <summary>
          /// True while result is shared, meaning the default instance, a prototype, or a message
          /// already handed out by BuildPartial, and so must not be written in place.
          /// </summary>
          private bool resultIsReadOnly;
          private procamp_type result;

          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance;
            resultIsReadOnly = true;
          }
          /// <summary>
          /// The prototype is shared rather than copied; the copy is deferred to PrepareBuilder, so
          /// a builder that is never changed costs no allocation.
          /// </summary>
          internal Builder(procamp_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Copy-on-write: before the first mutation, a shared result is replaced by a new
          /// instance filled from it. The flag is cleared before MergeFrom(original) because
          /// MergeFrom calls PrepareBuilder itself and would otherwise copy again without end. When
          /// original is the default instance, MergeFrom returns at once and the new instance keeps
          /// its initial values.
          /// </summary>
          private procamp_type PrepareBuilder() {
            if (resultIsReadOnly) {
              procamp_type original = result;
              result = new procamp_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          /// <summary>
          /// Goes through PrepareBuilder, so the base builder always receives a writable copy,
          /// never the shared instance.
          /// </summary>
          protected override procamp_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }

          /// <summary>
          /// Swaps the shared default instance back in without copying; the next setter makes a
          /// fresh writable copy.
          /// </summary>
          public override Builder Clear() {
            result = global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          /// <summary>
          /// A read-only result can be shared by both builders because neither writes it in place;
          /// a writable one is copied into a new builder so the two never mutate the same object.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }

          public override procamp_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance; }
          }
          
          /// <summary>
          /// Performs no checks; it marks the result read-only, so any later setter on this builder
          /// copies first and the message already returned never changes. Repeated calls with no
          /// change in between return the same instance.
          /// </summary>
          public override procamp_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          /// <summary>
          /// Routes a procamp_type to the typed merge below; any other message type goes to the
          /// base implementation.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is procamp_type) {
              return MergeFrom((procamp_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(procamp_type other) {
            // Compared by reference: the default instance has no fields set, so there is nothing
            // to merge and the copy in PrepareBuilder is skipped.
            if (other == global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance) return this;
            PrepareBuilder();
            // Only fields set in other overwrite; the rest keep this builder's values, e.g. a
            // builder with contrast 2 merging a message that sets only brightness 0.5 ends with
            // contrast 2 and brightness 0.5.
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
            if (other.HasContrast) {
              Contrast = other.Contrast;
            }
            if (other.HasContrastMid) {
              ContrastMid = other.ContrastMid;
            }
            if (other.HasBrightness) {
              Brightness = other.Brightness;
            }
            if (other.HasSaturation) {
              Saturation = other.Saturation;
            }
            if (other.HasHue) {
              Hue = other.Hue;
            }
            if (other.HasUOffset) {
              UOffset = other.UOffset;
            }
            if (other.HasVOffset) {
              VOffset = other.VOffset;
            }
            if (other.HasUGain) {
              UGain = other.UGain;
            }
            if (other.HasVGain) {
              VGain = other.VGain;
            }
            if (other.HasROffset) {
              ROffset = other.ROffset;
            }
            if (other.HasGOffset) {
              GOffset = other.GOffset;
            }
            if (other.HasBOffset) {
              BOffset = other.BOffset;
            }
            if (other.HasRGain) {
              RGain = other.RGain;
            }
            if (other.HasGGain) {
              GGain = other.GGain;
            }
            if (other.HasBGain) {
              BGain = other.BGain;
            }
            if (other.HasWhiteBalance) {
              // The white balance goes through MergeWhiteBalance instead of a plain assignment
              // like the scalar fields.
              MergeWhiteBalance(other.WhiteBalance);
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          /// <summary>
          /// PrepareBuilder runs once at the top, which lets each case below write result's fields
          /// directly without going through the setters.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              // A zero tag with a name comes from input that names fields instead of numbering
              // them; the sorted name array yields the index of the matching tag, e.g. "hue" is at
              // index 8 and maps to 837, which is then handled like binary input.
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_procampTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _procampTypeFieldTags[field_ordinal];
                else {
                  // Names not in the table go to ParseUnknownField, and continue skips the switch
                  // since there is no tag to dispatch on.
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  continue;
                }
              }
              switch (tag) {
                case 0: {
                  // A zero tag with no name is never a valid field, so parsing stops with an
                  // exception.
                  throw pb::InvalidProtocolBufferException.InvalidTag();
                }
                default: {
                  // An end-group tag ends this message when it is being read as a group, returning
                  // control to the enclosing reader.
                  if (pb::WireFormat.IsEndGroupTag(tag)) {
                    return this;
                  }
                  // Tags this message does not know are handed to ParseUnknownField along with the
                  // extension registry.
                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                  break;
                }
                case 400: {
                  // The read fills the field through ref and its return value becomes the presence
                  // flag; when a field appears more than once, the last occurrence wins for every
                  // scalar case.
                  result.hasEnabled = input.ReadBool(ref result.enabled_);
                  break;
                }
                case 805: {
                  // Each float case follows the same pattern, its tag being the field number
                  // shifted left 3 with wire type 5, e.g. 805 for field 100 and 1005 for field
                  // 125.
                  result.hasContrast = input.ReadFloat(ref result.contrast_);
                  break;
                }
                case 813: {
                  result.hasContrastMid = input.ReadFloat(ref result.contrastMid_);
                  break;
                }
                case 821: {
                  result.hasBrightness = input.ReadFloat(ref result.brightness_);
                  break;
                }
                case 829: {
                  result.hasSaturation = input.ReadFloat(ref result.saturation_);
                  break;
                }
                case 837: {
                  result.hasHue = input.ReadFloat(ref result.hue_);
                  break;
                }
                case 845: {
                  result.hasUOffset = input.ReadFloat(ref result.uOffset_);
                  break;
                }
                case 853: {
                  result.hasVOffset = input.ReadFloat(ref result.vOffset_);
                  break;
                }
                case 861: {
                  result.hasUGain = input.ReadFloat(ref result.uGain_);
                  break;
                }
                case 869: {
                  result.hasVGain = input.ReadFloat(ref result.vGain_);
                  break;
                }
                case 965: {
                  result.hasROffset = input.ReadFloat(ref result.rOffset_);
                  break;
                }
                case 973: {
                  result.hasGOffset = input.ReadFloat(ref result.gOffset_);
                  break;
                }
                case 981: {
                  result.hasBOffset = input.ReadFloat(ref result.bOffset_);
                  break;
                }
                case 989: {
                  result.hasRGain = input.ReadFloat(ref result.rGain_);
                  break;
                }
                case 997: {
                  result.hasGGain = input.ReadFloat(ref result.gGain_);
                  break;
                }
                case 1005: {
                  result.hasBGain = input.ReadFloat(ref result.bGain_);
                  break;
                }
                case 1042: {
                  // The sub-builder is seeded with any white balance already read, so a repeated
                  // occurrence merges into it rather than replacing it.
                  global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder();
                  if (result.hasWhiteBalance) {
                    subBuilder.MergeFrom(WhiteBalance);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  WhiteBalance = subBuilder.BuildPartial();
                  break;
                }
              }
            }
            
            
            return this;
          }
          
          
          /// <summary>
          /// Builder getters read result directly and do not call PrepareBuilder, so reading never
          /// triggers a copy.
          /// </summary>
          public bool HasEnabled {
            get { return result.hasEnabled; }
          }
          public bool Enabled {
            get { return result.Enabled; }
            set { SetEnabled(value); }
          }
          /// <summary>
          /// Each setter copies a shared result first, then sets both the presence flag and the
          /// value, and returns the builder for chaining.
          /// </summary>
          public Builder SetEnabled(bool value) {
            PrepareBuilder();
            result.hasEnabled = true;
            result.enabled_ = value;
            return this;
          }
          /// <summary>
          /// Clearing resets the presence flag and puts the value back to false, so HasEnabled
          /// reads false afterwards.
          /// </summary>
          public Builder ClearEnabled() {
            PrepareBuilder();
            result.hasEnabled = false;
            result.enabled_ = false;
            return this;
          }
          
          public bool HasContrast {
            get { return result.hasContrast; }
          }
          public float Contrast {
            get { return result.Contrast; }
            set { SetContrast(value); }
          }
          public Builder SetContrast(float value) {
            PrepareBuilder();
            result.hasContrast = true;
            result.contrast_ = value;
            return this;
          }
          public Builder ClearContrast() {
            PrepareBuilder();
            result.hasContrast = false;
            // Clearing contrast restores 1F rather than zero, so Contrast reads 1 after
            // ClearContrast while HasContrast reads false.
            result.contrast_ = 1F;
            return this;
          }
          
          public bool HasContrastMid {
            get { return result.hasContrastMid; }
          }
          public float ContrastMid {
            get { return result.ContrastMid; }
            set { SetContrastMid(value); }
          }
          public Builder SetContrastMid(float value) {
            PrepareBuilder();
            result.hasContrastMid = true;
            result.contrastMid_ = value;
            return this;
          }
          public Builder ClearContrastMid() {
            PrepareBuilder();
            result.hasContrastMid = false;
            // As with contrast, a cleared contrast mid reads back 1F with its presence flag off.
            result.contrastMid_ = 1F;
            return this;
          }
          
          public bool HasBrightness {
            get { return result.hasBrightness; }
          }
          public float Brightness {
            get { return result.Brightness; }
            set { SetBrightness(value); }
          }
          /// <summary>
          /// Same copy-then-set pattern as the other setters; the brightness flag becomes true even
          /// when value equals the current one.
          /// </summary>
          public Builder SetBrightness(float value) {
            PrepareBuilder();
            result.hasBrightness = true;
            result.brightness_ = value;
            return this;
          }
        }
      }
    }
  }
}
