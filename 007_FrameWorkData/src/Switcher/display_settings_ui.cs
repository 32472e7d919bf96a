#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class SwitcherDisplaySettingsUi {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static SwitcherDisplaySettingsUi() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class display_settings_ui : pb::GeneratedMessageLite<display_settings_ui, display_settings_ui.Builder> {
    private display_settings_ui() { }
    private static readonly display_settings_ui defaultInstance = new display_settings_ui().MakeReadOnly();
    private static readonly string[] _displaySettingsUiFieldNames = new string[] { "scopes" };
    private static readonly uint[] _displaySettingsUiFieldTags = new uint[] { 10 };
    public static display_settings_ui DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override display_settings_ui DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override display_settings_ui ThisMessage {
      get { return this; }
    }
    
    public const int ScopesFieldNumber = 1;
    private bool hasScopes;
    private global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type scopes_;
    public bool HasScopes {
      get { return hasScopes; }
    }
    public global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type Scopes {
      get { return scopes_ ?? global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.DefaultInstance; }
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _displaySettingsUiFieldNames;
      if (hasScopes) {
        output.WriteMessage(1, field_names[0], Scopes);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        if (hasScopes) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, Scopes);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasScopes) hash ^= scopes_.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      display_settings_ui other = obj as display_settings_ui;
      if (other == null) return false;
      if (hasScopes != other.hasScopes || (hasScopes && !scopes_.Equals(other.scopes_))) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("scopes", hasScopes, scopes_, writer);
    }
    
    public static display_settings_ui ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static display_settings_ui ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static display_settings_ui ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static display_settings_ui ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static display_settings_ui ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static display_settings_ui ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static display_settings_ui ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static display_settings_ui ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static display_settings_ui ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static display_settings_ui ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private display_settings_ui MakeReadOnly() {
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(display_settings_ui prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<display_settings_ui, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(display_settings_ui cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private display_settings_ui result;
      
      private display_settings_ui PrepareBuilder() {
        if (resultIsReadOnly) {
          display_settings_ui original = result;
          result = new display_settings_ui();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override display_settings_ui MessageBeingBuilt {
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
      
      public override display_settings_ui DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.display_settings_ui.DefaultInstance; }
      }
      
      public override display_settings_ui BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is display_settings_ui) {
          return MergeFrom((display_settings_ui) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(display_settings_ui other) {
        if (other == global::FrameWork.Data.Switcher.display_settings_ui.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasScopes) {
          MergeScopes(other.Scopes);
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
            int field_ordinal = global::System.Array.BinarySearch(_displaySettingsUiFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _displaySettingsUiFieldTags[field_ordinal];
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
              global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.CreateBuilder();
              if (result.hasScopes) {
                subBuilder.MergeFrom(Scopes);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              Scopes = subBuilder.BuildPartial();
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public bool HasScopes {
        get { return result.hasScopes; }
      }
      public global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type Scopes {
        get { return result.Scopes; }
        set { SetScopes(value); }
      }
      public Builder SetScopes(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasScopes = true;
        result.scopes_ = value;
        return this;
      }
      public Builder SetScopes(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasScopes = true;
        result.scopes_ = builderForValue.Build();
        return this;
      }
      public Builder MergeScopes(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasScopes &&
            result.scopes_ != global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.DefaultInstance) {
            result.scopes_ = global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.CreateBuilder(result.scopes_).MergeFrom(value).BuildPartial();
        } else {
          result.scopes_ = value;
        }
        result.hasScopes = true;
        return this;
      }
      public Builder ClearScopes() {
        PrepareBuilder();
        result.hasScopes = false;
        result.scopes_ = null;
        return this;
      }
    }
    static display_settings_ui() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettingsUi.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class scopes_visual_type : pb::GeneratedMessageLite<scopes_visual_type, scopes_visual_type.Builder> {
        private scopes_visual_type() { }
        private static readonly scopes_visual_type defaultInstance = new scopes_visual_type().MakeReadOnly();
        private static readonly string[] _scopesVisualTypeFieldNames = new string[] { "output_num", "vectorscope", "waveform" };
        private static readonly uint[] _scopesVisualTypeFieldTags = new uint[] { 24, 18, 10 };
        public static scopes_visual_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override scopes_visual_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override scopes_visual_type ThisMessage {
          get { return this; }
        }
        
        public const int WaveformFieldNumber = 1;
        private bool hasWaveform;
        private global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type waveform_;
        public bool HasWaveform {
          get { return hasWaveform; }
        }
        public global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type Waveform {
          get { return waveform_ ?? global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.DefaultInstance; }
        }
        
        public const int VectorscopeFieldNumber = 2;
        private bool hasVectorscope;
        private global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type vectorscope_;
        public bool HasVectorscope {
          get { return hasVectorscope; }
        }
        public global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type Vectorscope {
          get { return vectorscope_ ?? global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.DefaultInstance; }
        }
        
        public const int OutputNumFieldNumber = 3;
        private bool hasOutputNum;
        private int outputNum_ = 0;
        public bool HasOutputNum {
          get { return hasOutputNum; }
        }
        public int OutputNum {
          get { return outputNum_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _scopesVisualTypeFieldNames;
          if (hasWaveform) {
            output.WriteMessage(1, field_names[2], Waveform);
          }
          if (hasVectorscope) {
            output.WriteMessage(2, field_names[1], Vectorscope);
          }
          if (hasOutputNum) {
            output.WriteInt32(3, field_names[0], OutputNum);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasWaveform) {
              size += pb::CodedOutputStream.ComputeMessageSize(1, Waveform);
            }
            if (hasVectorscope) {
              size += pb::CodedOutputStream.ComputeMessageSize(2, Vectorscope);
            }
            if (hasOutputNum) {
              size += pb::CodedOutputStream.ComputeInt32Size(3, OutputNum);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasWaveform) hash ^= waveform_.GetHashCode();
          if (hasVectorscope) hash ^= vectorscope_.GetHashCode();
          if (hasOutputNum) hash ^= outputNum_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          scopes_visual_type other = obj as scopes_visual_type;
          if (other == null) return false;
          if (hasWaveform != other.hasWaveform || (hasWaveform && !waveform_.Equals(other.waveform_))) return false;
          if (hasVectorscope != other.hasVectorscope || (hasVectorscope && !vectorscope_.Equals(other.vectorscope_))) return false;
          if (hasOutputNum != other.hasOutputNum || (hasOutputNum && !outputNum_.Equals(other.outputNum_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("waveform", hasWaveform, waveform_, writer);
          PrintField("vectorscope", hasVectorscope, vectorscope_, writer);
          PrintField("output_num", hasOutputNum, outputNum_, writer);
        }
        
        public static scopes_visual_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static scopes_visual_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static scopes_visual_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static scopes_visual_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static scopes_visual_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static scopes_visual_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static scopes_visual_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static scopes_visual_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static scopes_visual_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static scopes_visual_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private scopes_visual_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(scopes_visual_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<scopes_visual_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(scopes_visual_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private scopes_visual_type result;
          
          private scopes_visual_type PrepareBuilder() {
            if (resultIsReadOnly) {
              scopes_visual_type original = result;
              result = new scopes_visual_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override scopes_visual_type MessageBeingBuilt {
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
          
          public override scopes_visual_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.DefaultInstance; }
          }
          
          public override scopes_visual_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is scopes_visual_type) {
              return MergeFrom((scopes_visual_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(scopes_visual_type other) {
            if (other == global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasWaveform) {
              MergeWaveform(other.Waveform);
            }
            if (other.HasVectorscope) {
              MergeVectorscope(other.Vectorscope);
            }
            if (other.HasOutputNum) {
              OutputNum = other.OutputNum;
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
                int field_ordinal = global::System.Array.BinarySearch(_scopesVisualTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _scopesVisualTypeFieldTags[field_ordinal];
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
                  global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.CreateBuilder();
                  if (result.hasWaveform) {
                    subBuilder.MergeFrom(Waveform);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Waveform = subBuilder.BuildPartial();
                  break;
                }
                case 18: {
                  global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.CreateBuilder();
                  if (result.hasVectorscope) {
                    subBuilder.MergeFrom(Vectorscope);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Vectorscope = subBuilder.BuildPartial();
                  break;
                }
                case 24: {
                  result.hasOutputNum = input.ReadInt32(ref result.outputNum_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasWaveform {
            get { return result.hasWaveform; }
          }
          public global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type Waveform {
            get { return result.Waveform; }
            set { SetWaveform(value); }
          }
          public Builder SetWaveform(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasWaveform = true;
            result.waveform_ = value;
            return this;
          }
          public Builder SetWaveform(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasWaveform = true;
            result.waveform_ = builderForValue.Build();
            return this;
          }
          public Builder MergeWaveform(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasWaveform &&
                result.waveform_ != global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.DefaultInstance) {
                result.waveform_ = global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.CreateBuilder(result.waveform_).MergeFrom(value).BuildPartial();
            } else {
              result.waveform_ = value;
            }
            result.hasWaveform = true;
            return this;
          }
          public Builder ClearWaveform() {
            PrepareBuilder();
            result.hasWaveform = false;
            result.waveform_ = null;
            return this;
          }
          
          public bool HasVectorscope {
            get { return result.hasVectorscope; }
          }
          public global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type Vectorscope {
            get { return result.Vectorscope; }
            set { SetVectorscope(value); }
          }
          public Builder SetVectorscope(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasVectorscope = true;
            result.vectorscope_ = value;
            return this;
          }
          public Builder SetVectorscope(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasVectorscope = true;
            result.vectorscope_ = builderForValue.Build();
            return this;
          }
          public Builder MergeVectorscope(global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasVectorscope &&
                result.vectorscope_ != global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.DefaultInstance) {
                result.vectorscope_ = global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.CreateBuilder(result.vectorscope_).MergeFrom(value).BuildPartial();
            } else {
              result.vectorscope_ = value;
            }
            result.hasVectorscope = true;
            return this;
          }
          public Builder ClearVectorscope() {
            PrepareBuilder();
            result.hasVectorscope = false;
            result.vectorscope_ = null;
            return this;
          }
          
          public bool HasOutputNum {
            get { return result.hasOutputNum; }
          }
          public int OutputNum {
            get { return result.OutputNum; }
            set { SetOutputNum(value); }
          }
          public Builder SetOutputNum(int value) {
            PrepareBuilder();
            result.hasOutputNum = true;
            result.outputNum_ = value;
            return this;
          }
          public Builder ClearOutputNum() {
            PrepareBuilder();
            result.hasOutputNum = false;
            result.outputNum_ = 0;
            return this;
          }
        }
        static scopes_visual_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettingsUi.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class scopes_window_type : pb::GeneratedMessageLite<scopes_window_type, scopes_window_type.Builder> {
        private scopes_window_type() { }
        private static readonly scopes_window_type defaultInstance = new scopes_window_type().MakeReadOnly();
        private static readonly string[] _scopesWindowTypeFieldNames = new string[] { "brightness", "color", "show_source_video_colors" };
        private static readonly uint[] _scopesWindowTypeFieldTags = new uint[] { 21, 10, 24 };
        public static scopes_window_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override scopes_window_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override scopes_window_type ThisMessage {
          get { return this; }
        }
        
        public const int ColorFieldNumber = 1;
        private bool hasColor;
        private global::FrameWork.Data.Switcher.input_settings.Types.color_type color_;
        public bool HasColor {
          get { return hasColor; }
        }
        public global::FrameWork.Data.Switcher.input_settings.Types.color_type Color {
          get { return color_ ?? global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance; }
        }
        
        public const int BrightnessFieldNumber = 2;
        private bool hasBrightness;
        private float brightness_ = 0F;
        public bool HasBrightness {
          get { return hasBrightness; }
        }
        public float Brightness {
          get { return brightness_; }
        }
        
        public const int ShowSourceVideoColorsFieldNumber = 3;
        private bool hasShowSourceVideoColors;
        private bool showSourceVideoColors_ = false;
        public bool HasShowSourceVideoColors {
          get { return hasShowSourceVideoColors; }
        }
        public bool ShowSourceVideoColors {
          get { return showSourceVideoColors_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _scopesWindowTypeFieldNames;
          if (hasColor) {
            output.WriteMessage(1, field_names[1], Color);
          }
          if (hasBrightness) {
            output.WriteFloat(2, field_names[0], Brightness);
          }
          if (hasShowSourceVideoColors) {
            output.WriteBool(3, field_names[2], ShowSourceVideoColors);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasColor) {
              size += pb::CodedOutputStream.ComputeMessageSize(1, Color);
            }
            if (hasBrightness) {
              size += pb::CodedOutputStream.ComputeFloatSize(2, Brightness);
            }
            if (hasShowSourceVideoColors) {
              size += pb::CodedOutputStream.ComputeBoolSize(3, ShowSourceVideoColors);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasColor) hash ^= color_.GetHashCode();
          if (hasBrightness) hash ^= brightness_.GetHashCode();
          if (hasShowSourceVideoColors) hash ^= showSourceVideoColors_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          scopes_window_type other = obj as scopes_window_type;
          if (other == null) return false;
          if (hasColor != other.hasColor || (hasColor && !color_.Equals(other.color_))) return false;
          if (hasBrightness != other.hasBrightness || (hasBrightness && !brightness_.Equals(other.brightness_))) return false;
          if (hasShowSourceVideoColors != other.hasShowSourceVideoColors || (hasShowSourceVideoColors && !showSourceVideoColors_.Equals(other.showSourceVideoColors_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("color", hasColor, color_, writer);
          PrintField("brightness", hasBrightness, brightness_, writer);
          PrintField("show_source_video_colors", hasShowSourceVideoColors, showSourceVideoColors_, writer);
        }
        
        public static scopes_window_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static scopes_window_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static scopes_window_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static scopes_window_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static scopes_window_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static scopes_window_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static scopes_window_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static scopes_window_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static scopes_window_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static scopes_window_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private scopes_window_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(scopes_window_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<scopes_window_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(scopes_window_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private scopes_window_type result;
          
          private scopes_window_type PrepareBuilder() {
            if (resultIsReadOnly) {
              scopes_window_type original = result;
              result = new scopes_window_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override scopes_window_type MessageBeingBuilt {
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
          
          public override scopes_window_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.DefaultInstance; }
          }
          
          public override scopes_window_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is scopes_window_type) {
              return MergeFrom((scopes_window_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(scopes_window_type other) {
            if (other == global::FrameWork.Data.Switcher.display_settings_ui.Types.scopes_window_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasColor) {
              MergeColor(other.Color);
            }
            if (other.HasBrightness) {
              Brightness = other.Brightness;
            }
            if (other.HasShowSourceVideoColors) {
              ShowSourceVideoColors = other.ShowSourceVideoColors;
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
                int field_ordinal = global::System.Array.BinarySearch(_scopesWindowTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _scopesWindowTypeFieldTags[field_ordinal];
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
                  global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder subBuilder = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder();
                  if (result.hasColor) {
                    subBuilder.MergeFrom(Color);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Color = subBuilder.BuildPartial();
                  break;
                }
                case 21: {
                  result.hasBrightness = input.ReadFloat(ref result.brightness_);
                  break;
                }
                case 24: {
                  result.hasShowSourceVideoColors = input.ReadBool(ref result.showSourceVideoColors_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasColor {
            get { return result.hasColor; }
          }
          public global::FrameWork.Data.Switcher.input_settings.Types.color_type Color {
            get { return result.Color; }
            set { SetColor(value); }
          }
          public Builder SetColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasColor = true;
            result.color_ = value;
            return this;
          }
          public Builder SetColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasColor = true;
            result.color_ = builderForValue.Build();
            return this;
          }
          public Builder MergeColor(global::FrameWork.Data.Switcher.input_settings.Types.color_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasColor &&
                result.color_ != global::FrameWork.Data.Switcher.input_settings.Types.color_type.DefaultInstance) {
                result.color_ = global::FrameWork.Data.Switcher.input_settings.Types.color_type.CreateBuilder(result.color_).MergeFrom(value).BuildPartial();
            } else {
              result.color_ = value;
            }
            result.hasColor = true;
            return this;
          }
          public Builder ClearColor() {
            PrepareBuilder();
            result.hasColor = false;
            result.color_ = null;
            return this;
          }
          
          public bool HasBrightness {
            get { return result.hasBrightness; }
          }
          public float Brightness {
            get { return result.Brightness; }
            set { SetBrightness(value); }
          }
          public Builder SetBrightness(float value) {
            PrepareBuilder();
            result.hasBrightness = true;
            result.brightness_ = value;
            return this;
          }
          public Builder ClearBrightness() {
            PrepareBuilder();
            result.hasBrightness = false;
            result.brightness_ = 0F;
            return this;
          }
          
          public bool HasShowSourceVideoColors {
            get { return result.hasShowSourceVideoColors; }
          }
          public bool ShowSourceVideoColors {
            get { return result.ShowSourceVideoColors; }
            set { SetShowSourceVideoColors(value); }
          }
          public Builder SetShowSourceVideoColors(bool value) {
            PrepareBuilder();
            result.hasShowSourceVideoColors = true;
            result.showSourceVideoColors_ = value;
            return this;
          }
          public Builder ClearShowSourceVideoColors() {
            PrepareBuilder();
            result.hasShowSourceVideoColors = false;
            result.showSourceVideoColors_ = false;
            return this;
          }
        }
        static scopes_window_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettingsUi.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
