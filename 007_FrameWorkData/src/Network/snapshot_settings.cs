#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Network {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class NetworkSnapshotSettings {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static NetworkSnapshotSettings() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class snapshot_settings : pb::GeneratedMessageLite<snapshot_settings, snapshot_settings.Builder> {
    private snapshot_settings() { }
    private static readonly snapshot_settings defaultInstance = new snapshot_settings().MakeReadOnly();
    private static readonly string[] _snapshotSettingsFieldNames = new string[] { "snapshots" };
    private static readonly uint[] _snapshotSettingsFieldTags = new uint[] { 10 };
    public static snapshot_settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override snapshot_settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override snapshot_settings ThisMessage {
      get { return this; }
    }
    
    public const int SnapshotsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type> snapshots_ = new pbc::PopsicleList<global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type>();
    public scg::IList<global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type> SnapshotsList {
      get { return snapshots_; }
    }
    public int SnapshotsCount {
      get { return snapshots_.Count; }
    }
    public global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type GetSnapshots(int index) {
      return snapshots_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _snapshotSettingsFieldNames;
      if (snapshots_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], snapshots_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type element in SnapshotsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type i in snapshots_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      snapshot_settings other = obj as snapshot_settings;
      if (other == null) return false;
      if(snapshots_.Count != other.snapshots_.Count) return false;
      for (int ix=0; ix < snapshots_.Count; ix++)
        if(!snapshots_[ix].Equals(other.snapshots_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("snapshots", snapshots_, writer);
    }
    
    public static snapshot_settings ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static snapshot_settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static snapshot_settings ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static snapshot_settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static snapshot_settings ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static snapshot_settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static snapshot_settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static snapshot_settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static snapshot_settings ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static snapshot_settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private snapshot_settings MakeReadOnly() {
      snapshots_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(snapshot_settings prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<snapshot_settings, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(snapshot_settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private snapshot_settings result;
      
      private snapshot_settings PrepareBuilder() {
        if (resultIsReadOnly) {
          snapshot_settings original = result;
          result = new snapshot_settings();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override snapshot_settings MessageBeingBuilt {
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
      
      public override snapshot_settings DefaultInstanceForType {
        get { return global::FrameWork.Data.Network.snapshot_settings.DefaultInstance; }
      }
      
      public override snapshot_settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is snapshot_settings) {
          return MergeFrom((snapshot_settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(snapshot_settings other) {
        if (other == global::FrameWork.Data.Network.snapshot_settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.snapshots_.Count != 0) {
          result.snapshots_.Add(other.snapshots_);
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
            int field_ordinal = global::System.Array.BinarySearch(_snapshotSettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _snapshotSettingsFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.snapshots_, global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type> SnapshotsList {
        get { return PrepareBuilder().snapshots_; }
      }
      public int SnapshotsCount {
        get { return result.SnapshotsCount; }
      }
      public global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type GetSnapshots(int index) {
        return result.GetSnapshots(index);
      }
      public Builder SetSnapshots(int index, global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.snapshots_[index] = value;
        return this;
      }
      public Builder SetSnapshots(int index, global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.snapshots_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddSnapshots(global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.snapshots_.Add(value);
        return this;
      }
      public Builder AddSnapshots(global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.snapshots_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeSnapshots(scg::IEnumerable<global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type> values) {
        PrepareBuilder();
        result.snapshots_.Add(values);
        return this;
      }
      public Builder ClearSnapshots() {
        PrepareBuilder();
        result.snapshots_.Clear();
        return this;
      }
    }
    static snapshot_settings() {
      object.ReferenceEquals(global::FrameWork.Data.Network.NetworkSnapshotSettings.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class snapshot_type : pb::GeneratedMessageLite<snapshot_type, snapshot_type.Builder> {
        private snapshot_type() { }
        private static readonly snapshot_type defaultInstance = new snapshot_type().MakeReadOnly();
        private static readonly string[] _snapshotTypeFieldNames = new string[] { "defield", "fc3_destination", "filename", "ip_address", "named_event", "ndi_name", "xres", "yres" };
        private static readonly uint[] _snapshotTypeFieldTags = new uint[] { 40, 66, 50, 10, 58, 18, 24, 32 };
        public static snapshot_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override snapshot_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override snapshot_type ThisMessage {
          get { return this; }
        }
        
        public const int IpAddressFieldNumber = 1;
        private bool hasIpAddress;
        private string ipAddress_ = "";
        public bool HasIpAddress {
          get { return hasIpAddress; }
        }
        public string IpAddress {
          get { return ipAddress_; }
        }
        
        public const int NdiNameFieldNumber = 2;
        private bool hasNdiName;
        private string ndiName_ = "";
        public bool HasNdiName {
          get { return hasNdiName; }
        }
        public string NdiName {
          get { return ndiName_; }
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
        
        public const int DefieldFieldNumber = 5;
        private bool hasDefield;
        private bool defield_ = false;
        public bool HasDefield {
          get { return hasDefield; }
        }
        public bool Defield {
          get { return defield_; }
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
        
        public const int NamedEventFieldNumber = 7;
        private bool hasNamedEvent;
        private string namedEvent_ = "";
        public bool HasNamedEvent {
          get { return hasNamedEvent; }
        }
        public string NamedEvent {
          get { return namedEvent_; }
        }
        
        public const int Fc3DestinationFieldNumber = 8;
        private bool hasFc3Destination;
        private string fc3Destination_ = "";
        public bool HasFc3Destination {
          get { return hasFc3Destination; }
        }
        public string Fc3Destination {
          get { return fc3Destination_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _snapshotTypeFieldNames;
          if (hasIpAddress) {
            output.WriteString(1, field_names[3], IpAddress);
          }
          if (hasNdiName) {
            output.WriteString(2, field_names[5], NdiName);
          }
          if (hasXres) {
            output.WriteInt32(3, field_names[6], Xres);
          }
          if (hasYres) {
            output.WriteInt32(4, field_names[7], Yres);
          }
          if (hasDefield) {
            output.WriteBool(5, field_names[0], Defield);
          }
          if (hasFilename) {
            output.WriteString(6, field_names[2], Filename);
          }
          if (hasNamedEvent) {
            output.WriteString(7, field_names[4], NamedEvent);
          }
          if (hasFc3Destination) {
            output.WriteString(8, field_names[1], Fc3Destination);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasIpAddress) {
              size += pb::CodedOutputStream.ComputeStringSize(1, IpAddress);
            }
            if (hasNdiName) {
              size += pb::CodedOutputStream.ComputeStringSize(2, NdiName);
            }
            if (hasXres) {
              size += pb::CodedOutputStream.ComputeInt32Size(3, Xres);
            }
            if (hasYres) {
              size += pb::CodedOutputStream.ComputeInt32Size(4, Yres);
            }
            if (hasDefield) {
              size += pb::CodedOutputStream.ComputeBoolSize(5, Defield);
            }
            if (hasFilename) {
              size += pb::CodedOutputStream.ComputeStringSize(6, Filename);
            }
            if (hasNamedEvent) {
              size += pb::CodedOutputStream.ComputeStringSize(7, NamedEvent);
            }
            if (hasFc3Destination) {
              size += pb::CodedOutputStream.ComputeStringSize(8, Fc3Destination);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasIpAddress) hash ^= ipAddress_.GetHashCode();
          if (hasNdiName) hash ^= ndiName_.GetHashCode();
          if (hasXres) hash ^= xres_.GetHashCode();
          if (hasYres) hash ^= yres_.GetHashCode();
          if (hasDefield) hash ^= defield_.GetHashCode();
          if (hasFilename) hash ^= filename_.GetHashCode();
          if (hasNamedEvent) hash ^= namedEvent_.GetHashCode();
          if (hasFc3Destination) hash ^= fc3Destination_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          snapshot_type other = obj as snapshot_type;
          if (other == null) return false;
          if (hasIpAddress != other.hasIpAddress || (hasIpAddress && !ipAddress_.Equals(other.ipAddress_))) return false;
          if (hasNdiName != other.hasNdiName || (hasNdiName && !ndiName_.Equals(other.ndiName_))) return false;
          if (hasXres != other.hasXres || (hasXres && !xres_.Equals(other.xres_))) return false;
          if (hasYres != other.hasYres || (hasYres && !yres_.Equals(other.yres_))) return false;
          if (hasDefield != other.hasDefield || (hasDefield && !defield_.Equals(other.defield_))) return false;
          if (hasFilename != other.hasFilename || (hasFilename && !filename_.Equals(other.filename_))) return false;
          if (hasNamedEvent != other.hasNamedEvent || (hasNamedEvent && !namedEvent_.Equals(other.namedEvent_))) return false;
          if (hasFc3Destination != other.hasFc3Destination || (hasFc3Destination && !fc3Destination_.Equals(other.fc3Destination_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("ip_address", hasIpAddress, ipAddress_, writer);
          PrintField("ndi_name", hasNdiName, ndiName_, writer);
          PrintField("xres", hasXres, xres_, writer);
          PrintField("yres", hasYres, yres_, writer);
          PrintField("defield", hasDefield, defield_, writer);
          PrintField("filename", hasFilename, filename_, writer);
          PrintField("named_event", hasNamedEvent, namedEvent_, writer);
          PrintField("fc3_destination", hasFc3Destination, fc3Destination_, writer);
        }
        
        public static snapshot_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static snapshot_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static snapshot_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static snapshot_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static snapshot_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static snapshot_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static snapshot_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static snapshot_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static snapshot_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static snapshot_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private snapshot_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(snapshot_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<snapshot_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(snapshot_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private snapshot_type result;
          
          private snapshot_type PrepareBuilder() {
            if (resultIsReadOnly) {
              snapshot_type original = result;
              result = new snapshot_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override snapshot_type MessageBeingBuilt {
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
          
          public override snapshot_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type.DefaultInstance; }
          }
          
          public override snapshot_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is snapshot_type) {
              return MergeFrom((snapshot_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(snapshot_type other) {
            if (other == global::FrameWork.Data.Network.snapshot_settings.Types.snapshot_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasIpAddress) {
              IpAddress = other.IpAddress;
            }
            if (other.HasNdiName) {
              NdiName = other.NdiName;
            }
            if (other.HasXres) {
              Xres = other.Xres;
            }
            if (other.HasYres) {
              Yres = other.Yres;
            }
            if (other.HasDefield) {
              Defield = other.Defield;
            }
            if (other.HasFilename) {
              Filename = other.Filename;
            }
            if (other.HasNamedEvent) {
              NamedEvent = other.NamedEvent;
            }
            if (other.HasFc3Destination) {
              Fc3Destination = other.Fc3Destination;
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
                int field_ordinal = global::System.Array.BinarySearch(_snapshotTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _snapshotTypeFieldTags[field_ordinal];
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
                  result.hasIpAddress = input.ReadString(ref result.ipAddress_);
                  break;
                }
                case 18: {
                  result.hasNdiName = input.ReadString(ref result.ndiName_);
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
                case 40: {
                  result.hasDefield = input.ReadBool(ref result.defield_);
                  break;
                }
                case 50: {
                  result.hasFilename = input.ReadString(ref result.filename_);
                  break;
                }
                case 58: {
                  result.hasNamedEvent = input.ReadString(ref result.namedEvent_);
                  break;
                }
                case 66: {
                  result.hasFc3Destination = input.ReadString(ref result.fc3Destination_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasIpAddress {
            get { return result.hasIpAddress; }
          }
          public string IpAddress {
            get { return result.IpAddress; }
            set { SetIpAddress(value); }
          }
          public Builder SetIpAddress(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasIpAddress = true;
            result.ipAddress_ = value;
            return this;
          }
          public Builder ClearIpAddress() {
            PrepareBuilder();
            result.hasIpAddress = false;
            result.ipAddress_ = "";
            return this;
          }
          
          public bool HasNdiName {
            get { return result.hasNdiName; }
          }
          public string NdiName {
            get { return result.NdiName; }
            set { SetNdiName(value); }
          }
          public Builder SetNdiName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasNdiName = true;
            result.ndiName_ = value;
            return this;
          }
          public Builder ClearNdiName() {
            PrepareBuilder();
            result.hasNdiName = false;
            result.ndiName_ = "";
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
          
          public bool HasDefield {
            get { return result.hasDefield; }
          }
          public bool Defield {
            get { return result.Defield; }
            set { SetDefield(value); }
          }
          public Builder SetDefield(bool value) {
            PrepareBuilder();
            result.hasDefield = true;
            result.defield_ = value;
            return this;
          }
          public Builder ClearDefield() {
            PrepareBuilder();
            result.hasDefield = false;
            result.defield_ = false;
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
        }
        static snapshot_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NetworkSnapshotSettings.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
