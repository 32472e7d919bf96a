/*
 * Holds and parses protocol buffer data, read through the Google.ProtocolBuffers lite runtime, for
 * a physical input's settings and the hot spots attached to it. The builder's MergeFrom reads the
 * stream tag by tag and routes each known field into the shared result object: scalars are written
 * in place, nested messages are merged with any value already there, and hot spots are appended to
 * a list. The typed Set, Merge and Clear methods change that same result object, and each calls
 * PrepareBuilder before writing. hot_spot_type is a read-only message with an enabled flag and the
 * x, y and size floats. Each of its fields has a presence flag, and that flag, not the stored
 * value, decides whether the field is written, counted in the size, hashed or compared.
 */
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;

namespace FrameWork.Data.Switcher {
  #region Messages
  public sealed partial class input_settings : pb::GeneratedMessageLite<input_settings, input_settings.Builder> {
    public static partial class Types {
      public sealed partial class physical_input_type : pb::GeneratedMessageLite<physical_input_type, physical_input_type.Builder> {
        public sealed partial class Builder : pb::GeneratedBuilderLite<physical_input_type, Builder> {
          /// <summary>
          /// Loops until ReadTag reports no more input or an end-group tag is met, then returns
          /// this for chaining. If a field occurs more than once, the last value wins for scalars,
          /// nested messages are merged, and hot spots are appended.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {  
              // Runs before the loop so every write below lands in a result object that
              // PrepareBuilder has handed back ready for writing.
              PrepareBuilder();
              uint tag;
              string field_name;
              while (input.ReadTag(out tag, out field_name)) {
                // A zero tag that comes with a field name means the input identifies fields by
                // name. The lookup turns that name into its numeric tag so the same switch handles
                // both forms.
                if(tag == 0 && field_name != null) {
                  // BinarySearch with an ordinal comparer only works if the name array is sorted
                  // ordinally and the tag array is kept in the same order. A misordered entry
                  // would make a valid name look unknown.
                  int field_ordinal = global::System.Array.BinarySearch(_physicalInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                  if (field_ordinal >= 0) {
                    tag = _physicalInputTypeFieldTags[field_ordinal];
                  } else {
                    // An unrecognised name goes straight to ParseUnknownField and skips the
                    // switch. The tag is still 0 at this point and would otherwise hit the
                    // throwing case.
                    ParseUnknownField(input, extensionRegistry, tag, field_name);
                    continue;
                  }
                }
                switch (tag) {
                  // A zero tag with no name cannot identify any field, so the parse stops with an
                  // invalid-tag error rather than looping on it.
                  case 0: {
                    throw pb::InvalidProtocolBufferException.InvalidTag();
                  }
                  default: {
                    // An end-group tag closes a message that was read as a group, so parsing
                    // returns here without reading past it.
                    if (pb::WireFormat.IsEndGroupTag(tag)) {
                      return this;
                    }
                    // Any other tag number goes to ParseUnknownField, so a field this builder does
                    // not know does not stop the parse.
                    ParseUnknownField(input, extensionRegistry, tag, field_name);
                    break;
                  }
                  // 802 is field 100 shifted left by three with wire type 2 (length-delimited). An
                  // existing Procamp is copied into the sub-builder first, so a second occurrence
                  // merges into the first instead of replacing it.
                  case 802: {
                    global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.CreateBuilder();
                    if (result.hasProcamp) {
                      subBuilder.MergeFrom(Procamp);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    // BuildPartial is used so a nested message that is not yet complete does not
                    // throw mid-parse. Assigning through the Procamp property goes via SetProcamp,
                    // which also sets hasProcamp.
                    Procamp = subBuilder.BuildPartial();
                    break;
                  }
                  // 882 is field 110 with wire type 2. It uses the same read-then-merge pattern as
                  // Procamp.
                  case 882: {
                    global::FrameWork.Data.Switcher.input_settings.Types.matte_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.matte_type.CreateBuilder();
                    if (result.hasMatte) {
                      subBuilder.MergeFrom(Matte);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    Matte = subBuilder.BuildPartial();
                    break;
                  }
                  // 962 is field 120 with wire type 2, following the same merge pattern.
                  case 962: {
                    global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.CreateBuilder();
                    if (result.hasCrop) {
                      subBuilder.MergeFrom(Crop);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    Crop = subBuilder.BuildPartial();
                    break;
                  }
                  // 970 is field 121 with wire type 2. The LUT message type belongs to
                  // display_settings and is reused here.
                  case 970: {
                    global::FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings.Types.lut_type.CreateBuilder();
                    if (result.hasLut) {
                      subBuilder.MergeFrom(Lut);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    Lut = subBuilder.BuildPartial();
                    break;
                  }
                  // 1000 is field 125 with wire type 0 (varint). ReadBool writes the value through
                  // the ref argument, and its return value becomes the presence flag.
                  case 1000: {
                    result.hasPremultipliedAlpha = input.ReadBool(ref result.premultipliedAlpha_);
                    break;
                  }
                  // 1040 is field 130 as a varint.
                  case 1040: {
                    result.hasFrameSync = input.ReadBool(ref result.frameSync_);
                    break;
                  }
                  // 1048 is field 131 as a varint, read as a 32-bit signed integer.
                  case 1048: {
                    result.hasActAsAlphaFor = input.ReadInt32(ref result.actAsAlphaFor_);
                    break;
                  }
                  // 1056 is field 132 as a varint.
                  case 1056: {
                    result.hasFrozen = input.ReadBool(ref result.frozen_);
                    break;
                  }
                  // 1064 is field 133 as a varint enum. ReadEnum returns false when the number is
                  // not a member of frame_sync_type_enum, and the raw number is then left in
                  // unknown. The empty branch discards it, so hasFrameSyncType keeps whatever
                  // state it had before.
                  case 1064: {
                    object unknown;
                    if(input.ReadEnum(ref result.frameSyncType_, out unknown)) {
                      result.hasFrameSyncType = true;
                    } else if(unknown is int) {
                    }
                    break;
                  }
                  // 1122 is field 140 with wire type 2, a repeated field. Each occurrence is
                  // appended to hotSpots_, with DefaultInstance as the prototype each element is
                  // built from.
                  case 1122: {
                    input.ReadMessageArray(tag, field_name, result.hotSpots_, global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.DefaultInstance, extensionRegistry);
                    break;
                  }
                  // 1202 is field 150 with wire type 2, merged into any object-tracking value
                  // already present.
                  case 1202: {
                    global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.CreateBuilder();
                    if (result.hasObjectTracking) {
                      subBuilder.MergeFrom(ObjectTracking);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    ObjectTracking = subBuilder.BuildPartial();
                    break;
                  }
                  // 1280 is field 160 as a varint, read as a 32-bit signed integer.
                  case 1280: {
                    result.hasVideoFromSource = input.ReadInt32(ref result.videoFromSource_);
                    break;
                  }
                  // 1362 is field 170 with wire type 2, merged into any transform already present.
                  case 1362: {
                    global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.CreateBuilder();
                    if (result.hasTransform) {
                      subBuilder.MergeFrom(Transform);
                    }
                    input.ReadMessage(subBuilder, extensionRegistry);
                    Transform = subBuilder.BuildPartial();
                    break;
                  }
                }
              }
            // Reached when the input has no more tags. This is the normal end of a top-level
            // parse.
            return this;
          }


          /// <summary>
          /// Reflects the presence flag only. A field set explicitly to a value equal to its
          /// default still reports true.
          /// </summary>
          public bool HasProcamp {
            get { return result.hasProcamp; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.procamp_type Procamp {
            get { return result.Procamp; }
            set { SetProcamp(value); }
          }
          /// <summary>
          /// Stores the given instance and marks it present. A null argument throws in ThrowIfNull
          /// before any state changes.
          /// </summary>
          public Builder SetProcamp(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasProcamp = true;
            result.procamp_ = value;
            return this;
          }
          /// <summary>
          /// Calls Build on the sub-builder here, so that builder's own checks run at the moment of
          /// the call and the built message is what gets stored.
          /// </summary>
          public Builder SetProcamp(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasProcamp = true;
            result.procamp_ = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// When a value is already present and is not the shared default instance, a new message
          /// is built from the existing one with value merged on top. Otherwise value is stored as
          /// it is. The default check is a reference comparison, so a separately built empty
          /// message counts as real content and gets merged into.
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
          /// Drops the presence flag and the reference together. What reading Procamp returns
          /// afterwards is decided by the getter on result.
          /// </summary>
          public Builder ClearProcamp() {
            PrepareBuilder();
            result.hasProcamp = false;
            result.procamp_ = null;
            return this;
          }
          /// <summary>
          /// Matte, Crop, Lut, ObjectTracking and Transform repeat the Procamp pattern: the same
          /// null check, PrepareBuilder call, presence flag and merge rule.
          /// </summary>
          public bool HasMatte {
            get { return result.hasMatte; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.matte_type Matte {
            get { return result.Matte; }
            set { SetMatte(value); }
          }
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
          /// A non-default existing matte is merged with value. An absent one, or one that is the
          /// shared default instance, is simply replaced.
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
          /// <summary>
          /// The merge rule here is the same as for Procamp and Matte, applied to the cropping
          /// message.
          /// </summary>
          public Builder MergeCrop(global::FrameWork.Data.Switcher.input_settings.Types.cropping_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasCrop &&
                result.crop_ != global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance) {
                result.crop_ = global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.CreateBuilder(result.crop_).MergeFrom(value).BuildPartial();
            } else {
              result.crop_ = value;
            }
            result.hasCrop = true;
            return this;
          }
          public Builder ClearCrop() {
            PrepareBuilder();
            result.hasCrop = false;
            result.crop_ = null;
            return this;
          }
          public bool HasLut {
            get { return result.hasLut; }
          }
          /// <summary>
          /// The type is display_settings.Types.lut_type, so LUT data read here has the same shape
          /// as LUT data elsewhere under display_settings.
          /// </summary>
          public global::FrameWork.Data.Switcher.display_settings.Types.lut_type Lut {
            get { return result.Lut; }
            set { SetLut(value); }
          }
          public Builder SetLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasLut = true;
            result.lut_ = value;
            return this;
          }
          public Builder SetLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasLut = true;
            result.lut_ = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// Merges into an existing non-default LUT; otherwise stores value directly.
          /// </summary>
          public Builder MergeLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasLut &&
                result.lut_ != global::FrameWork.Data.Switcher.display_settings.Types.lut_type.DefaultInstance) {
                result.lut_ = global::FrameWork.Data.Switcher.display_settings.Types.lut_type.CreateBuilder(result.lut_).MergeFrom(value).BuildPartial();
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
          public bool HasPremultipliedAlpha {
            get { return result.hasPremultipliedAlpha; }
          }
          public bool PremultipliedAlpha {
            get { return result.PremultipliedAlpha; }
            set { SetPremultipliedAlpha(value); }
          }
          /// <summary>
          /// Scalar setters have no null check because a bool or int value cannot be null.
          /// </summary>
          public Builder SetPremultipliedAlpha(bool value) {
            PrepareBuilder();
            result.hasPremultipliedAlpha = true;
            result.premultipliedAlpha_ = value;
            return this;
          }
          /// <summary>
          /// Clearing puts the stored value back to false along with dropping the flag.
          /// </summary>
          public Builder ClearPremultipliedAlpha() {
            PrepareBuilder();
            result.hasPremultipliedAlpha = false;
            result.premultipliedAlpha_ = false;
            return this;
          }
          public bool HasFrameSync {
            get { return result.hasFrameSync; }
          }
          public bool FrameSync {
            get { return result.FrameSync; }
            set { SetFrameSync(value); }
          }
          public Builder SetFrameSync(bool value) {
            PrepareBuilder();
            result.hasFrameSync = true;
            result.frameSync_ = value;
            return this;
          }
          /// <summary>
          /// Clearing stores true, not false, in frameSync_. After a clear only HasFrameSync
          /// distinguishes the cleared state from an explicit true.
          /// </summary>
          public Builder ClearFrameSync() {
            PrepareBuilder();
            result.hasFrameSync = false;
            result.frameSync_ = true;
            return this;
          }
          public bool HasFrameSyncType {
            get { return result.hasFrameSyncType; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.frame_sync_type_enum FrameSyncType {
            get { return result.FrameSyncType; }
            set { SetFrameSyncType(value); }
          }
          public Builder SetFrameSyncType(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.frame_sync_type_enum value) {
            PrepareBuilder();
            result.hasFrameSyncType = true;
            result.frameSyncType_ = value;
            return this;
          }
          /// <summary>
          /// Clearing resets the stored enum to frame_sync_type_on_with_jitter rather than to the
          /// enum's zero member.
          /// </summary>
          public Builder ClearFrameSyncType() {
            PrepareBuilder();
            result.hasFrameSyncType = false;
            result.frameSyncType_ = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.frame_sync_type_enum.frame_sync_type_on_with_jitter;
            return this;
          }
          public bool HasActAsAlphaFor {
            get { return result.hasActAsAlphaFor; }
          }
          public int ActAsAlphaFor {
            get { return result.ActAsAlphaFor; }
            set { SetActAsAlphaFor(value); }
          }
          public Builder SetActAsAlphaFor(int value) {
            PrepareBuilder();
            result.hasActAsAlphaFor = true;
            result.actAsAlphaFor_ = value;
            return this;
          }
          /// <summary>
          /// Clearing stores -1, so a cleared builder holds -1 here rather than 0.
          /// </summary>
          public Builder ClearActAsAlphaFor() {
            PrepareBuilder();
            result.hasActAsAlphaFor = false;
            result.actAsAlphaFor_ = -1;
            return this;
          }
          public bool HasFrozen {
            get { return result.hasFrozen; }
          }
          public bool Frozen {
            get { return result.Frozen; }
            set { SetFrozen(value); }
          }
          public Builder SetFrozen(bool value) {
            PrepareBuilder();
            result.hasFrozen = true;
            result.frozen_ = value;
            return this;
          }
          /// <summary>
          /// Clearing resets frozen_ to false.
          /// </summary>
          public Builder ClearFrozen() {
            PrepareBuilder();
            result.hasFrozen = false;
            result.frozen_ = false;
            return this;
          }
          /// <summary>
          /// Returns the list from PrepareBuilder() itself, so callers can edit hot spots directly.
          /// HotSpotsCount and GetHotSpots read through result instead.
          /// </summary>
          public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type> HotSpotsList {
            get { return PrepareBuilder().hotSpots_; }
          }
          public int HotSpotsCount {
            get { return result.HotSpotsCount; }
          }
          /// <summary>
          /// Reads through result's accessor, so index handling is whatever that accessor does.
          /// </summary>
          public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type GetHotSpots(int index) {
            return result.GetHotSpots(index);
          }
          /// <summary>
          /// Assigns into an existing position and replaces the hot spot there. Use AddHotSpots to
          /// grow the list.
          /// </summary>
          public Builder SetHotSpots(int index, global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hotSpots_[index] = value;
            return this;
          }
          public Builder SetHotSpots(int index, global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hotSpots_[index] = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// Appends at the end, so hot spots keep the order in which they were added.
          /// </summary>
          public Builder AddHotSpots(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hotSpots_.Add(value);
            return this;
          }
          /// <summary>
          /// Builds the sub-builder at call time and appends the finished message.
          /// </summary>
          public Builder AddHotSpots(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hotSpots_.Add(builderForValue.Build());
            return this;
          }
          /// <summary>
          /// Passes the whole sequence to the list's Add overload for sequences in a single call.
          /// </summary>
          public Builder AddRangeHotSpots(scg::IEnumerable<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type> values) {
            PrepareBuilder();
            result.hotSpots_.Add(values);
            return this;
          }
          /// <summary>
          /// Repeated fields have no presence flag; an empty list is how "no hot spots" is
          /// represented.
          /// </summary>
          public Builder ClearHotSpots() {
            PrepareBuilder();
            result.hotSpots_.Clear();
            return this;
          }
          public bool HasObjectTracking {
            get { return result.hasObjectTracking; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type ObjectTracking {
            get { return result.ObjectTracking; }
            set { SetObjectTracking(value); }
          }
          public Builder SetObjectTracking(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasObjectTracking = true;
            result.objectTracking_ = value;
            return this;
          }
          public Builder SetObjectTracking(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasObjectTracking = true;
            result.objectTracking_ = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// A non-default existing tracking value is merged with value; otherwise value replaces
          /// it.
          /// </summary>
          public Builder MergeObjectTracking(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasObjectTracking &&
                result.objectTracking_ != global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.DefaultInstance) {
                result.objectTracking_ = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.CreateBuilder(result.objectTracking_).MergeFrom(value).BuildPartial();
            } else {
              result.objectTracking_ = value;
            }
            result.hasObjectTracking = true;
            return this;
          }
          public Builder ClearObjectTracking() {
            PrepareBuilder();
            result.hasObjectTracking = false;
            result.objectTracking_ = null;
            return this;
          }
          public bool HasVideoFromSource {
            get { return result.hasVideoFromSource; }
          }
          public int VideoFromSource {
            get { return result.VideoFromSource; }
            set { SetVideoFromSource(value); }
          }
          public Builder SetVideoFromSource(int value) {
            PrepareBuilder();
            result.hasVideoFromSource = true;
            result.videoFromSource_ = value;
            return this;
          }
          /// <summary>
          /// Like ActAsAlphaFor, clearing stores -1 rather than 0.
          /// </summary>
          public Builder ClearVideoFromSource() {
            PrepareBuilder();
            result.hasVideoFromSource = false;
            result.videoFromSource_ = -1;
            return this;
          }
          public bool HasTransform {
            get { return result.hasTransform; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type Transform {
            get { return result.Transform; }
            set { SetTransform(value); }
          }
          public Builder SetTransform(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasTransform = true;
            result.transform_ = value;
            return this;
          }
          public Builder SetTransform(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasTransform = true;
            result.transform_ = builderForValue.Build();
            return this;
          }
          /// <summary>
          /// A non-default existing transform is merged with value; otherwise value replaces it.
          /// </summary>
          public Builder MergeTransform(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasTransform &&
                result.transform_ != global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.DefaultInstance) {
                result.transform_ = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.CreateBuilder(result.transform_).MergeFrom(value).BuildPartial();
            } else {
              result.transform_ = value;
            }
            result.hasTransform = true;
            return this;
          }
          public Builder ClearTransform() {
            PrepareBuilder();
            result.hasTransform = false;
            result.transform_ = null;
            return this;
          }
        }
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class hot_spot_type : pb::GeneratedMessageLite<hot_spot_type, hot_spot_type.Builder> {
            /// <summary>
            /// Created once and made read-only. It is shared by DefaultInstance, used as the
            /// element prototype by ReadMessageArray, and compared by reference in the Merge
            /// methods.
            /// </summary>
            private static readonly hot_spot_type defaultInstance = new hot_spot_type().MakeReadOnly();
            /// <summary>
            /// Names are sorted ordinally for binary search, and the tag array is kept parallel to
            /// them. Each tag is the field number shifted left by three OR the wire type: enabled
            /// is 100&lt;&lt;3|0 = 800, size is 110&lt;&lt;3|5 = 885, x is 101&lt;&lt;3|5 = 813, y
            /// is 102&lt;&lt;3|5 = 821.
            /// </summary>
            private static readonly string[] _hotSpotTypeFieldNames = new string[] { "enabled", "size", "x", "y" };
            private static readonly uint[] _hotSpotTypeFieldTags = new uint[] { 800, 885, 813, 821 };

            /// <summary>
            /// Each field number is paired with a presence flag and a backing value. Writing,
            /// sizing, hashing and equality all test the flag first.
            /// </summary>
            public const int EnabledFieldNumber = 100;
            private bool hasEnabled;
            private bool enabled_;

            public const int XFieldNumber = 101;
            private bool hasX;
            private float x_;

            public const int YFieldNumber = 102;
            private bool hasY;
            private float y_;

            public const int SizeFieldNumber = 110;
            private bool hasSize;
            /// <summary>
            /// Starts at 0.03F instead of 0, so Size reads 0.03 on an instance where HasSize is
            /// false.
            /// </summary>
            private float size_ = 0.03F;

            /// <summary>
            /// -1 marks the size as not yet computed, since any real serialized size is zero or
            /// more.
            /// </summary>
            private int memoizedSerializedSize = -1;

            /// <summary>
            /// The constructor is private, so instances come only from this class, such as the
            /// shared default instance.
            /// </summary>
            private hot_spot_type() {}


            public static hot_spot_type DefaultInstance {
              get { return defaultInstance; }
            }

            public override hot_spot_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }

            protected override hot_spot_type ThisMessage {
              get { return this; }
            }

            public bool HasEnabled {
              get { return hasEnabled; }
            }
            public bool Enabled {
              get { return enabled_; }
            }

            public bool HasX {
              get { return hasX; }
            }
            public float X {
              get { return x_; }
            }

            public bool HasY {
              get { return hasY; }
            }
            public float Y {
              get { return y_; }
            }

            public bool HasSize {
              get { return hasSize; }
            }
            /// <summary>
            /// Returns size_ whether or not HasSize is true, which gives 0.03 when the field was
            /// never set.
            /// </summary>
            public float Size {
              get { return size_; }
            }

            /// <summary>
            /// Always true because none of the four fields is required, so any combination of
            /// present fields is valid.
            /// </summary>
            public override bool IsInitialized {
              get {
                return true;
              }
            }

            /// <summary>
            /// SerializedSize is read first so the cached size is filled before writing. Fields go
            /// out in field-number order 100, 101, 102, 110. Because the name array is
            /// alphabetical, X takes index 2, Y index 3 and Size index 1. An absent size is never
            /// written, even though Size reads 0.03.
            /// </summary>
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _hotSpotTypeFieldNames;
              if (hasEnabled) {
                output.WriteBool(100, field_names[0], Enabled);
              }
              if (hasX) {
                output.WriteFloat(101, field_names[2], X);
              }
              if (hasY) {
                output.WriteFloat(102, field_names[3], Y);
              }
              if (hasSize) {
                output.WriteFloat(110, field_names[1], Size);
              }
            }

            /// <summary>
            /// Sums tag and payload bytes for present fields only. A bool at field 100 costs a
            /// 2-byte tag (800 needs two varint bytes) plus 1 byte, which is 3. Each float costs a
            /// 2-byte tag plus 4 bytes, which is 6. With all four fields set the total is 3+6+6+6 =
            /// 21.
            /// </summary>
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                // A cached value is returned as is, so the sum is computed at most once per
                // instance.
                if (size != -1) return size;

                size = 0;
                if (hasEnabled) {
                  size += pb::CodedOutputStream.ComputeBoolSize(100, Enabled);
                }
                if (hasX) {
                  size += pb::CodedOutputStream.ComputeFloatSize(101, X);
                }
                if (hasY) {
                  size += pb::CodedOutputStream.ComputeFloatSize(102, Y);
                }
                if (hasSize) {
                  size += pb::CodedOutputStream.ComputeFloatSize(110, Size);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            /// <summary>
            /// Starts from the type's hash and XORs in only the present fields. An absent field
            /// adds nothing, whatever its stored value is.
            /// </summary>
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasEnabled) hash ^= enabled_.GetHashCode();
              if (hasX) hash ^= x_.GetHashCode();
              if (hasY) hash ^= y_.GetHashCode();
              if (hasSize) hash ^= size_.GetHashCode();
              return hash;
            }

            /// <summary>
            /// A null argument or an object of another type gives false. Presence flags must match
            /// first, and values are compared only when both sides have the field. float.Equals
            /// treats two NaN values as equal, unlike ==.
            /// </summary>
            public override bool Equals(object obj) {
              hot_spot_type other = obj as hot_spot_type;
              if (other == null) return false;
              if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
              if (hasX != other.hasX || (hasX && !x_.Equals(other.x_))) return false;
              if (hasY != other.hasY || (hasY && !y_.Equals(other.y_))) return false;
              if (hasSize != other.hasSize || (hasSize && !size_.Equals(other.size_))) return false;
              return true;
            }
          }
        }
        #endregion
      }
    }
  }
  #endregion
}
#endregion Designer generated code
