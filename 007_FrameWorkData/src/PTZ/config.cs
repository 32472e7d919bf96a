#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.PTZ {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class PTZConfig {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static PTZConfig() {
      Descriptor = null;
    }
  }
  #region Messages
  /// <summary>
  /// The PTZ settings that the UI keeps in the engine's shared state "PTZ.config": the protocols the
  /// engine offers and one camera per switcher input (field numbers of this build's own).
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class config : pb::GeneratedMessageLite<config, config.Builder> {
    private config() { }
    private static readonly config defaultInstance = new config().MakeReadOnly();
    private static readonly string[] _configFieldNames = new string[] { "cameras", "protocols" };
    private static readonly uint[] _configFieldTags = new uint[] { 18, 10 };
    public static config DefaultInstance {
      get { return defaultInstance; }
    }

    public override config DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override config ThisMessage {
      get { return this; }
    }

    public const int ProtocolsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.PTZ.config.Types.protocol> protocols_ = new pbc::PopsicleList<global::FrameWork.Data.PTZ.config.Types.protocol>();
    public scg::IList<global::FrameWork.Data.PTZ.config.Types.protocol> ProtocolsList {
      get { return protocols_; }
    }
    public int ProtocolsCount {
      get { return protocols_.Count; }
    }
    public global::FrameWork.Data.PTZ.config.Types.protocol GetProtocols(int index) {
      return protocols_[index];
    }

    public const int CamerasFieldNumber = 2;
    private pbc::PopsicleList<global::FrameWork.Data.PTZ.config.Types.camera> cameras_ = new pbc::PopsicleList<global::FrameWork.Data.PTZ.config.Types.camera>();
    public scg::IList<global::FrameWork.Data.PTZ.config.Types.camera> CamerasList {
      get { return cameras_; }
    }
    public int CamerasCount {
      get { return cameras_.Count; }
    }
    public global::FrameWork.Data.PTZ.config.Types.camera GetCameras(int index) {
      return cameras_[index];
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configFieldNames;
      if (protocols_.Count > 0) {
        output.WriteMessageArray(1, field_names[1], protocols_);
      }
      if (cameras_.Count > 0) {
        output.WriteMessageArray(2, field_names[0], cameras_);
      }
    }

    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;

        size = 0;
        foreach (global::FrameWork.Data.PTZ.config.Types.protocol element in ProtocolsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        foreach (global::FrameWork.Data.PTZ.config.Types.camera element in CamerasList) {
          size += pb::CodedOutputStream.ComputeMessageSize(2, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.PTZ.config.Types.protocol i in protocols_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.PTZ.config.Types.camera i in cameras_)
        hash ^= i.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      config other = obj as config;
      if (other == null) return false;
      if(protocols_.Count != other.protocols_.Count) return false;
      for (int ix=0; ix < protocols_.Count; ix++)
        if(!protocols_[ix].Equals(other.protocols_[ix])) return false;
      if(cameras_.Count != other.cameras_.Count) return false;
      for (int ix=0; ix < cameras_.Count; ix++)
        if(!cameras_[ix].Equals(other.cameras_[ix])) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("protocols", protocols_, writer);
      PrintField("cameras", cameras_, writer);
    }

    public static config ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static config ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static config ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static config ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static config ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static config ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static config ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static config ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static config ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static config ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private config MakeReadOnly() {
      protocols_.MakeReadOnly();
      cameras_.MakeReadOnly();
      return this;
    }

    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(config prototype) {
      return new Builder(prototype);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<config, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(config cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      private bool resultIsReadOnly;
      private config result;

      private config PrepareBuilder() {
        if (resultIsReadOnly) {
          config original = result;
          result = new config();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }

      protected override config MessageBeingBuilt {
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

      public override config DefaultInstanceForType {
        get { return global::FrameWork.Data.PTZ.config.DefaultInstance; }
      }

      public override config BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }

      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is config) {
          return MergeFrom((config) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      public override Builder MergeFrom(config other) {
        if (other == global::FrameWork.Data.PTZ.config.DefaultInstance) return this;
        PrepareBuilder();
        if (other.protocols_.Count != 0) {
          result.protocols_.Add(other.protocols_);
        }
        if (other.cameras_.Count != 0) {
          result.cameras_.Add(other.cameras_);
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
            int field_ordinal = global::System.Array.BinarySearch(_configFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _configFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.protocols_, global::FrameWork.Data.PTZ.config.Types.protocol.DefaultInstance, extensionRegistry);
              break;
            }
            case 18: {
              input.ReadMessageArray(tag, field_name, result.cameras_, global::FrameWork.Data.PTZ.config.Types.camera.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }

        return this;
      }


      public pbc::IPopsicleList<global::FrameWork.Data.PTZ.config.Types.protocol> ProtocolsList {
        get { return PrepareBuilder().protocols_; }
      }
      public int ProtocolsCount {
        get { return result.ProtocolsCount; }
      }
      public global::FrameWork.Data.PTZ.config.Types.protocol GetProtocols(int index) {
        return result.GetProtocols(index);
      }
      public Builder SetProtocols(int index, global::FrameWork.Data.PTZ.config.Types.protocol value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.protocols_[index] = value;
        return this;
      }
      public Builder SetProtocols(int index, global::FrameWork.Data.PTZ.config.Types.protocol.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.protocols_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddProtocols(global::FrameWork.Data.PTZ.config.Types.protocol value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.protocols_.Add(value);
        return this;
      }
      public Builder AddProtocols(global::FrameWork.Data.PTZ.config.Types.protocol.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.protocols_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeProtocols(scg::IEnumerable<global::FrameWork.Data.PTZ.config.Types.protocol> values) {
        PrepareBuilder();
        result.protocols_.Add(values);
        return this;
      }
      public Builder ClearProtocols() {
        PrepareBuilder();
        result.protocols_.Clear();
        return this;
      }

      public pbc::IPopsicleList<global::FrameWork.Data.PTZ.config.Types.camera> CamerasList {
        get { return PrepareBuilder().cameras_; }
      }
      public int CamerasCount {
        get { return result.CamerasCount; }
      }
      public global::FrameWork.Data.PTZ.config.Types.camera GetCameras(int index) {
        return result.GetCameras(index);
      }
      public Builder SetCameras(int index, global::FrameWork.Data.PTZ.config.Types.camera value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.cameras_[index] = value;
        return this;
      }
      public Builder SetCameras(int index, global::FrameWork.Data.PTZ.config.Types.camera.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.cameras_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddCameras(global::FrameWork.Data.PTZ.config.Types.camera value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.cameras_.Add(value);
        return this;
      }
      public Builder AddCameras(global::FrameWork.Data.PTZ.config.Types.camera.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.cameras_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeCameras(scg::IEnumerable<global::FrameWork.Data.PTZ.config.Types.camera> values) {
        PrepareBuilder();
        result.cameras_.Add(values);
        return this;
      }
      public Builder ClearCameras() {
        PrepareBuilder();
        result.cameras_.Clear();
        return this;
      }

    }
    static config() {
      object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
    }

    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      /// <summary>
      /// How a camera is reached: a serial line (port, chain index, baud rate), an IP address and port,
      /// or an NDI source.
      /// </summary>
      public enum connection_type_enum {
        connection_serial = 0,
        connection_ip = 1,
        connection_ndi = 2,
        // The names 010's PTZ set-up panel gives them.
        SERIAL = connection_serial,
        ETHERNET = connection_ip,
      }

      /// <summary>
      /// A camera's white balance mode (028 WhiteBalanceEnum numbers them the same).
      /// </summary>
      public enum white_balance_enum {
        auto = 0,
        indoor = 1,
        outdoor = 2,
        white_balance_manual = 3,
      }

      /// <summary>
      /// The commands a camera controller sends to the engine for one camera (the names its callers use).
      /// </summary>
      public enum command_enum {
        command_play_hardware_preset = 0,
        command_save_to_hardware_preset = 1,
        command_set_focus_mode = 2,
        command_set_focus_value = 3,
        command_set_iris_mode = 4,
        command_set_iris_value = 5,
        command_set_white_balance = 6,
        command_set_rbgain = 7,
        command_osd_visibility = 8,
        command_osd_move = 9,
        command_osd_select = 10,
      }

      /// <summary>
      /// A camera control protocol the engine offers: its id, name and parent, how it connects and which
      /// connection settings it lets the user change.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class protocol : pb::GeneratedMessageLite<protocol, protocol.Builder> {
        private protocol() { }
        private static readonly protocol defaultInstance = new protocol().MakeReadOnly();
        private static readonly string[] _protocolFieldNames = new string[] { "can_set_chain_index", "can_set_ip_port", "default_ip_port", "id", "name", "parent_id", "supported_baud_rates", "type" };
        private static readonly uint[] _protocolFieldTags = new uint[] { 48, 40, 64, 10, 18, 26, 56, 32 };
        public static protocol DefaultInstance {
          get { return defaultInstance; }
        }

        public override protocol DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override protocol ThisMessage {
          get { return this; }
        }

        public const int IdFieldNumber = 1;
        private bool hasId;
        private string id_ = "";
        public bool HasId {
          get { return hasId; }
        }
        public string Id {
          get { return id_; }
        }

        public const int NameFieldNumber = 2;
        private bool hasName;
        private string name_ = "";
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }

        public const int ParentIdFieldNumber = 3;
        private bool hasParentId;
        private string parentId_ = "";
        public bool HasParentId {
          get { return hasParentId; }
        }
        public string ParentId {
          get { return parentId_; }
        }

        public const int TypeFieldNumber = 4;
        private bool hasType;
        private global::FrameWork.Data.PTZ.config.Types.connection_type_enum type_ = global::FrameWork.Data.PTZ.config.Types.connection_type_enum.connection_serial;
        public bool HasType {
          get { return hasType; }
        }
        public global::FrameWork.Data.PTZ.config.Types.connection_type_enum Type {
          get { return type_; }
        }

        public const int CanSetIpPortFieldNumber = 5;
        private bool hasCanSetIpPort;
        private bool canSetIpPort_ = false;
        public bool HasCanSetIpPort {
          get { return hasCanSetIpPort; }
        }
        public bool CanSetIpPort {
          get { return canSetIpPort_; }
        }

        public const int CanSetChainIndexFieldNumber = 6;
        private bool hasCanSetChainIndex;
        private bool canSetChainIndex_ = false;
        public bool HasCanSetChainIndex {
          get { return hasCanSetChainIndex; }
        }
        public bool CanSetChainIndex {
          get { return canSetChainIndex_; }
        }

        public const int SupportedBaudRatesFieldNumber = 7;
        private pbc::PopsicleList<int> supportedBaudRates_ = new pbc::PopsicleList<int>();
        public scg::IList<int> SupportedBaudRatesList {
          get { return pbc::Lists.AsReadOnly(supportedBaudRates_); }
        }
        public int SupportedBaudRatesCount {
          get { return supportedBaudRates_.Count; }
        }
        public int GetSupportedBaudRates(int index) {
          return supportedBaudRates_[index];
        }

        public const int DefaultIpPortFieldNumber = 8;
        private bool hasDefaultIpPort;
        private int defaultIpPort_ = 0;
        public bool HasDefaultIpPort {
          get { return hasDefaultIpPort; }
        }
        public int DefaultIpPort {
          get { return defaultIpPort_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _protocolFieldNames;
          if (hasId) {
            output.WriteString(1, field_names[3], Id);
          }
          if (hasName) {
            output.WriteString(2, field_names[4], Name);
          }
          if (hasParentId) {
            output.WriteString(3, field_names[5], ParentId);
          }
          if (hasType) {
            output.WriteEnum(4, field_names[7], (int) Type, Type);
          }
          if (hasCanSetIpPort) {
            output.WriteBool(5, field_names[1], CanSetIpPort);
          }
          if (hasCanSetChainIndex) {
            output.WriteBool(6, field_names[0], CanSetChainIndex);
          }
          if (supportedBaudRates_.Count > 0) {
            output.WriteInt32Array(7, field_names[6], supportedBaudRates_);
          }
          if (hasDefaultIpPort) {
            output.WriteInt32(8, field_names[2], DefaultIpPort);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasId) {
              size += pb::CodedOutputStream.ComputeStringSize(1, Id);
            }
            if (hasName) {
              size += pb::CodedOutputStream.ComputeStringSize(2, Name);
            }
            if (hasParentId) {
              size += pb::CodedOutputStream.ComputeStringSize(3, ParentId);
            }
            if (hasType) {
              size += pb::CodedOutputStream.ComputeEnumSize(4, (int) Type);
            }
            if (hasCanSetIpPort) {
              size += pb::CodedOutputStream.ComputeBoolSize(5, CanSetIpPort);
            }
            if (hasCanSetChainIndex) {
              size += pb::CodedOutputStream.ComputeBoolSize(6, CanSetChainIndex);
            }
            {
              int dataSize = 0;
              foreach (int element in SupportedBaudRatesList) {
                dataSize += pb::CodedOutputStream.ComputeInt32SizeNoTag(element);
              }
              size += dataSize;
              size += 1 * supportedBaudRates_.Count;
            }
            if (hasDefaultIpPort) {
              size += pb::CodedOutputStream.ComputeInt32Size(8, DefaultIpPort);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasId) hash ^= id_.GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasParentId) hash ^= parentId_.GetHashCode();
          if (hasType) hash ^= type_.GetHashCode();
          if (hasCanSetIpPort) hash ^= canSetIpPort_.GetHashCode();
          if (hasCanSetChainIndex) hash ^= canSetChainIndex_.GetHashCode();
          foreach(int i in supportedBaudRates_)
            hash ^= i.GetHashCode();
          if (hasDefaultIpPort) hash ^= defaultIpPort_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          protocol other = obj as protocol;
          if (other == null) return false;
          if (hasId != other.hasId || (hasId && !id_.Equals(other.id_))) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasParentId != other.hasParentId || (hasParentId && !parentId_.Equals(other.parentId_))) return false;
          if (hasType != other.hasType || (hasType && !type_.Equals(other.type_))) return false;
          if (hasCanSetIpPort != other.hasCanSetIpPort || (hasCanSetIpPort && !canSetIpPort_.Equals(other.canSetIpPort_))) return false;
          if (hasCanSetChainIndex != other.hasCanSetChainIndex || (hasCanSetChainIndex && !canSetChainIndex_.Equals(other.canSetChainIndex_))) return false;
          if(supportedBaudRates_.Count != other.supportedBaudRates_.Count) return false;
          for (int ix=0; ix < supportedBaudRates_.Count; ix++)
            if(!supportedBaudRates_[ix].Equals(other.supportedBaudRates_[ix])) return false;
          if (hasDefaultIpPort != other.hasDefaultIpPort || (hasDefaultIpPort && !defaultIpPort_.Equals(other.defaultIpPort_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("id", hasId, id_, writer);
          PrintField("name", hasName, name_, writer);
          PrintField("parent_id", hasParentId, parentId_, writer);
          PrintField("type", hasType, type_, writer);
          PrintField("can_set_ip_port", hasCanSetIpPort, canSetIpPort_, writer);
          PrintField("can_set_chain_index", hasCanSetChainIndex, canSetChainIndex_, writer);
          PrintField("supported_baud_rates", supportedBaudRates_, writer);
          PrintField("default_ip_port", hasDefaultIpPort, defaultIpPort_, writer);
        }

        public static protocol ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static protocol ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static protocol ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static protocol ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static protocol ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static protocol ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static protocol ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static protocol ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static protocol ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static protocol ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private protocol MakeReadOnly() {
          supportedBaudRates_.MakeReadOnly();
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(protocol prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<protocol, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(protocol cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private protocol result;

          private protocol PrepareBuilder() {
            if (resultIsReadOnly) {
              protocol original = result;
              result = new protocol();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override protocol MessageBeingBuilt {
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

          public override protocol DefaultInstanceForType {
            get { return global::FrameWork.Data.PTZ.config.Types.protocol.DefaultInstance; }
          }

          public override protocol BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is protocol) {
              return MergeFrom((protocol) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(protocol other) {
            if (other == global::FrameWork.Data.PTZ.config.Types.protocol.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasId) {
              Id = other.Id;
            }
            if (other.HasName) {
              Name = other.Name;
            }
            if (other.HasParentId) {
              ParentId = other.ParentId;
            }
            if (other.HasType) {
              Type = other.Type;
            }
            if (other.HasCanSetIpPort) {
              CanSetIpPort = other.CanSetIpPort;
            }
            if (other.HasCanSetChainIndex) {
              CanSetChainIndex = other.CanSetChainIndex;
            }
            if (other.supportedBaudRates_.Count != 0) {
              result.supportedBaudRates_.Add(other.supportedBaudRates_);
            }
            if (other.HasDefaultIpPort) {
              DefaultIpPort = other.DefaultIpPort;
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
                int field_ordinal = global::System.Array.BinarySearch(_protocolFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _protocolFieldTags[field_ordinal];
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
                  result.hasId = input.ReadString(ref result.id_);
                  break;
                }
                case 18: {
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 26: {
                  result.hasParentId = input.ReadString(ref result.parentId_);
                  break;
                }
                case 32: {
                  object unknown;
                  if(input.ReadEnum(ref result.type_, out unknown)) {
                    result.hasType = true;
                  }
                  break;
                }
                case 40: {
                  result.hasCanSetIpPort = input.ReadBool(ref result.canSetIpPort_);
                  break;
                }
                case 48: {
                  result.hasCanSetChainIndex = input.ReadBool(ref result.canSetChainIndex_);
                  break;
                }
                case 58:
                case 56: {
                  input.ReadInt32Array(tag, field_name, result.supportedBaudRates_);
                  break;
                }
                case 64: {
                  result.hasDefaultIpPort = input.ReadInt32(ref result.defaultIpPort_);
                  break;
                }
              }
            }

            return this;
          }


          public bool HasId {
            get { return result.hasId; }
          }
          public string Id {
            get { return result.Id; }
            set { SetId(value); }
          }
          public Builder SetId(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasId = true;
            result.id_ = value;
            return this;
          }
          public Builder ClearId() {
            PrepareBuilder();
            result.hasId = false;
            result.id_ = "";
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

          public bool HasParentId {
            get { return result.hasParentId; }
          }
          public string ParentId {
            get { return result.ParentId; }
            set { SetParentId(value); }
          }
          public Builder SetParentId(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasParentId = true;
            result.parentId_ = value;
            return this;
          }
          public Builder ClearParentId() {
            PrepareBuilder();
            result.hasParentId = false;
            result.parentId_ = "";
            return this;
          }

          public bool HasType {
            get { return result.hasType; }
          }
          public global::FrameWork.Data.PTZ.config.Types.connection_type_enum Type {
            get { return result.Type; }
            set { SetType(value); }
          }
          public Builder SetType(global::FrameWork.Data.PTZ.config.Types.connection_type_enum value) {
            PrepareBuilder();
            result.hasType = true;
            result.type_ = value;
            return this;
          }
          public Builder ClearType() {
            PrepareBuilder();
            result.hasType = false;
            result.type_ = global::FrameWork.Data.PTZ.config.Types.connection_type_enum.connection_serial;
            return this;
          }

          public bool HasCanSetIpPort {
            get { return result.hasCanSetIpPort; }
          }
          public bool CanSetIpPort {
            get { return result.CanSetIpPort; }
            set { SetCanSetIpPort(value); }
          }
          public Builder SetCanSetIpPort(bool value) {
            PrepareBuilder();
            result.hasCanSetIpPort = true;
            result.canSetIpPort_ = value;
            return this;
          }
          public Builder ClearCanSetIpPort() {
            PrepareBuilder();
            result.hasCanSetIpPort = false;
            result.canSetIpPort_ = false;
            return this;
          }

          public bool HasCanSetChainIndex {
            get { return result.hasCanSetChainIndex; }
          }
          public bool CanSetChainIndex {
            get { return result.CanSetChainIndex; }
            set { SetCanSetChainIndex(value); }
          }
          public Builder SetCanSetChainIndex(bool value) {
            PrepareBuilder();
            result.hasCanSetChainIndex = true;
            result.canSetChainIndex_ = value;
            return this;
          }
          public Builder ClearCanSetChainIndex() {
            PrepareBuilder();
            result.hasCanSetChainIndex = false;
            result.canSetChainIndex_ = false;
            return this;
          }

          public pbc::IPopsicleList<int> SupportedBaudRatesList {
            get { return PrepareBuilder().supportedBaudRates_; }
          }
          public int SupportedBaudRatesCount {
            get { return result.SupportedBaudRatesCount; }
          }
          public int GetSupportedBaudRates(int index) {
            return result.GetSupportedBaudRates(index);
          }
          public Builder SetSupportedBaudRates(int index, int value) {
            PrepareBuilder();
            result.supportedBaudRates_[index] = value;
            return this;
          }
          public Builder AddSupportedBaudRates(int value) {
            PrepareBuilder();
            result.supportedBaudRates_.Add(value);
            return this;
          }
          public Builder AddRangeSupportedBaudRates(scg::IEnumerable<int> values) {
            PrepareBuilder();
            result.supportedBaudRates_.Add(values);
            return this;
          }
          public Builder ClearSupportedBaudRates() {
            PrepareBuilder();
            result.supportedBaudRates_.Clear();
            return this;
          }

          public bool HasDefaultIpPort {
            get { return result.hasDefaultIpPort; }
          }
          public int DefaultIpPort {
            get { return result.DefaultIpPort; }
            set { SetDefaultIpPort(value); }
          }
          public Builder SetDefaultIpPort(int value) {
            PrepareBuilder();
            result.hasDefaultIpPort = true;
            result.defaultIpPort_ = value;
            return this;
          }
          public Builder ClearDefaultIpPort() {
            PrepareBuilder();
            result.hasDefaultIpPort = false;
            result.defaultIpPort_ = 0;
            return this;
          }

        }
        static protocol() {
          object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
        }
      }

      /// <summary>
      /// A serial connection: the port name, the camera's place on a daisy chain and the baud rate.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class connection_serial_setting : pb::GeneratedMessageLite<connection_serial_setting, connection_serial_setting.Builder> {
        private connection_serial_setting() { }
        private static readonly connection_serial_setting defaultInstance = new connection_serial_setting().MakeReadOnly();
        private static readonly string[] _connectionSerialSettingFieldNames = new string[] { "chain_index", "port", "speed" };
        private static readonly uint[] _connectionSerialSettingFieldTags = new uint[] { 16, 10, 24 };
        public static connection_serial_setting DefaultInstance {
          get { return defaultInstance; }
        }

        public override connection_serial_setting DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override connection_serial_setting ThisMessage {
          get { return this; }
        }

        public const int PortFieldNumber = 1;
        private bool hasPort;
        private string port_ = "";
        public bool HasPort {
          get { return hasPort; }
        }
        public string Port {
          get { return port_; }
        }

        public const int ChainIndexFieldNumber = 2;
        private bool hasChainIndex;
        private int chainIndex_ = 0;
        public bool HasChainIndex {
          get { return hasChainIndex; }
        }
        public int ChainIndex {
          get { return chainIndex_; }
        }

        public const int SpeedFieldNumber = 3;
        private bool hasSpeed;
        private int speed_ = 0;
        public bool HasSpeed {
          get { return hasSpeed; }
        }
        public int Speed {
          get { return speed_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _connectionSerialSettingFieldNames;
          if (hasPort) {
            output.WriteString(1, field_names[1], Port);
          }
          if (hasChainIndex) {
            output.WriteInt32(2, field_names[0], ChainIndex);
          }
          if (hasSpeed) {
            output.WriteInt32(3, field_names[2], Speed);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasPort) {
              size += pb::CodedOutputStream.ComputeStringSize(1, Port);
            }
            if (hasChainIndex) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, ChainIndex);
            }
            if (hasSpeed) {
              size += pb::CodedOutputStream.ComputeInt32Size(3, Speed);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasPort) hash ^= port_.GetHashCode();
          if (hasChainIndex) hash ^= chainIndex_.GetHashCode();
          if (hasSpeed) hash ^= speed_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          connection_serial_setting other = obj as connection_serial_setting;
          if (other == null) return false;
          if (hasPort != other.hasPort || (hasPort && !port_.Equals(other.port_))) return false;
          if (hasChainIndex != other.hasChainIndex || (hasChainIndex && !chainIndex_.Equals(other.chainIndex_))) return false;
          if (hasSpeed != other.hasSpeed || (hasSpeed && !speed_.Equals(other.speed_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("port", hasPort, port_, writer);
          PrintField("chain_index", hasChainIndex, chainIndex_, writer);
          PrintField("speed", hasSpeed, speed_, writer);
        }

        public static connection_serial_setting ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static connection_serial_setting ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static connection_serial_setting ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static connection_serial_setting ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static connection_serial_setting ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static connection_serial_setting ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static connection_serial_setting ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static connection_serial_setting ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static connection_serial_setting ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static connection_serial_setting ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private connection_serial_setting MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(connection_serial_setting prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<connection_serial_setting, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(connection_serial_setting cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private connection_serial_setting result;

          private connection_serial_setting PrepareBuilder() {
            if (resultIsReadOnly) {
              connection_serial_setting original = result;
              result = new connection_serial_setting();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override connection_serial_setting MessageBeingBuilt {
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

          public override connection_serial_setting DefaultInstanceForType {
            get { return global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.DefaultInstance; }
          }

          public override connection_serial_setting BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is connection_serial_setting) {
              return MergeFrom((connection_serial_setting) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(connection_serial_setting other) {
            if (other == global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasPort) {
              Port = other.Port;
            }
            if (other.HasChainIndex) {
              ChainIndex = other.ChainIndex;
            }
            if (other.HasSpeed) {
              Speed = other.Speed;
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
                int field_ordinal = global::System.Array.BinarySearch(_connectionSerialSettingFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _connectionSerialSettingFieldTags[field_ordinal];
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
                  result.hasPort = input.ReadString(ref result.port_);
                  break;
                }
                case 16: {
                  result.hasChainIndex = input.ReadInt32(ref result.chainIndex_);
                  break;
                }
                case 24: {
                  result.hasSpeed = input.ReadInt32(ref result.speed_);
                  break;
                }
              }
            }

            return this;
          }


          public bool HasPort {
            get { return result.hasPort; }
          }
          public string Port {
            get { return result.Port; }
            set { SetPort(value); }
          }
          public Builder SetPort(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasPort = true;
            result.port_ = value;
            return this;
          }
          public Builder ClearPort() {
            PrepareBuilder();
            result.hasPort = false;
            result.port_ = "";
            return this;
          }

          public bool HasChainIndex {
            get { return result.hasChainIndex; }
          }
          public int ChainIndex {
            get { return result.ChainIndex; }
            set { SetChainIndex(value); }
          }
          public Builder SetChainIndex(int value) {
            PrepareBuilder();
            result.hasChainIndex = true;
            result.chainIndex_ = value;
            return this;
          }
          public Builder ClearChainIndex() {
            PrepareBuilder();
            result.hasChainIndex = false;
            result.chainIndex_ = 0;
            return this;
          }

          public bool HasSpeed {
            get { return result.hasSpeed; }
          }
          public int Speed {
            get { return result.Speed; }
            set { SetSpeed(value); }
          }
          public Builder SetSpeed(int value) {
            PrepareBuilder();
            result.hasSpeed = true;
            result.speed_ = value;
            return this;
          }
          public Builder ClearSpeed() {
            PrepareBuilder();
            result.hasSpeed = false;
            result.speed_ = 0;
            return this;
          }

        }
        static connection_serial_setting() {
          object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
        }
      }

      /// <summary>
      /// An IP connection: the camera's address and port.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class connection_ip_setting : pb::GeneratedMessageLite<connection_ip_setting, connection_ip_setting.Builder> {
        private connection_ip_setting() { }
        private static readonly connection_ip_setting defaultInstance = new connection_ip_setting().MakeReadOnly();
        private static readonly string[] _connectionIpSettingFieldNames = new string[] { "address", "port" };
        private static readonly uint[] _connectionIpSettingFieldTags = new uint[] { 10, 16 };
        public static connection_ip_setting DefaultInstance {
          get { return defaultInstance; }
        }

        public override connection_ip_setting DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override connection_ip_setting ThisMessage {
          get { return this; }
        }

        public const int AddressFieldNumber = 1;
        private bool hasAddress;
        private string address_ = "";
        public bool HasAddress {
          get { return hasAddress; }
        }
        public string Address {
          get { return address_; }
        }

        public const int PortFieldNumber = 2;
        private bool hasPort;
        private int port_ = 0;
        public bool HasPort {
          get { return hasPort; }
        }
        public int Port {
          get { return port_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _connectionIpSettingFieldNames;
          if (hasAddress) {
            output.WriteString(1, field_names[0], Address);
          }
          if (hasPort) {
            output.WriteInt32(2, field_names[1], Port);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasAddress) {
              size += pb::CodedOutputStream.ComputeStringSize(1, Address);
            }
            if (hasPort) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, Port);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasAddress) hash ^= address_.GetHashCode();
          if (hasPort) hash ^= port_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          connection_ip_setting other = obj as connection_ip_setting;
          if (other == null) return false;
          if (hasAddress != other.hasAddress || (hasAddress && !address_.Equals(other.address_))) return false;
          if (hasPort != other.hasPort || (hasPort && !port_.Equals(other.port_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("address", hasAddress, address_, writer);
          PrintField("port", hasPort, port_, writer);
        }

        public static connection_ip_setting ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static connection_ip_setting ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static connection_ip_setting ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static connection_ip_setting ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static connection_ip_setting ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static connection_ip_setting ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static connection_ip_setting ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static connection_ip_setting ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static connection_ip_setting ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static connection_ip_setting ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private connection_ip_setting MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(connection_ip_setting prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<connection_ip_setting, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(connection_ip_setting cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private connection_ip_setting result;

          private connection_ip_setting PrepareBuilder() {
            if (resultIsReadOnly) {
              connection_ip_setting original = result;
              result = new connection_ip_setting();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override connection_ip_setting MessageBeingBuilt {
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

          public override connection_ip_setting DefaultInstanceForType {
            get { return global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.DefaultInstance; }
          }

          public override connection_ip_setting BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is connection_ip_setting) {
              return MergeFrom((connection_ip_setting) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(connection_ip_setting other) {
            if (other == global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasAddress) {
              Address = other.Address;
            }
            if (other.HasPort) {
              Port = other.Port;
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
                int field_ordinal = global::System.Array.BinarySearch(_connectionIpSettingFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _connectionIpSettingFieldTags[field_ordinal];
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
                  result.hasAddress = input.ReadString(ref result.address_);
                  break;
                }
                case 16: {
                  result.hasPort = input.ReadInt32(ref result.port_);
                  break;
                }
              }
            }

            return this;
          }


          public bool HasAddress {
            get { return result.hasAddress; }
          }
          public string Address {
            get { return result.Address; }
            set { SetAddress(value); }
          }
          public Builder SetAddress(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasAddress = true;
            result.address_ = value;
            return this;
          }
          public Builder ClearAddress() {
            PrepareBuilder();
            result.hasAddress = false;
            result.address_ = "";
            return this;
          }

          public bool HasPort {
            get { return result.hasPort; }
          }
          public int Port {
            get { return result.Port; }
            set { SetPort(value); }
          }
          public Builder SetPort(int value) {
            PrepareBuilder();
            result.hasPort = true;
            result.port_ = value;
            return this;
          }
          public Builder ClearPort() {
            PrepareBuilder();
            result.hasPort = false;
            result.port_ = 0;
            return this;
          }

        }
        static connection_ip_setting() {
          object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
        }
      }

      /// <summary>
      /// How one camera is connected (the settings of each kind are kept).
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class connection_setting : pb::GeneratedMessageLite<connection_setting, connection_setting.Builder> {
        private connection_setting() { }
        private static readonly connection_setting defaultInstance = new connection_setting().MakeReadOnly();
        private static readonly string[] _connectionSettingFieldNames = new string[] { "ip", "serial", "type" };
        private static readonly uint[] _connectionSettingFieldTags = new uint[] { 26, 18, 8 };
        public static connection_setting DefaultInstance {
          get { return defaultInstance; }
        }

        public override connection_setting DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override connection_setting ThisMessage {
          get { return this; }
        }

        public const int TypeFieldNumber = 1;
        private bool hasType;
        private global::FrameWork.Data.PTZ.config.Types.connection_type_enum type_ = global::FrameWork.Data.PTZ.config.Types.connection_type_enum.connection_serial;
        public bool HasType {
          get { return hasType; }
        }
        public global::FrameWork.Data.PTZ.config.Types.connection_type_enum Type {
          get { return type_; }
        }

        public const int SerialFieldNumber = 2;
        private bool hasSerial;
        private global::FrameWork.Data.PTZ.config.Types.connection_serial_setting serial_;
        public bool HasSerial {
          get { return hasSerial; }
        }
        public global::FrameWork.Data.PTZ.config.Types.connection_serial_setting Serial {
          get { return serial_ ?? global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.DefaultInstance; }
        }

        public const int IpFieldNumber = 3;
        private bool hasIp;
        private global::FrameWork.Data.PTZ.config.Types.connection_ip_setting ip_;
        public bool HasIp {
          get { return hasIp; }
        }
        public global::FrameWork.Data.PTZ.config.Types.connection_ip_setting Ip {
          get { return ip_ ?? global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.DefaultInstance; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _connectionSettingFieldNames;
          if (hasType) {
            output.WriteEnum(1, field_names[2], (int) Type, Type);
          }
          if (hasSerial) {
            output.WriteMessage(2, field_names[1], Serial);
          }
          if (hasIp) {
            output.WriteMessage(3, field_names[0], Ip);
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
            if (hasSerial) {
              size += pb::CodedOutputStream.ComputeMessageSize(2, Serial);
            }
            if (hasIp) {
              size += pb::CodedOutputStream.ComputeMessageSize(3, Ip);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasType) hash ^= type_.GetHashCode();
          if (hasSerial) hash ^= serial_.GetHashCode();
          if (hasIp) hash ^= ip_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          connection_setting other = obj as connection_setting;
          if (other == null) return false;
          if (hasType != other.hasType || (hasType && !type_.Equals(other.type_))) return false;
          if (hasSerial != other.hasSerial || (hasSerial && !serial_.Equals(other.serial_))) return false;
          if (hasIp != other.hasIp || (hasIp && !ip_.Equals(other.ip_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("type", hasType, type_, writer);
          PrintField("serial", hasSerial, serial_, writer);
          PrintField("ip", hasIp, ip_, writer);
        }

        public static connection_setting ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static connection_setting ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static connection_setting ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static connection_setting ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static connection_setting ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static connection_setting ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static connection_setting ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static connection_setting ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static connection_setting ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static connection_setting ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private connection_setting MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(connection_setting prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<connection_setting, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(connection_setting cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private connection_setting result;

          private connection_setting PrepareBuilder() {
            if (resultIsReadOnly) {
              connection_setting original = result;
              result = new connection_setting();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override connection_setting MessageBeingBuilt {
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

          public override connection_setting DefaultInstanceForType {
            get { return global::FrameWork.Data.PTZ.config.Types.connection_setting.DefaultInstance; }
          }

          public override connection_setting BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is connection_setting) {
              return MergeFrom((connection_setting) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(connection_setting other) {
            if (other == global::FrameWork.Data.PTZ.config.Types.connection_setting.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasType) {
              Type = other.Type;
            }
            if (other.HasSerial) {
              MergeSerial(other.Serial);
            }
            if (other.HasIp) {
              MergeIp(other.Ip);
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
                int field_ordinal = global::System.Array.BinarySearch(_connectionSettingFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _connectionSettingFieldTags[field_ordinal];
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
                case 18: {
                  global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.Builder subBuilder = global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.CreateBuilder();
                  if (result.hasSerial) {
                    subBuilder.MergeFrom(Serial);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Serial = subBuilder.BuildPartial();
                  break;
                }
                case 26: {
                  global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.Builder subBuilder = global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.CreateBuilder();
                  if (result.hasIp) {
                    subBuilder.MergeFrom(Ip);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Ip = subBuilder.BuildPartial();
                  break;
                }
              }
            }

            return this;
          }


          public bool HasType {
            get { return result.hasType; }
          }
          public global::FrameWork.Data.PTZ.config.Types.connection_type_enum Type {
            get { return result.Type; }
            set { SetType(value); }
          }
          public Builder SetType(global::FrameWork.Data.PTZ.config.Types.connection_type_enum value) {
            PrepareBuilder();
            result.hasType = true;
            result.type_ = value;
            return this;
          }
          public Builder ClearType() {
            PrepareBuilder();
            result.hasType = false;
            result.type_ = global::FrameWork.Data.PTZ.config.Types.connection_type_enum.connection_serial;
            return this;
          }

          public bool HasSerial {
            get { return result.hasSerial; }
          }
          public global::FrameWork.Data.PTZ.config.Types.connection_serial_setting Serial {
            get { return result.Serial; }
            set { SetSerial(value); }
          }
          public Builder SetSerial(global::FrameWork.Data.PTZ.config.Types.connection_serial_setting value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasSerial = true;
            result.serial_ = value;
            return this;
          }
          public Builder SetSerial(global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasSerial = true;
            result.serial_ = builderForValue.Build();
            return this;
          }
          public Builder MergeSerial(global::FrameWork.Data.PTZ.config.Types.connection_serial_setting value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasSerial &&
              result.serial_ != global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.DefaultInstance) {
                result.serial_ = global::FrameWork.Data.PTZ.config.Types.connection_serial_setting.CreateBuilder(result.serial_).MergeFrom(value).BuildPartial();
            } else {
              result.serial_ = value;
            }
            result.hasSerial = true;
            return this;
          }
          public Builder ClearSerial() {
            PrepareBuilder();
            result.hasSerial = false;
            result.serial_ = null;
            return this;
          }

          public bool HasIp {
            get { return result.hasIp; }
          }
          public global::FrameWork.Data.PTZ.config.Types.connection_ip_setting Ip {
            get { return result.Ip; }
            set { SetIp(value); }
          }
          public Builder SetIp(global::FrameWork.Data.PTZ.config.Types.connection_ip_setting value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasIp = true;
            result.ip_ = value;
            return this;
          }
          public Builder SetIp(global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasIp = true;
            result.ip_ = builderForValue.Build();
            return this;
          }
          public Builder MergeIp(global::FrameWork.Data.PTZ.config.Types.connection_ip_setting value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasIp &&
              result.ip_ != global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.DefaultInstance) {
                result.ip_ = global::FrameWork.Data.PTZ.config.Types.connection_ip_setting.CreateBuilder(result.ip_).MergeFrom(value).BuildPartial();
            } else {
              result.ip_ = value;
            }
            result.hasIp = true;
            return this;
          }
          public Builder ClearIp() {
            PrepareBuilder();
            result.hasIp = false;
            result.ip_ = null;
            return this;
          }

        }
        static connection_setting() {
          object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
        }
      }

      /// <summary>
      /// One PTZ camera (one per switcher input): its protocol and connection, whether it is enabled,
      /// connected and moving, its tally, the input it shows, and its speeds, position and picture settings.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class camera : pb::GeneratedMessageLite<camera, camera.Builder> {
        private camera() { }
        private static readonly camera defaultInstance = new camera().MakeReadOnly();
        private static readonly string[] _cameraFieldNames = new string[] { "auto_focus", "auto_iris", "b_gain", "connected", "connection", "enabled", "flip", "focus", "focus_speed", "input_index", "invert_pan", "invert_tilt", "invert_zoom", "iris", "iso_gain", "moving", "pan", "pan_speed", "preset_speed", "protocol_id", "r_gain", "shutter", "tally_preview", "tally_program", "tilt", "tilt_speed", "use_speed", "wb", "zoom", "zoom_speed" };
        private static readonly uint[] _cameraFieldTags = new uint[] { 192, 208, 137, 32, 18, 24, 48, 201, 113, 72, 144, 152, 160, 217, 233, 40, 169, 89, 121, 10, 129, 225, 64, 56, 177, 97, 80, 240, 185, 105 };
        public static camera DefaultInstance {
          get { return defaultInstance; }
        }

        public override camera DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override camera ThisMessage {
          get { return this; }
        }

        public const int ProtocolIdFieldNumber = 1;
        private bool hasProtocolId;
        private string protocolId_ = "";
        public bool HasProtocolId {
          get { return hasProtocolId; }
        }
        public string ProtocolId {
          get { return protocolId_; }
        }

        public const int ConnectionFieldNumber = 2;
        private bool hasConnection;
        private global::FrameWork.Data.PTZ.config.Types.connection_setting connection_;
        public bool HasConnection {
          get { return hasConnection; }
        }
        public global::FrameWork.Data.PTZ.config.Types.connection_setting Connection {
          get { return connection_ ?? global::FrameWork.Data.PTZ.config.Types.connection_setting.DefaultInstance; }
        }

        public const int EnabledFieldNumber = 3;
        private bool hasEnabled;
        private bool enabled_ = false;
        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }

        public const int ConnectedFieldNumber = 4;
        private bool hasConnected;
        private bool connected_ = false;
        public bool HasConnected {
          get { return hasConnected; }
        }
        public bool Connected {
          get { return connected_; }
        }

        public const int MovingFieldNumber = 5;
        private bool hasMoving;
        private bool moving_ = false;
        public bool HasMoving {
          get { return hasMoving; }
        }
        public bool Moving {
          get { return moving_; }
        }

        public const int FlipFieldNumber = 6;
        private bool hasFlip;
        private bool flip_ = false;
        public bool HasFlip {
          get { return hasFlip; }
        }
        public bool Flip {
          get { return flip_; }
        }

        public const int TallyProgramFieldNumber = 7;
        private bool hasTallyProgram;
        private bool tallyProgram_ = false;
        public bool HasTallyProgram {
          get { return hasTallyProgram; }
        }
        public bool TallyProgram {
          get { return tallyProgram_; }
        }

        public const int TallyPreviewFieldNumber = 8;
        private bool hasTallyPreview;
        private bool tallyPreview_ = false;
        public bool HasTallyPreview {
          get { return hasTallyPreview; }
        }
        public bool TallyPreview {
          get { return tallyPreview_; }
        }

        public const int InputIndexFieldNumber = 9;
        private bool hasInputIndex;
        private int inputIndex_ = 0;
        public bool HasInputIndex {
          get { return hasInputIndex; }
        }
        public int InputIndex {
          get { return inputIndex_; }
        }

        public const int UseSpeedFieldNumber = 10;
        private bool hasUseSpeed;
        private bool useSpeed_ = false;
        public bool HasUseSpeed {
          get { return hasUseSpeed; }
        }
        public bool UseSpeed {
          get { return useSpeed_; }
        }

        public const int PanSpeedFieldNumber = 11;
        private bool hasPanSpeed;
        private double panSpeed_ = 0D;
        public bool HasPanSpeed {
          get { return hasPanSpeed; }
        }
        public double PanSpeed {
          get { return panSpeed_; }
        }

        public const int TiltSpeedFieldNumber = 12;
        private bool hasTiltSpeed;
        private double tiltSpeed_ = 0D;
        public bool HasTiltSpeed {
          get { return hasTiltSpeed; }
        }
        public double TiltSpeed {
          get { return tiltSpeed_; }
        }

        public const int ZoomSpeedFieldNumber = 13;
        private bool hasZoomSpeed;
        private double zoomSpeed_ = 0D;
        public bool HasZoomSpeed {
          get { return hasZoomSpeed; }
        }
        public double ZoomSpeed {
          get { return zoomSpeed_; }
        }

        public const int FocusSpeedFieldNumber = 14;
        private bool hasFocusSpeed;
        private double focusSpeed_ = 0D;
        public bool HasFocusSpeed {
          get { return hasFocusSpeed; }
        }
        public double FocusSpeed {
          get { return focusSpeed_; }
        }

        public const int PresetSpeedFieldNumber = 15;
        private bool hasPresetSpeed;
        private double presetSpeed_ = 0D;
        public bool HasPresetSpeed {
          get { return hasPresetSpeed; }
        }
        public double PresetSpeed {
          get { return presetSpeed_; }
        }

        public const int RGainFieldNumber = 16;
        private bool hasRGain;
        private double rGain_ = 0D;
        public bool HasRGain {
          get { return hasRGain; }
        }
        public double RGain {
          get { return rGain_; }
        }

        public const int BGainFieldNumber = 17;
        private bool hasBGain;
        private double bGain_ = 0D;
        public bool HasBGain {
          get { return hasBGain; }
        }
        public double BGain {
          get { return bGain_; }
        }

        public const int InvertPanFieldNumber = 18;
        private bool hasInvertPan;
        private bool invertPan_ = false;
        public bool HasInvertPan {
          get { return hasInvertPan; }
        }
        public bool InvertPan {
          get { return invertPan_; }
        }

        public const int InvertTiltFieldNumber = 19;
        private bool hasInvertTilt;
        private bool invertTilt_ = false;
        public bool HasInvertTilt {
          get { return hasInvertTilt; }
        }
        public bool InvertTilt {
          get { return invertTilt_; }
        }

        public const int InvertZoomFieldNumber = 20;
        private bool hasInvertZoom;
        private bool invertZoom_ = false;
        public bool HasInvertZoom {
          get { return hasInvertZoom; }
        }
        public bool InvertZoom {
          get { return invertZoom_; }
        }

        public const int PanFieldNumber = 21;
        private bool hasPan;
        private double pan_ = 0D;
        public bool HasPan {
          get { return hasPan; }
        }
        public double Pan {
          get { return pan_; }
        }

        public const int TiltFieldNumber = 22;
        private bool hasTilt;
        private double tilt_ = 0D;
        public bool HasTilt {
          get { return hasTilt; }
        }
        public double Tilt {
          get { return tilt_; }
        }

        public const int ZoomFieldNumber = 23;
        private bool hasZoom;
        private double zoom_ = 0D;
        public bool HasZoom {
          get { return hasZoom; }
        }
        public double Zoom {
          get { return zoom_; }
        }

        public const int AutoFocusFieldNumber = 24;
        private bool hasAutoFocus;
        private bool autoFocus_ = false;
        public bool HasAutoFocus {
          get { return hasAutoFocus; }
        }
        public bool AutoFocus {
          get { return autoFocus_; }
        }

        public const int FocusFieldNumber = 25;
        private bool hasFocus;
        private double focus_ = 0D;
        public bool HasFocus {
          get { return hasFocus; }
        }
        public double Focus {
          get { return focus_; }
        }

        public const int AutoIrisFieldNumber = 26;
        private bool hasAutoIris;
        private bool autoIris_ = false;
        public bool HasAutoIris {
          get { return hasAutoIris; }
        }
        public bool AutoIris {
          get { return autoIris_; }
        }

        public const int IrisFieldNumber = 27;
        private bool hasIris;
        private double iris_ = 0D;
        public bool HasIris {
          get { return hasIris; }
        }
        public double Iris {
          get { return iris_; }
        }

        public const int ShutterFieldNumber = 28;
        private bool hasShutter;
        private double shutter_ = 0D;
        public bool HasShutter {
          get { return hasShutter; }
        }
        public double Shutter {
          get { return shutter_; }
        }

        public const int IsoGainFieldNumber = 29;
        private bool hasIsoGain;
        private double isoGain_ = 0D;
        public bool HasIsoGain {
          get { return hasIsoGain; }
        }
        public double IsoGain {
          get { return isoGain_; }
        }

        public const int WbFieldNumber = 30;
        private bool hasWb;
        private global::FrameWork.Data.PTZ.config.Types.white_balance_enum wb_ = global::FrameWork.Data.PTZ.config.Types.white_balance_enum.auto;
        public bool HasWb {
          get { return hasWb; }
        }
        public global::FrameWork.Data.PTZ.config.Types.white_balance_enum Wb {
          get { return wb_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _cameraFieldNames;
          if (hasProtocolId) {
            output.WriteString(1, field_names[19], ProtocolId);
          }
          if (hasConnection) {
            output.WriteMessage(2, field_names[4], Connection);
          }
          if (hasEnabled) {
            output.WriteBool(3, field_names[5], Enabled);
          }
          if (hasConnected) {
            output.WriteBool(4, field_names[3], Connected);
          }
          if (hasMoving) {
            output.WriteBool(5, field_names[15], Moving);
          }
          if (hasFlip) {
            output.WriteBool(6, field_names[6], Flip);
          }
          if (hasTallyProgram) {
            output.WriteBool(7, field_names[23], TallyProgram);
          }
          if (hasTallyPreview) {
            output.WriteBool(8, field_names[22], TallyPreview);
          }
          if (hasInputIndex) {
            output.WriteInt32(9, field_names[9], InputIndex);
          }
          if (hasUseSpeed) {
            output.WriteBool(10, field_names[26], UseSpeed);
          }
          if (hasPanSpeed) {
            output.WriteDouble(11, field_names[17], PanSpeed);
          }
          if (hasTiltSpeed) {
            output.WriteDouble(12, field_names[25], TiltSpeed);
          }
          if (hasZoomSpeed) {
            output.WriteDouble(13, field_names[29], ZoomSpeed);
          }
          if (hasFocusSpeed) {
            output.WriteDouble(14, field_names[8], FocusSpeed);
          }
          if (hasPresetSpeed) {
            output.WriteDouble(15, field_names[18], PresetSpeed);
          }
          if (hasRGain) {
            output.WriteDouble(16, field_names[20], RGain);
          }
          if (hasBGain) {
            output.WriteDouble(17, field_names[2], BGain);
          }
          if (hasInvertPan) {
            output.WriteBool(18, field_names[10], InvertPan);
          }
          if (hasInvertTilt) {
            output.WriteBool(19, field_names[11], InvertTilt);
          }
          if (hasInvertZoom) {
            output.WriteBool(20, field_names[12], InvertZoom);
          }
          if (hasPan) {
            output.WriteDouble(21, field_names[16], Pan);
          }
          if (hasTilt) {
            output.WriteDouble(22, field_names[24], Tilt);
          }
          if (hasZoom) {
            output.WriteDouble(23, field_names[28], Zoom);
          }
          if (hasAutoFocus) {
            output.WriteBool(24, field_names[0], AutoFocus);
          }
          if (hasFocus) {
            output.WriteDouble(25, field_names[7], Focus);
          }
          if (hasAutoIris) {
            output.WriteBool(26, field_names[1], AutoIris);
          }
          if (hasIris) {
            output.WriteDouble(27, field_names[13], Iris);
          }
          if (hasShutter) {
            output.WriteDouble(28, field_names[21], Shutter);
          }
          if (hasIsoGain) {
            output.WriteDouble(29, field_names[14], IsoGain);
          }
          if (hasWb) {
            output.WriteEnum(30, field_names[27], (int) Wb, Wb);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasProtocolId) {
              size += pb::CodedOutputStream.ComputeStringSize(1, ProtocolId);
            }
            if (hasConnection) {
              size += pb::CodedOutputStream.ComputeMessageSize(2, Connection);
            }
            if (hasEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(3, Enabled);
            }
            if (hasConnected) {
              size += pb::CodedOutputStream.ComputeBoolSize(4, Connected);
            }
            if (hasMoving) {
              size += pb::CodedOutputStream.ComputeBoolSize(5, Moving);
            }
            if (hasFlip) {
              size += pb::CodedOutputStream.ComputeBoolSize(6, Flip);
            }
            if (hasTallyProgram) {
              size += pb::CodedOutputStream.ComputeBoolSize(7, TallyProgram);
            }
            if (hasTallyPreview) {
              size += pb::CodedOutputStream.ComputeBoolSize(8, TallyPreview);
            }
            if (hasInputIndex) {
              size += pb::CodedOutputStream.ComputeInt32Size(9, InputIndex);
            }
            if (hasUseSpeed) {
              size += pb::CodedOutputStream.ComputeBoolSize(10, UseSpeed);
            }
            if (hasPanSpeed) {
              size += pb::CodedOutputStream.ComputeDoubleSize(11, PanSpeed);
            }
            if (hasTiltSpeed) {
              size += pb::CodedOutputStream.ComputeDoubleSize(12, TiltSpeed);
            }
            if (hasZoomSpeed) {
              size += pb::CodedOutputStream.ComputeDoubleSize(13, ZoomSpeed);
            }
            if (hasFocusSpeed) {
              size += pb::CodedOutputStream.ComputeDoubleSize(14, FocusSpeed);
            }
            if (hasPresetSpeed) {
              size += pb::CodedOutputStream.ComputeDoubleSize(15, PresetSpeed);
            }
            if (hasRGain) {
              size += pb::CodedOutputStream.ComputeDoubleSize(16, RGain);
            }
            if (hasBGain) {
              size += pb::CodedOutputStream.ComputeDoubleSize(17, BGain);
            }
            if (hasInvertPan) {
              size += pb::CodedOutputStream.ComputeBoolSize(18, InvertPan);
            }
            if (hasInvertTilt) {
              size += pb::CodedOutputStream.ComputeBoolSize(19, InvertTilt);
            }
            if (hasInvertZoom) {
              size += pb::CodedOutputStream.ComputeBoolSize(20, InvertZoom);
            }
            if (hasPan) {
              size += pb::CodedOutputStream.ComputeDoubleSize(21, Pan);
            }
            if (hasTilt) {
              size += pb::CodedOutputStream.ComputeDoubleSize(22, Tilt);
            }
            if (hasZoom) {
              size += pb::CodedOutputStream.ComputeDoubleSize(23, Zoom);
            }
            if (hasAutoFocus) {
              size += pb::CodedOutputStream.ComputeBoolSize(24, AutoFocus);
            }
            if (hasFocus) {
              size += pb::CodedOutputStream.ComputeDoubleSize(25, Focus);
            }
            if (hasAutoIris) {
              size += pb::CodedOutputStream.ComputeBoolSize(26, AutoIris);
            }
            if (hasIris) {
              size += pb::CodedOutputStream.ComputeDoubleSize(27, Iris);
            }
            if (hasShutter) {
              size += pb::CodedOutputStream.ComputeDoubleSize(28, Shutter);
            }
            if (hasIsoGain) {
              size += pb::CodedOutputStream.ComputeDoubleSize(29, IsoGain);
            }
            if (hasWb) {
              size += pb::CodedOutputStream.ComputeEnumSize(30, (int) Wb);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasProtocolId) hash ^= protocolId_.GetHashCode();
          if (hasConnection) hash ^= connection_.GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          if (hasConnected) hash ^= connected_.GetHashCode();
          if (hasMoving) hash ^= moving_.GetHashCode();
          if (hasFlip) hash ^= flip_.GetHashCode();
          if (hasTallyProgram) hash ^= tallyProgram_.GetHashCode();
          if (hasTallyPreview) hash ^= tallyPreview_.GetHashCode();
          if (hasInputIndex) hash ^= inputIndex_.GetHashCode();
          if (hasUseSpeed) hash ^= useSpeed_.GetHashCode();
          if (hasPanSpeed) hash ^= panSpeed_.GetHashCode();
          if (hasTiltSpeed) hash ^= tiltSpeed_.GetHashCode();
          if (hasZoomSpeed) hash ^= zoomSpeed_.GetHashCode();
          if (hasFocusSpeed) hash ^= focusSpeed_.GetHashCode();
          if (hasPresetSpeed) hash ^= presetSpeed_.GetHashCode();
          if (hasRGain) hash ^= rGain_.GetHashCode();
          if (hasBGain) hash ^= bGain_.GetHashCode();
          if (hasInvertPan) hash ^= invertPan_.GetHashCode();
          if (hasInvertTilt) hash ^= invertTilt_.GetHashCode();
          if (hasInvertZoom) hash ^= invertZoom_.GetHashCode();
          if (hasPan) hash ^= pan_.GetHashCode();
          if (hasTilt) hash ^= tilt_.GetHashCode();
          if (hasZoom) hash ^= zoom_.GetHashCode();
          if (hasAutoFocus) hash ^= autoFocus_.GetHashCode();
          if (hasFocus) hash ^= focus_.GetHashCode();
          if (hasAutoIris) hash ^= autoIris_.GetHashCode();
          if (hasIris) hash ^= iris_.GetHashCode();
          if (hasShutter) hash ^= shutter_.GetHashCode();
          if (hasIsoGain) hash ^= isoGain_.GetHashCode();
          if (hasWb) hash ^= wb_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          camera other = obj as camera;
          if (other == null) return false;
          if (hasProtocolId != other.hasProtocolId || (hasProtocolId && !protocolId_.Equals(other.protocolId_))) return false;
          if (hasConnection != other.hasConnection || (hasConnection && !connection_.Equals(other.connection_))) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          if (hasConnected != other.hasConnected || (hasConnected && !connected_.Equals(other.connected_))) return false;
          if (hasMoving != other.hasMoving || (hasMoving && !moving_.Equals(other.moving_))) return false;
          if (hasFlip != other.hasFlip || (hasFlip && !flip_.Equals(other.flip_))) return false;
          if (hasTallyProgram != other.hasTallyProgram || (hasTallyProgram && !tallyProgram_.Equals(other.tallyProgram_))) return false;
          if (hasTallyPreview != other.hasTallyPreview || (hasTallyPreview && !tallyPreview_.Equals(other.tallyPreview_))) return false;
          if (hasInputIndex != other.hasInputIndex || (hasInputIndex && !inputIndex_.Equals(other.inputIndex_))) return false;
          if (hasUseSpeed != other.hasUseSpeed || (hasUseSpeed && !useSpeed_.Equals(other.useSpeed_))) return false;
          if (hasPanSpeed != other.hasPanSpeed || (hasPanSpeed && !panSpeed_.Equals(other.panSpeed_))) return false;
          if (hasTiltSpeed != other.hasTiltSpeed || (hasTiltSpeed && !tiltSpeed_.Equals(other.tiltSpeed_))) return false;
          if (hasZoomSpeed != other.hasZoomSpeed || (hasZoomSpeed && !zoomSpeed_.Equals(other.zoomSpeed_))) return false;
          if (hasFocusSpeed != other.hasFocusSpeed || (hasFocusSpeed && !focusSpeed_.Equals(other.focusSpeed_))) return false;
          if (hasPresetSpeed != other.hasPresetSpeed || (hasPresetSpeed && !presetSpeed_.Equals(other.presetSpeed_))) return false;
          if (hasRGain != other.hasRGain || (hasRGain && !rGain_.Equals(other.rGain_))) return false;
          if (hasBGain != other.hasBGain || (hasBGain && !bGain_.Equals(other.bGain_))) return false;
          if (hasInvertPan != other.hasInvertPan || (hasInvertPan && !invertPan_.Equals(other.invertPan_))) return false;
          if (hasInvertTilt != other.hasInvertTilt || (hasInvertTilt && !invertTilt_.Equals(other.invertTilt_))) return false;
          if (hasInvertZoom != other.hasInvertZoom || (hasInvertZoom && !invertZoom_.Equals(other.invertZoom_))) return false;
          if (hasPan != other.hasPan || (hasPan && !pan_.Equals(other.pan_))) return false;
          if (hasTilt != other.hasTilt || (hasTilt && !tilt_.Equals(other.tilt_))) return false;
          if (hasZoom != other.hasZoom || (hasZoom && !zoom_.Equals(other.zoom_))) return false;
          if (hasAutoFocus != other.hasAutoFocus || (hasAutoFocus && !autoFocus_.Equals(other.autoFocus_))) return false;
          if (hasFocus != other.hasFocus || (hasFocus && !focus_.Equals(other.focus_))) return false;
          if (hasAutoIris != other.hasAutoIris || (hasAutoIris && !autoIris_.Equals(other.autoIris_))) return false;
          if (hasIris != other.hasIris || (hasIris && !iris_.Equals(other.iris_))) return false;
          if (hasShutter != other.hasShutter || (hasShutter && !shutter_.Equals(other.shutter_))) return false;
          if (hasIsoGain != other.hasIsoGain || (hasIsoGain && !isoGain_.Equals(other.isoGain_))) return false;
          if (hasWb != other.hasWb || (hasWb && !wb_.Equals(other.wb_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("protocol_id", hasProtocolId, protocolId_, writer);
          PrintField("connection", hasConnection, connection_, writer);
          PrintField("enabled", hasEnabled, enabled_, writer);
          PrintField("connected", hasConnected, connected_, writer);
          PrintField("moving", hasMoving, moving_, writer);
          PrintField("flip", hasFlip, flip_, writer);
          PrintField("tally_program", hasTallyProgram, tallyProgram_, writer);
          PrintField("tally_preview", hasTallyPreview, tallyPreview_, writer);
          PrintField("input_index", hasInputIndex, inputIndex_, writer);
          PrintField("use_speed", hasUseSpeed, useSpeed_, writer);
          PrintField("pan_speed", hasPanSpeed, panSpeed_, writer);
          PrintField("tilt_speed", hasTiltSpeed, tiltSpeed_, writer);
          PrintField("zoom_speed", hasZoomSpeed, zoomSpeed_, writer);
          PrintField("focus_speed", hasFocusSpeed, focusSpeed_, writer);
          PrintField("preset_speed", hasPresetSpeed, presetSpeed_, writer);
          PrintField("r_gain", hasRGain, rGain_, writer);
          PrintField("b_gain", hasBGain, bGain_, writer);
          PrintField("invert_pan", hasInvertPan, invertPan_, writer);
          PrintField("invert_tilt", hasInvertTilt, invertTilt_, writer);
          PrintField("invert_zoom", hasInvertZoom, invertZoom_, writer);
          PrintField("pan", hasPan, pan_, writer);
          PrintField("tilt", hasTilt, tilt_, writer);
          PrintField("zoom", hasZoom, zoom_, writer);
          PrintField("auto_focus", hasAutoFocus, autoFocus_, writer);
          PrintField("focus", hasFocus, focus_, writer);
          PrintField("auto_iris", hasAutoIris, autoIris_, writer);
          PrintField("iris", hasIris, iris_, writer);
          PrintField("shutter", hasShutter, shutter_, writer);
          PrintField("iso_gain", hasIsoGain, isoGain_, writer);
          PrintField("wb", hasWb, wb_, writer);
        }

        public static camera ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static camera ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static camera ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static camera ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static camera ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static camera ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static camera ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static camera ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static camera ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static camera ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private camera MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(camera prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<camera, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(camera cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private camera result;

          private camera PrepareBuilder() {
            if (resultIsReadOnly) {
              camera original = result;
              result = new camera();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override camera MessageBeingBuilt {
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

          public override camera DefaultInstanceForType {
            get { return global::FrameWork.Data.PTZ.config.Types.camera.DefaultInstance; }
          }

          public override camera BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is camera) {
              return MergeFrom((camera) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(camera other) {
            if (other == global::FrameWork.Data.PTZ.config.Types.camera.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasProtocolId) {
              ProtocolId = other.ProtocolId;
            }
            if (other.HasConnection) {
              MergeConnection(other.Connection);
            }
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
            if (other.HasConnected) {
              Connected = other.Connected;
            }
            if (other.HasMoving) {
              Moving = other.Moving;
            }
            if (other.HasFlip) {
              Flip = other.Flip;
            }
            if (other.HasTallyProgram) {
              TallyProgram = other.TallyProgram;
            }
            if (other.HasTallyPreview) {
              TallyPreview = other.TallyPreview;
            }
            if (other.HasInputIndex) {
              InputIndex = other.InputIndex;
            }
            if (other.HasUseSpeed) {
              UseSpeed = other.UseSpeed;
            }
            if (other.HasPanSpeed) {
              PanSpeed = other.PanSpeed;
            }
            if (other.HasTiltSpeed) {
              TiltSpeed = other.TiltSpeed;
            }
            if (other.HasZoomSpeed) {
              ZoomSpeed = other.ZoomSpeed;
            }
            if (other.HasFocusSpeed) {
              FocusSpeed = other.FocusSpeed;
            }
            if (other.HasPresetSpeed) {
              PresetSpeed = other.PresetSpeed;
            }
            if (other.HasRGain) {
              RGain = other.RGain;
            }
            if (other.HasBGain) {
              BGain = other.BGain;
            }
            if (other.HasInvertPan) {
              InvertPan = other.InvertPan;
            }
            if (other.HasInvertTilt) {
              InvertTilt = other.InvertTilt;
            }
            if (other.HasInvertZoom) {
              InvertZoom = other.InvertZoom;
            }
            if (other.HasPan) {
              Pan = other.Pan;
            }
            if (other.HasTilt) {
              Tilt = other.Tilt;
            }
            if (other.HasZoom) {
              Zoom = other.Zoom;
            }
            if (other.HasAutoFocus) {
              AutoFocus = other.AutoFocus;
            }
            if (other.HasFocus) {
              Focus = other.Focus;
            }
            if (other.HasAutoIris) {
              AutoIris = other.AutoIris;
            }
            if (other.HasIris) {
              Iris = other.Iris;
            }
            if (other.HasShutter) {
              Shutter = other.Shutter;
            }
            if (other.HasIsoGain) {
              IsoGain = other.IsoGain;
            }
            if (other.HasWb) {
              Wb = other.Wb;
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
                int field_ordinal = global::System.Array.BinarySearch(_cameraFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _cameraFieldTags[field_ordinal];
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
                  result.hasProtocolId = input.ReadString(ref result.protocolId_);
                  break;
                }
                case 18: {
                  global::FrameWork.Data.PTZ.config.Types.connection_setting.Builder subBuilder = global::FrameWork.Data.PTZ.config.Types.connection_setting.CreateBuilder();
                  if (result.hasConnection) {
                    subBuilder.MergeFrom(Connection);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Connection = subBuilder.BuildPartial();
                  break;
                }
                case 24: {
                  result.hasEnabled = input.ReadBool(ref result.enabled_);
                  break;
                }
                case 32: {
                  result.hasConnected = input.ReadBool(ref result.connected_);
                  break;
                }
                case 40: {
                  result.hasMoving = input.ReadBool(ref result.moving_);
                  break;
                }
                case 48: {
                  result.hasFlip = input.ReadBool(ref result.flip_);
                  break;
                }
                case 56: {
                  result.hasTallyProgram = input.ReadBool(ref result.tallyProgram_);
                  break;
                }
                case 64: {
                  result.hasTallyPreview = input.ReadBool(ref result.tallyPreview_);
                  break;
                }
                case 72: {
                  result.hasInputIndex = input.ReadInt32(ref result.inputIndex_);
                  break;
                }
                case 80: {
                  result.hasUseSpeed = input.ReadBool(ref result.useSpeed_);
                  break;
                }
                case 89: {
                  result.hasPanSpeed = input.ReadDouble(ref result.panSpeed_);
                  break;
                }
                case 97: {
                  result.hasTiltSpeed = input.ReadDouble(ref result.tiltSpeed_);
                  break;
                }
                case 105: {
                  result.hasZoomSpeed = input.ReadDouble(ref result.zoomSpeed_);
                  break;
                }
                case 113: {
                  result.hasFocusSpeed = input.ReadDouble(ref result.focusSpeed_);
                  break;
                }
                case 121: {
                  result.hasPresetSpeed = input.ReadDouble(ref result.presetSpeed_);
                  break;
                }
                case 129: {
                  result.hasRGain = input.ReadDouble(ref result.rGain_);
                  break;
                }
                case 137: {
                  result.hasBGain = input.ReadDouble(ref result.bGain_);
                  break;
                }
                case 144: {
                  result.hasInvertPan = input.ReadBool(ref result.invertPan_);
                  break;
                }
                case 152: {
                  result.hasInvertTilt = input.ReadBool(ref result.invertTilt_);
                  break;
                }
                case 160: {
                  result.hasInvertZoom = input.ReadBool(ref result.invertZoom_);
                  break;
                }
                case 169: {
                  result.hasPan = input.ReadDouble(ref result.pan_);
                  break;
                }
                case 177: {
                  result.hasTilt = input.ReadDouble(ref result.tilt_);
                  break;
                }
                case 185: {
                  result.hasZoom = input.ReadDouble(ref result.zoom_);
                  break;
                }
                case 192: {
                  result.hasAutoFocus = input.ReadBool(ref result.autoFocus_);
                  break;
                }
                case 201: {
                  result.hasFocus = input.ReadDouble(ref result.focus_);
                  break;
                }
                case 208: {
                  result.hasAutoIris = input.ReadBool(ref result.autoIris_);
                  break;
                }
                case 217: {
                  result.hasIris = input.ReadDouble(ref result.iris_);
                  break;
                }
                case 225: {
                  result.hasShutter = input.ReadDouble(ref result.shutter_);
                  break;
                }
                case 233: {
                  result.hasIsoGain = input.ReadDouble(ref result.isoGain_);
                  break;
                }
                case 240: {
                  object unknown;
                  if(input.ReadEnum(ref result.wb_, out unknown)) {
                    result.hasWb = true;
                  }
                  break;
                }
              }
            }

            return this;
          }


          public bool HasProtocolId {
            get { return result.hasProtocolId; }
          }
          public string ProtocolId {
            get { return result.ProtocolId; }
            set { SetProtocolId(value); }
          }
          public Builder SetProtocolId(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasProtocolId = true;
            result.protocolId_ = value;
            return this;
          }
          public Builder ClearProtocolId() {
            PrepareBuilder();
            result.hasProtocolId = false;
            result.protocolId_ = "";
            return this;
          }

          public bool HasConnection {
            get { return result.hasConnection; }
          }
          public global::FrameWork.Data.PTZ.config.Types.connection_setting Connection {
            get { return result.Connection; }
            set { SetConnection(value); }
          }
          public Builder SetConnection(global::FrameWork.Data.PTZ.config.Types.connection_setting value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasConnection = true;
            result.connection_ = value;
            return this;
          }
          public Builder SetConnection(global::FrameWork.Data.PTZ.config.Types.connection_setting.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasConnection = true;
            result.connection_ = builderForValue.Build();
            return this;
          }
          public Builder MergeConnection(global::FrameWork.Data.PTZ.config.Types.connection_setting value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasConnection &&
              result.connection_ != global::FrameWork.Data.PTZ.config.Types.connection_setting.DefaultInstance) {
                result.connection_ = global::FrameWork.Data.PTZ.config.Types.connection_setting.CreateBuilder(result.connection_).MergeFrom(value).BuildPartial();
            } else {
              result.connection_ = value;
            }
            result.hasConnection = true;
            return this;
          }
          public Builder ClearConnection() {
            PrepareBuilder();
            result.hasConnection = false;
            result.connection_ = null;
            return this;
          }

          public bool HasEnabled {
            get { return result.hasEnabled; }
          }
          public bool Enabled {
            get { return result.Enabled; }
            set { SetEnabled(value); }
          }
          public Builder SetEnabled(bool value) {
            PrepareBuilder();
            result.hasEnabled = true;
            result.enabled_ = value;
            return this;
          }
          public Builder ClearEnabled() {
            PrepareBuilder();
            result.hasEnabled = false;
            result.enabled_ = false;
            return this;
          }

          public bool HasConnected {
            get { return result.hasConnected; }
          }
          public bool Connected {
            get { return result.Connected; }
            set { SetConnected(value); }
          }
          public Builder SetConnected(bool value) {
            PrepareBuilder();
            result.hasConnected = true;
            result.connected_ = value;
            return this;
          }
          public Builder ClearConnected() {
            PrepareBuilder();
            result.hasConnected = false;
            result.connected_ = false;
            return this;
          }

          public bool HasMoving {
            get { return result.hasMoving; }
          }
          public bool Moving {
            get { return result.Moving; }
            set { SetMoving(value); }
          }
          public Builder SetMoving(bool value) {
            PrepareBuilder();
            result.hasMoving = true;
            result.moving_ = value;
            return this;
          }
          public Builder ClearMoving() {
            PrepareBuilder();
            result.hasMoving = false;
            result.moving_ = false;
            return this;
          }

          public bool HasFlip {
            get { return result.hasFlip; }
          }
          public bool Flip {
            get { return result.Flip; }
            set { SetFlip(value); }
          }
          public Builder SetFlip(bool value) {
            PrepareBuilder();
            result.hasFlip = true;
            result.flip_ = value;
            return this;
          }
          public Builder ClearFlip() {
            PrepareBuilder();
            result.hasFlip = false;
            result.flip_ = false;
            return this;
          }

          public bool HasTallyProgram {
            get { return result.hasTallyProgram; }
          }
          public bool TallyProgram {
            get { return result.TallyProgram; }
            set { SetTallyProgram(value); }
          }
          public Builder SetTallyProgram(bool value) {
            PrepareBuilder();
            result.hasTallyProgram = true;
            result.tallyProgram_ = value;
            return this;
          }
          public Builder ClearTallyProgram() {
            PrepareBuilder();
            result.hasTallyProgram = false;
            result.tallyProgram_ = false;
            return this;
          }

          public bool HasTallyPreview {
            get { return result.hasTallyPreview; }
          }
          public bool TallyPreview {
            get { return result.TallyPreview; }
            set { SetTallyPreview(value); }
          }
          public Builder SetTallyPreview(bool value) {
            PrepareBuilder();
            result.hasTallyPreview = true;
            result.tallyPreview_ = value;
            return this;
          }
          public Builder ClearTallyPreview() {
            PrepareBuilder();
            result.hasTallyPreview = false;
            result.tallyPreview_ = false;
            return this;
          }

          public bool HasInputIndex {
            get { return result.hasInputIndex; }
          }
          public int InputIndex {
            get { return result.InputIndex; }
            set { SetInputIndex(value); }
          }
          public Builder SetInputIndex(int value) {
            PrepareBuilder();
            result.hasInputIndex = true;
            result.inputIndex_ = value;
            return this;
          }
          public Builder ClearInputIndex() {
            PrepareBuilder();
            result.hasInputIndex = false;
            result.inputIndex_ = 0;
            return this;
          }

          public bool HasUseSpeed {
            get { return result.hasUseSpeed; }
          }
          public bool UseSpeed {
            get { return result.UseSpeed; }
            set { SetUseSpeed(value); }
          }
          public Builder SetUseSpeed(bool value) {
            PrepareBuilder();
            result.hasUseSpeed = true;
            result.useSpeed_ = value;
            return this;
          }
          public Builder ClearUseSpeed() {
            PrepareBuilder();
            result.hasUseSpeed = false;
            result.useSpeed_ = false;
            return this;
          }

          public bool HasPanSpeed {
            get { return result.hasPanSpeed; }
          }
          public double PanSpeed {
            get { return result.PanSpeed; }
            set { SetPanSpeed(value); }
          }
          public Builder SetPanSpeed(double value) {
            PrepareBuilder();
            result.hasPanSpeed = true;
            result.panSpeed_ = value;
            return this;
          }
          public Builder ClearPanSpeed() {
            PrepareBuilder();
            result.hasPanSpeed = false;
            result.panSpeed_ = 0D;
            return this;
          }

          public bool HasTiltSpeed {
            get { return result.hasTiltSpeed; }
          }
          public double TiltSpeed {
            get { return result.TiltSpeed; }
            set { SetTiltSpeed(value); }
          }
          public Builder SetTiltSpeed(double value) {
            PrepareBuilder();
            result.hasTiltSpeed = true;
            result.tiltSpeed_ = value;
            return this;
          }
          public Builder ClearTiltSpeed() {
            PrepareBuilder();
            result.hasTiltSpeed = false;
            result.tiltSpeed_ = 0D;
            return this;
          }

          public bool HasZoomSpeed {
            get { return result.hasZoomSpeed; }
          }
          public double ZoomSpeed {
            get { return result.ZoomSpeed; }
            set { SetZoomSpeed(value); }
          }
          public Builder SetZoomSpeed(double value) {
            PrepareBuilder();
            result.hasZoomSpeed = true;
            result.zoomSpeed_ = value;
            return this;
          }
          public Builder ClearZoomSpeed() {
            PrepareBuilder();
            result.hasZoomSpeed = false;
            result.zoomSpeed_ = 0D;
            return this;
          }

          public bool HasFocusSpeed {
            get { return result.hasFocusSpeed; }
          }
          public double FocusSpeed {
            get { return result.FocusSpeed; }
            set { SetFocusSpeed(value); }
          }
          public Builder SetFocusSpeed(double value) {
            PrepareBuilder();
            result.hasFocusSpeed = true;
            result.focusSpeed_ = value;
            return this;
          }
          public Builder ClearFocusSpeed() {
            PrepareBuilder();
            result.hasFocusSpeed = false;
            result.focusSpeed_ = 0D;
            return this;
          }

          public bool HasPresetSpeed {
            get { return result.hasPresetSpeed; }
          }
          public double PresetSpeed {
            get { return result.PresetSpeed; }
            set { SetPresetSpeed(value); }
          }
          public Builder SetPresetSpeed(double value) {
            PrepareBuilder();
            result.hasPresetSpeed = true;
            result.presetSpeed_ = value;
            return this;
          }
          public Builder ClearPresetSpeed() {
            PrepareBuilder();
            result.hasPresetSpeed = false;
            result.presetSpeed_ = 0D;
            return this;
          }

          public bool HasRGain {
            get { return result.hasRGain; }
          }
          public double RGain {
            get { return result.RGain; }
            set { SetRGain(value); }
          }
          public Builder SetRGain(double value) {
            PrepareBuilder();
            result.hasRGain = true;
            result.rGain_ = value;
            return this;
          }
          public Builder ClearRGain() {
            PrepareBuilder();
            result.hasRGain = false;
            result.rGain_ = 0D;
            return this;
          }

          public bool HasBGain {
            get { return result.hasBGain; }
          }
          public double BGain {
            get { return result.BGain; }
            set { SetBGain(value); }
          }
          public Builder SetBGain(double value) {
            PrepareBuilder();
            result.hasBGain = true;
            result.bGain_ = value;
            return this;
          }
          public Builder ClearBGain() {
            PrepareBuilder();
            result.hasBGain = false;
            result.bGain_ = 0D;
            return this;
          }

          public bool HasInvertPan {
            get { return result.hasInvertPan; }
          }
          public bool InvertPan {
            get { return result.InvertPan; }
            set { SetInvertPan(value); }
          }
          public Builder SetInvertPan(bool value) {
            PrepareBuilder();
            result.hasInvertPan = true;
            result.invertPan_ = value;
            return this;
          }
          public Builder ClearInvertPan() {
            PrepareBuilder();
            result.hasInvertPan = false;
            result.invertPan_ = false;
            return this;
          }

          public bool HasInvertTilt {
            get { return result.hasInvertTilt; }
          }
          public bool InvertTilt {
            get { return result.InvertTilt; }
            set { SetInvertTilt(value); }
          }
          public Builder SetInvertTilt(bool value) {
            PrepareBuilder();
            result.hasInvertTilt = true;
            result.invertTilt_ = value;
            return this;
          }
          public Builder ClearInvertTilt() {
            PrepareBuilder();
            result.hasInvertTilt = false;
            result.invertTilt_ = false;
            return this;
          }

          public bool HasInvertZoom {
            get { return result.hasInvertZoom; }
          }
          public bool InvertZoom {
            get { return result.InvertZoom; }
            set { SetInvertZoom(value); }
          }
          public Builder SetInvertZoom(bool value) {
            PrepareBuilder();
            result.hasInvertZoom = true;
            result.invertZoom_ = value;
            return this;
          }
          public Builder ClearInvertZoom() {
            PrepareBuilder();
            result.hasInvertZoom = false;
            result.invertZoom_ = false;
            return this;
          }

          public bool HasPan {
            get { return result.hasPan; }
          }
          public double Pan {
            get { return result.Pan; }
            set { SetPan(value); }
          }
          public Builder SetPan(double value) {
            PrepareBuilder();
            result.hasPan = true;
            result.pan_ = value;
            return this;
          }
          public Builder ClearPan() {
            PrepareBuilder();
            result.hasPan = false;
            result.pan_ = 0D;
            return this;
          }

          public bool HasTilt {
            get { return result.hasTilt; }
          }
          public double Tilt {
            get { return result.Tilt; }
            set { SetTilt(value); }
          }
          public Builder SetTilt(double value) {
            PrepareBuilder();
            result.hasTilt = true;
            result.tilt_ = value;
            return this;
          }
          public Builder ClearTilt() {
            PrepareBuilder();
            result.hasTilt = false;
            result.tilt_ = 0D;
            return this;
          }

          public bool HasZoom {
            get { return result.hasZoom; }
          }
          public double Zoom {
            get { return result.Zoom; }
            set { SetZoom(value); }
          }
          public Builder SetZoom(double value) {
            PrepareBuilder();
            result.hasZoom = true;
            result.zoom_ = value;
            return this;
          }
          public Builder ClearZoom() {
            PrepareBuilder();
            result.hasZoom = false;
            result.zoom_ = 0D;
            return this;
          }

          public bool HasAutoFocus {
            get { return result.hasAutoFocus; }
          }
          public bool AutoFocus {
            get { return result.AutoFocus; }
            set { SetAutoFocus(value); }
          }
          public Builder SetAutoFocus(bool value) {
            PrepareBuilder();
            result.hasAutoFocus = true;
            result.autoFocus_ = value;
            return this;
          }
          public Builder ClearAutoFocus() {
            PrepareBuilder();
            result.hasAutoFocus = false;
            result.autoFocus_ = false;
            return this;
          }

          public bool HasFocus {
            get { return result.hasFocus; }
          }
          public double Focus {
            get { return result.Focus; }
            set { SetFocus(value); }
          }
          public Builder SetFocus(double value) {
            PrepareBuilder();
            result.hasFocus = true;
            result.focus_ = value;
            return this;
          }
          public Builder ClearFocus() {
            PrepareBuilder();
            result.hasFocus = false;
            result.focus_ = 0D;
            return this;
          }

          public bool HasAutoIris {
            get { return result.hasAutoIris; }
          }
          public bool AutoIris {
            get { return result.AutoIris; }
            set { SetAutoIris(value); }
          }
          public Builder SetAutoIris(bool value) {
            PrepareBuilder();
            result.hasAutoIris = true;
            result.autoIris_ = value;
            return this;
          }
          public Builder ClearAutoIris() {
            PrepareBuilder();
            result.hasAutoIris = false;
            result.autoIris_ = false;
            return this;
          }

          public bool HasIris {
            get { return result.hasIris; }
          }
          public double Iris {
            get { return result.Iris; }
            set { SetIris(value); }
          }
          public Builder SetIris(double value) {
            PrepareBuilder();
            result.hasIris = true;
            result.iris_ = value;
            return this;
          }
          public Builder ClearIris() {
            PrepareBuilder();
            result.hasIris = false;
            result.iris_ = 0D;
            return this;
          }

          public bool HasShutter {
            get { return result.hasShutter; }
          }
          public double Shutter {
            get { return result.Shutter; }
            set { SetShutter(value); }
          }
          public Builder SetShutter(double value) {
            PrepareBuilder();
            result.hasShutter = true;
            result.shutter_ = value;
            return this;
          }
          public Builder ClearShutter() {
            PrepareBuilder();
            result.hasShutter = false;
            result.shutter_ = 0D;
            return this;
          }

          public bool HasIsoGain {
            get { return result.hasIsoGain; }
          }
          public double IsoGain {
            get { return result.IsoGain; }
            set { SetIsoGain(value); }
          }
          public Builder SetIsoGain(double value) {
            PrepareBuilder();
            result.hasIsoGain = true;
            result.isoGain_ = value;
            return this;
          }
          public Builder ClearIsoGain() {
            PrepareBuilder();
            result.hasIsoGain = false;
            result.isoGain_ = 0D;
            return this;
          }

          public bool HasWb {
            get { return result.hasWb; }
          }
          public global::FrameWork.Data.PTZ.config.Types.white_balance_enum Wb {
            get { return result.Wb; }
            set { SetWb(value); }
          }
          public Builder SetWb(global::FrameWork.Data.PTZ.config.Types.white_balance_enum value) {
            PrepareBuilder();
            result.hasWb = true;
            result.wb_ = value;
            return this;
          }
          public Builder ClearWb() {
            PrepareBuilder();
            result.hasWb = false;
            result.wb_ = global::FrameWork.Data.PTZ.config.Types.white_balance_enum.auto;
            return this;
          }

        }
        static camera() {
          object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
        }
      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
