#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.RemoteSource {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class RemoteSourceIdentifySources {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static RemoteSourceIdentifySources() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class identify_sources : pb::GeneratedMessageLite<identify_sources, identify_sources.Builder> {
    private identify_sources() { }
    private static readonly identify_sources defaultInstance = new identify_sources().MakeReadOnly();
    private static readonly string[] _identifySourcesFieldNames = new string[] { "sources" };
    private static readonly uint[] _identifySourcesFieldTags = new uint[] { 10 };
    public static identify_sources DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override identify_sources DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override identify_sources ThisMessage {
      get { return this; }
    }
    
    public const int SourcesFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type> sources_ = new pbc::PopsicleList<global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type>();
    public scg::IList<global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type> SourcesList {
      get { return sources_; }
    }
    public int SourcesCount {
      get { return sources_.Count; }
    }
    public global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type GetSources(int index) {
      return sources_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _identifySourcesFieldNames;
      if (sources_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], sources_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type element in SourcesList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type i in sources_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      identify_sources other = obj as identify_sources;
      if (other == null) return false;
      if(sources_.Count != other.sources_.Count) return false;
      for (int ix=0; ix < sources_.Count; ix++)
        if(!sources_[ix].Equals(other.sources_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("sources", sources_, writer);
    }
    
    public static identify_sources ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static identify_sources ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static identify_sources ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static identify_sources ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static identify_sources ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static identify_sources ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static identify_sources ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static identify_sources ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static identify_sources ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static identify_sources ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private identify_sources MakeReadOnly() {
      sources_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(identify_sources prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<identify_sources, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(identify_sources cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private identify_sources result;
      
      private identify_sources PrepareBuilder() {
        if (resultIsReadOnly) {
          identify_sources original = result;
          result = new identify_sources();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override identify_sources MessageBeingBuilt {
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
      
      public override identify_sources DefaultInstanceForType {
        get { return global::FrameWork.Data.RemoteSource.identify_sources.DefaultInstance; }
      }
      
      public override identify_sources BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is identify_sources) {
          return MergeFrom((identify_sources) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(identify_sources other) {
        if (other == global::FrameWork.Data.RemoteSource.identify_sources.DefaultInstance) return this;
        PrepareBuilder();
        if (other.sources_.Count != 0) {
          result.sources_.Add(other.sources_);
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
            int field_ordinal = global::System.Array.BinarySearch(_identifySourcesFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _identifySourcesFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.sources_, global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type> SourcesList {
        get { return PrepareBuilder().sources_; }
      }
      public int SourcesCount {
        get { return result.SourcesCount; }
      }
      public global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type GetSources(int index) {
        return result.GetSources(index);
      }
      public Builder SetSources(int index, global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.sources_[index] = value;
        return this;
      }
      public Builder SetSources(int index, global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.sources_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddSources(global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.sources_.Add(value);
        return this;
      }
      public Builder AddSources(global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.sources_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeSources(scg::IEnumerable<global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type> values) {
        PrepareBuilder();
        result.sources_.Add(values);
        return this;
      }
      public Builder ClearSources() {
        PrepareBuilder();
        result.sources_.Clear();
        return this;
      }
    }
    static identify_sources() {
      object.ReferenceEquals(global::FrameWork.Data.RemoteSource.RemoteSourceIdentifySources.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class source_type : pb::GeneratedMessageLite<source_type, source_type.Builder> {
        private source_type() { }
        private static readonly source_type defaultInstance = new source_type().MakeReadOnly();
        private static readonly string[] _sourceTypeFieldNames = new string[] { "available", "company_name", "configuration_window", "description", "i_p_address", "port_no", "source_type", "supports_fc3_messages", "u_r_l" };
        private static readonly uint[] _sourceTypeFieldTags = new uint[] { 56, 26, 64, 18, 32, 40, 8, 72, 50 };
        public static source_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override source_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override source_type ThisMessage {
          get { return this; }
        }
        
        public const int SourceTypeFieldNumber = 1;
        private bool hasSourceType;
        private global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category sourceType_ = global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category.PLATFORM;
        public bool HasSourceType {
          get { return hasSourceType; }
        }
        public global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category SourceType {
          get { return sourceType_; }
        }
        
        public const int DescriptionFieldNumber = 2;
        private bool hasDescription;
        private string description_ = "";
        public bool HasDescription {
          get { return hasDescription; }
        }
        public string Description {
          get { return description_; }
        }
        
        public const int CompanyNameFieldNumber = 3;
        private bool hasCompanyName;
        private string companyName_ = "";
        public bool HasCompanyName {
          get { return hasCompanyName; }
        }
        public string CompanyName {
          get { return companyName_; }
        }
        
        public const int IPAddressFieldNumber = 4;
        private bool hasIPAddress;
        private uint iPAddress_ = 0;
        public bool HasIPAddress {
          get { return hasIPAddress; }
        }
        public uint IPAddress {
          get { return iPAddress_; }
        }
        
        public const int PortNoFieldNumber = 5;
        private bool hasPortNo;
        private uint portNo_ = 0;
        public bool HasPortNo {
          get { return hasPortNo; }
        }
        public uint PortNo {
          get { return portNo_; }
        }
        
        public const int URLFieldNumber = 6;
        private bool hasURL;
        private string uRL_ = "";
        public bool HasURL {
          get { return hasURL; }
        }
        public string URL {
          get { return uRL_; }
        }
        
        public const int AvailableFieldNumber = 7;
        private bool hasAvailable;
        private bool available_ = false;
        public bool HasAvailable {
          get { return hasAvailable; }
        }
        public bool Available {
          get { return available_; }
        }
        
        public const int ConfigurationWindowFieldNumber = 8;
        private bool hasConfigurationWindow;
        private bool configurationWindow_ = false;
        public bool HasConfigurationWindow {
          get { return hasConfigurationWindow; }
        }
        public bool ConfigurationWindow {
          get { return configurationWindow_; }
        }
        
        public const int SupportsFc3MessagesFieldNumber = 9;
        private bool hasSupportsFc3Messages;
        private bool supportsFc3Messages_ = false;
        public bool HasSupportsFc3Messages {
          get { return hasSupportsFc3Messages; }
        }
        public bool SupportsFc3Messages {
          get { return supportsFc3Messages_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _sourceTypeFieldNames;
          if (hasSourceType) {
            output.WriteEnum(1, field_names[6], (int) SourceType, SourceType);
          }
          if (hasDescription) {
            output.WriteString(2, field_names[3], Description);
          }
          if (hasCompanyName) {
            output.WriteString(3, field_names[1], CompanyName);
          }
          if (hasIPAddress) {
            output.WriteUInt32(4, field_names[4], IPAddress);
          }
          if (hasPortNo) {
            output.WriteUInt32(5, field_names[5], PortNo);
          }
          if (hasURL) {
            output.WriteString(6, field_names[8], URL);
          }
          if (hasAvailable) {
            output.WriteBool(7, field_names[0], Available);
          }
          if (hasConfigurationWindow) {
            output.WriteBool(8, field_names[2], ConfigurationWindow);
          }
          if (hasSupportsFc3Messages) {
            output.WriteBool(9, field_names[7], SupportsFc3Messages);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasSourceType) {
              size += pb::CodedOutputStream.ComputeEnumSize(1, (int) SourceType);
            }
            if (hasDescription) {
              size += pb::CodedOutputStream.ComputeStringSize(2, Description);
            }
            if (hasCompanyName) {
              size += pb::CodedOutputStream.ComputeStringSize(3, CompanyName);
            }
            if (hasIPAddress) {
              size += pb::CodedOutputStream.ComputeUInt32Size(4, IPAddress);
            }
            if (hasPortNo) {
              size += pb::CodedOutputStream.ComputeUInt32Size(5, PortNo);
            }
            if (hasURL) {
              size += pb::CodedOutputStream.ComputeStringSize(6, URL);
            }
            if (hasAvailable) {
              size += pb::CodedOutputStream.ComputeBoolSize(7, Available);
            }
            if (hasConfigurationWindow) {
              size += pb::CodedOutputStream.ComputeBoolSize(8, ConfigurationWindow);
            }
            if (hasSupportsFc3Messages) {
              size += pb::CodedOutputStream.ComputeBoolSize(9, SupportsFc3Messages);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasSourceType) hash ^= sourceType_.GetHashCode();
          if (hasDescription) hash ^= description_.GetHashCode();
          if (hasCompanyName) hash ^= companyName_.GetHashCode();
          if (hasIPAddress) hash ^= iPAddress_.GetHashCode();
          if (hasPortNo) hash ^= portNo_.GetHashCode();
          if (hasURL) hash ^= uRL_.GetHashCode();
          if (hasAvailable) hash ^= available_.GetHashCode();
          if (hasConfigurationWindow) hash ^= configurationWindow_.GetHashCode();
          if (hasSupportsFc3Messages) hash ^= supportsFc3Messages_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          source_type other = obj as source_type;
          if (other == null) return false;
          if (hasSourceType != other.hasSourceType || (hasSourceType && !sourceType_.Equals(other.sourceType_))) return false;
          if (hasDescription != other.hasDescription || (hasDescription && !description_.Equals(other.description_))) return false;
          if (hasCompanyName != other.hasCompanyName || (hasCompanyName && !companyName_.Equals(other.companyName_))) return false;
          if (hasIPAddress != other.hasIPAddress || (hasIPAddress && !iPAddress_.Equals(other.iPAddress_))) return false;
          if (hasPortNo != other.hasPortNo || (hasPortNo && !portNo_.Equals(other.portNo_))) return false;
          if (hasURL != other.hasURL || (hasURL && !uRL_.Equals(other.uRL_))) return false;
          if (hasAvailable != other.hasAvailable || (hasAvailable && !available_.Equals(other.available_))) return false;
          if (hasConfigurationWindow != other.hasConfigurationWindow || (hasConfigurationWindow && !configurationWindow_.Equals(other.configurationWindow_))) return false;
          if (hasSupportsFc3Messages != other.hasSupportsFc3Messages || (hasSupportsFc3Messages && !supportsFc3Messages_.Equals(other.supportsFc3Messages_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("source_type", hasSourceType, sourceType_, writer);
          PrintField("description", hasDescription, description_, writer);
          PrintField("company_name", hasCompanyName, companyName_, writer);
          PrintField("i_p_address", hasIPAddress, iPAddress_, writer);
          PrintField("port_no", hasPortNo, portNo_, writer);
          PrintField("u_r_l", hasURL, uRL_, writer);
          PrintField("available", hasAvailable, available_, writer);
          PrintField("configuration_window", hasConfigurationWindow, configurationWindow_, writer);
          PrintField("supports_fc3_messages", hasSupportsFc3Messages, supportsFc3Messages_, writer);
        }
        
        public static source_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static source_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static source_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static source_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static source_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static source_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static source_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static source_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static source_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static source_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private source_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(source_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<source_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(source_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private source_type result;
          
          private source_type PrepareBuilder() {
            if (resultIsReadOnly) {
              source_type original = result;
              result = new source_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override source_type MessageBeingBuilt {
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
          
          public override source_type DefaultInstanceForType {
            get { return global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.DefaultInstance; }
          }
          
          public override source_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is source_type) {
              return MergeFrom((source_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(source_type other) {
            if (other == global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasSourceType) {
              SourceType = other.SourceType;
            }
            if (other.HasDescription) {
              Description = other.Description;
            }
            if (other.HasCompanyName) {
              CompanyName = other.CompanyName;
            }
            if (other.HasIPAddress) {
              IPAddress = other.IPAddress;
            }
            if (other.HasPortNo) {
              PortNo = other.PortNo;
            }
            if (other.HasURL) {
              URL = other.URL;
            }
            if (other.HasAvailable) {
              Available = other.Available;
            }
            if (other.HasConfigurationWindow) {
              ConfigurationWindow = other.ConfigurationWindow;
            }
            if (other.HasSupportsFc3Messages) {
              SupportsFc3Messages = other.SupportsFc3Messages;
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
                int field_ordinal = global::System.Array.BinarySearch(_sourceTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _sourceTypeFieldTags[field_ordinal];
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
                  if(input.ReadEnum(ref result.sourceType_, out unknown)) {
                    result.hasSourceType = true;
                  }
                  break;
                }
                case 18: {
                  result.hasDescription = input.ReadString(ref result.description_);
                  break;
                }
                case 26: {
                  result.hasCompanyName = input.ReadString(ref result.companyName_);
                  break;
                }
                case 32: {
                  result.hasIPAddress = input.ReadUInt32(ref result.iPAddress_);
                  break;
                }
                case 40: {
                  result.hasPortNo = input.ReadUInt32(ref result.portNo_);
                  break;
                }
                case 50: {
                  result.hasURL = input.ReadString(ref result.uRL_);
                  break;
                }
                case 56: {
                  result.hasAvailable = input.ReadBool(ref result.available_);
                  break;
                }
                case 64: {
                  result.hasConfigurationWindow = input.ReadBool(ref result.configurationWindow_);
                  break;
                }
                case 72: {
                  result.hasSupportsFc3Messages = input.ReadBool(ref result.supportsFc3Messages_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasSourceType {
            get { return result.hasSourceType; }
          }
          public global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category SourceType {
            get { return result.SourceType; }
            set { SetSourceType(value); }
          }
          public Builder SetSourceType(global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category value) {
            PrepareBuilder();
            result.hasSourceType = true;
            result.sourceType_ = value;
            return this;
          }
          public Builder ClearSourceType() {
            PrepareBuilder();
            result.hasSourceType = false;
            result.sourceType_ = global::FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category.PLATFORM;
            return this;
          }
          
          public bool HasDescription {
            get { return result.hasDescription; }
          }
          public string Description {
            get { return result.Description; }
            set { SetDescription(value); }
          }
          public Builder SetDescription(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasDescription = true;
            result.description_ = value;
            return this;
          }
          public Builder ClearDescription() {
            PrepareBuilder();
            result.hasDescription = false;
            result.description_ = "";
            return this;
          }
          
          public bool HasCompanyName {
            get { return result.hasCompanyName; }
          }
          public string CompanyName {
            get { return result.CompanyName; }
            set { SetCompanyName(value); }
          }
          public Builder SetCompanyName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCompanyName = true;
            result.companyName_ = value;
            return this;
          }
          public Builder ClearCompanyName() {
            PrepareBuilder();
            result.hasCompanyName = false;
            result.companyName_ = "";
            return this;
          }
          
          public bool HasIPAddress {
            get { return result.hasIPAddress; }
          }
          public uint IPAddress {
            get { return result.IPAddress; }
            set { SetIPAddress(value); }
          }
          public Builder SetIPAddress(uint value) {
            PrepareBuilder();
            result.hasIPAddress = true;
            result.iPAddress_ = value;
            return this;
          }
          public Builder ClearIPAddress() {
            PrepareBuilder();
            result.hasIPAddress = false;
            result.iPAddress_ = 0;
            return this;
          }
          
          public bool HasPortNo {
            get { return result.hasPortNo; }
          }
          public uint PortNo {
            get { return result.PortNo; }
            set { SetPortNo(value); }
          }
          public Builder SetPortNo(uint value) {
            PrepareBuilder();
            result.hasPortNo = true;
            result.portNo_ = value;
            return this;
          }
          public Builder ClearPortNo() {
            PrepareBuilder();
            result.hasPortNo = false;
            result.portNo_ = 0;
            return this;
          }
          
          public bool HasURL {
            get { return result.hasURL; }
          }
          public string URL {
            get { return result.URL; }
            set { SetURL(value); }
          }
          public Builder SetURL(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasURL = true;
            result.uRL_ = value;
            return this;
          }
          public Builder ClearURL() {
            PrepareBuilder();
            result.hasURL = false;
            result.uRL_ = "";
            return this;
          }
          
          public bool HasAvailable {
            get { return result.hasAvailable; }
          }
          public bool Available {
            get { return result.Available; }
            set { SetAvailable(value); }
          }
          public Builder SetAvailable(bool value) {
            PrepareBuilder();
            result.hasAvailable = true;
            result.available_ = value;
            return this;
          }
          public Builder ClearAvailable() {
            PrepareBuilder();
            result.hasAvailable = false;
            result.available_ = false;
            return this;
          }
          
          public bool HasConfigurationWindow {
            get { return result.hasConfigurationWindow; }
          }
          public bool ConfigurationWindow {
            get { return result.ConfigurationWindow; }
            set { SetConfigurationWindow(value); }
          }
          public Builder SetConfigurationWindow(bool value) {
            PrepareBuilder();
            result.hasConfigurationWindow = true;
            result.configurationWindow_ = value;
            return this;
          }
          public Builder ClearConfigurationWindow() {
            PrepareBuilder();
            result.hasConfigurationWindow = false;
            result.configurationWindow_ = false;
            return this;
          }
          
          public bool HasSupportsFc3Messages {
            get { return result.hasSupportsFc3Messages; }
          }
          public bool SupportsFc3Messages {
            get { return result.SupportsFc3Messages; }
            set { SetSupportsFc3Messages(value); }
          }
          public Builder SetSupportsFc3Messages(bool value) {
            PrepareBuilder();
            result.hasSupportsFc3Messages = true;
            result.supportsFc3Messages_ = value;
            return this;
          }
          public Builder ClearSupportsFc3Messages() {
            PrepareBuilder();
            result.hasSupportsFc3Messages = false;
            result.supportsFc3Messages_ = false;
            return this;
          }
        }
        static source_type() {
          object.ReferenceEquals(global::FrameWork.Data.RemoteSource.RemoteSourceIdentifySources.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          public enum source_category {
            PLATFORM = 0,
            BlackVideo = 1,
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
