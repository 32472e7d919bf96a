#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class SwitcherThumbnailSettings {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static SwitcherThumbnailSettings() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class thumbnail_settings : pb::GeneratedMessageLite<thumbnail_settings, thumbnail_settings.Builder> {
    private thumbnail_settings() { }
    private static readonly thumbnail_settings defaultInstance = new thumbnail_settings().MakeReadOnly();
    private static readonly string[] _thumbnailSettingsFieldNames = new string[] { "thumbnails" };
    private static readonly uint[] _thumbnailSettingsFieldTags = new uint[] { 10 };
    public static thumbnail_settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override thumbnail_settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override thumbnail_settings ThisMessage {
      get { return this; }
    }
    
    public const int ThumbnailsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type> thumbnails_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type>();
    public scg::IList<global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type> ThumbnailsList {
      get { return thumbnails_; }
    }
    public int ThumbnailsCount {
      get { return thumbnails_.Count; }
    }
    public global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type GetThumbnails(int index) {
      return thumbnails_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _thumbnailSettingsFieldNames;
      if (thumbnails_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], thumbnails_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type element in ThumbnailsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type i in thumbnails_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      thumbnail_settings other = obj as thumbnail_settings;
      if (other == null) return false;
      if(thumbnails_.Count != other.thumbnails_.Count) return false;
      for (int ix=0; ix < thumbnails_.Count; ix++)
        if(!thumbnails_[ix].Equals(other.thumbnails_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("thumbnails", thumbnails_, writer);
    }
    
    public static thumbnail_settings ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static thumbnail_settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static thumbnail_settings ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static thumbnail_settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static thumbnail_settings ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static thumbnail_settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static thumbnail_settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static thumbnail_settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static thumbnail_settings ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static thumbnail_settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private thumbnail_settings MakeReadOnly() {
      thumbnails_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(thumbnail_settings prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<thumbnail_settings, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(thumbnail_settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private thumbnail_settings result;
      
      private thumbnail_settings PrepareBuilder() {
        if (resultIsReadOnly) {
          thumbnail_settings original = result;
          result = new thumbnail_settings();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override thumbnail_settings MessageBeingBuilt {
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
      
      public override thumbnail_settings DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.thumbnail_settings.DefaultInstance; }
      }
      
      public override thumbnail_settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is thumbnail_settings) {
          return MergeFrom((thumbnail_settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(thumbnail_settings other) {
        if (other == global::FrameWork.Data.Switcher.thumbnail_settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.thumbnails_.Count != 0) {
          result.thumbnails_.Add(other.thumbnails_);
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
            int field_ordinal = global::System.Array.BinarySearch(_thumbnailSettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _thumbnailSettingsFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.thumbnails_, global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type> ThumbnailsList {
        get { return PrepareBuilder().thumbnails_; }
      }
      public int ThumbnailsCount {
        get { return result.ThumbnailsCount; }
      }
      public global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type GetThumbnails(int index) {
        return result.GetThumbnails(index);
      }
      public Builder SetThumbnails(int index, global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.thumbnails_[index] = value;
        return this;
      }
      public Builder SetThumbnails(int index, global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.thumbnails_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddThumbnails(global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.thumbnails_.Add(value);
        return this;
      }
      public Builder AddThumbnails(global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.thumbnails_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeThumbnails(scg::IEnumerable<global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type> values) {
        PrepareBuilder();
        result.thumbnails_.Add(values);
        return this;
      }
      public Builder ClearThumbnails() {
        PrepareBuilder();
        result.thumbnails_.Clear();
        return this;
      }
    }
    static thumbnail_settings() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherThumbnailSettings.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class thumbnail_type : pb::GeneratedMessageLite<thumbnail_type, thumbnail_type.Builder> {
        private thumbnail_type() { }
        private static readonly thumbnail_type defaultInstance = new thumbnail_type().MakeReadOnly();
        private static readonly string[] _thumbnailTypeFieldNames = new string[] { "aspect_ratio", "fc3_destination", "filename", "named_event", "video_row_number", "video_type", "xres", "yres" };
        private static readonly uint[] _thumbnailTypeFieldTags = new uint[] { 45, 58, 50, 66, 16, 8, 24, 32 };
        public static thumbnail_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override thumbnail_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override thumbnail_type ThisMessage {
          get { return this; }
        }
        
        public const int VideoTypeFieldNumber = 1;
        private bool hasVideoType;
        private global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Types.e_video_source videoType_ = global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Types.e_video_source.video_source_none;
        public bool HasVideoType {
          get { return hasVideoType; }
        }
        public global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Types.e_video_source VideoType {
          get { return videoType_; }
        }
        
        public const int VideoRowNumberFieldNumber = 2;
        private bool hasVideoRowNumber;
        private int videoRowNumber_ = 0;
        public bool HasVideoRowNumber {
          get { return hasVideoRowNumber; }
        }
        public int VideoRowNumber {
          get { return videoRowNumber_; }
        }
        
        public const int XresFieldNumber = 3;
        private bool hasXres;
        private int xres_ = 0;
        public bool HasXres {
          get { return hasXres; }
        }
        public int Xres {
          get { return xres_; }
        }
        
        public const int YresFieldNumber = 4;
        private bool hasYres;
        private int yres_ = 0;
        public bool HasYres {
          get { return hasYres; }
        }
        public int Yres {
          get { return yres_; }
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
        
        public const int FilenameFieldNumber = 6;
        private bool hasFilename;
        private string filename_ = "";
        public bool HasFilename {
          get { return hasFilename; }
        }
        public string Filename {
          get { return filename_; }
        }
        
        public const int Fc3DestinationFieldNumber = 7;
        private bool hasFc3Destination;
        private string fc3Destination_ = "";
        public bool HasFc3Destination {
          get { return hasFc3Destination; }
        }
        public string Fc3Destination {
          get { return fc3Destination_; }
        }
        
        public const int NamedEventFieldNumber = 8;
        private bool hasNamedEvent;
        private string namedEvent_ = "";
        public bool HasNamedEvent {
          get { return hasNamedEvent; }
        }
        public string NamedEvent {
          get { return namedEvent_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _thumbnailTypeFieldNames;
          if (hasVideoType) {
            output.WriteEnum(1, field_names[5], (int) VideoType, VideoType);
          }
          if (hasVideoRowNumber) {
            output.WriteInt32(2, field_names[4], VideoRowNumber);
          }
          if (hasXres) {
            output.WriteInt32(3, field_names[6], Xres);
          }
          if (hasYres) {
            output.WriteInt32(4, field_names[7], Yres);
          }
          if (hasAspectRatio) {
            output.WriteFloat(5, field_names[0], AspectRatio);
          }
          if (hasFilename) {
            output.WriteString(6, field_names[2], Filename);
          }
          if (hasFc3Destination) {
            output.WriteString(7, field_names[1], Fc3Destination);
          }
          if (hasNamedEvent) {
            output.WriteString(8, field_names[3], NamedEvent);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasVideoType) {
              size += pb::CodedOutputStream.ComputeEnumSize(1, (int) VideoType);
            }
            if (hasVideoRowNumber) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, VideoRowNumber);
            }
            if (hasXres) {
              size += pb::CodedOutputStream.ComputeInt32Size(3, Xres);
            }
            if (hasYres) {
              size += pb::CodedOutputStream.ComputeInt32Size(4, Yres);
            }
            if (hasAspectRatio) {
              size += pb::CodedOutputStream.ComputeFloatSize(5, AspectRatio);
            }
            if (hasFilename) {
              size += pb::CodedOutputStream.ComputeStringSize(6, Filename);
            }
            if (hasFc3Destination) {
              size += pb::CodedOutputStream.ComputeStringSize(7, Fc3Destination);
            }
            if (hasNamedEvent) {
              size += pb::CodedOutputStream.ComputeStringSize(8, NamedEvent);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasVideoType) hash ^= videoType_.GetHashCode();
          if (hasVideoRowNumber) hash ^= videoRowNumber_.GetHashCode();
          if (hasXres) hash ^= xres_.GetHashCode();
          if (hasYres) hash ^= yres_.GetHashCode();
          if (hasAspectRatio) hash ^= aspectRatio_.GetHashCode();
          if (hasFilename) hash ^= filename_.GetHashCode();
          if (hasFc3Destination) hash ^= fc3Destination_.GetHashCode();
          if (hasNamedEvent) hash ^= namedEvent_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          thumbnail_type other = obj as thumbnail_type;
          if (other == null) return false;
          if (hasVideoType != other.hasVideoType || (hasVideoType && !videoType_.Equals(other.videoType_))) return false;
          if (hasVideoRowNumber != other.hasVideoRowNumber || (hasVideoRowNumber && !videoRowNumber_.Equals(other.videoRowNumber_))) return false;
          if (hasXres != other.hasXres || (hasXres && !xres_.Equals(other.xres_))) return false;
          if (hasYres != other.hasYres || (hasYres && !yres_.Equals(other.yres_))) return false;
          if (hasAspectRatio != other.hasAspectRatio || (hasAspectRatio && !aspectRatio_.Equals(other.aspectRatio_))) return false;
          if (hasFilename != other.hasFilename || (hasFilename && !filename_.Equals(other.filename_))) return false;
          if (hasFc3Destination != other.hasFc3Destination || (hasFc3Destination && !fc3Destination_.Equals(other.fc3Destination_))) return false;
          if (hasNamedEvent != other.hasNamedEvent || (hasNamedEvent && !namedEvent_.Equals(other.namedEvent_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("video_type", hasVideoType, videoType_, writer);
          PrintField("video_row_number", hasVideoRowNumber, videoRowNumber_, writer);
          PrintField("xres", hasXres, xres_, writer);
          PrintField("yres", hasYres, yres_, writer);
          PrintField("aspect_ratio", hasAspectRatio, aspectRatio_, writer);
          PrintField("filename", hasFilename, filename_, writer);
          PrintField("fc3_destination", hasFc3Destination, fc3Destination_, writer);
          PrintField("named_event", hasNamedEvent, namedEvent_, writer);
        }
        
        public static thumbnail_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static thumbnail_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static thumbnail_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static thumbnail_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static thumbnail_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static thumbnail_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static thumbnail_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static thumbnail_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static thumbnail_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static thumbnail_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private thumbnail_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(thumbnail_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<thumbnail_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(thumbnail_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private thumbnail_type result;
          
          private thumbnail_type PrepareBuilder() {
            if (resultIsReadOnly) {
              thumbnail_type original = result;
              result = new thumbnail_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override thumbnail_type MessageBeingBuilt {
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
          
          public override thumbnail_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.DefaultInstance; }
          }
          
          public override thumbnail_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is thumbnail_type) {
              return MergeFrom((thumbnail_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(thumbnail_type other) {
            if (other == global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasVideoType) {
              VideoType = other.VideoType;
            }
            if (other.HasVideoRowNumber) {
              VideoRowNumber = other.VideoRowNumber;
            }
            if (other.HasXres) {
              Xres = other.Xres;
            }
            if (other.HasYres) {
              Yres = other.Yres;
            }
            if (other.HasAspectRatio) {
              AspectRatio = other.AspectRatio;
            }
            if (other.HasFilename) {
              Filename = other.Filename;
            }
            if (other.HasFc3Destination) {
              Fc3Destination = other.Fc3Destination;
            }
            if (other.HasNamedEvent) {
              NamedEvent = other.NamedEvent;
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
                int field_ordinal = global::System.Array.BinarySearch(_thumbnailTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _thumbnailTypeFieldTags[field_ordinal];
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
                  if(input.ReadEnum(ref result.videoType_, out unknown)) {
                    result.hasVideoType = true;
                  }
                  break;
                }
                case 16: {
                  result.hasVideoRowNumber = input.ReadInt32(ref result.videoRowNumber_);
                  break;
                }
                case 24: {
                  result.hasXres = input.ReadInt32(ref result.xres_);
                  break;
                }
                case 32: {
                  result.hasYres = input.ReadInt32(ref result.yres_);
                  break;
                }
                case 45: {
                  result.hasAspectRatio = input.ReadFloat(ref result.aspectRatio_);
                  break;
                }
                case 50: {
                  result.hasFilename = input.ReadString(ref result.filename_);
                  break;
                }
                case 58: {
                  result.hasFc3Destination = input.ReadString(ref result.fc3Destination_);
                  break;
                }
                case 66: {
                  result.hasNamedEvent = input.ReadString(ref result.namedEvent_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasVideoType {
            get { return result.hasVideoType; }
          }
          public global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Types.e_video_source VideoType {
            get { return result.VideoType; }
            set { SetVideoType(value); }
          }
          public Builder SetVideoType(global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Types.e_video_source value) {
            PrepareBuilder();
            result.hasVideoType = true;
            result.videoType_ = value;
            return this;
          }
          public Builder ClearVideoType() {
            PrepareBuilder();
            result.hasVideoType = false;
            result.videoType_ = global::FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Types.e_video_source.video_source_none;
            return this;
          }
          
          public bool HasVideoRowNumber {
            get { return result.hasVideoRowNumber; }
          }
          public int VideoRowNumber {
            get { return result.VideoRowNumber; }
            set { SetVideoRowNumber(value); }
          }
          public Builder SetVideoRowNumber(int value) {
            PrepareBuilder();
            result.hasVideoRowNumber = true;
            result.videoRowNumber_ = value;
            return this;
          }
          public Builder ClearVideoRowNumber() {
            PrepareBuilder();
            result.hasVideoRowNumber = false;
            result.videoRowNumber_ = 0;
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
            result.xres_ = 0;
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
            result.yres_ = 0;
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
          
          public bool HasFilename {
            get { return result.hasFilename; }
          }
          public string Filename {
            get { return result.Filename; }
            set { SetFilename(value); }
          }
          public Builder SetFilename(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasFilename = true;
            result.filename_ = value;
            return this;
          }
          public Builder ClearFilename() {
            PrepareBuilder();
            result.hasFilename = false;
            result.filename_ = "";
            return this;
          }
          
          public bool HasFc3Destination {
            get { return result.hasFc3Destination; }
          }
          public string Fc3Destination {
            get { return result.Fc3Destination; }
            set { SetFc3Destination(value); }
          }
          public Builder SetFc3Destination(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasFc3Destination = true;
            result.fc3Destination_ = value;
            return this;
          }
          public Builder ClearFc3Destination() {
            PrepareBuilder();
            result.hasFc3Destination = false;
            result.fc3Destination_ = "";
            return this;
          }
          
          public bool HasNamedEvent {
            get { return result.hasNamedEvent; }
          }
          public string NamedEvent {
            get { return result.NamedEvent; }
            set { SetNamedEvent(value); }
          }
          public Builder SetNamedEvent(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasNamedEvent = true;
            result.namedEvent_ = value;
            return this;
          }
          public Builder ClearNamedEvent() {
            PrepareBuilder();
            result.hasNamedEvent = false;
            result.namedEvent_ = "";
            return this;
          }
        }
        static thumbnail_type() {
          object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherThumbnailSettings.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          public enum e_video_source {
            video_source_none = 0,
            video_source_output = 1,
            video_source_clean = 2,
            video_source_main = 3,
            video_source_preview = 4,
            video_source_physical = 5,
            video_source_simulated = 6,
            video_source_simulated_clean = 9,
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
