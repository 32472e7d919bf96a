#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {
  public sealed partial class display_settings : pb::GeneratedMessageLite<display_settings, display_settings.Builder> {
    public static partial class Types {
      public sealed partial class lut_type : pb::GeneratedMessageLite<lut_type, lut_type.Builder> {
      }
      public sealed partial class video_source_type : pb::GeneratedMessageLite<video_source_type, video_source_type.Builder> {
        public static video_source_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static video_source_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static video_source_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static video_source_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static video_source_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static video_source_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private video_source_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(video_source_type prototype) {
          return new Builder(prototype);
        }

        static video_source_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettings.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<video_source_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private video_source_type result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(video_source_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private video_source_type PrepareBuilder() {
            if (resultIsReadOnly) {
              video_source_type original = result;
              result = new video_source_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override video_source_type MessageBeingBuilt {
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

          public override video_source_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.DefaultInstance; }
          }

          public override video_source_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is video_source_type) {
              return MergeFrom((video_source_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(video_source_type other) {
            if (other == global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
            if (other.HasVideoType) {
              VideoType = other.VideoType;
            }
            if (other.HasVideoRowNumber) {
              VideoRowNumber = other.VideoRowNumber;
            }
            if (other.HasAudioType) {
              AudioType = other.AudioType;
            }
            if (other.HasAudioRowNumber) {
              AudioRowNumber = other.AudioRowNumber;
            }
            if (other.HasRect) {
              MergeRect(other.Rect);
            }
            if (other.HasWindowSettings) {
              MergeWindowSettings(other.WindowSettings);
            }
            if (other.HasWindowProcampNumber) {
              WindowProcampNumber = other.WindowProcampNumber;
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
                int field_ordinal = global::System.Array.BinarySearch(_videoSourceTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _videoSourceTypeFieldTags[field_ordinal];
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
                case 800: {
                  result.hasEnabled = input.ReadBool(ref result.enabled_);
                  break;
                }
                case 1600: {
                  object unknown;
                  if(input.ReadEnum(ref result.videoType_, out unknown)) {
                    result.hasVideoType = true;
                  }
                  break;
                }
                case 1608: {
                  result.hasVideoRowNumber = input.ReadInt32(ref result.videoRowNumber_);
                  break;
                }
                case 1680: {
                  object unknown;
                  if(input.ReadEnum(ref result.audioType_, out unknown)) {
                    result.hasAudioType = true;
                  }
                  break;
                }
                case 1688: {
                  result.hasAudioRowNumber = input.ReadInt32(ref result.audioRowNumber_);
                  break;
                }
                case 2002: {
                  global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.CreateBuilder();
                  if (result.hasRect) {
                    subBuilder.MergeFrom(Rect);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Rect = subBuilder.BuildPartial();
                  break;
                }
                case 2082: {
                  global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.CreateBuilder();
                  if (result.hasWindowSettings) {
                    subBuilder.MergeFrom(WindowSettings);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  WindowSettings = subBuilder.BuildPartial();
                  break;
                }
                case 2160: {
                  result.hasWindowProcampNumber = input.ReadInt32(ref result.windowProcampNumber_);
                  break;
                }
              }
            }
            
            return this;
          }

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
            result.enabled_ = true;
            return this;
          }

          public bool HasVideoType {
            get { return result.hasVideoType; }
          }

          public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum VideoType {
            get { return result.VideoType; }
            set { SetVideoType(value); }
          }

          public Builder SetVideoType(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum value) {
            PrepareBuilder();
            result.hasVideoType = true;
            result.videoType_ = value;
            return this;
          }

          public Builder ClearVideoType() {
            PrepareBuilder();
            result.hasVideoType = false;
            result.videoType_ = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.preview;
            return this;
          }

          public bool HasVideoRowNumber {
            get { return result.hasVideoRowNumber; }
          }

          public int VideoRowNumber {
            get { return result.VideoRowNumber; }
            set { SetVideoRowNumber(value); }
          }

          public Builder SetVideoRowNumber(int value) {
            PrepareBuilder();
            result.hasVideoRowNumber = true;
            result.videoRowNumber_ = value;
            return this;
          }

          public Builder ClearVideoRowNumber() {
            PrepareBuilder();
            result.hasVideoRowNumber = false;
            result.videoRowNumber_ = 0;
            return this;
          }

          public bool HasAudioType {
            get { return result.hasAudioType; }
          }

          public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum AudioType {
            get { return result.AudioType; }
            set { SetAudioType(value); }
          }

          public Builder SetAudioType(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum value) {
            PrepareBuilder();
            result.hasAudioType = true;
            result.audioType_ = value;
            return this;
          }

          public Builder ClearAudioType() {
            PrepareBuilder();
            result.hasAudioType = false;
            result.audioType_ = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.None;
            return this;
          }

          public bool HasAudioRowNumber {
            get { return result.hasAudioRowNumber; }
          }

          public int AudioRowNumber {
            get { return result.AudioRowNumber; }
            set { SetAudioRowNumber(value); }
          }

          public Builder SetAudioRowNumber(int value) {
            PrepareBuilder();
            result.hasAudioRowNumber = true;
            result.audioRowNumber_ = value;
            return this;
          }

          public Builder ClearAudioRowNumber() {
            PrepareBuilder();
            result.hasAudioRowNumber = false;
            result.audioRowNumber_ = 0;
            return this;
          }

          public bool HasRect {
            get { return result.hasRect; }
          }

          public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type Rect {
            get { return result.Rect; }
            set { SetRect(value); }
          }

          public Builder SetRect(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasRect = true;
            result.rect_ = value;
            return this;
          }

          public Builder SetRect(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasRect = true;
            result.rect_ = builderForValue.Build();
            return this;
          }

          public Builder MergeRect(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasRect &&
                result.rect_ != global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.DefaultInstance) {
                result.rect_ = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.CreateBuilder(result.rect_).MergeFrom(value).BuildPartial();
            } else {
              result.rect_ = value;
            }
            result.hasRect = true;
            return this;
          }

          public Builder ClearRect() {
            PrepareBuilder();
            result.hasRect = false;
            result.rect_ = null;
            return this;
          }

          public bool HasWindowSettings {
            get { return result.hasWindowSettings; }
          }

          public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type WindowSettings {
            get { return result.WindowSettings; }
            set { SetWindowSettings(value); }
          }

          public Builder SetWindowSettings(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasWindowSettings = true;
            result.windowSettings_ = value;
            return this;
          }

          public Builder SetWindowSettings(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasWindowSettings = true;
            result.windowSettings_ = builderForValue.Build();
            return this;
          }

          public Builder MergeWindowSettings(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasWindowSettings &&
                result.windowSettings_ != global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.DefaultInstance) {
                result.windowSettings_ = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.CreateBuilder(result.windowSettings_).MergeFrom(value).BuildPartial();
            } else {
              result.windowSettings_ = value;
            }
            result.hasWindowSettings = true;
            return this;
          }

          public Builder ClearWindowSettings() {
            PrepareBuilder();
            result.hasWindowSettings = false;
            result.windowSettings_ = null;
            return this;
          }

          public bool HasWindowProcampNumber {
            get { return result.hasWindowProcampNumber; }
          }

          public int WindowProcampNumber {
            get { return result.WindowProcampNumber; }
            set { SetWindowProcampNumber(value); }
          }

          public Builder SetWindowProcampNumber(int value) {
            PrepareBuilder();
            result.hasWindowProcampNumber = true;
            result.windowProcampNumber_ = value;
            return this;
          }

          public Builder ClearWindowProcampNumber() {
            PrepareBuilder();
            result.hasWindowProcampNumber = false;
            result.windowProcampNumber_ = -1;
            return this;
          }

        }
        public static partial class Types {
          public enum video_source_enum {
            @preview = 0,
            @program_out = 1,
            @External = 2,
            @Simulated = 3,
            @SimulatedClean = 4,
            @browser = 5,
            @WAVEFORM = 6,
            @VECTORSCOPE = 7,
            @ST_VIRTUAL_ISOMONITOR = 8,
            @IT_VIRTUAL_ISOMONITOR = 9,
            // Nothing shown (a value of this build's own).
            @Blank = 10,
          }

          public enum audio_source_enum {
            @None = 0,
            @NONE = 0,
            @kDisplaySettingsVidAudioNone = 0,
            @switcher_output = 1,
            @audio_input = 2,
            @aux_output = 3,
            @FOUR_CHANNELS = 4,
            @EIGHT_CHANNELS = 5,
            @FOUR_EIGHT_CHANNELS = 6,
            @SIXTEEN_CHANNELS = 7,
            @DelayedLeftRight = 8,
            @CombinedLeftRight = 9,
            @DelayedMono2 = 10,
            @CombinedMono2 = 11,
            @DelayedMono1to8 = 12,
            @CombinedMono1to8 = 13,
            @DelayedMono1to16 = 14,
            @CombinedMono1to16 = 15,
            // The audio connections the preview's audio slider tells apart (values of this
            // build's own).
            @SDI = 16,
            @AES = 17,
            @Embedded = 18,
            @Embedded6_3 = 19,
            @Embedded8_1 = 20,
            @MADI = 21,
            @Reference = 22,
            @Optional_In_HDMI_2 = 23,
            @Optional_In_DisplayPort_2_Preview_Monitor = 24,
            @Optional_In_DVI = 25,
            // The audio of sources 022's audio sliders follow: upstream (switcher) and external
            // inputs, the IP server, sound files and the sound bus, first-party and mixed SDI,
            // the mobile remote output, the aux output and the media players (values of this
            // build's own).
            @UPSTREAM = 26,
            @EXTERNAL = 27,
            @IPServerSource = 28,
            @Sound = 29,
            @SoundBus = 30,
            @SDI_FIRSTPARTY = 31,
            @SDIMIXEDOUT = 32,
            @MobileRemoteOutSource = 33,
            @AuxOut = 34,
            @DDR = 35,
          }

          public sealed partial class region_type : pb::GeneratedMessageLite<region_type, region_type.Builder> {
            private static readonly region_type defaultInstance = new region_type().MakeReadOnly();

            private static readonly string[] _regionTypeFieldNames = new string[] { "bottom", "left", "right", "top" };

            private static readonly uint[] _regionTypeFieldTags = new uint[] { 824, 800, 808, 816 };

            private region_type() { }

            public static region_type DefaultInstance {
              get { return defaultInstance; }
            }

            public override region_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }

            protected override region_type ThisMessage {
              get { return this; }
            }

            public const int LeftFieldNumber = 100;

            private bool hasLeft;

            private int left_;

            public bool HasLeft {
              get { return hasLeft; }
            }

            public int Left {
              get { return left_; }
            }

            public const int RightFieldNumber = 101;

            private bool hasRight;

            private int right_;

            public bool HasRight {
              get { return hasRight; }
            }

            public int Right {
              get { return right_; }
            }

            public const int TopFieldNumber = 102;

            private bool hasTop;

            private int top_;

            public bool HasTop {
              get { return hasTop; }
            }

            public int Top {
              get { return top_; }
            }

            public const int BottomFieldNumber = 103;

            private bool hasBottom;

            private int bottom_;

            public bool HasBottom {
              get { return hasBottom; }
            }

            public int Bottom {
              get { return bottom_; }
            }

            public override bool IsInitialized {
              get {
                return true;
              }
            }

            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _regionTypeFieldNames;
              if (hasLeft) {
                output.WriteInt32(100, field_names[1], Left);
              }
              if (hasRight) {
                output.WriteInt32(101, field_names[2], Right);
              }
              if (hasTop) {
                output.WriteInt32(102, field_names[3], Top);
              }
              if (hasBottom) {
                output.WriteInt32(103, field_names[0], Bottom);
              }
            }

            private int memoizedSerializedSize = -1;

            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasLeft) {
                  size += pb::CodedOutputStream.ComputeInt32Size(100, Left);
                }
                if (hasRight) {
                  size += pb::CodedOutputStream.ComputeInt32Size(101, Right);
                }
                if (hasTop) {
                  size += pb::CodedOutputStream.ComputeInt32Size(102, Top);
                }
                if (hasBottom) {
                  size += pb::CodedOutputStream.ComputeInt32Size(103, Bottom);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasLeft) hash ^= left_.GetHashCode();
              if (hasRight) hash ^= right_.GetHashCode();
              if (hasTop) hash ^= top_.GetHashCode();
              if (hasBottom) hash ^= bottom_.GetHashCode();
              return hash;
            }

            public override bool Equals(object obj) {
              region_type other = obj as region_type;
              if (other == null) return false;
              if (hasLeft != other.hasLeft || (hasLeft && !left_.Equals(other.left_))) return false;
              if (hasRight != other.hasRight || (hasRight && !right_.Equals(other.right_))) return false;
              if (hasTop != other.hasTop || (hasTop && !top_.Equals(other.top_))) return false;
              if (hasBottom != other.hasBottom || (hasBottom && !bottom_.Equals(other.bottom_))) return false;
              return true;
            }

            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("left", hasLeft, left_, writer);
              PrintField("right", hasRight, right_, writer);
              PrintField("top", hasTop, top_, writer);
              PrintField("bottom", hasBottom, bottom_, writer);
            }

            public static region_type ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static region_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static region_type ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static region_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static region_type ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static region_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            public static region_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }

            public static region_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }

            public static region_type ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static region_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            private region_type MakeReadOnly() {
              return this;
            }

            public static Builder CreateBuilder() { return new Builder(); }

            public override Builder ToBuilder() { return CreateBuilder(this); }

            public override Builder CreateBuilderForType() { return new Builder(); }

            public static Builder CreateBuilder(region_type prototype) {
              return new Builder(prototype);
            }

            static region_type() {
              object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettings.Descriptor, null);
            }

            public sealed partial class Builder : pb::GeneratedBuilderLite<region_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }

              private bool resultIsReadOnly;

              private region_type result;

            }
          }
          public sealed partial class window_settings_type : pb::GeneratedMessageLite<window_settings_type, window_settings_type.Builder> {
            public override bool Equals(object obj) {
              window_settings_type other = obj as window_settings_type;
              if (other == null) return false;
              if (hasCheckerboard != other.hasCheckerboard || (hasCheckerboard && !checkerboard_.Equals(other.checkerboard_))) return false;
              if (hasShowIllegal != other.hasShowIllegal || (hasShowIllegal && !showIllegal_.Equals(other.showIllegal_))) return false;
              if (hasShowAlpha != other.hasShowAlpha || (hasShowAlpha && !showAlpha_.Equals(other.showAlpha_))) return false;
              if (hasSafeArea43 != other.hasSafeArea43 || (hasSafeArea43 && !safeArea43_.Equals(other.safeArea43_))) return false;
              if (hasSafeAreaSquare != other.hasSafeAreaSquare || (hasSafeAreaSquare && !safeAreaSquare_.Equals(other.safeAreaSquare_))) return false;
              if (hasSafeArea916 != other.hasSafeArea916 || (hasSafeArea916 && !safeArea916_.Equals(other.safeArea916_))) return false;
              if (hasTitleSafe != other.hasTitleSafe || (hasTitleSafe && !titleSafe_.Equals(other.titleSafe_))) return false;
              if (hasCentreCross != other.hasCentreCross || (hasCentreCross && !centreCross_.Equals(other.centreCross_))) return false;
              if (hasTracking != other.hasTracking || (hasTracking && !tracking_.Equals(other.tracking_))) return false;
              if (hasHotSpots != other.hasHotSpots || (hasHotSpots && !hotSpots_.Equals(other.hotSpots_))) return false;
              if (hasFlipLeftRight != other.hasFlipLeftRight || (hasFlipLeftRight && !flipLeftRight_.Equals(other.flipLeftRight_))) return false;
              if (hasBlueOnly != other.hasBlueOnly || (hasBlueOnly && !blueOnly_.Equals(other.blueOnly_))) return false;
              if (hasMarkers != other.hasMarkers || (hasMarkers && !markers_.Equals(other.markers_))) return false;
              if (hasDelegate != other.hasDelegate || (hasDelegate && !delegate_.Equals(other.delegate_))) return false;
              if (hasConfigGearAlpha != other.hasConfigGearAlpha || (hasConfigGearAlpha && !configGearAlpha_.Equals(other.configGearAlpha_))) return false;
              if (hasConfigGearColor != other.hasConfigGearColor || (hasConfigGearColor && !configGearColor_.Equals(other.configGearColor_))) return false;
              if (hasConfigCameraColor != other.hasConfigCameraColor || (hasConfigCameraColor && !configCameraColor_.Equals(other.configCameraColor_))) return false;
              if (hasConfigCameraAlpha != other.hasConfigCameraAlpha || (hasConfigCameraAlpha && !configCameraAlpha_.Equals(other.configCameraAlpha_))) return false;
              if (hasProgram != other.hasProgram || (hasProgram && !program_.Equals(other.program_))) return false;
              if (hasPreview != other.hasPreview || (hasPreview && !preview_.Equals(other.preview_))) return false;
              if (hasInterleavedPreviewMode != other.hasInterleavedPreviewMode || (hasInterleavedPreviewMode && !interleavedPreviewMode_.Equals(other.interleavedPreviewMode_))) return false;
              if (hasAudioSliderPosition != other.hasAudioSliderPosition || (hasAudioSliderPosition && !audioSliderPosition_.Equals(other.audioSliderPosition_))) return false;
              if (hasAudioSliderAlpha != other.hasAudioSliderAlpha || (hasAudioSliderAlpha && !audioSliderAlpha_.Equals(other.audioSliderAlpha_))) return false;
              return true;
            }

            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("checkerboard", hasCheckerboard, checkerboard_, writer);
              PrintField("show_illegal", hasShowIllegal, showIllegal_, writer);
              PrintField("show_alpha", hasShowAlpha, showAlpha_, writer);
              PrintField("safe_area43", hasSafeArea43, safeArea43_, writer);
              PrintField("safe_area_square", hasSafeAreaSquare, safeAreaSquare_, writer);
              PrintField("safe_area916", hasSafeArea916, safeArea916_, writer);
              PrintField("title_safe", hasTitleSafe, titleSafe_, writer);
              PrintField("centre_cross", hasCentreCross, centreCross_, writer);
              PrintField("tracking", hasTracking, tracking_, writer);
              PrintField("hot_spots", hasHotSpots, hotSpots_, writer);
              PrintField("flip_left_right", hasFlipLeftRight, flipLeftRight_, writer);
              PrintField("blue_only", hasBlueOnly, blueOnly_, writer);
              PrintField("markers", hasMarkers, markers_, writer);
              PrintField("delegate", hasDelegate, delegate_, writer);
              PrintField("config_gear_alpha", hasConfigGearAlpha, configGearAlpha_, writer);
              PrintField("config_gear_color", hasConfigGearColor, configGearColor_, writer);
              PrintField("config_camera_color", hasConfigCameraColor, configCameraColor_, writer);
              PrintField("config_camera_alpha", hasConfigCameraAlpha, configCameraAlpha_, writer);
              PrintField("program", hasProgram, program_, writer);
              PrintField("preview", hasPreview, preview_, writer);
              PrintField("interleaved_preview_mode", hasInterleavedPreviewMode, interleavedPreviewMode_, writer);
              PrintField("audio_slider_position", hasAudioSliderPosition, audioSliderPosition_, writer);
              PrintField("audio_slider_alpha", hasAudioSliderAlpha, audioSliderAlpha_, writer);
            }

            public static window_settings_type ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static window_settings_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static window_settings_type ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static window_settings_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static window_settings_type ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static window_settings_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            public static window_settings_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }

            public static window_settings_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }

            public static window_settings_type ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static window_settings_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            private window_settings_type MakeReadOnly() {
              return this;
            }

            public static Builder CreateBuilder() { return new Builder(); }

            public override Builder ToBuilder() { return CreateBuilder(this); }

            public override Builder CreateBuilderForType() { return new Builder(); }

            public static Builder CreateBuilder(window_settings_type prototype) {
              return new Builder(prototype);
            }

            static window_settings_type() {
              object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettings.Descriptor, null);
            }

            public sealed partial class Builder : pb::GeneratedBuilderLite<window_settings_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }

              private bool resultIsReadOnly;

              private window_settings_type result;

              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }

              internal Builder(window_settings_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

              private window_settings_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  window_settings_type original = result;
                  result = new window_settings_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }

              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }

              protected override window_settings_type MessageBeingBuilt {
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

              public override window_settings_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.DefaultInstance; }
              }

              public override window_settings_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }

              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is window_settings_type) {
                  return MergeFrom((window_settings_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }

              public override Builder MergeFrom(window_settings_type other) {
                if (other == global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasCheckerboard) {
                  Checkerboard = other.Checkerboard;
                }
                if (other.HasShowIllegal) {
                  ShowIllegal = other.ShowIllegal;
                }
                if (other.HasShowAlpha) {
                  ShowAlpha = other.ShowAlpha;
                }
                if (other.HasSafeArea43) {
                  SafeArea43 = other.SafeArea43;
                }
                if (other.HasSafeAreaSquare) {
                  SafeAreaSquare = other.SafeAreaSquare;
                }
                if (other.HasSafeArea916) {
                  SafeArea916 = other.SafeArea916;
                }
                if (other.HasTitleSafe) {
                  TitleSafe = other.TitleSafe;
                }
                if (other.HasCentreCross) {
                  CentreCross = other.CentreCross;
                }
                if (other.HasTracking) {
                  Tracking = other.Tracking;
                }
                if (other.HasHotSpots) {
                  HotSpots = other.HotSpots;
                }
                if (other.HasFlipLeftRight) {
                  FlipLeftRight = other.FlipLeftRight;
                }
                if (other.HasBlueOnly) {
                  BlueOnly = other.BlueOnly;
                }
                if (other.HasMarkers) {
                  Markers = other.Markers;
                }
                if (other.HasDelegate) {
                  Delegate = other.Delegate;
                }
                if (other.HasConfigGearAlpha) {
                  ConfigGearAlpha = other.ConfigGearAlpha;
                }
                if (other.HasConfigGearColor) {
                  MergeConfigGearColor(other.ConfigGearColor);
                }
                if (other.HasConfigCameraColor) {
                  MergeConfigCameraColor(other.ConfigCameraColor);
                }
                if (other.HasConfigCameraAlpha) {
                  ConfigCameraAlpha = other.ConfigCameraAlpha;
                }
                if (other.HasProgram) {
                  Program = other.Program;
                }
                if (other.HasPreview) {
                  Preview = other.Preview;
                }
                if (other.HasInterleavedPreviewMode) {
                  InterleavedPreviewMode = other.InterleavedPreviewMode;
                }
                if (other.HasAudioSliderPosition) {
                  AudioSliderPosition = other.AudioSliderPosition;
                }
                if (other.HasAudioSliderAlpha) {
                  AudioSliderAlpha = other.AudioSliderAlpha;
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
                    int field_ordinal = global::System.Array.BinarySearch(_windowSettingsTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _windowSettingsTypeFieldTags[field_ordinal];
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
                    case 800: {
                      result.hasCheckerboard = input.ReadBool(ref result.checkerboard_);
                      break;
                    }
                    case 880: {
                      result.hasShowIllegal = input.ReadBool(ref result.showIllegal_);
                      break;
                    }
                    case 960: {
                      result.hasShowAlpha = input.ReadBool(ref result.showAlpha_);
                      break;
                    }
                    case 1040: {
                      result.hasSafeArea43 = input.ReadBool(ref result.safeArea43_);
                      break;
                    }
                    case 1048: {
                      result.hasSafeAreaSquare = input.ReadBool(ref result.safeAreaSquare_);
                      break;
                    }
                    case 1056: {
                      result.hasSafeArea916 = input.ReadBool(ref result.safeArea916_);
                      break;
                    }
                    case 1120: {
                      result.hasTitleSafe = input.ReadBool(ref result.titleSafe_);
                      break;
                    }
                    case 1200: {
                      result.hasCentreCross = input.ReadBool(ref result.centreCross_);
                      break;
                    }
                    case 1280: {
                      result.hasTracking = input.ReadBool(ref result.tracking_);
                      break;
                    }
                    case 1360: {
                      result.hasHotSpots = input.ReadBool(ref result.hotSpots_);
                      break;
                    }
                    case 1368: {
                      result.hasFlipLeftRight = input.ReadBool(ref result.flipLeftRight_);
                      break;
                    }
                    case 1376: {
                      result.hasBlueOnly = input.ReadBool(ref result.blueOnly_);
                      break;
                    }
                    case 1384: {
                      result.hasMarkers = input.ReadBool(ref result.markers_);
                      break;
                    }
                    case 1440: {
                      result.hasDelegate = input.ReadBool(ref result.delegate_);
                      break;
                    }
                    case 1525: {
                      result.hasConfigGearAlpha = input.ReadFloat(ref result.configGearAlpha_);
                      break;
                    }
                    case 1530: {
                      global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder();
                      if (result.hasConfigGearColor) {
                        subBuilder.MergeFrom(ConfigGearColor);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      ConfigGearColor = subBuilder.BuildPartial();
                      break;
                    }
                    case 1538: {
                      global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder();
                      if (result.hasConfigCameraColor) {
                        subBuilder.MergeFrom(ConfigCameraColor);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      ConfigCameraColor = subBuilder.BuildPartial();
                      break;
                    }
                    case 1549: {
                      result.hasConfigCameraAlpha = input.ReadFloat(ref result.configCameraAlpha_);
                      break;
                    }
                    case 1600: {
                      result.hasProgram = input.ReadBool(ref result.program_);
                      break;
                    }
                    case 1680: {
                      result.hasPreview = input.ReadBool(ref result.preview_);
                      break;
                    }
                    case 1760: {
                      result.hasInterleavedPreviewMode = input.ReadBool(ref result.interleavedPreviewMode_);
                      break;
                    }
                    case 1845: {
                      result.hasAudioSliderPosition = input.ReadFloat(ref result.audioSliderPosition_);
                      break;
                    }
                    case 1853: {
                      result.hasAudioSliderAlpha = input.ReadFloat(ref result.audioSliderAlpha_);
                      break;
                    }
                  }
                }
                
                return this;
              }

              public bool HasCheckerboard {
                get { return result.hasCheckerboard; }
              }

              public bool Checkerboard {
                get { return result.Checkerboard; }
                set { SetCheckerboard(value); }
              }

              public Builder SetCheckerboard(bool value) {
                PrepareBuilder();
                result.hasCheckerboard = true;
                result.checkerboard_ = value;
                return this;
              }

              public Builder ClearCheckerboard() {
                PrepareBuilder();
                result.hasCheckerboard = false;
                result.checkerboard_ = false;
                return this;
              }

              public bool HasShowIllegal {
                get { return result.hasShowIllegal; }
              }

              public bool ShowIllegal {
                get { return result.ShowIllegal; }
                set { SetShowIllegal(value); }
              }

              public Builder SetShowIllegal(bool value) {
                PrepareBuilder();
                result.hasShowIllegal = true;
                result.showIllegal_ = value;
                return this;
              }

              public Builder ClearShowIllegal() {
                PrepareBuilder();
                result.hasShowIllegal = false;
                result.showIllegal_ = false;
                return this;
              }

              public bool HasShowAlpha {
                get { return result.hasShowAlpha; }
              }

              public bool ShowAlpha {
                get { return result.ShowAlpha; }
                set { SetShowAlpha(value); }
              }

              public Builder SetShowAlpha(bool value) {
                PrepareBuilder();
                result.hasShowAlpha = true;
                result.showAlpha_ = value;
                return this;
              }

              public Builder ClearShowAlpha() {
                PrepareBuilder();
                result.hasShowAlpha = false;
                result.showAlpha_ = false;
                return this;
              }

              public bool HasSafeArea43 {
                get { return result.hasSafeArea43; }
              }

              public bool SafeArea43 {
                get { return result.SafeArea43; }
                set { SetSafeArea43(value); }
              }

              public Builder SetSafeArea43(bool value) {
                PrepareBuilder();
                result.hasSafeArea43 = true;
                result.safeArea43_ = value;
                return this;
              }

              public Builder ClearSafeArea43() {
                PrepareBuilder();
                result.hasSafeArea43 = false;
                result.safeArea43_ = false;
                return this;
              }

              public bool HasSafeAreaSquare {
                get { return result.hasSafeAreaSquare; }
              }

              public bool SafeAreaSquare {
                get { return result.SafeAreaSquare; }
                set { SetSafeAreaSquare(value); }
              }

              public Builder SetSafeAreaSquare(bool value) {
                PrepareBuilder();
                result.hasSafeAreaSquare = true;
                result.safeAreaSquare_ = value;
                return this;
              }

              public Builder ClearSafeAreaSquare() {
                PrepareBuilder();
                result.hasSafeAreaSquare = false;
                result.safeAreaSquare_ = false;
                return this;
              }

              public bool HasSafeArea916 {
                get { return result.hasSafeArea916; }
              }

              public bool SafeArea916 {
                get { return result.SafeArea916; }
                set { SetSafeArea916(value); }
              }

              public Builder SetSafeArea916(bool value) {
                PrepareBuilder();
                result.hasSafeArea916 = true;
                result.safeArea916_ = value;
                return this;
              }

              public Builder ClearSafeArea916() {
                PrepareBuilder();
                result.hasSafeArea916 = false;
                result.safeArea916_ = false;
                return this;
              }

              public bool HasTitleSafe {
                get { return result.hasTitleSafe; }
              }

              public bool TitleSafe {
                get { return result.TitleSafe; }
                set { SetTitleSafe(value); }
              }

              public Builder SetTitleSafe(bool value) {
                PrepareBuilder();
                result.hasTitleSafe = true;
                result.titleSafe_ = value;
                return this;
              }

              public Builder ClearTitleSafe() {
                PrepareBuilder();
                result.hasTitleSafe = false;
                result.titleSafe_ = false;
                return this;
              }

              public bool HasCentreCross {
                get { return result.hasCentreCross; }
              }

              public bool CentreCross {
                get { return result.CentreCross; }
                set { SetCentreCross(value); }
              }

              public Builder SetCentreCross(bool value) {
                PrepareBuilder();
                result.hasCentreCross = true;
                result.centreCross_ = value;
                return this;
              }

              public Builder ClearCentreCross() {
                PrepareBuilder();
                result.hasCentreCross = false;
                result.centreCross_ = false;
                return this;
              }

              public bool HasTracking {
                get { return result.hasTracking; }
              }

              public bool Tracking {
                get { return result.Tracking; }
                set { SetTracking(value); }
              }

              public Builder SetTracking(bool value) {
                PrepareBuilder();
                result.hasTracking = true;
                result.tracking_ = value;
                return this;
              }

              public Builder ClearTracking() {
                PrepareBuilder();
                result.hasTracking = false;
                result.tracking_ = false;
                return this;
              }

              public bool HasHotSpots {
                get { return result.hasHotSpots; }
              }

              public bool HotSpots {
                get { return result.HotSpots; }
                set { SetHotSpots(value); }
              }

              public Builder SetHotSpots(bool value) {
                PrepareBuilder();
                result.hasHotSpots = true;
                result.hotSpots_ = value;
                return this;
              }

              public Builder ClearHotSpots() {
                PrepareBuilder();
                result.hasHotSpots = false;
                result.hotSpots_ = false;
                return this;
              }

              public bool HasFlipLeftRight {
                get { return result.hasFlipLeftRight; }
              }

              public bool FlipLeftRight {
                get { return result.FlipLeftRight; }
                set { SetFlipLeftRight(value); }
              }

              public Builder SetFlipLeftRight(bool value) {
                PrepareBuilder();
                result.hasFlipLeftRight = true;
                result.flipLeftRight_ = value;
                return this;
              }

              public Builder ClearFlipLeftRight() {
                PrepareBuilder();
                result.hasFlipLeftRight = false;
                result.flipLeftRight_ = false;
                return this;
              }

              public bool HasBlueOnly {
                get { return result.hasBlueOnly; }
              }

              public bool BlueOnly {
                get { return result.BlueOnly; }
                set { SetBlueOnly(value); }
              }

              public Builder SetBlueOnly(bool value) {
                PrepareBuilder();
                result.hasBlueOnly = true;
                result.blueOnly_ = value;
                return this;
              }

              public Builder ClearBlueOnly() {
                PrepareBuilder();
                result.hasBlueOnly = false;
                result.blueOnly_ = false;
                return this;
              }

              public bool HasMarkers {
                get { return result.hasMarkers; }
              }

              public bool Markers {
                get { return result.Markers; }
                set { SetMarkers(value); }
              }

              public Builder SetMarkers(bool value) {
                PrepareBuilder();
                result.hasMarkers = true;
                result.markers_ = value;
                return this;
              }

              public Builder ClearMarkers() {
                PrepareBuilder();
                result.hasMarkers = false;
                result.markers_ = false;
                return this;
              }

              public bool HasDelegate {
                get { return result.hasDelegate; }
              }

              public bool Delegate {
                get { return result.Delegate; }
                set { SetDelegate(value); }
              }

              public Builder SetDelegate(bool value) {
                PrepareBuilder();
                result.hasDelegate = true;
                result.delegate_ = value;
                return this;
              }

              public Builder ClearDelegate() {
                PrepareBuilder();
                result.hasDelegate = false;
                result.delegate_ = false;
                return this;
              }

              public bool HasConfigGearAlpha {
                get { return result.hasConfigGearAlpha; }
              }

              public float ConfigGearAlpha {
                get { return result.ConfigGearAlpha; }
                set { SetConfigGearAlpha(value); }
              }

              public Builder SetConfigGearAlpha(float value) {
                PrepareBuilder();
                result.hasConfigGearAlpha = true;
                result.configGearAlpha_ = value;
                return this;
              }

              public Builder ClearConfigGearAlpha() {
                PrepareBuilder();
                result.hasConfigGearAlpha = false;
                result.configGearAlpha_ = 0F;
                return this;
              }

              public bool HasConfigGearColor {
                get { return result.hasConfigGearColor; }
              }

              public global::FrameWork.Data.Switcher.input_settings.Types.color_type ConfigGearColor {
                get { return result.ConfigGearColor; }
                set { SetConfigGearColor(value); }
              }

              public Builder SetConfigGearColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasConfigGearColor = true;
                result.configGearColor_ = value;
                return this;
              }

              public Builder SetConfigGearColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasConfigGearColor = true;
                result.configGearColor_ = builderForValue.Build();
                return this;
              }

              public Builder MergeConfigGearColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasConfigGearColor &&
                    result.configGearColor_ != global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance) {
                    result.configGearColor_ = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder(result.configGearColor_).MergeFrom(value).BuildPartial();
                } else {
                  result.configGearColor_ = value;
                }
                result.hasConfigGearColor = true;
                return this;
              }

              public Builder ClearConfigGearColor() {
                PrepareBuilder();
                result.hasConfigGearColor = false;
                result.configGearColor_ = null;
                return this;
              }

              public bool HasConfigCameraColor {
                get { return result.hasConfigCameraColor; }
              }

              public global::FrameWork.Data.Switcher.input_settings.Types.color_type ConfigCameraColor {
                get { return result.ConfigCameraColor; }
                set { SetConfigCameraColor(value); }
              }

              public Builder SetConfigCameraColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasConfigCameraColor = true;
                result.configCameraColor_ = value;
                return this;
              }

              public Builder SetConfigCameraColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasConfigCameraColor = true;
                result.configCameraColor_ = builderForValue.Build();
                return this;
              }

              public Builder MergeConfigCameraColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasConfigCameraColor &&
                    result.configCameraColor_ != global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance) {
                    result.configCameraColor_ = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder(result.configCameraColor_).MergeFrom(value).BuildPartial();
                } else {
                  result.configCameraColor_ = value;
                }
                result.hasConfigCameraColor = true;
                return this;
              }

              public Builder ClearConfigCameraColor() {
                PrepareBuilder();
                result.hasConfigCameraColor = false;
                result.configCameraColor_ = null;
                return this;
              }

              public bool HasConfigCameraAlpha {
                get { return result.hasConfigCameraAlpha; }
              }

              public float ConfigCameraAlpha {
                get { return result.ConfigCameraAlpha; }
                set { SetConfigCameraAlpha(value); }
              }

              public Builder SetConfigCameraAlpha(float value) {
                PrepareBuilder();
                result.hasConfigCameraAlpha = true;
                result.configCameraAlpha_ = value;
                return this;
              }

              public Builder ClearConfigCameraAlpha() {
                PrepareBuilder();
                result.hasConfigCameraAlpha = false;
                result.configCameraAlpha_ = 0F;
                return this;
              }

              public bool HasProgram {
                get { return result.hasProgram; }
              }

              public bool Program {
                get { return result.Program; }
                set { SetProgram(value); }
              }

              public Builder SetProgram(bool value) {
                PrepareBuilder();
                result.hasProgram = true;
                result.program_ = value;
                return this;
              }

              public Builder ClearProgram() {
                PrepareBuilder();
                result.hasProgram = false;
                result.program_ = false;
                return this;
              }

              public bool HasPreview {
                get { return result.hasPreview; }
              }

              public bool Preview {
                get { return result.Preview; }
                set { SetPreview(value); }
              }

              public Builder SetPreview(bool value) {
                PrepareBuilder();
                result.hasPreview = true;
                result.preview_ = value;
                return this;
              }

              public Builder ClearPreview() {
                PrepareBuilder();
                result.hasPreview = false;
                result.preview_ = false;
                return this;
              }

              public bool HasInterleavedPreviewMode {
                get { return result.hasInterleavedPreviewMode; }
              }

              public bool InterleavedPreviewMode {
                get { return result.InterleavedPreviewMode; }
                set { SetInterleavedPreviewMode(value); }
              }

              public Builder SetInterleavedPreviewMode(bool value) {
                PrepareBuilder();
                result.hasInterleavedPreviewMode = true;
                result.interleavedPreviewMode_ = value;
                return this;
              }

              public Builder ClearInterleavedPreviewMode() {
                PrepareBuilder();
                result.hasInterleavedPreviewMode = false;
                result.interleavedPreviewMode_ = false;
                return this;
              }

              public bool HasAudioSliderPosition {
                get { return result.hasAudioSliderPosition; }
              }

              public float AudioSliderPosition {
                get { return result.AudioSliderPosition; }
                set { SetAudioSliderPosition(value); }
              }

              public Builder SetAudioSliderPosition(float value) {
                PrepareBuilder();
                result.hasAudioSliderPosition = true;
                result.audioSliderPosition_ = value;
                return this;
              }

              public Builder ClearAudioSliderPosition() {
                PrepareBuilder();
                result.hasAudioSliderPosition = false;
                result.audioSliderPosition_ = 0F;
                return this;
              }

              public bool HasAudioSliderAlpha {
                get { return result.hasAudioSliderAlpha; }
              }

              public float AudioSliderAlpha {
                get { return result.AudioSliderAlpha; }
                set { SetAudioSliderAlpha(value); }
              }

              public Builder SetAudioSliderAlpha(float value) {
                PrepareBuilder();
                result.hasAudioSliderAlpha = true;
                result.audioSliderAlpha_ = value;
                return this;
              }

              public Builder ClearAudioSliderAlpha() {
                PrepareBuilder();
                result.hasAudioSliderAlpha = false;
                result.audioSliderAlpha_ = 0F;
                return this;
              }

            }
          }
        }
      }
      public sealed partial class scopes_visual_type : pb::GeneratedMessageLite<scopes_visual_type, scopes_visual_type.Builder> {
        private static readonly scopes_visual_type defaultInstance = new scopes_visual_type().MakeReadOnly();

        private static readonly string[] _scopesVisualTypeFieldNames = new string[] { "scopes_row_number", "scopes_type" };

        private static readonly uint[] _scopesVisualTypeFieldTags = new uint[] { 808, 800 };

        private scopes_visual_type() { }

        public static scopes_visual_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override scopes_visual_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override scopes_visual_type ThisMessage {
          get { return this; }
        }

        public const int ScopesTypeFieldNumber = 100;

        private bool hasScopesType;

        private global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum scopesType_ = global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum.Program;

        public bool HasScopesType {
          get { return hasScopesType; }
        }

        public global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum ScopesType {
          get { return scopesType_; }
        }

        public const int ScopesRowNumberFieldNumber = 101;

        private bool hasScopesRowNumber;

        private int scopesRowNumber_;

        public bool HasScopesRowNumber {
          get { return hasScopesRowNumber; }
        }

        public int ScopesRowNumber {
          get { return scopesRowNumber_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _scopesVisualTypeFieldNames;
          if (hasScopesType) {
            output.WriteEnum(100, field_names[1], (int) ScopesType, ScopesType);
          }
          if (hasScopesRowNumber) {
            output.WriteInt32(101, field_names[0], ScopesRowNumber);
          }
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasScopesType) {
              size += pb::CodedOutputStream.ComputeEnumSize(100, (int) ScopesType);
            }
            if (hasScopesRowNumber) {
              size += pb::CodedOutputStream.ComputeInt32Size(101, ScopesRowNumber);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasScopesType) hash ^= scopesType_.GetHashCode();
          if (hasScopesRowNumber) hash ^= scopesRowNumber_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          scopes_visual_type other = obj as scopes_visual_type;
          if (other == null) return false;
          if (hasScopesType != other.hasScopesType || (hasScopesType && !scopesType_.Equals(other.scopesType_))) return false;
          if (hasScopesRowNumber != other.hasScopesRowNumber || (hasScopesRowNumber && !scopesRowNumber_.Equals(other.scopesRowNumber_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("scopes_type", hasScopesType, scopesType_, writer);
          PrintField("scopes_row_number", hasScopesRowNumber, scopesRowNumber_, writer);
        }

        public static scopes_visual_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static scopes_visual_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static scopes_visual_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static scopes_visual_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static scopes_visual_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static scopes_visual_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static scopes_visual_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static scopes_visual_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static scopes_visual_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static scopes_visual_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private scopes_visual_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(scopes_visual_type prototype) {
          return new Builder(prototype);
        }

        static scopes_visual_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettings.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<scopes_visual_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private scopes_visual_type result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(scopes_visual_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private scopes_visual_type PrepareBuilder() {
            if (resultIsReadOnly) {
              scopes_visual_type original = result;
              result = new scopes_visual_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override scopes_visual_type MessageBeingBuilt {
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

          public override scopes_visual_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.DefaultInstance; }
          }

          public override scopes_visual_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is scopes_visual_type) {
              return MergeFrom((scopes_visual_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(scopes_visual_type other) {
            if (other == global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasScopesType) {
              ScopesType = other.ScopesType;
            }
            if (other.HasScopesRowNumber) {
              ScopesRowNumber = other.ScopesRowNumber;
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
                int field_ordinal = global::System.Array.BinarySearch(_scopesVisualTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _scopesVisualTypeFieldTags[field_ordinal];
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
                case 800: {
                  object unknown;
                  if(input.ReadEnum(ref result.scopesType_, out unknown)) {
                    result.hasScopesType = true;
                  }
                  break;
                }
                case 808: {
                  result.hasScopesRowNumber = input.ReadInt32(ref result.scopesRowNumber_);
                  break;
                }
              }
            }
            
            return this;
          }

          public bool HasScopesType {
            get { return result.hasScopesType; }
          }

          public global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum ScopesType {
            get { return result.ScopesType; }
            set { SetScopesType(value); }
          }

          public Builder SetScopesType(global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum value) {
            PrepareBuilder();
            result.hasScopesType = true;
            result.scopesType_ = value;
            return this;
          }

          public Builder ClearScopesType() {
            PrepareBuilder();
            result.hasScopesType = false;
            result.scopesType_ = global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum.Program;
            return this;
          }

          public bool HasScopesRowNumber {
            get { return result.hasScopesRowNumber; }
          }

          public int ScopesRowNumber {
            get { return result.ScopesRowNumber; }
            set { SetScopesRowNumber(value); }
          }

          public Builder SetScopesRowNumber(int value) {
            PrepareBuilder();
            result.hasScopesRowNumber = true;
            result.scopesRowNumber_ = value;
            return this;
          }

          public Builder ClearScopesRowNumber() {
            PrepareBuilder();
            result.hasScopesRowNumber = false;
            result.scopesRowNumber_ = 0;
            return this;
          }

        }
        public static partial class Types {
          public enum scopes_source_enum {
            @Program = 0,
            @Program_Clean = 1,
            @Preview = 2,
            @Me_Preview = 3,
            @Input = 4,
            @ST_VIRTUAL_ISOMONITOR = 5,
            @IT_VIRTUAL_ISOMONITOR = 6,
          }

        }
      }
      public sealed partial class switcher_windows_type : pb::GeneratedMessageLite<switcher_windows_type, switcher_windows_type.Builder> {
        private static readonly switcher_windows_type defaultInstance = new switcher_windows_type().MakeReadOnly();

        private static readonly string[] _switcherWindowsTypeFieldNames = new string[] { "hwnd_container", "hwnd_previews" };

        private static readonly uint[] _switcherWindowsTypeFieldTags = new uint[] { 880, 800 };

        private switcher_windows_type() { }

        public static switcher_windows_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override switcher_windows_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override switcher_windows_type ThisMessage {
          get { return this; }
        }

        public const int HwndPreviewsFieldNumber = 100;

        private bool hasHwndPreviews;

        private long hwndPreviews_;

        public bool HasHwndPreviews {
          get { return hasHwndPreviews; }
        }

        public long HwndPreviews {
          get { return hwndPreviews_; }
        }

        public const int HwndContainerFieldNumber = 110;

        private bool hasHwndContainer;

        private long hwndContainer_;

        public bool HasHwndContainer {
          get { return hasHwndContainer; }
        }

        public long HwndContainer {
          get { return hwndContainer_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _switcherWindowsTypeFieldNames;
          if (hasHwndPreviews) {
            output.WriteInt64(100, field_names[1], HwndPreviews);
          }
          if (hasHwndContainer) {
            output.WriteInt64(110, field_names[0], HwndContainer);
          }
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasHwndPreviews) {
              size += pb::CodedOutputStream.ComputeInt64Size(100, HwndPreviews);
            }
            if (hasHwndContainer) {
              size += pb::CodedOutputStream.ComputeInt64Size(110, HwndContainer);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasHwndPreviews) hash ^= hwndPreviews_.GetHashCode();
          if (hasHwndContainer) hash ^= hwndContainer_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          switcher_windows_type other = obj as switcher_windows_type;
          if (other == null) return false;
          if (hasHwndPreviews != other.hasHwndPreviews || (hasHwndPreviews && !hwndPreviews_.Equals(other.hwndPreviews_))) return false;
          if (hasHwndContainer != other.hasHwndContainer || (hasHwndContainer && !hwndContainer_.Equals(other.hwndContainer_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("hwnd_previews", hasHwndPreviews, hwndPreviews_, writer);
          PrintField("hwnd_container", hasHwndContainer, hwndContainer_, writer);
        }

        public static switcher_windows_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static switcher_windows_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static switcher_windows_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static switcher_windows_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static switcher_windows_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static switcher_windows_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static switcher_windows_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static switcher_windows_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static switcher_windows_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static switcher_windows_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private switcher_windows_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(switcher_windows_type prototype) {
          return new Builder(prototype);
        }

        static switcher_windows_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettings.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<switcher_windows_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private switcher_windows_type result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(switcher_windows_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private switcher_windows_type PrepareBuilder() {
            if (resultIsReadOnly) {
              switcher_windows_type original = result;
              result = new switcher_windows_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override switcher_windows_type MessageBeingBuilt {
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

          public override switcher_windows_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type.DefaultInstance; }
          }

          public override switcher_windows_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is switcher_windows_type) {
              return MergeFrom((switcher_windows_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(switcher_windows_type other) {
            if (other == global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasHwndPreviews) {
              HwndPreviews = other.HwndPreviews;
            }
            if (other.HasHwndContainer) {
              HwndContainer = other.HwndContainer;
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
                int field_ordinal = global::System.Array.BinarySearch(_switcherWindowsTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _switcherWindowsTypeFieldTags[field_ordinal];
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
                case 800: {
                  result.hasHwndPreviews = input.ReadInt64(ref result.hwndPreviews_);
                  break;
                }
                case 880: {
                  result.hasHwndContainer = input.ReadInt64(ref result.hwndContainer_);
                  break;
                }
              }
            }
            
            return this;
          }

          public bool HasHwndPreviews {
            get { return result.hasHwndPreviews; }
          }

          public long HwndPreviews {
            get { return result.HwndPreviews; }
            set { SetHwndPreviews(value); }
          }

          public Builder SetHwndPreviews(long value) {
            PrepareBuilder();
            result.hasHwndPreviews = true;
            result.hwndPreviews_ = value;
            return this;
          }

          public Builder ClearHwndPreviews() {
            PrepareBuilder();
            result.hasHwndPreviews = false;
            result.hwndPreviews_ = 0L;
            return this;
          }

          public bool HasHwndContainer {
            get { return result.hasHwndContainer; }
          }

          public long HwndContainer {
            get { return result.HwndContainer; }
            set { SetHwndContainer(value); }
          }

          public Builder SetHwndContainer(long value) {
            PrepareBuilder();
            result.hasHwndContainer = true;
            result.hwndContainer_ = value;
            return this;
          }

          public Builder ClearHwndContainer() {
            PrepareBuilder();
            result.hasHwndContainer = false;
            result.hwndContainer_ = 0L;
            return this;
          }

        }
      }
    }
  }
}

#endregion Designer generated code
