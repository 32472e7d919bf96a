#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class SwitcherPlaybackSettings {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static SwitcherPlaybackSettings() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class playback_settings : pb::GeneratedMessageLite<playback_settings, playback_settings.Builder> {
    private playback_settings() { }
    private static readonly playback_settings defaultInstance = new playback_settings().MakeReadOnly();
    private static readonly string[] _playbackSettingsFieldNames = new string[] { "physical" };
    private static readonly uint[] _playbackSettingsFieldTags = new uint[] { 10 };
    public static playback_settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override playback_settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override playback_settings ThisMessage {
      get { return this; }
    }
    
    public const int PhysicalFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type> physical_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type>();
    public scg::IList<global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type> PhysicalList {
      get { return physical_; }
    }
    public int PhysicalCount {
      get { return physical_.Count; }
    }
    public global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type GetPhysical(int index) {
      return physical_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _playbackSettingsFieldNames;
      if (physical_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], physical_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type element in PhysicalList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type i in physical_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      playback_settings other = obj as playback_settings;
      if (other == null) return false;
      if(physical_.Count != other.physical_.Count) return false;
      for (int ix=0; ix < physical_.Count; ix++)
        if(!physical_[ix].Equals(other.physical_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("physical", physical_, writer);
    }
    
    public static playback_settings ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static playback_settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static playback_settings ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static playback_settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static playback_settings ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static playback_settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static playback_settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static playback_settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static playback_settings ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static playback_settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private playback_settings MakeReadOnly() {
      physical_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(playback_settings prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<playback_settings, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(playback_settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private playback_settings result;
      
      private playback_settings PrepareBuilder() {
        if (resultIsReadOnly) {
          playback_settings original = result;
          result = new playback_settings();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override playback_settings MessageBeingBuilt {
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
      
      public override playback_settings DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.playback_settings.DefaultInstance; }
      }
      
      public override playback_settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is playback_settings) {
          return MergeFrom((playback_settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(playback_settings other) {
        if (other == global::FrameWork.Data.Switcher.playback_settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.physical_.Count != 0) {
          result.physical_.Add(other.physical_);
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
            int field_ordinal = global::System.Array.BinarySearch(_playbackSettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _playbackSettingsFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.physical_, global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type> PhysicalList {
        get { return PrepareBuilder().physical_; }
      }
      public int PhysicalCount {
        get { return result.PhysicalCount; }
      }
      public global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type GetPhysical(int index) {
        return result.GetPhysical(index);
      }
      public Builder SetPhysical(int index, global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.physical_[index] = value;
        return this;
      }
      public Builder SetPhysical(int index, global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.physical_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddPhysical(global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.physical_.Add(value);
        return this;
      }
      public Builder AddPhysical(global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.physical_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangePhysical(scg::IEnumerable<global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type> values) {
        PrepareBuilder();
        result.physical_.Add(values);
        return this;
      }
      public Builder ClearPhysical() {
        PrepareBuilder();
        result.physical_.Clear();
        return this;
      }
    }
    static playback_settings() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherPlaybackSettings.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class physical_input_type : pb::GeneratedMessageLite<physical_input_type, physical_input_type.Builder> {
        private physical_input_type() { }
        private static readonly physical_input_type defaultInstance = new physical_input_type().MakeReadOnly();
        private static readonly string[] _physicalInputTypeFieldNames = new string[] { "effect_name", "effect_status", "in_point", "out_point", "playback_type", "position", "speed" };
        private static readonly uint[] _physicalInputTypeFieldTags = new uint[] { 50, 56, 13, 21, 24, 37, 45 };
        public static physical_input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override physical_input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override physical_input_type ThisMessage {
          get { return this; }
        }
        
        public const int InPointFieldNumber = 1;
        private bool hasInPoint;
        private float inPoint_ = 0F;
        public bool HasInPoint {
          get { return hasInPoint; }
        }
        public float InPoint {
          get { return inPoint_; }
        }
        
        public const int OutPointFieldNumber = 2;
        private bool hasOutPoint;
        private float outPoint_ = 0F;
        public bool HasOutPoint {
          get { return hasOutPoint; }
        }
        public float OutPoint {
          get { return outPoint_; }
        }
        
        public const int PlaybackTypeFieldNumber = 3;
        private bool hasPlaybackType;
        private global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.playback_enum playbackType_ = global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.playback_enum.play_once;
        public bool HasPlaybackType {
          get { return hasPlaybackType; }
        }
        public global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.playback_enum PlaybackType {
          get { return playbackType_; }
        }
        
        public const int PositionFieldNumber = 4;
        private bool hasPosition;
        private float position_ = 0F;
        public bool HasPosition {
          get { return hasPosition; }
        }
        public float Position {
          get { return position_; }
        }
        
        public const int SpeedFieldNumber = 5;
        private bool hasSpeed;
        private float speed_ = 0F;
        public bool HasSpeed {
          get { return hasSpeed; }
        }
        public float Speed {
          get { return speed_; }
        }
        
        public const int EffectNameFieldNumber = 6;
        private bool hasEffectName;
        private string effectName_ = "";
        public bool HasEffectName {
          get { return hasEffectName; }
        }
        public string EffectName {
          get { return effectName_; }
        }
        
        public const int EffectStatusFieldNumber = 7;
        private bool hasEffectStatus;
        private global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.effect_status_enum effectStatus_ = global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.effect_status_enum.eff_status_none;
        public bool HasEffectStatus {
          get { return hasEffectStatus; }
        }
        public global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.effect_status_enum EffectStatus {
          get { return effectStatus_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _physicalInputTypeFieldNames;
          if (hasInPoint) {
            output.WriteFloat(1, field_names[2], InPoint);
          }
          if (hasOutPoint) {
            output.WriteFloat(2, field_names[3], OutPoint);
          }
          if (hasPlaybackType) {
            output.WriteEnum(3, field_names[4], (int) PlaybackType, PlaybackType);
          }
          if (hasPosition) {
            output.WriteFloat(4, field_names[5], Position);
          }
          if (hasSpeed) {
            output.WriteFloat(5, field_names[6], Speed);
          }
          if (hasEffectName) {
            output.WriteString(6, field_names[0], EffectName);
          }
          if (hasEffectStatus) {
            output.WriteEnum(7, field_names[1], (int) EffectStatus, EffectStatus);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasInPoint) {
              size += pb::CodedOutputStream.ComputeFloatSize(1, InPoint);
            }
            if (hasOutPoint) {
              size += pb::CodedOutputStream.ComputeFloatSize(2, OutPoint);
            }
            if (hasPlaybackType) {
              size += pb::CodedOutputStream.ComputeEnumSize(3, (int) PlaybackType);
            }
            if (hasPosition) {
              size += pb::CodedOutputStream.ComputeFloatSize(4, Position);
            }
            if (hasSpeed) {
              size += pb::CodedOutputStream.ComputeFloatSize(5, Speed);
            }
            if (hasEffectName) {
              size += pb::CodedOutputStream.ComputeStringSize(6, EffectName);
            }
            if (hasEffectStatus) {
              size += pb::CodedOutputStream.ComputeEnumSize(7, (int) EffectStatus);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasInPoint) hash ^= inPoint_.GetHashCode();
          if (hasOutPoint) hash ^= outPoint_.GetHashCode();
          if (hasPlaybackType) hash ^= playbackType_.GetHashCode();
          if (hasPosition) hash ^= position_.GetHashCode();
          if (hasSpeed) hash ^= speed_.GetHashCode();
          if (hasEffectName) hash ^= effectName_.GetHashCode();
          if (hasEffectStatus) hash ^= effectStatus_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          physical_input_type other = obj as physical_input_type;
          if (other == null) return false;
          if (hasInPoint != other.hasInPoint || (hasInPoint && !inPoint_.Equals(other.inPoint_))) return false;
          if (hasOutPoint != other.hasOutPoint || (hasOutPoint && !outPoint_.Equals(other.outPoint_))) return false;
          if (hasPlaybackType != other.hasPlaybackType || (hasPlaybackType && !playbackType_.Equals(other.playbackType_))) return false;
          if (hasPosition != other.hasPosition || (hasPosition && !position_.Equals(other.position_))) return false;
          if (hasSpeed != other.hasSpeed || (hasSpeed && !speed_.Equals(other.speed_))) return false;
          if (hasEffectName != other.hasEffectName || (hasEffectName && !effectName_.Equals(other.effectName_))) return false;
          if (hasEffectStatus != other.hasEffectStatus || (hasEffectStatus && !effectStatus_.Equals(other.effectStatus_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("in_point", hasInPoint, inPoint_, writer);
          PrintField("out_point", hasOutPoint, outPoint_, writer);
          PrintField("playback_type", hasPlaybackType, playbackType_, writer);
          PrintField("position", hasPosition, position_, writer);
          PrintField("speed", hasSpeed, speed_, writer);
          PrintField("effect_name", hasEffectName, effectName_, writer);
          PrintField("effect_status", hasEffectStatus, effectStatus_, writer);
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
            get { return global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.DefaultInstance; }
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
            if (other == global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasInPoint) {
              InPoint = other.InPoint;
            }
            if (other.HasOutPoint) {
              OutPoint = other.OutPoint;
            }
            if (other.HasPlaybackType) {
              PlaybackType = other.PlaybackType;
            }
            if (other.HasPosition) {
              Position = other.Position;
            }
            if (other.HasSpeed) {
              Speed = other.Speed;
            }
            if (other.HasEffectName) {
              EffectName = other.EffectName;
            }
            if (other.HasEffectStatus) {
              EffectStatus = other.EffectStatus;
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
                case 13: {
                  result.hasInPoint = input.ReadFloat(ref result.inPoint_);
                  break;
                }
                case 21: {
                  result.hasOutPoint = input.ReadFloat(ref result.outPoint_);
                  break;
                }
                case 24: {
                  object unknown;
                  if(input.ReadEnum(ref result.playbackType_, out unknown)) {
                    result.hasPlaybackType = true;
                  }
                  break;
                }
                case 37: {
                  result.hasPosition = input.ReadFloat(ref result.position_);
                  break;
                }
                case 45: {
                  result.hasSpeed = input.ReadFloat(ref result.speed_);
                  break;
                }
                case 50: {
                  result.hasEffectName = input.ReadString(ref result.effectName_);
                  break;
                }
                case 56: {
                  object unknown;
                  if(input.ReadEnum(ref result.effectStatus_, out unknown)) {
                    result.hasEffectStatus = true;
                  }
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasInPoint {
            get { return result.hasInPoint; }
          }
          public float InPoint {
            get { return result.InPoint; }
            set { SetInPoint(value); }
          }
          public Builder SetInPoint(float value) {
            PrepareBuilder();
            result.hasInPoint = true;
            result.inPoint_ = value;
            return this;
          }
          public Builder ClearInPoint() {
            PrepareBuilder();
            result.hasInPoint = false;
            result.inPoint_ = 0F;
            return this;
          }
          
          public bool HasOutPoint {
            get { return result.hasOutPoint; }
          }
          public float OutPoint {
            get { return result.OutPoint; }
            set { SetOutPoint(value); }
          }
          public Builder SetOutPoint(float value) {
            PrepareBuilder();
            result.hasOutPoint = true;
            result.outPoint_ = value;
            return this;
          }
          public Builder ClearOutPoint() {
            PrepareBuilder();
            result.hasOutPoint = false;
            result.outPoint_ = 0F;
            return this;
          }
          
          public bool HasPlaybackType {
            get { return result.hasPlaybackType; }
          }
          public global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.playback_enum PlaybackType {
            get { return result.PlaybackType; }
            set { SetPlaybackType(value); }
          }
          public Builder SetPlaybackType(global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.playback_enum value) {
            PrepareBuilder();
            result.hasPlaybackType = true;
            result.playbackType_ = value;
            return this;
          }
          public Builder ClearPlaybackType() {
            PrepareBuilder();
            result.hasPlaybackType = false;
            result.playbackType_ = global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.playback_enum.play_once;
            return this;
          }
          
          public bool HasPosition {
            get { return result.hasPosition; }
          }
          public float Position {
            get { return result.Position; }
            set { SetPosition(value); }
          }
          public Builder SetPosition(float value) {
            PrepareBuilder();
            result.hasPosition = true;
            result.position_ = value;
            return this;
          }
          public Builder ClearPosition() {
            PrepareBuilder();
            result.hasPosition = false;
            result.position_ = 0F;
            return this;
          }
          
          public bool HasSpeed {
            get { return result.hasSpeed; }
          }
          public float Speed {
            get { return result.Speed; }
            set { SetSpeed(value); }
          }
          public Builder SetSpeed(float value) {
            PrepareBuilder();
            result.hasSpeed = true;
            result.speed_ = value;
            return this;
          }
          public Builder ClearSpeed() {
            PrepareBuilder();
            result.hasSpeed = false;
            result.speed_ = 0F;
            return this;
          }
          
          public bool HasEffectName {
            get { return result.hasEffectName; }
          }
          public string EffectName {
            get { return result.EffectName; }
            set { SetEffectName(value); }
          }
          public Builder SetEffectName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasEffectName = true;
            result.effectName_ = value;
            return this;
          }
          public Builder ClearEffectName() {
            PrepareBuilder();
            result.hasEffectName = false;
            result.effectName_ = "";
            return this;
          }
          
          public bool HasEffectStatus {
            get { return result.hasEffectStatus; }
          }
          public global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.effect_status_enum EffectStatus {
            get { return result.EffectStatus; }
            set { SetEffectStatus(value); }
          }
          public Builder SetEffectStatus(global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.effect_status_enum value) {
            PrepareBuilder();
            result.hasEffectStatus = true;
            result.effectStatus_ = value;
            return this;
          }
          public Builder ClearEffectStatus() {
            PrepareBuilder();
            result.hasEffectStatus = false;
            result.effectStatus_ = global::FrameWork.Data.Switcher.playback_settings.Types.physical_input_type.Types.effect_status_enum.eff_status_none;
            return this;
          }
        }
        static physical_input_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherPlaybackSettings.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          public enum playback_enum {
            play_once = 0,
          }
          
          public enum effect_status_enum {
            eff_status_none = 0,
          }
          
        }
        #endregion
        
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
