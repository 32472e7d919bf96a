#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.AudioMixer {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class AudioMixerVuMeters {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static AudioMixerVuMeters() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class vu_meters : pb::GeneratedMessageLite<vu_meters, vu_meters.Builder> {
    private vu_meters() { }
    private static readonly vu_meters defaultInstance = new vu_meters().MakeReadOnly();
    private static readonly string[] _vuMetersFieldNames = new string[] { "input", "output" };
    private static readonly uint[] _vuMetersFieldTags = new uint[] { 10, 18 };
    public static vu_meters DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override vu_meters DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override vu_meters ThisMessage {
      get { return this; }
    }
    
    public const int InputFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> input_ = new pbc::PopsicleList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level>();
    public scg::IList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> InputList {
      get { return input_; }
    }
    public int InputCount {
      get { return input_.Count; }
    }
    public global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level GetInput(int index) {
      return input_[index];
    }
    
    public const int OutputFieldNumber = 2;
    private pbc::PopsicleList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> output_ = new pbc::PopsicleList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level>();
    public scg::IList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> OutputList {
      get { return output_; }
    }
    public int OutputCount {
      get { return output_.Count; }
    }
    public global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level GetOutput(int index) {
      return output_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _vuMetersFieldNames;
      if (input_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], input_);
      }
      if (output_.Count > 0) {
        output.WriteMessageArray(2, field_names[1], output_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level element in InputList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        foreach (global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level element in OutputList) {
          size += pb::CodedOutputStream.ComputeMessageSize(2, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level i in input_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level i in output_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      vu_meters other = obj as vu_meters;
      if (other == null) return false;
      if(input_.Count != other.input_.Count) return false;
      for (int ix=0; ix < input_.Count; ix++)
        if(!input_[ix].Equals(other.input_[ix])) return false;
      if(output_.Count != other.output_.Count) return false;
      for (int ix=0; ix < output_.Count; ix++)
        if(!output_[ix].Equals(other.output_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("input", input_, writer);
      PrintField("output", output_, writer);
    }
    
    public static vu_meters ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static vu_meters ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static vu_meters ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static vu_meters ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static vu_meters ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static vu_meters ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static vu_meters ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static vu_meters ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static vu_meters ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static vu_meters ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private vu_meters MakeReadOnly() {
      input_.MakeReadOnly();
      output_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(vu_meters prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<vu_meters, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(vu_meters cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private vu_meters result;
      
      private vu_meters PrepareBuilder() {
        if (resultIsReadOnly) {
          vu_meters original = result;
          result = new vu_meters();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override vu_meters MessageBeingBuilt {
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
      
      public override vu_meters DefaultInstanceForType {
        get { return global::FrameWork.Data.AudioMixer.vu_meters.DefaultInstance; }
      }
      
      public override vu_meters BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is vu_meters) {
          return MergeFrom((vu_meters) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(vu_meters other) {
        if (other == global::FrameWork.Data.AudioMixer.vu_meters.DefaultInstance) return this;
        PrepareBuilder();
        if (other.input_.Count != 0) {
          result.input_.Add(other.input_);
        }
        if (other.output_.Count != 0) {
          result.output_.Add(other.output_);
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
            int field_ordinal = global::System.Array.BinarySearch(_vuMetersFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _vuMetersFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.input_, global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.DefaultInstance, extensionRegistry);
              break;
            }
            case 18: {
              input.ReadMessageArray(tag, field_name, result.output_, global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> InputList {
        get { return PrepareBuilder().input_; }
      }
      public int InputCount {
        get { return result.InputCount; }
      }
      public global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level GetInput(int index) {
        return result.GetInput(index);
      }
      public Builder SetInput(int index, global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.input_[index] = value;
        return this;
      }
      public Builder SetInput(int index, global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.input_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddInput(global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.input_.Add(value);
        return this;
      }
      public Builder AddInput(global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.input_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeInput(scg::IEnumerable<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> values) {
        PrepareBuilder();
        result.input_.Add(values);
        return this;
      }
      public Builder ClearInput() {
        PrepareBuilder();
        result.input_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> OutputList {
        get { return PrepareBuilder().output_; }
      }
      public int OutputCount {
        get { return result.OutputCount; }
      }
      public global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level GetOutput(int index) {
        return result.GetOutput(index);
      }
      public Builder SetOutput(int index, global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.output_[index] = value;
        return this;
      }
      public Builder SetOutput(int index, global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.output_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddOutput(global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.output_.Add(value);
        return this;
      }
      public Builder AddOutput(global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.output_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeOutput(scg::IEnumerable<global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level> values) {
        PrepareBuilder();
        result.output_.Add(values);
        return this;
      }
      public Builder ClearOutput() {
        PrepareBuilder();
        result.output_.Clear();
        return this;
      }
    }
    static vu_meters() {
      object.ReferenceEquals(global::FrameWork.Data.AudioMixer.AudioMixerVuMeters.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class vu_level : pb::GeneratedMessageLite<vu_level, vu_level.Builder> {
        private vu_level() { }
        private static readonly vu_level defaultInstance = new vu_level().MakeReadOnly();
        private static readonly string[] _vuLevelFieldNames = new string[] { "is_muted", "level" };
        private static readonly uint[] _vuLevelFieldTags = new uint[] { 16, 13 };
        public static vu_level DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override vu_level DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override vu_level ThisMessage {
          get { return this; }
        }
        
        public const int LevelFieldNumber = 1;
        private pbc::PopsicleList<float> level_ = new pbc::PopsicleList<float>();
        public scg::IList<float> LevelList {
          get { return level_; }
        }
        public int LevelCount {
          get { return level_.Count; }
        }
        public float GetLevel(int index) {
          return level_[index];
        }
        
        public const int IsMutedFieldNumber = 2;
        private bool hasIsMuted;
        private bool isMuted_;
        public bool HasIsMuted {
          get { return hasIsMuted; }
        }
        public bool IsMuted {
          get { return isMuted_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _vuLevelFieldNames;
          if (level_.Count > 0) {
            output.WriteFloatArray(1, field_names[1], level_);
          }
          if (hasIsMuted) {
            output.WriteBool(2, field_names[0], IsMuted);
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
              dataSize = 4 * level_.Count;
              size += dataSize;
              size += 1 * level_.Count;
            }
            if (hasIsMuted) {
              size += pb::CodedOutputStream.ComputeBoolSize(2, IsMuted);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          foreach(float i in level_)
            hash ^= i.GetHashCode();
          if (hasIsMuted) hash ^= isMuted_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          vu_level other = obj as vu_level;
          if (other == null) return false;
          if(level_.Count != other.level_.Count) return false;
          for (int ix=0; ix < level_.Count; ix++)
            if(!level_[ix].Equals(other.level_[ix])) return false;
          if (hasIsMuted != other.hasIsMuted || (hasIsMuted && !isMuted_.Equals(other.isMuted_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("level", level_, writer);
          PrintField("is_muted", hasIsMuted, isMuted_, writer);
        }
        
        public static vu_level ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static vu_level ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static vu_level ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static vu_level ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static vu_level ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static vu_level ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static vu_level ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static vu_level ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static vu_level ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static vu_level ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private vu_level MakeReadOnly() {
          level_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(vu_level prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<vu_level, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(vu_level cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private vu_level result;
          
          private vu_level PrepareBuilder() {
            if (resultIsReadOnly) {
              vu_level original = result;
              result = new vu_level();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override vu_level MessageBeingBuilt {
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
          
          public override vu_level DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.DefaultInstance; }
          }
          
          public override vu_level BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is vu_level) {
              return MergeFrom((vu_level) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(vu_level other) {
            if (other == global::FrameWork.Data.AudioMixer.vu_meters.Types.vu_level.DefaultInstance) return this;
            PrepareBuilder();
            if (other.level_.Count != 0) {
              result.level_.Add(other.level_);
            }
            if (other.HasIsMuted) {
              IsMuted = other.IsMuted;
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
                int field_ordinal = global::System.Array.BinarySearch(_vuLevelFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _vuLevelFieldTags[field_ordinal];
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
                  input.ReadFloatArray(tag, field_name, result.level_);
                  break;
                }
                case 16: {
                  result.hasIsMuted = input.ReadBool(ref result.isMuted_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public pbc::IPopsicleList<float> LevelList {
            get { return PrepareBuilder().level_; }
          }
          public int LevelCount {
            get { return result.LevelCount; }
          }
          public float GetLevel(int index) {
            return result.GetLevel(index);
          }
          public Builder SetLevel(int index, float value) {
            PrepareBuilder();
            result.level_[index] = value;
            return this;
          }
          public Builder AddLevel(float value) {
            PrepareBuilder();
            result.level_.Add(value);
            return this;
          }
          public Builder AddRangeLevel(scg::IEnumerable<float> values) {
            PrepareBuilder();
            result.level_.Add(values);
            return this;
          }
          public Builder ClearLevel() {
            PrepareBuilder();
            result.level_.Clear();
            return this;
          }
          
          public bool HasIsMuted {
            get { return result.hasIsMuted; }
          }
          public bool IsMuted {
            get { return result.IsMuted; }
            set { SetIsMuted(value); }
          }
          public Builder SetIsMuted(bool value) {
            PrepareBuilder();
            result.hasIsMuted = true;
            result.isMuted_ = value;
            return this;
          }
          public Builder ClearIsMuted() {
            PrepareBuilder();
            result.hasIsMuted = false;
            result.isMuted_ = false;
            return this;
          }
        }
        static vu_level() {
          object.ReferenceEquals(global::FrameWork.Data.AudioMixer.AudioMixerVuMeters.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
