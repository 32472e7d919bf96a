#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Launcher {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class LauncherConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static LauncherConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "audio_settings", "defined_constant", "directory_pair", "exit", "session_name", "session_tag", "video_settings" };
    private static readonly uint[] _configurationFieldTags = new uint[] { 34, 58, 42, 48, 10, 18, 26 };
    public static configuration DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override configuration ThisMessage {
      get { return this; }
    }
    
    public const int SessionNameFieldNumber = 1;
    private bool hasSessionName;
    private string sessionName_ = "";
    public bool HasSessionName {
      get { return hasSessionName; }
    }
    public string SessionName {
      get { return sessionName_; }
    }
    
    public const int SessionTagFieldNumber = 2;
    private bool hasSessionTag;
    private string sessionTag_ = "";
    public bool HasSessionTag {
      get { return hasSessionTag; }
    }
    public string SessionTag {
      get { return sessionTag_; }
    }
    
    public const int VideoSettingsFieldNumber = 3;
    private bool hasVideoSettings;
    private global::FrameWork.Data.Launcher.configuration.Types.video_settings_type videoSettings_;
    public bool HasVideoSettings {
      get { return hasVideoSettings; }
    }
    public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type VideoSettings {
      get { return videoSettings_ ?? global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.DefaultInstance; }
    }
    
    public const int AudioSettingsFieldNumber = 4;
    private bool hasAudioSettings;
    private global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type audioSettings_;
    public bool HasAudioSettings {
      get { return hasAudioSettings; }
    }
    public global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type AudioSettings {
      get { return audioSettings_ ?? global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.DefaultInstance; }
    }
    
    public const int DirectoryPairFieldNumber = 5;
    private pbc::PopsicleList<global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type> directoryPair_ = new pbc::PopsicleList<global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type>();
    public scg::IList<global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type> DirectoryPairList {
      get { return directoryPair_; }
    }
    public int DirectoryPairCount {
      get { return directoryPair_.Count; }
    }
    public global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type GetDirectoryPair(int index) {
      return directoryPair_[index];
    }
    
    public const int ExitFieldNumber = 6;
    private bool hasExit;
    private bool exit_ = false;
    public bool HasExit {
      get { return hasExit; }
    }
    public bool Exit {
      get { return exit_; }
    }
    
    public const int DefinedConstantFieldNumber = 7;
    private pbc::PopsicleList<global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type> definedConstant_ = new pbc::PopsicleList<global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type>();
    public scg::IList<global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type> DefinedConstantList {
      get { return definedConstant_; }
    }
    public int DefinedConstantCount {
      get { return definedConstant_.Count; }
    }
    public global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type GetDefinedConstant(int index) {
      return definedConstant_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (hasSessionName) {
        output.WriteString(1, field_names[4], SessionName);
      }
      if (hasSessionTag) {
        output.WriteString(2, field_names[5], SessionTag);
      }
      if (hasVideoSettings) {
        output.WriteMessage(3, field_names[6], VideoSettings);
      }
      if (hasAudioSettings) {
        output.WriteMessage(4, field_names[0], AudioSettings);
      }
      if (directoryPair_.Count > 0) {
        output.WriteMessageArray(5, field_names[2], directoryPair_);
      }
      if (hasExit) {
        output.WriteBool(6, field_names[3], Exit);
      }
      if (definedConstant_.Count > 0) {
        output.WriteMessageArray(7, field_names[1], definedConstant_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        if (hasSessionName) {
          size += pb::CodedOutputStream.ComputeStringSize(1, SessionName);
        }
        if (hasSessionTag) {
          size += pb::CodedOutputStream.ComputeStringSize(2, SessionTag);
        }
        if (hasVideoSettings) {
          size += pb::CodedOutputStream.ComputeMessageSize(3, VideoSettings);
        }
        if (hasAudioSettings) {
          size += pb::CodedOutputStream.ComputeMessageSize(4, AudioSettings);
        }
        foreach (global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type element in DirectoryPairList) {
          size += pb::CodedOutputStream.ComputeMessageSize(5, element);
        }
        if (hasExit) {
          size += pb::CodedOutputStream.ComputeBoolSize(6, Exit);
        }
        foreach (global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type element in DefinedConstantList) {
          size += pb::CodedOutputStream.ComputeMessageSize(7, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasSessionName) hash ^= sessionName_.GetHashCode();
      if (hasSessionTag) hash ^= sessionTag_.GetHashCode();
      if (hasVideoSettings) hash ^= videoSettings_.GetHashCode();
      if (hasAudioSettings) hash ^= audioSettings_.GetHashCode();
      foreach(global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type i in directoryPair_)
        hash ^= i.GetHashCode();
      if (hasExit) hash ^= exit_.GetHashCode();
      foreach(global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type i in definedConstant_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if (hasSessionName != other.hasSessionName || (hasSessionName && !sessionName_.Equals(other.sessionName_))) return false;
      if (hasSessionTag != other.hasSessionTag || (hasSessionTag && !sessionTag_.Equals(other.sessionTag_))) return false;
      if (hasVideoSettings != other.hasVideoSettings || (hasVideoSettings && !videoSettings_.Equals(other.videoSettings_))) return false;
      if (hasAudioSettings != other.hasAudioSettings || (hasAudioSettings && !audioSettings_.Equals(other.audioSettings_))) return false;
      if(directoryPair_.Count != other.directoryPair_.Count) return false;
      for (int ix=0; ix < directoryPair_.Count; ix++)
        if(!directoryPair_[ix].Equals(other.directoryPair_[ix])) return false;
      if (hasExit != other.hasExit || (hasExit && !exit_.Equals(other.exit_))) return false;
      if(definedConstant_.Count != other.definedConstant_.Count) return false;
      for (int ix=0; ix < definedConstant_.Count; ix++)
        if(!definedConstant_[ix].Equals(other.definedConstant_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("session_name", hasSessionName, sessionName_, writer);
      PrintField("session_tag", hasSessionTag, sessionTag_, writer);
      PrintField("video_settings", hasVideoSettings, videoSettings_, writer);
      PrintField("audio_settings", hasAudioSettings, audioSettings_, writer);
      PrintField("directory_pair", directoryPair_, writer);
      PrintField("exit", hasExit, exit_, writer);
      PrintField("defined_constant", definedConstant_, writer);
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
      directoryPair_.MakeReadOnly();
      definedConstant_.MakeReadOnly();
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
        get { return global::FrameWork.Data.Launcher.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.Launcher.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasSessionName) {
          SessionName = other.SessionName;
        }
        if (other.HasSessionTag) {
          SessionTag = other.SessionTag;
        }
        if (other.HasVideoSettings) {
          MergeVideoSettings(other.VideoSettings);
        }
        if (other.HasAudioSettings) {
          MergeAudioSettings(other.AudioSettings);
        }
        if (other.directoryPair_.Count != 0) {
          result.directoryPair_.Add(other.directoryPair_);
        }
        if (other.HasExit) {
          Exit = other.Exit;
        }
        if (other.definedConstant_.Count != 0) {
          result.definedConstant_.Add(other.definedConstant_);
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
              result.hasSessionName = input.ReadString(ref result.sessionName_);
              break;
            }
            case 18: {
              result.hasSessionTag = input.ReadString(ref result.sessionTag_);
              break;
            }
            case 26: {
              global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Builder subBuilder = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.CreateBuilder();
              if (result.hasVideoSettings) {
                subBuilder.MergeFrom(VideoSettings);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              VideoSettings = subBuilder.BuildPartial();
              break;
            }
            case 34: {
              global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.Builder subBuilder = global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.CreateBuilder();
              if (result.hasAudioSettings) {
                subBuilder.MergeFrom(AudioSettings);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              AudioSettings = subBuilder.BuildPartial();
              break;
            }
            case 42: {
              input.ReadMessageArray(tag, field_name, result.directoryPair_, global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 48: {
              result.hasExit = input.ReadBool(ref result.exit_);
              break;
            }
            case 58: {
              input.ReadMessageArray(tag, field_name, result.definedConstant_, global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public bool HasSessionName {
        get { return result.hasSessionName; }
      }
      public string SessionName {
        get { return result.SessionName; }
        set { SetSessionName(value); }
      }
      public Builder SetSessionName(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasSessionName = true;
        result.sessionName_ = value;
        return this;
      }
      public Builder ClearSessionName() {
        PrepareBuilder();
        result.hasSessionName = false;
        result.sessionName_ = "";
        return this;
      }
      
      public bool HasSessionTag {
        get { return result.hasSessionTag; }
      }
      public string SessionTag {
        get { return result.SessionTag; }
        set { SetSessionTag(value); }
      }
      public Builder SetSessionTag(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasSessionTag = true;
        result.sessionTag_ = value;
        return this;
      }
      public Builder ClearSessionTag() {
        PrepareBuilder();
        result.hasSessionTag = false;
        result.sessionTag_ = "";
        return this;
      }
      
      public bool HasVideoSettings {
        get { return result.hasVideoSettings; }
      }
      public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type VideoSettings {
        get { return result.VideoSettings; }
        set { SetVideoSettings(value); }
      }
      public Builder SetVideoSettings(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasVideoSettings = true;
        result.videoSettings_ = value;
        return this;
      }
      public Builder SetVideoSettings(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasVideoSettings = true;
        result.videoSettings_ = builderForValue.Build();
        return this;
      }
      public Builder MergeVideoSettings(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasVideoSettings &&
            result.videoSettings_ != global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.DefaultInstance) {
            result.videoSettings_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.CreateBuilder(result.videoSettings_).MergeFrom(value).BuildPartial();
        } else {
          result.videoSettings_ = value;
        }
        result.hasVideoSettings = true;
        return this;
      }
      public Builder ClearVideoSettings() {
        PrepareBuilder();
        result.hasVideoSettings = false;
        result.videoSettings_ = null;
        return this;
      }
      
      public bool HasAudioSettings {
        get { return result.hasAudioSettings; }
      }
      public global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type AudioSettings {
        get { return result.AudioSettings; }
        set { SetAudioSettings(value); }
      }
      public Builder SetAudioSettings(global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasAudioSettings = true;
        result.audioSettings_ = value;
        return this;
      }
      public Builder SetAudioSettings(global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasAudioSettings = true;
        result.audioSettings_ = builderForValue.Build();
        return this;
      }
      public Builder MergeAudioSettings(global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasAudioSettings &&
            result.audioSettings_ != global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.DefaultInstance) {
            result.audioSettings_ = global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.CreateBuilder(result.audioSettings_).MergeFrom(value).BuildPartial();
        } else {
          result.audioSettings_ = value;
        }
        result.hasAudioSettings = true;
        return this;
      }
      public Builder ClearAudioSettings() {
        PrepareBuilder();
        result.hasAudioSettings = false;
        result.audioSettings_ = null;
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type> DirectoryPairList {
        get { return PrepareBuilder().directoryPair_; }
      }
      public int DirectoryPairCount {
        get { return result.DirectoryPairCount; }
      }
      public global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type GetDirectoryPair(int index) {
        return result.GetDirectoryPair(index);
      }
      public Builder SetDirectoryPair(int index, global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.directoryPair_[index] = value;
        return this;
      }
      public Builder SetDirectoryPair(int index, global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.directoryPair_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddDirectoryPair(global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.directoryPair_.Add(value);
        return this;
      }
      public Builder AddDirectoryPair(global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.directoryPair_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeDirectoryPair(scg::IEnumerable<global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type> values) {
        PrepareBuilder();
        result.directoryPair_.Add(values);
        return this;
      }
      public Builder ClearDirectoryPair() {
        PrepareBuilder();
        result.directoryPair_.Clear();
        return this;
      }
      
      public bool HasExit {
        get { return result.hasExit; }
      }
      public bool Exit {
        get { return result.Exit; }
        set { SetExit(value); }
      }
      public Builder SetExit(bool value) {
        PrepareBuilder();
        result.hasExit = true;
        result.exit_ = value;
        return this;
      }
      public Builder ClearExit() {
        PrepareBuilder();
        result.hasExit = false;
        result.exit_ = false;
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type> DefinedConstantList {
        get { return PrepareBuilder().definedConstant_; }
      }
      public int DefinedConstantCount {
        get { return result.DefinedConstantCount; }
      }
      public global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type GetDefinedConstant(int index) {
        return result.GetDefinedConstant(index);
      }
      public Builder SetDefinedConstant(int index, global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.definedConstant_[index] = value;
        return this;
      }
      public Builder SetDefinedConstant(int index, global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.definedConstant_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddDefinedConstant(global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.definedConstant_.Add(value);
        return this;
      }
      public Builder AddDefinedConstant(global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.definedConstant_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeDefinedConstant(scg::IEnumerable<global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type> values) {
        PrepareBuilder();
        result.definedConstant_.Add(values);
        return this;
      }
      public Builder ClearDefinedConstant() {
        PrepareBuilder();
        result.definedConstant_.Clear();
        return this;
      }
    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.Launcher.LauncherConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class video_settings_type : pb::GeneratedMessageLite<video_settings_type, video_settings_type.Builder> {
        private video_settings_type() { }
        private static readonly video_settings_type defaultInstance = new video_settings_type().MakeReadOnly();
        private static readonly string[] _videoSettingsTypeFieldNames = new string[] { "aspect_ratio", "color_coding", "color_space", "fielded", "frame_rate", "xres", "yres" };
        private static readonly uint[] _videoSettingsTypeFieldTags = new uint[] { 45, 56, 48, 32, 26, 8, 16 };
        public static video_settings_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override video_settings_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override video_settings_type ThisMessage {
          get { return this; }
        }
        
        public const int XresFieldNumber = 1;
        private bool hasXres;
        private int xres_ = 1920;
        public bool HasXres {
          get { return hasXres; }
        }
        public int Xres {
          get { return xres_; }
        }
        
        public const int YresFieldNumber = 2;
        private bool hasYres;
        private int yres_ = 1080;
        public bool HasYres {
          get { return hasYres; }
        }
        public int Yres {
          get { return yres_; }
        }
        
        public const int FrameRateFieldNumber = 3;
        private bool hasFrameRate;
        private global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type frameRate_;
        public bool HasFrameRate {
          get { return hasFrameRate; }
        }
        public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type FrameRate {
          get { return frameRate_ ?? global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.DefaultInstance; }
        }
        
        public const int FieldedFieldNumber = 4;
        private bool hasFielded;
        private bool fielded_ = false;
        public bool HasFielded {
          get { return hasFielded; }
        }
        public bool Fielded {
          get { return fielded_; }
        }
        
        public const int AspectRatioFieldNumber = 5;
        private bool hasAspectRatio;
        private float aspectRatio_ = 0F;
        public bool HasAspectRatio {
          get { return hasAspectRatio; }
        }
        public float AspectRatio {
          get { return aspectRatio_; }
        }
        
        public const int ColorSpaceFieldNumber = 6;
        private bool hasColorSpace;
        private global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space colorSpace_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space.e_cs_unknown;
        public bool HasColorSpace {
          get { return hasColorSpace; }
        }
        public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space ColorSpace {
          get { return colorSpace_; }
        }
        
        public const int ColorCodingFieldNumber = 7;
        private bool hasColorCoding;
        private global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding colorCoding_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.e_c_ntsc;
        public bool HasColorCoding {
          get { return hasColorCoding; }
        }
        public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding ColorCoding {
          get { return colorCoding_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _videoSettingsTypeFieldNames;
          if (hasXres) {
            output.WriteInt32(1, field_names[5], Xres);
          }
          if (hasYres) {
            output.WriteInt32(2, field_names[6], Yres);
          }
          if (hasFrameRate) {
            output.WriteMessage(3, field_names[4], FrameRate);
          }
          if (hasFielded) {
            output.WriteBool(4, field_names[3], Fielded);
          }
          if (hasAspectRatio) {
            output.WriteFloat(5, field_names[0], AspectRatio);
          }
          if (hasColorSpace) {
            output.WriteEnum(6, field_names[2], (int) ColorSpace, ColorSpace);
          }
          if (hasColorCoding) {
            output.WriteEnum(7, field_names[1], (int) ColorCoding, ColorCoding);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasXres) {
              size += pb::CodedOutputStream.ComputeInt32Size(1, Xres);
            }
            if (hasYres) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, Yres);
            }
            if (hasFrameRate) {
              size += pb::CodedOutputStream.ComputeMessageSize(3, FrameRate);
            }
            if (hasFielded) {
              size += pb::CodedOutputStream.ComputeBoolSize(4, Fielded);
            }
            if (hasAspectRatio) {
              size += pb::CodedOutputStream.ComputeFloatSize(5, AspectRatio);
            }
            if (hasColorSpace) {
              size += pb::CodedOutputStream.ComputeEnumSize(6, (int) ColorSpace);
            }
            if (hasColorCoding) {
              size += pb::CodedOutputStream.ComputeEnumSize(7, (int) ColorCoding);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasXres) hash ^= xres_.GetHashCode();
          if (hasYres) hash ^= yres_.GetHashCode();
          if (hasFrameRate) hash ^= frameRate_.GetHashCode();
          if (hasFielded) hash ^= fielded_.GetHashCode();
          if (hasAspectRatio) hash ^= aspectRatio_.GetHashCode();
          if (hasColorSpace) hash ^= colorSpace_.GetHashCode();
          if (hasColorCoding) hash ^= colorCoding_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          video_settings_type other = obj as video_settings_type;
          if (other == null) return false;
          if (hasXres != other.hasXres || (hasXres && !xres_.Equals(other.xres_))) return false;
          if (hasYres != other.hasYres || (hasYres && !yres_.Equals(other.yres_))) return false;
          if (hasFrameRate != other.hasFrameRate || (hasFrameRate && !frameRate_.Equals(other.frameRate_))) return false;
          if (hasFielded != other.hasFielded || (hasFielded && !fielded_.Equals(other.fielded_))) return false;
          if (hasAspectRatio != other.hasAspectRatio || (hasAspectRatio && !aspectRatio_.Equals(other.aspectRatio_))) return false;
          if (hasColorSpace != other.hasColorSpace || (hasColorSpace && !colorSpace_.Equals(other.colorSpace_))) return false;
          if (hasColorCoding != other.hasColorCoding || (hasColorCoding && !colorCoding_.Equals(other.colorCoding_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("xres", hasXres, xres_, writer);
          PrintField("yres", hasYres, yres_, writer);
          PrintField("frame_rate", hasFrameRate, frameRate_, writer);
          PrintField("fielded", hasFielded, fielded_, writer);
          PrintField("aspect_ratio", hasAspectRatio, aspectRatio_, writer);
          PrintField("color_space", hasColorSpace, colorSpace_, writer);
          PrintField("color_coding", hasColorCoding, colorCoding_, writer);
        }
        
        public static video_settings_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static video_settings_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static video_settings_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static video_settings_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static video_settings_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static video_settings_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static video_settings_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static video_settings_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static video_settings_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static video_settings_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private video_settings_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(video_settings_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<video_settings_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(video_settings_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private video_settings_type result;
          
          private video_settings_type PrepareBuilder() {
            if (resultIsReadOnly) {
              video_settings_type original = result;
              result = new video_settings_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override video_settings_type MessageBeingBuilt {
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
          
          public override video_settings_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.DefaultInstance; }
          }
          
          public override video_settings_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is video_settings_type) {
              return MergeFrom((video_settings_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(video_settings_type other) {
            if (other == global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasXres) {
              Xres = other.Xres;
            }
            if (other.HasYres) {
              Yres = other.Yres;
            }
            if (other.HasFrameRate) {
              MergeFrameRate(other.FrameRate);
            }
            if (other.HasFielded) {
              Fielded = other.Fielded;
            }
            if (other.HasAspectRatio) {
              AspectRatio = other.AspectRatio;
            }
            if (other.HasColorSpace) {
              ColorSpace = other.ColorSpace;
            }
            if (other.HasColorCoding) {
              ColorCoding = other.ColorCoding;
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
                int field_ordinal = global::System.Array.BinarySearch(_videoSettingsTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _videoSettingsTypeFieldTags[field_ordinal];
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
                  result.hasXres = input.ReadInt32(ref result.xres_);
                  break;
                }
                case 16: {
                  result.hasYres = input.ReadInt32(ref result.yres_);
                  break;
                }
                case 26: {
                  global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.Builder subBuilder = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.CreateBuilder();
                  if (result.hasFrameRate) {
                    subBuilder.MergeFrom(FrameRate);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  FrameRate = subBuilder.BuildPartial();
                  break;
                }
                case 32: {
                  result.hasFielded = input.ReadBool(ref result.fielded_);
                  break;
                }
                case 45: {
                  result.hasAspectRatio = input.ReadFloat(ref result.aspectRatio_);
                  break;
                }
                case 48: {
                  object unknown;
                  if(input.ReadEnum(ref result.colorSpace_, out unknown)) {
                    result.hasColorSpace = true;
                  }
                  break;
                }
                case 56: {
                  object unknown;
                  if(input.ReadEnum(ref result.colorCoding_, out unknown)) {
                    result.hasColorCoding = true;
                  }
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasXres {
            get { return result.hasXres; }
          }
          public int Xres {
            get { return result.Xres; }
            set { SetXres(value); }
          }
          public Builder SetXres(int value) {
            PrepareBuilder();
            result.hasXres = true;
            result.xres_ = value;
            return this;
          }
          public Builder ClearXres() {
            PrepareBuilder();
            result.hasXres = false;
            result.xres_ = 1920;
            return this;
          }
          
          public bool HasYres {
            get { return result.hasYres; }
          }
          public int Yres {
            get { return result.Yres; }
            set { SetYres(value); }
          }
          public Builder SetYres(int value) {
            PrepareBuilder();
            result.hasYres = true;
            result.yres_ = value;
            return this;
          }
          public Builder ClearYres() {
            PrepareBuilder();
            result.hasYres = false;
            result.yres_ = 1080;
            return this;
          }
          
          public bool HasFrameRate {
            get { return result.hasFrameRate; }
          }
          public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type FrameRate {
            get { return result.FrameRate; }
            set { SetFrameRate(value); }
          }
          public Builder SetFrameRate(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasFrameRate = true;
            result.frameRate_ = value;
            return this;
          }
          public Builder SetFrameRate(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasFrameRate = true;
            result.frameRate_ = builderForValue.Build();
            return this;
          }
          public Builder MergeFrameRate(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasFrameRate &&
                result.frameRate_ != global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.DefaultInstance) {
                result.frameRate_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.CreateBuilder(result.frameRate_).MergeFrom(value).BuildPartial();
            } else {
              result.frameRate_ = value;
            }
            result.hasFrameRate = true;
            return this;
          }
          public Builder ClearFrameRate() {
            PrepareBuilder();
            result.hasFrameRate = false;
            result.frameRate_ = null;
            return this;
          }
          
          public bool HasFielded {
            get { return result.hasFielded; }
          }
          public bool Fielded {
            get { return result.Fielded; }
            set { SetFielded(value); }
          }
          public Builder SetFielded(bool value) {
            PrepareBuilder();
            result.hasFielded = true;
            result.fielded_ = value;
            return this;
          }
          public Builder ClearFielded() {
            PrepareBuilder();
            result.hasFielded = false;
            result.fielded_ = false;
            return this;
          }
          
          public bool HasAspectRatio {
            get { return result.hasAspectRatio; }
          }
          public float AspectRatio {
            get { return result.AspectRatio; }
            set { SetAspectRatio(value); }
          }
          public Builder SetAspectRatio(float value) {
            PrepareBuilder();
            result.hasAspectRatio = true;
            result.aspectRatio_ = value;
            return this;
          }
          public Builder ClearAspectRatio() {
            PrepareBuilder();
            result.hasAspectRatio = false;
            result.aspectRatio_ = 0F;
            return this;
          }
          
          public bool HasColorSpace {
            get { return result.hasColorSpace; }
          }
          public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space ColorSpace {
            get { return result.ColorSpace; }
            set { SetColorSpace(value); }
          }
          public Builder SetColorSpace(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space value) {
            PrepareBuilder();
            result.hasColorSpace = true;
            result.colorSpace_ = value;
            return this;
          }
          public Builder ClearColorSpace() {
            PrepareBuilder();
            result.hasColorSpace = false;
            result.colorSpace_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_space.e_cs_unknown;
            return this;
          }
          
          public bool HasColorCoding {
            get { return result.hasColorCoding; }
          }
          public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding ColorCoding {
            get { return result.ColorCoding; }
            set { SetColorCoding(value); }
          }
          public Builder SetColorCoding(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding value) {
            PrepareBuilder();
            result.hasColorCoding = true;
            result.colorCoding_ = value;
            return this;
          }
          public Builder ClearColorCoding() {
            PrepareBuilder();
            result.hasColorCoding = false;
            result.colorCoding_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.e_c_ntsc;
            return this;
          }
        }
        static video_settings_type() {
          object.ReferenceEquals(global::FrameWork.Data.Launcher.LauncherConfiguration.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          public enum e_color_space {
            e_cs_unknown = 0,
            e_cs_709 = 1,
            e_cs_601 = 2,
            e_cs_hlg = 3,
          }
          
          public enum e_color_coding {
            e_c_ntsc = 0,
            e_c_pal = 1,
            e_4_2_2_8_bit = 2,
            // The names the remote-capture apps (043, 049, 011) give the same two codings: 0 is
            // the YCbCr (Rec. 601 / 709, limited range) coding, 1 the full-range RGB coding.
            e_ColorCoding_YCbCr = e_c_ntsc,
            clr_c601 = e_c_ntsc,
            E_COLOR_YRYB = e_c_ntsc,
            eColor_Rec709 = e_c_ntsc,
            e_ColorCoding_sRGB = e_c_pal,
            clr_c709 = e_c_pal,
            eColor_sRGB = e_c_pal,
          }
          
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class frame_rate_type : pb::GeneratedMessageLite<frame_rate_type, frame_rate_type.Builder> {
            private frame_rate_type() { }
            private static readonly frame_rate_type defaultInstance = new frame_rate_type().MakeReadOnly();
            private static readonly string[] _frameRateTypeFieldNames = new string[] { "d", "n" };
            private static readonly uint[] _frameRateTypeFieldTags = new uint[] { 16, 8 };
            public static frame_rate_type DefaultInstance {
              get { return defaultInstance; }
            }
            
            public override frame_rate_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }
            
            protected override frame_rate_type ThisMessage {
              get { return this; }
            }
            
            public const int NFieldNumber = 1;
            private bool hasN;
            private int n_ = 0;
            public bool HasN {
              get { return hasN; }
            }
            public int N {
              get { return n_; }
            }
            
            public const int DFieldNumber = 2;
            private bool hasD;
            private int d_ = 0;
            public bool HasD {
              get { return hasD; }
            }
            public int D {
              get { return d_; }
            }
            
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _frameRateTypeFieldNames;
              if (hasN) {
                output.WriteInt32(1, field_names[1], N);
              }
              if (hasD) {
                output.WriteInt32(2, field_names[0], D);
              }
            }
            
            private int memoizedSerializedSize = -1;
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasN) {
                  size += pb::CodedOutputStream.ComputeInt32Size(1, N);
                }
                if (hasD) {
                  size += pb::CodedOutputStream.ComputeInt32Size(2, D);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasN) hash ^= n_.GetHashCode();
              if (hasD) hash ^= d_.GetHashCode();
              return hash;
            }
            
            public override bool Equals(object obj) {
              frame_rate_type other = obj as frame_rate_type;
              if (other == null) return false;
              if (hasN != other.hasN || (hasN && !n_.Equals(other.n_))) return false;
              if (hasD != other.hasD || (hasD && !d_.Equals(other.d_))) return false;
              return true;
            }
            
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("n", hasN, n_, writer);
              PrintField("d", hasD, d_, writer);
            }
            
            public static frame_rate_type ParseFrom(pb::ByteString data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static frame_rate_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static frame_rate_type ParseFrom(byte[] data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static frame_rate_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static frame_rate_type ParseFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static frame_rate_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            public static frame_rate_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
            }
            public static frame_rate_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
            }
            public static frame_rate_type ParseFrom(pb::ICodedInputStream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static frame_rate_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            private frame_rate_type MakeReadOnly() {
              return this;
            }
            
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(frame_rate_type prototype) {
              return new Builder(prototype);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<frame_rate_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(frame_rate_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              private bool resultIsReadOnly;
              private frame_rate_type result;
              
              private frame_rate_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  frame_rate_type original = result;
                  result = new frame_rate_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              protected override frame_rate_type MessageBeingBuilt {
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
              
              public override frame_rate_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.DefaultInstance; }
              }
              
              public override frame_rate_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is frame_rate_type) {
                  return MergeFrom((frame_rate_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              public override Builder MergeFrom(frame_rate_type other) {
                if (other == global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasN) {
                  N = other.N;
                }
                if (other.HasD) {
                  D = other.D;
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
                    int field_ordinal = global::System.Array.BinarySearch(_frameRateTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _frameRateTypeFieldTags[field_ordinal];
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
                      result.hasN = input.ReadInt32(ref result.n_);
                      break;
                    }
                    case 16: {
                      result.hasD = input.ReadInt32(ref result.d_);
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              public bool HasN {
                get { return result.hasN; }
              }
              public int N {
                get { return result.N; }
                set { SetN(value); }
              }
              public Builder SetN(int value) {
                PrepareBuilder();
                result.hasN = true;
                result.n_ = value;
                return this;
              }
              public Builder ClearN() {
                PrepareBuilder();
                result.hasN = false;
                result.n_ = 0;
                return this;
              }
              
              public bool HasD {
                get { return result.hasD; }
              }
              public int D {
                get { return result.D; }
                set { SetD(value); }
              }
              public Builder SetD(int value) {
                PrepareBuilder();
                result.hasD = true;
                result.d_ = value;
                return this;
              }
              public Builder ClearD() {
                PrepareBuilder();
                result.hasD = false;
                result.d_ = 0;
                return this;
              }
            }
            static frame_rate_type() {
              object.ReferenceEquals(global::FrameWork.Data.Launcher.LauncherConfiguration.Descriptor, null);
            }
          }
          
        }
        #endregion
        
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class audio_settings_type : pb::GeneratedMessageLite<audio_settings_type, audio_settings_type.Builder> {
        private audio_settings_type() { }
        private static readonly audio_settings_type defaultInstance = new audio_settings_type().MakeReadOnly();
        private static readonly string[] _audioSettingsTypeFieldNames = new string[] { "no_channels", "sample_rate" };
        private static readonly uint[] _audioSettingsTypeFieldTags = new uint[] { 16, 8 };
        public static audio_settings_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override audio_settings_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override audio_settings_type ThisMessage {
          get { return this; }
        }
        
        public const int SampleRateFieldNumber = 1;
        private bool hasSampleRate;
        private int sampleRate_ = 0;
        public bool HasSampleRate {
          get { return hasSampleRate; }
        }
        public int SampleRate {
          get { return sampleRate_; }
        }
        
        public const int NoChannelsFieldNumber = 2;
        private bool hasNoChannels;
        private int noChannels_ = 0;
        public bool HasNoChannels {
          get { return hasNoChannels; }
        }
        public int NoChannels {
          get { return noChannels_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _audioSettingsTypeFieldNames;
          if (hasSampleRate) {
            output.WriteInt32(1, field_names[1], SampleRate);
          }
          if (hasNoChannels) {
            output.WriteInt32(2, field_names[0], NoChannels);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasSampleRate) {
              size += pb::CodedOutputStream.ComputeInt32Size(1, SampleRate);
            }
            if (hasNoChannels) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, NoChannels);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasSampleRate) hash ^= sampleRate_.GetHashCode();
          if (hasNoChannels) hash ^= noChannels_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          audio_settings_type other = obj as audio_settings_type;
          if (other == null) return false;
          if (hasSampleRate != other.hasSampleRate || (hasSampleRate && !sampleRate_.Equals(other.sampleRate_))) return false;
          if (hasNoChannels != other.hasNoChannels || (hasNoChannels && !noChannels_.Equals(other.noChannels_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("sample_rate", hasSampleRate, sampleRate_, writer);
          PrintField("no_channels", hasNoChannels, noChannels_, writer);
        }
        
        public static audio_settings_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static audio_settings_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static audio_settings_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static audio_settings_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static audio_settings_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static audio_settings_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static audio_settings_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static audio_settings_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static audio_settings_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static audio_settings_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private audio_settings_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(audio_settings_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<audio_settings_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(audio_settings_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private audio_settings_type result;
          
          private audio_settings_type PrepareBuilder() {
            if (resultIsReadOnly) {
              audio_settings_type original = result;
              result = new audio_settings_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override audio_settings_type MessageBeingBuilt {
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
          
          public override audio_settings_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.DefaultInstance; }
          }
          
          public override audio_settings_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is audio_settings_type) {
              return MergeFrom((audio_settings_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(audio_settings_type other) {
            if (other == global::FrameWork.Data.Launcher.configuration.Types.audio_settings_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasSampleRate) {
              SampleRate = other.SampleRate;
            }
            if (other.HasNoChannels) {
              NoChannels = other.NoChannels;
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
                int field_ordinal = global::System.Array.BinarySearch(_audioSettingsTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _audioSettingsTypeFieldTags[field_ordinal];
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
                  result.hasSampleRate = input.ReadInt32(ref result.sampleRate_);
                  break;
                }
                case 16: {
                  result.hasNoChannels = input.ReadInt32(ref result.noChannels_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasSampleRate {
            get { return result.hasSampleRate; }
          }
          public int SampleRate {
            get { return result.SampleRate; }
            set { SetSampleRate(value); }
          }
          public Builder SetSampleRate(int value) {
            PrepareBuilder();
            result.hasSampleRate = true;
            result.sampleRate_ = value;
            return this;
          }
          public Builder ClearSampleRate() {
            PrepareBuilder();
            result.hasSampleRate = false;
            result.sampleRate_ = 0;
            return this;
          }
          
          public bool HasNoChannels {
            get { return result.hasNoChannels; }
          }
          public int NoChannels {
            get { return result.NoChannels; }
            set { SetNoChannels(value); }
          }
          public Builder SetNoChannels(int value) {
            PrepareBuilder();
            result.hasNoChannels = true;
            result.noChannels_ = value;
            return this;
          }
          public Builder ClearNoChannels() {
            PrepareBuilder();
            result.hasNoChannels = false;
            result.noChannels_ = 0;
            return this;
          }
        }
        static audio_settings_type() {
          object.ReferenceEquals(global::FrameWork.Data.Launcher.LauncherConfiguration.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class directory_pair_type : pb::GeneratedMessageLite<directory_pair_type, directory_pair_type.Builder> {
        private directory_pair_type() { }
        private static readonly directory_pair_type defaultInstance = new directory_pair_type().MakeReadOnly();
        private static readonly string[] _directoryPairTypeFieldNames = new string[] { "paths", "tag" };
        private static readonly uint[] _directoryPairTypeFieldTags = new uint[] { 18, 10 };
        public static directory_pair_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override directory_pair_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override directory_pair_type ThisMessage {
          get { return this; }
        }
        
        public const int TagFieldNumber = 1;
        private bool hasTag;
        private string tag_ = "";
        public bool HasTag {
          get { return hasTag; }
        }
        public string Tag {
          get { return tag_; }
        }
        
        public const int PathsFieldNumber = 2;
        private pbc::PopsicleList<string> paths_ = new pbc::PopsicleList<string>();
        public scg::IList<string> PathsList {
          get { return paths_; }
        }
        public int PathsCount {
          get { return paths_.Count; }
        }
        public string GetPaths(int index) {
          return paths_[index];
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _directoryPairTypeFieldNames;
          if (hasTag) {
            output.WriteString(1, field_names[1], Tag);
          }
          if (paths_.Count > 0) {
            output.WriteStringArray(2, field_names[0], paths_);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasTag) {
              size += pb::CodedOutputStream.ComputeStringSize(1, Tag);
            }
            {
              int dataSize = 0;
              foreach (string element in PathsList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 1 * paths_.Count;
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasTag) hash ^= tag_.GetHashCode();
          foreach(string i in paths_)
            hash ^= i.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          directory_pair_type other = obj as directory_pair_type;
          if (other == null) return false;
          if (hasTag != other.hasTag || (hasTag && !tag_.Equals(other.tag_))) return false;
          if(paths_.Count != other.paths_.Count) return false;
          for (int ix=0; ix < paths_.Count; ix++)
            if(!paths_[ix].Equals(other.paths_[ix])) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("tag", hasTag, tag_, writer);
          PrintField("paths", paths_, writer);
        }
        
        public static directory_pair_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static directory_pair_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static directory_pair_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static directory_pair_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static directory_pair_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static directory_pair_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static directory_pair_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static directory_pair_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static directory_pair_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static directory_pair_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private directory_pair_type MakeReadOnly() {
          paths_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(directory_pair_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<directory_pair_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(directory_pair_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private directory_pair_type result;
          
          private directory_pair_type PrepareBuilder() {
            if (resultIsReadOnly) {
              directory_pair_type original = result;
              result = new directory_pair_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override directory_pair_type MessageBeingBuilt {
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
          
          public override directory_pair_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type.DefaultInstance; }
          }
          
          public override directory_pair_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is directory_pair_type) {
              return MergeFrom((directory_pair_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(directory_pair_type other) {
            if (other == global::FrameWork.Data.Launcher.configuration.Types.directory_pair_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasTag) {
              Tag = other.Tag;
            }
            if (other.paths_.Count != 0) {
              result.paths_.Add(other.paths_);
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
                int field_ordinal = global::System.Array.BinarySearch(_directoryPairTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _directoryPairTypeFieldTags[field_ordinal];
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
                  result.hasTag = input.ReadString(ref result.tag_);
                  break;
                }
                case 18: {
                  input.ReadStringArray(tag, field_name, result.paths_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasTag {
            get { return result.hasTag; }
          }
          public string Tag {
            get { return result.Tag; }
            set { SetTag(value); }
          }
          public Builder SetTag(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasTag = true;
            result.tag_ = value;
            return this;
          }
          public Builder ClearTag() {
            PrepareBuilder();
            result.hasTag = false;
            result.tag_ = "";
            return this;
          }
          
          public pbc::IPopsicleList<string> PathsList {
            get { return PrepareBuilder().paths_; }
          }
          public int PathsCount {
            get { return result.PathsCount; }
          }
          public string GetPaths(int index) {
            return result.GetPaths(index);
          }
          public Builder SetPaths(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.paths_[index] = value;
            return this;
          }
          public Builder AddPaths(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.paths_.Add(value);
            return this;
          }
          public Builder AddRangePaths(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.paths_.Add(values);
            return this;
          }
          public Builder ClearPaths() {
            PrepareBuilder();
            result.paths_.Clear();
            return this;
          }
        }
        static directory_pair_type() {
          object.ReferenceEquals(global::FrameWork.Data.Launcher.LauncherConfiguration.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class defined_constant_type : pb::GeneratedMessageLite<defined_constant_type, defined_constant_type.Builder> {
        private defined_constant_type() { }
        private static readonly defined_constant_type defaultInstance = new defined_constant_type().MakeReadOnly();
        private static readonly string[] _definedConstantTypeFieldNames = new string[] { "name", "value" };
        private static readonly uint[] _definedConstantTypeFieldTags = new uint[] { 10, 18 };
        public static defined_constant_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override defined_constant_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override defined_constant_type ThisMessage {
          get { return this; }
        }
        
        public const int NameFieldNumber = 1;
        private bool hasName;
        private string name_ = "";
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        
        public const int ValueFieldNumber = 2;
        private bool hasValue;
        private string value_ = "";
        public bool HasValue {
          get { return hasValue; }
        }
        public string Value {
          get { return value_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _definedConstantTypeFieldNames;
          if (hasName) {
            output.WriteString(1, field_names[0], Name);
          }
          if (hasValue) {
            output.WriteString(2, field_names[1], Value);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasName) {
              size += pb::CodedOutputStream.ComputeStringSize(1, Name);
            }
            if (hasValue) {
              size += pb::CodedOutputStream.ComputeStringSize(2, Value);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasValue) hash ^= value_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          defined_constant_type other = obj as defined_constant_type;
          if (other == null) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasValue != other.hasValue || (hasValue && !value_.Equals(other.value_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("name", hasName, name_, writer);
          PrintField("value", hasValue, value_, writer);
        }
        
        public static defined_constant_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static defined_constant_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static defined_constant_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static defined_constant_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static defined_constant_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static defined_constant_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static defined_constant_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static defined_constant_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static defined_constant_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static defined_constant_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private defined_constant_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(defined_constant_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<defined_constant_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(defined_constant_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private defined_constant_type result;
          
          private defined_constant_type PrepareBuilder() {
            if (resultIsReadOnly) {
              defined_constant_type original = result;
              result = new defined_constant_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override defined_constant_type MessageBeingBuilt {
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
          
          public override defined_constant_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type.DefaultInstance; }
          }
          
          public override defined_constant_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is defined_constant_type) {
              return MergeFrom((defined_constant_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(defined_constant_type other) {
            if (other == global::FrameWork.Data.Launcher.configuration.Types.defined_constant_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasName) {
              Name = other.Name;
            }
            if (other.HasValue) {
              Value = other.Value;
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
                int field_ordinal = global::System.Array.BinarySearch(_definedConstantTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _definedConstantTypeFieldTags[field_ordinal];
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
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 18: {
                  result.hasValue = input.ReadString(ref result.value_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasName {
            get { return result.hasName; }
          }
          public string Name {
            get { return result.Name; }
            set { SetName(value); }
          }
          public Builder SetName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasName = true;
            result.name_ = value;
            return this;
          }
          public Builder ClearName() {
            PrepareBuilder();
            result.hasName = false;
            result.name_ = "";
            return this;
          }
          
          public bool HasValue {
            get { return result.hasValue; }
          }
          public string Value {
            get { return result.Value; }
            set { SetValue(value); }
          }
          public Builder SetValue(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasValue = true;
            result.value_ = value;
            return this;
          }
          public Builder ClearValue() {
            PrepareBuilder();
            result.hasValue = false;
            result.value_ = "";
            return this;
          }
        }
        static defined_constant_type() {
          object.ReferenceEquals(global::FrameWork.Data.Launcher.LauncherConfiguration.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
