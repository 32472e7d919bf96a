#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.ExternalApp {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class ExternalAppSettings {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static ExternalAppSettings() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
    private settings() { }
    private static readonly settings defaultInstance = new settings().MakeReadOnly();
    private static readonly string[] _settingsFieldNames = new string[] { "external_apps" };
    private static readonly uint[] _settingsFieldTags = new uint[] { 10 };
    public static settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override settings ThisMessage {
      get { return this; }
    }
    
    public const int ExternalAppsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.external_app_type> externalApps_ = new pbc::PopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.external_app_type>();
    public scg::IList<global::FrameWork.Data.ExternalApp.settings.Types.external_app_type> ExternalAppsList {
      get { return externalApps_; }
    }
    public int ExternalAppsCount {
      get { return externalApps_.Count; }
    }
    public global::FrameWork.Data.ExternalApp.settings.Types.external_app_type GetExternalApps(int index) {
      return externalApps_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _settingsFieldNames;
      if (externalApps_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], externalApps_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.ExternalApp.settings.Types.external_app_type element in ExternalAppsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.ExternalApp.settings.Types.external_app_type i in externalApps_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      settings other = obj as settings;
      if (other == null) return false;
      if(externalApps_.Count != other.externalApps_.Count) return false;
      for (int ix=0; ix < externalApps_.Count; ix++)
        if(!externalApps_[ix].Equals(other.externalApps_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("external_apps", externalApps_, writer);
    }
    
    public static settings ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static settings ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static settings ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static settings ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private settings MakeReadOnly() {
      externalApps_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(settings prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<settings, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private settings result;
      
      private settings PrepareBuilder() {
        if (resultIsReadOnly) {
          settings original = result;
          result = new settings();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override settings MessageBeingBuilt {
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
      
      public override settings DefaultInstanceForType {
        get { return global::FrameWork.Data.ExternalApp.settings.DefaultInstance; }
      }
      
      public override settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is settings) {
          return MergeFrom((settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(settings other) {
        if (other == global::FrameWork.Data.ExternalApp.settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.externalApps_.Count != 0) {
          result.externalApps_.Add(other.externalApps_);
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
            int field_ordinal = global::System.Array.BinarySearch(_settingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _settingsFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.externalApps_, global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.external_app_type> ExternalAppsList {
        get { return PrepareBuilder().externalApps_; }
      }
      public int ExternalAppsCount {
        get { return result.ExternalAppsCount; }
      }
      public global::FrameWork.Data.ExternalApp.settings.Types.external_app_type GetExternalApps(int index) {
        return result.GetExternalApps(index);
      }
      public Builder SetExternalApps(int index, global::FrameWork.Data.ExternalApp.settings.Types.external_app_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.externalApps_[index] = value;
        return this;
      }
      public Builder SetExternalApps(int index, global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.externalApps_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddExternalApps(global::FrameWork.Data.ExternalApp.settings.Types.external_app_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.externalApps_.Add(value);
        return this;
      }
      public Builder AddExternalApps(global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.externalApps_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeExternalApps(scg::IEnumerable<global::FrameWork.Data.ExternalApp.settings.Types.external_app_type> values) {
        PrepareBuilder();
        result.externalApps_.Add(values);
        return this;
      }
      public Builder ClearExternalApps() {
        PrepareBuilder();
        result.externalApps_.Clear();
        return this;
      }
    }
    static settings() {
      object.ReferenceEquals(global::FrameWork.Data.ExternalApp.ExternalAppSettings.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class external_app_type : pb::GeneratedMessageLite<external_app_type, external_app_type.Builder> {
        private external_app_type() { }
        private static readonly external_app_type defaultInstance = new external_app_type().MakeReadOnly();
        private static readonly string[] _externalAppTypeFieldNames = new string[] { "capture_monitor", "category", "cursor_capture_enabled", "is_running", "layout_config", "name", "path", "process_id", "relearn_command", "tracking_enabled", "window_handle" };
        private static readonly uint[] _externalAppTypeFieldTags = new uint[] { 72, 18, 64, 48, 58, 10, 42, 24, 90, 80, 32 };
        public static external_app_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override external_app_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override external_app_type ThisMessage {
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
        
        public const int CategoryFieldNumber = 2;
        private bool hasCategory;
        private string category_ = "";
        public bool HasCategory {
          get { return hasCategory; }
        }
        public string Category {
          get { return category_; }
        }
        
        public const int ProcessIdFieldNumber = 3;
        private bool hasProcessId;
        private int processId_ = 0;
        public bool HasProcessId {
          get { return hasProcessId; }
        }
        public int ProcessId {
          get { return processId_; }
        }
        
        public const int WindowHandleFieldNumber = 4;
        private bool hasWindowHandle;
        private long windowHandle_ = 0L;
        public bool HasWindowHandle {
          get { return hasWindowHandle; }
        }
        public long WindowHandle {
          get { return windowHandle_; }
        }
        
        public const int PathFieldNumber = 5;
        private bool hasPath;
        private string path_ = "";
        public bool HasPath {
          get { return hasPath; }
        }
        public string Path {
          get { return path_; }
        }
        
        public const int IsRunningFieldNumber = 6;
        private bool hasIsRunning;
        private bool isRunning_ = false;
        public bool HasIsRunning {
          get { return hasIsRunning; }
        }
        public bool IsRunning {
          get { return isRunning_; }
        }
        
        public const int LayoutConfigFieldNumber = 7;
        private bool hasLayoutConfig;
        private string layoutConfig_ = "";
        public bool HasLayoutConfig {
          get { return hasLayoutConfig; }
        }
        public string LayoutConfig {
          get { return layoutConfig_; }
        }
        
        public const int CursorCaptureEnabledFieldNumber = 8;
        private bool hasCursorCaptureEnabled;
        private bool cursorCaptureEnabled_ = false;
        public bool HasCursorCaptureEnabled {
          get { return hasCursorCaptureEnabled; }
        }
        public bool CursorCaptureEnabled {
          get { return cursorCaptureEnabled_; }
        }
        
        public const int CaptureMonitorFieldNumber = 9;
        private bool hasCaptureMonitor;
        private bool captureMonitor_ = false;
        public bool HasCaptureMonitor {
          get { return hasCaptureMonitor; }
        }
        public bool CaptureMonitor {
          get { return captureMonitor_; }
        }
        
        public const int TrackingEnabledFieldNumber = 10;
        private bool hasTrackingEnabled;
        private bool trackingEnabled_ = true;
        public bool HasTrackingEnabled {
          get { return hasTrackingEnabled; }
        }
        public bool TrackingEnabled {
          get { return trackingEnabled_; }
        }
        
        public const int RelearnCommandFieldNumber = 11;
        private bool hasRelearnCommand;
        private global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type relearnCommand_;
        public bool HasRelearnCommand {
          get { return hasRelearnCommand; }
        }
        public global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type RelearnCommand {
          get { return relearnCommand_ ?? global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.DefaultInstance; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _externalAppTypeFieldNames;
          if (hasName) {
            output.WriteString(1, field_names[5], Name);
          }
          if (hasCategory) {
            output.WriteString(2, field_names[1], Category);
          }
          if (hasProcessId) {
            output.WriteInt32(3, field_names[7], ProcessId);
          }
          if (hasWindowHandle) {
            output.WriteInt64(4, field_names[10], WindowHandle);
          }
          if (hasPath) {
            output.WriteString(5, field_names[6], Path);
          }
          if (hasIsRunning) {
            output.WriteBool(6, field_names[3], IsRunning);
          }
          if (hasLayoutConfig) {
            output.WriteString(7, field_names[4], LayoutConfig);
          }
          if (hasCursorCaptureEnabled) {
            output.WriteBool(8, field_names[2], CursorCaptureEnabled);
          }
          if (hasCaptureMonitor) {
            output.WriteBool(9, field_names[0], CaptureMonitor);
          }
          if (hasTrackingEnabled) {
            output.WriteBool(10, field_names[9], TrackingEnabled);
          }
          if (hasRelearnCommand) {
            output.WriteMessage(11, field_names[8], RelearnCommand);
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
            if (hasCategory) {
              size += pb::CodedOutputStream.ComputeStringSize(2, Category);
            }
            if (hasProcessId) {
              size += pb::CodedOutputStream.ComputeInt32Size(3, ProcessId);
            }
            if (hasWindowHandle) {
              size += pb::CodedOutputStream.ComputeInt64Size(4, WindowHandle);
            }
            if (hasPath) {
              size += pb::CodedOutputStream.ComputeStringSize(5, Path);
            }
            if (hasIsRunning) {
              size += pb::CodedOutputStream.ComputeBoolSize(6, IsRunning);
            }
            if (hasLayoutConfig) {
              size += pb::CodedOutputStream.ComputeStringSize(7, LayoutConfig);
            }
            if (hasCursorCaptureEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(8, CursorCaptureEnabled);
            }
            if (hasCaptureMonitor) {
              size += pb::CodedOutputStream.ComputeBoolSize(9, CaptureMonitor);
            }
            if (hasTrackingEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(10, TrackingEnabled);
            }
            if (hasRelearnCommand) {
              size += pb::CodedOutputStream.ComputeMessageSize(11, RelearnCommand);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasCategory) hash ^= category_.GetHashCode();
          if (hasProcessId) hash ^= processId_.GetHashCode();
          if (hasWindowHandle) hash ^= windowHandle_.GetHashCode();
          if (hasPath) hash ^= path_.GetHashCode();
          if (hasIsRunning) hash ^= isRunning_.GetHashCode();
          if (hasLayoutConfig) hash ^= layoutConfig_.GetHashCode();
          if (hasCursorCaptureEnabled) hash ^= cursorCaptureEnabled_.GetHashCode();
          if (hasCaptureMonitor) hash ^= captureMonitor_.GetHashCode();
          if (hasTrackingEnabled) hash ^= trackingEnabled_.GetHashCode();
          if (hasRelearnCommand) hash ^= relearnCommand_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          external_app_type other = obj as external_app_type;
          if (other == null) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasCategory != other.hasCategory || (hasCategory && !category_.Equals(other.category_))) return false;
          if (hasProcessId != other.hasProcessId || (hasProcessId && !processId_.Equals(other.processId_))) return false;
          if (hasWindowHandle != other.hasWindowHandle || (hasWindowHandle && !windowHandle_.Equals(other.windowHandle_))) return false;
          if (hasPath != other.hasPath || (hasPath && !path_.Equals(other.path_))) return false;
          if (hasIsRunning != other.hasIsRunning || (hasIsRunning && !isRunning_.Equals(other.isRunning_))) return false;
          if (hasLayoutConfig != other.hasLayoutConfig || (hasLayoutConfig && !layoutConfig_.Equals(other.layoutConfig_))) return false;
          if (hasCursorCaptureEnabled != other.hasCursorCaptureEnabled || (hasCursorCaptureEnabled && !cursorCaptureEnabled_.Equals(other.cursorCaptureEnabled_))) return false;
          if (hasCaptureMonitor != other.hasCaptureMonitor || (hasCaptureMonitor && !captureMonitor_.Equals(other.captureMonitor_))) return false;
          if (hasTrackingEnabled != other.hasTrackingEnabled || (hasTrackingEnabled && !trackingEnabled_.Equals(other.trackingEnabled_))) return false;
          if (hasRelearnCommand != other.hasRelearnCommand || (hasRelearnCommand && !relearnCommand_.Equals(other.relearnCommand_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("name", hasName, name_, writer);
          PrintField("category", hasCategory, category_, writer);
          PrintField("process_id", hasProcessId, processId_, writer);
          PrintField("window_handle", hasWindowHandle, windowHandle_, writer);
          PrintField("path", hasPath, path_, writer);
          PrintField("is_running", hasIsRunning, isRunning_, writer);
          PrintField("layout_config", hasLayoutConfig, layoutConfig_, writer);
          PrintField("cursor_capture_enabled", hasCursorCaptureEnabled, cursorCaptureEnabled_, writer);
          PrintField("capture_monitor", hasCaptureMonitor, captureMonitor_, writer);
          PrintField("tracking_enabled", hasTrackingEnabled, trackingEnabled_, writer);
          PrintField("relearn_command", hasRelearnCommand, relearnCommand_, writer);
        }
        
        public static external_app_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static external_app_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static external_app_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static external_app_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static external_app_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static external_app_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static external_app_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static external_app_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static external_app_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static external_app_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private external_app_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(external_app_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<external_app_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(external_app_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private external_app_type result;
          
          private external_app_type PrepareBuilder() {
            if (resultIsReadOnly) {
              external_app_type original = result;
              result = new external_app_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override external_app_type MessageBeingBuilt {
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
          
          public override external_app_type DefaultInstanceForType {
            get { return global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.DefaultInstance; }
          }
          
          public override external_app_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is external_app_type) {
              return MergeFrom((external_app_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(external_app_type other) {
            if (other == global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasName) {
              Name = other.Name;
            }
            if (other.HasCategory) {
              Category = other.Category;
            }
            if (other.HasProcessId) {
              ProcessId = other.ProcessId;
            }
            if (other.HasWindowHandle) {
              WindowHandle = other.WindowHandle;
            }
            if (other.HasPath) {
              Path = other.Path;
            }
            if (other.HasIsRunning) {
              IsRunning = other.IsRunning;
            }
            if (other.HasLayoutConfig) {
              LayoutConfig = other.LayoutConfig;
            }
            if (other.HasCursorCaptureEnabled) {
              CursorCaptureEnabled = other.CursorCaptureEnabled;
            }
            if (other.HasCaptureMonitor) {
              CaptureMonitor = other.CaptureMonitor;
            }
            if (other.HasTrackingEnabled) {
              TrackingEnabled = other.TrackingEnabled;
            }
            if (other.HasRelearnCommand) {
              MergeRelearnCommand(other.RelearnCommand);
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
                int field_ordinal = global::System.Array.BinarySearch(_externalAppTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _externalAppTypeFieldTags[field_ordinal];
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
                  result.hasCategory = input.ReadString(ref result.category_);
                  break;
                }
                case 24: {
                  result.hasProcessId = input.ReadInt32(ref result.processId_);
                  break;
                }
                case 32: {
                  result.hasWindowHandle = input.ReadInt64(ref result.windowHandle_);
                  break;
                }
                case 42: {
                  result.hasPath = input.ReadString(ref result.path_);
                  break;
                }
                case 48: {
                  result.hasIsRunning = input.ReadBool(ref result.isRunning_);
                  break;
                }
                case 58: {
                  result.hasLayoutConfig = input.ReadString(ref result.layoutConfig_);
                  break;
                }
                case 64: {
                  result.hasCursorCaptureEnabled = input.ReadBool(ref result.cursorCaptureEnabled_);
                  break;
                }
                case 72: {
                  result.hasCaptureMonitor = input.ReadBool(ref result.captureMonitor_);
                  break;
                }
                case 80: {
                  result.hasTrackingEnabled = input.ReadBool(ref result.trackingEnabled_);
                  break;
                }
                case 90: {
                  global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.Builder subBuilder = global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.CreateBuilder();
                  if (result.hasRelearnCommand) {
                    subBuilder.MergeFrom(RelearnCommand);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  RelearnCommand = subBuilder.BuildPartial();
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
          
          public bool HasCategory {
            get { return result.hasCategory; }
          }
          public string Category {
            get { return result.Category; }
            set { SetCategory(value); }
          }
          public Builder SetCategory(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCategory = true;
            result.category_ = value;
            return this;
          }
          public Builder ClearCategory() {
            PrepareBuilder();
            result.hasCategory = false;
            result.category_ = "";
            return this;
          }
          
          public bool HasProcessId {
            get { return result.hasProcessId; }
          }
          public int ProcessId {
            get { return result.ProcessId; }
            set { SetProcessId(value); }
          }
          public Builder SetProcessId(int value) {
            PrepareBuilder();
            result.hasProcessId = true;
            result.processId_ = value;
            return this;
          }
          public Builder ClearProcessId() {
            PrepareBuilder();
            result.hasProcessId = false;
            result.processId_ = 0;
            return this;
          }
          
          public bool HasWindowHandle {
            get { return result.hasWindowHandle; }
          }
          public long WindowHandle {
            get { return result.WindowHandle; }
            set { SetWindowHandle(value); }
          }
          public Builder SetWindowHandle(long value) {
            PrepareBuilder();
            result.hasWindowHandle = true;
            result.windowHandle_ = value;
            return this;
          }
          public Builder ClearWindowHandle() {
            PrepareBuilder();
            result.hasWindowHandle = false;
            result.windowHandle_ = 0L;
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
          
          public bool HasIsRunning {
            get { return result.hasIsRunning; }
          }
          public bool IsRunning {
            get { return result.IsRunning; }
            set { SetIsRunning(value); }
          }
          public Builder SetIsRunning(bool value) {
            PrepareBuilder();
            result.hasIsRunning = true;
            result.isRunning_ = value;
            return this;
          }
          public Builder ClearIsRunning() {
            PrepareBuilder();
            result.hasIsRunning = false;
            result.isRunning_ = false;
            return this;
          }
          
          public bool HasLayoutConfig {
            get { return result.hasLayoutConfig; }
          }
          public string LayoutConfig {
            get { return result.LayoutConfig; }
            set { SetLayoutConfig(value); }
          }
          public Builder SetLayoutConfig(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasLayoutConfig = true;
            result.layoutConfig_ = value;
            return this;
          }
          public Builder ClearLayoutConfig() {
            PrepareBuilder();
            result.hasLayoutConfig = false;
            result.layoutConfig_ = "";
            return this;
          }
          
          public bool HasCursorCaptureEnabled {
            get { return result.hasCursorCaptureEnabled; }
          }
          public bool CursorCaptureEnabled {
            get { return result.CursorCaptureEnabled; }
            set { SetCursorCaptureEnabled(value); }
          }
          public Builder SetCursorCaptureEnabled(bool value) {
            PrepareBuilder();
            result.hasCursorCaptureEnabled = true;
            result.cursorCaptureEnabled_ = value;
            return this;
          }
          public Builder ClearCursorCaptureEnabled() {
            PrepareBuilder();
            result.hasCursorCaptureEnabled = false;
            result.cursorCaptureEnabled_ = false;
            return this;
          }
          
          public bool HasCaptureMonitor {
            get { return result.hasCaptureMonitor; }
          }
          public bool CaptureMonitor {
            get { return result.CaptureMonitor; }
            set { SetCaptureMonitor(value); }
          }
          public Builder SetCaptureMonitor(bool value) {
            PrepareBuilder();
            result.hasCaptureMonitor = true;
            result.captureMonitor_ = value;
            return this;
          }
          public Builder ClearCaptureMonitor() {
            PrepareBuilder();
            result.hasCaptureMonitor = false;
            result.captureMonitor_ = false;
            return this;
          }
          
          public bool HasTrackingEnabled {
            get { return result.hasTrackingEnabled; }
          }
          public bool TrackingEnabled {
            get { return result.TrackingEnabled; }
            set { SetTrackingEnabled(value); }
          }
          public Builder SetTrackingEnabled(bool value) {
            PrepareBuilder();
            result.hasTrackingEnabled = true;
            result.trackingEnabled_ = value;
            return this;
          }
          public Builder ClearTrackingEnabled() {
            PrepareBuilder();
            result.hasTrackingEnabled = false;
            result.trackingEnabled_ = true;
            return this;
          }
          
          public bool HasRelearnCommand {
            get { return result.hasRelearnCommand; }
          }
          public global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type RelearnCommand {
            get { return result.RelearnCommand; }
            set { SetRelearnCommand(value); }
          }
          public Builder SetRelearnCommand(global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasRelearnCommand = true;
            result.relearnCommand_ = value;
            return this;
          }
          public Builder SetRelearnCommand(global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasRelearnCommand = true;
            result.relearnCommand_ = builderForValue.Build();
            return this;
          }
          public Builder MergeRelearnCommand(global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasRelearnCommand &&
                result.relearnCommand_ != global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.DefaultInstance) {
                result.relearnCommand_ = global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.CreateBuilder(result.relearnCommand_).MergeFrom(value).BuildPartial();
            } else {
              result.relearnCommand_ = value;
            }
            result.hasRelearnCommand = true;
            return this;
          }
          public Builder ClearRelearnCommand() {
            PrepareBuilder();
            result.hasRelearnCommand = false;
            result.relearnCommand_ = null;
            return this;
          }
        }
        static external_app_type() {
          object.ReferenceEquals(global::FrameWork.Data.ExternalApp.ExternalAppSettings.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          public enum relearn_type_enum {
            RELEARN_NONE = 0,
            RELEARN_KEY_SEWITCH = 1,
          }
          
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class relearn_command_type : pb::GeneratedMessageLite<relearn_command_type, relearn_command_type.Builder> {
            private relearn_command_type() { }
            private static readonly relearn_command_type defaultInstance = new relearn_command_type().MakeReadOnly();
            private static readonly string[] _relearnCommandTypeFieldNames = new string[] { "time_stamp", "type" };
            private static readonly uint[] _relearnCommandTypeFieldTags = new uint[] { 16, 8 };
            public static relearn_command_type DefaultInstance {
              get { return defaultInstance; }
            }
            
            public override relearn_command_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }
            
            protected override relearn_command_type ThisMessage {
              get { return this; }
            }
            
            public const int TypeFieldNumber = 1;
            private bool hasType;
            private global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum type_ = global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum.RELEARN_NONE;
            public bool HasType {
              get { return hasType; }
            }
            public global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum Type {
              get { return type_; }
            }
            
            public const int TimeStampFieldNumber = 2;
            private bool hasTimeStamp;
            private ulong timeStamp_ = 0UL;
            public bool HasTimeStamp {
              get { return hasTimeStamp; }
            }
            public ulong TimeStamp {
              get { return timeStamp_; }
            }
            
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _relearnCommandTypeFieldNames;
              if (hasType) {
                output.WriteEnum(1, field_names[1], (int) Type, Type);
              }
              if (hasTimeStamp) {
                output.WriteUInt64(2, field_names[0], TimeStamp);
              }
            }
            
            private int memoizedSerializedSize = -1;
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasType) {
                  size += pb::CodedOutputStream.ComputeEnumSize(1, (int) Type);
                }
                if (hasTimeStamp) {
                  size += pb::CodedOutputStream.ComputeUInt64Size(2, TimeStamp);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasType) hash ^= type_.GetHashCode();
              if (hasTimeStamp) hash ^= timeStamp_.GetHashCode();
              return hash;
            }
            
            public override bool Equals(object obj) {
              relearn_command_type other = obj as relearn_command_type;
              if (other == null) return false;
              if (hasType != other.hasType || (hasType && !type_.Equals(other.type_))) return false;
              if (hasTimeStamp != other.hasTimeStamp || (hasTimeStamp && !timeStamp_.Equals(other.timeStamp_))) return false;
              return true;
            }
            
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("type", hasType, type_, writer);
              PrintField("time_stamp", hasTimeStamp, timeStamp_, writer);
            }
            
            public static relearn_command_type ParseFrom(pb::ByteString data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static relearn_command_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static relearn_command_type ParseFrom(byte[] data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static relearn_command_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static relearn_command_type ParseFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static relearn_command_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            public static relearn_command_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
            }
            public static relearn_command_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
            }
            public static relearn_command_type ParseFrom(pb::ICodedInputStream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static relearn_command_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            private relearn_command_type MakeReadOnly() {
              return this;
            }
            
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(relearn_command_type prototype) {
              return new Builder(prototype);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<relearn_command_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(relearn_command_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              private bool resultIsReadOnly;
              private relearn_command_type result;
              
              private relearn_command_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  relearn_command_type original = result;
                  result = new relearn_command_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              protected override relearn_command_type MessageBeingBuilt {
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
              
              public override relearn_command_type DefaultInstanceForType {
                get { return global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.DefaultInstance; }
              }
              
              public override relearn_command_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is relearn_command_type) {
                  return MergeFrom((relearn_command_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              public override Builder MergeFrom(relearn_command_type other) {
                if (other == global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_command_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasType) {
                  Type = other.Type;
                }
                if (other.HasTimeStamp) {
                  TimeStamp = other.TimeStamp;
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
                    int field_ordinal = global::System.Array.BinarySearch(_relearnCommandTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _relearnCommandTypeFieldTags[field_ordinal];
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
                      if(input.ReadEnum(ref result.type_, out unknown)) {
                        result.hasType = true;
                      }
                      break;
                    }
                    case 16: {
                      result.hasTimeStamp = input.ReadUInt64(ref result.timeStamp_);
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              public bool HasType {
                get { return result.hasType; }
              }
              public global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum Type {
                get { return result.Type; }
                set { SetType(value); }
              }
              public Builder SetType(global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum value) {
                PrepareBuilder();
                result.hasType = true;
                result.type_ = value;
                return this;
              }
              public Builder ClearType() {
                PrepareBuilder();
                result.hasType = false;
                result.type_ = global::FrameWork.Data.ExternalApp.settings.Types.external_app_type.Types.relearn_type_enum.RELEARN_NONE;
                return this;
              }
              
              public bool HasTimeStamp {
                get { return result.hasTimeStamp; }
              }
              public ulong TimeStamp {
                get { return result.TimeStamp; }
                set { SetTimeStamp(value); }
              }
              public Builder SetTimeStamp(ulong value) {
                PrepareBuilder();
                result.hasTimeStamp = true;
                result.timeStamp_ = value;
                return this;
              }
              public Builder ClearTimeStamp() {
                PrepareBuilder();
                result.hasTimeStamp = false;
                result.timeStamp_ = 0UL;
                return this;
              }
            }
            static relearn_command_type() {
              object.ReferenceEquals(global::FrameWork.Data.ExternalApp.ExternalAppSettings.Descriptor, null);
            }
          }
          
        }
        #endregion
        
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class feedback_type : pb::GeneratedMessageLite<feedback_type, feedback_type.Builder> {
        private feedback_type() { }
        private static readonly feedback_type defaultInstance = new feedback_type().MakeReadOnly();
        private static readonly string[] _feedbackTypeFieldNames = new string[] { "apps" };
        private static readonly uint[] _feedbackTypeFieldTags = new uint[] { 10 };
        public static feedback_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override feedback_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override feedback_type ThisMessage {
          get { return this; }
        }
        
        public const int AppsFieldNumber = 1;
        private pbc::PopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type> apps_ = new pbc::PopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type>();
        public scg::IList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type> AppsList {
          get { return apps_; }
        }
        public int AppsCount {
          get { return apps_.Count; }
        }
        public global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type GetApps(int index) {
          return apps_[index];
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _feedbackTypeFieldNames;
          if (apps_.Count > 0) {
            output.WriteMessageArray(1, field_names[0], apps_);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            foreach (global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type element in AppsList) {
              size += pb::CodedOutputStream.ComputeMessageSize(1, element);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          foreach(global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type i in apps_)
            hash ^= i.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          feedback_type other = obj as feedback_type;
          if (other == null) return false;
          if(apps_.Count != other.apps_.Count) return false;
          for (int ix=0; ix < apps_.Count; ix++)
            if(!apps_[ix].Equals(other.apps_[ix])) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("apps", apps_, writer);
        }
        
        public static feedback_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static feedback_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static feedback_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static feedback_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static feedback_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static feedback_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static feedback_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static feedback_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static feedback_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static feedback_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private feedback_type MakeReadOnly() {
          apps_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(feedback_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<feedback_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(feedback_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private feedback_type result;
          
          private feedback_type PrepareBuilder() {
            if (resultIsReadOnly) {
              feedback_type original = result;
              result = new feedback_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override feedback_type MessageBeingBuilt {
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
          
          public override feedback_type DefaultInstanceForType {
            get { return global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.DefaultInstance; }
          }
          
          public override feedback_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is feedback_type) {
              return MergeFrom((feedback_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(feedback_type other) {
            if (other == global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.apps_.Count != 0) {
              result.apps_.Add(other.apps_);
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
                int field_ordinal = global::System.Array.BinarySearch(_feedbackTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _feedbackTypeFieldTags[field_ordinal];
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
                  input.ReadMessageArray(tag, field_name, result.apps_, global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.DefaultInstance, extensionRegistry);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public pbc::IPopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type> AppsList {
            get { return PrepareBuilder().apps_; }
          }
          public int AppsCount {
            get { return result.AppsCount; }
          }
          public global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type GetApps(int index) {
            return result.GetApps(index);
          }
          public Builder SetApps(int index, global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.apps_[index] = value;
            return this;
          }
          public Builder SetApps(int index, global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.apps_[index] = builderForValue.Build();
            return this;
          }
          public Builder AddApps(global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.apps_.Add(value);
            return this;
          }
          public Builder AddApps(global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.apps_.Add(builderForValue.Build());
            return this;
          }
          public Builder AddRangeApps(scg::IEnumerable<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type> values) {
            PrepareBuilder();
            result.apps_.Add(values);
            return this;
          }
          public Builder ClearApps() {
            PrepareBuilder();
            result.apps_.Clear();
            return this;
          }
        }
        static feedback_type() {
          object.ReferenceEquals(global::FrameWork.Data.ExternalApp.ExternalAppSettings.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class app_type : pb::GeneratedMessageLite<app_type, app_type.Builder> {
            private app_type() { }
            private static readonly app_type defaultInstance = new app_type().MakeReadOnly();
            private static readonly string[] _appTypeFieldNames = new string[] { "callers", "window_handle" };
            private static readonly uint[] _appTypeFieldTags = new uint[] { 18, 8 };
            public static app_type DefaultInstance {
              get { return defaultInstance; }
            }
            
            public override app_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }
            
            protected override app_type ThisMessage {
              get { return this; }
            }
            
            public const int WindowHandleFieldNumber = 1;
            private bool hasWindowHandle;
            private long windowHandle_ = 0L;
            public bool HasWindowHandle {
              get { return hasWindowHandle; }
            }
            public long WindowHandle {
              get { return windowHandle_; }
            }
            
            public const int CallersFieldNumber = 2;
            private pbc::PopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type> callers_ = new pbc::PopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type>();
            public scg::IList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type> CallersList {
              get { return callers_; }
            }
            public int CallersCount {
              get { return callers_.Count; }
            }
            public global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type GetCallers(int index) {
              return callers_[index];
            }
            
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _appTypeFieldNames;
              if (hasWindowHandle) {
                output.WriteInt64(1, field_names[1], WindowHandle);
              }
              if (callers_.Count > 0) {
                output.WriteMessageArray(2, field_names[0], callers_);
              }
            }
            
            private int memoizedSerializedSize = -1;
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasWindowHandle) {
                  size += pb::CodedOutputStream.ComputeInt64Size(1, WindowHandle);
                }
                foreach (global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type element in CallersList) {
                  size += pb::CodedOutputStream.ComputeMessageSize(2, element);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasWindowHandle) hash ^= windowHandle_.GetHashCode();
              foreach(global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type i in callers_)
                hash ^= i.GetHashCode();
              return hash;
            }
            
            public override bool Equals(object obj) {
              app_type other = obj as app_type;
              if (other == null) return false;
              if (hasWindowHandle != other.hasWindowHandle || (hasWindowHandle && !windowHandle_.Equals(other.windowHandle_))) return false;
              if(callers_.Count != other.callers_.Count) return false;
              for (int ix=0; ix < callers_.Count; ix++)
                if(!callers_[ix].Equals(other.callers_[ix])) return false;
              return true;
            }
            
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("window_handle", hasWindowHandle, windowHandle_, writer);
              PrintField("callers", callers_, writer);
            }
            
            public static app_type ParseFrom(pb::ByteString data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static app_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static app_type ParseFrom(byte[] data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static app_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static app_type ParseFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static app_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            public static app_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
            }
            public static app_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
            }
            public static app_type ParseFrom(pb::ICodedInputStream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static app_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            private app_type MakeReadOnly() {
              callers_.MakeReadOnly();
              return this;
            }
            
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(app_type prototype) {
              return new Builder(prototype);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<app_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(app_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              private bool resultIsReadOnly;
              private app_type result;
              
              private app_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  app_type original = result;
                  result = new app_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              protected override app_type MessageBeingBuilt {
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
              
              public override app_type DefaultInstanceForType {
                get { return global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.DefaultInstance; }
              }
              
              public override app_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is app_type) {
                  return MergeFrom((app_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              public override Builder MergeFrom(app_type other) {
                if (other == global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasWindowHandle) {
                  WindowHandle = other.WindowHandle;
                }
                if (other.callers_.Count != 0) {
                  result.callers_.Add(other.callers_);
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
                    int field_ordinal = global::System.Array.BinarySearch(_appTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _appTypeFieldTags[field_ordinal];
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
                      result.hasWindowHandle = input.ReadInt64(ref result.windowHandle_);
                      break;
                    }
                    case 18: {
                      input.ReadMessageArray(tag, field_name, result.callers_, global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type.DefaultInstance, extensionRegistry);
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              public bool HasWindowHandle {
                get { return result.hasWindowHandle; }
              }
              public long WindowHandle {
                get { return result.WindowHandle; }
                set { SetWindowHandle(value); }
              }
              public Builder SetWindowHandle(long value) {
                PrepareBuilder();
                result.hasWindowHandle = true;
                result.windowHandle_ = value;
                return this;
              }
              public Builder ClearWindowHandle() {
                PrepareBuilder();
                result.hasWindowHandle = false;
                result.windowHandle_ = 0L;
                return this;
              }
              
              public pbc::IPopsicleList<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type> CallersList {
                get { return PrepareBuilder().callers_; }
              }
              public int CallersCount {
                get { return result.CallersCount; }
              }
              public global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type GetCallers(int index) {
                return result.GetCallers(index);
              }
              public Builder SetCallers(int index, global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.callers_[index] = value;
                return this;
              }
              public Builder SetCallers(int index, global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.callers_[index] = builderForValue.Build();
                return this;
              }
              public Builder AddCallers(global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.callers_.Add(value);
                return this;
              }
              public Builder AddCallers(global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.callers_.Add(builderForValue.Build());
                return this;
              }
              public Builder AddRangeCallers(scg::IEnumerable<global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type> values) {
                PrepareBuilder();
                result.callers_.Add(values);
                return this;
              }
              public Builder ClearCallers() {
                PrepareBuilder();
                result.callers_.Clear();
                return this;
              }
            }
            static app_type() {
              object.ReferenceEquals(global::FrameWork.Data.ExternalApp.ExternalAppSettings.Descriptor, null);
            }
            
            #region Nested types
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static partial class Types {
              [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
              public sealed partial class rect_type : pb::GeneratedMessageLite<rect_type, rect_type.Builder> {
                private rect_type() { }
                private static readonly rect_type defaultInstance = new rect_type().MakeReadOnly();
                private static readonly string[] _rectTypeFieldNames = new string[] { "caller_index", "height", "left", "top", "width" };
                private static readonly uint[] _rectTypeFieldTags = new uint[] { 8, 40, 16, 24, 32 };
                public static rect_type DefaultInstance {
                  get { return defaultInstance; }
                }
                
                public override rect_type DefaultInstanceForType {
                  get { return DefaultInstance; }
                }
                
                protected override rect_type ThisMessage {
                  get { return this; }
                }
                
                public const int CallerIndexFieldNumber = 1;
                private bool hasCallerIndex;
                private int callerIndex_ = -1;
                public bool HasCallerIndex {
                  get { return hasCallerIndex; }
                }
                public int CallerIndex {
                  get { return callerIndex_; }
                }
                
                public const int LeftFieldNumber = 2;
                private bool hasLeft;
                private int left_ = 0;
                public bool HasLeft {
                  get { return hasLeft; }
                }
                public int Left {
                  get { return left_; }
                }
                
                public const int TopFieldNumber = 3;
                private bool hasTop;
                private int top_ = 0;
                public bool HasTop {
                  get { return hasTop; }
                }
                public int Top {
                  get { return top_; }
                }
                
                public const int WidthFieldNumber = 4;
                private bool hasWidth;
                private int width_ = 0;
                public bool HasWidth {
                  get { return hasWidth; }
                }
                public int Width {
                  get { return width_; }
                }
                
                public const int HeightFieldNumber = 5;
                private bool hasHeight;
                private int height_ = 0;
                public bool HasHeight {
                  get { return hasHeight; }
                }
                public int Height {
                  get { return height_; }
                }
                
                public override bool IsInitialized {
                  get {
                    return true;
                  }
                }
                
                public override void WriteTo(pb::ICodedOutputStream output) {
                  int size = SerializedSize;
                  string[] field_names = _rectTypeFieldNames;
                  if (hasCallerIndex) {
                    output.WriteInt32(1, field_names[0], CallerIndex);
                  }
                  if (hasLeft) {
                    output.WriteInt32(2, field_names[2], Left);
                  }
                  if (hasTop) {
                    output.WriteInt32(3, field_names[3], Top);
                  }
                  if (hasWidth) {
                    output.WriteInt32(4, field_names[4], Width);
                  }
                  if (hasHeight) {
                    output.WriteInt32(5, field_names[1], Height);
                  }
                }
                
                private int memoizedSerializedSize = -1;
                public override int SerializedSize {
                  get {
                    int size = memoizedSerializedSize;
                    if (size != -1) return size;
                    
                    size = 0;
                    if (hasCallerIndex) {
                      size += pb::CodedOutputStream.ComputeInt32Size(1, CallerIndex);
                    }
                    if (hasLeft) {
                      size += pb::CodedOutputStream.ComputeInt32Size(2, Left);
                    }
                    if (hasTop) {
                      size += pb::CodedOutputStream.ComputeInt32Size(3, Top);
                    }
                    if (hasWidth) {
                      size += pb::CodedOutputStream.ComputeInt32Size(4, Width);
                    }
                    if (hasHeight) {
                      size += pb::CodedOutputStream.ComputeInt32Size(5, Height);
                    }
                    memoizedSerializedSize = size;
                    return size;
                  }
                }
                
                public override int GetHashCode() {
                  int hash = GetType().GetHashCode();
                  if (hasCallerIndex) hash ^= callerIndex_.GetHashCode();
                  if (hasLeft) hash ^= left_.GetHashCode();
                  if (hasTop) hash ^= top_.GetHashCode();
                  if (hasWidth) hash ^= width_.GetHashCode();
                  if (hasHeight) hash ^= height_.GetHashCode();
                  return hash;
                }
                
                public override bool Equals(object obj) {
                  rect_type other = obj as rect_type;
                  if (other == null) return false;
                  if (hasCallerIndex != other.hasCallerIndex || (hasCallerIndex && !callerIndex_.Equals(other.callerIndex_))) return false;
                  if (hasLeft != other.hasLeft || (hasLeft && !left_.Equals(other.left_))) return false;
                  if (hasTop != other.hasTop || (hasTop && !top_.Equals(other.top_))) return false;
                  if (hasWidth != other.hasWidth || (hasWidth && !width_.Equals(other.width_))) return false;
                  if (hasHeight != other.hasHeight || (hasHeight && !height_.Equals(other.height_))) return false;
                  return true;
                }
                
                public override void PrintTo(global::System.IO.TextWriter writer) {
                  PrintField("caller_index", hasCallerIndex, callerIndex_, writer);
                  PrintField("left", hasLeft, left_, writer);
                  PrintField("top", hasTop, top_, writer);
                  PrintField("width", hasWidth, width_, writer);
                  PrintField("height", hasHeight, height_, writer);
                }
                
                public static rect_type ParseFrom(pb::ByteString data) {
                  return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static rect_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
                }
                public static rect_type ParseFrom(byte[] data) {
                  return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static rect_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
                }
                public static rect_type ParseFrom(global::System.IO.Stream input) {
                  return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                public static rect_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
                }
                public static rect_type ParseDelimitedFrom(global::System.IO.Stream input) {
                  return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
                }
                public static rect_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
                }
                public static rect_type ParseFrom(pb::ICodedInputStream input) {
                  return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                public static rect_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                  return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
                }
                private rect_type MakeReadOnly() {
                  return this;
                }
                
                public static Builder CreateBuilder() { return new Builder(); }
                public override Builder ToBuilder() { return CreateBuilder(this); }
                public override Builder CreateBuilderForType() { return new Builder(); }
                public static Builder CreateBuilder(rect_type prototype) {
                  return new Builder(prototype);
                }
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public sealed partial class Builder : pb::GeneratedBuilderLite<rect_type, Builder> {
                  protected override Builder ThisBuilder {
                    get { return this; }
                  }
                  public Builder() {
                    result = DefaultInstance;
                    resultIsReadOnly = true;
                  }
                  internal Builder(rect_type cloneFrom) {
                    result = cloneFrom;
                    resultIsReadOnly = true;
                  }
                  
                  private bool resultIsReadOnly;
                  private rect_type result;
                  
                  private rect_type PrepareBuilder() {
                    if (resultIsReadOnly) {
                      rect_type original = result;
                      result = new rect_type();
                      resultIsReadOnly = false;
                      MergeFrom(original);
                    }
                    return result;
                  }
                  
                  public override bool IsInitialized {
                    get { return result.IsInitialized; }
                  }
                  
                  protected override rect_type MessageBeingBuilt {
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
                  
                  public override rect_type DefaultInstanceForType {
                    get { return global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type.DefaultInstance; }
                  }
                  
                  public override rect_type BuildPartial() {
                    if (resultIsReadOnly) {
                      return result;
                    }
                    resultIsReadOnly = true;
                    return result.MakeReadOnly();
                  }
                  
                  public override Builder MergeFrom(pb::IMessageLite other) {
                    if (other is rect_type) {
                      return MergeFrom((rect_type) other);
                    } else {
                      base.MergeFrom(other);
                      return this;
                    }
                  }
                  
                  public override Builder MergeFrom(rect_type other) {
                    if (other == global::FrameWork.Data.ExternalApp.settings.Types.feedback_type.Types.app_type.Types.rect_type.DefaultInstance) return this;
                    PrepareBuilder();
                    if (other.HasCallerIndex) {
                      CallerIndex = other.CallerIndex;
                    }
                    if (other.HasLeft) {
                      Left = other.Left;
                    }
                    if (other.HasTop) {
                      Top = other.Top;
                    }
                    if (other.HasWidth) {
                      Width = other.Width;
                    }
                    if (other.HasHeight) {
                      Height = other.Height;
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
                        int field_ordinal = global::System.Array.BinarySearch(_rectTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                        if(field_ordinal >= 0)
                          tag = _rectTypeFieldTags[field_ordinal];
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
                          result.hasCallerIndex = input.ReadInt32(ref result.callerIndex_);
                          break;
                        }
                        case 16: {
                          result.hasLeft = input.ReadInt32(ref result.left_);
                          break;
                        }
                        case 24: {
                          result.hasTop = input.ReadInt32(ref result.top_);
                          break;
                        }
                        case 32: {
                          result.hasWidth = input.ReadInt32(ref result.width_);
                          break;
                        }
                        case 40: {
                          result.hasHeight = input.ReadInt32(ref result.height_);
                          break;
                        }
                      }
                    }
                    
                    return this;
                  }
                  
                  
                  public bool HasCallerIndex {
                    get { return result.hasCallerIndex; }
                  }
                  public int CallerIndex {
                    get { return result.CallerIndex; }
                    set { SetCallerIndex(value); }
                  }
                  public Builder SetCallerIndex(int value) {
                    PrepareBuilder();
                    result.hasCallerIndex = true;
                    result.callerIndex_ = value;
                    return this;
                  }
                  public Builder ClearCallerIndex() {
                    PrepareBuilder();
                    result.hasCallerIndex = false;
                    result.callerIndex_ = -1;
                    return this;
                  }
                  
                  public bool HasLeft {
                    get { return result.hasLeft; }
                  }
                  public int Left {
                    get { return result.Left; }
                    set { SetLeft(value); }
                  }
                  public Builder SetLeft(int value) {
                    PrepareBuilder();
                    result.hasLeft = true;
                    result.left_ = value;
                    return this;
                  }
                  public Builder ClearLeft() {
                    PrepareBuilder();
                    result.hasLeft = false;
                    result.left_ = 0;
                    return this;
                  }
                  
                  public bool HasTop {
                    get { return result.hasTop; }
                  }
                  public int Top {
                    get { return result.Top; }
                    set { SetTop(value); }
                  }
                  public Builder SetTop(int value) {
                    PrepareBuilder();
                    result.hasTop = true;
                    result.top_ = value;
                    return this;
                  }
                  public Builder ClearTop() {
                    PrepareBuilder();
                    result.hasTop = false;
                    result.top_ = 0;
                    return this;
                  }
                  
                  public bool HasWidth {
                    get { return result.hasWidth; }
                  }
                  public int Width {
                    get { return result.Width; }
                    set { SetWidth(value); }
                  }
                  public Builder SetWidth(int value) {
                    PrepareBuilder();
                    result.hasWidth = true;
                    result.width_ = value;
                    return this;
                  }
                  public Builder ClearWidth() {
                    PrepareBuilder();
                    result.hasWidth = false;
                    result.width_ = 0;
                    return this;
                  }
                  
                  public bool HasHeight {
                    get { return result.hasHeight; }
                  }
                  public int Height {
                    get { return result.Height; }
                    set { SetHeight(value); }
                  }
                  public Builder SetHeight(int value) {
                    PrepareBuilder();
                    result.hasHeight = true;
                    result.height_ = value;
                    return this;
                  }
                  public Builder ClearHeight() {
                    PrepareBuilder();
                    result.hasHeight = false;
                    result.height_ = 0;
                    return this;
                  }
                }
                static rect_type() {
                  object.ReferenceEquals(global::FrameWork.Data.ExternalApp.ExternalAppSettings.Descriptor, null);
                }
              }
              
            }
            #endregion
            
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
