#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Network.Output {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class NetworkOutputConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static NetworkOutputConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "outputs" };
    private static readonly uint[] _configurationFieldTags = new uint[] { 10 };
    public static configuration DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override configuration ThisMessage {
      get { return this; }
    }
    
    public const int OutputsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Network.Output.configuration.Types.output_type> outputs_ = new pbc::PopsicleList<global::FrameWork.Data.Network.Output.configuration.Types.output_type>();
    public scg::IList<global::FrameWork.Data.Network.Output.configuration.Types.output_type> OutputsList {
      get { return outputs_; }
    }
    public int OutputsCount {
      get { return outputs_.Count; }
    }
    public global::FrameWork.Data.Network.Output.configuration.Types.output_type GetOutputs(int index) {
      return outputs_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (outputs_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], outputs_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Network.Output.configuration.Types.output_type element in OutputsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Network.Output.configuration.Types.output_type i in outputs_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if(outputs_.Count != other.outputs_.Count) return false;
      for (int ix=0; ix < outputs_.Count; ix++)
        if(!outputs_[ix].Equals(other.outputs_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("outputs", outputs_, writer);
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
      outputs_.MakeReadOnly();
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
        get { return global::FrameWork.Data.Network.Output.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.Network.Output.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.outputs_.Count != 0) {
          result.outputs_.Add(other.outputs_);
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
              input.ReadMessageArray(tag, field_name, result.outputs_, global::FrameWork.Data.Network.Output.configuration.Types.output_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.Output.configuration.Types.output_type> OutputsList {
        get { return PrepareBuilder().outputs_; }
      }
      public int OutputsCount {
        get { return result.OutputsCount; }
      }
      public global::FrameWork.Data.Network.Output.configuration.Types.output_type GetOutputs(int index) {
        return result.GetOutputs(index);
      }
      public Builder SetOutputs(int index, global::FrameWork.Data.Network.Output.configuration.Types.output_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.outputs_[index] = value;
        return this;
      }
      public Builder SetOutputs(int index, global::FrameWork.Data.Network.Output.configuration.Types.output_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.outputs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddOutputs(global::FrameWork.Data.Network.Output.configuration.Types.output_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.outputs_.Add(value);
        return this;
      }
      public Builder AddOutputs(global::FrameWork.Data.Network.Output.configuration.Types.output_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.outputs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeOutputs(scg::IEnumerable<global::FrameWork.Data.Network.Output.configuration.Types.output_type> values) {
        PrepareBuilder();
        result.outputs_.Add(values);
        return this;
      }
      public Builder ClearOutputs() {
        PrepareBuilder();
        result.outputs_.Clear();
        return this;
      }
    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.Network.Output.NetworkOutputConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class output_type : pb::GeneratedMessageLite<output_type, output_type.Builder> {
        private output_type() { }
        private static readonly output_type defaultInstance = new output_type().MakeReadOnly();
        private static readonly string[] _outputTypeFieldNames = new string[] { "enabled", "fc3_destination", "id", "label", "local_tally", "name", "port", "quality", "remote_tally" };
        private static readonly uint[] _outputTypeFieldTags = new uint[] { 8, 74, 18, 26, 66, 34, 40, 48, 58 };
        public static output_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override output_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override output_type ThisMessage {
          get { return this; }
        }
        
        public const int EnabledFieldNumber = 1;
        private bool hasEnabled;
        private bool enabled_ = false;
        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }
        
        public const int IdFieldNumber = 2;
        private bool hasId;
        private string id_ = "";
        public bool HasId {
          get { return hasId; }
        }
        public string Id {
          get { return id_; }
        }
        
        public const int LabelFieldNumber = 3;
        private bool hasLabel;
        private string label_ = "";
        public bool HasLabel {
          get { return hasLabel; }
        }
        public string Label {
          get { return label_; }
        }
        
        public const int NameFieldNumber = 4;
        private bool hasName;
        private string name_ = "";
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }
        
        public const int PortFieldNumber = 5;
        private bool hasPort;
        private int port_ = 0;
        public bool HasPort {
          get { return hasPort; }
        }
        public int Port {
          get { return port_; }
        }
        
        public const int QualityFieldNumber = 6;
        private bool hasQuality;
        private global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality quality_ = global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality.quality_high;
        public bool HasQuality {
          get { return hasQuality; }
        }
        public global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality Quality {
          get { return quality_; }
        }
        
        public const int RemoteTallyFieldNumber = 7;
        private bool hasRemoteTally;
        private global::FrameWork.Data.Network.Output.configuration.Types.tally_type remoteTally_;
        public bool HasRemoteTally {
          get { return hasRemoteTally; }
        }
        public global::FrameWork.Data.Network.Output.configuration.Types.tally_type RemoteTally {
          get { return remoteTally_ ?? global::FrameWork.Data.Network.Output.configuration.Types.tally_type.DefaultInstance; }
        }
        
        public const int LocalTallyFieldNumber = 8;
        private bool hasLocalTally;
        private global::FrameWork.Data.Network.Output.configuration.Types.tally_type localTally_;
        public bool HasLocalTally {
          get { return hasLocalTally; }
        }
        public global::FrameWork.Data.Network.Output.configuration.Types.tally_type LocalTally {
          get { return localTally_ ?? global::FrameWork.Data.Network.Output.configuration.Types.tally_type.DefaultInstance; }
        }
        
        public const int Fc3DestinationFieldNumber = 9;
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
          string[] field_names = _outputTypeFieldNames;
          if (hasEnabled) {
            output.WriteBool(1, field_names[0], Enabled);
          }
          if (hasId) {
            output.WriteString(2, field_names[2], Id);
          }
          if (hasLabel) {
            output.WriteString(3, field_names[3], Label);
          }
          if (hasName) {
            output.WriteString(4, field_names[5], Name);
          }
          if (hasPort) {
            output.WriteInt32(5, field_names[6], Port);
          }
          if (hasQuality) {
            output.WriteEnum(6, field_names[7], (int) Quality, Quality);
          }
          if (hasRemoteTally) {
            output.WriteMessage(7, field_names[8], RemoteTally);
          }
          if (hasLocalTally) {
            output.WriteMessage(8, field_names[4], LocalTally);
          }
          if (hasFc3Destination) {
            output.WriteString(9, field_names[1], Fc3Destination);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(1, Enabled);
            }
            if (hasId) {
              size += pb::CodedOutputStream.ComputeStringSize(2, Id);
            }
            if (hasLabel) {
              size += pb::CodedOutputStream.ComputeStringSize(3, Label);
            }
            if (hasName) {
              size += pb::CodedOutputStream.ComputeStringSize(4, Name);
            }
            if (hasPort) {
              size += pb::CodedOutputStream.ComputeInt32Size(5, Port);
            }
            if (hasQuality) {
              size += pb::CodedOutputStream.ComputeEnumSize(6, (int) Quality);
            }
            if (hasRemoteTally) {
              size += pb::CodedOutputStream.ComputeMessageSize(7, RemoteTally);
            }
            if (hasLocalTally) {
              size += pb::CodedOutputStream.ComputeMessageSize(8, LocalTally);
            }
            if (hasFc3Destination) {
              size += pb::CodedOutputStream.ComputeStringSize(9, Fc3Destination);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          if (hasId) hash ^= id_.GetHashCode();
          if (hasLabel) hash ^= label_.GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          if (hasPort) hash ^= port_.GetHashCode();
          if (hasQuality) hash ^= quality_.GetHashCode();
          if (hasRemoteTally) hash ^= remoteTally_.GetHashCode();
          if (hasLocalTally) hash ^= localTally_.GetHashCode();
          if (hasFc3Destination) hash ^= fc3Destination_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          output_type other = obj as output_type;
          if (other == null) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          if (hasId != other.hasId || (hasId && !id_.Equals(other.id_))) return false;
          if (hasLabel != other.hasLabel || (hasLabel && !label_.Equals(other.label_))) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          if (hasPort != other.hasPort || (hasPort && !port_.Equals(other.port_))) return false;
          if (hasQuality != other.hasQuality || (hasQuality && !quality_.Equals(other.quality_))) return false;
          if (hasRemoteTally != other.hasRemoteTally || (hasRemoteTally && !remoteTally_.Equals(other.remoteTally_))) return false;
          if (hasLocalTally != other.hasLocalTally || (hasLocalTally && !localTally_.Equals(other.localTally_))) return false;
          if (hasFc3Destination != other.hasFc3Destination || (hasFc3Destination && !fc3Destination_.Equals(other.fc3Destination_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("enabled", hasEnabled, enabled_, writer);
          PrintField("id", hasId, id_, writer);
          PrintField("label", hasLabel, label_, writer);
          PrintField("name", hasName, name_, writer);
          PrintField("port", hasPort, port_, writer);
          PrintField("quality", hasQuality, quality_, writer);
          PrintField("remote_tally", hasRemoteTally, remoteTally_, writer);
          PrintField("local_tally", hasLocalTally, localTally_, writer);
          PrintField("fc3_destination", hasFc3Destination, fc3Destination_, writer);
        }
        
        public static output_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static output_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static output_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static output_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static output_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static output_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static output_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static output_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static output_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static output_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private output_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(output_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<output_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(output_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private output_type result;
          
          private output_type PrepareBuilder() {
            if (resultIsReadOnly) {
              output_type original = result;
              result = new output_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override output_type MessageBeingBuilt {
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
          
          public override output_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.Output.configuration.Types.output_type.DefaultInstance; }
          }
          
          public override output_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is output_type) {
              return MergeFrom((output_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(output_type other) {
            if (other == global::FrameWork.Data.Network.Output.configuration.Types.output_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasEnabled) {
              Enabled = other.Enabled;
            }
            if (other.HasId) {
              Id = other.Id;
            }
            if (other.HasLabel) {
              Label = other.Label;
            }
            if (other.HasName) {
              Name = other.Name;
            }
            if (other.HasPort) {
              Port = other.Port;
            }
            if (other.HasQuality) {
              Quality = other.Quality;
            }
            if (other.HasRemoteTally) {
              MergeRemoteTally(other.RemoteTally);
            }
            if (other.HasLocalTally) {
              MergeLocalTally(other.LocalTally);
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
                int field_ordinal = global::System.Array.BinarySearch(_outputTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _outputTypeFieldTags[field_ordinal];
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
                  result.hasEnabled = input.ReadBool(ref result.enabled_);
                  break;
                }
                case 18: {
                  result.hasId = input.ReadString(ref result.id_);
                  break;
                }
                case 26: {
                  result.hasLabel = input.ReadString(ref result.label_);
                  break;
                }
                case 34: {
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
                case 40: {
                  result.hasPort = input.ReadInt32(ref result.port_);
                  break;
                }
                case 48: {
                  object unknown;
                  if(input.ReadEnum(ref result.quality_, out unknown)) {
                    result.hasQuality = true;
                  }
                  break;
                }
                case 58: {
                  global::FrameWork.Data.Network.Output.configuration.Types.tally_type.Builder subBuilder = global::FrameWork.Data.Network.Output.configuration.Types.tally_type.CreateBuilder();
                  if (result.hasRemoteTally) {
                    subBuilder.MergeFrom(RemoteTally);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  RemoteTally = subBuilder.BuildPartial();
                  break;
                }
                case 66: {
                  global::FrameWork.Data.Network.Output.configuration.Types.tally_type.Builder subBuilder = global::FrameWork.Data.Network.Output.configuration.Types.tally_type.CreateBuilder();
                  if (result.hasLocalTally) {
                    subBuilder.MergeFrom(LocalTally);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  LocalTally = subBuilder.BuildPartial();
                  break;
                }
                case 74: {
                  result.hasFc3Destination = input.ReadString(ref result.fc3Destination_);
                  break;
                }
              }
            }
            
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
          
          public bool HasLabel {
            get { return result.hasLabel; }
          }
          public string Label {
            get { return result.Label; }
            set { SetLabel(value); }
          }
          public Builder SetLabel(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasLabel = true;
            result.label_ = value;
            return this;
          }
          public Builder ClearLabel() {
            PrepareBuilder();
            result.hasLabel = false;
            result.label_ = "";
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
          
          public bool HasQuality {
            get { return result.hasQuality; }
          }
          public global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality Quality {
            get { return result.Quality; }
            set { SetQuality(value); }
          }
          public Builder SetQuality(global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality value) {
            PrepareBuilder();
            result.hasQuality = true;
            result.quality_ = value;
            return this;
          }
          public Builder ClearQuality() {
            PrepareBuilder();
            result.hasQuality = false;
            result.quality_ = global::FrameWork.Data.Switcher.input_priority.Types.input_type.Types.e_quality.quality_high;
            return this;
          }
          
          public bool HasRemoteTally {
            get { return result.hasRemoteTally; }
          }
          public global::FrameWork.Data.Network.Output.configuration.Types.tally_type RemoteTally {
            get { return result.RemoteTally; }
            set { SetRemoteTally(value); }
          }
          public Builder SetRemoteTally(global::FrameWork.Data.Network.Output.configuration.Types.tally_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasRemoteTally = true;
            result.remoteTally_ = value;
            return this;
          }
          public Builder SetRemoteTally(global::FrameWork.Data.Network.Output.configuration.Types.tally_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasRemoteTally = true;
            result.remoteTally_ = builderForValue.Build();
            return this;
          }
          public Builder MergeRemoteTally(global::FrameWork.Data.Network.Output.configuration.Types.tally_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasRemoteTally &&
                result.remoteTally_ != global::FrameWork.Data.Network.Output.configuration.Types.tally_type.DefaultInstance) {
                result.remoteTally_ = global::FrameWork.Data.Network.Output.configuration.Types.tally_type.CreateBuilder(result.remoteTally_).MergeFrom(value).BuildPartial();
            } else {
              result.remoteTally_ = value;
            }
            result.hasRemoteTally = true;
            return this;
          }
          public Builder ClearRemoteTally() {
            PrepareBuilder();
            result.hasRemoteTally = false;
            result.remoteTally_ = null;
            return this;
          }
          
          public bool HasLocalTally {
            get { return result.hasLocalTally; }
          }
          public global::FrameWork.Data.Network.Output.configuration.Types.tally_type LocalTally {
            get { return result.LocalTally; }
            set { SetLocalTally(value); }
          }
          public Builder SetLocalTally(global::FrameWork.Data.Network.Output.configuration.Types.tally_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasLocalTally = true;
            result.localTally_ = value;
            return this;
          }
          public Builder SetLocalTally(global::FrameWork.Data.Network.Output.configuration.Types.tally_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasLocalTally = true;
            result.localTally_ = builderForValue.Build();
            return this;
          }
          public Builder MergeLocalTally(global::FrameWork.Data.Network.Output.configuration.Types.tally_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasLocalTally &&
                result.localTally_ != global::FrameWork.Data.Network.Output.configuration.Types.tally_type.DefaultInstance) {
                result.localTally_ = global::FrameWork.Data.Network.Output.configuration.Types.tally_type.CreateBuilder(result.localTally_).MergeFrom(value).BuildPartial();
            } else {
              result.localTally_ = value;
            }
            result.hasLocalTally = true;
            return this;
          }
          public Builder ClearLocalTally() {
            PrepareBuilder();
            result.hasLocalTally = false;
            result.localTally_ = null;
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
        static output_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.Output.NetworkOutputConfiguration.Descriptor, null);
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
            get { return global::FrameWork.Data.Network.Output.configuration.Types.tally_type.DefaultInstance; }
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
            if (other == global::FrameWork.Data.Network.Output.configuration.Types.tally_type.DefaultInstance) return this;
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
          object.ReferenceEquals(global::FrameWork.Data.Network.Output.NetworkOutputConfiguration.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
