#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Network.Input.Record {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class NetworkInputRecordFeedback {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static NetworkInputRecordFeedback() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class feedback : pb::GeneratedMessageLite<feedback, feedback.Builder> {
    private feedback() { }
    private static readonly feedback defaultInstance = new feedback().MakeReadOnly();
    private static readonly string[] _feedbackFieldNames = new string[] { "recorders" };
    private static readonly uint[] _feedbackFieldTags = new uint[] { 10 };
    public static feedback DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override feedback DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override feedback ThisMessage {
      get { return this; }
    }
    
    public const int RecordersFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data> recorders_ = new pbc::PopsicleList<global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data>();
    public scg::IList<global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data> RecordersList {
      get { return recorders_; }
    }
    public int RecordersCount {
      get { return recorders_.Count; }
    }
    public global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data GetRecorders(int index) {
      return recorders_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _feedbackFieldNames;
      if (recorders_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], recorders_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data element in RecordersList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data i in recorders_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      feedback other = obj as feedback;
      if (other == null) return false;
      if(recorders_.Count != other.recorders_.Count) return false;
      for (int ix=0; ix < recorders_.Count; ix++)
        if(!recorders_[ix].Equals(other.recorders_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("recorders", recorders_, writer);
    }
    
    public static feedback ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static feedback ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static feedback ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static feedback ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static feedback ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static feedback ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static feedback ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static feedback ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static feedback ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static feedback ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private feedback MakeReadOnly() {
      recorders_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(feedback prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<feedback, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(feedback cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private feedback result;
      
      private feedback PrepareBuilder() {
        if (resultIsReadOnly) {
          feedback original = result;
          result = new feedback();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override feedback MessageBeingBuilt {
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
      
      public override feedback DefaultInstanceForType {
        get { return global::FrameWork.Data.Network.Input.Record.feedback.DefaultInstance; }
      }
      
      public override feedback BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is feedback) {
          return MergeFrom((feedback) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(feedback other) {
        if (other == global::FrameWork.Data.Network.Input.Record.feedback.DefaultInstance) return this;
        PrepareBuilder();
        if (other.recorders_.Count != 0) {
          result.recorders_.Add(other.recorders_);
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
            int field_ordinal = global::System.Array.BinarySearch(_feedbackFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _feedbackFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.recorders_, global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data> RecordersList {
        get { return PrepareBuilder().recorders_; }
      }
      public int RecordersCount {
        get { return result.RecordersCount; }
      }
      public global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data GetRecorders(int index) {
        return result.GetRecorders(index);
      }
      public Builder SetRecorders(int index, global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.recorders_[index] = value;
        return this;
      }
      public Builder SetRecorders(int index, global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.recorders_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddRecorders(global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.recorders_.Add(value);
        return this;
      }
      public Builder AddRecorders(global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.recorders_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeRecorders(scg::IEnumerable<global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data> values) {
        PrepareBuilder();
        result.recorders_.Add(values);
        return this;
      }
      public Builder ClearRecorders() {
        PrepareBuilder();
        result.recorders_.Clear();
        return this;
      }
    }
    static feedback() {
      object.ReferenceEquals(global::FrameWork.Data.Network.Input.Record.NetworkInputRecordFeedback.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class state_data : pb::GeneratedMessageLite<state_data, state_data.Builder> {
        private state_data() { }
        private static readonly state_data defaultInstance = new state_data().MakeReadOnly();
        private static readonly string[] _stateDataFieldNames = new string[] { "enabled", "frame_rate_den", "frame_rate_num", "gain", "last_timecode", "ndi_capability_msg", "ndi_video4_c_c", "num_frames", "on", "path", "start_timecode", "vu_level" };
        private static readonly uint[] _stateDataFieldTags = new uint[] { 8, 40, 32, 77, 56, 98, 88, 64, 16, 26, 48, 85 };
        public static state_data DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override state_data DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override state_data ThisMessage {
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
        
        public const int OnFieldNumber = 2;
        private bool hasOn;
        private bool on_ = false;
        public bool HasOn {
          get { return hasOn; }
        }
        public bool On {
          get { return on_; }
        }
        
        public const int PathFieldNumber = 3;
        private bool hasPath;
        private string path_ = "";
        public bool HasPath {
          get { return hasPath; }
        }
        public string Path {
          get { return path_; }
        }
        
        public const int FrameRateNumFieldNumber = 4;
        private bool hasFrameRateNum;
        private int frameRateNum_ = 0;
        public bool HasFrameRateNum {
          get { return hasFrameRateNum; }
        }
        public int FrameRateNum {
          get { return frameRateNum_; }
        }
        
        public const int FrameRateDenFieldNumber = 5;
        private bool hasFrameRateDen;
        private int frameRateDen_ = 0;
        public bool HasFrameRateDen {
          get { return hasFrameRateDen; }
        }
        public int FrameRateDen {
          get { return frameRateDen_; }
        }
        
        public const int StartTimecodeFieldNumber = 6;
        private bool hasStartTimecode;
        private long startTimecode_ = 0L;
        public bool HasStartTimecode {
          get { return hasStartTimecode; }
        }
        public long StartTimecode {
          get { return startTimecode_; }
        }
        
        public const int LastTimecodeFieldNumber = 7;
        private bool hasLastTimecode;
        private long lastTimecode_ = 0L;
        public bool HasLastTimecode {
          get { return hasLastTimecode; }
        }
        public long LastTimecode {
          get { return lastTimecode_; }
        }
        
        public const int NumFramesFieldNumber = 8;
        private bool hasNumFrames;
        private long numFrames_ = 0L;
        public bool HasNumFrames {
          get { return hasNumFrames; }
        }
        public long NumFrames {
          get { return numFrames_; }
        }
        
        public const int GainFieldNumber = 9;
        private bool hasGain;
        private float gain_ = 0F;
        public bool HasGain {
          get { return hasGain; }
        }
        public float Gain {
          get { return gain_; }
        }
        
        public const int VuLevelFieldNumber = 10;
        private bool hasVuLevel;
        private float vuLevel_ = 0F;
        public bool HasVuLevel {
          get { return hasVuLevel; }
        }
        public float VuLevel {
          get { return vuLevel_; }
        }
        
        public const int NdiVideo4CCFieldNumber = 11;
        private bool hasNdiVideo4CC;
        private uint ndiVideo4CC_ = 0;
        public bool HasNdiVideo4CC {
          get { return hasNdiVideo4CC; }
        }
        public uint NdiVideo4CC {
          get { return ndiVideo4CC_; }
        }
        
        public const int NdiCapabilityMsgFieldNumber = 12;
        private bool hasNdiCapabilityMsg;
        private string ndiCapabilityMsg_ = "";
        public bool HasNdiCapabilityMsg {
          get { return hasNdiCapabilityMsg; }
        }
        public string NdiCapabilityMsg {
          get { return ndiCapabilityMsg_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _stateDataFieldNames;
          if (hasEnabled) {
            output.WriteBool(1, field_names[0], Enabled);
          }
          if (hasOn) {
            output.WriteBool(2, field_names[8], On);
          }
          if (hasPath) {
            output.WriteString(3, field_names[9], Path);
          }
          if (hasFrameRateNum) {
            output.WriteInt32(4, field_names[2], FrameRateNum);
          }
          if (hasFrameRateDen) {
            output.WriteInt32(5, field_names[1], FrameRateDen);
          }
          if (hasStartTimecode) {
            output.WriteInt64(6, field_names[10], StartTimecode);
          }
          if (hasLastTimecode) {
            output.WriteInt64(7, field_names[4], LastTimecode);
          }
          if (hasNumFrames) {
            output.WriteInt64(8, field_names[7], NumFrames);
          }
          if (hasGain) {
            output.WriteFloat(9, field_names[3], Gain);
          }
          if (hasVuLevel) {
            output.WriteFloat(10, field_names[11], VuLevel);
          }
          if (hasNdiVideo4CC) {
            output.WriteUInt32(11, field_names[6], NdiVideo4CC);
          }
          if (hasNdiCapabilityMsg) {
            output.WriteString(12, field_names[5], NdiCapabilityMsg);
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
            if (hasOn) {
              size += pb::CodedOutputStream.ComputeBoolSize(2, On);
            }
            if (hasPath) {
              size += pb::CodedOutputStream.ComputeStringSize(3, Path);
            }
            if (hasFrameRateNum) {
              size += pb::CodedOutputStream.ComputeInt32Size(4, FrameRateNum);
            }
            if (hasFrameRateDen) {
              size += pb::CodedOutputStream.ComputeInt32Size(5, FrameRateDen);
            }
            if (hasStartTimecode) {
              size += pb::CodedOutputStream.ComputeInt64Size(6, StartTimecode);
            }
            if (hasLastTimecode) {
              size += pb::CodedOutputStream.ComputeInt64Size(7, LastTimecode);
            }
            if (hasNumFrames) {
              size += pb::CodedOutputStream.ComputeInt64Size(8, NumFrames);
            }
            if (hasGain) {
              size += pb::CodedOutputStream.ComputeFloatSize(9, Gain);
            }
            if (hasVuLevel) {
              size += pb::CodedOutputStream.ComputeFloatSize(10, VuLevel);
            }
            if (hasNdiVideo4CC) {
              size += pb::CodedOutputStream.ComputeUInt32Size(11, NdiVideo4CC);
            }
            if (hasNdiCapabilityMsg) {
              size += pb::CodedOutputStream.ComputeStringSize(12, NdiCapabilityMsg);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          if (hasOn) hash ^= on_.GetHashCode();
          if (hasPath) hash ^= path_.GetHashCode();
          if (hasFrameRateNum) hash ^= frameRateNum_.GetHashCode();
          if (hasFrameRateDen) hash ^= frameRateDen_.GetHashCode();
          if (hasStartTimecode) hash ^= startTimecode_.GetHashCode();
          if (hasLastTimecode) hash ^= lastTimecode_.GetHashCode();
          if (hasNumFrames) hash ^= numFrames_.GetHashCode();
          if (hasGain) hash ^= gain_.GetHashCode();
          if (hasVuLevel) hash ^= vuLevel_.GetHashCode();
          if (hasNdiVideo4CC) hash ^= ndiVideo4CC_.GetHashCode();
          if (hasNdiCapabilityMsg) hash ^= ndiCapabilityMsg_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          state_data other = obj as state_data;
          if (other == null) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          if (hasOn != other.hasOn || (hasOn && !on_.Equals(other.on_))) return false;
          if (hasPath != other.hasPath || (hasPath && !path_.Equals(other.path_))) return false;
          if (hasFrameRateNum != other.hasFrameRateNum || (hasFrameRateNum && !frameRateNum_.Equals(other.frameRateNum_))) return false;
          if (hasFrameRateDen != other.hasFrameRateDen || (hasFrameRateDen && !frameRateDen_.Equals(other.frameRateDen_))) return false;
          if (hasStartTimecode != other.hasStartTimecode || (hasStartTimecode && !startTimecode_.Equals(other.startTimecode_))) return false;
          if (hasLastTimecode != other.hasLastTimecode || (hasLastTimecode && !lastTimecode_.Equals(other.lastTimecode_))) return false;
          if (hasNumFrames != other.hasNumFrames || (hasNumFrames && !numFrames_.Equals(other.numFrames_))) return false;
          if (hasGain != other.hasGain || (hasGain && !gain_.Equals(other.gain_))) return false;
          if (hasVuLevel != other.hasVuLevel || (hasVuLevel && !vuLevel_.Equals(other.vuLevel_))) return false;
          if (hasNdiVideo4CC != other.hasNdiVideo4CC || (hasNdiVideo4CC && !ndiVideo4CC_.Equals(other.ndiVideo4CC_))) return false;
          if (hasNdiCapabilityMsg != other.hasNdiCapabilityMsg || (hasNdiCapabilityMsg && !ndiCapabilityMsg_.Equals(other.ndiCapabilityMsg_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("enabled", hasEnabled, enabled_, writer);
          PrintField("on", hasOn, on_, writer);
          PrintField("path", hasPath, path_, writer);
          PrintField("frame_rate_num", hasFrameRateNum, frameRateNum_, writer);
          PrintField("frame_rate_den", hasFrameRateDen, frameRateDen_, writer);
          PrintField("start_timecode", hasStartTimecode, startTimecode_, writer);
          PrintField("last_timecode", hasLastTimecode, lastTimecode_, writer);
          PrintField("num_frames", hasNumFrames, numFrames_, writer);
          PrintField("gain", hasGain, gain_, writer);
          PrintField("vu_level", hasVuLevel, vuLevel_, writer);
          PrintField("ndi_video4_c_c", hasNdiVideo4CC, ndiVideo4CC_, writer);
          PrintField("ndi_capability_msg", hasNdiCapabilityMsg, ndiCapabilityMsg_, writer);
        }
        
        public static state_data ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static state_data ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static state_data ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static state_data ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static state_data ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static state_data ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static state_data ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static state_data ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static state_data ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static state_data ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private state_data MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(state_data prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<state_data, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(state_data cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private state_data result;
          
          private state_data PrepareBuilder() {
            if (resultIsReadOnly) {
              state_data original = result;
              result = new state_data();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override state_data MessageBeingBuilt {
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
          
          public override state_data DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data.DefaultInstance; }
          }
          
          public override state_data BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is state_data) {
              return MergeFrom((state_data) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(state_data other) {
            if (other == global::FrameWork.Data.Network.Input.Record.feedback.Types.state_data.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
            if (other.HasOn) {
              On = other.On;
            }
            if (other.HasPath) {
              Path = other.Path;
            }
            if (other.HasFrameRateNum) {
              FrameRateNum = other.FrameRateNum;
            }
            if (other.HasFrameRateDen) {
              FrameRateDen = other.FrameRateDen;
            }
            if (other.HasStartTimecode) {
              StartTimecode = other.StartTimecode;
            }
            if (other.HasLastTimecode) {
              LastTimecode = other.LastTimecode;
            }
            if (other.HasNumFrames) {
              NumFrames = other.NumFrames;
            }
            if (other.HasGain) {
              Gain = other.Gain;
            }
            if (other.HasVuLevel) {
              VuLevel = other.VuLevel;
            }
            if (other.HasNdiVideo4CC) {
              NdiVideo4CC = other.NdiVideo4CC;
            }
            if (other.HasNdiCapabilityMsg) {
              NdiCapabilityMsg = other.NdiCapabilityMsg;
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
                int field_ordinal = global::System.Array.BinarySearch(_stateDataFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _stateDataFieldTags[field_ordinal];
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
                case 16: {
                  result.hasOn = input.ReadBool(ref result.on_);
                  break;
                }
                case 26: {
                  result.hasPath = input.ReadString(ref result.path_);
                  break;
                }
                case 32: {
                  result.hasFrameRateNum = input.ReadInt32(ref result.frameRateNum_);
                  break;
                }
                case 40: {
                  result.hasFrameRateDen = input.ReadInt32(ref result.frameRateDen_);
                  break;
                }
                case 48: {
                  result.hasStartTimecode = input.ReadInt64(ref result.startTimecode_);
                  break;
                }
                case 56: {
                  result.hasLastTimecode = input.ReadInt64(ref result.lastTimecode_);
                  break;
                }
                case 64: {
                  result.hasNumFrames = input.ReadInt64(ref result.numFrames_);
                  break;
                }
                case 77: {
                  result.hasGain = input.ReadFloat(ref result.gain_);
                  break;
                }
                case 85: {
                  result.hasVuLevel = input.ReadFloat(ref result.vuLevel_);
                  break;
                }
                case 88: {
                  result.hasNdiVideo4CC = input.ReadUInt32(ref result.ndiVideo4CC_);
                  break;
                }
                case 98: {
                  result.hasNdiCapabilityMsg = input.ReadString(ref result.ndiCapabilityMsg_);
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
          
          public bool HasOn {
            get { return result.hasOn; }
          }
          public bool On {
            get { return result.On; }
            set { SetOn(value); }
          }
          public Builder SetOn(bool value) {
            PrepareBuilder();
            result.hasOn = true;
            result.on_ = value;
            return this;
          }
          public Builder ClearOn() {
            PrepareBuilder();
            result.hasOn = false;
            result.on_ = false;
            return this;
          }
          
          public bool HasPath {
            get { return result.hasPath; }
          }
          public string Path {
            get { return result.Path; }
            set { SetPath(value); }
          }
          public Builder SetPath(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasPath = true;
            result.path_ = value;
            return this;
          }
          public Builder ClearPath() {
            PrepareBuilder();
            result.hasPath = false;
            result.path_ = "";
            return this;
          }
          
          public bool HasFrameRateNum {
            get { return result.hasFrameRateNum; }
          }
          public int FrameRateNum {
            get { return result.FrameRateNum; }
            set { SetFrameRateNum(value); }
          }
          public Builder SetFrameRateNum(int value) {
            PrepareBuilder();
            result.hasFrameRateNum = true;
            result.frameRateNum_ = value;
            return this;
          }
          public Builder ClearFrameRateNum() {
            PrepareBuilder();
            result.hasFrameRateNum = false;
            result.frameRateNum_ = 0;
            return this;
          }
          
          public bool HasFrameRateDen {
            get { return result.hasFrameRateDen; }
          }
          public int FrameRateDen {
            get { return result.FrameRateDen; }
            set { SetFrameRateDen(value); }
          }
          public Builder SetFrameRateDen(int value) {
            PrepareBuilder();
            result.hasFrameRateDen = true;
            result.frameRateDen_ = value;
            return this;
          }
          public Builder ClearFrameRateDen() {
            PrepareBuilder();
            result.hasFrameRateDen = false;
            result.frameRateDen_ = 0;
            return this;
          }
          
          public bool HasStartTimecode {
            get { return result.hasStartTimecode; }
          }
          public long StartTimecode {
            get { return result.StartTimecode; }
            set { SetStartTimecode(value); }
          }
          public Builder SetStartTimecode(long value) {
            PrepareBuilder();
            result.hasStartTimecode = true;
            result.startTimecode_ = value;
            return this;
          }
          public Builder ClearStartTimecode() {
            PrepareBuilder();
            result.hasStartTimecode = false;
            result.startTimecode_ = 0L;
            return this;
          }
          
          public bool HasLastTimecode {
            get { return result.hasLastTimecode; }
          }
          public long LastTimecode {
            get { return result.LastTimecode; }
            set { SetLastTimecode(value); }
          }
          public Builder SetLastTimecode(long value) {
            PrepareBuilder();
            result.hasLastTimecode = true;
            result.lastTimecode_ = value;
            return this;
          }
          public Builder ClearLastTimecode() {
            PrepareBuilder();
            result.hasLastTimecode = false;
            result.lastTimecode_ = 0L;
            return this;
          }
          
          public bool HasNumFrames {
            get { return result.hasNumFrames; }
          }
          public long NumFrames {
            get { return result.NumFrames; }
            set { SetNumFrames(value); }
          }
          public Builder SetNumFrames(long value) {
            PrepareBuilder();
            result.hasNumFrames = true;
            result.numFrames_ = value;
            return this;
          }
          public Builder ClearNumFrames() {
            PrepareBuilder();
            result.hasNumFrames = false;
            result.numFrames_ = 0L;
            return this;
          }
          
          public bool HasGain {
            get { return result.hasGain; }
          }
          public float Gain {
            get { return result.Gain; }
            set { SetGain(value); }
          }
          public Builder SetGain(float value) {
            PrepareBuilder();
            result.hasGain = true;
            result.gain_ = value;
            return this;
          }
          public Builder ClearGain() {
            PrepareBuilder();
            result.hasGain = false;
            result.gain_ = 0F;
            return this;
          }
          
          public bool HasVuLevel {
            get { return result.hasVuLevel; }
          }
          public float VuLevel {
            get { return result.VuLevel; }
            set { SetVuLevel(value); }
          }
          public Builder SetVuLevel(float value) {
            PrepareBuilder();
            result.hasVuLevel = true;
            result.vuLevel_ = value;
            return this;
          }
          public Builder ClearVuLevel() {
            PrepareBuilder();
            result.hasVuLevel = false;
            result.vuLevel_ = 0F;
            return this;
          }
          
          public bool HasNdiVideo4CC {
            get { return result.hasNdiVideo4CC; }
          }
          public uint NdiVideo4CC {
            get { return result.NdiVideo4CC; }
            set { SetNdiVideo4CC(value); }
          }
          public Builder SetNdiVideo4CC(uint value) {
            PrepareBuilder();
            result.hasNdiVideo4CC = true;
            result.ndiVideo4CC_ = value;
            return this;
          }
          public Builder ClearNdiVideo4CC() {
            PrepareBuilder();
            result.hasNdiVideo4CC = false;
            result.ndiVideo4CC_ = 0;
            return this;
          }
          
          public bool HasNdiCapabilityMsg {
            get { return result.hasNdiCapabilityMsg; }
          }
          public string NdiCapabilityMsg {
            get { return result.NdiCapabilityMsg; }
            set { SetNdiCapabilityMsg(value); }
          }
          public Builder SetNdiCapabilityMsg(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasNdiCapabilityMsg = true;
            result.ndiCapabilityMsg_ = value;
            return this;
          }
          public Builder ClearNdiCapabilityMsg() {
            PrepareBuilder();
            result.hasNdiCapabilityMsg = false;
            result.ndiCapabilityMsg_ = "";
            return this;
          }
        }
        static state_data() {
          object.ReferenceEquals(global::FrameWork.Data.Network.Input.Record.NetworkInputRecordFeedback.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
