#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {
  public sealed partial class input_settings : pb::GeneratedMessageLite<input_settings, input_settings.Builder> {
    private static readonly input_settings defaultInstance = new input_settings().MakeReadOnly();

    private static readonly string[] _inputSettingsFieldNames = new string[] { "physical", "simulated", "sync_settings" };

    private static readonly uint[] _inputSettingsFieldTags = new uint[] { 802, 882, 962 };

    private input_settings() { }

    public static input_settings DefaultInstance {
      get { return defaultInstance; }
    }

    public override input_settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override input_settings ThisMessage {
      get { return this; }
    }

    public const int PhysicalFieldNumber = 100;

    private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type> physical_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type>();

    public scg::IList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type> PhysicalList {
      get { return pbc::Lists.AsReadOnly(physical_); }
    }

    public int PhysicalCount {
      get { return physical_.Count; }
    }

    public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type GetPhysical(int index) {
      return physical_[index];
    }

    public const int SimulatedFieldNumber = 110;

    private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type> simulated_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type>();

    public scg::IList<global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type> SimulatedList {
      get { return pbc::Lists.AsReadOnly(simulated_); }
    }

    public int SimulatedCount {
      get { return simulated_.Count; }
    }

    public global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type GetSimulated(int index) {
      return simulated_[index];
    }

    public const int SyncSettingsFieldNumber = 120;

    private bool hasSyncSettings;

    private global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type syncSettings_;

    public bool HasSyncSettings {
      get { return hasSyncSettings; }
    }

    public global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type SyncSettings {
      get { return syncSettings_ ?? global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.DefaultInstance; }
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _inputSettingsFieldNames;
      if (physical_.Count > 0) {
        output.WriteMessageArray(100, field_names[0], physical_);
      }
      if (simulated_.Count > 0) {
        output.WriteMessageArray(110, field_names[1], simulated_);
      }
      if (hasSyncSettings) {
        output.WriteMessage(120, field_names[2], SyncSettings);
      }
    }

    private int memoizedSerializedSize = -1;

    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type element in PhysicalList) {
          size += pb::CodedOutputStream.ComputeMessageSize(100, element);
        }
        foreach (global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type element in SimulatedList) {
          size += pb::CodedOutputStream.ComputeMessageSize(110, element);
        }
        if (hasSyncSettings) {
          size += pb::CodedOutputStream.ComputeMessageSize(120, SyncSettings);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type i in physical_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type i in simulated_)
        hash ^= i.GetHashCode();
      if (hasSyncSettings) hash ^= syncSettings_.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      input_settings other = obj as input_settings;
      if (other == null) return false;
      if(physical_.Count != other.physical_.Count) return false;
      for (int ix=0; ix < physical_.Count; ix++)
        if (!physical_[ix].Equals(other.physical_[ix])) return false;
      if(simulated_.Count != other.simulated_.Count) return false;
      for (int ix=0; ix < simulated_.Count; ix++)
        if (!simulated_[ix].Equals(other.simulated_[ix])) return false;
      if (hasSyncSettings != other.hasSyncSettings || (hasSyncSettings && !syncSettings_.Equals(other.syncSettings_))) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("physical", physical_, writer);
      PrintField("simulated", simulated_, writer);
      PrintField("sync_settings", hasSyncSettings, syncSettings_, writer);
    }

    public static input_settings ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static input_settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static input_settings ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static input_settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static input_settings ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static input_settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    public static input_settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }

    public static input_settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }

    public static input_settings ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static input_settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    private input_settings MakeReadOnly() {
      physical_.MakeReadOnly();
      simulated_.MakeReadOnly();
      return this;
    }

    public static Builder CreateBuilder() { return new Builder(); }

    public override Builder ToBuilder() { return CreateBuilder(this); }

    public override Builder CreateBuilderForType() { return new Builder(); }

    public static Builder CreateBuilder(input_settings prototype) {
      return new Builder(prototype);
    }

    static input_settings() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
    }

    public sealed partial class Builder : pb::GeneratedBuilderLite<input_settings, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }

      private bool resultIsReadOnly;

      private input_settings result;

      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }

      internal Builder(input_settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      private input_settings PrepareBuilder() {
        if (resultIsReadOnly) {
          input_settings original = result;
          result = new input_settings();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }

      protected override input_settings MessageBeingBuilt {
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

      public override input_settings DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.input_settings.DefaultInstance; }
      }

      public override input_settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }

      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is input_settings) {
          return MergeFrom((input_settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      public override Builder MergeFrom(input_settings other) {
        if (other == global::FrameWork.Data.Switcher.input_settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.physical_.Count != 0) {
          result.physical_.Add(other.physical_);
        }
        if (other.simulated_.Count != 0) {
          result.simulated_.Add(other.simulated_);
        }
        if (other.HasSyncSettings) {
          MergeSyncSettings(other.SyncSettings);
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
            int field_ordinal = global::System.Array.BinarySearch(_inputSettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _inputSettingsFieldTags[field_ordinal];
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
            case 802: {
              input.ReadMessageArray(tag, field_name, result.physical_, global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 882: {
              input.ReadMessageArray(tag, field_name, result.simulated_, global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 962: {
              global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.CreateBuilder();
              if (result.hasSyncSettings) {
                subBuilder.MergeFrom(SyncSettings);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              SyncSettings = subBuilder.BuildPartial();
              break;
            }
          }
        }
        
        return this;
      }

      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type> PhysicalList {
        get { return PrepareBuilder().physical_; }
      }

      public int PhysicalCount {
        get { return result.PhysicalCount; }
      }

      public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type GetPhysical(int index) {
        return result.GetPhysical(index);
      }

      public Builder SetPhysical(int index, global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.physical_[index] = value;
        return this;
      }

      public Builder SetPhysical(int index, global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.physical_[index] = builderForValue.Build();
        return this;
      }

      public Builder AddPhysical(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.physical_.Add(value);
        return this;
      }

      public Builder AddPhysical(global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.physical_.Add(builderForValue.Build());
        return this;
      }

      public Builder AddRangePhysical(scg::IEnumerable<global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type> values) {
        PrepareBuilder();
        result.physical_.Add(values);
        return this;
      }

      public Builder ClearPhysical() {
        PrepareBuilder();
        result.physical_.Clear();
        return this;
      }

      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type> SimulatedList {
        get { return PrepareBuilder().simulated_; }
      }

      public int SimulatedCount {
        get { return result.SimulatedCount; }
      }

      public global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type GetSimulated(int index) {
        return result.GetSimulated(index);
      }

      public Builder SetSimulated(int index, global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.simulated_[index] = value;
        return this;
      }

      public Builder SetSimulated(int index, global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.simulated_[index] = builderForValue.Build();
        return this;
      }

      public Builder AddSimulated(global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.simulated_.Add(value);
        return this;
      }

      public Builder AddSimulated(global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.simulated_.Add(builderForValue.Build());
        return this;
      }

      public Builder AddRangeSimulated(scg::IEnumerable<global::FrameWork.Data.Switcher.input_settings.Types.simulated_input_type> values) {
        PrepareBuilder();
        result.simulated_.Add(values);
        return this;
      }

      public Builder ClearSimulated() {
        PrepareBuilder();
        result.simulated_.Clear();
        return this;
      }

      public bool HasSyncSettings {
        get { return result.hasSyncSettings; }
      }

      public global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type SyncSettings {
        get { return result.SyncSettings; }
        set { SetSyncSettings(value); }
      }

      public Builder SetSyncSettings(global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasSyncSettings = true;
        result.syncSettings_ = value;
        return this;
      }

      public Builder SetSyncSettings(global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasSyncSettings = true;
        result.syncSettings_ = builderForValue.Build();
        return this;
      }

      public Builder MergeSyncSettings(global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasSyncSettings &&
            result.syncSettings_ != global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.DefaultInstance) {
            result.syncSettings_ = global::FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.CreateBuilder(result.syncSettings_).MergeFrom(value).BuildPartial();
        } else {
          result.syncSettings_ = value;
        }
        result.hasSyncSettings = true;
        return this;
      }

      public Builder ClearSyncSettings() {
        PrepareBuilder();
        result.hasSyncSettings = false;
        result.syncSettings_ = null;
        return this;
      }

    }
    public static partial class Types {
      public sealed partial class limit_type : pb::GeneratedMessageLite<limit_type, limit_type.Builder> {
        private static readonly limit_type defaultInstance = new limit_type().MakeReadOnly();

        private static readonly string[] _limitTypeFieldNames = new string[] { "bottom", "left", "right", "top" };

        private static readonly uint[] _limitTypeFieldTags = new uint[] { 829, 805, 813, 821 };

        private limit_type() { }

        public static limit_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override limit_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override limit_type ThisMessage {
          get { return this; }
        }

        public const int LeftFieldNumber = 100;

        private bool hasLeft;

        private float left_;

        public bool HasLeft {
          get { return hasLeft; }
        }

        public float Left {
          get { return left_; }
        }

        public const int RightFieldNumber = 101;

        private bool hasRight;

        private float right_;

        public bool HasRight {
          get { return hasRight; }
        }

        public float Right {
          get { return right_; }
        }

        public const int TopFieldNumber = 102;

        private bool hasTop;

        private float top_;

        public bool HasTop {
          get { return hasTop; }
        }

        public float Top {
          get { return top_; }
        }

        public const int BottomFieldNumber = 103;

        private bool hasBottom;

        private float bottom_;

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
          if (hasLeft) {
            output.WriteFloat(100, field_names[1], Left);
          }
          if (hasRight) {
            output.WriteFloat(101, field_names[2], Right);
          }
          if (hasTop) {
            output.WriteFloat(102, field_names[3], Top);
          }
          if (hasBottom) {
            output.WriteFloat(103, field_names[0], Bottom);
          }
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasLeft) {
              size += pb::CodedOutputStream.ComputeFloatSize(100, Left);
            }
            if (hasRight) {
              size += pb::CodedOutputStream.ComputeFloatSize(101, Right);
            }
            if (hasTop) {
              size += pb::CodedOutputStream.ComputeFloatSize(102, Top);
            }
            if (hasBottom) {
              size += pb::CodedOutputStream.ComputeFloatSize(103, Bottom);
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
          limit_type other = obj as limit_type;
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

        public static limit_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static limit_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static limit_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static limit_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static limit_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static limit_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static limit_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static limit_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static limit_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static limit_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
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

        static limit_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<limit_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private limit_type result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

        }
      }
      public sealed partial class cropping_type : pb::GeneratedMessageLite<cropping_type, cropping_type.Builder> {
      }
      public sealed partial class color_type : pb::GeneratedMessageLite<color_type, color_type.Builder> {
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasRed) {
              size += pb::CodedOutputStream.ComputeFloatSize(100, Red);
            }
            if (hasGreen) {
              size += pb::CodedOutputStream.ComputeFloatSize(101, Green);
            }
            if (hasBlue) {
              size += pb::CodedOutputStream.ComputeFloatSize(102, Blue);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasRed) hash ^= red_.GetHashCode();
          if (hasGreen) hash ^= green_.GetHashCode();
          if (hasBlue) hash ^= blue_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          color_type other = obj as color_type;
          if (other == null) return false;
          if (hasRed != other.hasRed || (hasRed && !red_.Equals(other.red_))) return false;
          if (hasGreen != other.hasGreen || (hasGreen && !green_.Equals(other.green_))) return false;
          if (hasBlue != other.hasBlue || (hasBlue && !blue_.Equals(other.blue_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("red", hasRed, red_, writer);
          PrintField("green", hasGreen, green_, writer);
          PrintField("blue", hasBlue, blue_, writer);
        }

        public static color_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static color_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static color_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static color_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static color_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static color_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static color_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static color_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static color_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static color_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private color_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(color_type prototype) {
          return new Builder(prototype);
        }

        static color_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<color_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private color_type result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(color_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private color_type PrepareBuilder() {
            if (resultIsReadOnly) {
              color_type original = result;
              result = new color_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override color_type MessageBeingBuilt {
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

          public override color_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance; }
          }

          public override color_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is color_type) {
              return MergeFrom((color_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(color_type other) {
            if (other == global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasRed) {
              Red = other.Red;
            }
            if (other.HasGreen) {
              Green = other.Green;
            }
            if (other.HasBlue) {
              Blue = other.Blue;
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
                int field_ordinal = global::System.Array.BinarySearch(_colorTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _colorTypeFieldTags[field_ordinal];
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
                case 805: {
                  result.hasRed = input.ReadFloat(ref result.red_);
                  break;
                }
                case 813: {
                  result.hasGreen = input.ReadFloat(ref result.green_);
                  break;
                }
                case 821: {
                  result.hasBlue = input.ReadFloat(ref result.blue_);
                  break;
                }
              }
            }
            
            return this;
          }

          public bool HasRed {
            get { return result.hasRed; }
          }

          public float Red {
            get { return result.Red; }
            set { SetRed(value); }
          }

          public Builder SetRed(float value) {
            PrepareBuilder();
            result.hasRed = true;
            result.red_ = value;
            return this;
          }

          public Builder ClearRed() {
            PrepareBuilder();
            result.hasRed = false;
            result.red_ = 0F;
            return this;
          }

          public bool HasGreen {
            get { return result.hasGreen; }
          }

          public float Green {
            get { return result.Green; }
            set { SetGreen(value); }
          }

          public Builder SetGreen(float value) {
            PrepareBuilder();
            result.hasGreen = true;
            result.green_ = value;
            return this;
          }

          public Builder ClearGreen() {
            PrepareBuilder();
            result.hasGreen = false;
            result.green_ = 0F;
            return this;
          }

          public bool HasBlue {
            get { return result.hasBlue; }
          }

          public float Blue {
            get { return result.Blue; }
            set { SetBlue(value); }
          }

          public Builder SetBlue(float value) {
            PrepareBuilder();
            result.hasBlue = true;
            result.blue_ = value;
            return this;
          }

          public Builder ClearBlue() {
            PrepareBuilder();
            result.hasBlue = false;
            result.blue_ = 0F;
            return this;
          }

        }
      }
      public sealed partial class procamp_type : pb::GeneratedMessageLite<procamp_type, procamp_type.Builder> {
        private static readonly procamp_type defaultInstance = new procamp_type().MakeReadOnly();

        private static readonly string[] _procampTypeFieldNames = new string[] { "b_gain", "b_offset", "brightness", "contrast", "contrast_mid", "enabled", "g_gain", "g_offset", "hue", "r_gain", "r_offset", "saturation", "u_gain", "u_offset", "v_gain", "v_offset", "white_balance" };

        private static readonly uint[] _procampTypeFieldTags = new uint[] { 1005, 981, 821, 805, 813, 400, 997, 973, 837, 989, 965, 829, 861, 845, 869, 853, 1042 };

        private procamp_type() { }

        public static procamp_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override procamp_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override procamp_type ThisMessage {
          get { return this; }
        }

        public const int EnabledFieldNumber = 50;

        private bool hasEnabled;

        private bool enabled_;

        public const int ContrastFieldNumber = 100;

        private bool hasContrast;

        private float contrast_;

        public const int ContrastMidFieldNumber = 101;

        private bool hasContrastMid;

        private float contrastMid_;

        public const int BrightnessFieldNumber = 102;

        private bool hasBrightness;

        private float brightness_;

        public const int SaturationFieldNumber = 103;

        private bool hasSaturation;

        private float saturation_;

        public const int HueFieldNumber = 104;

        private bool hasHue;

        private float hue_;

        public const int UOffsetFieldNumber = 105;

        private bool hasUOffset;

        private float uOffset_;

        public const int VOffsetFieldNumber = 106;

        private bool hasVOffset;

        private float vOffset_;

        public const int UGainFieldNumber = 107;

        private bool hasUGain;

        private float uGain_;

        public const int VGainFieldNumber = 108;

        private bool hasVGain;

        private float vGain_;

        public const int ROffsetFieldNumber = 120;

        private bool hasROffset;

        private float rOffset_;

        public const int GOffsetFieldNumber = 121;

        private bool hasGOffset;

        private float gOffset_;

        public const int BOffsetFieldNumber = 122;

        private bool hasBOffset;

        private float bOffset_;

        public const int RGainFieldNumber = 123;

        private bool hasRGain;

        private float rGain_;

        public const int GGainFieldNumber = 124;

        private bool hasGGain;

        private float gGain_;

        public const int BGainFieldNumber = 125;

        private bool hasBGain;

        private float bGain_;

        public const int WhiteBalanceFieldNumber = 130;

        private bool hasWhiteBalance;

        private global::FrameWork.Data.Switcher.input_settings.Types.color_type whiteBalance_;

        private int memoizedSerializedSize = -1;

      }
      public sealed partial class matte_type : pb::GeneratedMessageLite<matte_type, matte_type.Builder> {
        public static partial class Types {
          public sealed partial class spill_suppression_type : pb::GeneratedMessageLite<spill_suppression_type, spill_suppression_type.Builder> {
          }
        }
      }
      public sealed partial class physical_input_type : pb::GeneratedMessageLite<physical_input_type, physical_input_type.Builder> {
        public static partial class Types {
          public sealed partial class object_tracking_type : pb::GeneratedMessageLite<object_tracking_type, object_tracking_type.Builder> {
            public sealed partial class Builder : pb::GeneratedBuilderLite<object_tracking_type, Builder> {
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
                    case 800: {
                      result.hasEnabled = input.ReadBool(ref result.enabled_);
                      break;
                    }
                    case 882: {
                      global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder();
                      if (result.hasColor) {
                        subBuilder.MergeFrom(Color);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      Color = subBuilder.BuildPartial();
                      break;
                    }
                    case 962: {
                      global::FrameWork.Data.Switcher.input_settings.Types.limit_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.limit_type.CreateBuilder();
                      if (result.hasLimit) {
                        subBuilder.MergeFrom(Limit);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      Limit = subBuilder.BuildPartial();
                      break;
                    }
                    case 1125: {
                      result.hasToleranceC = input.ReadFloat(ref result.toleranceC_);
                      break;
                    }
                    case 1133: {
                      result.hasSmoothness = input.ReadFloat(ref result.smoothness_);
                      break;
                    }
                    case 1202: {
                      global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.object_tracking_type.Types.constraints_type.CreateBuilder();
                      if (result.hasConstraints) {
                        subBuilder.MergeFrom(Constraints);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      Constraints = subBuilder.BuildPartial();
                      break;
                    }
                    case 1285: {
                      result.hasMinimumSize = input.ReadFloat(ref result.minimumSize_);
                      break;
                    }
                    case 1360: {
                      object unknown;
                      if(input.ReadEnum(ref result.preview_, out unknown)) {
                        result.hasPreview = true;
                      }
                      break;
                    }
                  }
                }
                
                return this;
              }

            }
            public static partial class Types {
              public sealed partial class constraints_type : pb::GeneratedMessageLite<constraints_type, constraints_type.Builder> {
              }
            }
          }
          public sealed partial class image_transform_type : pb::GeneratedMessageLite<image_transform_type, image_transform_type.Builder> {
            private static readonly image_transform_type defaultInstance = new image_transform_type().MakeReadOnly();

            private static readonly string[] _imageTransformTypeFieldNames = new string[] { "aspect_ratio", "aspect_ratio_override", "rotation" };

            private static readonly uint[] _imageTransformTypeFieldTags = new uint[] { 965, 880, 800 };

            private image_transform_type() { }

            public static image_transform_type DefaultInstance {
              get { return defaultInstance; }
            }

            public override image_transform_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }

            protected override image_transform_type ThisMessage {
              get { return this; }
            }

            public const int RotationFieldNumber = 100;

            private bool hasRotation;

            private global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type rotation_ = global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type.rotation_0_degrees;

            public bool HasRotation {
              get { return hasRotation; }
            }

            public global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type Rotation {
              get { return rotation_; }
            }

            public const int AspectRatioOverrideFieldNumber = 110;

            private bool hasAspectRatioOverride;

            private bool aspectRatioOverride_;

            public bool HasAspectRatioOverride {
              get { return hasAspectRatioOverride; }
            }

            public bool AspectRatioOverride {
              get { return aspectRatioOverride_; }
            }

            public const int AspectRatioFieldNumber = 120;

            private bool hasAspectRatio;

            private float aspectRatio_;

            public bool HasAspectRatio {
              get { return hasAspectRatio; }
            }

            public float AspectRatio {
              get { return aspectRatio_; }
            }

            public override bool IsInitialized {
              get {
                return true;
              }
            }

            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _imageTransformTypeFieldNames;
              if (hasRotation) {
                output.WriteEnum(100, field_names[2], (int) Rotation, Rotation);
              }
              if (hasAspectRatioOverride) {
                output.WriteBool(110, field_names[1], AspectRatioOverride);
              }
              if (hasAspectRatio) {
                output.WriteFloat(120, field_names[0], AspectRatio);
              }
            }

            private int memoizedSerializedSize = -1;

            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasRotation) {
                  size += pb::CodedOutputStream.ComputeEnumSize(100, (int) Rotation);
                }
                if (hasAspectRatioOverride) {
                  size += pb::CodedOutputStream.ComputeBoolSize(110, AspectRatioOverride);
                }
                if (hasAspectRatio) {
                  size += pb::CodedOutputStream.ComputeFloatSize(120, AspectRatio);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasRotation) hash ^= rotation_.GetHashCode();
              if (hasAspectRatioOverride) hash ^= aspectRatioOverride_.GetHashCode();
              if (hasAspectRatio) hash ^= aspectRatio_.GetHashCode();
              return hash;
            }

            public override bool Equals(object obj) {
              image_transform_type other = obj as image_transform_type;
              if (other == null) return false;
              if (hasRotation != other.hasRotation || (hasRotation && !rotation_.Equals(other.rotation_))) return false;
              if (hasAspectRatioOverride != other.hasAspectRatioOverride || (hasAspectRatioOverride && !aspectRatioOverride_.Equals(other.aspectRatioOverride_))) return false;
              if (hasAspectRatio != other.hasAspectRatio || (hasAspectRatio && !aspectRatio_.Equals(other.aspectRatio_))) return false;
              return true;
            }

            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("rotation", hasRotation, rotation_, writer);
              PrintField("aspect_ratio_override", hasAspectRatioOverride, aspectRatioOverride_, writer);
              PrintField("aspect_ratio", hasAspectRatio, aspectRatio_, writer);
            }

            public static image_transform_type ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static image_transform_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static image_transform_type ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static image_transform_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static image_transform_type ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static image_transform_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            public static image_transform_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }

            public static image_transform_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }

            public static image_transform_type ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static image_transform_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            private image_transform_type MakeReadOnly() {
              return this;
            }

            public static Builder CreateBuilder() { return new Builder(); }

            public override Builder ToBuilder() { return CreateBuilder(this); }

            public override Builder CreateBuilderForType() { return new Builder(); }

            public static Builder CreateBuilder(image_transform_type prototype) {
              return new Builder(prototype);
            }

            static image_transform_type() {
              object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
            }

            public sealed partial class Builder : pb::GeneratedBuilderLite<image_transform_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }

              private bool resultIsReadOnly;

              private image_transform_type result;

              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }

              internal Builder(image_transform_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

              private image_transform_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  image_transform_type original = result;
                  result = new image_transform_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }

              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }

              protected override image_transform_type MessageBeingBuilt {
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

              public override image_transform_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.DefaultInstance; }
              }

              public override image_transform_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }

              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is image_transform_type) {
                  return MergeFrom((image_transform_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }

              public override Builder MergeFrom(image_transform_type other) {
                if (other == global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.image_transform_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasRotation) {
                  Rotation = other.Rotation;
                }
                if (other.HasAspectRatioOverride) {
                  AspectRatioOverride = other.AspectRatioOverride;
                }
                if (other.HasAspectRatio) {
                  AspectRatio = other.AspectRatio;
                }
                return this;
              }

            }
          }
          public sealed partial class hot_spot_type : pb::GeneratedMessageLite<hot_spot_type, hot_spot_type.Builder> {
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("enabled", hasEnabled, enabled_, writer);
              PrintField("x", hasX, x_, writer);
              PrintField("y", hasY, y_, writer);
              PrintField("size", hasSize, size_, writer);
            }

            public static hot_spot_type ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static hot_spot_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static hot_spot_type ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static hot_spot_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static hot_spot_type ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static hot_spot_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            public static hot_spot_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }

            public static hot_spot_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }

            public static hot_spot_type ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static hot_spot_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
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

            static hot_spot_type() {
              object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
            }

            public sealed partial class Builder : pb::GeneratedBuilderLite<hot_spot_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }

              private bool resultIsReadOnly;

              private hot_spot_type result;

              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }

              internal Builder(hot_spot_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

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
                get { return global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.DefaultInstance; }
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
                if (other == global::FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasEnabled) {
                  Enabled = other.Enabled;
                }
                if (other.HasX) {
                  X = other.X;
                }
                if (other.HasY) {
                  Y = other.Y;
                }
                if (other.HasSize) {
                  Size = other.Size;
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
                    case 800: {
                      result.hasEnabled = input.ReadBool(ref result.enabled_);
                      break;
                    }
                    case 813: {
                      result.hasX = input.ReadFloat(ref result.x_);
                      break;
                    }
                    case 821: {
                      result.hasY = input.ReadFloat(ref result.y_);
                      break;
                    }
                    case 885: {
                      result.hasSize = input.ReadFloat(ref result.size_);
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

              public bool HasX {
                get { return result.hasX; }
              }

              public float X {
                get { return result.X; }
                set { SetX(value); }
              }

              public Builder SetX(float value) {
                PrepareBuilder();
                result.hasX = true;
                result.x_ = value;
                return this;
              }

              public Builder ClearX() {
                PrepareBuilder();
                result.hasX = false;
                result.x_ = 0F;
                return this;
              }

              public bool HasY {
                get { return result.hasY; }
              }

              public float Y {
                get { return result.Y; }
                set { SetY(value); }
              }

              public Builder SetY(float value) {
                PrepareBuilder();
                result.hasY = true;
                result.y_ = value;
                return this;
              }

              public Builder ClearY() {
                PrepareBuilder();
                result.hasY = false;
                result.y_ = 0F;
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

              public Builder ClearSize() {
                PrepareBuilder();
                result.hasSize = false;
                result.size_ = 0.03F;
                return this;
              }

            }
          }
        }
      }
      public sealed partial class simulated_input_type : pb::GeneratedMessageLite<simulated_input_type, simulated_input_type.Builder> {
      }
      public sealed partial class sync_settings_type : pb::GeneratedMessageLite<sync_settings_type, sync_settings_type.Builder> {
      }
    }
  }
}

#endregion Designer generated code
