#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.AudioControl {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class AudioControlConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static AudioControlConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "input" };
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
    
    public const int InputFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type> input_ = new pbc::PopsicleList<global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type>();
    public scg::IList<global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type> InputList {
      get { return input_; }
    }
    public int InputCount {
      get { return input_.Count; }
    }
    public global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type GetInput(int index) {
      return input_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (input_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], input_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type element in InputList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type i in input_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if(input_.Count != other.input_.Count) return false;
      for (int ix=0; ix < input_.Count; ix++)
        if(!input_[ix].Equals(other.input_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("input", input_, writer);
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
      input_.MakeReadOnly();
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
        get { return global::FrameWork.Data.AudioControl.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.AudioControl.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.input_.Count != 0) {
          result.input_.Add(other.input_);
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
              input.ReadMessageArray(tag, field_name, result.input_, global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type> InputList {
        get { return PrepareBuilder().input_; }
      }
      public int InputCount {
        get { return result.InputCount; }
      }
      public global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type GetInput(int index) {
        return result.GetInput(index);
      }
      public Builder SetInput(int index, global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.input_[index] = value;
        return this;
      }
      public Builder SetInput(int index, global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.input_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddInput(global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.input_.Add(value);
        return this;
      }
      public Builder AddInput(global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.input_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeInput(scg::IEnumerable<global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type> values) {
        PrepareBuilder();
        result.input_.Add(values);
        return this;
      }
      public Builder ClearInput() {
        PrepareBuilder();
        result.input_.Clear();
        return this;
      }
    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.AudioControl.AudioControlConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class input_stream_type : pb::GeneratedMessageLite<input_stream_type, input_stream_type.Builder> {
        private input_stream_type() { }
        private static readonly input_stream_type defaultInstance = new input_stream_type().MakeReadOnly();
        private static readonly string[] _inputStreamTypeFieldNames = new string[] { "audio_level", "mute" };
        private static readonly uint[] _inputStreamTypeFieldTags = new uint[] { 13, 16 };
        public static input_stream_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override input_stream_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override input_stream_type ThisMessage {
          get { return this; }
        }
        
        public const int AudioLevelFieldNumber = 1;
        private pbc::PopsicleList<float> audioLevel_ = new pbc::PopsicleList<float>();
        public scg::IList<float> AudioLevelList {
          get { return audioLevel_; }
        }
        public int AudioLevelCount {
          get { return audioLevel_.Count; }
        }
        public float GetAudioLevel(int index) {
          return audioLevel_[index];
        }
        
        public const int MuteFieldNumber = 2;
        private pbc::PopsicleList<bool> mute_ = new pbc::PopsicleList<bool>();
        public scg::IList<bool> MuteList {
          get { return mute_; }
        }
        public int MuteCount {
          get { return mute_.Count; }
        }
        public bool GetMute(int index) {
          return mute_[index];
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _inputStreamTypeFieldNames;
          if (audioLevel_.Count > 0) {
            output.WriteFloatArray(1, field_names[0], audioLevel_);
          }
          if (mute_.Count > 0) {
            output.WriteBoolArray(2, field_names[1], mute_);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            {
              int dataSize = 0;
              dataSize = 4 * audioLevel_.Count;
              size += dataSize;
              size += 1 * audioLevel_.Count;
            }
            {
              int dataSize = 0;
              dataSize = 1 * mute_.Count;
              size += dataSize;
              size += 1 * mute_.Count;
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          foreach(float i in audioLevel_)
            hash ^= i.GetHashCode();
          foreach(bool i in mute_)
            hash ^= i.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          input_stream_type other = obj as input_stream_type;
          if (other == null) return false;
          if(audioLevel_.Count != other.audioLevel_.Count) return false;
          for (int ix=0; ix < audioLevel_.Count; ix++)
            if(!audioLevel_[ix].Equals(other.audioLevel_[ix])) return false;
          if(mute_.Count != other.mute_.Count) return false;
          for (int ix=0; ix < mute_.Count; ix++)
            if(!mute_[ix].Equals(other.mute_[ix])) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("audio_level", audioLevel_, writer);
          PrintField("mute", mute_, writer);
        }
        
        public static input_stream_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static input_stream_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static input_stream_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static input_stream_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static input_stream_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static input_stream_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static input_stream_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static input_stream_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static input_stream_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static input_stream_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private input_stream_type MakeReadOnly() {
          audioLevel_.MakeReadOnly();
          mute_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(input_stream_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<input_stream_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(input_stream_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private input_stream_type result;
          
          private input_stream_type PrepareBuilder() {
            if (resultIsReadOnly) {
              input_stream_type original = result;
              result = new input_stream_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override input_stream_type MessageBeingBuilt {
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
          
          public override input_stream_type DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type.DefaultInstance; }
          }
          
          public override input_stream_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is input_stream_type) {
              return MergeFrom((input_stream_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(input_stream_type other) {
            if (other == global::FrameWork.Data.AudioControl.configuration.Types.input_stream_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.audioLevel_.Count != 0) {
              result.audioLevel_.Add(other.audioLevel_);
            }
            if (other.mute_.Count != 0) {
              result.mute_.Add(other.mute_);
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
                int field_ordinal = global::System.Array.BinarySearch(_inputStreamTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _inputStreamTypeFieldTags[field_ordinal];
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
                case 10:
                case 13: {
                  input.ReadFloatArray(tag, field_name, result.audioLevel_);
                  break;
                }
                case 18:
                case 16: {
                  input.ReadBoolArray(tag, field_name, result.mute_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public pbc::IPopsicleList<float> AudioLevelList {
            get { return PrepareBuilder().audioLevel_; }
          }
          public int AudioLevelCount {
            get { return result.AudioLevelCount; }
          }
          public float GetAudioLevel(int index) {
            return result.GetAudioLevel(index);
          }
          public Builder SetAudioLevel(int index, float value) {
            PrepareBuilder();
            result.audioLevel_[index] = value;
            return this;
          }
          public Builder AddAudioLevel(float value) {
            PrepareBuilder();
            result.audioLevel_.Add(value);
            return this;
          }
          public Builder AddRangeAudioLevel(scg::IEnumerable<float> values) {
            PrepareBuilder();
            result.audioLevel_.Add(values);
            return this;
          }
          public Builder ClearAudioLevel() {
            PrepareBuilder();
            result.audioLevel_.Clear();
            return this;
          }
          
          public pbc::IPopsicleList<bool> MuteList {
            get { return PrepareBuilder().mute_; }
          }
          public int MuteCount {
            get { return result.MuteCount; }
          }
          public bool GetMute(int index) {
            return result.GetMute(index);
          }
          public Builder SetMute(int index, bool value) {
            PrepareBuilder();
            result.mute_[index] = value;
            return this;
          }
          public Builder AddMute(bool value) {
            PrepareBuilder();
            result.mute_.Add(value);
            return this;
          }
          public Builder AddRangeMute(scg::IEnumerable<bool> values) {
            PrepareBuilder();
            result.mute_.Add(values);
            return this;
          }
          public Builder ClearMute() {
            PrepareBuilder();
            result.mute_.Clear();
            return this;
          }
        }
        static input_stream_type() {
          object.ReferenceEquals(global::FrameWork.Data.AudioControl.AudioControlConfiguration.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
