#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class SwitcherInputPriority {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static SwitcherInputPriority() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class input_priority : pb::GeneratedMessageLite<input_priority, input_priority.Builder> {
    private input_priority() { }
    private static readonly input_priority defaultInstance = new input_priority().MakeReadOnly();
    private static readonly string[] _inputPriorityFieldNames = new string[] { "inputs" };
    private static readonly uint[] _inputPriorityFieldTags = new uint[] { 10 };
    public static input_priority DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override input_priority DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override input_priority ThisMessage {
      get { return this; }
    }
    
    public const int InputsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_priority.Types.input_type> inputs_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_priority.Types.input_type>();
    public scg::IList<global::FrameWork.Data.Switcher.input_priority.Types.input_type> InputsList {
      get { return inputs_; }
    }
    public int InputsCount {
      get { return inputs_.Count; }
    }
    public global::FrameWork.Data.Switcher.input_priority.Types.input_type GetInputs(int index) {
      return inputs_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _inputPriorityFieldNames;
      if (inputs_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], inputs_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Switcher.input_priority.Types.input_type element in InputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Switcher.input_priority.Types.input_type i in inputs_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      input_priority other = obj as input_priority;
      if (other == null) return false;
      if(inputs_.Count != other.inputs_.Count) return false;
      for (int ix=0; ix < inputs_.Count; ix++)
        if(!inputs_[ix].Equals(other.inputs_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("inputs", inputs_, writer);
    }
    
    public static input_priority ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static input_priority ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static input_priority ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static input_priority ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static input_priority ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static input_priority ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static input_priority ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static input_priority ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static input_priority ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static input_priority ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private input_priority MakeReadOnly() {
      inputs_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(input_priority prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<input_priority, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(input_priority cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private input_priority result;
      
      private input_priority PrepareBuilder() {
        if (resultIsReadOnly) {
          input_priority original = result;
          result = new input_priority();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override input_priority MessageBeingBuilt {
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
      
      public override input_priority DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.input_priority.DefaultInstance; }
      }
      
      public override input_priority BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is input_priority) {
          return MergeFrom((input_priority) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(input_priority other) {
        if (other == global::FrameWork.Data.Switcher.input_priority.DefaultInstance) return this;
        PrepareBuilder();
        if (other.inputs_.Count != 0) {
          result.inputs_.Add(other.inputs_);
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
            int field_ordinal = global::System.Array.BinarySearch(_inputPriorityFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _inputPriorityFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.inputs_, global::FrameWork.Data.Switcher.input_priority.Types.input_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_priority.Types.input_type> InputsList {
        get { return PrepareBuilder().inputs_; }
      }
      public int InputsCount {
        get { return result.InputsCount; }
      }
      public global::FrameWork.Data.Switcher.input_priority.Types.input_type GetInputs(int index) {
        return result.GetInputs(index);
      }
      public Builder SetInputs(int index, global::FrameWork.Data.Switcher.input_priority.Types.input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.inputs_[index] = value;
        return this;
      }
      public Builder SetInputs(int index, global::FrameWork.Data.Switcher.input_priority.Types.input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.inputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddInputs(global::FrameWork.Data.Switcher.input_priority.Types.input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.inputs_.Add(value);
        return this;
      }
      public Builder AddInputs(global::FrameWork.Data.Switcher.input_priority.Types.input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.inputs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeInputs(scg::IEnumerable<global::FrameWork.Data.Switcher.input_priority.Types.input_type> values) {
        PrepareBuilder();
        result.inputs_.Add(values);
        return this;
      }
      public Builder ClearInputs() {
        PrepareBuilder();
        result.inputs_.Clear();
        return this;
      }
    }
    static input_priority() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputPriority.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class input_type : pb::GeneratedMessageLite<input_type, input_type.Builder> {
        private input_type() { }
        private static readonly input_type defaultInstance = new input_type().MakeReadOnly();
        private static readonly string[] _inputTypeFieldNames = new string[] { "display_ref_count", "force_low_bandwidth", "input_quality", "input_quality_timestamp", "switcher_quality", "switcher_quality_timestamp" };
        private static readonly uint[] _inputTypeFieldTags = new uint[] { 40, 48, 8, 16, 32, 24 };
        public static input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override input_type ThisMessage {
          get { return this; }
        }
        
        public const int InputQualityFieldNumber = 1;
        private bool hasInputQuality;
        private global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality inputQuality_ = global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality.quality_stream;
        public bool HasInputQuality {
          get { return hasInputQuality; }
        }
        public global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality InputQuality {
          get { return inputQuality_; }
        }
        
        public const int InputQualityTimestampFieldNumber = 2;
        private bool hasInputQualityTimestamp;
        private long inputQualityTimestamp_ = 0L;
        public bool HasInputQualityTimestamp {
          get { return hasInputQualityTimestamp; }
        }
        public long InputQualityTimestamp {
          get { return inputQualityTimestamp_; }
        }
        
        public const int SwitcherQualityTimestampFieldNumber = 3;
        private bool hasSwitcherQualityTimestamp;
        private long switcherQualityTimestamp_ = 0L;
        public bool HasSwitcherQualityTimestamp {
          get { return hasSwitcherQualityTimestamp; }
        }
        public long SwitcherQualityTimestamp {
          get { return switcherQualityTimestamp_; }
        }
        
        public const int SwitcherQualityFieldNumber = 4;
        private bool hasSwitcherQuality;
        private global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality switcherQuality_ = global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality.quality_high;
        public bool HasSwitcherQuality {
          get { return hasSwitcherQuality; }
        }
        public global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality SwitcherQuality {
          get { return switcherQuality_; }
        }
        
        public const int DisplayRefCountFieldNumber = 5;
        private bool hasDisplayRefCount;
        private int displayRefCount_ = 0;
        public bool HasDisplayRefCount {
          get { return hasDisplayRefCount; }
        }
        public int DisplayRefCount {
          get { return displayRefCount_; }
        }
        
        public const int ForceLowBandwidthFieldNumber = 6;
        private bool hasForceLowBandwidth;
        private bool forceLowBandwidth_ = false;
        public bool HasForceLowBandwidth {
          get { return hasForceLowBandwidth; }
        }
        public bool ForceLowBandwidth {
          get { return forceLowBandwidth_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _inputTypeFieldNames;
          if (hasInputQuality) {
            output.WriteEnum(1, field_names[2], (int) InputQuality, InputQuality);
          }
          if (hasInputQualityTimestamp) {
            output.WriteInt64(2, field_names[3], InputQualityTimestamp);
          }
          if (hasSwitcherQualityTimestamp) {
            output.WriteInt64(3, field_names[5], SwitcherQualityTimestamp);
          }
          if (hasSwitcherQuality) {
            output.WriteEnum(4, field_names[4], (int) SwitcherQuality, SwitcherQuality);
          }
          if (hasDisplayRefCount) {
            output.WriteInt32(5, field_names[0], DisplayRefCount);
          }
          if (hasForceLowBandwidth) {
            output.WriteBool(6, field_names[1], ForceLowBandwidth);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasInputQuality) {
              size += pb::CodedOutputStream.ComputeEnumSize(1, (int) InputQuality);
            }
            if (hasInputQualityTimestamp) {
              size += pb::CodedOutputStream.ComputeInt64Size(2, InputQualityTimestamp);
            }
            if (hasSwitcherQualityTimestamp) {
              size += pb::CodedOutputStream.ComputeInt64Size(3, SwitcherQualityTimestamp);
            }
            if (hasSwitcherQuality) {
              size += pb::CodedOutputStream.ComputeEnumSize(4, (int) SwitcherQuality);
            }
            if (hasDisplayRefCount) {
              size += pb::CodedOutputStream.ComputeInt32Size(5, DisplayRefCount);
            }
            if (hasForceLowBandwidth) {
              size += pb::CodedOutputStream.ComputeBoolSize(6, ForceLowBandwidth);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasInputQuality) hash ^= inputQuality_.GetHashCode();
          if (hasInputQualityTimestamp) hash ^= inputQualityTimestamp_.GetHashCode();
          if (hasSwitcherQualityTimestamp) hash ^= switcherQualityTimestamp_.GetHashCode();
          if (hasSwitcherQuality) hash ^= switcherQuality_.GetHashCode();
          if (hasDisplayRefCount) hash ^= displayRefCount_.GetHashCode();
          if (hasForceLowBandwidth) hash ^= forceLowBandwidth_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          input_type other = obj as input_type;
          if (other == null) return false;
          if (hasInputQuality != other.hasInputQuality || (hasInputQuality && !inputQuality_.Equals(other.inputQuality_))) return false;
          if (hasInputQualityTimestamp != other.hasInputQualityTimestamp || (hasInputQualityTimestamp && !inputQualityTimestamp_.Equals(other.inputQualityTimestamp_))) return false;
          if (hasSwitcherQualityTimestamp != other.hasSwitcherQualityTimestamp || (hasSwitcherQualityTimestamp && !switcherQualityTimestamp_.Equals(other.switcherQualityTimestamp_))) return false;
          if (hasSwitcherQuality != other.hasSwitcherQuality || (hasSwitcherQuality && !switcherQuality_.Equals(other.switcherQuality_))) return false;
          if (hasDisplayRefCount != other.hasDisplayRefCount || (hasDisplayRefCount && !displayRefCount_.Equals(other.displayRefCount_))) return false;
          if (hasForceLowBandwidth != other.hasForceLowBandwidth || (hasForceLowBandwidth && !forceLowBandwidth_.Equals(other.forceLowBandwidth_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("input_quality", hasInputQuality, inputQuality_, writer);
          PrintField("input_quality_timestamp", hasInputQualityTimestamp, inputQualityTimestamp_, writer);
          PrintField("switcher_quality_timestamp", hasSwitcherQualityTimestamp, switcherQualityTimestamp_, writer);
          PrintField("switcher_quality", hasSwitcherQuality, switcherQuality_, writer);
          PrintField("display_ref_count", hasDisplayRefCount, displayRefCount_, writer);
          PrintField("force_low_bandwidth", hasForceLowBandwidth, forceLowBandwidth_, writer);
        }
        
        public static input_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static input_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static input_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static input_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static input_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static input_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static input_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static input_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static input_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static input_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private input_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(input_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<input_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(input_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private input_type result;
          
          private input_type PrepareBuilder() {
            if (resultIsReadOnly) {
              input_type original = result;
              result = new input_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override input_type MessageBeingBuilt {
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
          
          public override input_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.input_priority.Types.input_type.DefaultInstance; }
          }
          
          public override input_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is input_type) {
              return MergeFrom((input_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(input_type other) {
            if (other == global::FrameWork.Data.Switcher.input_priority.Types.input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasInputQuality) {
              InputQuality = other.InputQuality;
            }
            if (other.HasInputQualityTimestamp) {
              InputQualityTimestamp = other.InputQualityTimestamp;
            }
            if (other.HasSwitcherQualityTimestamp) {
              SwitcherQualityTimestamp = other.SwitcherQualityTimestamp;
            }
            if (other.HasSwitcherQuality) {
              SwitcherQuality = other.SwitcherQuality;
            }
            if (other.HasDisplayRefCount) {
              DisplayRefCount = other.DisplayRefCount;
            }
            if (other.HasForceLowBandwidth) {
              ForceLowBandwidth = other.ForceLowBandwidth;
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
                int field_ordinal = global::System.Array.BinarySearch(_inputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _inputTypeFieldTags[field_ordinal];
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
                  object unknown;
                  if(input.ReadEnum(ref result.inputQuality_, out unknown)) {
                    result.hasInputQuality = true;
                  }
                  break;
                }
                case 16: {
                  result.hasInputQualityTimestamp = input.ReadInt64(ref result.inputQualityTimestamp_);
                  break;
                }
                case 24: {
                  result.hasSwitcherQualityTimestamp = input.ReadInt64(ref result.switcherQualityTimestamp_);
                  break;
                }
                case 32: {
                  object unknown;
                  if(input.ReadEnum(ref result.switcherQuality_, out unknown)) {
                    result.hasSwitcherQuality = true;
                  }
                  break;
                }
                case 40: {
                  result.hasDisplayRefCount = input.ReadInt32(ref result.displayRefCount_);
                  break;
                }
                case 48: {
                  result.hasForceLowBandwidth = input.ReadBool(ref result.forceLowBandwidth_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasInputQuality {
            get { return result.hasInputQuality; }
          }
          public global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality InputQuality {
            get { return result.InputQuality; }
            set { SetInputQuality(value); }
          }
          public Builder SetInputQuality(global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality value) {
            PrepareBuilder();
            result.hasInputQuality = true;
            result.inputQuality_ = value;
            return this;
          }
          public Builder ClearInputQuality() {
            PrepareBuilder();
            result.hasInputQuality = false;
            result.inputQuality_ = global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality.quality_stream;
            return this;
          }
          
          public bool HasInputQualityTimestamp {
            get { return result.hasInputQualityTimestamp; }
          }
          public long InputQualityTimestamp {
            get { return result.InputQualityTimestamp; }
            set { SetInputQualityTimestamp(value); }
          }
          public Builder SetInputQualityTimestamp(long value) {
            PrepareBuilder();
            result.hasInputQualityTimestamp = true;
            result.inputQualityTimestamp_ = value;
            return this;
          }
          public Builder ClearInputQualityTimestamp() {
            PrepareBuilder();
            result.hasInputQualityTimestamp = false;
            result.inputQualityTimestamp_ = 0L;
            return this;
          }
          
          public bool HasSwitcherQualityTimestamp {
            get { return result.hasSwitcherQualityTimestamp; }
          }
          public long SwitcherQualityTimestamp {
            get { return result.SwitcherQualityTimestamp; }
            set { SetSwitcherQualityTimestamp(value); }
          }
          public Builder SetSwitcherQualityTimestamp(long value) {
            PrepareBuilder();
            result.hasSwitcherQualityTimestamp = true;
            result.switcherQualityTimestamp_ = value;
            return this;
          }
          public Builder ClearSwitcherQualityTimestamp() {
            PrepareBuilder();
            result.hasSwitcherQualityTimestamp = false;
            result.switcherQualityTimestamp_ = 0L;
            return this;
          }
          
          public bool HasSwitcherQuality {
            get { return result.hasSwitcherQuality; }
          }
          public global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality SwitcherQuality {
            get { return result.SwitcherQuality; }
            set { SetSwitcherQuality(value); }
          }
          public Builder SetSwitcherQuality(global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality value) {
            PrepareBuilder();
            result.hasSwitcherQuality = true;
            result.switcherQuality_ = value;
            return this;
          }
          public Builder ClearSwitcherQuality() {
            PrepareBuilder();
            result.hasSwitcherQuality = false;
            result.switcherQuality_ = global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality.quality_high;
            return this;
          }
          
          public bool HasDisplayRefCount {
            get { return result.hasDisplayRefCount; }
          }
          public int DisplayRefCount {
            get { return result.DisplayRefCount; }
            set { SetDisplayRefCount(value); }
          }
          public Builder SetDisplayRefCount(int value) {
            PrepareBuilder();
            result.hasDisplayRefCount = true;
            result.displayRefCount_ = value;
            return this;
          }
          public Builder ClearDisplayRefCount() {
            PrepareBuilder();
            result.hasDisplayRefCount = false;
            result.displayRefCount_ = 0;
            return this;
          }
          
          public bool HasForceLowBandwidth {
            get { return result.hasForceLowBandwidth; }
          }
          public bool ForceLowBandwidth {
            get { return result.ForceLowBandwidth; }
            set { SetForceLowBandwidth(value); }
          }
          public Builder SetForceLowBandwidth(bool value) {
            PrepareBuilder();
            result.hasForceLowBandwidth = true;
            result.forceLowBandwidth_ = value;
            return this;
          }
          public Builder ClearForceLowBandwidth() {
            PrepareBuilder();
            result.hasForceLowBandwidth = false;
            result.forceLowBandwidth_ = false;
            return this;
          }
        }
        static input_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputPriority.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          public enum e_quality {
            quality_high = 0,
            quality_stream = 1,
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
