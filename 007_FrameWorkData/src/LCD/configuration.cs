#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.LCD {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class LCDConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static LCDConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "rotation", "tally_overlay", "video_format" };
    private static readonly uint[] _configurationFieldTags = new uint[] { 16, 26, 10 };
    public static configuration DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override configuration ThisMessage {
      get { return this; }
    }
    
    public const int VideoFormatFieldNumber = 1;
    private bool hasVideoFormat;
    private global::FrameWork.Data.Launcher.configuration.Types.video_settings_type videoFormat_;
    public bool HasVideoFormat {
      get { return hasVideoFormat; }
    }
    public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type VideoFormat {
      get { return videoFormat_ ?? global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.DefaultInstance; }
    }
    
    public const int RotationFieldNumber = 2;
    private bool hasRotation;
    private global::FrameWork.Data.LCD.configuration.Types.e_rotation rotation_ = global::FrameWork.Data.LCD.configuration.Types.e_rotation.e_rotation_0;
    public bool HasRotation {
      get { return hasRotation; }
    }
    public global::FrameWork.Data.LCD.configuration.Types.e_rotation Rotation {
      get { return rotation_; }
    }
    
    public const int TallyOverlayFieldNumber = 3;
    private bool hasTallyOverlay;
    private global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type tallyOverlay_;
    public bool HasTallyOverlay {
      get { return hasTallyOverlay; }
    }
    public global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type TallyOverlay {
      get { return tallyOverlay_ ?? global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.DefaultInstance; }
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (hasVideoFormat) {
        output.WriteMessage(1, field_names[2], VideoFormat);
      }
      if (hasRotation) {
        output.WriteEnum(2, field_names[0], (int) Rotation, Rotation);
      }
      if (hasTallyOverlay) {
        output.WriteMessage(3, field_names[1], TallyOverlay);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        if (hasVideoFormat) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, VideoFormat);
        }
        if (hasRotation) {
          size += pb::CodedOutputStream.ComputeEnumSize(2, (int) Rotation);
        }
        if (hasTallyOverlay) {
          size += pb::CodedOutputStream.ComputeMessageSize(3, TallyOverlay);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasVideoFormat) hash ^= videoFormat_.GetHashCode();
      if (hasRotation) hash ^= rotation_.GetHashCode();
      if (hasTallyOverlay) hash ^= tallyOverlay_.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if (hasVideoFormat != other.hasVideoFormat || (hasVideoFormat && !videoFormat_.Equals(other.videoFormat_))) return false;
      if (hasRotation != other.hasRotation || (hasRotation && !rotation_.Equals(other.rotation_))) return false;
      if (hasTallyOverlay != other.hasTallyOverlay || (hasTallyOverlay && !tallyOverlay_.Equals(other.tallyOverlay_))) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("video_format", hasVideoFormat, videoFormat_, writer);
      PrintField("rotation", hasRotation, rotation_, writer);
      PrintField("tally_overlay", hasTallyOverlay, tallyOverlay_, writer);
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
        get { return global::FrameWork.Data.LCD.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.LCD.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasVideoFormat) {
          MergeVideoFormat(other.VideoFormat);
        }
        if (other.HasRotation) {
          Rotation = other.Rotation;
        }
        if (other.HasTallyOverlay) {
          MergeTallyOverlay(other.TallyOverlay);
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
              global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Builder subBuilder = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.CreateBuilder();
              if (result.hasVideoFormat) {
                subBuilder.MergeFrom(VideoFormat);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              VideoFormat = subBuilder.BuildPartial();
              break;
            }
            case 16: {
              object unknown;
              if(input.ReadEnum(ref result.rotation_, out unknown)) {
                result.hasRotation = true;
              }
              break;
            }
            case 26: {
              global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.Builder subBuilder = global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.CreateBuilder();
              if (result.hasTallyOverlay) {
                subBuilder.MergeFrom(TallyOverlay);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              TallyOverlay = subBuilder.BuildPartial();
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public bool HasVideoFormat {
        get { return result.hasVideoFormat; }
      }
      public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type VideoFormat {
        get { return result.VideoFormat; }
        set { SetVideoFormat(value); }
      }
      public Builder SetVideoFormat(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasVideoFormat = true;
        result.videoFormat_ = value;
        return this;
      }
      public Builder SetVideoFormat(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasVideoFormat = true;
        result.videoFormat_ = builderForValue.Build();
        return this;
      }
      public Builder MergeVideoFormat(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasVideoFormat &&
            result.videoFormat_ != global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.DefaultInstance) {
            result.videoFormat_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.CreateBuilder(result.videoFormat_).MergeFrom(value).BuildPartial();
        } else {
          result.videoFormat_ = value;
        }
        result.hasVideoFormat = true;
        return this;
      }
      public Builder ClearVideoFormat() {
        PrepareBuilder();
        result.hasVideoFormat = false;
        result.videoFormat_ = null;
        return this;
      }
      
      public bool HasRotation {
        get { return result.hasRotation; }
      }
      public global::FrameWork.Data.LCD.configuration.Types.e_rotation Rotation {
        get { return result.Rotation; }
        set { SetRotation(value); }
      }
      public Builder SetRotation(global::FrameWork.Data.LCD.configuration.Types.e_rotation value) {
        PrepareBuilder();
        result.hasRotation = true;
        result.rotation_ = value;
        return this;
      }
      public Builder ClearRotation() {
        PrepareBuilder();
        result.hasRotation = false;
        result.rotation_ = global::FrameWork.Data.LCD.configuration.Types.e_rotation.e_rotation_0;
        return this;
      }
      
      public bool HasTallyOverlay {
        get { return result.hasTallyOverlay; }
      }
      public global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type TallyOverlay {
        get { return result.TallyOverlay; }
        set { SetTallyOverlay(value); }
      }
      public Builder SetTallyOverlay(global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasTallyOverlay = true;
        result.tallyOverlay_ = value;
        return this;
      }
      public Builder SetTallyOverlay(global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasTallyOverlay = true;
        result.tallyOverlay_ = builderForValue.Build();
        return this;
      }
      public Builder MergeTallyOverlay(global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasTallyOverlay &&
            result.tallyOverlay_ != global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.DefaultInstance) {
            result.tallyOverlay_ = global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.CreateBuilder(result.tallyOverlay_).MergeFrom(value).BuildPartial();
        } else {
          result.tallyOverlay_ = value;
        }
        result.hasTallyOverlay = true;
        return this;
      }
      public Builder ClearTallyOverlay() {
        PrepareBuilder();
        result.hasTallyOverlay = false;
        result.tallyOverlay_ = null;
        return this;
      }
    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.LCD.LCDConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      public enum e_rotation {
        e_rotation_0 = 0,
        e_rotation_90 = -90,
        e_rotation_180 = -180,
        e_rotation_270 = -270,
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class tally_overlay_type : pb::GeneratedMessageLite<tally_overlay_type, tally_overlay_type.Builder> {
        private tally_overlay_type() { }
        private static readonly tally_overlay_type defaultInstance = new tally_overlay_type().MakeReadOnly();
        private static readonly string[] _tallyOverlayTypeFieldNames = new string[] { "on_preview_row", "on_program_row" };
        private static readonly uint[] _tallyOverlayTypeFieldTags = new uint[] { 16, 8 };
        public static tally_overlay_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override tally_overlay_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override tally_overlay_type ThisMessage {
          get { return this; }
        }
        
        public const int OnProgramRowFieldNumber = 1;
        private bool hasOnProgramRow;
        private bool onProgramRow_ = false;
        public bool HasOnProgramRow {
          get { return hasOnProgramRow; }
        }
        public bool OnProgramRow {
          get { return onProgramRow_; }
        }
        
        public const int OnPreviewRowFieldNumber = 2;
        private bool hasOnPreviewRow;
        private bool onPreviewRow_ = false;
        public bool HasOnPreviewRow {
          get { return hasOnPreviewRow; }
        }
        public bool OnPreviewRow {
          get { return onPreviewRow_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _tallyOverlayTypeFieldNames;
          if (hasOnProgramRow) {
            output.WriteBool(1, field_names[1], OnProgramRow);
          }
          if (hasOnPreviewRow) {
            output.WriteBool(2, field_names[0], OnPreviewRow);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasOnProgramRow) {
              size += pb::CodedOutputStream.ComputeBoolSize(1, OnProgramRow);
            }
            if (hasOnPreviewRow) {
              size += pb::CodedOutputStream.ComputeBoolSize(2, OnPreviewRow);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasOnProgramRow) hash ^= onProgramRow_.GetHashCode();
          if (hasOnPreviewRow) hash ^= onPreviewRow_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          tally_overlay_type other = obj as tally_overlay_type;
          if (other == null) return false;
          if (hasOnProgramRow != other.hasOnProgramRow || (hasOnProgramRow && !onProgramRow_.Equals(other.onProgramRow_))) return false;
          if (hasOnPreviewRow != other.hasOnPreviewRow || (hasOnPreviewRow && !onPreviewRow_.Equals(other.onPreviewRow_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("on_program_row", hasOnProgramRow, onProgramRow_, writer);
          PrintField("on_preview_row", hasOnPreviewRow, onPreviewRow_, writer);
        }
        
        public static tally_overlay_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static tally_overlay_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static tally_overlay_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static tally_overlay_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static tally_overlay_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static tally_overlay_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static tally_overlay_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static tally_overlay_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static tally_overlay_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static tally_overlay_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private tally_overlay_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(tally_overlay_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<tally_overlay_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(tally_overlay_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private tally_overlay_type result;
          
          private tally_overlay_type PrepareBuilder() {
            if (resultIsReadOnly) {
              tally_overlay_type original = result;
              result = new tally_overlay_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override tally_overlay_type MessageBeingBuilt {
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
          
          public override tally_overlay_type DefaultInstanceForType {
            get { return global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.DefaultInstance; }
          }
          
          public override tally_overlay_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is tally_overlay_type) {
              return MergeFrom((tally_overlay_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(tally_overlay_type other) {
            if (other == global::FrameWork.Data.LCD.configuration.Types.tally_overlay_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasOnProgramRow) {
              OnProgramRow = other.OnProgramRow;
            }
            if (other.HasOnPreviewRow) {
              OnPreviewRow = other.OnPreviewRow;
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
                int field_ordinal = global::System.Array.BinarySearch(_tallyOverlayTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _tallyOverlayTypeFieldTags[field_ordinal];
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
                  result.hasOnProgramRow = input.ReadBool(ref result.onProgramRow_);
                  break;
                }
                case 16: {
                  result.hasOnPreviewRow = input.ReadBool(ref result.onPreviewRow_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasOnProgramRow {
            get { return result.hasOnProgramRow; }
          }
          public bool OnProgramRow {
            get { return result.OnProgramRow; }
            set { SetOnProgramRow(value); }
          }
          public Builder SetOnProgramRow(bool value) {
            PrepareBuilder();
            result.hasOnProgramRow = true;
            result.onProgramRow_ = value;
            return this;
          }
          public Builder ClearOnProgramRow() {
            PrepareBuilder();
            result.hasOnProgramRow = false;
            result.onProgramRow_ = false;
            return this;
          }
          
          public bool HasOnPreviewRow {
            get { return result.hasOnPreviewRow; }
          }
          public bool OnPreviewRow {
            get { return result.OnPreviewRow; }
            set { SetOnPreviewRow(value); }
          }
          public Builder SetOnPreviewRow(bool value) {
            PrepareBuilder();
            result.hasOnPreviewRow = true;
            result.onPreviewRow_ = value;
            return this;
          }
          public Builder ClearOnPreviewRow() {
            PrepareBuilder();
            result.hasOnPreviewRow = false;
            result.onPreviewRow_ = false;
            return this;
          }
        }
        static tally_overlay_type() {
          object.ReferenceEquals(global::FrameWork.Data.LCD.LCDConfiguration.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
