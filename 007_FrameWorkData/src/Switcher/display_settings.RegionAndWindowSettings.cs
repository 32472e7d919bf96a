/*
 * Protocol-buffer code (the Google.ProtocolBuffers lite runtime) for two messages nested in
 * display_settings.video_source_type. The first is a builder for region_type, which holds four
 * int32 edges, Left, Right, Top and Bottom, under field numbers 100 to 103. The second is the
 * read-only window_settings_type message with its bool, float and color_type fields. The builder
 * shares a read-only instance until its first change and then copies it, and it fills that copy
 * either field by field from another message or by parsing a coded stream tag by tag.
 * window_settings_type writes each set field in ascending field-number order, computes its encoded
 * size once and caches it, and hashes only the fields whose has flag is set; every field pairs a
 * value with such a flag, so a field set to 0 or false is told apart from one never set.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
using System = global::System;
#pragma warning disable 1591
namespace FrameWork.Data.Switcher {
  
  #region Messages
  public sealed partial class display_settings : pb::GeneratedMessageLite<display_settings, display_settings.Builder> {
    #region Nested types
    public static partial class Types {
      public sealed partial class video_source_type : pb::GeneratedMessageLite<video_source_type, video_source_type.Builder>  {
        #region Nested types
        public static partial class Types {
          #region Regions type
          public sealed partial class region_type : pb::GeneratedMessageLite<region_type, region_type.Builder>  {
            
            public sealed partial class Builder : pb::GeneratedBuilderLite<region_type, Builder> {
              
               /// <summary>
               /// A new builder starts on the shared DefaultInstance and marks it read-only, so
               /// nothing is allocated until the first setter or merge calls PrepareBuilder.
               /// </summary>
               public Builder() {
                result = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.DefaultInstance;
                resultIsReadOnly = true;
              }
              
              /// <summary>
              /// Shares cloneFrom instead of copying it; because resultIsReadOnly is true, the
              /// first change on this builder copies it first, so cloneFrom is not written through
              /// this builder.
              /// </summary>
              internal Builder(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              /// <summary>
              /// Copy-on-write step. resultIsReadOnly is cleared before MergeFrom(original) because
              /// MergeFrom calls PrepareBuilder itself; with the flag still true, that call would
              /// make another instance and merge again without end. When original is
              /// DefaultInstance, MergeFrom returns at once and the new instance stays empty.
              /// </summary>
              private global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type original = result;
                  result = new global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              /// <summary>
              /// Reads result without PrepareBuilder, so checking does not force a copy.
              /// </summary>
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              /// <summary>
              /// Unlike IsInitialized, this goes through PrepareBuilder, so reading it copies a
              /// read-only result and yields the writable instance.
              /// </summary>
              protected override global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type MessageBeingBuilt {
                get { return PrepareBuilder(); }
              }
              
              /// <summary>
              /// Goes back to the shared default without copying; an instance handed out earlier by
              /// BuildPartial is left as it was.
              /// </summary>
              public override Builder Clear() {
                result = global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.DefaultInstance;
                resultIsReadOnly = true;
                return this;
              }
              
              /// <summary>
              /// A read-only result can be shared by both builders, since each copies before its
              /// first change. A writable one is copied into a fresh builder, or the two builders
              /// would write into the same instance.
              /// </summary>
              public override Builder Clone() {
                if (resultIsReadOnly) {
                  return new Builder(result);
                } else {
                  return new Builder().MergeFrom(result);
                }
              }
              
              public override global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.DefaultInstance; }
              }
              
              /// <summary>
              /// Returns the working instance itself, not a copy. Setting resultIsReadOnly makes
              /// the next change on this builder copy first, so later calls do not alter the
              /// returned message; two calls with no change in between return the same instance.
              /// </summary>
              public override global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              /// <summary>
              /// Goes to the typed overload when other is a region_type; any other message type is
              /// passed to the base MergeFrom.
              /// </summary>
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type) {
                  return MergeFrom((global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              /// <summary>
              /// Copies only the fields that other has set, overwriting those here. With Left 5
              /// here and Left 7 set in other, Left becomes 7; if other has no Left, 5 stays.
              /// Merging DefaultInstance returns before PrepareBuilder, so it does not force a
              /// copy.
              /// </summary>
              public override Builder MergeFrom(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type other) {
                if (other == global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.region_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasLeft) {
                  Left = other.Left;
                }
                if (other.HasRight) {
                  Right = other.Right;
                }
                if (other.HasTop) {
                  Top = other.Top;
                }
                if (other.HasBottom) {
                  Bottom = other.Bottom;
                }
                return this;
              }
              
              /// <summary>
              /// Parses with no extensions by passing ExtensionRegistry.Empty.
              /// </summary>
              public override Builder MergeFrom(pb::ICodedInputStream input) {
                return MergeFrom(input, pb::ExtensionRegistry.Empty);
              }
              
              /// <summary>
              /// Reads tags until ReadTag returns false and writes straight into result, which
              /// PrepareBuilder has made writable first. Fields already set stay unless the stream
              /// sets them again.
              /// </summary>
              public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                PrepareBuilder();
                uint tag;
                string field_name;
                while (input.ReadTag(out tag, out field_name)) {
                  // A tag of 0 with a field name comes from an input that names fields instead of
                  // numbering them. The name is looked up in _regionTypeFieldNames, which
                  // BinarySearch needs in ordinal order, and is mapped to the tag at the same
                  // index of _regionTypeFieldTags; an unknown name goes to ParseUnknownField and
                  // the loop moves on.
                  if(tag == 0 && field_name != null) {
                    int field_ordinal = global::System.Array.BinarySearch(_regionTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _regionTypeFieldTags[field_ordinal];
                    else {
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      continue;
                    }
                  }
                  switch (tag) {
                    // Reaching 0 here means no usable name came with it, because a known name was
                    // mapped above and an unknown one was skipped, so the tag is rejected.
                    case 0: {
                      throw pb::InvalidProtocolBufferException.InvalidTag();
                    }
                    default: {
                      // An end-group tag ends this message when it is read as a group inside
                      // another, and the method returns without reading further. Any other unknown
                      // tag is handed to ParseUnknownField.
                      if (pb::WireFormat.IsEndGroupTag(tag)) {
                        return this;
                      }
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      break;
                    }
                    // A tag is the field number shifted left by 3 plus the wire type. 800 is 100
                    // << 3 with type 0 (varint), so this is field 100, Left; 808, 816 and 824 are
                    // fields 101, 102 and 103. ReadInt32 fills the field by reference, and its
                    // return value becomes the has flag.
                    case 800: {
                      result.hasLeft = input.ReadInt32(ref result.left_);
                      break;
                    }
                    case 808: {
                      result.hasRight = input.ReadInt32(ref result.right_);
                      break;
                    }
                    case 816: {
                      result.hasTop = input.ReadInt32(ref result.top_);
                      break;
                    }
                    case 824: {
                      result.hasBottom = input.ReadInt32(ref result.bottom_);
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              #region display_settings.video_source_type.region_type
              /// <summary>
              /// The has and value getters read result directly without PrepareBuilder, so reading
              /// never copies.
              /// </summary>
              public bool HasLeft {
                get { return result.hasLeft; }
              }
              public int Left {
                get { return result.Left; }
                set { SetLeft(value); }
              }
              /// <summary>
              /// Copies a read-only result first, then sets the has flag together with the value,
              /// and returns the builder so that calls chain.
              /// </summary>
              public Builder SetLeft(int value) {
                PrepareBuilder();
                result.hasLeft = true;
                result.left_ = value;
                return this;
              }
              /// <summary>
              /// Resets both the flag and the value to 0, so a later merge or write treats Left as
              /// never set.
              /// </summary>
              public Builder ClearLeft() {
                PrepareBuilder();
                result.hasLeft = false;
                result.left_ = 0;
                return this;
              }
              
              /// <summary>
              /// Right, Top and Bottom repeat the Left pattern, each with its own flag and field.
              /// </summary>
              public bool HasRight {
                get { return result.hasRight; }
              }
              public int Right {
                get { return result.Right; }
                set { SetRight(value); }
              }
              public Builder SetRight(int value) {
                PrepareBuilder();
                result.hasRight = true;
                result.right_ = value;
                return this;
              }
              public Builder ClearRight() {
                PrepareBuilder();
                result.hasRight = false;
                result.right_ = 0;
                return this;
              }
              
              public bool HasTop {
                get { return result.hasTop; }
              }
              public int Top {
                get { return result.Top; }
                set { SetTop(value); }
              }
              public Builder SetTop(int value) {
                PrepareBuilder();
                result.hasTop = true;
                result.top_ = value;
                return this;
              }
              public Builder ClearTop() {
                PrepareBuilder();
                result.hasTop = false;
                result.top_ = 0;
                return this;
              }
              
              public bool HasBottom {
                get { return result.hasBottom; }
              }
              public int Bottom {
                get { return result.Bottom; }
                set { SetBottom(value); }
              }
              public Builder SetBottom(int value) {
                PrepareBuilder();
                result.hasBottom = true;
                result.bottom_ = value;
                return this;
              }
              public Builder ClearBottom() {
                PrepareBuilder();
                result.hasBottom = false;
                result.bottom_ = 0;
                return this;
              }
              #endregion
              
            }
          }
          #endregion
          #region WindowsSettings type
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class window_settings_type : pb::GeneratedMessageLite<window_settings_type, window_settings_type.Builder>  {
            /// <summary>
            /// The constructor is private, so instances are made only inside this class;
            /// defaultInstance is the shared read-only empty message.
            /// </summary>
            private window_settings_type() { }
            private static readonly window_settings_type defaultInstance = new window_settings_type().MakeReadOnly();
            /// <summary>
            /// The names are in ordinal order, and _windowSettingsTypeFieldTags holds the tag of
            /// each name at the same index (index 4 is Checkerboard with tag 800). WriteTo picks
            /// names from this array by index, so reordering it changes which name goes with which
            /// field.
            /// </summary>
            private static readonly string[] _windowSettingsTypeFieldNames = new string[] { "AudioSliderAlpha", "AudioSliderPosition", "BlueOnly", "CentreCross", "Checkerboard", "ConfigCameraAlpha", "ConfigCameraColor", "ConfigGearAlpha", "ConfigGearColor", "Delegate", "FlipLeftRight", "HotSpots", "InterleavedPreviewMode", "Markers", "Preview", "Program", "SafeArea43", "SafeArea916", "SafeAreaSquare", "ShowAlpha", "ShowIllegal", "TitleSafe", "Tracking" };
            /// <summary>
            /// Each tag is the field number times 8 plus the wire type. Checkerboard 800 = 100 × 8
            /// + 0 (varint bool), ConfigGearAlpha 1525 = 190 × 8 + 5 (32-bit float) and
            /// ConfigCameraColor 1538 = 192 × 8 + 2 (length-delimited message).
            /// </summary>
            private static readonly uint[] _windowSettingsTypeFieldTags = new uint[] { 1853, 1845, 1376, 1200, 800, 1549, 1538, 1525, 1530, 1440, 1368, 1360, 1760, 1384, 1680, 1600, 1040, 1056, 1048, 960, 880, 1120, 1280 };
            /// <summary>
            /// -1 marks the size as not yet computed; SerializedSize fills it on first use.
            /// </summary>
            private int memoizedSerializedSize = -1;
            
            public static global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type DefaultInstance {
              get { return defaultInstance; }
            }
            
            public override global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }
            
            protected override global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.window_settings_type ThisMessage {
              get { return this; }
            }
            
            #region WindowsSettings Field
            /// <summary>
            /// An unset bool reads false and an unset float reads 0, so only the Has property tells
            /// an unset field from one set to its default. Field numbers do not follow declaration
            /// order: ConfigCameraAlpha (193) is declared before ConfigGearColor (191).
            /// </summary>
            public const int CheckerboardFieldNumber = 100;
            private bool hasCheckerboard;
            private bool checkerboard_;
            public bool HasCheckerboard {
              get { return hasCheckerboard; }
            }
            public bool Checkerboard {
              get { return checkerboard_; }
            }
            
            public const int ShowIllegalFieldNumber = 110;
            private bool hasShowIllegal;
            private bool showIllegal_;
            public bool HasShowIllegal {
              get { return hasShowIllegal; }
            }
            public bool ShowIllegal {
              get { return showIllegal_; }
            }
            
            public const int ShowAlphaFieldNumber = 120;
            private bool hasShowAlpha;
            private bool showAlpha_;
            public bool HasShowAlpha {
              get { return hasShowAlpha; }
            }
            public bool ShowAlpha {
              get { return showAlpha_; }
            }
            
            public const int SafeArea43FieldNumber = 130;
            private bool hasSafeArea43;
            private bool safeArea43_;
            public bool HasSafeArea43 {
              get { return hasSafeArea43; }
            }
            public bool SafeArea43 {
              get { return safeArea43_; }
            }
            
            public const int SafeAreaSquareFieldNumber = 131;
            private bool hasSafeAreaSquare;
            private bool safeAreaSquare_;
            public bool HasSafeAreaSquare {
              get { return hasSafeAreaSquare; }
            }
            public bool SafeAreaSquare {
              get { return safeAreaSquare_; }
            }
            
            public const int SafeArea916FieldNumber = 132;
            private bool hasSafeArea916;
            private bool safeArea916_;
            public bool HasSafeArea916 {
              get { return hasSafeArea916; }
            }
            public bool SafeArea916 {
              get { return safeArea916_; }
            }
            
            public const int TitleSafeFieldNumber = 140;
            private bool hasTitleSafe;
            private bool titleSafe_;
            public bool HasTitleSafe {
              get { return hasTitleSafe; }
            }
            public bool TitleSafe {
              get { return titleSafe_; }
            }
            
            public const int CentreCrossFieldNumber = 150;
            private bool hasCentreCross;
            private bool centreCross_;
            public bool HasCentreCross {
              get { return hasCentreCross; }
            }
            public bool CentreCross {
              get { return centreCross_; }
            }
            
            public const int TrackingFieldNumber = 160;
            private bool hasTracking;
            private bool tracking_;
            public bool HasTracking {
              get { return hasTracking; }
            }
            public bool Tracking {
              get { return tracking_; }
            }
            
            public const int HotSpotsFieldNumber = 170;
            private bool hasHotSpots;
            private bool hotSpots_;
            public bool HasHotSpots {
              get { return hasHotSpots; }
            }
            public bool HotSpots {
              get { return hotSpots_; }
            }
            
            public const int BlueOnlyFieldNumber = 172;
            private bool hasBlueOnly;
            private bool blueOnly_;
            public bool HasBlueOnly {
              get { return hasBlueOnly; }
            }
            public bool BlueOnly {
              get { return blueOnly_; }
            }
            
            public const int MarkersFieldNumber = 173;
            private bool hasMarkers;
            private bool markers_;
            public bool HasMarkers {
              get { return hasMarkers; }
            }
            public bool Markers {
              get { return markers_; }
            }
            
            public const int ConfigGearAlphaFieldNumber = 190;
            private bool hasConfigGearAlpha;
            private float configGearAlpha_;
            public bool HasConfigGearAlpha {
              get { return hasConfigGearAlpha; }
            }
            public float ConfigGearAlpha {
              get { return configGearAlpha_; }
            }
            
            public const int ConfigCameraAlphaFieldNumber = 193;
            private bool hasConfigCameraAlpha;
            private float configCameraAlpha_;
            public bool HasConfigCameraAlpha {
              get { return hasConfigCameraAlpha; }
            }
            public float ConfigCameraAlpha {
              get { return configCameraAlpha_; }
            }
            
            public const int ConfigGearColorFieldNumber = 191;
            private bool hasConfigGearColor;
            private global::FrameWork.Data.Switcher.input_settings.Types.color_type configGearColor_;
            public bool HasConfigGearColor {
              get { return hasConfigGearColor; }
            }
            /// <summary>
            /// Never returns null: with no color stored it gives color_type.DefaultInstance, while
            /// HasConfigGearColor still reports whether a color was set.
            /// </summary>
            public global::FrameWork.Data.Switcher.input_settings.Types.color_type ConfigGearColor {
              get { return configGearColor_ ?? global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance; }
            }
            
            public const int ConfigCameraColorFieldNumber = 192;
            private bool hasConfigCameraColor;
            private global::FrameWork.Data.Switcher.input_settings.Types.color_type configCameraColor_;
            public bool HasConfigCameraColor {
              get { return hasConfigCameraColor; }
            }
            public global::FrameWork.Data.Switcher.input_settings.Types.color_type ConfigCameraColor {
              get { return configCameraColor_ ?? global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance; }
            }
            
            public const int AudioSliderPositionFieldNumber = 230;
            private bool hasAudioSliderPosition;
            private float audioSliderPosition_;
            public bool HasAudioSliderPosition {
              get { return hasAudioSliderPosition; }
            }
            public float AudioSliderPosition {
              get { return audioSliderPosition_; }
            }
            
            public const int AudioSliderAlphaFieldNumber = 231;
            private bool hasAudioSliderAlpha;
            private float audioSliderAlpha_;
            public bool HasAudioSliderAlpha {
              get { return hasAudioSliderAlpha; }
            }
            public float AudioSliderAlpha {
              get { return audioSliderAlpha_; }
            }
            
            /// <summary>
            /// FlipLeftRight (171) and Delegate (180) are declared late, but WriteTo emits them by
            /// number, with 171 right after HotSpots (170).
            /// </summary>
            public const int FlipLeftRightFieldNumber = 171;
            private bool hasFlipLeftRight;
            private bool flipLeftRight_;
            public bool HasFlipLeftRight {
              get { return hasFlipLeftRight; }
            }
            public bool FlipLeftRight {
              get { return flipLeftRight_; }
            }
            
            public const int DelegateFieldNumber = 180;
            private bool hasDelegate;
            private bool delegate_;
            public bool HasDelegate {
              get { return hasDelegate; }
            }
            public bool Delegate {
              get { return delegate_; }
            }
            
            public const int ProgramFieldNumber = 200;
            private bool hasProgram;
            private bool program_;
            public bool HasProgram {
              get { return hasProgram; }
            }
            public bool Program {
              get { return program_; }
            }
            
            public const int PreviewFieldNumber = 210;
            private bool hasPreview;
            private bool preview_;
            public bool HasPreview {
              get { return hasPreview; }
            }
            public bool Preview {
              get { return preview_; }
            }
            
            public const int InterleavedPreviewModeFieldNumber = 220;
            private bool hasInterleavedPreviewMode;
            private bool interleavedPreviewMode_;
            public bool HasInterleavedPreviewMode {
              get { return hasInterleavedPreviewMode; }
            }
            public bool InterleavedPreviewMode {
              get { return interleavedPreviewMode_; }
            }
            #endregion
            
            /// <summary>
            /// Nothing is checked here, so every instance reports itself initialized, the default
            /// one included.
            /// </summary>
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            /// <summary>
            /// Reading SerializedSize first computes and caches the total size before anything is
            /// written. Only fields whose has flag is set are written, in ascending field-number
            /// order from 100 to 231, each with its number and the name taken from
            /// _windowSettingsTypeFieldNames.
            /// </summary>
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _windowSettingsTypeFieldNames;
              if (hasCheckerboard) {
                // field_names[4] is "Checkerboard"; each index below must point at the name of the
                // field written, as placed in the sorted name array.
                output.WriteBool(100, field_names[4], Checkerboard);
              }
              if (hasShowIllegal) {
                output.WriteBool(110, field_names[20], ShowIllegal);
              }
              if (hasShowAlpha) {
                output.WriteBool(120, field_names[19], ShowAlpha);
              }
              if (hasSafeArea43) {
                output.WriteBool(130, field_names[16], SafeArea43);
              }
              if (hasSafeAreaSquare) {
                output.WriteBool(131, field_names[18], SafeAreaSquare);
              }
              if (hasSafeArea916) {
                output.WriteBool(132, field_names[17], SafeArea916);
              }
              if (hasTitleSafe) {
                output.WriteBool(140, field_names[21], TitleSafe);
              }
              if (hasCentreCross) {
                output.WriteBool(150, field_names[3], CentreCross);
              }
              if (hasTracking) {
                output.WriteBool(160, field_names[22], Tracking);
              }
              if (hasHotSpots) {
                output.WriteBool(170, field_names[11], HotSpots);
              }
              if (hasFlipLeftRight) {
                output.WriteBool(171, field_names[10], FlipLeftRight);
              }
              if (hasBlueOnly) {
                output.WriteBool(172, field_names[2], BlueOnly);
              }
              if (hasMarkers) {
                output.WriteBool(173, field_names[13], Markers);
              }
              if (hasDelegate) {
                output.WriteBool(180, field_names[9], Delegate);
              }
              if (hasConfigGearAlpha) {
                output.WriteFloat(190, field_names[7], ConfigGearAlpha);
              }
              if (hasConfigGearColor) {
                // The nested color is written as a length-delimited message through the getter,
                // which falls back to DefaultInstance when no color is stored.
                output.WriteMessage(191, field_names[8], ConfigGearColor);
              }
              if (hasConfigCameraColor) {
                output.WriteMessage(192, field_names[6], ConfigCameraColor);
              }
              if (hasConfigCameraAlpha) {
                output.WriteFloat(193, field_names[5], ConfigCameraAlpha);
              }
              if (hasProgram) {
                output.WriteBool(200, field_names[15], Program);
              }
              if (hasPreview) {
                output.WriteBool(210, field_names[14], Preview);
              }
              if (hasInterleavedPreviewMode) {
                output.WriteBool(220, field_names[12], InterleavedPreviewMode);
              }
              if (hasAudioSliderPosition) {
                output.WriteFloat(230, field_names[1], AudioSliderPosition);
              }
              if (hasAudioSliderAlpha) {
                output.WriteFloat(231, field_names[0], AudioSliderAlpha);
              }
            }
            
            /// <summary>
            /// Sums the encoded size of every set field once and keeps it in
            /// memoizedSerializedSize; later reads return the cached value without looking at the
            /// fields again. The terms come in a different order than in WriteTo, which does not
            /// change the sum.
            /// </summary>
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasCheckerboard) {
                  // A bool takes its tag varint plus one byte: tag 800 needs two varint bytes, so
                  // Checkerboard adds 3.
                  size += pb::CodedOutputStream.ComputeBoolSize(100, Checkerboard);
                }
                if (hasShowIllegal) {
                  size += pb::CodedOutputStream.ComputeBoolSize(110, ShowIllegal);
                }
                if (hasShowAlpha) {
                  size += pb::CodedOutputStream.ComputeBoolSize(120, ShowAlpha);
                }
                if (hasSafeArea43) {
                  size += pb::CodedOutputStream.ComputeBoolSize(130, SafeArea43);
                }
                if (hasSafeAreaSquare) {
                  size += pb::CodedOutputStream.ComputeBoolSize(131, SafeAreaSquare);
                }
                if (hasSafeArea916) {
                  size += pb::CodedOutputStream.ComputeBoolSize(132, SafeArea916);
                }
                if (hasTitleSafe) {
                  size += pb::CodedOutputStream.ComputeBoolSize(140, TitleSafe);
                }
                if (hasCentreCross) {
                  size += pb::CodedOutputStream.ComputeBoolSize(150, CentreCross);
                }
                if (hasTracking) {
                  size += pb::CodedOutputStream.ComputeBoolSize(160, Tracking);
                }
                if (hasHotSpots) {
                  size += pb::CodedOutputStream.ComputeBoolSize(170, HotSpots);
                }
                if (hasBlueOnly) {
                  size += pb::CodedOutputStream.ComputeBoolSize(172, BlueOnly);
                }
                if (hasMarkers) {
                  size += pb::CodedOutputStream.ComputeBoolSize(173, Markers);
                }
                if (hasConfigGearAlpha) {
                  // A float is a 4-byte fixed32 after its tag; tag 1525 takes two varint bytes, so
                  // this adds 6.
                  size += pb::CodedOutputStream.ComputeFloatSize(190, ConfigGearAlpha);
                }
                if (hasConfigCameraAlpha) {
                  size += pb::CodedOutputStream.ComputeFloatSize(193, ConfigCameraAlpha);
                }
                if (hasConfigGearColor) {
                  // A message adds its tag, a length varint and the color's own encoded size.
                  size += pb::CodedOutputStream.ComputeMessageSize(191, ConfigGearColor);
                }
                if (hasConfigCameraColor) {
                  size += pb::CodedOutputStream.ComputeMessageSize(192, ConfigCameraColor);
                }
                if (hasAudioSliderPosition) {
                  size += pb::CodedOutputStream.ComputeFloatSize(230, AudioSliderPosition);
                }
                if (hasAudioSliderAlpha) {
                  size += pb::CodedOutputStream.ComputeFloatSize(231, AudioSliderAlpha);
                }
                if (hasFlipLeftRight) {
                  size += pb::CodedOutputStream.ComputeBoolSize(171, FlipLeftRight);
                }
                if (hasDelegate) {
                  size += pb::CodedOutputStream.ComputeBoolSize(180, Delegate);
                }
                if (hasProgram) {
                  size += pb::CodedOutputStream.ComputeBoolSize(200, Program);
                }
                if (hasPreview) {
                  size += pb::CodedOutputStream.ComputeBoolSize(210, Preview);
                }
                if (hasInterleavedPreviewMode) {
                  size += pb::CodedOutputStream.ComputeBoolSize(220, InterleavedPreviewMode);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            
            /// <summary>
            /// Starts from the type's hash and XORs in the hash of each set field, so unset fields
            /// do not count and the order of terms does not matter. A field set to false adds
            /// false.GetHashCode(), which is 0, so it hashes the same as an unset one.
            /// </summary>
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasCheckerboard) hash ^= checkerboard_.GetHashCode();
              if (hasShowIllegal) hash ^= showIllegal_.GetHashCode();
              if (hasShowAlpha) hash ^= showAlpha_.GetHashCode();
              if (hasSafeArea43) hash ^= safeArea43_.GetHashCode();
              if (hasSafeAreaSquare) hash ^= safeAreaSquare_.GetHashCode();
              if (hasSafeArea916) hash ^= safeArea916_.GetHashCode();
              if (hasTitleSafe) hash ^= titleSafe_.GetHashCode();
              if (hasCentreCross) hash ^= centreCross_.GetHashCode();
              if (hasTracking) hash ^= tracking_.GetHashCode();
              if (hasHotSpots) hash ^= hotSpots_.GetHashCode();
              if (hasBlueOnly) hash ^= blueOnly_.GetHashCode();
              if (hasMarkers) hash ^= markers_.GetHashCode();
              if (hasConfigGearAlpha) hash ^= configGearAlpha_.GetHashCode();
              if (hasConfigCameraAlpha) hash ^= configCameraAlpha_.GetHashCode();
              if (hasConfigGearColor) hash ^= configGearColor_.GetHashCode();
              if (hasConfigCameraColor) hash ^= configCameraColor_.GetHashCode();
              if (hasAudioSliderPosition) hash ^= audioSliderPosition_.GetHashCode();
              if (hasAudioSliderAlpha) hash ^= audioSliderAlpha_.GetHashCode();
              if (hasFlipLeftRight) hash ^= flipLeftRight_.GetHashCode();
              if (hasDelegate) hash ^= delegate_.GetHashCode();
              if (hasProgram) hash ^= program_.GetHashCode();
              if (hasPreview) hash ^= preview_.GetHashCode();
              if (hasInterleavedPreviewMode) hash ^= interleavedPreviewMode_.GetHashCode();
              return hash;
            }
          }
          #endregion
        }
        #endregion
      }
    }
    #endregion
  }
  
  #endregion
}
