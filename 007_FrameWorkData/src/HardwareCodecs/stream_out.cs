#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  public sealed partial class stream_out : pb::GeneratedMessageLite<stream_out, stream_out.Builder> {
    private static readonly stream_out defaultInstance = new stream_out().MakeReadOnly();

    private static readonly string[] _streamOutFieldNames = new string[] {  };

    private static readonly uint[] _streamOutFieldTags = new uint[] {  };

    private stream_out() { }

    public static stream_out DefaultInstance {
      get { return defaultInstance; }
    }

    public override stream_out DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override stream_out ThisMessage {
      get { return this; }
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _streamOutFieldNames;
    }

    private int memoizedSerializedSize = -1;

    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      stream_out other = obj as stream_out;
      if (other == null) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
    }

    public static stream_out ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static stream_out ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static stream_out ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static stream_out ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static stream_out ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static stream_out ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    public static stream_out ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }

    public static stream_out ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }

    public static stream_out ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static stream_out ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    private stream_out MakeReadOnly() {
      return this;
    }

    public static Builder CreateBuilder() { return new Builder(); }

    public override Builder ToBuilder() { return CreateBuilder(this); }

    public override Builder CreateBuilderForType() { return new Builder(); }

    public static Builder CreateBuilder(stream_out prototype) {
      return new Builder(prototype);
    }

    static stream_out() {
      object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
    }

    public sealed partial class Builder : pb::GeneratedBuilderLite<stream_out, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }

      private bool resultIsReadOnly;

      private stream_out result;

      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }

      internal Builder(stream_out cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      private stream_out PrepareBuilder() {
        if (resultIsReadOnly) {
          stream_out original = result;
          result = new stream_out();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }

      protected override stream_out MessageBeingBuilt {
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

      public override stream_out DefaultInstanceForType {
        get { return global::FrameWork.Data.HardwareCodecs.stream_out.DefaultInstance; }
      }

      public override stream_out BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }

      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is stream_out) {
          return MergeFrom((stream_out) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      public override Builder MergeFrom(stream_out other) {
        if (other == global::FrameWork.Data.HardwareCodecs.stream_out.DefaultInstance) return this;
        PrepareBuilder();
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
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_streamOutFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _streamOutFieldTags[field_ordinal];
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
    public static partial class Types {
      public sealed partial class h264 : pb::GeneratedMessageLite<h264, h264.Builder> {
        private static readonly h264 defaultInstance = new h264().MakeReadOnly();

        private static readonly string[] _h264FieldNames = new string[] {  };

        private static readonly uint[] _h264FieldTags = new uint[] {  };

        private h264() { }

        public static h264 DefaultInstance {
          get { return defaultInstance; }
        }

        public override h264 DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override h264 ThisMessage {
          get { return this; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _h264FieldNames;
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          h264 other = obj as h264;
          if (other == null) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
        }

        public static h264 ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static h264 ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static h264 ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static h264 ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static h264 ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static h264 ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static h264 ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static h264 ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static h264 ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static h264 ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private h264 MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(h264 prototype) {
          return new Builder(prototype);
        }

        static h264() {
          object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<h264, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private h264 result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(h264 cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private h264 PrepareBuilder() {
            if (resultIsReadOnly) {
              h264 original = result;
              result = new h264();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override h264 MessageBeingBuilt {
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

          public override h264 DefaultInstanceForType {
            get { return global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.DefaultInstance; }
          }

          public override h264 BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is h264) {
              return MergeFrom((h264) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(h264 other) {
            if (other == global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.DefaultInstance) return this;
            PrepareBuilder();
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
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_h264FieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _h264FieldTags[field_ordinal];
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
        public static partial class Types {
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            private static readonly settings defaultInstance = new settings().MakeReadOnly();

            private static readonly string[] _settingsFieldNames = new string[] { "aspect_ratio", "avg_bitrate", "codec_profile", "framerate", "keyframe_rate", "lut", "max_bitrate", "progressive", "xres", "yres" };

            private static readonly uint[] _settingsFieldTags = new uint[] { 325, 560, 520, 242, 480, 722, 640, 400, 80, 160 };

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

            public const int XresFieldNumber = 10;

            private bool hasXres;

            private int xres_;

            public bool HasXres {
              get { return hasXres; }
            }

            public int Xres {
              get { return xres_; }
            }

            public const int YresFieldNumber = 20;

            private bool hasYres;

            private int yres_;

            public bool HasYres {
              get { return hasYres; }
            }

            public int Yres {
              get { return yres_; }
            }

            public const int FramerateFieldNumber = 30;

            private bool hasFramerate;

            private global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type framerate_;

            public bool HasFramerate {
              get { return hasFramerate; }
            }

            public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type Framerate {
              get { return framerate_ ?? global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.DefaultInstance; }
            }

            public const int AspectRatioFieldNumber = 40;

            private bool hasAspectRatio;

            private float aspectRatio_;

            public bool HasAspectRatio {
              get { return hasAspectRatio; }
            }

            public float AspectRatio {
              get { return aspectRatio_; }
            }

            public const int ProgressiveFieldNumber = 50;

            private bool hasProgressive;

            private bool progressive_;

            public bool HasProgressive {
              get { return hasProgressive; }
            }

            public bool Progressive {
              get { return progressive_; }
            }

            public const int KeyframeRateFieldNumber = 60;

            private bool hasKeyframeRate;

            private int keyframeRate_;

            public bool HasKeyframeRate {
              get { return hasKeyframeRate; }
            }

            public int KeyframeRate {
              get { return keyframeRate_; }
            }

            public const int CodecProfileFieldNumber = 65;

            private bool hasCodecProfile;

            private global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile codecProfile_ = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_baseline;

            public bool HasCodecProfile {
              get { return hasCodecProfile; }
            }

            public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile CodecProfile {
              get { return codecProfile_; }
            }

            public const int AvgBitrateFieldNumber = 70;

            private bool hasAvgBitrate;

            private int avgBitrate_;

            public bool HasAvgBitrate {
              get { return hasAvgBitrate; }
            }

            public int AvgBitrate {
              get { return avgBitrate_; }
            }

            public const int MaxBitrateFieldNumber = 80;

            private bool hasMaxBitrate;

            private int maxBitrate_;

            public bool HasMaxBitrate {
              get { return hasMaxBitrate; }
            }

            public int MaxBitrate {
              get { return maxBitrate_; }
            }

            public const int LutFieldNumber = 90;

            private bool hasLut;

            private global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type lut_;

            public bool HasLut {
              get { return hasLut; }
            }

            public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type Lut {
              get { return lut_ ?? global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.DefaultInstance; }
            }

            public override bool IsInitialized {
              get {
                return true;
              }
            }

            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _settingsFieldNames;
              if (hasXres) {
                output.WriteInt32(10, field_names[8], Xres);
              }
              if (hasYres) {
                output.WriteInt32(20, field_names[9], Yres);
              }
              if (hasFramerate) {
                output.WriteMessage(30, field_names[3], Framerate);
              }
              if (hasAspectRatio) {
                output.WriteFloat(40, field_names[0], AspectRatio);
              }
              if (hasProgressive) {
                output.WriteBool(50, field_names[7], Progressive);
              }
              if (hasKeyframeRate) {
                output.WriteInt32(60, field_names[4], KeyframeRate);
              }
              if (hasCodecProfile) {
                output.WriteEnum(65, field_names[2], (int) CodecProfile, CodecProfile);
              }
              if (hasAvgBitrate) {
                output.WriteInt32(70, field_names[1], AvgBitrate);
              }
              if (hasMaxBitrate) {
                output.WriteInt32(80, field_names[6], MaxBitrate);
              }
              if (hasLut) {
                output.WriteMessage(90, field_names[5], Lut);
              }
            }

            private int memoizedSerializedSize = -1;

            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasXres) {
                  size += pb::CodedOutputStream.ComputeInt32Size(10, Xres);
                }
                if (hasYres) {
                  size += pb::CodedOutputStream.ComputeInt32Size(20, Yres);
                }
                if (hasFramerate) {
                  size += pb::CodedOutputStream.ComputeMessageSize(30, Framerate);
                }
                if (hasAspectRatio) {
                  size += pb::CodedOutputStream.ComputeFloatSize(40, AspectRatio);
                }
                if (hasProgressive) {
                  size += pb::CodedOutputStream.ComputeBoolSize(50, Progressive);
                }
                if (hasKeyframeRate) {
                  size += pb::CodedOutputStream.ComputeInt32Size(60, KeyframeRate);
                }
                if (hasCodecProfile) {
                  size += pb::CodedOutputStream.ComputeEnumSize(65, (int) CodecProfile);
                }
                if (hasAvgBitrate) {
                  size += pb::CodedOutputStream.ComputeInt32Size(70, AvgBitrate);
                }
                if (hasMaxBitrate) {
                  size += pb::CodedOutputStream.ComputeInt32Size(80, MaxBitrate);
                }
                if (hasLut) {
                  size += pb::CodedOutputStream.ComputeMessageSize(90, Lut);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasXres) hash ^= xres_.GetHashCode();
              if (hasYres) hash ^= yres_.GetHashCode();
              if (hasFramerate) hash ^= framerate_.GetHashCode();
              if (hasAspectRatio) hash ^= aspectRatio_.GetHashCode();
              if (hasProgressive) hash ^= progressive_.GetHashCode();
              if (hasKeyframeRate) hash ^= keyframeRate_.GetHashCode();
              if (hasCodecProfile) hash ^= codecProfile_.GetHashCode();
              if (hasAvgBitrate) hash ^= avgBitrate_.GetHashCode();
              if (hasMaxBitrate) hash ^= maxBitrate_.GetHashCode();
              if (hasLut) hash ^= lut_.GetHashCode();
              return hash;
            }

            public override bool Equals(object obj) {
              settings other = obj as settings;
              if (other == null) return false;
              if (hasXres != other.hasXres || (hasXres && !xres_.Equals(other.xres_))) return false;
              if (hasYres != other.hasYres || (hasYres && !yres_.Equals(other.yres_))) return false;
              if (hasFramerate != other.hasFramerate || (hasFramerate && !framerate_.Equals(other.framerate_))) return false;
              if (hasAspectRatio != other.hasAspectRatio || (hasAspectRatio && !aspectRatio_.Equals(other.aspectRatio_))) return false;
              if (hasProgressive != other.hasProgressive || (hasProgressive && !progressive_.Equals(other.progressive_))) return false;
              if (hasKeyframeRate != other.hasKeyframeRate || (hasKeyframeRate && !keyframeRate_.Equals(other.keyframeRate_))) return false;
              if (hasCodecProfile != other.hasCodecProfile || (hasCodecProfile && !codecProfile_.Equals(other.codecProfile_))) return false;
              if (hasAvgBitrate != other.hasAvgBitrate || (hasAvgBitrate && !avgBitrate_.Equals(other.avgBitrate_))) return false;
              if (hasMaxBitrate != other.hasMaxBitrate || (hasMaxBitrate && !maxBitrate_.Equals(other.maxBitrate_))) return false;
              if (hasLut != other.hasLut || (hasLut && !lut_.Equals(other.lut_))) return false;
              return true;
            }

            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("xres", hasXres, xres_, writer);
              PrintField("yres", hasYres, yres_, writer);
              PrintField("framerate", hasFramerate, framerate_, writer);
              PrintField("aspect_ratio", hasAspectRatio, aspectRatio_, writer);
              PrintField("progressive", hasProgressive, progressive_, writer);
              PrintField("keyframe_rate", hasKeyframeRate, keyframeRate_, writer);
              PrintField("codec_profile", hasCodecProfile, codecProfile_, writer);
              PrintField("avg_bitrate", hasAvgBitrate, avgBitrate_, writer);
              PrintField("max_bitrate", hasMaxBitrate, maxBitrate_, writer);
              PrintField("lut", hasLut, lut_, writer);
            }

            public static settings ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            public static settings ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }

            public static settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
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

            static settings() {
              object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
            }

            public sealed partial class Builder : pb::GeneratedBuilderLite<settings, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }

              private bool resultIsReadOnly;

              private settings result;

              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }

              internal Builder(settings cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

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
                get { return global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.DefaultInstance; }
              }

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

              public override Builder MergeFrom(settings other) {
                if (other == global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasXres) {
                  Xres = other.Xres;
                }
                if (other.HasYres) {
                  Yres = other.Yres;
                }
                if (other.HasFramerate) {
                  MergeFramerate(other.Framerate);
                }
                if (other.HasAspectRatio) {
                  AspectRatio = other.AspectRatio;
                }
                if (other.HasProgressive) {
                  Progressive = other.Progressive;
                }
                if (other.HasKeyframeRate) {
                  KeyframeRate = other.KeyframeRate;
                }
                if (other.HasCodecProfile) {
                  CodecProfile = other.CodecProfile;
                }
                if (other.HasAvgBitrate) {
                  AvgBitrate = other.AvgBitrate;
                }
                if (other.HasMaxBitrate) {
                  MaxBitrate = other.MaxBitrate;
                }
                if (other.HasLut) {
                  MergeLut(other.Lut);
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
                    case 80: {
                      result.hasXres = input.ReadInt32(ref result.xres_);
                      break;
                    }
                    case 160: {
                      result.hasYres = input.ReadInt32(ref result.yres_);
                      break;
                    }
                    case 242: {
                      global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.Builder subBuilder = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.CreateBuilder();
                      if (result.hasFramerate) {
                        subBuilder.MergeFrom(Framerate);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      Framerate = subBuilder.BuildPartial();
                      break;
                    }
                    case 325: {
                      result.hasAspectRatio = input.ReadFloat(ref result.aspectRatio_);
                      break;
                    }
                    case 400: {
                      result.hasProgressive = input.ReadBool(ref result.progressive_);
                      break;
                    }
                    case 480: {
                      result.hasKeyframeRate = input.ReadInt32(ref result.keyframeRate_);
                      break;
                    }
                    case 520: {
                      object unknown;
                      if(input.ReadEnum(ref result.codecProfile_, out unknown)) {
                        result.hasCodecProfile = true;
                      }
                      break;
                    }
                    case 560: {
                      result.hasAvgBitrate = input.ReadInt32(ref result.avgBitrate_);
                      break;
                    }
                    case 640: {
                      result.hasMaxBitrate = input.ReadInt32(ref result.maxBitrate_);
                      break;
                    }
                    case 722: {
                      global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.Builder subBuilder = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.CreateBuilder();
                      if (result.hasLut) {
                        subBuilder.MergeFrom(Lut);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      Lut = subBuilder.BuildPartial();
                      break;
                    }
                  }
                }
                
                return this;
              }

              public bool HasXres {
                get { return result.hasXres; }
              }

              public int Xres {
                get { return result.Xres; }
                set { SetXres(value); }
              }

              public Builder SetXres(int value) {
                PrepareBuilder();
                result.hasXres = true;
                result.xres_ = value;
                return this;
              }

              public Builder ClearXres() {
                PrepareBuilder();
                result.hasXres = false;
                result.xres_ = 0;
                return this;
              }

              public bool HasYres {
                get { return result.hasYres; }
              }

              public int Yres {
                get { return result.Yres; }
                set { SetYres(value); }
              }

              public Builder SetYres(int value) {
                PrepareBuilder();
                result.hasYres = true;
                result.yres_ = value;
                return this;
              }

              public Builder ClearYres() {
                PrepareBuilder();
                result.hasYres = false;
                result.yres_ = 0;
                return this;
              }

              public bool HasFramerate {
                get { return result.hasFramerate; }
              }

              public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type Framerate {
                get { return result.Framerate; }
                set { SetFramerate(value); }
              }

              public Builder SetFramerate(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasFramerate = true;
                result.framerate_ = value;
                return this;
              }

              public Builder SetFramerate(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasFramerate = true;
                result.framerate_ = builderForValue.Build();
                return this;
              }

              public Builder MergeFramerate(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasFramerate &&
                    result.framerate_ != global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.DefaultInstance) {
                    result.framerate_ = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.CreateBuilder(result.framerate_).MergeFrom(value).BuildPartial();
                } else {
                  result.framerate_ = value;
                }
                result.hasFramerate = true;
                return this;
              }

              public Builder ClearFramerate() {
                PrepareBuilder();
                result.hasFramerate = false;
                result.framerate_ = null;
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

              public Builder ClearAspectRatio() {
                PrepareBuilder();
                result.hasAspectRatio = false;
                result.aspectRatio_ = 0F;
                return this;
              }

              public bool HasProgressive {
                get { return result.hasProgressive; }
              }

              public bool Progressive {
                get { return result.Progressive; }
                set { SetProgressive(value); }
              }

              public Builder SetProgressive(bool value) {
                PrepareBuilder();
                result.hasProgressive = true;
                result.progressive_ = value;
                return this;
              }

              public Builder ClearProgressive() {
                PrepareBuilder();
                result.hasProgressive = false;
                result.progressive_ = false;
                return this;
              }

              public bool HasKeyframeRate {
                get { return result.hasKeyframeRate; }
              }

              public int KeyframeRate {
                get { return result.KeyframeRate; }
                set { SetKeyframeRate(value); }
              }

              public Builder SetKeyframeRate(int value) {
                PrepareBuilder();
                result.hasKeyframeRate = true;
                result.keyframeRate_ = value;
                return this;
              }

              public Builder ClearKeyframeRate() {
                PrepareBuilder();
                result.hasKeyframeRate = false;
                result.keyframeRate_ = 0;
                return this;
              }

              public bool HasCodecProfile {
                get { return result.hasCodecProfile; }
              }

              public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile CodecProfile {
                get { return result.CodecProfile; }
                set { SetCodecProfile(value); }
              }

              public Builder SetCodecProfile(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile value) {
                PrepareBuilder();
                result.hasCodecProfile = true;
                result.codecProfile_ = value;
                return this;
              }

              public Builder ClearCodecProfile() {
                PrepareBuilder();
                result.hasCodecProfile = false;
                result.codecProfile_ = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.e_codec_profile.k_baseline;
                return this;
              }

              public bool HasAvgBitrate {
                get { return result.hasAvgBitrate; }
              }

              public int AvgBitrate {
                get { return result.AvgBitrate; }
                set { SetAvgBitrate(value); }
              }

              public Builder SetAvgBitrate(int value) {
                PrepareBuilder();
                result.hasAvgBitrate = true;
                result.avgBitrate_ = value;
                return this;
              }

              public Builder ClearAvgBitrate() {
                PrepareBuilder();
                result.hasAvgBitrate = false;
                result.avgBitrate_ = 0;
                return this;
              }

              public bool HasMaxBitrate {
                get { return result.hasMaxBitrate; }
              }

              public int MaxBitrate {
                get { return result.MaxBitrate; }
                set { SetMaxBitrate(value); }
              }

              public Builder SetMaxBitrate(int value) {
                PrepareBuilder();
                result.hasMaxBitrate = true;
                result.maxBitrate_ = value;
                return this;
              }

              public Builder ClearMaxBitrate() {
                PrepareBuilder();
                result.hasMaxBitrate = false;
                result.maxBitrate_ = 0;
                return this;
              }

              public bool HasLut {
                get { return result.hasLut; }
              }

              public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type Lut {
                get { return result.Lut; }
                set { SetLut(value); }
              }

              public Builder SetLut(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasLut = true;
                result.lut_ = value;
                return this;
              }

              public Builder SetLut(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasLut = true;
                result.lut_ = builderForValue.Build();
                return this;
              }

              public Builder MergeLut(global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasLut &&
                    result.lut_ != global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.DefaultInstance) {
                    result.lut_ = global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.CreateBuilder(result.lut_).MergeFrom(value).BuildPartial();
                } else {
                  result.lut_ = value;
                }
                result.hasLut = true;
                return this;
              }

              public Builder ClearLut() {
                PrepareBuilder();
                result.hasLut = false;
                result.lut_ = null;
                return this;
              }

            }
            public static partial class Types {
              public enum e_codec_profile {
                k_baseline = 0,
                k_main = 1,
                k_high = 2,
                k_hevc_main = 3,
                k_hevc_main10 = 4,
              }

              public sealed partial class frame_rate_type : pb::GeneratedMessageLite<frame_rate_type, frame_rate_type.Builder> {
                private static readonly frame_rate_type defaultInstance = new frame_rate_type().MakeReadOnly();

                private static readonly string[] _frameRateTypeFieldNames = new string[] { "d", "n" };

                private static readonly uint[] _frameRateTypeFieldTags = new uint[] { 160, 80 };

                private frame_rate_type() { }

                public static frame_rate_type DefaultInstance {
                  get { return defaultInstance; }
                }

                public override frame_rate_type DefaultInstanceForType {
                  get { return DefaultInstance; }
                }

                protected override frame_rate_type ThisMessage {
                  get { return this; }
                }

                public const int NFieldNumber = 10;

                private bool hasN;

                private int n_;

                public bool HasN {
                  get { return hasN; }
                }

                public int N {
                  get { return n_; }
                }

                public const int DFieldNumber = 20;

                private bool hasD;

                private int d_;

                public bool HasD {
                  get { return hasD; }
                }

                public int D {
                  get { return d_; }
                }

                public override bool IsInitialized {
                  get {
                    return true;
                  }
                }

                public override void WriteTo(pb::ICodedOutputStream output) {
                  int size = SerializedSize;
                  string[] field_names = _frameRateTypeFieldNames;
                  if (hasN) {
                    output.WriteInt32(10, field_names[1], N);
                  }
                  if (hasD) {
                    output.WriteInt32(20, field_names[0], D);
                  }
                }

                private int memoizedSerializedSize = -1;

                public override int SerializedSize {
                  get {
                    int size = memoizedSerializedSize;
                    if (size != -1) return size;
                    
                    size = 0;
                    if (hasN) {
                      size += pb::CodedOutputStream.ComputeInt32Size(10, N);
                    }
                    if (hasD) {
                      size += pb::CodedOutputStream.ComputeInt32Size(20, D);
                    }
                    memoizedSerializedSize = size;
                    return size;
                  }
                }

                public override int GetHashCode() {
                  int hash = GetType().GetHashCode();
                  if (hasN) hash ^= n_.GetHashCode();
                  if (hasD) hash ^= d_.GetHashCode();
                  return hash;
                }

                public override bool Equals(object obj) {
                  frame_rate_type other = obj as frame_rate_type;
                  if (other == null) return false;
                  if (hasN != other.hasN || (hasN && !n_.Equals(other.n_))) return false;
                  if (hasD != other.hasD || (hasD && !d_.Equals(other.d_))) return false;
                  return true;
                }

                public override void PrintTo(global::System.IO.TextWriter writer) {
                  PrintField("n", hasN, n_, writer);
                  PrintField("d", hasD, d_, writer);
                }

                public static frame_rate_type ParseFrom(pb::ByteString data) {
                  return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
                }

                public static frame_rate_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
                }

                public static frame_rate_type ParseFrom(byte[] data) {
                  return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
                }

                public static frame_rate_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
                }

                public static frame_rate_type ParseFrom(global::System.IO.Stream input) {
                  return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
                }

                public static frame_rate_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
                }

                public static frame_rate_type ParseDelimitedFrom(global::System.IO.Stream input) {
                  return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
                }

                public static frame_rate_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
                }

                public static frame_rate_type ParseFrom(pb::ICodedInputStream input) {
                  return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
                }

                public static frame_rate_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
                }

                private frame_rate_type MakeReadOnly() {
                  return this;
                }

                public static Builder CreateBuilder() { return new Builder(); }

                public override Builder ToBuilder() { return CreateBuilder(this); }

                public override Builder CreateBuilderForType() { return new Builder(); }

                public static Builder CreateBuilder(frame_rate_type prototype) {
                  return new Builder(prototype);
                }

                static frame_rate_type() {
                  object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
                }

                public sealed partial class Builder : pb::GeneratedBuilderLite<frame_rate_type, Builder> {
                  protected override Builder ThisBuilder {
                    get { return this; }
                  }

                  private bool resultIsReadOnly;

                  private frame_rate_type result;

                  public Builder() {
                    result = DefaultInstance;
                    resultIsReadOnly = true;
                  }

                  internal Builder(frame_rate_type cloneFrom) {
                    result = cloneFrom;
                    resultIsReadOnly = true;
                  }

                  private frame_rate_type PrepareBuilder() {
                    if (resultIsReadOnly) {
                      frame_rate_type original = result;
                      result = new frame_rate_type();
                      resultIsReadOnly = false;
                      MergeFrom(original);
                    }
                    return result;
                  }

                  public override bool IsInitialized {
                    get { return result.IsInitialized; }
                  }

                  protected override frame_rate_type MessageBeingBuilt {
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

                  public override frame_rate_type DefaultInstanceForType {
                    get { return global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.DefaultInstance; }
                  }

                  public override frame_rate_type BuildPartial() {
                    if (resultIsReadOnly) {
                      return result;
                    }
                    resultIsReadOnly = true;
                    return result.MakeReadOnly();
                  }

                  public override Builder MergeFrom(pb::IMessageLite other) {
                    if (other is frame_rate_type) {
                      return MergeFrom((frame_rate_type) other);
                    } else {
                      base.MergeFrom(other);
                      return this;
                    }
                  }

                  public override Builder MergeFrom(frame_rate_type other) {
                    if (other == global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.frame_rate_type.DefaultInstance) return this;
                    PrepareBuilder();
                    if (other.HasN) {
                      N = other.N;
                    }
                    if (other.HasD) {
                      D = other.D;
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
                      if(tag == 0 && field_name != null) {
                        int field_ordinal = global::System.Array.BinarySearch(_frameRateTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                        if(field_ordinal >= 0)
                          tag = _frameRateTypeFieldTags[field_ordinal];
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
                        case 80: {
                          result.hasN = input.ReadInt32(ref result.n_);
                          break;
                        }
                        case 160: {
                          result.hasD = input.ReadInt32(ref result.d_);
                          break;
                        }
                      }
                    }
                    
                    return this;
                  }

                  public bool HasN {
                    get { return result.hasN; }
                  }

                  public int N {
                    get { return result.N; }
                    set { SetN(value); }
                  }

                  public Builder SetN(int value) {
                    PrepareBuilder();
                    result.hasN = true;
                    result.n_ = value;
                    return this;
                  }

                  public Builder ClearN() {
                    PrepareBuilder();
                    result.hasN = false;
                    result.n_ = 0;
                    return this;
                  }

                  public bool HasD {
                    get { return result.hasD; }
                  }

                  public int D {
                    get { return result.D; }
                    set { SetD(value); }
                  }

                  public Builder SetD(int value) {
                    PrepareBuilder();
                    result.hasD = true;
                    result.d_ = value;
                    return this;
                  }

                  public Builder ClearD() {
                    PrepareBuilder();
                    result.hasD = false;
                    result.d_ = 0;
                    return this;
                  }

                }
              }
              public sealed partial class lut_type : pb::GeneratedMessageLite<lut_type, lut_type.Builder> {
                private static readonly lut_type defaultInstance = new lut_type().MakeReadOnly();

                private static readonly string[] _lutTypeFieldNames = new string[] { "file_path", "id", "name" };

                private static readonly uint[] _lutTypeFieldTags = new uint[] { 242, 82, 162 };

                private lut_type() { }

                public static lut_type DefaultInstance {
                  get { return defaultInstance; }
                }

                public override lut_type DefaultInstanceForType {
                  get { return DefaultInstance; }
                }

                protected override lut_type ThisMessage {
                  get { return this; }
                }

                public const int IdFieldNumber = 10;

                private bool hasId;

                private string id_ = "";

                public bool HasId {
                  get { return hasId; }
                }

                public string Id {
                  get { return id_; }
                }

                public const int NameFieldNumber = 20;

                private bool hasName;

                private string name_ = "";

                public bool HasName {
                  get { return hasName; }
                }

                public string Name {
                  get { return name_; }
                }

                public const int FilePathFieldNumber = 30;

                private bool hasFilePath;

                private string filePath_ = "";

                public bool HasFilePath {
                  get { return hasFilePath; }
                }

                public string FilePath {
                  get { return filePath_; }
                }

                public override bool IsInitialized {
                  get {
                    return true;
                  }
                }

                public override void WriteTo(pb::ICodedOutputStream output) {
                  int size = SerializedSize;
                  string[] field_names = _lutTypeFieldNames;
                  if (hasId) {
                    output.WriteString(10, field_names[1], Id);
                  }
                  if (hasName) {
                    output.WriteString(20, field_names[2], Name);
                  }
                  if (hasFilePath) {
                    output.WriteString(30, field_names[0], FilePath);
                  }
                }

                private int memoizedSerializedSize = -1;

                public override int SerializedSize {
                  get {
                    int size = memoizedSerializedSize;
                    if (size != -1) return size;
                    
                    size = 0;
                    if (hasId) {
                      size += pb::CodedOutputStream.ComputeStringSize(10, Id);
                    }
                    if (hasName) {
                      size += pb::CodedOutputStream.ComputeStringSize(20, Name);
                    }
                    if (hasFilePath) {
                      size += pb::CodedOutputStream.ComputeStringSize(30, FilePath);
                    }
                    memoizedSerializedSize = size;
                    return size;
                  }
                }

                public override int GetHashCode() {
                  int hash = GetType().GetHashCode();
                  if (hasId) hash ^= id_.GetHashCode();
                  if (hasName) hash ^= name_.GetHashCode();
                  if (hasFilePath) hash ^= filePath_.GetHashCode();
                  return hash;
                }

                public override bool Equals(object obj) {
                  lut_type other = obj as lut_type;
                  if (other == null) return false;
                  if (hasId != other.hasId || (hasId && !id_.Equals(other.id_))) return false;
                  if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
                  if (hasFilePath != other.hasFilePath || (hasFilePath && !filePath_.Equals(other.filePath_))) return false;
                  return true;
                }

                public override void PrintTo(global::System.IO.TextWriter writer) {
                  PrintField("id", hasId, id_, writer);
                  PrintField("name", hasName, name_, writer);
                  PrintField("file_path", hasFilePath, filePath_, writer);
                }

                public static lut_type ParseFrom(pb::ByteString data) {
                  return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
                }

                public static lut_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
                }

                public static lut_type ParseFrom(byte[] data) {
                  return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
                }

                public static lut_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
                }

                public static lut_type ParseFrom(global::System.IO.Stream input) {
                  return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
                }

                public static lut_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
                }

                public static lut_type ParseDelimitedFrom(global::System.IO.Stream input) {
                  return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
                }

                public static lut_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
                }

                public static lut_type ParseFrom(pb::ICodedInputStream input) {
                  return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
                }

                public static lut_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
                }

                private lut_type MakeReadOnly() {
                  return this;
                }

                public static Builder CreateBuilder() { return new Builder(); }

                public override Builder ToBuilder() { return CreateBuilder(this); }

                public override Builder CreateBuilderForType() { return new Builder(); }

                public static Builder CreateBuilder(lut_type prototype) {
                  return new Builder(prototype);
                }

                static lut_type() {
                  object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
                }

                public sealed partial class Builder : pb::GeneratedBuilderLite<lut_type, Builder> {
                  protected override Builder ThisBuilder {
                    get { return this; }
                  }

                  private bool resultIsReadOnly;

                  private lut_type result;

                  public Builder() {
                    result = DefaultInstance;
                    resultIsReadOnly = true;
                  }

                  internal Builder(lut_type cloneFrom) {
                    result = cloneFrom;
                    resultIsReadOnly = true;
                  }

                  private lut_type PrepareBuilder() {
                    if (resultIsReadOnly) {
                      lut_type original = result;
                      result = new lut_type();
                      resultIsReadOnly = false;
                      MergeFrom(original);
                    }
                    return result;
                  }

                  public override bool IsInitialized {
                    get { return result.IsInitialized; }
                  }

                  protected override lut_type MessageBeingBuilt {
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

                  public override lut_type DefaultInstanceForType {
                    get { return global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.DefaultInstance; }
                  }

                  public override lut_type BuildPartial() {
                    if (resultIsReadOnly) {
                      return result;
                    }
                    resultIsReadOnly = true;
                    return result.MakeReadOnly();
                  }

                  public override Builder MergeFrom(pb::IMessageLite other) {
                    if (other is lut_type) {
                      return MergeFrom((lut_type) other);
                    } else {
                      base.MergeFrom(other);
                      return this;
                    }
                  }

                  public override Builder MergeFrom(lut_type other) {
                    if (other == global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.Types.lut_type.DefaultInstance) return this;
                    PrepareBuilder();
                    if (other.HasId) {
                      Id = other.Id;
                    }
                    if (other.HasName) {
                      Name = other.Name;
                    }
                    if (other.HasFilePath) {
                      FilePath = other.FilePath;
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
                      if(tag == 0 && field_name != null) {
                        int field_ordinal = global::System.Array.BinarySearch(_lutTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                        if(field_ordinal >= 0)
                          tag = _lutTypeFieldTags[field_ordinal];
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
                        case 82: {
                          result.hasId = input.ReadString(ref result.id_);
                          break;
                        }
                        case 162: {
                          result.hasName = input.ReadString(ref result.name_);
                          break;
                        }
                        case 242: {
                          result.hasFilePath = input.ReadString(ref result.filePath_);
                          break;
                        }
                      }
                    }
                    
                    return this;
                  }

                  public bool HasId {
                    get { return result.hasId; }
                  }

                  public string Id {
                    get { return result.Id; }
                    set { SetId(value); }
                  }

                  public Builder SetId(string value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasId = true;
                    result.id_ = value;
                    return this;
                  }

                  public Builder ClearId() {
                    PrepareBuilder();
                    result.hasId = false;
                    result.id_ = "";
                    return this;
                  }

                  public bool HasName {
                    get { return result.hasName; }
                  }

                  public string Name {
                    get { return result.Name; }
                    set { SetName(value); }
                  }

                  public Builder SetName(string value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasName = true;
                    result.name_ = value;
                    return this;
                  }

                  public Builder ClearName() {
                    PrepareBuilder();
                    result.hasName = false;
                    result.name_ = "";
                    return this;
                  }

                  public bool HasFilePath {
                    get { return result.hasFilePath; }
                  }

                  public string FilePath {
                    get { return result.FilePath; }
                    set { SetFilePath(value); }
                  }

                  public Builder SetFilePath(string value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasFilePath = true;
                    result.filePath_ = value;
                    return this;
                  }

                  public Builder ClearFilePath() {
                    PrepareBuilder();
                    result.hasFilePath = false;
                    result.filePath_ = "";
                    return this;
                  }

                }
              }
            }
          }
        }
      }
      public sealed partial class aac : pb::GeneratedMessageLite<aac, aac.Builder> {
        private static readonly aac defaultInstance = new aac().MakeReadOnly();

        private static readonly string[] _aacFieldNames = new string[] {  };

        private static readonly uint[] _aacFieldTags = new uint[] {  };

        private aac() { }

        public static aac DefaultInstance {
          get { return defaultInstance; }
        }

        public override aac DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override aac ThisMessage {
          get { return this; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _aacFieldNames;
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          aac other = obj as aac;
          if (other == null) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
        }

        public static aac ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static aac ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static aac ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static aac ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static aac ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static aac ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static aac ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static aac ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static aac ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static aac ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private aac MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(aac prototype) {
          return new Builder(prototype);
        }

        static aac() {
          object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<aac, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private aac result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(aac cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private aac PrepareBuilder() {
            if (resultIsReadOnly) {
              aac original = result;
              result = new aac();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override aac MessageBeingBuilt {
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

          public override aac DefaultInstanceForType {
            get { return global::FrameWork.Data.HardwareCodecs.stream_out.Types.aac.DefaultInstance; }
          }

          public override aac BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is aac) {
              return MergeFrom((aac) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(aac other) {
            if (other == global::FrameWork.Data.HardwareCodecs.stream_out.Types.aac.DefaultInstance) return this;
            PrepareBuilder();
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
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_aacFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _aacFieldTags[field_ordinal];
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
        public static partial class Types {
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            private static readonly settings defaultInstance = new settings().MakeReadOnly();

            private static readonly string[] _settingsFieldNames = new string[] { "bit_rate", "no_channels", "sample_rate" };

            private static readonly uint[] _settingsFieldTags = new uint[] { 240, 160, 80 };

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

            public const int SampleRateFieldNumber = 10;

            private bool hasSampleRate;

            private int sampleRate_;

            public bool HasSampleRate {
              get { return hasSampleRate; }
            }

            public int SampleRate {
              get { return sampleRate_; }
            }

            public const int NoChannelsFieldNumber = 20;

            private bool hasNoChannels;

            private int noChannels_;

            public bool HasNoChannels {
              get { return hasNoChannels; }
            }

            public int NoChannels {
              get { return noChannels_; }
            }

            public const int BitRateFieldNumber = 30;

            private bool hasBitRate;

            private int bitRate_;

            public bool HasBitRate {
              get { return hasBitRate; }
            }

            public int BitRate {
              get { return bitRate_; }
            }

            public override bool IsInitialized {
              get {
                return true;
              }
            }

            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _settingsFieldNames;
              if (hasSampleRate) {
                output.WriteInt32(10, field_names[2], SampleRate);
              }
              if (hasNoChannels) {
                output.WriteInt32(20, field_names[1], NoChannels);
              }
              if (hasBitRate) {
                output.WriteInt32(30, field_names[0], BitRate);
              }
            }

            private int memoizedSerializedSize = -1;

            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasSampleRate) {
                  size += pb::CodedOutputStream.ComputeInt32Size(10, SampleRate);
                }
                if (hasNoChannels) {
                  size += pb::CodedOutputStream.ComputeInt32Size(20, NoChannels);
                }
                if (hasBitRate) {
                  size += pb::CodedOutputStream.ComputeInt32Size(30, BitRate);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasSampleRate) hash ^= sampleRate_.GetHashCode();
              if (hasNoChannels) hash ^= noChannels_.GetHashCode();
              if (hasBitRate) hash ^= bitRate_.GetHashCode();
              return hash;
            }

            public override bool Equals(object obj) {
              settings other = obj as settings;
              if (other == null) return false;
              if (hasSampleRate != other.hasSampleRate || (hasSampleRate && !sampleRate_.Equals(other.sampleRate_))) return false;
              if (hasNoChannels != other.hasNoChannels || (hasNoChannels && !noChannels_.Equals(other.noChannels_))) return false;
              if (hasBitRate != other.hasBitRate || (hasBitRate && !bitRate_.Equals(other.bitRate_))) return false;
              return true;
            }

            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("sample_rate", hasSampleRate, sampleRate_, writer);
              PrintField("no_channels", hasNoChannels, noChannels_, writer);
              PrintField("bit_rate", hasBitRate, bitRate_, writer);
            }

            public static settings ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            public static settings ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }

            public static settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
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

            static settings() {
              object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
            }

            public sealed partial class Builder : pb::GeneratedBuilderLite<settings, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }

              private bool resultIsReadOnly;

              private settings result;

              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }

              internal Builder(settings cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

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
                get { return global::FrameWork.Data.HardwareCodecs.stream_out.Types.aac.Types.settings.DefaultInstance; }
              }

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

              public override Builder MergeFrom(settings other) {
                if (other == global::FrameWork.Data.HardwareCodecs.stream_out.Types.aac.Types.settings.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasSampleRate) {
                  SampleRate = other.SampleRate;
                }
                if (other.HasNoChannels) {
                  NoChannels = other.NoChannels;
                }
                if (other.HasBitRate) {
                  BitRate = other.BitRate;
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
                    case 80: {
                      result.hasSampleRate = input.ReadInt32(ref result.sampleRate_);
                      break;
                    }
                    case 160: {
                      result.hasNoChannels = input.ReadInt32(ref result.noChannels_);
                      break;
                    }
                    case 240: {
                      result.hasBitRate = input.ReadInt32(ref result.bitRate_);
                      break;
                    }
                  }
                }
                
                return this;
              }

              public bool HasSampleRate {
                get { return result.hasSampleRate; }
              }

              public int SampleRate {
                get { return result.SampleRate; }
                set { SetSampleRate(value); }
              }

              public Builder SetSampleRate(int value) {
                PrepareBuilder();
                result.hasSampleRate = true;
                result.sampleRate_ = value;
                return this;
              }

              public Builder ClearSampleRate() {
                PrepareBuilder();
                result.hasSampleRate = false;
                result.sampleRate_ = 0;
                return this;
              }

              public bool HasNoChannels {
                get { return result.hasNoChannels; }
              }

              public int NoChannels {
                get { return result.NoChannels; }
                set { SetNoChannels(value); }
              }

              public Builder SetNoChannels(int value) {
                PrepareBuilder();
                result.hasNoChannels = true;
                result.noChannels_ = value;
                return this;
              }

              public Builder ClearNoChannels() {
                PrepareBuilder();
                result.hasNoChannels = false;
                result.noChannels_ = 0;
                return this;
              }

              public bool HasBitRate {
                get { return result.hasBitRate; }
              }

              public int BitRate {
                get { return result.BitRate; }
                set { SetBitRate(value); }
              }

              public Builder SetBitRate(int value) {
                PrepareBuilder();
                result.hasBitRate = true;
                result.bitRate_ = value;
                return this;
              }

              public Builder ClearBitRate() {
                PrepareBuilder();
                result.hasBitRate = false;
                result.bitRate_ = 0;
                return this;
              }

            }
          }
        }
      }
    }
  }
}

#endregion Designer generated code
