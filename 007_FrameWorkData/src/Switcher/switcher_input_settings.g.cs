#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {
  
  #region Messages

  public sealed partial class input_settings : pb::GeneratedMessageLite<input_settings,input_settings.Builder> {
    public static partial class Types {

      #region Nested Messages
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class procamp_type : pb::GeneratedMessageLite<procamp_type, procamp_type.Builder> {
        public sealed partial class Builder : pb::GeneratedBuilderLite<procamp_type, Builder> {

          public Builder ClearBrightness() {
            PrepareBuilder();
            result.hasBrightness = false;
            result.brightness_ = 0F;
            return this;
          }

          #region saturation
          public bool HasSaturation {
            get { return result.hasSaturation; }
          }
          public float Saturation {
            get { return result.Saturation; }
            set { SetSaturation(value); }
          }
          public Builder SetSaturation(float value) {
            PrepareBuilder();
            result.hasSaturation = true;
            result.saturation_ = value;
            return this;
          }
          public Builder ClearSaturation() {
            PrepareBuilder();
            result.hasSaturation = false;
            result.saturation_ = 1F;
            return this;
          }
          #endregion

          #region hue
          public bool HasHue {
            get { return result.hasHue; }
          }
          public float Hue {
            get { return result.Hue; }
            set { SetHue(value); }
          }
          public Builder SetHue(float value) {
            PrepareBuilder();
            result.hasHue = true;
            result.hue_ = value;
            return this;
          }
          public Builder ClearHue() {
            PrepareBuilder();
            result.hasHue = false;
            result.hue_ = 0F;
            return this;
          }
          #endregion

          #region u_offset
          public bool HasUOffset {
            get { return result.hasUOffset; }
          }
          public float UOffset {
            get { return result.UOffset; }
            set { SetUOffset(value); }
          }
          public Builder SetUOffset(float value) {
            PrepareBuilder();
            result.hasUOffset = true;
            result.uOffset_ = value;
            return this;
          }
          public Builder ClearUOffset() {
            PrepareBuilder();
            result.hasUOffset = false;
            result.uOffset_ = 0F;
            return this;
          }
          #endregion

          #region v_offset
          public bool HasVOffset {
            get { return result.hasVOffset; }
          }
          public float VOffset {
            get { return result.VOffset; }
            set { SetVOffset(value); }
          }
          public Builder SetVOffset(float value) {
            PrepareBuilder();
            result.hasVOffset = true;
            result.vOffset_ = value;
            return this;
          }
          public Builder ClearVOffset() {
            PrepareBuilder();
            result.hasVOffset = false;
            result.vOffset_ = 0F;
            return this;
          }
          #endregion

          #region u_gain
          public bool HasUGain {
            get { return result.hasUGain; }
          }
          public float UGain {
            get { return result.UGain; }
            set { SetUGain(value); }
          }
          public Builder SetUGain(float value) {
            PrepareBuilder();
            result.hasUGain = true;
            result.uGain_ = value;
            return this;
          }
          public Builder ClearUGain() {
            PrepareBuilder();
            result.hasUGain = false;
            result.uGain_ = 1F;
            return this;
          }
          #endregion

          #region v_gain
          public bool HasVGain {
            get { return result.hasVGain; }
          }
          public float VGain {
            get { return result.VGain; }
            set { SetVGain(value); }
          }
          public Builder SetVGain(float value) {
            PrepareBuilder();
            result.hasVGain = true;
            result.vGain_ = value;
            return this;
          }
          public Builder ClearVGain() {
            PrepareBuilder();
            result.hasVGain = false;
            result.vGain_ = 1F;
            return this;
          }
          #endregion

          #region r_offset
          public bool HasROffset {
            get { return result.hasROffset; }
          }
          public float ROffset {
            get { return result.ROffset; }
            set { SetROffset(value); }
          }
          public Builder SetROffset(float value) {
            PrepareBuilder();
            result.hasROffset = true;
            result.rOffset_ = value;
            return this;
          }
          public Builder ClearROffset() {
            PrepareBuilder();
            result.hasROffset = false;
            result.rOffset_ = 0F;
            return this;
          }
          #endregion

          #region g_offset
          public bool HasGOffset {
            get { return result.hasGOffset; }
          }
          public float GOffset {
            get { return result.GOffset; }
            set { SetGOffset(value); }
          }
          public Builder SetGOffset(float value) {
            PrepareBuilder();
            result.hasGOffset = true;
            result.gOffset_ = value;
            return this;
          }
          public Builder ClearGOffset() {
            PrepareBuilder();
            result.hasGOffset = false;
            result.gOffset_ = 0F;
            return this;
          }
          #endregion

          #region b_offset
          public bool HasBOffset {
            get { return result.hasBOffset; }
          }
          public float BOffset {
            get { return result.BOffset; }
            set { SetBOffset(value); }
          }
          public Builder SetBOffset(float value) {
            PrepareBuilder();
            result.hasBOffset = true;
            result.bOffset_ = value;
            return this;
          }
          public Builder ClearBOffset() {
            PrepareBuilder();
            result.hasBOffset = false;
            result.bOffset_ = 0F;
            return this;
          }
          #endregion

          #region r_gain
          public bool HasRGain {
            get { return result.hasRGain; }
          }
          public float RGain {
            get { return result.RGain; }
            set { SetRGain(value); }
          }
          public Builder SetRGain(float value) {
            PrepareBuilder();
            result.hasRGain = true;
            result.rGain_ = value;
            return this;
          }
          public Builder ClearRGain() {
            PrepareBuilder();
            result.hasRGain = false;
            result.rGain_ = 1F;
            return this;
          }
          #endregion

          #region g_gain
          public bool HasGGain {
            get { return result.hasGGain; }
          }
          public float GGain {
            get { return result.GGain; }
            set { SetGGain(value); }
          }
          public Builder SetGGain(float value) {
            PrepareBuilder();
            result.hasGGain = true;
            result.gGain_ = value;
            return this;
          }
          public Builder ClearGGain() {
            PrepareBuilder();
            result.hasGGain = false;
            result.gGain_ = 1F;
            return this;
          }
          #endregion

          #region b_gain
          public bool HasBGain {
            get { return result.hasBGain; }
          }
          public float BGain {
            get { return result.BGain; }
            set { SetBGain(value); }
          }
          public Builder SetBGain(float value) {
            PrepareBuilder();
            result.hasBGain = true;
            result.bGain_ = value;
            return this;
          }
          public Builder ClearBGain() {
            PrepareBuilder();
            result.hasBGain = false;
            result.bGain_ = 1F;
            return this;
          }
          #endregion

          #region white_balance
          public bool HasWhiteBalance {
            get { return result.hasWhiteBalance; }
          }
          public input_settings.Types.color_type WhiteBalance {
            get { return result.WhiteBalance; }
            set { SetWhiteBalance(value); }
          }
          public Builder SetWhiteBalance(input_settings.Types.color_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasWhiteBalance = true;
            result.whiteBalance_ = value;
            return this;
          }
          public Builder SetWhiteBalance(input_settings.Types.color_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasWhiteBalance = true;
            result.whiteBalance_ = builderForValue.Build();
            return this;
          }
          public Builder MergeWhiteBalance(input_settings.Types.color_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasWhiteBalance &&
                result.whiteBalance_ != global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance) {
              result.whiteBalance_ = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder(result.whiteBalance_).MergeFrom(value).BuildPartial();
            } else {
              result.whiteBalance_ = value;
            }
            result.hasWhiteBalance = true;
            return this;
          }
          public Builder ClearWhiteBalance() {
            PrepareBuilder();
            result.hasWhiteBalance = false;
            result.whiteBalance_ = null;
            return this;
          }
          #endregion

        }
      }
      #endregion

      
      #region Nested Messages
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class matte_type : pb::GeneratedMessageLite<matte_type, matte_type.Builder> {
        private static readonly matte_type defaultInstance = new matte_type().MakeReadOnly();
        private static readonly string[] _matteTypeFieldNames = new string[] { "color", "enabled", "garbage_matte", "luminance_key", "smoothness", "spill_suppression", "tolerance_c", "tolerance_y", "use_livematte_ultra" };
        private static readonly uint[] _matteTypeFieldTags = new uint[] { 882, 800, 1122, 920, 1061, 962, 1045, 1053, 808 };

        public const int EnabledFieldNumber = 100;
        private bool hasEnabled;
        private bool enabled_;

        public const int UseLivematteUltraFieldNumber = 101;
        private bool hasUseLivematteUltra;
        private bool useLivematteUltra_;

        public const int ColorFieldNumber = 110;
        private bool hasColor;
        private global::FrameWork.Data.Switcher.input_settings.Types.color_type color_;

        public const int LuminanceKeyFieldNumber = 115;
        private bool hasLuminanceKey;
        private bool luminanceKey_;

        public const int SpillSuppressionFieldNumber = 120;
        private bool hasSpillSuppression;
        private global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type spillSuppression_;

        public const int ToleranceCFieldNumber = 130;
        private bool hasToleranceC;
        private float toleranceC_ = 0.70F;

        public const int ToleranceYFieldNumber = 131;
        private bool hasToleranceY;
        private float toleranceY_;

        public const int SmoothnessFieldNumber = 132;
        private bool hasSmoothness;
        private float smoothness_ = 0.30F;

        public const int GarbageMatteFieldNumber = 140;
        private bool hasGarbageMatte;
        private global::FrameWork.Data.Switcher.input_settings.Types.cropping_type garbageMatte_;

        private matte_type() { }

        public static matte_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override matte_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override matte_type ThisMessage {
          get { return this; }
        }

        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }

        public bool HasUseLivematteUltra {
          get { return hasUseLivematteUltra; }
        }
        public bool UseLivematteUltra {
          get { return useLivematteUltra_; }
        }

        public bool HasColor {
          get { return hasColor; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.color_type Color {
          get { return color_ ?? global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance; }
        }

        public bool HasLuminanceKey {
          get { return hasLuminanceKey; }
        }
        public bool LuminanceKey {
          get { return luminanceKey_; }
        }

        public bool HasSpillSuppression {
          get { return hasSpillSuppression; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type SpillSuppression {
          get { return spillSuppression_ ?? global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Types.spill_suppression_type.DefaultInstance; }
        }

        public bool HasToleranceC {
          get { return hasToleranceC; }
        }
        public float ToleranceC {
          get { return toleranceC_; }
        }

        public bool HasToleranceY {
          get { return hasToleranceY; }
        }
        public float ToleranceY {
          get { return toleranceY_; }
        }

        public bool HasSmoothness {
          get { return hasSmoothness; }
        }
        public float Smoothness {
          get { return smoothness_; }
        }

        public bool HasGarbageMatte {
          get { return hasGarbageMatte; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.cropping_type GarbageMatte {
          get { return garbageMatte_ ?? global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _matteTypeFieldNames;
          if (hasEnabled) {
            output.WriteBool(100, field_names[1], Enabled);
          }
          if (hasUseLivematteUltra) {
            output.WriteBool(101, field_names[8], UseLivematteUltra);
          }
          if (hasColor) {
            output.WriteMessage(110, field_names[0], Color);
          }
          if (hasLuminanceKey) {
            output.WriteBool(115, field_names[3], LuminanceKey);
          }
          if (hasSpillSuppression) {
            output.WriteMessage(120, field_names[5], SpillSuppression);
          }
          if (hasToleranceC) {
            output.WriteFloat(130, field_names[6], ToleranceC);
          }
          if (hasToleranceY) {
            output.WriteFloat(131, field_names[7], ToleranceY);
          }
          if (hasSmoothness) {
            output.WriteFloat(132, field_names[4], Smoothness);
          }
          if (hasGarbageMatte) {
            output.WriteMessage(140, field_names[2], GarbageMatte);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(100, Enabled);
            }
            if (hasUseLivematteUltra) {
              size += pb::CodedOutputStream.ComputeBoolSize(101, UseLivematteUltra);
            }
            if (hasColor) {
              size += pb::CodedOutputStream.ComputeMessageSize(110, Color);
            }
            if (hasLuminanceKey) {
              size += pb::CodedOutputStream.ComputeBoolSize(115, LuminanceKey);
            }
            if (hasSpillSuppression) {
              size += pb::CodedOutputStream.ComputeMessageSize(120, SpillSuppression);
            }
            if (hasToleranceC) {
              size += pb::CodedOutputStream.ComputeFloatSize(130, ToleranceC);
            }
            if (hasToleranceY) {
              size += pb::CodedOutputStream.ComputeFloatSize(131, ToleranceY);
            }
            if (hasSmoothness) {
              size += pb::CodedOutputStream.ComputeFloatSize(132, Smoothness);
            }
            if (hasGarbageMatte) {
              size += pb::CodedOutputStream.ComputeMessageSize(140, GarbageMatte);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          if (hasUseLivematteUltra) hash ^= useLivematteUltra_.GetHashCode();
          if (hasColor) hash ^= color_.GetHashCode();
          if (hasLuminanceKey) hash ^= luminanceKey_.GetHashCode();
          if (hasSpillSuppression) hash ^= spillSuppression_.GetHashCode();
          if (hasToleranceC) hash ^= toleranceC_.GetHashCode();
          if (hasToleranceY) hash ^= toleranceY_.GetHashCode();
          if (hasSmoothness) hash ^= smoothness_.GetHashCode();
          if (hasGarbageMatte) hash ^= garbageMatte_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          matte_type other = obj as matte_type;
          if (other == null) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          if (hasUseLivematteUltra != other.hasUseLivematteUltra || (hasUseLivematteUltra && !useLivematteUltra_.Equals(other.useLivematteUltra_))) return false;
          if (hasColor != other.hasColor || (hasColor && !color_.Equals(other.color_))) return false;
          if (hasLuminanceKey != other.hasLuminanceKey || (hasLuminanceKey && !luminanceKey_.Equals(other.luminanceKey_))) return false;
          if (hasSpillSuppression != other.hasSpillSuppression || (hasSpillSuppression && !spillSuppression_.Equals(other.spillSuppression_))) return false;
          if (hasToleranceC != other.hasToleranceC || (hasToleranceC && !toleranceC_.Equals(other.toleranceC_))) return false;
          if (hasToleranceY != other.hasToleranceY || (hasToleranceY && !toleranceY_.Equals(other.toleranceY_))) return false;
          if (hasSmoothness != other.hasSmoothness || (hasSmoothness && !smoothness_.Equals(other.smoothness_))) return false;
          if (hasGarbageMatte != other.hasGarbageMatte || (hasGarbageMatte && !garbageMatte_.Equals(other.garbageMatte_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("enabled", hasEnabled, enabled_, writer);
          PrintField("use_livematte_ultra", hasUseLivematteUltra, useLivematteUltra_, writer);
          PrintField("color", hasColor, color_, writer);
          PrintField("luminance_key", hasLuminanceKey, luminanceKey_, writer);
          PrintField("spill_suppression", hasSpillSuppression, spillSuppression_, writer);
          PrintField("tolerance_c", hasToleranceC, toleranceC_, writer);
          PrintField("tolerance_y", hasToleranceY, toleranceY_, writer);
          PrintField("smoothness", hasSmoothness, smoothness_, writer);
          PrintField("garbage_matte", hasGarbageMatte, garbageMatte_, writer);
        }

        public static matte_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static matte_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static matte_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static matte_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static matte_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static matte_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static matte_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static matte_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static matte_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static matte_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        private matte_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(matte_type prototype) {
          return new Builder(prototype);
        }

        static matte_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<matte_type, Builder> {
          private bool resultIsReadOnly;
          private matte_type result;

          protected override Builder ThisBuilder {
            get { return this; }
          }

          public Builder() {
            result = matte_type.DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(matte_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private matte_type PrepareBuilder() {
            if (resultIsReadOnly) {
              matte_type original = result;
              result = new matte_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override global::FrameWork.Data.Switcher.input_settings.Types.matte_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }

          public override Builder Clear() {
            result = matte_type.DefaultInstance;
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

          public override global::FrameWork.Data.Switcher.input_settings.Types.matte_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings.Types.matte_type.DefaultInstance; }
          }

          public override global::FrameWork.Data.Switcher.input_settings.Types.matte_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is matte_type) {
              return MergeFrom((matte_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(global::FrameWork.Data.Switcher.input_settings.Types.matte_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings.Types.matte_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
            if (other.HasUseLivematteUltra) {
              UseLivematteUltra = other.UseLivematteUltra;
            }
            if (other.HasColor) {
              MergeColor(other.Color);
            }
            if (other.HasLuminanceKey) {
              LuminanceKey = other.LuminanceKey;
            }
            if (other.HasSpillSuppression) {
              MergeSpillSuppression(other.SpillSuppression);
            }
            if (other.HasToleranceC) {
              ToleranceC = other.ToleranceC;
            }
            if (other.HasToleranceY) {
              ToleranceY = other.ToleranceY;
            }
            if (other.HasSmoothness) {
              Smoothness = other.Smoothness;
            }
            if (other.HasGarbageMatte) {
              MergeGarbageMatte(other.GarbageMatte);
            }
            return this;
          }

          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
        }
        
      }
      #endregion
      
    }
    
  }
  
  #endregion
}

#endregion Designer generated code
