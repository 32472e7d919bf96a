#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class SwitcherSettingsUi {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static SwitcherSettingsUi() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class settings_ui : pb::GeneratedMessageLite<settings_ui, settings_ui.Builder> {
    private settings_ui() { }
    private static readonly settings_ui defaultInstance = new settings_ui().MakeReadOnly();
    private static readonly string[] _settingsUiFieldNames = new string[] { "audio_inputs", "audio_outputs", "video_sources" };
    private static readonly uint[] _settingsUiFieldTags = new uint[] { 18, 26, 10 };
    public static settings_ui DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override settings_ui DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override settings_ui ThisMessage {
      get { return this; }
    }
    
    public const int VideoSourcesFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type> videoSources_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type>();
    public scg::IList<global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type> VideoSourcesList {
      get { return videoSources_; }
    }
    public int VideoSourcesCount {
      get { return videoSources_.Count; }
    }
    public global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type GetVideoSources(int index) {
      return videoSources_[index];
    }
    
    public const int AudioInputsFieldNumber = 2;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> audioInputs_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type>();
    public scg::IList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> AudioInputsList {
      get { return audioInputs_; }
    }
    public int AudioInputsCount {
      get { return audioInputs_.Count; }
    }
    public global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type GetAudioInputs(int index) {
      return audioInputs_[index];
    }
    
    public const int AudioOutputsFieldNumber = 3;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> audioOutputs_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type>();
    public scg::IList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> AudioOutputsList {
      get { return audioOutputs_; }
    }
    public int AudioOutputsCount {
      get { return audioOutputs_.Count; }
    }
    public global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type GetAudioOutputs(int index) {
      return audioOutputs_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _settingsUiFieldNames;
      if (videoSources_.Count > 0) {
        output.WriteMessageArray(1, field_names[2], videoSources_);
      }
      if (audioInputs_.Count > 0) {
        output.WriteMessageArray(2, field_names[0], audioInputs_);
      }
      if (audioOutputs_.Count > 0) {
        output.WriteMessageArray(3, field_names[1], audioOutputs_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type element in VideoSourcesList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        foreach (global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type element in AudioInputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(2, element);
        }
        foreach (global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type element in AudioOutputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(3, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type i in videoSources_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type i in audioInputs_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type i in audioOutputs_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      settings_ui other = obj as settings_ui;
      if (other == null) return false;
      if(videoSources_.Count != other.videoSources_.Count) return false;
      for (int ix=0; ix < videoSources_.Count; ix++)
        if(!videoSources_[ix].Equals(other.videoSources_[ix])) return false;
      if(audioInputs_.Count != other.audioInputs_.Count) return false;
      for (int ix=0; ix < audioInputs_.Count; ix++)
        if(!audioInputs_[ix].Equals(other.audioInputs_[ix])) return false;
      if(audioOutputs_.Count != other.audioOutputs_.Count) return false;
      for (int ix=0; ix < audioOutputs_.Count; ix++)
        if(!audioOutputs_[ix].Equals(other.audioOutputs_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("video_sources", videoSources_, writer);
      PrintField("audio_inputs", audioInputs_, writer);
      PrintField("audio_outputs", audioOutputs_, writer);
    }
    
    public static settings_ui ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static settings_ui ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static settings_ui ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static settings_ui ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static settings_ui ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static settings_ui ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static settings_ui ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static settings_ui ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static settings_ui ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static settings_ui ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private settings_ui MakeReadOnly() {
      videoSources_.MakeReadOnly();
      audioInputs_.MakeReadOnly();
      audioOutputs_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(settings_ui prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<settings_ui, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(settings_ui cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private settings_ui result;
      
      private settings_ui PrepareBuilder() {
        if (resultIsReadOnly) {
          settings_ui original = result;
          result = new settings_ui();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override settings_ui MessageBeingBuilt {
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
      
      public override settings_ui DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.settings_ui.DefaultInstance; }
      }
      
      public override settings_ui BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is settings_ui) {
          return MergeFrom((settings_ui) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(settings_ui other) {
        if (other == global::FrameWork.Data.Switcher.settings_ui.DefaultInstance) return this;
        PrepareBuilder();
        if (other.videoSources_.Count != 0) {
          result.videoSources_.Add(other.videoSources_);
        }
        if (other.audioInputs_.Count != 0) {
          result.audioInputs_.Add(other.audioInputs_);
        }
        if (other.audioOutputs_.Count != 0) {
          result.audioOutputs_.Add(other.audioOutputs_);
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
            int field_ordinal = global::System.Array.BinarySearch(_settingsUiFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _settingsUiFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.videoSources_, global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 18: {
              input.ReadMessageArray(tag, field_name, result.audioInputs_, global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 26: {
              input.ReadMessageArray(tag, field_name, result.audioOutputs_, global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type> VideoSourcesList {
        get { return PrepareBuilder().videoSources_; }
      }
      public int VideoSourcesCount {
        get { return result.VideoSourcesCount; }
      }
      public global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type GetVideoSources(int index) {
        return result.GetVideoSources(index);
      }
      public Builder SetVideoSources(int index, global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.videoSources_[index] = value;
        return this;
      }
      public Builder SetVideoSources(int index, global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.videoSources_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddVideoSources(global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.videoSources_.Add(value);
        return this;
      }
      public Builder AddVideoSources(global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.videoSources_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeVideoSources(scg::IEnumerable<global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type> values) {
        PrepareBuilder();
        result.videoSources_.Add(values);
        return this;
      }
      public Builder ClearVideoSources() {
        PrepareBuilder();
        result.videoSources_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> AudioInputsList {
        get { return PrepareBuilder().audioInputs_; }
      }
      public int AudioInputsCount {
        get { return result.AudioInputsCount; }
      }
      public global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type GetAudioInputs(int index) {
        return result.GetAudioInputs(index);
      }
      public Builder SetAudioInputs(int index, global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioInputs_[index] = value;
        return this;
      }
      public Builder SetAudioInputs(int index, global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioInputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddAudioInputs(global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioInputs_.Add(value);
        return this;
      }
      public Builder AddAudioInputs(global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioInputs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeAudioInputs(scg::IEnumerable<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> values) {
        PrepareBuilder();
        result.audioInputs_.Add(values);
        return this;
      }
      public Builder ClearAudioInputs() {
        PrepareBuilder();
        result.audioInputs_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> AudioOutputsList {
        get { return PrepareBuilder().audioOutputs_; }
      }
      public int AudioOutputsCount {
        get { return result.AudioOutputsCount; }
      }
      public global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type GetAudioOutputs(int index) {
        return result.GetAudioOutputs(index);
      }
      public Builder SetAudioOutputs(int index, global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioOutputs_[index] = value;
        return this;
      }
      public Builder SetAudioOutputs(int index, global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioOutputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddAudioOutputs(global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioOutputs_.Add(value);
        return this;
      }
      public Builder AddAudioOutputs(global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioOutputs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeAudioOutputs(scg::IEnumerable<global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type> values) {
        PrepareBuilder();
        result.audioOutputs_.Add(values);
        return this;
      }
      public Builder ClearAudioOutputs() {
        PrepareBuilder();
        result.audioOutputs_.Clear();
        return this;
      }
    }
    static settings_ui() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherSettingsUi.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class video_source_desc_type : pb::GeneratedMessageLite<video_source_desc_type, video_source_desc_type.Builder> {
        private video_source_desc_type() { }
        private static readonly video_source_desc_type defaultInstance = new video_source_desc_type().MakeReadOnly();
        private static readonly string[] _videoSourceDescTypeFieldNames = new string[] { "default_name", "switcher_row_number", "tally" };
        private static readonly uint[] _videoSourceDescTypeFieldTags = new uint[] { 10, 16, 26 };
        public static video_source_desc_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override video_source_desc_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override video_source_desc_type ThisMessage {
          get { return this; }
        }
        
        public const int DefaultNameFieldNumber = 1;
        private bool hasDefaultName;
        private string defaultName_ = "";
        public bool HasDefaultName {
          get { return hasDefaultName; }
        }
        public string DefaultName {
          get { return defaultName_; }
        }
        
        public const int SwitcherRowNumberFieldNumber = 2;
        private bool hasSwitcherRowNumber;
        private int switcherRowNumber_ = 0;
        public bool HasSwitcherRowNumber {
          get { return hasSwitcherRowNumber; }
        }
        public int SwitcherRowNumber {
          get { return switcherRowNumber_; }
        }
        
        public const int TallyFieldNumber = 3;
        private bool hasTally;
        private global::FrameWork.Data.Switcher.settings_ui.Types.tally_type tally_;
        public bool HasTally {
          get { return hasTally; }
        }
        public global::FrameWork.Data.Switcher.settings_ui.Types.tally_type Tally {
          get { return tally_ ?? global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.DefaultInstance; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _videoSourceDescTypeFieldNames;
          if (hasDefaultName) {
            output.WriteString(1, field_names[0], DefaultName);
          }
          if (hasSwitcherRowNumber) {
            output.WriteInt32(2, field_names[1], SwitcherRowNumber);
          }
          if (hasTally) {
            output.WriteMessage(3, field_names[2], Tally);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasDefaultName) {
              size += pb::CodedOutputStream.ComputeStringSize(1, DefaultName);
            }
            if (hasSwitcherRowNumber) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, SwitcherRowNumber);
            }
            if (hasTally) {
              size += pb::CodedOutputStream.ComputeMessageSize(3, Tally);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasDefaultName) hash ^= defaultName_.GetHashCode();
          if (hasSwitcherRowNumber) hash ^= switcherRowNumber_.GetHashCode();
          if (hasTally) hash ^= tally_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          video_source_desc_type other = obj as video_source_desc_type;
          if (other == null) return false;
          if (hasDefaultName != other.hasDefaultName || (hasDefaultName && !defaultName_.Equals(other.defaultName_))) return false;
          if (hasSwitcherRowNumber != other.hasSwitcherRowNumber || (hasSwitcherRowNumber && !switcherRowNumber_.Equals(other.switcherRowNumber_))) return false;
          if (hasTally != other.hasTally || (hasTally && !tally_.Equals(other.tally_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("default_name", hasDefaultName, defaultName_, writer);
          PrintField("switcher_row_number", hasSwitcherRowNumber, switcherRowNumber_, writer);
          PrintField("tally", hasTally, tally_, writer);
        }
        
        public static video_source_desc_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static video_source_desc_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static video_source_desc_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static video_source_desc_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static video_source_desc_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static video_source_desc_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static video_source_desc_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static video_source_desc_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static video_source_desc_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static video_source_desc_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private video_source_desc_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(video_source_desc_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<video_source_desc_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(video_source_desc_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private video_source_desc_type result;
          
          private video_source_desc_type PrepareBuilder() {
            if (resultIsReadOnly) {
              video_source_desc_type original = result;
              result = new video_source_desc_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override video_source_desc_type MessageBeingBuilt {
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
          
          public override video_source_desc_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type.DefaultInstance; }
          }
          
          public override video_source_desc_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is video_source_desc_type) {
              return MergeFrom((video_source_desc_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(video_source_desc_type other) {
            if (other == global::FrameWork.Data.Switcher.settings_ui.Types.video_source_desc_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasDefaultName) {
              DefaultName = other.DefaultName;
            }
            if (other.HasSwitcherRowNumber) {
              SwitcherRowNumber = other.SwitcherRowNumber;
            }
            if (other.HasTally) {
              MergeTally(other.Tally);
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
                int field_ordinal = global::System.Array.BinarySearch(_videoSourceDescTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _videoSourceDescTypeFieldTags[field_ordinal];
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
                  result.hasDefaultName = input.ReadString(ref result.defaultName_);
                  break;
                }
                case 16: {
                  result.hasSwitcherRowNumber = input.ReadInt32(ref result.switcherRowNumber_);
                  break;
                }
                case 26: {
                  global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.Builder subBuilder = global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.CreateBuilder();
                  if (result.hasTally) {
                    subBuilder.MergeFrom(Tally);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Tally = subBuilder.BuildPartial();
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasDefaultName {
            get { return result.hasDefaultName; }
          }
          public string DefaultName {
            get { return result.DefaultName; }
            set { SetDefaultName(value); }
          }
          public Builder SetDefaultName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasDefaultName = true;
            result.defaultName_ = value;
            return this;
          }
          public Builder ClearDefaultName() {
            PrepareBuilder();
            result.hasDefaultName = false;
            result.defaultName_ = "";
            return this;
          }
          
          public bool HasSwitcherRowNumber {
            get { return result.hasSwitcherRowNumber; }
          }
          public int SwitcherRowNumber {
            get { return result.SwitcherRowNumber; }
            set { SetSwitcherRowNumber(value); }
          }
          public Builder SetSwitcherRowNumber(int value) {
            PrepareBuilder();
            result.hasSwitcherRowNumber = true;
            result.switcherRowNumber_ = value;
            return this;
          }
          public Builder ClearSwitcherRowNumber() {
            PrepareBuilder();
            result.hasSwitcherRowNumber = false;
            result.switcherRowNumber_ = 0;
            return this;
          }
          
          public bool HasTally {
            get { return result.hasTally; }
          }
          public global::FrameWork.Data.Switcher.settings_ui.Types.tally_type Tally {
            get { return result.Tally; }
            set { SetTally(value); }
          }
          public Builder SetTally(global::FrameWork.Data.Switcher.settings_ui.Types.tally_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasTally = true;
            result.tally_ = value;
            return this;
          }
          public Builder SetTally(global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasTally = true;
            result.tally_ = builderForValue.Build();
            return this;
          }
          public Builder MergeTally(global::FrameWork.Data.Switcher.settings_ui.Types.tally_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasTally &&
                result.tally_ != global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.DefaultInstance) {
                result.tally_ = global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.CreateBuilder(result.tally_).MergeFrom(value).BuildPartial();
            } else {
              result.tally_ = value;
            }
            result.hasTally = true;
            return this;
          }
          public Builder ClearTally() {
            PrepareBuilder();
            result.hasTally = false;
            result.tally_ = null;
            return this;
          }
        }
        static video_source_desc_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherSettingsUi.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class audio_io_desc_type : pb::GeneratedMessageLite<audio_io_desc_type, audio_io_desc_type.Builder> {
        private audio_io_desc_type() { }
        private static readonly audio_io_desc_type defaultInstance = new audio_io_desc_type().MakeReadOnly();
        private static readonly string[] _audioIoDescTypeFieldNames = new string[] { "audio_row_number", "default_name" };
        private static readonly uint[] _audioIoDescTypeFieldTags = new uint[] { 16, 10 };
        public static audio_io_desc_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override audio_io_desc_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override audio_io_desc_type ThisMessage {
          get { return this; }
        }
        
        public const int DefaultNameFieldNumber = 1;
        private bool hasDefaultName;
        private string defaultName_ = "";
        public bool HasDefaultName {
          get { return hasDefaultName; }
        }
        public string DefaultName {
          get { return defaultName_; }
        }
        
        public const int AudioRowNumberFieldNumber = 2;
        private bool hasAudioRowNumber;
        private int audioRowNumber_ = -1;
        public bool HasAudioRowNumber {
          get { return hasAudioRowNumber; }
        }
        public int AudioRowNumber {
          get { return audioRowNumber_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _audioIoDescTypeFieldNames;
          if (hasDefaultName) {
            output.WriteString(1, field_names[1], DefaultName);
          }
          if (hasAudioRowNumber) {
            output.WriteInt32(2, field_names[0], AudioRowNumber);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasDefaultName) {
              size += pb::CodedOutputStream.ComputeStringSize(1, DefaultName);
            }
            if (hasAudioRowNumber) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, AudioRowNumber);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasDefaultName) hash ^= defaultName_.GetHashCode();
          if (hasAudioRowNumber) hash ^= audioRowNumber_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          audio_io_desc_type other = obj as audio_io_desc_type;
          if (other == null) return false;
          if (hasDefaultName != other.hasDefaultName || (hasDefaultName && !defaultName_.Equals(other.defaultName_))) return false;
          if (hasAudioRowNumber != other.hasAudioRowNumber || (hasAudioRowNumber && !audioRowNumber_.Equals(other.audioRowNumber_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("default_name", hasDefaultName, defaultName_, writer);
          PrintField("audio_row_number", hasAudioRowNumber, audioRowNumber_, writer);
        }
        
        public static audio_io_desc_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static audio_io_desc_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static audio_io_desc_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static audio_io_desc_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static audio_io_desc_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static audio_io_desc_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static audio_io_desc_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static audio_io_desc_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static audio_io_desc_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static audio_io_desc_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private audio_io_desc_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(audio_io_desc_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<audio_io_desc_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(audio_io_desc_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private audio_io_desc_type result;
          
          private audio_io_desc_type PrepareBuilder() {
            if (resultIsReadOnly) {
              audio_io_desc_type original = result;
              result = new audio_io_desc_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override audio_io_desc_type MessageBeingBuilt {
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
          
          public override audio_io_desc_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.DefaultInstance; }
          }
          
          public override audio_io_desc_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is audio_io_desc_type) {
              return MergeFrom((audio_io_desc_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(audio_io_desc_type other) {
            if (other == global::FrameWork.Data.Switcher.settings_ui.Types.audio_io_desc_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasDefaultName) {
              DefaultName = other.DefaultName;
            }
            if (other.HasAudioRowNumber) {
              AudioRowNumber = other.AudioRowNumber;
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
                int field_ordinal = global::System.Array.BinarySearch(_audioIoDescTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _audioIoDescTypeFieldTags[field_ordinal];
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
                  result.hasDefaultName = input.ReadString(ref result.defaultName_);
                  break;
                }
                case 16: {
                  result.hasAudioRowNumber = input.ReadInt32(ref result.audioRowNumber_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasDefaultName {
            get { return result.hasDefaultName; }
          }
          public string DefaultName {
            get { return result.DefaultName; }
            set { SetDefaultName(value); }
          }
          public Builder SetDefaultName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasDefaultName = true;
            result.defaultName_ = value;
            return this;
          }
          public Builder ClearDefaultName() {
            PrepareBuilder();
            result.hasDefaultName = false;
            result.defaultName_ = "";
            return this;
          }
          
          public bool HasAudioRowNumber {
            get { return result.hasAudioRowNumber; }
          }
          public int AudioRowNumber {
            get { return result.AudioRowNumber; }
            set { SetAudioRowNumber(value); }
          }
          public Builder SetAudioRowNumber(int value) {
            PrepareBuilder();
            result.hasAudioRowNumber = true;
            result.audioRowNumber_ = value;
            return this;
          }
          public Builder ClearAudioRowNumber() {
            PrepareBuilder();
            result.hasAudioRowNumber = false;
            result.audioRowNumber_ = -1;
            return this;
          }
        }
        static audio_io_desc_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherSettingsUi.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class tally_type : pb::GeneratedMessageLite<tally_type, tally_type.Builder> {
        private tally_type() { }
        private static readonly tally_type defaultInstance = new tally_type().MakeReadOnly();
        private static readonly string[] _tallyTypeFieldNames = new string[] { "is_on_preview", "is_on_program" };
        private static readonly uint[] _tallyTypeFieldTags = new uint[] { 16, 8 };
        public static tally_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override tally_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override tally_type ThisMessage {
          get { return this; }
        }
        
        public const int IsOnProgramFieldNumber = 1;
        private bool hasIsOnProgram;
        private bool isOnProgram_ = false;
        public bool HasIsOnProgram {
          get { return hasIsOnProgram; }
        }
        public bool IsOnProgram {
          get { return isOnProgram_; }
        }
        
        public const int IsOnPreviewFieldNumber = 2;
        private bool hasIsOnPreview;
        private bool isOnPreview_ = false;
        public bool HasIsOnPreview {
          get { return hasIsOnPreview; }
        }
        public bool IsOnPreview {
          get { return isOnPreview_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _tallyTypeFieldNames;
          if (hasIsOnProgram) {
            output.WriteBool(1, field_names[1], IsOnProgram);
          }
          if (hasIsOnPreview) {
            output.WriteBool(2, field_names[0], IsOnPreview);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasIsOnProgram) {
              size += pb::CodedOutputStream.ComputeBoolSize(1, IsOnProgram);
            }
            if (hasIsOnPreview) {
              size += pb::CodedOutputStream.ComputeBoolSize(2, IsOnPreview);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasIsOnProgram) hash ^= isOnProgram_.GetHashCode();
          if (hasIsOnPreview) hash ^= isOnPreview_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          tally_type other = obj as tally_type;
          if (other == null) return false;
          if (hasIsOnProgram != other.hasIsOnProgram || (hasIsOnProgram && !isOnProgram_.Equals(other.isOnProgram_))) return false;
          if (hasIsOnPreview != other.hasIsOnPreview || (hasIsOnPreview && !isOnPreview_.Equals(other.isOnPreview_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("is_on_program", hasIsOnProgram, isOnProgram_, writer);
          PrintField("is_on_preview", hasIsOnPreview, isOnPreview_, writer);
        }
        
        public static tally_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static tally_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static tally_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static tally_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static tally_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static tally_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static tally_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static tally_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static tally_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static tally_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private tally_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(tally_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<tally_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(tally_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private tally_type result;
          
          private tally_type PrepareBuilder() {
            if (resultIsReadOnly) {
              tally_type original = result;
              result = new tally_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override tally_type MessageBeingBuilt {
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
          
          public override tally_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.DefaultInstance; }
          }
          
          public override tally_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is tally_type) {
              return MergeFrom((tally_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(tally_type other) {
            if (other == global::FrameWork.Data.Switcher.settings_ui.Types.tally_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasIsOnProgram) {
              IsOnProgram = other.IsOnProgram;
            }
            if (other.HasIsOnPreview) {
              IsOnPreview = other.IsOnPreview;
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
                int field_ordinal = global::System.Array.BinarySearch(_tallyTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _tallyTypeFieldTags[field_ordinal];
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
                  result.hasIsOnProgram = input.ReadBool(ref result.isOnProgram_);
                  break;
                }
                case 16: {
                  result.hasIsOnPreview = input.ReadBool(ref result.isOnPreview_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasIsOnProgram {
            get { return result.hasIsOnProgram; }
          }
          public bool IsOnProgram {
            get { return result.IsOnProgram; }
            set { SetIsOnProgram(value); }
          }
          public Builder SetIsOnProgram(bool value) {
            PrepareBuilder();
            result.hasIsOnProgram = true;
            result.isOnProgram_ = value;
            return this;
          }
          public Builder ClearIsOnProgram() {
            PrepareBuilder();
            result.hasIsOnProgram = false;
            result.isOnProgram_ = false;
            return this;
          }
          
          public bool HasIsOnPreview {
            get { return result.hasIsOnPreview; }
          }
          public bool IsOnPreview {
            get { return result.IsOnPreview; }
            set { SetIsOnPreview(value); }
          }
          public Builder SetIsOnPreview(bool value) {
            PrepareBuilder();
            result.hasIsOnPreview = true;
            result.isOnPreview_ = value;
            return this;
          }
          public Builder ClearIsOnPreview() {
            PrepareBuilder();
            result.hasIsOnPreview = false;
            result.isOnPreview_ = false;
            return this;
          }
        }
        static tally_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherSettingsUi.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
