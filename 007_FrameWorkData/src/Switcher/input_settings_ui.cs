#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class SwitcherInputSettingsUi {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static SwitcherInputSettingsUi() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class input_settings_ui : pb::GeneratedMessageLite<input_settings_ui, input_settings_ui.Builder> {
    private input_settings_ui() { }
    private static readonly input_settings_ui defaultInstance = new input_settings_ui().MakeReadOnly();
    private static readonly string[] _inputSettingsUiFieldNames = new string[] { "hotspots_enabled", "physical", "simulated" };
    private static readonly uint[] _inputSettingsUiFieldTags = new uint[] { 24, 10, 18 };
    public static input_settings_ui DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override input_settings_ui DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override input_settings_ui ThisMessage {
      get { return this; }
    }
    
    public const int PhysicalFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type> physical_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type>();
    public scg::IList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type> PhysicalList {
      get { return physical_; }
    }
    public int PhysicalCount {
      get { return physical_.Count; }
    }
    public global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type GetPhysical(int index) {
      return physical_[index];
    }
    
    public const int SimulatedFieldNumber = 2;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type> simulated_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type>();
    public scg::IList<global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type> SimulatedList {
      get { return simulated_; }
    }
    public int SimulatedCount {
      get { return simulated_.Count; }
    }
    public global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type GetSimulated(int index) {
      return simulated_[index];
    }
    
    public const int HotspotsEnabledFieldNumber = 3;
    private bool hasHotspotsEnabled;
    private bool hotspotsEnabled_ = false;
    public bool HasHotspotsEnabled {
      get { return hasHotspotsEnabled; }
    }
    public bool HotspotsEnabled {
      get { return hotspotsEnabled_; }
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _inputSettingsUiFieldNames;
      if (physical_.Count > 0) {
        output.WriteMessageArray(1, field_names[1], physical_);
      }
      if (simulated_.Count > 0) {
        output.WriteMessageArray(2, field_names[2], simulated_);
      }
      if (hasHotspotsEnabled) {
        output.WriteBool(3, field_names[0], HotspotsEnabled);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type element in PhysicalList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        foreach (global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type element in SimulatedList) {
          size += pb::CodedOutputStream.ComputeMessageSize(2, element);
        }
        if (hasHotspotsEnabled) {
          size += pb::CodedOutputStream.ComputeBoolSize(3, HotspotsEnabled);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type i in physical_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type i in simulated_)
        hash ^= i.GetHashCode();
      if (hasHotspotsEnabled) hash ^= hotspotsEnabled_.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      input_settings_ui other = obj as input_settings_ui;
      if (other == null) return false;
      if(physical_.Count != other.physical_.Count) return false;
      for (int ix=0; ix < physical_.Count; ix++)
        if(!physical_[ix].Equals(other.physical_[ix])) return false;
      if(simulated_.Count != other.simulated_.Count) return false;
      for (int ix=0; ix < simulated_.Count; ix++)
        if(!simulated_[ix].Equals(other.simulated_[ix])) return false;
      if (hasHotspotsEnabled != other.hasHotspotsEnabled || (hasHotspotsEnabled && !hotspotsEnabled_.Equals(other.hotspotsEnabled_))) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("physical", physical_, writer);
      PrintField("simulated", simulated_, writer);
      PrintField("hotspots_enabled", hasHotspotsEnabled, hotspotsEnabled_, writer);
    }
    
    public static input_settings_ui ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static input_settings_ui ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static input_settings_ui ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static input_settings_ui ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static input_settings_ui ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static input_settings_ui ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static input_settings_ui ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static input_settings_ui ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static input_settings_ui ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static input_settings_ui ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private input_settings_ui MakeReadOnly() {
      physical_.MakeReadOnly();
      simulated_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(input_settings_ui prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<input_settings_ui, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(input_settings_ui cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private input_settings_ui result;
      
      private input_settings_ui PrepareBuilder() {
        if (resultIsReadOnly) {
          input_settings_ui original = result;
          result = new input_settings_ui();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override input_settings_ui MessageBeingBuilt {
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
      
      public override input_settings_ui DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.input_settings_ui.DefaultInstance; }
      }
      
      public override input_settings_ui BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is input_settings_ui) {
          return MergeFrom((input_settings_ui) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(input_settings_ui other) {
        if (other == global::FrameWork.Data.Switcher.input_settings_ui.DefaultInstance) return this;
        PrepareBuilder();
        if (other.physical_.Count != 0) {
          result.physical_.Add(other.physical_);
        }
        if (other.simulated_.Count != 0) {
          result.simulated_.Add(other.simulated_);
        }
        if (other.HasHotspotsEnabled) {
          HotspotsEnabled = other.HotspotsEnabled;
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
            int field_ordinal = global::System.Array.BinarySearch(_inputSettingsUiFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _inputSettingsUiFieldTags[field_ordinal];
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
            case 10: {
              input.ReadMessageArray(tag, field_name, result.physical_, global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 18: {
              input.ReadMessageArray(tag, field_name, result.simulated_, global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 24: {
              result.hasHotspotsEnabled = input.ReadBool(ref result.hotspotsEnabled_);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type> PhysicalList {
        get { return PrepareBuilder().physical_; }
      }
      public int PhysicalCount {
        get { return result.PhysicalCount; }
      }
      public global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type GetPhysical(int index) {
        return result.GetPhysical(index);
      }
      public Builder SetPhysical(int index, global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.physical_[index] = value;
        return this;
      }
      public Builder SetPhysical(int index, global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.physical_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddPhysical(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.physical_.Add(value);
        return this;
      }
      public Builder AddPhysical(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.physical_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangePhysical(scg::IEnumerable<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type> values) {
        PrepareBuilder();
        result.physical_.Add(values);
        return this;
      }
      public Builder ClearPhysical() {
        PrepareBuilder();
        result.physical_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type> SimulatedList {
        get { return PrepareBuilder().simulated_; }
      }
      public int SimulatedCount {
        get { return result.SimulatedCount; }
      }
      public global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type GetSimulated(int index) {
        return result.GetSimulated(index);
      }
      public Builder SetSimulated(int index, global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.simulated_[index] = value;
        return this;
      }
      public Builder SetSimulated(int index, global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.simulated_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddSimulated(global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.simulated_.Add(value);
        return this;
      }
      public Builder AddSimulated(global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.simulated_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeSimulated(scg::IEnumerable<global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type> values) {
        PrepareBuilder();
        result.simulated_.Add(values);
        return this;
      }
      public Builder ClearSimulated() {
        PrepareBuilder();
        result.simulated_.Clear();
        return this;
      }
      
      public bool HasHotspotsEnabled {
        get { return result.hasHotspotsEnabled; }
      }
      public bool HotspotsEnabled {
        get { return result.HotspotsEnabled; }
        set { SetHotspotsEnabled(value); }
      }
      public Builder SetHotspotsEnabled(bool value) {
        PrepareBuilder();
        result.hasHotspotsEnabled = true;
        result.hotspotsEnabled_ = value;
        return this;
      }
      public Builder ClearHotspotsEnabled() {
        PrepareBuilder();
        result.hasHotspotsEnabled = false;
        result.hotspotsEnabled_ = false;
        return this;
      }
    }
    static input_settings_ui() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettingsUi.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class physical_input_type : pb::GeneratedMessageLite<physical_input_type, physical_input_type.Builder> {
        private physical_input_type() { }
        private static readonly physical_input_type defaultInstance = new physical_input_type().MakeReadOnly();
        private static readonly string[] _physicalInputTypeFieldNames = new string[] { "crop", "hot_spots", "hotspots_enabled", "object_tracking", "physical_input_index" };
        private static readonly uint[] _physicalInputTypeFieldTags = new uint[] { 10, 26, 16, 34, 40 };
        public static physical_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override physical_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override physical_input_type ThisMessage {
          get { return this; }
        }
        
        public const int CropFieldNumber = 1;
        private bool hasCrop;
        private global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type crop_;
        public bool HasCrop {
          get { return hasCrop; }
        }
        public global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type Crop {
          get { return crop_ ?? global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.DefaultInstance; }
        }
        
        public const int HotspotsEnabledFieldNumber = 2;
        private bool hasHotspotsEnabled;
        private bool hotspotsEnabled_ = false;
        public bool HasHotspotsEnabled {
          get { return hasHotspotsEnabled; }
        }
        public bool HotspotsEnabled {
          get { return hotspotsEnabled_; }
        }
        
        public const int HotSpotsFieldNumber = 3;
        private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type> hotSpots_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type>();
        public scg::IList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type> HotSpotsList {
          get { return hotSpots_; }
        }
        public int HotSpotsCount {
          get { return hotSpots_.Count; }
        }
        public global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type GetHotSpots(int index) {
          return hotSpots_[index];
        }
        
        public const int ObjectTrackingFieldNumber = 4;
        private bool hasObjectTracking;
        private global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type objectTracking_;
        public bool HasObjectTracking {
          get { return hasObjectTracking; }
        }
        public global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type ObjectTracking {
          get { return objectTracking_ ?? global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.DefaultInstance; }
        }
        
        public const int PhysicalInputIndexFieldNumber = 5;
        private bool hasPhysicalInputIndex;
        private int physicalInputIndex_ = -1;
        public bool HasPhysicalInputIndex {
          get { return hasPhysicalInputIndex; }
        }
        public int PhysicalInputIndex {
          get { return physicalInputIndex_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _physicalInputTypeFieldNames;
          if (hasCrop) {
            output.WriteMessage(1, field_names[0], Crop);
          }
          if (hasHotspotsEnabled) {
            output.WriteBool(2, field_names[2], HotspotsEnabled);
          }
          if (hotSpots_.Count > 0) {
            output.WriteMessageArray(3, field_names[1], hotSpots_);
          }
          if (hasObjectTracking) {
            output.WriteMessage(4, field_names[3], ObjectTracking);
          }
          if (hasPhysicalInputIndex) {
            output.WriteInt32(5, field_names[4], PhysicalInputIndex);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasCrop) {
              size += pb::CodedOutputStream.ComputeMessageSize(1, Crop);
            }
            if (hasHotspotsEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(2, HotspotsEnabled);
            }
            foreach (global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type element in HotSpotsList) {
              size += pb::CodedOutputStream.ComputeMessageSize(3, element);
            }
            if (hasObjectTracking) {
              size += pb::CodedOutputStream.ComputeMessageSize(4, ObjectTracking);
            }
            if (hasPhysicalInputIndex) {
              size += pb::CodedOutputStream.ComputeInt32Size(5, PhysicalInputIndex);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasCrop) hash ^= crop_.GetHashCode();
          if (hasHotspotsEnabled) hash ^= hotspotsEnabled_.GetHashCode();
          foreach(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type i in hotSpots_)
            hash ^= i.GetHashCode();
          if (hasObjectTracking) hash ^= objectTracking_.GetHashCode();
          if (hasPhysicalInputIndex) hash ^= physicalInputIndex_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          physical_input_type other = obj as physical_input_type;
          if (other == null) return false;
          if (hasCrop != other.hasCrop || (hasCrop && !crop_.Equals(other.crop_))) return false;
          if (hasHotspotsEnabled != other.hasHotspotsEnabled || (hasHotspotsEnabled && !hotspotsEnabled_.Equals(other.hotspotsEnabled_))) return false;
          if(hotSpots_.Count != other.hotSpots_.Count) return false;
          for (int ix=0; ix < hotSpots_.Count; ix++)
            if(!hotSpots_[ix].Equals(other.hotSpots_[ix])) return false;
          if (hasObjectTracking != other.hasObjectTracking || (hasObjectTracking && !objectTracking_.Equals(other.objectTracking_))) return false;
          if (hasPhysicalInputIndex != other.hasPhysicalInputIndex || (hasPhysicalInputIndex && !physicalInputIndex_.Equals(other.physicalInputIndex_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("crop", hasCrop, crop_, writer);
          PrintField("hotspots_enabled", hasHotspotsEnabled, hotspotsEnabled_, writer);
          PrintField("hot_spots", hotSpots_, writer);
          PrintField("object_tracking", hasObjectTracking, objectTracking_, writer);
          PrintField("physical_input_index", hasPhysicalInputIndex, physicalInputIndex_, writer);
        }
        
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
        private physical_input_type MakeReadOnly() {
          hotSpots_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(physical_input_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<physical_input_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(physical_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private physical_input_type result;
          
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
          
          protected override physical_input_type MessageBeingBuilt {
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
          
          public override physical_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.DefaultInstance; }
          }
          
          public override physical_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is physical_input_type) {
              return MergeFrom((physical_input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(physical_input_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasCrop) {
              MergeCrop(other.Crop);
            }
            if (other.HasHotspotsEnabled) {
              HotspotsEnabled = other.HotspotsEnabled;
            }
            if (other.hotSpots_.Count != 0) {
              result.hotSpots_.Add(other.hotSpots_);
            }
            if (other.HasObjectTracking) {
              MergeObjectTracking(other.ObjectTracking);
            }
            if (other.HasPhysicalInputIndex) {
              PhysicalInputIndex = other.PhysicalInputIndex;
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
                int field_ordinal = global::System.Array.BinarySearch(_physicalInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _physicalInputTypeFieldTags[field_ordinal];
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
                case 10: {
                  global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.CreateBuilder();
                  if (result.hasCrop) {
                    subBuilder.MergeFrom(Crop);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Crop = subBuilder.BuildPartial();
                  break;
                }
                case 16: {
                  result.hasHotspotsEnabled = input.ReadBool(ref result.hotspotsEnabled_);
                  break;
                }
                case 26: {
                  input.ReadMessageArray(tag, field_name, result.hotSpots_, global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type.DefaultInstance, extensionRegistry);
                  break;
                }
                case 34: {
                  global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.CreateBuilder();
                  if (result.hasObjectTracking) {
                    subBuilder.MergeFrom(ObjectTracking);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  ObjectTracking = subBuilder.BuildPartial();
                  break;
                }
                case 40: {
                  result.hasPhysicalInputIndex = input.ReadInt32(ref result.physicalInputIndex_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasCrop {
            get { return result.hasCrop; }
          }
          public global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type Crop {
            get { return result.Crop; }
            set { SetCrop(value); }
          }
          public Builder SetCrop(global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCrop = true;
            result.crop_ = value;
            return this;
          }
          public Builder SetCrop(global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasCrop = true;
            result.crop_ = builderForValue.Build();
            return this;
          }
          public Builder MergeCrop(global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasCrop &&
                result.crop_ != global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.DefaultInstance) {
                result.crop_ = global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.CreateBuilder(result.crop_).MergeFrom(value).BuildPartial();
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
          
          public bool HasHotspotsEnabled {
            get { return result.hasHotspotsEnabled; }
          }
          public bool HotspotsEnabled {
            get { return result.HotspotsEnabled; }
            set { SetHotspotsEnabled(value); }
          }
          public Builder SetHotspotsEnabled(bool value) {
            PrepareBuilder();
            result.hasHotspotsEnabled = true;
            result.hotspotsEnabled_ = value;
            return this;
          }
          public Builder ClearHotspotsEnabled() {
            PrepareBuilder();
            result.hasHotspotsEnabled = false;
            result.hotspotsEnabled_ = false;
            return this;
          }
          
          public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type> HotSpotsList {
            get { return PrepareBuilder().hotSpots_; }
          }
          public int HotSpotsCount {
            get { return result.HotSpotsCount; }
          }
          public global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type GetHotSpots(int index) {
            return result.GetHotSpots(index);
          }
          public Builder SetHotSpots(int index, global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hotSpots_[index] = value;
            return this;
          }
          public Builder SetHotSpots(int index, global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hotSpots_[index] = builderForValue.Build();
            return this;
          }
          public Builder AddHotSpots(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hotSpots_.Add(value);
            return this;
          }
          public Builder AddHotSpots(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hotSpots_.Add(builderForValue.Build());
            return this;
          }
          public Builder AddRangeHotSpots(scg::IEnumerable<global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type> values) {
            PrepareBuilder();
            result.hotSpots_.Add(values);
            return this;
          }
          public Builder ClearHotSpots() {
            PrepareBuilder();
            result.hotSpots_.Clear();
            return this;
          }
          
          public bool HasObjectTracking {
            get { return result.hasObjectTracking; }
          }
          public global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type ObjectTracking {
            get { return result.ObjectTracking; }
            set { SetObjectTracking(value); }
          }
          public Builder SetObjectTracking(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasObjectTracking = true;
            result.objectTracking_ = value;
            return this;
          }
          public Builder SetObjectTracking(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasObjectTracking = true;
            result.objectTracking_ = builderForValue.Build();
            return this;
          }
          public Builder MergeObjectTracking(global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasObjectTracking &&
                result.objectTracking_ != global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.DefaultInstance) {
                result.objectTracking_ = global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.CreateBuilder(result.objectTracking_).MergeFrom(value).BuildPartial();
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
          
          public bool HasPhysicalInputIndex {
            get { return result.hasPhysicalInputIndex; }
          }
          public int PhysicalInputIndex {
            get { return result.PhysicalInputIndex; }
            set { SetPhysicalInputIndex(value); }
          }
          public Builder SetPhysicalInputIndex(int value) {
            PrepareBuilder();
            result.hasPhysicalInputIndex = true;
            result.physicalInputIndex_ = value;
            return this;
          }
          public Builder ClearPhysicalInputIndex() {
            PrepareBuilder();
            result.hasPhysicalInputIndex = false;
            result.physicalInputIndex_ = -1;
            return this;
          }
        }
        static physical_input_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettingsUi.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class hot_spot_type : pb::GeneratedMessageLite<hot_spot_type, hot_spot_type.Builder> {
            private hot_spot_type() { }
            private static readonly hot_spot_type defaultInstance = new hot_spot_type().MakeReadOnly();
            private static readonly string[] _hotSpotTypeFieldNames = new string[] {  };
            private static readonly uint[] _hotSpotTypeFieldTags = new uint[] {  };
            public static hot_spot_type DefaultInstance {
              get { return defaultInstance; }
            }
            
            public override hot_spot_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }
            
            protected override hot_spot_type ThisMessage {
              get { return this; }
            }
            
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _hotSpotTypeFieldNames;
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
              hot_spot_type other = obj as hot_spot_type;
              if (other == null) return false;
              return true;
            }
            
            public override void PrintTo(global::System.IO.TextWriter writer) {
            }
            
            public static hot_spot_type ParseFrom(pb::ByteString data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static hot_spot_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static hot_spot_type ParseFrom(byte[] data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static hot_spot_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static hot_spot_type ParseFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static hot_spot_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            public static hot_spot_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
            }
            public static hot_spot_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
            }
            public static hot_spot_type ParseFrom(pb::ICodedInputStream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static hot_spot_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            private hot_spot_type MakeReadOnly() {
              return this;
            }
            
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(hot_spot_type prototype) {
              return new Builder(prototype);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<hot_spot_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(hot_spot_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              private bool resultIsReadOnly;
              private hot_spot_type result;
              
              private hot_spot_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  hot_spot_type original = result;
                  result = new hot_spot_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              protected override hot_spot_type MessageBeingBuilt {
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
              
              public override hot_spot_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type.DefaultInstance; }
              }
              
              public override hot_spot_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is hot_spot_type) {
                  return MergeFrom((hot_spot_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              public override Builder MergeFrom(hot_spot_type other) {
                if (other == global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.hot_spot_type.DefaultInstance) return this;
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
                    int field_ordinal = global::System.Array.BinarySearch(_hotSpotTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _hotSpotTypeFieldTags[field_ordinal];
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
            static hot_spot_type() {
              object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettingsUi.Descriptor, null);
            }
          }
          
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class object_tracking_type : pb::GeneratedMessageLite<object_tracking_type, object_tracking_type.Builder> {
            private object_tracking_type() { }
            private static readonly object_tracking_type defaultInstance = new object_tracking_type().MakeReadOnly();
            private static readonly string[] _objectTrackingTypeFieldNames = new string[] { "limit" };
            private static readonly uint[] _objectTrackingTypeFieldTags = new uint[] { 10 };
            public static object_tracking_type DefaultInstance {
              get { return defaultInstance; }
            }
            
            public override object_tracking_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }
            
            protected override object_tracking_type ThisMessage {
              get { return this; }
            }
            
            public const int LimitFieldNumber = 1;
            private bool hasLimit;
            private global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type limit_;
            public bool HasLimit {
              get { return hasLimit; }
            }
            public global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type Limit {
              get { return limit_ ?? global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.DefaultInstance; }
            }
            
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _objectTrackingTypeFieldNames;
              if (hasLimit) {
                output.WriteMessage(1, field_names[0], Limit);
              }
            }
            
            private int memoizedSerializedSize = -1;
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasLimit) {
                  size += pb::CodedOutputStream.ComputeMessageSize(1, Limit);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasLimit) hash ^= limit_.GetHashCode();
              return hash;
            }
            
            public override bool Equals(object obj) {
              object_tracking_type other = obj as object_tracking_type;
              if (other == null) return false;
              if (hasLimit != other.hasLimit || (hasLimit && !limit_.Equals(other.limit_))) return false;
              return true;
            }
            
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("limit", hasLimit, limit_, writer);
            }
            
            public static object_tracking_type ParseFrom(pb::ByteString data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static object_tracking_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static object_tracking_type ParseFrom(byte[] data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static object_tracking_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static object_tracking_type ParseFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static object_tracking_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            public static object_tracking_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
            }
            public static object_tracking_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
            }
            public static object_tracking_type ParseFrom(pb::ICodedInputStream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static object_tracking_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            private object_tracking_type MakeReadOnly() {
              return this;
            }
            
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(object_tracking_type prototype) {
              return new Builder(prototype);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<object_tracking_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(object_tracking_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              private bool resultIsReadOnly;
              private object_tracking_type result;
              
              private object_tracking_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  object_tracking_type original = result;
                  result = new object_tracking_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              protected override object_tracking_type MessageBeingBuilt {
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
              
              public override object_tracking_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.DefaultInstance; }
              }
              
              public override object_tracking_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is object_tracking_type) {
                  return MergeFrom((object_tracking_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              public override Builder MergeFrom(object_tracking_type other) {
                if (other == global::FrameWork.Data.Switcher.input_settings_ui.Types.physical_input_type.Types.object_tracking_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasLimit) {
                  MergeLimit(other.Limit);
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
                    int field_ordinal = global::System.Array.BinarySearch(_objectTrackingTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _objectTrackingTypeFieldTags[field_ordinal];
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
                    case 10: {
                      global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.CreateBuilder();
                      if (result.hasLimit) {
                        subBuilder.MergeFrom(Limit);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      Limit = subBuilder.BuildPartial();
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              public bool HasLimit {
                get { return result.hasLimit; }
              }
              public global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type Limit {
                get { return result.Limit; }
                set { SetLimit(value); }
              }
              public Builder SetLimit(global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasLimit = true;
                result.limit_ = value;
                return this;
              }
              public Builder SetLimit(global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasLimit = true;
                result.limit_ = builderForValue.Build();
                return this;
              }
              public Builder MergeLimit(global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasLimit &&
                    result.limit_ != global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.DefaultInstance) {
                    result.limit_ = global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.CreateBuilder(result.limit_).MergeFrom(value).BuildPartial();
                } else {
                  result.limit_ = value;
                }
                result.hasLimit = true;
                return this;
              }
              public Builder ClearLimit() {
                PrepareBuilder();
                result.hasLimit = false;
                result.limit_ = null;
                return this;
              }
            }
            static object_tracking_type() {
              object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettingsUi.Descriptor, null);
            }
          }
          
        }
        #endregion
        
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class simulated_input_type : pb::GeneratedMessageLite<simulated_input_type, simulated_input_type.Builder> {
        private simulated_input_type() { }
        private static readonly simulated_input_type defaultInstance = new simulated_input_type().MakeReadOnly();
        private static readonly string[] _simulatedInputTypeFieldNames = new string[] { "crop" };
        private static readonly uint[] _simulatedInputTypeFieldTags = new uint[] { 10 };
        public static simulated_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override simulated_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override simulated_input_type ThisMessage {
          get { return this; }
        }
        
        public const int CropFieldNumber = 1;
        private bool hasCrop;
        private global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type crop_;
        public bool HasCrop {
          get { return hasCrop; }
        }
        public global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type Crop {
          get { return crop_ ?? global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.DefaultInstance; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _simulatedInputTypeFieldNames;
          if (hasCrop) {
            output.WriteMessage(1, field_names[0], Crop);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasCrop) {
              size += pb::CodedOutputStream.ComputeMessageSize(1, Crop);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasCrop) hash ^= crop_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          simulated_input_type other = obj as simulated_input_type;
          if (other == null) return false;
          if (hasCrop != other.hasCrop || (hasCrop && !crop_.Equals(other.crop_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("crop", hasCrop, crop_, writer);
        }
        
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
        private simulated_input_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(simulated_input_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<simulated_input_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(simulated_input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private simulated_input_type result;
          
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
          
          protected override simulated_input_type MessageBeingBuilt {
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
          
          public override simulated_input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type.DefaultInstance; }
          }
          
          public override simulated_input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is simulated_input_type) {
              return MergeFrom((simulated_input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(simulated_input_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings_ui.Types.simulated_input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasCrop) {
              MergeCrop(other.Crop);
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
                int field_ordinal = global::System.Array.BinarySearch(_simulatedInputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _simulatedInputTypeFieldTags[field_ordinal];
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
                case 10: {
                  global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.CreateBuilder();
                  if (result.hasCrop) {
                    subBuilder.MergeFrom(Crop);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Crop = subBuilder.BuildPartial();
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasCrop {
            get { return result.hasCrop; }
          }
          public global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type Crop {
            get { return result.Crop; }
            set { SetCrop(value); }
          }
          public Builder SetCrop(global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCrop = true;
            result.crop_ = value;
            return this;
          }
          public Builder SetCrop(global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasCrop = true;
            result.crop_ = builderForValue.Build();
            return this;
          }
          public Builder MergeCrop(global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasCrop &&
                result.crop_ != global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.DefaultInstance) {
                result.crop_ = global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.CreateBuilder(result.crop_).MergeFrom(value).BuildPartial();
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
        }
        static simulated_input_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettingsUi.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class cropping_type : pb::GeneratedMessageLite<cropping_type, cropping_type.Builder> {
        private cropping_type() { }
        private static readonly cropping_type defaultInstance = new cropping_type().MakeReadOnly();
        private static readonly string[] _croppingTypeFieldNames = new string[] { "enabled" };
        private static readonly uint[] _croppingTypeFieldTags = new uint[] { 8 };
        public static cropping_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override cropping_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override cropping_type ThisMessage {
          get { return this; }
        }
        
        public const int EnabledFieldNumber = 1;
        private bool hasEnabled;
        private bool enabled_ = false;
        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _croppingTypeFieldNames;
          if (hasEnabled) {
            output.WriteBool(1, field_names[0], Enabled);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(1, Enabled);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          cropping_type other = obj as cropping_type;
          if (other == null) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("enabled", hasEnabled, enabled_, writer);
        }
        
        public static cropping_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static cropping_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static cropping_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static cropping_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static cropping_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static cropping_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static cropping_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static cropping_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static cropping_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static cropping_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private cropping_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(cropping_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<cropping_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(cropping_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private cropping_type result;
          
          private cropping_type PrepareBuilder() {
            if (resultIsReadOnly) {
              cropping_type original = result;
              result = new cropping_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override cropping_type MessageBeingBuilt {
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
          
          public override cropping_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.DefaultInstance; }
          }
          
          public override cropping_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is cropping_type) {
              return MergeFrom((cropping_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(cropping_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasEnabled) {
              Enabled = other.Enabled;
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
                int field_ordinal = global::System.Array.BinarySearch(_croppingTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _croppingTypeFieldTags[field_ordinal];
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
                case 8: {
                  result.hasEnabled = input.ReadBool(ref result.enabled_);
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
            result.enabled_ = false;
            return this;
          }
        }
        static cropping_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettingsUi.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class limit_type : pb::GeneratedMessageLite<limit_type, limit_type.Builder> {
        private limit_type() { }
        private static readonly limit_type defaultInstance = new limit_type().MakeReadOnly();
        private static readonly string[] _limitTypeFieldNames = new string[] { "bottom", "enabled", "left", "right", "top" };
        private static readonly uint[] _limitTypeFieldTags = new uint[] { 45, 8, 21, 29, 37 };
        public static limit_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override limit_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override limit_type ThisMessage {
          get { return this; }
        }
        
        public const int EnabledFieldNumber = 1;
        private bool hasEnabled;
        private bool enabled_ = false;
        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }
        
        public const int LeftFieldNumber = 2;
        private bool hasLeft;
        private float left_ = 0F;
        public bool HasLeft {
          get { return hasLeft; }
        }
        public float Left {
          get { return left_; }
        }
        
        public const int RightFieldNumber = 3;
        private bool hasRight;
        private float right_ = 0F;
        public bool HasRight {
          get { return hasRight; }
        }
        public float Right {
          get { return right_; }
        }
        
        public const int TopFieldNumber = 4;
        private bool hasTop;
        private float top_ = 0F;
        public bool HasTop {
          get { return hasTop; }
        }
        public float Top {
          get { return top_; }
        }
        
        public const int BottomFieldNumber = 5;
        private bool hasBottom;
        private float bottom_ = 0F;
        public bool HasBottom {
          get { return hasBottom; }
        }
        public float Bottom {
          get { return bottom_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _limitTypeFieldNames;
          if (hasEnabled) {
            output.WriteBool(1, field_names[1], Enabled);
          }
          if (hasLeft) {
            output.WriteFloat(2, field_names[2], Left);
          }
          if (hasRight) {
            output.WriteFloat(3, field_names[3], Right);
          }
          if (hasTop) {
            output.WriteFloat(4, field_names[4], Top);
          }
          if (hasBottom) {
            output.WriteFloat(5, field_names[0], Bottom);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(1, Enabled);
            }
            if (hasLeft) {
              size += pb::CodedOutputStream.ComputeFloatSize(2, Left);
            }
            if (hasRight) {
              size += pb::CodedOutputStream.ComputeFloatSize(3, Right);
            }
            if (hasTop) {
              size += pb::CodedOutputStream.ComputeFloatSize(4, Top);
            }
            if (hasBottom) {
              size += pb::CodedOutputStream.ComputeFloatSize(5, Bottom);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          if (hasLeft) hash ^= left_.GetHashCode();
          if (hasRight) hash ^= right_.GetHashCode();
          if (hasTop) hash ^= top_.GetHashCode();
          if (hasBottom) hash ^= bottom_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          limit_type other = obj as limit_type;
          if (other == null) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          if (hasLeft != other.hasLeft || (hasLeft && !left_.Equals(other.left_))) return false;
          if (hasRight != other.hasRight || (hasRight && !right_.Equals(other.right_))) return false;
          if (hasTop != other.hasTop || (hasTop && !top_.Equals(other.top_))) return false;
          if (hasBottom != other.hasBottom || (hasBottom && !bottom_.Equals(other.bottom_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("enabled", hasEnabled, enabled_, writer);
          PrintField("left", hasLeft, left_, writer);
          PrintField("right", hasRight, right_, writer);
          PrintField("top", hasTop, top_, writer);
          PrintField("bottom", hasBottom, bottom_, writer);
        }
        
        public static limit_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static limit_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static limit_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static limit_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static limit_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static limit_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static limit_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static limit_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static limit_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static limit_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private limit_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(limit_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<limit_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(limit_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private limit_type result;
          
          private limit_type PrepareBuilder() {
            if (resultIsReadOnly) {
              limit_type original = result;
              result = new limit_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override limit_type MessageBeingBuilt {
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
          
          public override limit_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.DefaultInstance; }
          }
          
          public override limit_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is limit_type) {
              return MergeFrom((limit_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(limit_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings_ui.Types.limit_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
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
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_limitTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _limitTypeFieldTags[field_ordinal];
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
                case 8: {
                  result.hasEnabled = input.ReadBool(ref result.enabled_);
                  break;
                }
                case 21: {
                  result.hasLeft = input.ReadFloat(ref result.left_);
                  break;
                }
                case 29: {
                  result.hasRight = input.ReadFloat(ref result.right_);
                  break;
                }
                case 37: {
                  result.hasTop = input.ReadFloat(ref result.top_);
                  break;
                }
                case 45: {
                  result.hasBottom = input.ReadFloat(ref result.bottom_);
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
            result.enabled_ = false;
            return this;
          }
          
          public bool HasLeft {
            get { return result.hasLeft; }
          }
          public float Left {
            get { return result.Left; }
            set { SetLeft(value); }
          }
          public Builder SetLeft(float value) {
            PrepareBuilder();
            result.hasLeft = true;
            result.left_ = value;
            return this;
          }
          public Builder ClearLeft() {
            PrepareBuilder();
            result.hasLeft = false;
            result.left_ = 0F;
            return this;
          }
          
          public bool HasRight {
            get { return result.hasRight; }
          }
          public float Right {
            get { return result.Right; }
            set { SetRight(value); }
          }
          public Builder SetRight(float value) {
            PrepareBuilder();
            result.hasRight = true;
            result.right_ = value;
            return this;
          }
          public Builder ClearRight() {
            PrepareBuilder();
            result.hasRight = false;
            result.right_ = 0F;
            return this;
          }
          
          public bool HasTop {
            get { return result.hasTop; }
          }
          public float Top {
            get { return result.Top; }
            set { SetTop(value); }
          }
          public Builder SetTop(float value) {
            PrepareBuilder();
            result.hasTop = true;
            result.top_ = value;
            return this;
          }
          public Builder ClearTop() {
            PrepareBuilder();
            result.hasTop = false;
            result.top_ = 0F;
            return this;
          }
          
          public bool HasBottom {
            get { return result.hasBottom; }
          }
          public float Bottom {
            get { return result.Bottom; }
            set { SetBottom(value); }
          }
          public Builder SetBottom(float value) {
            PrepareBuilder();
            result.hasBottom = true;
            result.bottom_ = value;
            return this;
          }
          public Builder ClearBottom() {
            PrepareBuilder();
            result.hasBottom = false;
            result.bottom_ = 0F;
            return this;
          }
        }
        static limit_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettingsUi.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
