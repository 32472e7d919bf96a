#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Timecode.Input {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class TimecodeInputConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static TimecodeInputConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "inputs" };
    private static readonly uint[] _configurationFieldTags = new uint[] { 10 };
    public static configuration DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override configuration ThisMessage {
      get { return this; }
    }
    
    public const int InputsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Timecode.Input.configuration.Types.input_type> inputs_ = new pbc::PopsicleList<global::FrameWork.Data.Timecode.Input.configuration.Types.input_type>();
    public scg::IList<global::FrameWork.Data.Timecode.Input.configuration.Types.input_type> InputsList {
      get { return inputs_; }
    }
    public int InputsCount {
      get { return inputs_.Count; }
    }
    public global::FrameWork.Data.Timecode.Input.configuration.Types.input_type GetInputs(int index) {
      return inputs_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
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
        foreach (global::FrameWork.Data.Timecode.Input.configuration.Types.input_type element in InputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Timecode.Input.configuration.Types.input_type i in inputs_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if(inputs_.Count != other.inputs_.Count) return false;
      for (int ix=0; ix < inputs_.Count; ix++)
        if(!inputs_[ix].Equals(other.inputs_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("inputs", inputs_, writer);
    }
    
    public static configuration ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static configuration ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static configuration ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static configuration ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static configuration ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static configuration ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static configuration ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static configuration ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static configuration ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static configuration ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private configuration MakeReadOnly() {
      inputs_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(configuration prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<configuration, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(configuration cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private configuration result;
      
      private configuration PrepareBuilder() {
        if (resultIsReadOnly) {
          configuration original = result;
          result = new configuration();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override configuration MessageBeingBuilt {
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
      
      public override configuration DefaultInstanceForType {
        get { return global::FrameWork.Data.Timecode.Input.configuration.DefaultInstance; }
      }
      
      public override configuration BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is configuration) {
          return MergeFrom((configuration) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(configuration other) {
        if (other == global::FrameWork.Data.Timecode.Input.configuration.DefaultInstance) return this;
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
            int field_ordinal = global::System.Array.BinarySearch(_configurationFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _configurationFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.inputs_, global::FrameWork.Data.Timecode.Input.configuration.Types.input_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Timecode.Input.configuration.Types.input_type> InputsList {
        get { return PrepareBuilder().inputs_; }
      }
      public int InputsCount {
        get { return result.InputsCount; }
      }
      public global::FrameWork.Data.Timecode.Input.configuration.Types.input_type GetInputs(int index) {
        return result.GetInputs(index);
      }
      public Builder SetInputs(int index, global::FrameWork.Data.Timecode.Input.configuration.Types.input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.inputs_[index] = value;
        return this;
      }
      public Builder SetInputs(int index, global::FrameWork.Data.Timecode.Input.configuration.Types.input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.inputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddInputs(global::FrameWork.Data.Timecode.Input.configuration.Types.input_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.inputs_.Add(value);
        return this;
      }
      public Builder AddInputs(global::FrameWork.Data.Timecode.Input.configuration.Types.input_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.inputs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeInputs(scg::IEnumerable<global::FrameWork.Data.Timecode.Input.configuration.Types.input_type> values) {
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
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.Timecode.Input.TimecodeInputConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      public enum e_timecode_source {
        E_TIMECODE_SOURCE_AUTO = 0,
        systemclock = 1,
        embedded = 2,
        external_video = 3,
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class input_type : pb::GeneratedMessageLite<input_type, input_type.Builder> {
        private input_type() { }
        private static readonly input_type defaultInstance = new input_type().MakeReadOnly();
        private static readonly string[] _inputTypeFieldNames = new string[] { "source", "source_num" };
        private static readonly uint[] _inputTypeFieldTags = new uint[] { 8, 16 };
        public static input_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override input_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override input_type ThisMessage {
          get { return this; }
        }
        
        public const int SourceFieldNumber = 1;
        private bool hasSource;
        private global::FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source source_ = global::FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source.E_TIMECODE_SOURCE_AUTO;
        public bool HasSource {
          get { return hasSource; }
        }
        public global::FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source Source {
          get { return source_; }
        }
        
        public const int SourceNumFieldNumber = 2;
        private bool hasSourceNum;
        private int sourceNum_ = 0;
        public bool HasSourceNum {
          get { return hasSourceNum; }
        }
        public int SourceNum {
          get { return sourceNum_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _inputTypeFieldNames;
          if (hasSource) {
            output.WriteEnum(1, field_names[0], (int) Source, Source);
          }
          if (hasSourceNum) {
            output.WriteInt32(2, field_names[1], SourceNum);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasSource) {
              size += pb::CodedOutputStream.ComputeEnumSize(1, (int) Source);
            }
            if (hasSourceNum) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, SourceNum);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasSource) hash ^= source_.GetHashCode();
          if (hasSourceNum) hash ^= sourceNum_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          input_type other = obj as input_type;
          if (other == null) return false;
          if (hasSource != other.hasSource || (hasSource && !source_.Equals(other.source_))) return false;
          if (hasSourceNum != other.hasSourceNum || (hasSourceNum && !sourceNum_.Equals(other.sourceNum_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("source", hasSource, source_, writer);
          PrintField("source_num", hasSourceNum, sourceNum_, writer);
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
            get { return global::FrameWork.Data.Timecode.Input.configuration.Types.input_type.DefaultInstance; }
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
            if (other == global::FrameWork.Data.Timecode.Input.configuration.Types.input_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasSource) {
              Source = other.Source;
            }
            if (other.HasSourceNum) {
              SourceNum = other.SourceNum;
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
                  if(input.ReadEnum(ref result.source_, out unknown)) {
                    result.hasSource = true;
                  }
                  break;
                }
                case 16: {
                  result.hasSourceNum = input.ReadInt32(ref result.sourceNum_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasSource {
            get { return result.hasSource; }
          }
          public global::FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source Source {
            get { return result.Source; }
            set { SetSource(value); }
          }
          public Builder SetSource(global::FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source value) {
            PrepareBuilder();
            result.hasSource = true;
            result.source_ = value;
            return this;
          }
          public Builder ClearSource() {
            PrepareBuilder();
            result.hasSource = false;
            result.source_ = global::FrameWork.Data.Timecode.Input.configuration.Types.e_timecode_source.E_TIMECODE_SOURCE_AUTO;
            return this;
          }
          
          public bool HasSourceNum {
            get { return result.hasSourceNum; }
          }
          public int SourceNum {
            get { return result.SourceNum; }
            set { SetSourceNum(value); }
          }
          public Builder SetSourceNum(int value) {
            PrepareBuilder();
            result.hasSourceNum = true;
            result.sourceNum_ = value;
            return this;
          }
          public Builder ClearSourceNum() {
            PrepareBuilder();
            result.hasSourceNum = false;
            result.sourceNum_ = 0;
            return this;
          }
        }
        static input_type() {
          object.ReferenceEquals(global::FrameWork.Data.Timecode.Input.TimecodeInputConfiguration.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
