#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Network {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class NetworkInputsUi {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static NetworkInputsUi() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class inputs_ui : pb::GeneratedMessageLite<inputs_ui, inputs_ui.Builder> {
    private inputs_ui() { }
    private static readonly inputs_ui defaultInstance = new inputs_ui().MakeReadOnly();
    private static readonly string[] _inputsUiFieldNames = new string[] { "mixer_destinations", "mixer_mapping", "ndi_send_command", "record_command", "switcher_destinations", "switcher_mapping" };
    private static readonly uint[] _inputsUiFieldTags = new uint[] { 50, 18, 34, 26, 42, 10 };
    public static inputs_ui DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override inputs_ui DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override inputs_ui ThisMessage {
      get { return this; }
    }
    
    public const int SwitcherMappingFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.source_type> switcherMapping_ = new pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.source_type>();
    public scg::IList<global::FrameWork.Data.Network.inputs_ui.Types.source_type> SwitcherMappingList {
      get { return switcherMapping_; }
    }
    public int SwitcherMappingCount {
      get { return switcherMapping_.Count; }
    }
    public global::FrameWork.Data.Network.inputs_ui.Types.source_type GetSwitcherMapping(int index) {
      return switcherMapping_[index];
    }
    
    public const int MixerMappingFieldNumber = 2;
    private pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.source_type> mixerMapping_ = new pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.source_type>();
    public scg::IList<global::FrameWork.Data.Network.inputs_ui.Types.source_type> MixerMappingList {
      get { return mixerMapping_; }
    }
    public int MixerMappingCount {
      get { return mixerMapping_.Count; }
    }
    public global::FrameWork.Data.Network.inputs_ui.Types.source_type GetMixerMapping(int index) {
      return mixerMapping_[index];
    }
    
    public const int RecordCommandFieldNumber = 3;
    private pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.record_command_type> recordCommand_ = new pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.record_command_type>();
    public scg::IList<global::FrameWork.Data.Network.inputs_ui.Types.record_command_type> RecordCommandList {
      get { return recordCommand_; }
    }
    public int RecordCommandCount {
      get { return recordCommand_.Count; }
    }
    public global::FrameWork.Data.Network.inputs_ui.Types.record_command_type GetRecordCommand(int index) {
      return recordCommand_[index];
    }
    
    public const int NdiSendCommandFieldNumber = 4;
    private pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type> ndiSendCommand_ = new pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type>();
    public scg::IList<global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type> NdiSendCommandList {
      get { return ndiSendCommand_; }
    }
    public int NdiSendCommandCount {
      get { return ndiSendCommand_.Count; }
    }
    public global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type GetNdiSendCommand(int index) {
      return ndiSendCommand_[index];
    }
    
    public const int SwitcherDestinationsFieldNumber = 5;
    private pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> switcherDestinations_ = new pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type>();
    public scg::IList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> SwitcherDestinationsList {
      get { return switcherDestinations_; }
    }
    public int SwitcherDestinationsCount {
      get { return switcherDestinations_.Count; }
    }
    public global::FrameWork.Data.Network.inputs_ui.Types.destination_type GetSwitcherDestinations(int index) {
      return switcherDestinations_[index];
    }
    
    public const int MixerDestinationsFieldNumber = 6;
    private pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> mixerDestinations_ = new pbc::PopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type>();
    public scg::IList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> MixerDestinationsList {
      get { return mixerDestinations_; }
    }
    public int MixerDestinationsCount {
      get { return mixerDestinations_.Count; }
    }
    public global::FrameWork.Data.Network.inputs_ui.Types.destination_type GetMixerDestinations(int index) {
      return mixerDestinations_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _inputsUiFieldNames;
      if (switcherMapping_.Count > 0) {
        output.WriteMessageArray(1, field_names[5], switcherMapping_);
      }
      if (mixerMapping_.Count > 0) {
        output.WriteMessageArray(2, field_names[1], mixerMapping_);
      }
      if (recordCommand_.Count > 0) {
        output.WriteMessageArray(3, field_names[3], recordCommand_);
      }
      if (ndiSendCommand_.Count > 0) {
        output.WriteMessageArray(4, field_names[2], ndiSendCommand_);
      }
      if (switcherDestinations_.Count > 0) {
        output.WriteMessageArray(5, field_names[4], switcherDestinations_);
      }
      if (mixerDestinations_.Count > 0) {
        output.WriteMessageArray(6, field_names[0], mixerDestinations_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Network.inputs_ui.Types.source_type element in SwitcherMappingList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        foreach (global::FrameWork.Data.Network.inputs_ui.Types.source_type element in MixerMappingList) {
          size += pb::CodedOutputStream.ComputeMessageSize(2, element);
        }
        foreach (global::FrameWork.Data.Network.inputs_ui.Types.record_command_type element in RecordCommandList) {
          size += pb::CodedOutputStream.ComputeMessageSize(3, element);
        }
        foreach (global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type element in NdiSendCommandList) {
          size += pb::CodedOutputStream.ComputeMessageSize(4, element);
        }
        foreach (global::FrameWork.Data.Network.inputs_ui.Types.destination_type element in SwitcherDestinationsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(5, element);
        }
        foreach (global::FrameWork.Data.Network.inputs_ui.Types.destination_type element in MixerDestinationsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(6, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Network.inputs_ui.Types.source_type i in switcherMapping_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Network.inputs_ui.Types.source_type i in mixerMapping_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Network.inputs_ui.Types.record_command_type i in recordCommand_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type i in ndiSendCommand_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Network.inputs_ui.Types.destination_type i in switcherDestinations_)
        hash ^= i.GetHashCode();
      foreach(global::FrameWork.Data.Network.inputs_ui.Types.destination_type i in mixerDestinations_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      inputs_ui other = obj as inputs_ui;
      if (other == null) return false;
      if(switcherMapping_.Count != other.switcherMapping_.Count) return false;
      for (int ix=0; ix < switcherMapping_.Count; ix++)
        if(!switcherMapping_[ix].Equals(other.switcherMapping_[ix])) return false;
      if(mixerMapping_.Count != other.mixerMapping_.Count) return false;
      for (int ix=0; ix < mixerMapping_.Count; ix++)
        if(!mixerMapping_[ix].Equals(other.mixerMapping_[ix])) return false;
      if(recordCommand_.Count != other.recordCommand_.Count) return false;
      for (int ix=0; ix < recordCommand_.Count; ix++)
        if(!recordCommand_[ix].Equals(other.recordCommand_[ix])) return false;
      if(ndiSendCommand_.Count != other.ndiSendCommand_.Count) return false;
      for (int ix=0; ix < ndiSendCommand_.Count; ix++)
        if(!ndiSendCommand_[ix].Equals(other.ndiSendCommand_[ix])) return false;
      if(switcherDestinations_.Count != other.switcherDestinations_.Count) return false;
      for (int ix=0; ix < switcherDestinations_.Count; ix++)
        if(!switcherDestinations_[ix].Equals(other.switcherDestinations_[ix])) return false;
      if(mixerDestinations_.Count != other.mixerDestinations_.Count) return false;
      for (int ix=0; ix < mixerDestinations_.Count; ix++)
        if(!mixerDestinations_[ix].Equals(other.mixerDestinations_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("switcher_mapping", switcherMapping_, writer);
      PrintField("mixer_mapping", mixerMapping_, writer);
      PrintField("record_command", recordCommand_, writer);
      PrintField("ndi_send_command", ndiSendCommand_, writer);
      PrintField("switcher_destinations", switcherDestinations_, writer);
      PrintField("mixer_destinations", mixerDestinations_, writer);
    }
    
    public static inputs_ui ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static inputs_ui ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static inputs_ui ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static inputs_ui ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static inputs_ui ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static inputs_ui ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static inputs_ui ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static inputs_ui ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static inputs_ui ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static inputs_ui ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private inputs_ui MakeReadOnly() {
      switcherMapping_.MakeReadOnly();
      mixerMapping_.MakeReadOnly();
      recordCommand_.MakeReadOnly();
      ndiSendCommand_.MakeReadOnly();
      switcherDestinations_.MakeReadOnly();
      mixerDestinations_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(inputs_ui prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<inputs_ui, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(inputs_ui cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      private bool resultIsReadOnly;
      private inputs_ui result;
      
      private inputs_ui PrepareBuilder() {
        if (resultIsReadOnly) {
          inputs_ui original = result;
          result = new inputs_ui();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override inputs_ui MessageBeingBuilt {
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
      
      public override inputs_ui DefaultInstanceForType {
        get { return global::FrameWork.Data.Network.inputs_ui.DefaultInstance; }
      }
      
      public override inputs_ui BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is inputs_ui) {
          return MergeFrom((inputs_ui) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(inputs_ui other) {
        if (other == global::FrameWork.Data.Network.inputs_ui.DefaultInstance) return this;
        PrepareBuilder();
        if (other.switcherMapping_.Count != 0) {
          result.switcherMapping_.Add(other.switcherMapping_);
        }
        if (other.mixerMapping_.Count != 0) {
          result.mixerMapping_.Add(other.mixerMapping_);
        }
        if (other.recordCommand_.Count != 0) {
          result.recordCommand_.Add(other.recordCommand_);
        }
        if (other.ndiSendCommand_.Count != 0) {
          result.ndiSendCommand_.Add(other.ndiSendCommand_);
        }
        if (other.switcherDestinations_.Count != 0) {
          result.switcherDestinations_.Add(other.switcherDestinations_);
        }
        if (other.mixerDestinations_.Count != 0) {
          result.mixerDestinations_.Add(other.mixerDestinations_);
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
            int field_ordinal = global::System.Array.BinarySearch(_inputsUiFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _inputsUiFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.switcherMapping_, global::FrameWork.Data.Network.inputs_ui.Types.source_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 18: {
              input.ReadMessageArray(tag, field_name, result.mixerMapping_, global::FrameWork.Data.Network.inputs_ui.Types.source_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 26: {
              input.ReadMessageArray(tag, field_name, result.recordCommand_, global::FrameWork.Data.Network.inputs_ui.Types.record_command_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 34: {
              input.ReadMessageArray(tag, field_name, result.ndiSendCommand_, global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 42: {
              input.ReadMessageArray(tag, field_name, result.switcherDestinations_, global::FrameWork.Data.Network.inputs_ui.Types.destination_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 50: {
              input.ReadMessageArray(tag, field_name, result.mixerDestinations_, global::FrameWork.Data.Network.inputs_ui.Types.destination_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.source_type> SwitcherMappingList {
        get { return PrepareBuilder().switcherMapping_; }
      }
      public int SwitcherMappingCount {
        get { return result.SwitcherMappingCount; }
      }
      public global::FrameWork.Data.Network.inputs_ui.Types.source_type GetSwitcherMapping(int index) {
        return result.GetSwitcherMapping(index);
      }
      public Builder SetSwitcherMapping(int index, global::FrameWork.Data.Network.inputs_ui.Types.source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.switcherMapping_[index] = value;
        return this;
      }
      public Builder SetSwitcherMapping(int index, global::FrameWork.Data.Network.inputs_ui.Types.source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.switcherMapping_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddSwitcherMapping(global::FrameWork.Data.Network.inputs_ui.Types.source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.switcherMapping_.Add(value);
        return this;
      }
      public Builder AddSwitcherMapping(global::FrameWork.Data.Network.inputs_ui.Types.source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.switcherMapping_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeSwitcherMapping(scg::IEnumerable<global::FrameWork.Data.Network.inputs_ui.Types.source_type> values) {
        PrepareBuilder();
        result.switcherMapping_.Add(values);
        return this;
      }
      public Builder ClearSwitcherMapping() {
        PrepareBuilder();
        result.switcherMapping_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.source_type> MixerMappingList {
        get { return PrepareBuilder().mixerMapping_; }
      }
      public int MixerMappingCount {
        get { return result.MixerMappingCount; }
      }
      public global::FrameWork.Data.Network.inputs_ui.Types.source_type GetMixerMapping(int index) {
        return result.GetMixerMapping(index);
      }
      public Builder SetMixerMapping(int index, global::FrameWork.Data.Network.inputs_ui.Types.source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.mixerMapping_[index] = value;
        return this;
      }
      public Builder SetMixerMapping(int index, global::FrameWork.Data.Network.inputs_ui.Types.source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.mixerMapping_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddMixerMapping(global::FrameWork.Data.Network.inputs_ui.Types.source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.mixerMapping_.Add(value);
        return this;
      }
      public Builder AddMixerMapping(global::FrameWork.Data.Network.inputs_ui.Types.source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.mixerMapping_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeMixerMapping(scg::IEnumerable<global::FrameWork.Data.Network.inputs_ui.Types.source_type> values) {
        PrepareBuilder();
        result.mixerMapping_.Add(values);
        return this;
      }
      public Builder ClearMixerMapping() {
        PrepareBuilder();
        result.mixerMapping_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.record_command_type> RecordCommandList {
        get { return PrepareBuilder().recordCommand_; }
      }
      public int RecordCommandCount {
        get { return result.RecordCommandCount; }
      }
      public global::FrameWork.Data.Network.inputs_ui.Types.record_command_type GetRecordCommand(int index) {
        return result.GetRecordCommand(index);
      }
      public Builder SetRecordCommand(int index, global::FrameWork.Data.Network.inputs_ui.Types.record_command_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.recordCommand_[index] = value;
        return this;
      }
      public Builder SetRecordCommand(int index, global::FrameWork.Data.Network.inputs_ui.Types.record_command_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.recordCommand_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddRecordCommand(global::FrameWork.Data.Network.inputs_ui.Types.record_command_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.recordCommand_.Add(value);
        return this;
      }
      public Builder AddRecordCommand(global::FrameWork.Data.Network.inputs_ui.Types.record_command_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.recordCommand_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeRecordCommand(scg::IEnumerable<global::FrameWork.Data.Network.inputs_ui.Types.record_command_type> values) {
        PrepareBuilder();
        result.recordCommand_.Add(values);
        return this;
      }
      public Builder ClearRecordCommand() {
        PrepareBuilder();
        result.recordCommand_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type> NdiSendCommandList {
        get { return PrepareBuilder().ndiSendCommand_; }
      }
      public int NdiSendCommandCount {
        get { return result.NdiSendCommandCount; }
      }
      public global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type GetNdiSendCommand(int index) {
        return result.GetNdiSendCommand(index);
      }
      public Builder SetNdiSendCommand(int index, global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.ndiSendCommand_[index] = value;
        return this;
      }
      public Builder SetNdiSendCommand(int index, global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.ndiSendCommand_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddNdiSendCommand(global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.ndiSendCommand_.Add(value);
        return this;
      }
      public Builder AddNdiSendCommand(global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.ndiSendCommand_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeNdiSendCommand(scg::IEnumerable<global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type> values) {
        PrepareBuilder();
        result.ndiSendCommand_.Add(values);
        return this;
      }
      public Builder ClearNdiSendCommand() {
        PrepareBuilder();
        result.ndiSendCommand_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> SwitcherDestinationsList {
        get { return PrepareBuilder().switcherDestinations_; }
      }
      public int SwitcherDestinationsCount {
        get { return result.SwitcherDestinationsCount; }
      }
      public global::FrameWork.Data.Network.inputs_ui.Types.destination_type GetSwitcherDestinations(int index) {
        return result.GetSwitcherDestinations(index);
      }
      public Builder SetSwitcherDestinations(int index, global::FrameWork.Data.Network.inputs_ui.Types.destination_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.switcherDestinations_[index] = value;
        return this;
      }
      public Builder SetSwitcherDestinations(int index, global::FrameWork.Data.Network.inputs_ui.Types.destination_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.switcherDestinations_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddSwitcherDestinations(global::FrameWork.Data.Network.inputs_ui.Types.destination_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.switcherDestinations_.Add(value);
        return this;
      }
      public Builder AddSwitcherDestinations(global::FrameWork.Data.Network.inputs_ui.Types.destination_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.switcherDestinations_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeSwitcherDestinations(scg::IEnumerable<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> values) {
        PrepareBuilder();
        result.switcherDestinations_.Add(values);
        return this;
      }
      public Builder ClearSwitcherDestinations() {
        PrepareBuilder();
        result.switcherDestinations_.Clear();
        return this;
      }
      
      public pbc::IPopsicleList<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> MixerDestinationsList {
        get { return PrepareBuilder().mixerDestinations_; }
      }
      public int MixerDestinationsCount {
        get { return result.MixerDestinationsCount; }
      }
      public global::FrameWork.Data.Network.inputs_ui.Types.destination_type GetMixerDestinations(int index) {
        return result.GetMixerDestinations(index);
      }
      public Builder SetMixerDestinations(int index, global::FrameWork.Data.Network.inputs_ui.Types.destination_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.mixerDestinations_[index] = value;
        return this;
      }
      public Builder SetMixerDestinations(int index, global::FrameWork.Data.Network.inputs_ui.Types.destination_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.mixerDestinations_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddMixerDestinations(global::FrameWork.Data.Network.inputs_ui.Types.destination_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.mixerDestinations_.Add(value);
        return this;
      }
      public Builder AddMixerDestinations(global::FrameWork.Data.Network.inputs_ui.Types.destination_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.mixerDestinations_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeMixerDestinations(scg::IEnumerable<global::FrameWork.Data.Network.inputs_ui.Types.destination_type> values) {
        PrepareBuilder();
        result.mixerDestinations_.Add(values);
        return this;
      }
      public Builder ClearMixerDestinations() {
        PrepareBuilder();
        result.mixerDestinations_.Clear();
        return this;
      }
    }
    static inputs_ui() {
      object.ReferenceEquals(global::FrameWork.Data.Network.NetworkInputsUi.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class source_type : pb::GeneratedMessageLite<source_type, source_type.Builder> {
        private source_type() { }
        private static readonly source_type defaultInstance = new source_type().MakeReadOnly();
        private static readonly string[] _sourceTypeFieldNames = new string[] { "hw_index", "input_id", "ip_address", "machine_name", "ndi_monitor_enabled", "ndi_monitor_mode", "online", "type" };
        private static readonly uint[] _sourceTypeFieldTags = new uint[] { 16, 50, 26, 34, 56, 64, 40, 8 };
        public static source_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override source_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override source_type ThisMessage {
          get { return this; }
        }
        
        public const int TypeFieldNumber = 1;
        private bool hasType;
        private global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type type_ = global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type.HW;
        public bool HasType {
          get { return hasType; }
        }
        public global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type Type {
          get { return type_; }
        }
        
        public const int HwIndexFieldNumber = 2;
        private bool hasHwIndex;
        private int hwIndex_ = 0;
        public bool HasHwIndex {
          get { return hasHwIndex; }
        }
        public int HwIndex {
          get { return hwIndex_; }
        }
        
        public const int IpAddressFieldNumber = 3;
        private bool hasIpAddress;
        private string ipAddress_ = "";
        public bool HasIpAddress {
          get { return hasIpAddress; }
        }
        public string IpAddress {
          get { return ipAddress_; }
        }
        
        public const int MachineNameFieldNumber = 4;
        private bool hasMachineName;
        private string machineName_ = "";
        public bool HasMachineName {
          get { return hasMachineName; }
        }
        public string MachineName {
          get { return machineName_; }
        }
        
        public const int OnlineFieldNumber = 5;
        private bool hasOnline;
        private bool online_ = false;
        public bool HasOnline {
          get { return hasOnline; }
        }
        public bool Online {
          get { return online_; }
        }
        
        public const int InputIdFieldNumber = 6;
        private bool hasInputId;
        private string inputId_ = "";
        public bool HasInputId {
          get { return hasInputId; }
        }
        public string InputId {
          get { return inputId_; }
        }
        
        public const int NdiMonitorEnabledFieldNumber = 7;
        private bool hasNdiMonitorEnabled;
        private bool ndiMonitorEnabled_ = false;
        public bool HasNdiMonitorEnabled {
          get { return hasNdiMonitorEnabled; }
        }
        public bool NdiMonitorEnabled {
          get { return ndiMonitorEnabled_; }
        }
        
        public const int NdiMonitorModeFieldNumber = 8;
        private bool hasNdiMonitorMode;
        private global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode ndiMonitorMode_ = global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode.green;
        public bool HasNdiMonitorMode {
          get { return hasNdiMonitorMode; }
        }
        public global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode NdiMonitorMode {
          get { return ndiMonitorMode_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _sourceTypeFieldNames;
          if (hasType) {
            output.WriteEnum(1, field_names[7], (int) Type, Type);
          }
          if (hasHwIndex) {
            output.WriteInt32(2, field_names[0], HwIndex);
          }
          if (hasIpAddress) {
            output.WriteString(3, field_names[2], IpAddress);
          }
          if (hasMachineName) {
            output.WriteString(4, field_names[3], MachineName);
          }
          if (hasOnline) {
            output.WriteBool(5, field_names[6], Online);
          }
          if (hasInputId) {
            output.WriteString(6, field_names[1], InputId);
          }
          if (hasNdiMonitorEnabled) {
            output.WriteBool(7, field_names[4], NdiMonitorEnabled);
          }
          if (hasNdiMonitorMode) {
            output.WriteEnum(8, field_names[5], (int) NdiMonitorMode, NdiMonitorMode);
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
            if (hasHwIndex) {
              size += pb::CodedOutputStream.ComputeInt32Size(2, HwIndex);
            }
            if (hasIpAddress) {
              size += pb::CodedOutputStream.ComputeStringSize(3, IpAddress);
            }
            if (hasMachineName) {
              size += pb::CodedOutputStream.ComputeStringSize(4, MachineName);
            }
            if (hasOnline) {
              size += pb::CodedOutputStream.ComputeBoolSize(5, Online);
            }
            if (hasInputId) {
              size += pb::CodedOutputStream.ComputeStringSize(6, InputId);
            }
            if (hasNdiMonitorEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(7, NdiMonitorEnabled);
            }
            if (hasNdiMonitorMode) {
              size += pb::CodedOutputStream.ComputeEnumSize(8, (int) NdiMonitorMode);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasType) hash ^= type_.GetHashCode();
          if (hasHwIndex) hash ^= hwIndex_.GetHashCode();
          if (hasIpAddress) hash ^= ipAddress_.GetHashCode();
          if (hasMachineName) hash ^= machineName_.GetHashCode();
          if (hasOnline) hash ^= online_.GetHashCode();
          if (hasInputId) hash ^= inputId_.GetHashCode();
          if (hasNdiMonitorEnabled) hash ^= ndiMonitorEnabled_.GetHashCode();
          if (hasNdiMonitorMode) hash ^= ndiMonitorMode_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          source_type other = obj as source_type;
          if (other == null) return false;
          if (hasType != other.hasType || (hasType && !type_.Equals(other.type_))) return false;
          if (hasHwIndex != other.hasHwIndex || (hasHwIndex && !hwIndex_.Equals(other.hwIndex_))) return false;
          if (hasIpAddress != other.hasIpAddress || (hasIpAddress && !ipAddress_.Equals(other.ipAddress_))) return false;
          if (hasMachineName != other.hasMachineName || (hasMachineName && !machineName_.Equals(other.machineName_))) return false;
          if (hasOnline != other.hasOnline || (hasOnline && !online_.Equals(other.online_))) return false;
          if (hasInputId != other.hasInputId || (hasInputId && !inputId_.Equals(other.inputId_))) return false;
          if (hasNdiMonitorEnabled != other.hasNdiMonitorEnabled || (hasNdiMonitorEnabled && !ndiMonitorEnabled_.Equals(other.ndiMonitorEnabled_))) return false;
          if (hasNdiMonitorMode != other.hasNdiMonitorMode || (hasNdiMonitorMode && !ndiMonitorMode_.Equals(other.ndiMonitorMode_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("type", hasType, type_, writer);
          PrintField("hw_index", hasHwIndex, hwIndex_, writer);
          PrintField("ip_address", hasIpAddress, ipAddress_, writer);
          PrintField("machine_name", hasMachineName, machineName_, writer);
          PrintField("online", hasOnline, online_, writer);
          PrintField("input_id", hasInputId, inputId_, writer);
          PrintField("ndi_monitor_enabled", hasNdiMonitorEnabled, ndiMonitorEnabled_, writer);
          PrintField("ndi_monitor_mode", hasNdiMonitorMode, ndiMonitorMode_, writer);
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
            get { return global::FrameWork.Data.Network.inputs_ui.Types.source_type.DefaultInstance; }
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
            if (other == global::FrameWork.Data.Network.inputs_ui.Types.source_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasType) {
              Type = other.Type;
            }
            if (other.HasHwIndex) {
              HwIndex = other.HwIndex;
            }
            if (other.HasIpAddress) {
              IpAddress = other.IpAddress;
            }
            if (other.HasMachineName) {
              MachineName = other.MachineName;
            }
            if (other.HasOnline) {
              Online = other.Online;
            }
            if (other.HasInputId) {
              InputId = other.InputId;
            }
            if (other.HasNdiMonitorEnabled) {
              NdiMonitorEnabled = other.NdiMonitorEnabled;
            }
            if (other.HasNdiMonitorMode) {
              NdiMonitorMode = other.NdiMonitorMode;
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
                  if(input.ReadEnum(ref result.type_, out unknown)) {
                    result.hasType = true;
                  }
                  break;
                }
                case 16: {
                  result.hasHwIndex = input.ReadInt32(ref result.hwIndex_);
                  break;
                }
                case 26: {
                  result.hasIpAddress = input.ReadString(ref result.ipAddress_);
                  break;
                }
                case 34: {
                  result.hasMachineName = input.ReadString(ref result.machineName_);
                  break;
                }
                case 40: {
                  result.hasOnline = input.ReadBool(ref result.online_);
                  break;
                }
                case 50: {
                  result.hasInputId = input.ReadString(ref result.inputId_);
                  break;
                }
                case 56: {
                  result.hasNdiMonitorEnabled = input.ReadBool(ref result.ndiMonitorEnabled_);
                  break;
                }
                case 64: {
                  object unknown;
                  if(input.ReadEnum(ref result.ndiMonitorMode_, out unknown)) {
                    result.hasNdiMonitorMode = true;
                  }
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasType {
            get { return result.hasType; }
          }
          public global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type Type {
            get { return result.Type; }
            set { SetType(value); }
          }
          public Builder SetType(global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type value) {
            PrepareBuilder();
            result.hasType = true;
            result.type_ = value;
            return this;
          }
          public Builder ClearType() {
            PrepareBuilder();
            result.hasType = false;
            result.type_ = global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type.HW;
            return this;
          }
          
          public bool HasHwIndex {
            get { return result.hasHwIndex; }
          }
          public int HwIndex {
            get { return result.HwIndex; }
            set { SetHwIndex(value); }
          }
          public Builder SetHwIndex(int value) {
            PrepareBuilder();
            result.hasHwIndex = true;
            result.hwIndex_ = value;
            return this;
          }
          public Builder ClearHwIndex() {
            PrepareBuilder();
            result.hasHwIndex = false;
            result.hwIndex_ = 0;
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
          
          public bool HasMachineName {
            get { return result.hasMachineName; }
          }
          public string MachineName {
            get { return result.MachineName; }
            set { SetMachineName(value); }
          }
          public Builder SetMachineName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasMachineName = true;
            result.machineName_ = value;
            return this;
          }
          public Builder ClearMachineName() {
            PrepareBuilder();
            result.hasMachineName = false;
            result.machineName_ = "";
            return this;
          }
          
          public bool HasOnline {
            get { return result.hasOnline; }
          }
          public bool Online {
            get { return result.Online; }
            set { SetOnline(value); }
          }
          public Builder SetOnline(bool value) {
            PrepareBuilder();
            result.hasOnline = true;
            result.online_ = value;
            return this;
          }
          public Builder ClearOnline() {
            PrepareBuilder();
            result.hasOnline = false;
            result.online_ = false;
            return this;
          }
          
          public bool HasInputId {
            get { return result.hasInputId; }
          }
          public string InputId {
            get { return result.InputId; }
            set { SetInputId(value); }
          }
          public Builder SetInputId(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasInputId = true;
            result.inputId_ = value;
            return this;
          }
          public Builder ClearInputId() {
            PrepareBuilder();
            result.hasInputId = false;
            result.inputId_ = "";
            return this;
          }
          
          public bool HasNdiMonitorEnabled {
            get { return result.hasNdiMonitorEnabled; }
          }
          public bool NdiMonitorEnabled {
            get { return result.NdiMonitorEnabled; }
            set { SetNdiMonitorEnabled(value); }
          }
          public Builder SetNdiMonitorEnabled(bool value) {
            PrepareBuilder();
            result.hasNdiMonitorEnabled = true;
            result.ndiMonitorEnabled_ = value;
            return this;
          }
          public Builder ClearNdiMonitorEnabled() {
            PrepareBuilder();
            result.hasNdiMonitorEnabled = false;
            result.ndiMonitorEnabled_ = false;
            return this;
          }
          
          public bool HasNdiMonitorMode {
            get { return result.hasNdiMonitorMode; }
          }
          public global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode NdiMonitorMode {
            get { return result.NdiMonitorMode; }
            set { SetNdiMonitorMode(value); }
          }
          public Builder SetNdiMonitorMode(global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode value) {
            PrepareBuilder();
            result.hasNdiMonitorMode = true;
            result.ndiMonitorMode_ = value;
            return this;
          }
          public Builder ClearNdiMonitorMode() {
            PrepareBuilder();
            result.hasNdiMonitorMode = false;
            result.ndiMonitorMode_ = global::FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode.green;
            return this;
          }
        }
        static source_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NetworkInputsUi.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          public enum e_type {
            HW = 0,
            URL = 1,
          }
          
          public enum e_mode {
            green = 0,
            preview = 1,
            control = 2,
          }
          
        }
        #endregion
        
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class record_command_type : pb::GeneratedMessageLite<record_command_type, record_command_type.Builder> {
        private record_command_type() { }
        private static readonly record_command_type defaultInstance = new record_command_type().MakeReadOnly();
        private static readonly string[] _recordCommandTypeFieldNames = new string[] { "audio_gain_param", "machine_name", "switcher_input", "toggle_param" };
        private static readonly uint[] _recordCommandTypeFieldTags = new uint[] { 37, 18, 8, 24 };
        public static record_command_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override record_command_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override record_command_type ThisMessage {
          get { return this; }
        }
        
        public const int SwitcherInputFieldNumber = 1;
        private bool hasSwitcherInput;
        private int switcherInput_ = 0;
        public bool HasSwitcherInput {
          get { return hasSwitcherInput; }
        }
        public int SwitcherInput {
          get { return switcherInput_; }
        }
        
        public const int MachineNameFieldNumber = 2;
        private bool hasMachineName;
        private string machineName_ = "";
        public bool HasMachineName {
          get { return hasMachineName; }
        }
        public string MachineName {
          get { return machineName_; }
        }
        
        public const int ToggleParamFieldNumber = 3;
        private bool hasToggleParam;
        private bool toggleParam_ = false;
        public bool HasToggleParam {
          get { return hasToggleParam; }
        }
        public bool ToggleParam {
          get { return toggleParam_; }
        }
        
        public const int AudioGainParamFieldNumber = 4;
        private bool hasAudioGainParam;
        private float audioGainParam_ = 0F;
        public bool HasAudioGainParam {
          get { return hasAudioGainParam; }
        }
        public float AudioGainParam {
          get { return audioGainParam_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _recordCommandTypeFieldNames;
          if (hasSwitcherInput) {
            output.WriteInt32(1, field_names[2], SwitcherInput);
          }
          if (hasMachineName) {
            output.WriteString(2, field_names[1], MachineName);
          }
          if (hasToggleParam) {
            output.WriteBool(3, field_names[3], ToggleParam);
          }
          if (hasAudioGainParam) {
            output.WriteFloat(4, field_names[0], AudioGainParam);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasSwitcherInput) {
              size += pb::CodedOutputStream.ComputeInt32Size(1, SwitcherInput);
            }
            if (hasMachineName) {
              size += pb::CodedOutputStream.ComputeStringSize(2, MachineName);
            }
            if (hasToggleParam) {
              size += pb::CodedOutputStream.ComputeBoolSize(3, ToggleParam);
            }
            if (hasAudioGainParam) {
              size += pb::CodedOutputStream.ComputeFloatSize(4, AudioGainParam);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasSwitcherInput) hash ^= switcherInput_.GetHashCode();
          if (hasMachineName) hash ^= machineName_.GetHashCode();
          if (hasToggleParam) hash ^= toggleParam_.GetHashCode();
          if (hasAudioGainParam) hash ^= audioGainParam_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          record_command_type other = obj as record_command_type;
          if (other == null) return false;
          if (hasSwitcherInput != other.hasSwitcherInput || (hasSwitcherInput && !switcherInput_.Equals(other.switcherInput_))) return false;
          if (hasMachineName != other.hasMachineName || (hasMachineName && !machineName_.Equals(other.machineName_))) return false;
          if (hasToggleParam != other.hasToggleParam || (hasToggleParam && !toggleParam_.Equals(other.toggleParam_))) return false;
          if (hasAudioGainParam != other.hasAudioGainParam || (hasAudioGainParam && !audioGainParam_.Equals(other.audioGainParam_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("switcher_input", hasSwitcherInput, switcherInput_, writer);
          PrintField("machine_name", hasMachineName, machineName_, writer);
          PrintField("toggle_param", hasToggleParam, toggleParam_, writer);
          PrintField("audio_gain_param", hasAudioGainParam, audioGainParam_, writer);
        }
        
        public static record_command_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static record_command_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static record_command_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static record_command_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static record_command_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static record_command_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static record_command_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static record_command_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static record_command_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static record_command_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private record_command_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(record_command_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<record_command_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(record_command_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private record_command_type result;
          
          private record_command_type PrepareBuilder() {
            if (resultIsReadOnly) {
              record_command_type original = result;
              result = new record_command_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override record_command_type MessageBeingBuilt {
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
          
          public override record_command_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.inputs_ui.Types.record_command_type.DefaultInstance; }
          }
          
          public override record_command_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is record_command_type) {
              return MergeFrom((record_command_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(record_command_type other) {
            if (other == global::FrameWork.Data.Network.inputs_ui.Types.record_command_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasSwitcherInput) {
              SwitcherInput = other.SwitcherInput;
            }
            if (other.HasMachineName) {
              MachineName = other.MachineName;
            }
            if (other.HasToggleParam) {
              ToggleParam = other.ToggleParam;
            }
            if (other.HasAudioGainParam) {
              AudioGainParam = other.AudioGainParam;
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
                int field_ordinal = global::System.Array.BinarySearch(_recordCommandTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _recordCommandTypeFieldTags[field_ordinal];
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
                  result.hasSwitcherInput = input.ReadInt32(ref result.switcherInput_);
                  break;
                }
                case 18: {
                  result.hasMachineName = input.ReadString(ref result.machineName_);
                  break;
                }
                case 24: {
                  result.hasToggleParam = input.ReadBool(ref result.toggleParam_);
                  break;
                }
                case 37: {
                  result.hasAudioGainParam = input.ReadFloat(ref result.audioGainParam_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasSwitcherInput {
            get { return result.hasSwitcherInput; }
          }
          public int SwitcherInput {
            get { return result.SwitcherInput; }
            set { SetSwitcherInput(value); }
          }
          public Builder SetSwitcherInput(int value) {
            PrepareBuilder();
            result.hasSwitcherInput = true;
            result.switcherInput_ = value;
            return this;
          }
          public Builder ClearSwitcherInput() {
            PrepareBuilder();
            result.hasSwitcherInput = false;
            result.switcherInput_ = 0;
            return this;
          }
          
          public bool HasMachineName {
            get { return result.hasMachineName; }
          }
          public string MachineName {
            get { return result.MachineName; }
            set { SetMachineName(value); }
          }
          public Builder SetMachineName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasMachineName = true;
            result.machineName_ = value;
            return this;
          }
          public Builder ClearMachineName() {
            PrepareBuilder();
            result.hasMachineName = false;
            result.machineName_ = "";
            return this;
          }
          
          public bool HasToggleParam {
            get { return result.hasToggleParam; }
          }
          public bool ToggleParam {
            get { return result.ToggleParam; }
            set { SetToggleParam(value); }
          }
          public Builder SetToggleParam(bool value) {
            PrepareBuilder();
            result.hasToggleParam = true;
            result.toggleParam_ = value;
            return this;
          }
          public Builder ClearToggleParam() {
            PrepareBuilder();
            result.hasToggleParam = false;
            result.toggleParam_ = false;
            return this;
          }
          
          public bool HasAudioGainParam {
            get { return result.hasAudioGainParam; }
          }
          public float AudioGainParam {
            get { return result.AudioGainParam; }
            set { SetAudioGainParam(value); }
          }
          public Builder SetAudioGainParam(float value) {
            PrepareBuilder();
            result.hasAudioGainParam = true;
            result.audioGainParam_ = value;
            return this;
          }
          public Builder ClearAudioGainParam() {
            PrepareBuilder();
            result.hasAudioGainParam = false;
            result.audioGainParam_ = 0F;
            return this;
          }
        }
        static record_command_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NetworkInputsUi.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class ndi_send_command_type : pb::GeneratedMessageLite<ndi_send_command_type, ndi_send_command_type.Builder> {
        private ndi_send_command_type() { }
        private static readonly ndi_send_command_type defaultInstance = new ndi_send_command_type().MakeReadOnly();
        private static readonly string[] _ndiSendCommandTypeFieldNames = new string[] { "command", "switcher_input" };
        private static readonly uint[] _ndiSendCommandTypeFieldTags = new uint[] { 18, 8 };
        public static ndi_send_command_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override ndi_send_command_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override ndi_send_command_type ThisMessage {
          get { return this; }
        }
        
        public const int SwitcherInputFieldNumber = 1;
        private bool hasSwitcherInput;
        private int switcherInput_ = 0;
        public bool HasSwitcherInput {
          get { return hasSwitcherInput; }
        }
        public int SwitcherInput {
          get { return switcherInput_; }
        }
        
        public const int CommandFieldNumber = 2;
        private bool hasCommand;
        private string command_ = "";
        public bool HasCommand {
          get { return hasCommand; }
        }
        public string Command {
          get { return command_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _ndiSendCommandTypeFieldNames;
          if (hasSwitcherInput) {
            output.WriteInt32(1, field_names[1], SwitcherInput);
          }
          if (hasCommand) {
            output.WriteString(2, field_names[0], Command);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasSwitcherInput) {
              size += pb::CodedOutputStream.ComputeInt32Size(1, SwitcherInput);
            }
            if (hasCommand) {
              size += pb::CodedOutputStream.ComputeStringSize(2, Command);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasSwitcherInput) hash ^= switcherInput_.GetHashCode();
          if (hasCommand) hash ^= command_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          ndi_send_command_type other = obj as ndi_send_command_type;
          if (other == null) return false;
          if (hasSwitcherInput != other.hasSwitcherInput || (hasSwitcherInput && !switcherInput_.Equals(other.switcherInput_))) return false;
          if (hasCommand != other.hasCommand || (hasCommand && !command_.Equals(other.command_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("switcher_input", hasSwitcherInput, switcherInput_, writer);
          PrintField("command", hasCommand, command_, writer);
        }
        
        public static ndi_send_command_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static ndi_send_command_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static ndi_send_command_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static ndi_send_command_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static ndi_send_command_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static ndi_send_command_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static ndi_send_command_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static ndi_send_command_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static ndi_send_command_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static ndi_send_command_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private ndi_send_command_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(ndi_send_command_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<ndi_send_command_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(ndi_send_command_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private ndi_send_command_type result;
          
          private ndi_send_command_type PrepareBuilder() {
            if (resultIsReadOnly) {
              ndi_send_command_type original = result;
              result = new ndi_send_command_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override ndi_send_command_type MessageBeingBuilt {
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
          
          public override ndi_send_command_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type.DefaultInstance; }
          }
          
          public override ndi_send_command_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is ndi_send_command_type) {
              return MergeFrom((ndi_send_command_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(ndi_send_command_type other) {
            if (other == global::FrameWork.Data.Network.inputs_ui.Types.ndi_send_command_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasSwitcherInput) {
              SwitcherInput = other.SwitcherInput;
            }
            if (other.HasCommand) {
              Command = other.Command;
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
                int field_ordinal = global::System.Array.BinarySearch(_ndiSendCommandTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _ndiSendCommandTypeFieldTags[field_ordinal];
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
                  result.hasSwitcherInput = input.ReadInt32(ref result.switcherInput_);
                  break;
                }
                case 18: {
                  result.hasCommand = input.ReadString(ref result.command_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasSwitcherInput {
            get { return result.hasSwitcherInput; }
          }
          public int SwitcherInput {
            get { return result.SwitcherInput; }
            set { SetSwitcherInput(value); }
          }
          public Builder SetSwitcherInput(int value) {
            PrepareBuilder();
            result.hasSwitcherInput = true;
            result.switcherInput_ = value;
            return this;
          }
          public Builder ClearSwitcherInput() {
            PrepareBuilder();
            result.hasSwitcherInput = false;
            result.switcherInput_ = 0;
            return this;
          }
          
          public bool HasCommand {
            get { return result.hasCommand; }
          }
          public string Command {
            get { return result.Command; }
            set { SetCommand(value); }
          }
          public Builder SetCommand(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCommand = true;
            result.command_ = value;
            return this;
          }
          public Builder ClearCommand() {
            PrepareBuilder();
            result.hasCommand = false;
            result.command_ = "";
            return this;
          }
        }
        static ndi_send_command_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NetworkInputsUi.Descriptor, null);
        }
      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class destination_type : pb::GeneratedMessageLite<destination_type, destination_type.Builder> {
        private destination_type() { }
        private static readonly destination_type defaultInstance = new destination_type().MakeReadOnly();
        private static readonly string[] _destinationTypeFieldNames = new string[] { "delay" };
        private static readonly uint[] _destinationTypeFieldTags = new uint[] { 13 };
        public static destination_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override destination_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override destination_type ThisMessage {
          get { return this; }
        }
        
        public const int DelayFieldNumber = 1;
        private bool hasDelay;
        private float delay_ = 0F;
        public bool HasDelay {
          get { return hasDelay; }
        }
        public float Delay {
          get { return delay_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _destinationTypeFieldNames;
          if (hasDelay) {
            output.WriteFloat(1, field_names[0], Delay);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasDelay) {
              size += pb::CodedOutputStream.ComputeFloatSize(1, Delay);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasDelay) hash ^= delay_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          destination_type other = obj as destination_type;
          if (other == null) return false;
          if (hasDelay != other.hasDelay || (hasDelay && !delay_.Equals(other.delay_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("delay", hasDelay, delay_, writer);
        }
        
        public static destination_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static destination_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static destination_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static destination_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static destination_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static destination_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static destination_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static destination_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static destination_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static destination_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private destination_type MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(destination_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<destination_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(destination_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private destination_type result;
          
          private destination_type PrepareBuilder() {
            if (resultIsReadOnly) {
              destination_type original = result;
              result = new destination_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override destination_type MessageBeingBuilt {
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
          
          public override destination_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.inputs_ui.Types.destination_type.DefaultInstance; }
          }
          
          public override destination_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is destination_type) {
              return MergeFrom((destination_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(destination_type other) {
            if (other == global::FrameWork.Data.Network.inputs_ui.Types.destination_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasDelay) {
              Delay = other.Delay;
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
                int field_ordinal = global::System.Array.BinarySearch(_destinationTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _destinationTypeFieldTags[field_ordinal];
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
                case 13: {
                  result.hasDelay = input.ReadFloat(ref result.delay_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasDelay {
            get { return result.hasDelay; }
          }
          public float Delay {
            get { return result.Delay; }
            set { SetDelay(value); }
          }
          public Builder SetDelay(float value) {
            PrepareBuilder();
            result.hasDelay = true;
            result.delay_ = value;
            return this;
          }
          public Builder ClearDelay() {
            PrepareBuilder();
            result.hasDelay = false;
            result.delay_ = 0F;
            return this;
          }
        }
        static destination_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NetworkInputsUi.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
