/*
 * Defines the physical input message of the switcher's input settings as a protocol buffers lite
 * message, along with a clear method for one smoothness value in a nested builder. A built message
 * does not change: its Builder holds one result object and copies it on the first write whenever
 * that object may be shared. Each optional field pairs a value with a has-flag, and only flagged
 * fields are written, sized, hashed, compared and merged. Parsing runs through a fresh Builder,
 * and WriteTo and SerializedSize walk the same flagged fields. MakeReadOnly freezes the repeated
 * hot spot list when a message is finished.
 */
#pragma warning disable CS1591, CS0612, CS3021
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher
{
  public sealed partial class input_settings : pb::GeneratedMessageLite<input_settings, input_settings.Builder> {
    public static partial class Types {
      public sealed partial class matte_type : pb::GeneratedMessageLite<matte_type, matte_type.Builder> {

        public static partial class Types {
          public sealed partial class spill_suppression_type : pb::GeneratedMessageLite<spill_suppression_type, spill_suppression_type.Builder> {

            public sealed partial class Builder : pb::GeneratedBuilderLite<spill_suppression_type, Builder> {

              /// <summary>
              /// Returns smoothness to unset. PrepareBuilder runs first so the write lands on a
              /// private copy and not on a message that may already be shared. After the call the
              /// flag is false and the stored value is back to 0F.
              /// </summary>
              public Builder ClearSmoothness() {
                PrepareBuilder();
                result.hasSmoothness = false;
                result.smoothness_ = 0F;
                return this;
              }
            }
          }
        }
      }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class physical_input_type :
          pb::GeneratedMessageLite<physical_input_type, physical_input_type.Builder> {
        /// <summary>
        /// Shared empty message that unset sub-message getters return and that new builders start
        /// from. MakeReadOnly freezes its hot spot list, so no builder can append to this one
        /// shared instance.
        /// </summary>
        private static readonly physical_input_type defaultInstance = new physical_input_type().MakeReadOnly();
        /// <summary>
        /// Field names are sorted alphabetically, and WriteTo picks entries by index. For example,
        /// procamp is index 10 and transform is index 11, so inserting a name shifts every later
        /// index used there.
        /// </summary>
        private static readonly string[] _physicalInputTypeFieldNames = new string[] { "act_as_alpha_for", "crop", "frame_sync", "frame_sync_type", "frozen", "hot_spots", "lut", "matte", "object_tracking", "premultiplied_alpha", "procamp", "transform", "video_from_source" };
        /// <summary>
        /// Wire tags are in the same order as the names. Each tag is the field number times eight
        /// plus the wire type. For example, procamp is 100*8+2 = 802 for a length-delimited
        /// message, and act_as_alpha_for is 131*8+0 = 1048 for a varint.
        /// </summary>
        private static readonly uint[] _physicalInputTypeFieldTags = new uint[] { 1048, 962, 1040, 1064, 1056, 1122, 970, 882, 1202, 1000, 802, 1362, 1280 };
        /// <summary>
        /// -1 marks the size as not yet computed. SerializedSize fills it on the first call and
        /// returns the cached value afterwards, which holds because a finished message no longer
        /// changes.
        /// </summary>
        private int memoizedSerializedSize = -1;

        #region Constructors
        private physical_input_type() {
        }

        /// <summary>
        /// Reading SwitcherInputSettings.Descriptor forces that class's static initialization to
        /// run before this type is first used. The comparison's result is discarded.
        /// </summary>
        static physical_input_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
        }
        #endregion

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<physical_input_type, Builder> {
          /// <summary>
          /// True while result may be shared: the default instance, a message passed to the
          /// internal constructor, or an already built message. Any write must then go through
          /// PrepareBuilder first.
          /// </summary>
          private bool resultIsReadOnly;
          private physical_input_type result;

          protected override physical_input_type.Builder ThisBuilder {
            get { return this; }
          }

          public Builder() {
            // Starting from the shared default avoids an allocation until the first field is set.
            // The read-only flag keeps that default from being modified.
            result = physical_input_type.DefaultInstance;
            resultIsReadOnly = true;
          }

          /// <summary>
          /// Shares the given message without copying. ToBuilder and Clone use this, and it stays
          /// correct only because the flag forces a copy on the first write.
          /// </summary>
          internal Builder(physical_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          /// <summary>
          /// Copy-on-write step: when result is shared, this allocates a fresh message, merges the
          /// old contents into it, and clears the flag so later setters write in place. The flag
          /// must be cleared before MergeFrom runs, because MergeFrom itself calls PrepareBuilder
          /// and would otherwise allocate and merge again without end.
          /// </summary>
          private physical_input_type PrepareBuilder() {
            if (resultIsReadOnly) {
              physical_input_type original = result;
              result = new physical_input_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          /// <summary>
          /// The base builder reaches the message through this property, so fetching it always
          /// yields a writable instance.
          /// </summary>
          protected override physical_input_type MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }

          /// <summary>
          /// Drops every set field by pointing back at the shared default, without allocating; the
          /// next write copies that default.
          /// </summary>
          public override Builder Clear() {
            result = physical_input_type.DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }

          /// <summary>
          /// A read-only result can be shared by both builders because each one copies on write. A
          /// writable result is copied through MergeFrom instead, so later edits to either builder
          /// stay separate.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            }
            else {
              return new Builder().MergeFrom(result);
            }
          }

          public override physical_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.DefaultInstance; }
          }

          /// <summary>
          /// Hands out result and marks it read-only, which freezes its hot spot list. Later
          /// changes on this builder copy first, so the returned message stays as it was. Calling
          /// this twice without edits returns the same instance.
          /// </summary>
          public override physical_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          /// <summary>
          /// Messages of any other type go to the base class merge.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is physical_input_type) {
              return MergeFrom((physical_input_type)other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          /// <summary>
          /// Merge rule: scalar and enum fields that are set in other overwrite ours, sub-messages
          /// are combined through MergeProcamp and the other Merge methods, and hot spots are
          /// appended. For example, ours with FrameSync=false and two hot spots, merged with one
          /// having FrameSync=true and one hot spot, gives FrameSync=true and three hot spots.
          /// Merging the default instance is detected by reference and does nothing, with no copy
          /// made.
          /// </summary>
          public override Builder MergeFrom(physical_input_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.DefaultInstance) return this;
            PrepareBuilder();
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
            if (other.HasPremultipliedAlpha) {
              PremultipliedAlpha = other.PremultipliedAlpha;
            }
            if (other.HasFrameSync) {
              FrameSync = other.FrameSync;
            }
            if (other.HasFrameSyncType) {
              FrameSyncType = other.FrameSyncType;
            }
            if (other.HasActAsAlphaFor) {
              ActAsAlphaFor = other.ActAsAlphaFor;
            }
            if (other.HasFrozen) {
              Frozen = other.Frozen;
            }
            // Appends the other message's hot spots after ours, keeping their order.
            if (other.hotSpots_.Count != 0) {
              result.hotSpots_.Add(other.hotSpots_);
            }
            if (other.HasObjectTracking) {
              MergeObjectTracking(other.ObjectTracking);
            }
            if (other.HasVideoFromSource) {
              VideoFromSource = other.VideoFromSource;
            }
            if (other.HasTransform) {
              MergeTransform(other.Transform);
            }
            return this;
          }

          /// <summary>
          /// Reads with the empty extension registry, so no extensions are recognized while
          /// parsing.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
        }

        public static physical_input_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override physical_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override physical_input_type ThisMessage {
          get { return this; }
        }


      public bool HasProcamp {
        get { return hasProcamp; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.procamp_type Procamp {
        // An unset sub-message reads as the shared default instead of null, so callers can chain
        // getters without null checks; HasProcamp tells set from unset. The other sub-message
        // getters below follow the same pattern.
        get { return procamp_ ?? global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance; }
      }
      public const int ProcampFieldNumber = 100;
      private bool hasProcamp;
      private global::FrameWork.Data.Switcher.input_settings.Types.procamp_type procamp_;

      public bool HasMatte {
        get { return hasMatte; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.matte_type Matte {
        get { return matte_ ?? global::FrameWork.Data.Switcher.input_settings.Types.matte_type.DefaultInstance; }
      }
      public const int MatteFieldNumber = 110;
      private bool hasMatte;
      private global::FrameWork.Data.Switcher.input_settings.Types.matte_type matte_;

      public bool HasCrop {
        get { return hasCrop; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.cropping_type Crop {
        get { return crop_ ?? global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance; }
      }
      public const int CropFieldNumber = 120;
      private bool hasCrop;
      private global::FrameWork.Data.Switcher.input_settings.Types.cropping_type crop_;

      public bool HasLut {
        get { return hasLut; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.lut_type Lut {
        get { return lut_ ?? global::FrameWork.Data.Switcher.display_settings.Types.lut_type.DefaultInstance; }
      }
      public const int LutFieldNumber = 121;
      private bool hasLut;
      private global::FrameWork.Data.Switcher.display_settings.Types.lut_type lut_;

      public bool HasPremultipliedAlpha {
        get { return hasPremultipliedAlpha; }
      }
      public bool PremultipliedAlpha {
        get { return premultipliedAlpha_; }
      }
      public const int PremultipliedAlphaFieldNumber = 125;
      private bool hasPremultipliedAlpha;
      private bool premultipliedAlpha_;

      public bool HasFrameSync {
        get { return hasFrameSync; }
      }
      public bool FrameSync {
        get { return frameSync_; }
      }
      public const int FrameSyncFieldNumber = 130;
      private bool hasFrameSync;
      /// <summary>
      /// While unset, FrameSync reads true even though HasFrameSync is false and nothing is written
      /// for it.
      /// </summary>
      private bool frameSync_ = true;

      public bool HasFrameSyncType {
        get { return hasFrameSyncType; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.frame_sync_type_enum FrameSyncType {
        get { return frameSyncType_; }
      }
      public const int FrameSyncTypeFieldNumber = 133;
      private bool hasFrameSyncType;
      /// <summary>
      /// While unset, FrameSyncType reads frame_sync_type_on_with_jitter rather than the enum's
      /// zero value.
      /// </summary>
      private global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.frame_sync_type_enum frameSyncType_ = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.frame_sync_type_enum.frame_sync_type_on_with_jitter;

      public bool HasActAsAlphaFor {
        get { return hasActAsAlphaFor; }
      }
      public int ActAsAlphaFor {
        get { return actAsAlphaFor_; }
      }
      public const int ActAsAlphaForFieldNumber = 131;
      private bool hasActAsAlphaFor;
      /// <summary>
      /// While unset, ActAsAlphaFor reads -1, and VideoFromSource below does the same.
      /// </summary>
      private int actAsAlphaFor_ = -1;

      public bool HasFrozen {
        get { return hasFrozen; }
      }
      public bool Frozen {
        get { return frozen_; }
      }
      public const int FrozenFieldNumber = 132;
      private bool hasFrozen;
      private bool frozen_;

      public const int HotSpotsFieldNumber = 140;
      /// <summary>
      /// The repeated field is held in a PopsicleList, which can be frozen. MakeReadOnly freezes it
      /// when a message is finished, after which the list returned by HotSpotsList can no longer be
      /// changed.
      /// </summary>
      private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type> hotSpots_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type>();
      public scg::IList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type> HotSpotsList {
        get { return hotSpots_; }
      }
      public int HotSpotsCount {
        get { return hotSpots_.Count; }
      }
      /// <summary>
      /// An index outside 0 to HotSpotsCount-1 throws from the list indexer.
      /// </summary>
      public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type GetHotSpots(int index) {
        return hotSpots_[index];
      }

      public bool HasObjectTracking {
        get { return hasObjectTracking; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type ObjectTracking {
        get { return objectTracking_ ?? global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.DefaultInstance; }
      }
      public const int ObjectTrackingFieldNumber = 150;
      private bool hasObjectTracking;
      private global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type objectTracking_;

      public bool HasVideoFromSource {
        get { return hasVideoFromSource; }
      }
      public int VideoFromSource {
        get { return videoFromSource_; }
      }
      public const int VideoFromSourceFieldNumber = 160;
      private bool hasVideoFromSource;
      private int videoFromSource_ = -1;

      public bool HasTransform {
        get { return hasTransform; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type Transform {
        get { return transform_ ?? global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.DefaultInstance; }
      }
      public const int TransformFieldNumber = 170;
      private bool hasTransform;
      private global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type transform_;

      /// <summary>
      /// No field is required, so every instance counts as initialized and building never fails for
      /// missing fields.
      /// </summary>
      public override bool IsInitialized {
        get {
          return true;
        }
      }
      
      /// <summary>
      /// Emits set fields in ascending field number order, 100 through 170. Unset scalars are
      /// skipped even when their stored default is nonzero, such as FrameSync true or ActAsAlphaFor
      /// -1, so a reader sees them as absent.
      /// </summary>
      public override void WriteTo(pb::ICodedOutputStream output) {
        int size = SerializedSize;
        string[] field_names = _physicalInputTypeFieldNames;
        if (hasProcamp) {
          output.WriteMessage(100, field_names[10], Procamp);
        }
        if (hasMatte) {
          output.WriteMessage(110, field_names[7], Matte);
        }
        if (hasCrop) {
          output.WriteMessage(120, field_names[1], Crop);
        }
        if (hasLut) {
          output.WriteMessage(121, field_names[6], Lut);
        }
        if (hasPremultipliedAlpha) {
          output.WriteBool(125, field_names[9], PremultipliedAlpha);
        }
        if (hasFrameSync) {
          output.WriteBool(130, field_names[2], FrameSync);
        }
        if (hasActAsAlphaFor) {
          output.WriteInt32(131, field_names[0], ActAsAlphaFor);
        }
        if (hasFrozen) {
          output.WriteBool(132, field_names[4], Frozen);
        }
        if (hasFrameSyncType) {
          output.WriteEnum(133, field_names[3], (int) FrameSyncType, FrameSyncType);
        }
        // Hot spots go out as one entry per element under field 140; an empty list writes nothing.
        if (hotSpots_.Count > 0) {
          output.WriteMessageArray(HotSpotsFieldNumber, field_names[5], hotSpots_);
        }
        if (hasObjectTracking) {
          output.WriteMessage(ObjectTrackingFieldNumber, field_names[8], ObjectTracking);
        }
        if (hasVideoFromSource) {
          output.WriteInt32(VideoFromSourceFieldNumber, field_names[12], VideoFromSource);
        }
        if (hasTransform) {
          output.WriteMessage(TransformFieldNumber, field_names[11], Transform);
        }
      }
      
      /// <summary>
      /// Sums the encoded size of each set field, tag included, and caches the total in
      /// memoizedSerializedSize. Fields 133 and 131 are added in a different order than WriteTo
      /// emits them, but the sum is the same.
      /// </summary>
      public override int SerializedSize {
        get {
          int size = memoizedSerializedSize;
          if (size != -1) return size;
          
          size = 0;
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
          if (hasPremultipliedAlpha) {
            size += pb::CodedOutputStream.ComputeBoolSize(125, PremultipliedAlpha);
          }
          if (hasFrameSync) {
            size += pb::CodedOutputStream.ComputeBoolSize(130, FrameSync);
          }
          if (hasFrameSyncType) {
            size += pb::CodedOutputStream.ComputeEnumSize(133, (int) FrameSyncType);
          }
          if (hasActAsAlphaFor) {
            size += pb::CodedOutputStream.ComputeInt32Size(131, ActAsAlphaFor);
          }
          if (hasFrozen) {
            size += pb::CodedOutputStream.ComputeBoolSize(132, Frozen);
          }
          // Each hot spot adds its own tag plus a length-prefixed body, so n hot spots cost n
          // tags.
          foreach (global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type element in HotSpotsList) {
            size += pb::CodedOutputStream.ComputeMessageSize(140, element);
          }
          if (hasObjectTracking) {
            size += pb::CodedOutputStream.ComputeMessageSize(150, ObjectTracking);
          }
          if (hasVideoFromSource) {
            size += pb::CodedOutputStream.ComputeInt32Size(160, VideoFromSource);
          }
          if (hasTransform) {
            size += pb::CodedOutputStream.ComputeMessageSize(170, Transform);
          }
          memoizedSerializedSize = size;
          return size;
        }
      }
      
      /// <summary>
      /// Starts from the type's hash and XORs in each set field. With XOR, the hot spot
      /// contribution does not depend on list order. Equals compares hot spots by position, so
      /// equal messages still hash equal.
      /// </summary>
      public override int GetHashCode() {
        int hash = GetType().GetHashCode();
        if (hasProcamp) hash ^= procamp_.GetHashCode();
        if (hasMatte) hash ^= matte_.GetHashCode();
        if (hasCrop) hash ^= crop_.GetHashCode();
        if (hasLut) hash ^= lut_.GetHashCode();
        if (hasPremultipliedAlpha) hash ^= PremultipliedAlpha.GetHashCode();
        if (hasFrameSync) hash ^= FrameSync.GetHashCode();
        if (hasFrameSyncType) hash ^= FrameSyncType.GetHashCode();
        if (hasActAsAlphaFor) hash ^= ActAsAlphaFor.GetHashCode();
        if (hasFrozen) hash ^= Frozen.GetHashCode();
        foreach(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type i in HotSpotsList)
        hash ^= i.GetHashCode();
        if (hasObjectTracking) hash ^= objectTracking_.GetHashCode();
        if (hasVideoFromSource) hash ^= VideoFromSource.GetHashCode();
        if (hasTransform) hash ^= transform_.GetHashCode();
        return hash;
      }
      
      /// <summary>
      /// Compares has-flags first and values only for set fields. Two messages that differ only in
      /// the stored value of an unset field are therefore equal. Hot spots must match in count and
      /// then element by element in order.
      /// </summary>
      public override bool Equals(object obj) {
        physical_input_type other = obj as physical_input_type;
        if (other == null) return false;
        if (hasProcamp != other.hasProcamp || (hasProcamp && !procamp_.Equals(other.procamp_))) return false;
        if (hasMatte != other.hasMatte || (hasMatte && !matte_.Equals(other.matte_))) return false;
        if (hasCrop != other.hasCrop || (hasCrop && !crop_.Equals(other.crop_))) return false;
        if (hasLut != other.hasLut || (hasLut && !lut_.Equals(other.lut_))) return false;
        if (hasPremultipliedAlpha != other.hasPremultipliedAlpha || (hasPremultipliedAlpha && !premultipliedAlpha_.Equals(other.premultipliedAlpha_))) return false;
        if (hasFrameSync != other.hasFrameSync || (hasFrameSync && !frameSync_.Equals(other.frameSync_))) return false;
        if (hasFrameSyncType != other.hasFrameSyncType || (hasFrameSyncType && !frameSyncType_.Equals(other.frameSyncType_))) return false;
        if (hasActAsAlphaFor != other.hasActAsAlphaFor || (hasActAsAlphaFor && !actAsAlphaFor_.Equals(other.actAsAlphaFor_))) return false;
        if (hasFrozen != other.hasFrozen || (hasFrozen && !frozen_.Equals(other.frozen_))) return false;
        if(hotSpots_.Count != other.hotSpots_.Count) return false;
        for(int ix=0; ix < hotSpots_.Count; ix++)
          if(!hotSpots_[ix].Equals(other.hotSpots_[ix])) return false;
        if (hasObjectTracking != other.hasObjectTracking || (hasObjectTracking && !objectTracking_.Equals(other.objectTracking_))) return false;
        if (hasVideoFromSource != other.hasVideoFromSource || (hasVideoFromSource && !videoFromSource_.Equals(other.videoFromSource_))) return false;
        if (hasTransform != other.hasTransform || (hasTransform && !transform_.Equals(other.transform_))) return false;
        return true;
      }

      /// <summary>
      /// Writes a text form in field number order, passing each field's has-flag alongside its
      /// value. Hot spots are passed as the whole list.
      /// </summary>
      public override void PrintTo(global::System.IO.TextWriter writer) {
        PrintField("procamp", hasProcamp, procamp_, writer);
        PrintField("matte", hasMatte, matte_, writer);
        PrintField("crop", hasCrop, crop_, writer);
        PrintField("lut", hasLut, lut_, writer);
        PrintField("premultiplied_alpha", hasPremultipliedAlpha, premultipliedAlpha_, writer);
        PrintField("frame_sync", hasFrameSync, frameSync_, writer);
        PrintField("act_as_alpha_for", hasActAsAlphaFor, actAsAlphaFor_, writer);
        PrintField("frozen", hasFrozen, frozen_, writer);
        PrintField("frame_sync_type", hasFrameSyncType, frameSyncType_, writer);
        PrintField("hot_spots", hotSpots_, writer);
        PrintField("object_tracking", hasObjectTracking, objectTracking_, writer);
        PrintField("video_from_source", hasVideoFromSource, videoFromSource_, writer);
        PrintField("transform", hasTransform, transform_, writer);
      }
      #region MessageLite methods

      /// <summary>
      /// Each Parse overload creates a fresh builder, merges the input into it and finishes with
      /// BuildParsed.
      /// </summary>
      public static physical_input_type ParseFrom(pb::ByteString data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static physical_input_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }

      public static physical_input_type ParseFrom(byte[] data) {
        return CreateBuilder().MergeFrom(data).BuildParsed();
      }
      public static physical_input_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
      }

      public static physical_input_type ParseFrom(global::System.IO.Stream input) {
        return CreateBuilder().MergeFrom(input).BuildParsed();
      }
      public static physical_input_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
      }
      /// <summary>
      /// The delimited forms read a varint length prefix first and consume only that many bytes, so
      /// several messages can follow each other in one stream.
      /// </summary>
      public static physical_input_type ParseDelimitedFrom(global::System.IO.Stream input) {
        return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
      }
      public static physical_input_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
      }
      public static physical_input_type ParseFrom(pb::ICodedInputStream input) {
        return CreateBuilder().MergeFrom(input).BuildParsed();
      }
      public static physical_input_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
      }

      /// <summary>
      /// Freezes the hot spot list. The other fields are written only through a builder, which
      /// copies before writing.
      /// </summary>
      private physical_input_type MakeReadOnly() {
        hotSpots_.MakeReadOnly();
        return this;
      }
      
      public static Builder CreateBuilder() { return new Builder(); }
      /// <summary>
      /// ToBuilder shares this message with the new builder, which copies it only when it is first
      /// changed.
      /// </summary>
      public override Builder ToBuilder() { return CreateBuilder(this); }
      public override Builder CreateBuilderForType() { return new Builder(); }
      public static Builder CreateBuilder(physical_input_type prototype) {
        return new Builder(prototype);
      }
      #endregion
      }
    }
  }
}
#pragma warning restore CS1591, CS0612, CS3021
