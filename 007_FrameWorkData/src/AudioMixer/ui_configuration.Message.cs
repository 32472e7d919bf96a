#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.AudioMixer {
  public sealed partial class ui_configuration : pb::GeneratedMessageLite<ui_configuration, ui_configuration.Builder> {
    private static readonly ui_configuration defaultInstance = new ui_configuration().MakeReadOnly();

    private static readonly string[] _uiConfigurationFieldNames = new string[] { "active_preset", "default_preset", "presets", "selected_vu_label_index" };

    private static readonly uint[] _uiConfigurationFieldTags = new uint[] { 170, 178, 90, 248 };

    private ui_configuration() { }

    public static ui_configuration DefaultInstance {
      get { return defaultInstance; }
    }

    public override ui_configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override ui_configuration ThisMessage {
      get { return this; }
    }

    public const int PresetsFieldNumber = 11;

    private pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset> presets_ = new pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset>();

    public scg::IList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset> PresetsList {
      get { return presets_; }
    }

    public int PresetsCount {
      get { return presets_.Count; }
    }

    public global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset GetPresets(int index) {
      return presets_[index];
    }

    public const int ActivePresetFieldNumber = 21;

    private bool hasActivePreset;

    private global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset activePreset_;

    public bool HasActivePreset {
      get { return hasActivePreset; }
    }

    public global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset ActivePreset {
      get { return activePreset_ ?? global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.DefaultInstance; }
    }

    public const int DefaultPresetFieldNumber = 22;

    private bool hasDefaultPreset;

    private global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset defaultPreset_;

    public bool HasDefaultPreset {
      get { return hasDefaultPreset; }
    }

    public global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset DefaultPreset {
      get { return defaultPreset_ ?? global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.DefaultInstance; }
    }

    public const int SelectedVuLabelIndexFieldNumber = 31;

    private bool hasSelectedVuLabelIndex;

    private int selectedVuLabelIndex_;

    public bool HasSelectedVuLabelIndex {
      get { return hasSelectedVuLabelIndex; }
    }

    public int SelectedVuLabelIndex {
      get { return selectedVuLabelIndex_; }
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _uiConfigurationFieldNames;
      if (presets_.Count > 0) {
        output.WriteMessageArray(11, field_names[2], presets_);
      }
      if (hasActivePreset) {
        output.WriteMessage(21, field_names[0], ActivePreset);
      }
      if (hasDefaultPreset) {
        output.WriteMessage(22, field_names[1], DefaultPreset);
      }
      if (hasSelectedVuLabelIndex) {
        output.WriteInt32(31, field_names[3], SelectedVuLabelIndex);
      }
    }

    private int memoizedSerializedSize = -1;

    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset element in PresetsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(11, element);
        }
        if (hasActivePreset) {
          size += pb::CodedOutputStream.ComputeMessageSize(21, ActivePreset);
        }
        if (hasDefaultPreset) {
          size += pb::CodedOutputStream.ComputeMessageSize(22, DefaultPreset);
        }
        if (hasSelectedVuLabelIndex) {
          size += pb::CodedOutputStream.ComputeInt32Size(31, SelectedVuLabelIndex);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset i in presets_)
        hash ^= i.GetHashCode();
      if (hasActivePreset) hash ^= activePreset_.GetHashCode();
      if (hasDefaultPreset) hash ^= defaultPreset_.GetHashCode();
      if (hasSelectedVuLabelIndex) hash ^= selectedVuLabelIndex_.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      ui_configuration other = obj as ui_configuration;
      if (other == null) return false;
      if(presets_.Count != other.presets_.Count) return false;
      for (int ix=0; ix < presets_.Count; ix++)
        if(!presets_[ix].Equals(other.presets_[ix])) return false;
      if (hasActivePreset != other.hasActivePreset || (hasActivePreset && !activePreset_.Equals(other.activePreset_))) return false;
      if (hasDefaultPreset != other.hasDefaultPreset || (hasDefaultPreset && !defaultPreset_.Equals(other.defaultPreset_))) return false;
      if (hasSelectedVuLabelIndex != other.hasSelectedVuLabelIndex || (hasSelectedVuLabelIndex && !selectedVuLabelIndex_.Equals(other.selectedVuLabelIndex_))) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("presets", presets_, writer);
      PrintField("active_preset", hasActivePreset, activePreset_, writer);
      PrintField("default_preset", hasDefaultPreset, defaultPreset_, writer);
      PrintField("selected_vu_label_index", hasSelectedVuLabelIndex, selectedVuLabelIndex_, writer);
    }

    public static ui_configuration ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static ui_configuration ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static ui_configuration ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static ui_configuration ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static ui_configuration ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static ui_configuration ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    public static ui_configuration ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }

    public static ui_configuration ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }

    public static ui_configuration ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static ui_configuration ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    private ui_configuration MakeReadOnly() {
      presets_.MakeReadOnly();
      return this;
    }

    public static Builder CreateBuilder() { return new Builder(); }

    public override Builder ToBuilder() { return CreateBuilder(this); }

    public override Builder CreateBuilderForType() { return new Builder(); }

    public static Builder CreateBuilder(ui_configuration prototype) {
      return new Builder(prototype);
    }

    public sealed partial class Builder : pb::GeneratedBuilderLite<ui_configuration, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }

      private bool resultIsReadOnly;

      private ui_configuration result;

      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }

      internal Builder(ui_configuration cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      private ui_configuration PrepareBuilder() {
        if (resultIsReadOnly) {
          ui_configuration original = result;
          result = new ui_configuration();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }

      protected override ui_configuration MessageBeingBuilt {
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

      public override ui_configuration DefaultInstanceForType {
        get { return global::FrameWork.Data.AudioMixer.ui_configuration.DefaultInstance; }
      }

      public override ui_configuration BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }

      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is ui_configuration) {
          return MergeFrom((ui_configuration) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      public override Builder MergeFrom(ui_configuration other) {
        if (other == global::FrameWork.Data.AudioMixer.ui_configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.presets_.Count != 0) {
          result.presets_.Add(other.presets_);
        }
        if (other.HasActivePreset) {
          MergeActivePreset(other.ActivePreset);
        }
        if (other.HasDefaultPreset) {
          MergeDefaultPreset(other.DefaultPreset);
        }
        if (other.HasSelectedVuLabelIndex) {
          SelectedVuLabelIndex = other.SelectedVuLabelIndex;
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
            int field_ordinal = global::System.Array.BinarySearch(_uiConfigurationFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _uiConfigurationFieldTags[field_ordinal];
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
            case 90: {
              input.ReadMessageArray(tag, field_name, result.presets_, global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.DefaultInstance, extensionRegistry);
              break;
            }
            case 170: {
              global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.Builder subBuilder = global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.CreateBuilder();
              if (result.hasActivePreset) {
                subBuilder.MergeFrom(ActivePreset);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              ActivePreset = subBuilder.BuildPartial();
              break;
            }
            case 178: {
              global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.Builder subBuilder = global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.CreateBuilder();
              if (result.hasDefaultPreset) {
                subBuilder.MergeFrom(DefaultPreset);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              DefaultPreset = subBuilder.BuildPartial();
              break;
            }
            case 248: {
              result.hasSelectedVuLabelIndex = input.ReadInt32(ref result.selectedVuLabelIndex_);
              break;
            }
          }
        }
        
        return this;
      }

      public pbc::IPopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset> PresetsList {
        get { return PrepareBuilder().presets_; }
      }

      public int PresetsCount {
        get { return result.PresetsCount; }
      }

      public global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset GetPresets(int index) {
        return result.GetPresets(index);
      }

      public Builder SetPresets(int index, global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.presets_[index] = value;
        return this;
      }

      public Builder SetPresets(int index, global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.presets_[index] = builderForValue.Build();
        return this;
      }

      public Builder AddPresets(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.presets_.Add(value);
        return this;
      }

      public Builder AddPresets(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.presets_.Add(builderForValue.Build());
        return this;
      }

      public Builder AddRangePresets(scg::IEnumerable<global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset> values) {
        PrepareBuilder();
        result.presets_.Add(values);
        return this;
      }

      public Builder ClearPresets() {
        PrepareBuilder();
        result.presets_.Clear();
        return this;
      }

      public bool HasActivePreset {
        get { return result.hasActivePreset; }
      }

      public global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset ActivePreset {
        get { return result.ActivePreset; }
        set { SetActivePreset(value); }
      }

      public Builder SetActivePreset(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasActivePreset = true;
        result.activePreset_ = value;
        return this;
      }

      public Builder SetActivePreset(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasActivePreset = true;
        result.activePreset_ = builderForValue.Build();
        return this;
      }

      public Builder MergeActivePreset(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasActivePreset &&
            result.activePreset_ != global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.DefaultInstance) {
            result.activePreset_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.CreateBuilder(result.activePreset_).MergeFrom(value).BuildPartial();
        } else {
          result.activePreset_ = value;
        }
        result.hasActivePreset = true;
        return this;
      }

      public Builder ClearActivePreset() {
        PrepareBuilder();
        result.hasActivePreset = false;
        result.activePreset_ = null;
        return this;
      }

      public bool HasDefaultPreset {
        get { return result.hasDefaultPreset; }
      }

      public global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset DefaultPreset {
        get { return result.DefaultPreset; }
        set { SetDefaultPreset(value); }
      }

      public Builder SetDefaultPreset(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasDefaultPreset = true;
        result.defaultPreset_ = value;
        return this;
      }

      public Builder SetDefaultPreset(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasDefaultPreset = true;
        result.defaultPreset_ = builderForValue.Build();
        return this;
      }

      public Builder MergeDefaultPreset(global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasDefaultPreset &&
            result.defaultPreset_ != global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.DefaultInstance) {
            result.defaultPreset_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.CreateBuilder(result.defaultPreset_).MergeFrom(value).BuildPartial();
        } else {
          result.defaultPreset_ = value;
        }
        result.hasDefaultPreset = true;
        return this;
      }

      public Builder ClearDefaultPreset() {
        PrepareBuilder();
        result.hasDefaultPreset = false;
        result.defaultPreset_ = null;
        return this;
      }

      public bool HasSelectedVuLabelIndex {
        get { return result.hasSelectedVuLabelIndex; }
      }

      public int SelectedVuLabelIndex {
        get { return result.SelectedVuLabelIndex; }
        set { SetSelectedVuLabelIndex(value); }
      }

      public Builder SetSelectedVuLabelIndex(int value) {
        PrepareBuilder();
        result.hasSelectedVuLabelIndex = true;
        result.selectedVuLabelIndex_ = value;
        return this;
      }

      public Builder ClearSelectedVuLabelIndex() {
        PrepareBuilder();
        result.hasSelectedVuLabelIndex = false;
        result.selectedVuLabelIndex_ = 0;
        return this;
      }

    }
    public static partial class Types {
      public enum input_type {
        @input_type_internal_only_unspecified = 0,
        @Inputs = 1,
        @Statics = 2,
        @Talkback = 3,
        @input_type_talkback = 3,
        @channel = 4,
        @TEE = 5,
        @PROVIDER = 6,
      }

      public sealed partial class input_stream : pb::GeneratedMessageLite<input_stream, input_stream.Builder> {
        private static readonly input_stream defaultInstance = new input_stream().MakeReadOnly();

        private static readonly string[] _inputStreamFieldNames = new string[] { "audio_delay", "compressor", "display_name", "eq", "fader_level_db", "follow", "follow_sources", "gain", "id", "index", "input_type", "is_ip_source", "is_neural_voice_isolation_enabled", "is_neural_voice_isolation_enabled_channel", "is_noise_gate_enabled", "macro_data", "mute", "noise_gate_threshold", "pan", "pan0", "pan1", "routing_masks", "skype_talkback", "slave_indicies", "solo", "source_index", "supported_types", "talk" };

        private static readonly uint[] _inputStreamFieldTags = new uint[] { 965, 2162, 2082, 2242, 325, 720, 800, 881, 82, 160, 240, 1920, 1680, 1760, 1600, 1442, 400, 1525, 1041, 1285, 1365, 1200, 560, 1840, 480, 2000, 1120, 640 };

        private input_stream() { }

        public static input_stream DefaultInstance {
          get { return defaultInstance; }
        }

        public override input_stream DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override input_stream ThisMessage {
          get { return this; }
        }

        public const int IdFieldNumber = 10;

        private bool hasId;

        private string id_ = "";

        public bool HasId {
          get { return hasId; }
        }

        public string Id {
          get { return id_; }
        }

        public const int IndexFieldNumber = 20;

        private bool hasIndex;

        private int index_;

        public bool HasIndex {
          get { return hasIndex; }
        }

        public int Index {
          get { return index_; }
        }

        public const int InputTypeFieldNumber = 30;

        private bool hasInputType;

        private global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type inputType_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type.input_type_internal_only_unspecified;

        public bool HasInputType {
          get { return hasInputType; }
        }

        public global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type InputType {
          get { return inputType_; }
        }

        public const int FaderLevelDbFieldNumber = 40;

        private bool hasFaderLevelDb;

        private float faderLevelDb_;

        public bool HasFaderLevelDb {
          get { return hasFaderLevelDb; }
        }

        public float FaderLevelDb {
          get { return faderLevelDb_; }
        }

        public const int MuteFieldNumber = 50;

        private bool hasMute;

        private bool mute_;

        public bool HasMute {
          get { return hasMute; }
        }

        public bool Mute {
          get { return mute_; }
        }

        public const int SoloFieldNumber = 60;

        private bool hasSolo;

        private bool solo_;

        public bool HasSolo {
          get { return hasSolo; }
        }

        public bool Solo {
          get { return solo_; }
        }

        public const int SkypeTalkbackFieldNumber = 70;

        private bool hasSkypeTalkback;

        private bool skypeTalkback_;

        public bool HasSkypeTalkback {
          get { return hasSkypeTalkback; }
        }

        public bool SkypeTalkback {
          get { return skypeTalkback_; }
        }

        public const int TalkFieldNumber = 80;

        private bool hasTalk;

        private bool talk_;

        public bool HasTalk {
          get { return hasTalk; }
        }

        public bool Talk {
          get { return talk_; }
        }

        public const int FollowFieldNumber = 90;

        private bool hasFollow;

        private bool follow_;

        public bool HasFollow {
          get { return hasFollow; }
        }

        public bool Follow {
          get { return follow_; }
        }

        public const int FollowSourcesFieldNumber = 100;

        private pbc::PopsicleList<int> followSources_ = new pbc::PopsicleList<int>();

        public scg::IList<int> FollowSourcesList {
          get { return pbc::Lists.AsReadOnly(followSources_); }
        }

        public int FollowSourcesCount {
          get { return followSources_.Count; }
        }

        public int GetFollowSources(int index) {
          return followSources_[index];
        }

        public const int GainFieldNumber = 110;

        private pbc::PopsicleList<double> gain_ = new pbc::PopsicleList<double>();

        public scg::IList<double> GainList {
          get { return pbc::Lists.AsReadOnly(gain_); }
        }

        public int GainCount {
          get { return gain_.Count; }
        }

        public double GetGain(int index) {
          return gain_[index];
        }

        public const int AudioDelayFieldNumber = 120;

        private bool hasAudioDelay;

        private float audioDelay_;

        public bool HasAudioDelay {
          get { return hasAudioDelay; }
        }

        public float AudioDelay {
          get { return audioDelay_; }
        }

        public const int PanFieldNumber = 130;

        private pbc::PopsicleList<double> pan_ = new pbc::PopsicleList<double>();

        public scg::IList<double> PanList {
          get { return pbc::Lists.AsReadOnly(pan_); }
        }

        public int PanCount {
          get { return pan_.Count; }
        }

        public const int SupportedTypesFieldNumber = 140;

        private pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type> supportedTypes_ = new pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type>();

        public const int RoutingMasksFieldNumber = 150;

        private pbc::PopsicleList<ulong> routingMasks_ = new pbc::PopsicleList<ulong>();

        public const int Pan0FieldNumber = 160;

        private bool hasPan0;

        private float pan0_;

        public const int Pan1FieldNumber = 170;

        private bool hasPan1;

        private float pan1_;

        public const int MacroDataFieldNumber = 180;

        private bool hasMacroData;

        private global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data macroData_;

        public const int NoiseGateThresholdFieldNumber = 190;

        private bool hasNoiseGateThreshold;

        private float noiseGateThreshold_;

        public const int IsNoiseGateEnabledFieldNumber = 200;

        private bool hasIsNoiseGateEnabled;

        private bool isNoiseGateEnabled_;

        public const int IsNeuralVoiceIsolationEnabledFieldNumber = 210;

        private bool hasIsNeuralVoiceIsolationEnabled;

        private bool isNeuralVoiceIsolationEnabled_;

        public const int IsNeuralVoiceIsolationEnabledChannelFieldNumber = 220;

        private pbc::PopsicleList<bool> isNeuralVoiceIsolationEnabledChannel_ = new pbc::PopsicleList<bool>();

        public const int SlaveIndiciesFieldNumber = 230;

        private pbc::PopsicleList<int> slaveIndicies_ = new pbc::PopsicleList<int>();

        public const int IsIpSourceFieldNumber = 240;

        private bool hasIsIpSource;

        private bool isIpSource_;

        public const int SourceIndexFieldNumber = 250;

        private bool hasSourceIndex;

        private int sourceIndex_;

        public const int DisplayNameFieldNumber = 260;

        private bool hasDisplayName;

        private string displayName_ = "";

        public const int CompressorFieldNumber = 270;

        private bool hasCompressor;

        private global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type compressor_;

        public const int EqFieldNumber = 280;

        private bool hasEq;

        private global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type eq_;

        private int memoizedSerializedSize = -1;

        public static input_stream ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static input_stream ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static input_stream ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static input_stream ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static input_stream ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static input_stream ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static input_stream ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static input_stream ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static input_stream ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private input_stream MakeReadOnly() {
          followSources_.MakeReadOnly();
          gain_.MakeReadOnly();
          pan_.MakeReadOnly();
          supportedTypes_.MakeReadOnly();
          routingMasks_.MakeReadOnly();
          isNeuralVoiceIsolationEnabledChannel_.MakeReadOnly();
          slaveIndicies_.MakeReadOnly();
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(input_stream prototype) {
          return new Builder(prototype);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<input_stream, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private input_stream result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(input_stream cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private input_stream PrepareBuilder() {
            if (resultIsReadOnly) {
              input_stream original = result;
              result = new input_stream();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override input_stream MessageBeingBuilt {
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

          public override input_stream DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream.DefaultInstance; }
          }

          public override input_stream BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is input_stream) {
              return MergeFrom((input_stream) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(input_stream other) {
            if (other == global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasId) {
              Id = other.Id;
            }
            if (other.HasIndex) {
              Index = other.Index;
            }
            if (other.HasInputType) {
              InputType = other.InputType;
            }
            if (other.HasFaderLevelDb) {
              FaderLevelDb = other.FaderLevelDb;
            }
            if (other.HasMute) {
              Mute = other.Mute;
            }
            if (other.HasSolo) {
              Solo = other.Solo;
            }
            if (other.HasSkypeTalkback) {
              SkypeTalkback = other.SkypeTalkback;
            }
            if (other.HasTalk) {
              Talk = other.Talk;
            }
            if (other.HasFollow) {
              Follow = other.Follow;
            }
            if (other.followSources_.Count != 0) {
              result.followSources_.Add(other.followSources_);
            }
            if (other.gain_.Count != 0) {
              result.gain_.Add(other.gain_);
            }
            if (other.HasAudioDelay) {
              AudioDelay = other.AudioDelay;
            }
            if (other.pan_.Count != 0) {
              result.pan_.Add(other.pan_);
            }
            if (other.supportedTypes_.Count != 0) {
              result.supportedTypes_.Add(other.supportedTypes_);
            }
            if (other.routingMasks_.Count != 0) {
              result.routingMasks_.Add(other.routingMasks_);
            }
            if (other.HasPan0) {
              Pan0 = other.Pan0;
            }
            if (other.HasPan1) {
              Pan1 = other.Pan1;
            }
            if (other.HasMacroData) {
              MergeMacroData(other.MacroData);
            }
            if (other.HasNoiseGateThreshold) {
              NoiseGateThreshold = other.NoiseGateThreshold;
            }
            if (other.HasIsNoiseGateEnabled) {
              IsNoiseGateEnabled = other.IsNoiseGateEnabled;
            }
            if (other.HasIsNeuralVoiceIsolationEnabled) {
              IsNeuralVoiceIsolationEnabled = other.IsNeuralVoiceIsolationEnabled;
            }
            if (other.isNeuralVoiceIsolationEnabledChannel_.Count != 0) {
              result.isNeuralVoiceIsolationEnabledChannel_.Add(other.isNeuralVoiceIsolationEnabledChannel_);
            }
            if (other.slaveIndicies_.Count != 0) {
              result.slaveIndicies_.Add(other.slaveIndicies_);
            }
            if (other.HasIsIpSource) {
              IsIpSource = other.IsIpSource;
            }
            if (other.HasSourceIndex) {
              SourceIndex = other.SourceIndex;
            }
            if (other.HasDisplayName) {
              DisplayName = other.DisplayName;
            }
            if (other.HasCompressor) {
              MergeCompressor(other.Compressor);
            }
            if (other.HasEq) {
              MergeEq(other.Eq);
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
                int field_ordinal = global::System.Array.BinarySearch(_inputStreamFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _inputStreamFieldTags[field_ordinal];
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
                case 82: {
                  result.hasId = input.ReadString(ref result.id_);
                  break;
                }
                case 160: {
                  result.hasIndex = input.ReadInt32(ref result.index_);
                  break;
                }
                case 240: {
                  object unknown;
                  if(input.ReadEnum(ref result.inputType_, out unknown)) {
                    result.hasInputType = true;
                  }
                  break;
                }
                case 325: {
                  result.hasFaderLevelDb = input.ReadFloat(ref result.faderLevelDb_);
                  break;
                }
                case 400: {
                  result.hasMute = input.ReadBool(ref result.mute_);
                  break;
                }
                case 480: {
                  result.hasSolo = input.ReadBool(ref result.solo_);
                  break;
                }
                case 560: {
                  result.hasSkypeTalkback = input.ReadBool(ref result.skypeTalkback_);
                  break;
                }
                case 640: {
                  result.hasTalk = input.ReadBool(ref result.talk_);
                  break;
                }
                case 720: {
                  result.hasFollow = input.ReadBool(ref result.follow_);
                  break;
                }
                case 800: {
                  input.ReadInt32Array(tag, field_name, result.followSources_);
                  break;
                }
                case 881: {
                  input.ReadDoubleArray(tag, field_name, result.gain_);
                  break;
                }
                case 965: {
                  result.hasAudioDelay = input.ReadFloat(ref result.audioDelay_);
                  break;
                }
                case 1041: {
                  input.ReadDoubleArray(tag, field_name, result.pan_);
                  break;
                }
                case 1120: {
                  scg::ICollection<object> unknownItems;
                  input.ReadEnumArray<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type>(tag, field_name, result.supportedTypes_, out unknownItems);
                  break;
                }
                case 1200: {
                  input.ReadUInt64Array(tag, field_name, result.routingMasks_);
                  break;
                }
                case 1285: {
                  result.hasPan0 = input.ReadFloat(ref result.pan0_);
                  break;
                }
                case 1365: {
                  result.hasPan1 = input.ReadFloat(ref result.pan1_);
                  break;
                }
                case 1442: {
                  global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.Builder subBuilder = global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.CreateBuilder();
                  if (result.hasMacroData) {
                    subBuilder.MergeFrom(MacroData);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  MacroData = subBuilder.BuildPartial();
                  break;
                }
                case 1525: {
                  result.hasNoiseGateThreshold = input.ReadFloat(ref result.noiseGateThreshold_);
                  break;
                }
                case 1600: {
                  result.hasIsNoiseGateEnabled = input.ReadBool(ref result.isNoiseGateEnabled_);
                  break;
                }
                case 1680: {
                  result.hasIsNeuralVoiceIsolationEnabled = input.ReadBool(ref result.isNeuralVoiceIsolationEnabled_);
                  break;
                }
                case 1760: {
                  input.ReadBoolArray(tag, field_name, result.isNeuralVoiceIsolationEnabledChannel_);
                  break;
                }
                case 1840: {
                  input.ReadInt32Array(tag, field_name, result.slaveIndicies_);
                  break;
                }
                case 1920: {
                  result.hasIsIpSource = input.ReadBool(ref result.isIpSource_);
                  break;
                }
                case 2000: {
                  result.hasSourceIndex = input.ReadInt32(ref result.sourceIndex_);
                  break;
                }
                case 2082: {
                  result.hasDisplayName = input.ReadString(ref result.displayName_);
                  break;
                }
                case 2162: {
                  global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.Builder subBuilder = global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.CreateBuilder();
                  if (result.hasCompressor) {
                    subBuilder.MergeFrom(Compressor);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Compressor = subBuilder.BuildPartial();
                  break;
                }
                case 2242: {
                  global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.Builder subBuilder = global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.CreateBuilder();
                  if (result.hasEq) {
                    subBuilder.MergeFrom(Eq);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Eq = subBuilder.BuildPartial();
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

          public bool HasIndex {
            get { return result.hasIndex; }
          }

          public int Index {
            get { return result.Index; }
            set { SetIndex(value); }
          }

          public Builder SetIndex(int value) {
            PrepareBuilder();
            result.hasIndex = true;
            result.index_ = value;
            return this;
          }

          public Builder ClearIndex() {
            PrepareBuilder();
            result.hasIndex = false;
            result.index_ = 0;
            return this;
          }

          public bool HasInputType {
            get { return result.hasInputType; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type InputType {
            get { return result.InputType; }
            set { SetInputType(value); }
          }

          public Builder SetInputType(global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type value) {
            PrepareBuilder();
            result.hasInputType = true;
            result.inputType_ = value;
            return this;
          }

          public Builder ClearInputType() {
            PrepareBuilder();
            result.hasInputType = false;
            result.inputType_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type.input_type_internal_only_unspecified;
            return this;
          }

          public bool HasFaderLevelDb {
            get { return result.hasFaderLevelDb; }
          }

          public float FaderLevelDb {
            get { return result.FaderLevelDb; }
            set { SetFaderLevelDb(value); }
          }

          public Builder SetFaderLevelDb(float value) {
            PrepareBuilder();
            result.hasFaderLevelDb = true;
            result.faderLevelDb_ = value;
            return this;
          }

          public Builder ClearFaderLevelDb() {
            PrepareBuilder();
            result.hasFaderLevelDb = false;
            result.faderLevelDb_ = 0F;
            return this;
          }

          public bool HasMute {
            get { return result.hasMute; }
          }

          public bool Mute {
            get { return result.Mute; }
            set { SetMute(value); }
          }

          public Builder SetMute(bool value) {
            PrepareBuilder();
            result.hasMute = true;
            result.mute_ = value;
            return this;
          }

          public Builder ClearMute() {
            PrepareBuilder();
            result.hasMute = false;
            result.mute_ = false;
            return this;
          }

          public bool HasSolo {
            get { return result.hasSolo; }
          }

          public bool Solo {
            get { return result.Solo; }
            set { SetSolo(value); }
          }

          public Builder SetSolo(bool value) {
            PrepareBuilder();
            result.hasSolo = true;
            result.solo_ = value;
            return this;
          }

          public Builder ClearSolo() {
            PrepareBuilder();
            result.hasSolo = false;
            result.solo_ = false;
            return this;
          }

          public bool HasSkypeTalkback {
            get { return result.hasSkypeTalkback; }
          }

          public bool SkypeTalkback {
            get { return result.SkypeTalkback; }
            set { SetSkypeTalkback(value); }
          }

          public Builder SetSkypeTalkback(bool value) {
            PrepareBuilder();
            result.hasSkypeTalkback = true;
            result.skypeTalkback_ = value;
            return this;
          }

          public Builder ClearSkypeTalkback() {
            PrepareBuilder();
            result.hasSkypeTalkback = false;
            result.skypeTalkback_ = false;
            return this;
          }

          public bool HasTalk {
            get { return result.hasTalk; }
          }

          public bool Talk {
            get { return result.Talk; }
            set { SetTalk(value); }
          }

          public Builder SetTalk(bool value) {
            PrepareBuilder();
            result.hasTalk = true;
            result.talk_ = value;
            return this;
          }

          public Builder ClearTalk() {
            PrepareBuilder();
            result.hasTalk = false;
            result.talk_ = false;
            return this;
          }

          public bool HasFollow {
            get { return result.hasFollow; }
          }

          public bool Follow {
            get { return result.Follow; }
            set { SetFollow(value); }
          }

          public Builder SetFollow(bool value) {
            PrepareBuilder();
            result.hasFollow = true;
            result.follow_ = value;
            return this;
          }

          public Builder ClearFollow() {
            PrepareBuilder();
            result.hasFollow = false;
            result.follow_ = false;
            return this;
          }

          public pbc::IPopsicleList<int> FollowSourcesList {
            get { return PrepareBuilder().followSources_; }
          }

          public int FollowSourcesCount {
            get { return result.FollowSourcesCount; }
          }

          public int GetFollowSources(int index) {
            return result.GetFollowSources(index);
          }

          public Builder SetFollowSources(int index, int value) {
            PrepareBuilder();
            result.followSources_[index] = value;
            return this;
          }

          public Builder AddFollowSources(int value) {
            PrepareBuilder();
            result.followSources_.Add(value);
            return this;
          }

          public Builder AddRangeFollowSources(scg::IEnumerable<int> values) {
            PrepareBuilder();
            result.followSources_.Add(values);
            return this;
          }

          public Builder ClearFollowSources() {
            PrepareBuilder();
            result.followSources_.Clear();
            return this;
          }

          public pbc::IPopsicleList<double> GainList {
            get { return PrepareBuilder().gain_; }
          }

          public int GainCount {
            get { return result.GainCount; }
          }

          public double GetGain(int index) {
            return result.GetGain(index);
          }

          public Builder SetGain(int index, double value) {
            PrepareBuilder();
            result.gain_[index] = value;
            return this;
          }

          public Builder AddGain(double value) {
            PrepareBuilder();
            result.gain_.Add(value);
            return this;
          }

          public Builder AddRangeGain(scg::IEnumerable<double> values) {
            PrepareBuilder();
            result.gain_.Add(values);
            return this;
          }

          public Builder ClearGain() {
            PrepareBuilder();
            result.gain_.Clear();
            return this;
          }

          public bool HasAudioDelay {
            get { return result.hasAudioDelay; }
          }

          public float AudioDelay {
            get { return result.AudioDelay; }
            set { SetAudioDelay(value); }
          }

          public Builder SetAudioDelay(float value) {
            PrepareBuilder();
            result.hasAudioDelay = true;
            result.audioDelay_ = value;
            return this;
          }

          public Builder ClearAudioDelay() {
            PrepareBuilder();
            result.hasAudioDelay = false;
            result.audioDelay_ = 0F;
            return this;
          }

          public pbc::IPopsicleList<double> PanList {
            get { return PrepareBuilder().pan_; }
          }

          public int PanCount {
            get { return result.PanCount; }
          }

          public double GetPan(int index) {
            return result.GetPan(index);
          }

          public Builder SetPan(int index, double value) {
            PrepareBuilder();
            result.pan_[index] = value;
            return this;
          }

          public Builder AddPan(double value) {
            PrepareBuilder();
            result.pan_.Add(value);
            return this;
          }

          public Builder AddRangePan(scg::IEnumerable<double> values) {
            PrepareBuilder();
            result.pan_.Add(values);
            return this;
          }

          public Builder ClearPan() {
            PrepareBuilder();
            result.pan_.Clear();
            return this;
          }

          public pbc::IPopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type> SupportedTypesList {
            get { return PrepareBuilder().supportedTypes_; }
          }

          public int SupportedTypesCount {
            get { return result.SupportedTypesCount; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type GetSupportedTypes(int index) {
            return result.GetSupportedTypes(index);
          }

          public Builder SetSupportedTypes(int index, global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type value) {
            PrepareBuilder();
            result.supportedTypes_[index] = value;
            return this;
          }

          public Builder AddSupportedTypes(global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type value) {
            PrepareBuilder();
            result.supportedTypes_.Add(value);
            return this;
          }

          public Builder AddRangeSupportedTypes(scg::IEnumerable<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type> values) {
            PrepareBuilder();
            result.supportedTypes_.Add(values);
            return this;
          }

          public Builder ClearSupportedTypes() {
            PrepareBuilder();
            result.supportedTypes_.Clear();
            return this;
          }

          public pbc::IPopsicleList<ulong> RoutingMasksList {
            get { return PrepareBuilder().routingMasks_; }
          }

          public int RoutingMasksCount {
            get { return result.RoutingMasksCount; }
          }

          public ulong GetRoutingMasks(int index) {
            return result.GetRoutingMasks(index);
          }

          public Builder SetRoutingMasks(int index, ulong value) {
            PrepareBuilder();
            result.routingMasks_[index] = value;
            return this;
          }

          public Builder AddRoutingMasks(ulong value) {
            PrepareBuilder();
            result.routingMasks_.Add(value);
            return this;
          }

          public Builder AddRangeRoutingMasks(scg::IEnumerable<ulong> values) {
            PrepareBuilder();
            result.routingMasks_.Add(values);
            return this;
          }

          public Builder ClearRoutingMasks() {
            PrepareBuilder();
            result.routingMasks_.Clear();
            return this;
          }

          public bool HasPan0 {
            get { return result.hasPan0; }
          }

          public float Pan0 {
            get { return result.Pan0; }
            set { SetPan0(value); }
          }

          public Builder SetPan0(float value) {
            PrepareBuilder();
            result.hasPan0 = true;
            result.pan0_ = value;
            return this;
          }

          public Builder ClearPan0() {
            PrepareBuilder();
            result.hasPan0 = false;
            result.pan0_ = 0F;
            return this;
          }

          public bool HasPan1 {
            get { return result.hasPan1; }
          }

          public float Pan1 {
            get { return result.Pan1; }
            set { SetPan1(value); }
          }

          public Builder SetPan1(float value) {
            PrepareBuilder();
            result.hasPan1 = true;
            result.pan1_ = value;
            return this;
          }

          public Builder ClearPan1() {
            PrepareBuilder();
            result.hasPan1 = false;
            result.pan1_ = 0F;
            return this;
          }

          public bool HasMacroData {
            get { return result.hasMacroData; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data MacroData {
            get { return result.MacroData; }
            set { SetMacroData(value); }
          }

          public Builder SetMacroData(global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasMacroData = true;
            result.macroData_ = value;
            return this;
          }

          public Builder SetMacroData(global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasMacroData = true;
            result.macroData_ = builderForValue.Build();
            return this;
          }

          public Builder MergeMacroData(global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasMacroData &&
                result.macroData_ != global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.DefaultInstance) {
                result.macroData_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.CreateBuilder(result.macroData_).MergeFrom(value).BuildPartial();
            } else {
              result.macroData_ = value;
            }
            result.hasMacroData = true;
            return this;
          }

          public Builder ClearMacroData() {
            PrepareBuilder();
            result.hasMacroData = false;
            result.macroData_ = null;
            return this;
          }

          public bool HasNoiseGateThreshold {
            get { return result.hasNoiseGateThreshold; }
          }

          public float NoiseGateThreshold {
            get { return result.NoiseGateThreshold; }
            set { SetNoiseGateThreshold(value); }
          }

          public Builder SetNoiseGateThreshold(float value) {
            PrepareBuilder();
            result.hasNoiseGateThreshold = true;
            result.noiseGateThreshold_ = value;
            return this;
          }

          public Builder ClearNoiseGateThreshold() {
            PrepareBuilder();
            result.hasNoiseGateThreshold = false;
            result.noiseGateThreshold_ = 0F;
            return this;
          }

          public bool HasIsNoiseGateEnabled {
            get { return result.hasIsNoiseGateEnabled; }
          }

          public bool IsNoiseGateEnabled {
            get { return result.IsNoiseGateEnabled; }
            set { SetIsNoiseGateEnabled(value); }
          }

          public Builder SetIsNoiseGateEnabled(bool value) {
            PrepareBuilder();
            result.hasIsNoiseGateEnabled = true;
            result.isNoiseGateEnabled_ = value;
            return this;
          }

          public Builder ClearIsNoiseGateEnabled() {
            PrepareBuilder();
            result.hasIsNoiseGateEnabled = false;
            result.isNoiseGateEnabled_ = false;
            return this;
          }

          public bool HasIsNeuralVoiceIsolationEnabled {
            get { return result.hasIsNeuralVoiceIsolationEnabled; }
          }

          public bool IsNeuralVoiceIsolationEnabled {
            get { return result.IsNeuralVoiceIsolationEnabled; }
            set { SetIsNeuralVoiceIsolationEnabled(value); }
          }

          public Builder SetIsNeuralVoiceIsolationEnabled(bool value) {
            PrepareBuilder();
            result.hasIsNeuralVoiceIsolationEnabled = true;
            result.isNeuralVoiceIsolationEnabled_ = value;
            return this;
          }

          public Builder ClearIsNeuralVoiceIsolationEnabled() {
            PrepareBuilder();
            result.hasIsNeuralVoiceIsolationEnabled = false;
            result.isNeuralVoiceIsolationEnabled_ = false;
            return this;
          }

          public pbc::IPopsicleList<bool> IsNeuralVoiceIsolationEnabledChannelList {
            get { return PrepareBuilder().isNeuralVoiceIsolationEnabledChannel_; }
          }

          public int IsNeuralVoiceIsolationEnabledChannelCount {
            get { return result.IsNeuralVoiceIsolationEnabledChannelCount; }
          }

          public bool GetIsNeuralVoiceIsolationEnabledChannel(int index) {
            return result.GetIsNeuralVoiceIsolationEnabledChannel(index);
          }

          public Builder SetIsNeuralVoiceIsolationEnabledChannel(int index, bool value) {
            PrepareBuilder();
            result.isNeuralVoiceIsolationEnabledChannel_[index] = value;
            return this;
          }

          public Builder AddIsNeuralVoiceIsolationEnabledChannel(bool value) {
            PrepareBuilder();
            result.isNeuralVoiceIsolationEnabledChannel_.Add(value);
            return this;
          }

          public Builder AddRangeIsNeuralVoiceIsolationEnabledChannel(scg::IEnumerable<bool> values) {
            PrepareBuilder();
            result.isNeuralVoiceIsolationEnabledChannel_.Add(values);
            return this;
          }

          public Builder ClearIsNeuralVoiceIsolationEnabledChannel() {
            PrepareBuilder();
            result.isNeuralVoiceIsolationEnabledChannel_.Clear();
            return this;
          }

          public pbc::IPopsicleList<int> SlaveIndiciesList {
            get { return PrepareBuilder().slaveIndicies_; }
          }

          public int SlaveIndiciesCount {
            get { return result.SlaveIndiciesCount; }
          }

          public int GetSlaveIndicies(int index) {
            return result.GetSlaveIndicies(index);
          }

          public Builder SetSlaveIndicies(int index, int value) {
            PrepareBuilder();
            result.slaveIndicies_[index] = value;
            return this;
          }

          public Builder AddSlaveIndicies(int value) {
            PrepareBuilder();
            result.slaveIndicies_.Add(value);
            return this;
          }

          public Builder AddRangeSlaveIndicies(scg::IEnumerable<int> values) {
            PrepareBuilder();
            result.slaveIndicies_.Add(values);
            return this;
          }

          public Builder ClearSlaveIndicies() {
            PrepareBuilder();
            result.slaveIndicies_.Clear();
            return this;
          }

          public bool HasIsIpSource {
            get { return result.hasIsIpSource; }
          }

          public bool IsIpSource {
            get { return result.IsIpSource; }
            set { SetIsIpSource(value); }
          }

          public Builder SetIsIpSource(bool value) {
            PrepareBuilder();
            result.hasIsIpSource = true;
            result.isIpSource_ = value;
            return this;
          }

          public Builder ClearIsIpSource() {
            PrepareBuilder();
            result.hasIsIpSource = false;
            result.isIpSource_ = false;
            return this;
          }

          public bool HasSourceIndex {
            get { return result.hasSourceIndex; }
          }

          public int SourceIndex {
            get { return result.SourceIndex; }
            set { SetSourceIndex(value); }
          }

          public Builder SetSourceIndex(int value) {
            PrepareBuilder();
            result.hasSourceIndex = true;
            result.sourceIndex_ = value;
            return this;
          }

          public Builder ClearSourceIndex() {
            PrepareBuilder();
            result.hasSourceIndex = false;
            result.sourceIndex_ = 0;
            return this;
          }

          public bool HasDisplayName {
            get { return result.hasDisplayName; }
          }

          public string DisplayName {
            get { return result.DisplayName; }
            set { SetDisplayName(value); }
          }

          public Builder SetDisplayName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasDisplayName = true;
            result.displayName_ = value;
            return this;
          }

          public Builder ClearDisplayName() {
            PrepareBuilder();
            result.hasDisplayName = false;
            result.displayName_ = "";
            return this;
          }

          public bool HasCompressor {
            get { return result.hasCompressor; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type Compressor {
            get { return result.Compressor; }
            set { SetCompressor(value); }
          }

          public Builder SetCompressor(global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCompressor = true;
            result.compressor_ = value;
            return this;
          }

          public Builder SetCompressor(global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasCompressor = true;
            result.compressor_ = builderForValue.Build();
            return this;
          }

          public Builder MergeCompressor(global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasCompressor &&
                result.compressor_ != global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.DefaultInstance) {
                result.compressor_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.CreateBuilder(result.compressor_).MergeFrom(value).BuildPartial();
            } else {
              result.compressor_ = value;
            }
            result.hasCompressor = true;
            return this;
          }

          public Builder ClearCompressor() {
            PrepareBuilder();
            result.hasCompressor = false;
            result.compressor_ = null;
            return this;
          }

          public bool HasEq {
            get { return result.hasEq; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type Eq {
            get { return result.Eq; }
            set { SetEq(value); }
          }

          public Builder SetEq(global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasEq = true;
            result.eq_ = value;
            return this;
          }

          public Builder SetEq(global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasEq = true;
            result.eq_ = builderForValue.Build();
            return this;
          }

          public Builder MergeEq(global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasEq &&
                result.eq_ != global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.DefaultInstance) {
                result.eq_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.CreateBuilder(result.eq_).MergeFrom(value).BuildPartial();
            } else {
              result.eq_ = value;
            }
            result.hasEq = true;
            return this;
          }

          public Builder ClearEq() {
            PrepareBuilder();
            result.hasEq = false;
            result.eq_ = null;
            return this;
          }

        }
      }
      public sealed partial class audio_macro_data : pb::GeneratedMessageLite<audio_macro_data, audio_macro_data.Builder> {
        private audio_macro_data() { }
        private static readonly audio_macro_data defaultInstance = new audio_macro_data().MakeReadOnly();
        private static readonly string[] _audioMacroDataFieldNames = new string[] { "delay_ms", "is_enabled", "is_enabled_globally", "macro_threshold", "selected_off_event", "selected_on_event" };
        private static readonly uint[] _audioMacroDataFieldTags = new uint[] { 48, 24, 32, 45, 18, 10 };
        public static audio_macro_data DefaultInstance {
          get { return defaultInstance; }
        }
    
        public override audio_macro_data DefaultInstanceForType {
          get { return DefaultInstance; }
        }
    
        protected override audio_macro_data ThisMessage {
          get { return this; }
        }
    
        public const int SelectedOnEventFieldNumber = 1;
        private bool hasSelectedOnEvent;
        private string selectedOnEvent_ = "";
        public bool HasSelectedOnEvent {
          get { return hasSelectedOnEvent; }
        }
        public string SelectedOnEvent {
          get { return selectedOnEvent_; }
        }
    
        public const int SelectedOffEventFieldNumber = 2;
        private bool hasSelectedOffEvent;
        private string selectedOffEvent_ = "";
        public bool HasSelectedOffEvent {
          get { return hasSelectedOffEvent; }
        }
        public string SelectedOffEvent {
          get { return selectedOffEvent_; }
        }
    
        public const int IsEnabledFieldNumber = 3;
        private bool hasIsEnabled;
        private bool isEnabled_ = false;
        public bool HasIsEnabled {
          get { return hasIsEnabled; }
        }
        public bool IsEnabled {
          get { return isEnabled_; }
        }
    
        public const int IsEnabledGloballyFieldNumber = 4;
        private bool hasIsEnabledGlobally;
        private bool isEnabledGlobally_ = false;
        public bool HasIsEnabledGlobally {
          get { return hasIsEnabledGlobally; }
        }
        public bool IsEnabledGlobally {
          get { return isEnabledGlobally_; }
        }
    
        public const int MacroThresholdFieldNumber = 5;
        private bool hasMacroThreshold;
        private float macroThreshold_ = 0F;
        public bool HasMacroThreshold {
          get { return hasMacroThreshold; }
        }
        public float MacroThreshold {
          get { return macroThreshold_; }
        }
    
        public const int DelayMsFieldNumber = 6;
        private bool hasDelayMs;
        private int delayMs_ = 0;
        public bool HasDelayMs {
          get { return hasDelayMs; }
        }
        public int DelayMs {
          get { return delayMs_; }
        }
    
        public override bool IsInitialized {
          get {
            return true;
          }
        }
    
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _audioMacroDataFieldNames;
          if (hasSelectedOnEvent) {
            output.WriteString(1, field_names[5], SelectedOnEvent);
          }
          if (hasSelectedOffEvent) {
            output.WriteString(2, field_names[4], SelectedOffEvent);
          }
          if (hasIsEnabled) {
            output.WriteBool(3, field_names[1], IsEnabled);
          }
          if (hasIsEnabledGlobally) {
            output.WriteBool(4, field_names[2], IsEnabledGlobally);
          }
          if (hasMacroThreshold) {
            output.WriteFloat(5, field_names[3], MacroThreshold);
          }
          if (hasDelayMs) {
            output.WriteInt32(6, field_names[0], DelayMs);
          }
        }
    
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
        
            size = 0;
            if (hasSelectedOnEvent) {
              size += pb::CodedOutputStream.ComputeStringSize(1, SelectedOnEvent);
            }
            if (hasSelectedOffEvent) {
              size += pb::CodedOutputStream.ComputeStringSize(2, SelectedOffEvent);
            }
            if (hasIsEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(3, IsEnabled);
            }
            if (hasIsEnabledGlobally) {
              size += pb::CodedOutputStream.ComputeBoolSize(4, IsEnabledGlobally);
            }
            if (hasMacroThreshold) {
              size += pb::CodedOutputStream.ComputeFloatSize(5, MacroThreshold);
            }
            if (hasDelayMs) {
              size += pb::CodedOutputStream.ComputeInt32Size(6, DelayMs);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
    
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasSelectedOnEvent) hash ^= selectedOnEvent_.GetHashCode();
          if (hasSelectedOffEvent) hash ^= selectedOffEvent_.GetHashCode();
          if (hasIsEnabled) hash ^= isEnabled_.GetHashCode();
          if (hasIsEnabledGlobally) hash ^= isEnabledGlobally_.GetHashCode();
          if (hasMacroThreshold) hash ^= macroThreshold_.GetHashCode();
          if (hasDelayMs) hash ^= delayMs_.GetHashCode();
          return hash;
        }
    
        public override bool Equals(object obj) {
          audio_macro_data other = obj as audio_macro_data;
          if (other == null) return false;
          if (hasSelectedOnEvent != other.hasSelectedOnEvent || (hasSelectedOnEvent && !selectedOnEvent_.Equals(other.selectedOnEvent_))) return false;
          if (hasSelectedOffEvent != other.hasSelectedOffEvent || (hasSelectedOffEvent && !selectedOffEvent_.Equals(other.selectedOffEvent_))) return false;
          if (hasIsEnabled != other.hasIsEnabled || (hasIsEnabled && !isEnabled_.Equals(other.isEnabled_))) return false;
          if (hasIsEnabledGlobally != other.hasIsEnabledGlobally || (hasIsEnabledGlobally && !isEnabledGlobally_.Equals(other.isEnabledGlobally_))) return false;
          if (hasMacroThreshold != other.hasMacroThreshold || (hasMacroThreshold && !macroThreshold_.Equals(other.macroThreshold_))) return false;
          if (hasDelayMs != other.hasDelayMs || (hasDelayMs && !delayMs_.Equals(other.delayMs_))) return false;
          return true;
        }
    
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("selected_on_event", hasSelectedOnEvent, selectedOnEvent_, writer);
          PrintField("selected_off_event", hasSelectedOffEvent, selectedOffEvent_, writer);
          PrintField("is_enabled", hasIsEnabled, isEnabled_, writer);
          PrintField("is_enabled_globally", hasIsEnabledGlobally, isEnabledGlobally_, writer);
          PrintField("macro_threshold", hasMacroThreshold, macroThreshold_, writer);
          PrintField("delay_ms", hasDelayMs, delayMs_, writer);
        }
    
        public static audio_macro_data ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static audio_macro_data ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static audio_macro_data ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static audio_macro_data ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static audio_macro_data ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static audio_macro_data ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static audio_macro_data ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static audio_macro_data ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static audio_macro_data ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static audio_macro_data ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private audio_macro_data MakeReadOnly() {
          return this;
        }
    
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(audio_macro_data prototype) {
          return new Builder(prototype);
        }
    
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<audio_macro_data, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(audio_macro_data cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
      
          private bool resultIsReadOnly;
          private audio_macro_data result;
      
          private audio_macro_data PrepareBuilder() {
            if (resultIsReadOnly) {
              audio_macro_data original = result;
              result = new audio_macro_data();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
      
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
      
          protected override audio_macro_data MessageBeingBuilt {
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
      
          public override audio_macro_data DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.DefaultInstance; }
          }
      
          public override audio_macro_data BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
      
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is audio_macro_data) {
              return MergeFrom((audio_macro_data) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
      
          public override Builder MergeFrom(audio_macro_data other) {
            if (other == global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasSelectedOnEvent) {
              SelectedOnEvent = other.SelectedOnEvent;
            }
            if (other.HasSelectedOffEvent) {
              SelectedOffEvent = other.SelectedOffEvent;
            }
            if (other.HasIsEnabled) {
              IsEnabled = other.IsEnabled;
            }
            if (other.HasIsEnabledGlobally) {
              IsEnabledGlobally = other.IsEnabledGlobally;
            }
            if (other.HasMacroThreshold) {
              MacroThreshold = other.MacroThreshold;
            }
            if (other.HasDelayMs) {
              DelayMs = other.DelayMs;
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
                int field_ordinal = global::System.Array.BinarySearch(_audioMacroDataFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _audioMacroDataFieldTags[field_ordinal];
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
                  result.hasSelectedOnEvent = input.ReadString(ref result.selectedOnEvent_);
                  break;
                }
                case 18: {
                  result.hasSelectedOffEvent = input.ReadString(ref result.selectedOffEvent_);
                  break;
                }
                case 24: {
                  result.hasIsEnabled = input.ReadBool(ref result.isEnabled_);
                  break;
                }
                case 32: {
                  result.hasIsEnabledGlobally = input.ReadBool(ref result.isEnabledGlobally_);
                  break;
                }
                case 45: {
                  result.hasMacroThreshold = input.ReadFloat(ref result.macroThreshold_);
                  break;
                }
                case 48: {
                  result.hasDelayMs = input.ReadInt32(ref result.delayMs_);
                  break;
                }
              }
            }
        
            return this;
          }
      
      
          public bool HasSelectedOnEvent {
            get { return result.hasSelectedOnEvent; }
          }
          public string SelectedOnEvent {
            get { return result.SelectedOnEvent; }
            set { SetSelectedOnEvent(value); }
          }
          public Builder SetSelectedOnEvent(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasSelectedOnEvent = true;
            result.selectedOnEvent_ = value;
            return this;
          }
          public Builder ClearSelectedOnEvent() {
            PrepareBuilder();
            result.hasSelectedOnEvent = false;
            result.selectedOnEvent_ = "";
            return this;
          }
      
          public bool HasSelectedOffEvent {
            get { return result.hasSelectedOffEvent; }
          }
          public string SelectedOffEvent {
            get { return result.SelectedOffEvent; }
            set { SetSelectedOffEvent(value); }
          }
          public Builder SetSelectedOffEvent(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasSelectedOffEvent = true;
            result.selectedOffEvent_ = value;
            return this;
          }
          public Builder ClearSelectedOffEvent() {
            PrepareBuilder();
            result.hasSelectedOffEvent = false;
            result.selectedOffEvent_ = "";
            return this;
          }
      
          public bool HasIsEnabled {
            get { return result.hasIsEnabled; }
          }
          public bool IsEnabled {
            get { return result.IsEnabled; }
            set { SetIsEnabled(value); }
          }
          public Builder SetIsEnabled(bool value) {
            PrepareBuilder();
            result.hasIsEnabled = true;
            result.isEnabled_ = value;
            return this;
          }
          public Builder ClearIsEnabled() {
            PrepareBuilder();
            result.hasIsEnabled = false;
            result.isEnabled_ = false;
            return this;
          }
      
          public bool HasIsEnabledGlobally {
            get { return result.hasIsEnabledGlobally; }
          }
          public bool IsEnabledGlobally {
            get { return result.IsEnabledGlobally; }
            set { SetIsEnabledGlobally(value); }
          }
          public Builder SetIsEnabledGlobally(bool value) {
            PrepareBuilder();
            result.hasIsEnabledGlobally = true;
            result.isEnabledGlobally_ = value;
            return this;
          }
          public Builder ClearIsEnabledGlobally() {
            PrepareBuilder();
            result.hasIsEnabledGlobally = false;
            result.isEnabledGlobally_ = false;
            return this;
          }
      
          public bool HasMacroThreshold {
            get { return result.hasMacroThreshold; }
          }
          public float MacroThreshold {
            get { return result.MacroThreshold; }
            set { SetMacroThreshold(value); }
          }
          public Builder SetMacroThreshold(float value) {
            PrepareBuilder();
            result.hasMacroThreshold = true;
            result.macroThreshold_ = value;
            return this;
          }
          public Builder ClearMacroThreshold() {
            PrepareBuilder();
            result.hasMacroThreshold = false;
            result.macroThreshold_ = 0F;
            return this;
          }
      
          public bool HasDelayMs {
            get { return result.hasDelayMs; }
          }
          public int DelayMs {
            get { return result.DelayMs; }
            set { SetDelayMs(value); }
          }
          public Builder SetDelayMs(int value) {
            PrepareBuilder();
            result.hasDelayMs = true;
            result.delayMs_ = value;
            return this;
          }
          public Builder ClearDelayMs() {
            PrepareBuilder();
            result.hasDelayMs = false;
            result.delayMs_ = 0;
            return this;
          }
        }
      }
      public sealed partial class preset : pb::GeneratedMessageLite<preset, preset.Builder> {
        private static readonly preset defaultInstance = new preset().MakeReadOnly();

        private static readonly string[] _presetFieldNames = new string[] { "inputs", "outputs" };

        private static readonly uint[] _presetFieldTags = new uint[] { 82, 162 };

        private preset() { }

        public static preset DefaultInstance {
          get { return defaultInstance; }
        }

        public override preset DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override preset ThisMessage {
          get { return this; }
        }

        public const int InputsFieldNumber = 10;

        private pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream> inputs_ = new pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream>();

        public scg::IList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream> InputsList {
          get { return inputs_; }
        }

        public int InputsCount {
          get { return inputs_.Count; }
        }

        public global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream GetInputs(int index) {
          return inputs_[index];
        }

        public const int OutputsFieldNumber = 20;

        private pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream> outputs_ = new pbc::PopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream>();

        public scg::IList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream> OutputsList {
          get { return outputs_; }
        }

        public int OutputsCount {
          get { return outputs_.Count; }
        }

        public global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream GetOutputs(int index) {
          return outputs_[index];
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _presetFieldNames;
          if (inputs_.Count > 0) {
            output.WriteMessageArray(10, field_names[0], inputs_);
          }
          if (outputs_.Count > 0) {
            output.WriteMessageArray(20, field_names[1], outputs_);
          }
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            foreach (global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream element in InputsList) {
              size += pb::CodedOutputStream.ComputeMessageSize(10, element);
            }
            foreach (global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream element in OutputsList) {
              size += pb::CodedOutputStream.ComputeMessageSize(20, element);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          foreach(global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream i in inputs_)
            hash ^= i.GetHashCode();
          foreach(global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream i in outputs_)
            hash ^= i.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          preset other = obj as preset;
          if (other == null) return false;
          if(inputs_.Count != other.inputs_.Count) return false;
          for (int ix=0; ix < inputs_.Count; ix++)
            if(!inputs_[ix].Equals(other.inputs_[ix])) return false;
          if(outputs_.Count != other.outputs_.Count) return false;
          for (int ix=0; ix < outputs_.Count; ix++)
            if(!outputs_[ix].Equals(other.outputs_[ix])) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("inputs", inputs_, writer);
          PrintField("outputs", outputs_, writer);
        }

        public static preset ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static preset ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static preset ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static preset ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static preset ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static preset ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static preset ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static preset ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static preset ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static preset ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private preset MakeReadOnly() {
          inputs_.MakeReadOnly();
          outputs_.MakeReadOnly();
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(preset prototype) {
          return new Builder(prototype);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<preset, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private preset result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(preset cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private preset PrepareBuilder() {
            if (resultIsReadOnly) {
              preset original = result;
              result = new preset();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override preset MessageBeingBuilt {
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

          public override preset DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.DefaultInstance; }
          }

          public override preset BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is preset) {
              return MergeFrom((preset) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(preset other) {
            if (other == global::FrameWork.Data.AudioMixer.ui_configuration.Types.preset.DefaultInstance) return this;
            PrepareBuilder();
            if (other.inputs_.Count != 0) {
              result.inputs_.Add(other.inputs_);
            }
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
                int field_ordinal = global::System.Array.BinarySearch(_presetFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _presetFieldTags[field_ordinal];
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
                case 82: {
                  input.ReadMessageArray(tag, field_name, result.inputs_, global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream.DefaultInstance, extensionRegistry);
                  break;
                }
                case 162: {
                  input.ReadMessageArray(tag, field_name, result.outputs_, global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream.DefaultInstance, extensionRegistry);
                  break;
                }
              }
            }
            
            return this;
          }

          public pbc::IPopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream> InputsList {
            get { return PrepareBuilder().inputs_; }
          }

          public int InputsCount {
            get { return result.InputsCount; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream GetInputs(int index) {
            return result.GetInputs(index);
          }

          public Builder SetInputs(int index, global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.inputs_[index] = value;
            return this;
          }

          public Builder SetInputs(int index, global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.inputs_[index] = builderForValue.Build();
            return this;
          }

          public Builder AddInputs(global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.inputs_.Add(value);
            return this;
          }

          public Builder AddInputs(global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.inputs_.Add(builderForValue.Build());
            return this;
          }

          public Builder AddRangeInputs(scg::IEnumerable<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream> values) {
            PrepareBuilder();
            result.inputs_.Add(values);
            return this;
          }

          public Builder ClearInputs() {
            PrepareBuilder();
            result.inputs_.Clear();
            return this;
          }

          public pbc::IPopsicleList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream> OutputsList {
            get { return PrepareBuilder().outputs_; }
          }

          public int OutputsCount {
            get { return result.OutputsCount; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream GetOutputs(int index) {
            return result.GetOutputs(index);
          }

          public Builder SetOutputs(int index, global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.outputs_[index] = value;
            return this;
          }

          public Builder SetOutputs(int index, global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.outputs_[index] = builderForValue.Build();
            return this;
          }

          public Builder AddOutputs(global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.outputs_.Add(value);
            return this;
          }

          public Builder AddOutputs(global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.outputs_.Add(builderForValue.Build());
            return this;
          }

          public Builder AddRangeOutputs(scg::IEnumerable<global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream> values) {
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
      }
      public sealed partial class output_stream : pb::GeneratedMessageLite<output_stream, output_stream.Builder> {
        private static readonly output_stream defaultInstance = new output_stream().MakeReadOnly();

        private static readonly string[] _outputStreamFieldNames = new string[] { "compressor", "display_name", "eq", "fader_level_db", "id", "index", "is_agc_enabled", "is_noise_gate_enabled", "mute", "noise_gate_threshold", "solo", "supports_agc" };

        private static readonly uint[] _outputStreamFieldTags = new uint[] { 2162, 2082, 2242, 325, 82, 160, 2400, 1600, 400, 1525, 480, 2320 };

        private output_stream() { }

        public static output_stream DefaultInstance {
          get { return defaultInstance; }
        }

        public override output_stream DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override output_stream ThisMessage {
          get { return this; }
        }

        public const int IdFieldNumber = 10;

        private bool hasId;

        private string id_ = "";

        public bool HasId {
          get { return hasId; }
        }

        public string Id {
          get { return id_; }
        }

        public const int IndexFieldNumber = 20;

        private bool hasIndex;

        private int index_;

        public bool HasIndex {
          get { return hasIndex; }
        }

        public int Index {
          get { return index_; }
        }

        public const int FaderLevelDbFieldNumber = 40;

        private bool hasFaderLevelDb;

        private float faderLevelDb_;

        public bool HasFaderLevelDb {
          get { return hasFaderLevelDb; }
        }

        public float FaderLevelDb {
          get { return faderLevelDb_; }
        }

        public const int MuteFieldNumber = 50;

        private bool hasMute;

        private bool mute_;

        public bool HasMute {
          get { return hasMute; }
        }

        public bool Mute {
          get { return mute_; }
        }

        public const int SoloFieldNumber = 60;

        private bool hasSolo;

        private bool solo_;

        public bool HasSolo {
          get { return hasSolo; }
        }

        public bool Solo {
          get { return solo_; }
        }

        public const int NoiseGateThresholdFieldNumber = 190;

        private bool hasNoiseGateThreshold;

        private float noiseGateThreshold_;

        public bool HasNoiseGateThreshold {
          get { return hasNoiseGateThreshold; }
        }

        public float NoiseGateThreshold {
          get { return noiseGateThreshold_; }
        }

        public const int IsNoiseGateEnabledFieldNumber = 200;

        private bool hasIsNoiseGateEnabled;

        private bool isNoiseGateEnabled_;

        public bool HasIsNoiseGateEnabled {
          get { return hasIsNoiseGateEnabled; }
        }

        public bool IsNoiseGateEnabled {
          get { return isNoiseGateEnabled_; }
        }

        public const int DisplayNameFieldNumber = 260;

        private bool hasDisplayName;

        private string displayName_ = "";

        public bool HasDisplayName {
          get { return hasDisplayName; }
        }

        public string DisplayName {
          get { return displayName_; }
        }

        public const int CompressorFieldNumber = 270;

        private bool hasCompressor;

        private global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type compressor_;

        public bool HasCompressor {
          get { return hasCompressor; }
        }

        public global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type Compressor {
          get { return compressor_ ?? global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.DefaultInstance; }
        }

        public const int EqFieldNumber = 280;

        private bool hasEq;

        private global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type eq_;

        public bool HasEq {
          get { return hasEq; }
        }

        public global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type Eq {
          get { return eq_ ?? global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.DefaultInstance; }
        }

        public const int SupportsAgcFieldNumber = 290;

        private bool hasSupportsAgc;

        private bool supportsAgc_;

        public bool HasSupportsAgc {
          get { return hasSupportsAgc; }
        }

        public bool SupportsAgc {
          get { return supportsAgc_; }
        }

        public const int IsAgcEnabledFieldNumber = 300;

        private bool hasIsAgcEnabled;

        private bool isAgcEnabled_;

        public bool HasIsAgcEnabled {
          get { return hasIsAgcEnabled; }
        }

        public bool IsAgcEnabled {
          get { return isAgcEnabled_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _outputStreamFieldNames;
          if (hasId) {
            output.WriteString(10, field_names[4], Id);
          }
          if (hasIndex) {
            output.WriteInt32(20, field_names[5], Index);
          }
          if (hasFaderLevelDb) {
            output.WriteFloat(40, field_names[3], FaderLevelDb);
          }
          if (hasMute) {
            output.WriteBool(50, field_names[8], Mute);
          }
          if (hasSolo) {
            output.WriteBool(60, field_names[10], Solo);
          }
          if (hasNoiseGateThreshold) {
            output.WriteFloat(190, field_names[9], NoiseGateThreshold);
          }
          if (hasIsNoiseGateEnabled) {
            output.WriteBool(200, field_names[7], IsNoiseGateEnabled);
          }
          if (hasDisplayName) {
            output.WriteString(260, field_names[1], DisplayName);
          }
          if (hasCompressor) {
            output.WriteMessage(270, field_names[0], Compressor);
          }
          if (hasEq) {
            output.WriteMessage(280, field_names[2], Eq);
          }
          if (hasSupportsAgc) {
            output.WriteBool(290, field_names[11], SupportsAgc);
          }
          if (hasIsAgcEnabled) {
            output.WriteBool(300, field_names[6], IsAgcEnabled);
          }
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasId) {
              size += pb::CodedOutputStream.ComputeStringSize(10, Id);
            }
            if (hasIndex) {
              size += pb::CodedOutputStream.ComputeInt32Size(20, Index);
            }
            if (hasFaderLevelDb) {
              size += pb::CodedOutputStream.ComputeFloatSize(40, FaderLevelDb);
            }
            if (hasMute) {
              size += pb::CodedOutputStream.ComputeBoolSize(50, Mute);
            }
            if (hasSolo) {
              size += pb::CodedOutputStream.ComputeBoolSize(60, Solo);
            }
            if (hasNoiseGateThreshold) {
              size += pb::CodedOutputStream.ComputeFloatSize(190, NoiseGateThreshold);
            }
            if (hasIsNoiseGateEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(200, IsNoiseGateEnabled);
            }
            if (hasDisplayName) {
              size += pb::CodedOutputStream.ComputeStringSize(260, DisplayName);
            }
            if (hasCompressor) {
              size += pb::CodedOutputStream.ComputeMessageSize(270, Compressor);
            }
            if (hasEq) {
              size += pb::CodedOutputStream.ComputeMessageSize(280, Eq);
            }
            if (hasSupportsAgc) {
              size += pb::CodedOutputStream.ComputeBoolSize(290, SupportsAgc);
            }
            if (hasIsAgcEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(300, IsAgcEnabled);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasId) hash ^= id_.GetHashCode();
          if (hasIndex) hash ^= index_.GetHashCode();
          if (hasFaderLevelDb) hash ^= faderLevelDb_.GetHashCode();
          if (hasMute) hash ^= mute_.GetHashCode();
          if (hasSolo) hash ^= solo_.GetHashCode();
          if (hasNoiseGateThreshold) hash ^= noiseGateThreshold_.GetHashCode();
          if (hasIsNoiseGateEnabled) hash ^= isNoiseGateEnabled_.GetHashCode();
          if (hasDisplayName) hash ^= displayName_.GetHashCode();
          if (hasCompressor) hash ^= compressor_.GetHashCode();
          if (hasEq) hash ^= eq_.GetHashCode();
          if (hasSupportsAgc) hash ^= supportsAgc_.GetHashCode();
          if (hasIsAgcEnabled) hash ^= isAgcEnabled_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          output_stream other = obj as output_stream;
          if (other == null) return false;
          if (hasId != other.hasId || (hasId && !id_.Equals(other.id_))) return false;
          if (hasIndex != other.hasIndex || (hasIndex && !index_.Equals(other.index_))) return false;
          if (hasFaderLevelDb != other.hasFaderLevelDb || (hasFaderLevelDb && !faderLevelDb_.Equals(other.faderLevelDb_))) return false;
          if (hasMute != other.hasMute || (hasMute && !mute_.Equals(other.mute_))) return false;
          if (hasSolo != other.hasSolo || (hasSolo && !solo_.Equals(other.solo_))) return false;
          if (hasNoiseGateThreshold != other.hasNoiseGateThreshold || (hasNoiseGateThreshold && !noiseGateThreshold_.Equals(other.noiseGateThreshold_))) return false;
          if (hasIsNoiseGateEnabled != other.hasIsNoiseGateEnabled || (hasIsNoiseGateEnabled && !isNoiseGateEnabled_.Equals(other.isNoiseGateEnabled_))) return false;
          if (hasDisplayName != other.hasDisplayName || (hasDisplayName && !displayName_.Equals(other.displayName_))) return false;
          if (hasCompressor != other.hasCompressor || (hasCompressor && !compressor_.Equals(other.compressor_))) return false;
          if (hasEq != other.hasEq || (hasEq && !eq_.Equals(other.eq_))) return false;
          if (hasSupportsAgc != other.hasSupportsAgc || (hasSupportsAgc && !supportsAgc_.Equals(other.supportsAgc_))) return false;
          if (hasIsAgcEnabled != other.hasIsAgcEnabled || (hasIsAgcEnabled && !isAgcEnabled_.Equals(other.isAgcEnabled_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("id", hasId, id_, writer);
          PrintField("index", hasIndex, index_, writer);
          PrintField("fader_level_db", hasFaderLevelDb, faderLevelDb_, writer);
          PrintField("mute", hasMute, mute_, writer);
          PrintField("solo", hasSolo, solo_, writer);
          PrintField("noise_gate_threshold", hasNoiseGateThreshold, noiseGateThreshold_, writer);
          PrintField("is_noise_gate_enabled", hasIsNoiseGateEnabled, isNoiseGateEnabled_, writer);
          PrintField("display_name", hasDisplayName, displayName_, writer);
          PrintField("compressor", hasCompressor, compressor_, writer);
          PrintField("eq", hasEq, eq_, writer);
          PrintField("supports_agc", hasSupportsAgc, supportsAgc_, writer);
          PrintField("is_agc_enabled", hasIsAgcEnabled, isAgcEnabled_, writer);
        }

        public static output_stream ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static output_stream ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static output_stream ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static output_stream ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static output_stream ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static output_stream ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static output_stream ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static output_stream ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static output_stream ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static output_stream ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private output_stream MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(output_stream prototype) {
          return new Builder(prototype);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<output_stream, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private output_stream result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(output_stream cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private output_stream PrepareBuilder() {
            if (resultIsReadOnly) {
              output_stream original = result;
              result = new output_stream();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override output_stream MessageBeingBuilt {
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

          public override output_stream DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream.DefaultInstance; }
          }

          public override output_stream BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is output_stream) {
              return MergeFrom((output_stream) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(output_stream other) {
            if (other == global::FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasId) {
              Id = other.Id;
            }
            if (other.HasIndex) {
              Index = other.Index;
            }
            if (other.HasFaderLevelDb) {
              FaderLevelDb = other.FaderLevelDb;
            }
            if (other.HasMute) {
              Mute = other.Mute;
            }
            if (other.HasSolo) {
              Solo = other.Solo;
            }
            if (other.HasNoiseGateThreshold) {
              NoiseGateThreshold = other.NoiseGateThreshold;
            }
            if (other.HasIsNoiseGateEnabled) {
              IsNoiseGateEnabled = other.IsNoiseGateEnabled;
            }
            if (other.HasDisplayName) {
              DisplayName = other.DisplayName;
            }
            if (other.HasCompressor) {
              MergeCompressor(other.Compressor);
            }
            if (other.HasEq) {
              MergeEq(other.Eq);
            }
            if (other.HasSupportsAgc) {
              SupportsAgc = other.SupportsAgc;
            }
            if (other.HasIsAgcEnabled) {
              IsAgcEnabled = other.IsAgcEnabled;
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
                int field_ordinal = global::System.Array.BinarySearch(_outputStreamFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _outputStreamFieldTags[field_ordinal];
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
                case 82: {
                  result.hasId = input.ReadString(ref result.id_);
                  break;
                }
                case 160: {
                  result.hasIndex = input.ReadInt32(ref result.index_);
                  break;
                }
                case 325: {
                  result.hasFaderLevelDb = input.ReadFloat(ref result.faderLevelDb_);
                  break;
                }
                case 400: {
                  result.hasMute = input.ReadBool(ref result.mute_);
                  break;
                }
                case 480: {
                  result.hasSolo = input.ReadBool(ref result.solo_);
                  break;
                }
                case 1525: {
                  result.hasNoiseGateThreshold = input.ReadFloat(ref result.noiseGateThreshold_);
                  break;
                }
                case 1600: {
                  result.hasIsNoiseGateEnabled = input.ReadBool(ref result.isNoiseGateEnabled_);
                  break;
                }
                case 2082: {
                  result.hasDisplayName = input.ReadString(ref result.displayName_);
                  break;
                }
                case 2162: {
                  global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.Builder subBuilder = global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.CreateBuilder();
                  if (result.hasCompressor) {
                    subBuilder.MergeFrom(Compressor);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Compressor = subBuilder.BuildPartial();
                  break;
                }
                case 2242: {
                  global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.Builder subBuilder = global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.CreateBuilder();
                  if (result.hasEq) {
                    subBuilder.MergeFrom(Eq);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  Eq = subBuilder.BuildPartial();
                  break;
                }
                case 2320: {
                  result.hasSupportsAgc = input.ReadBool(ref result.supportsAgc_);
                  break;
                }
                case 2400: {
                  result.hasIsAgcEnabled = input.ReadBool(ref result.isAgcEnabled_);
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

          public bool HasIndex {
            get { return result.hasIndex; }
          }

          public int Index {
            get { return result.Index; }
            set { SetIndex(value); }
          }

          public Builder SetIndex(int value) {
            PrepareBuilder();
            result.hasIndex = true;
            result.index_ = value;
            return this;
          }

          public Builder ClearIndex() {
            PrepareBuilder();
            result.hasIndex = false;
            result.index_ = 0;
            return this;
          }

          public bool HasFaderLevelDb {
            get { return result.hasFaderLevelDb; }
          }

          public float FaderLevelDb {
            get { return result.FaderLevelDb; }
            set { SetFaderLevelDb(value); }
          }

          public Builder SetFaderLevelDb(float value) {
            PrepareBuilder();
            result.hasFaderLevelDb = true;
            result.faderLevelDb_ = value;
            return this;
          }

          public Builder ClearFaderLevelDb() {
            PrepareBuilder();
            result.hasFaderLevelDb = false;
            result.faderLevelDb_ = 0F;
            return this;
          }

          public bool HasMute {
            get { return result.hasMute; }
          }

          public bool Mute {
            get { return result.Mute; }
            set { SetMute(value); }
          }

          public Builder SetMute(bool value) {
            PrepareBuilder();
            result.hasMute = true;
            result.mute_ = value;
            return this;
          }

          public Builder ClearMute() {
            PrepareBuilder();
            result.hasMute = false;
            result.mute_ = false;
            return this;
          }

          public bool HasSolo {
            get { return result.hasSolo; }
          }

          public bool Solo {
            get { return result.Solo; }
            set { SetSolo(value); }
          }

          public Builder SetSolo(bool value) {
            PrepareBuilder();
            result.hasSolo = true;
            result.solo_ = value;
            return this;
          }

          public Builder ClearSolo() {
            PrepareBuilder();
            result.hasSolo = false;
            result.solo_ = false;
            return this;
          }

          public bool HasNoiseGateThreshold {
            get { return result.hasNoiseGateThreshold; }
          }

          public float NoiseGateThreshold {
            get { return result.NoiseGateThreshold; }
            set { SetNoiseGateThreshold(value); }
          }

          public Builder SetNoiseGateThreshold(float value) {
            PrepareBuilder();
            result.hasNoiseGateThreshold = true;
            result.noiseGateThreshold_ = value;
            return this;
          }

          public Builder ClearNoiseGateThreshold() {
            PrepareBuilder();
            result.hasNoiseGateThreshold = false;
            result.noiseGateThreshold_ = 0F;
            return this;
          }

          public bool HasIsNoiseGateEnabled {
            get { return result.hasIsNoiseGateEnabled; }
          }

          public bool IsNoiseGateEnabled {
            get { return result.IsNoiseGateEnabled; }
            set { SetIsNoiseGateEnabled(value); }
          }

          public Builder SetIsNoiseGateEnabled(bool value) {
            PrepareBuilder();
            result.hasIsNoiseGateEnabled = true;
            result.isNoiseGateEnabled_ = value;
            return this;
          }

          public Builder ClearIsNoiseGateEnabled() {
            PrepareBuilder();
            result.hasIsNoiseGateEnabled = false;
            result.isNoiseGateEnabled_ = false;
            return this;
          }

          public bool HasDisplayName {
            get { return result.hasDisplayName; }
          }

          public string DisplayName {
            get { return result.DisplayName; }
            set { SetDisplayName(value); }
          }

          public Builder SetDisplayName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasDisplayName = true;
            result.displayName_ = value;
            return this;
          }

          public Builder ClearDisplayName() {
            PrepareBuilder();
            result.hasDisplayName = false;
            result.displayName_ = "";
            return this;
          }

          public bool HasCompressor {
            get { return result.hasCompressor; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type Compressor {
            get { return result.Compressor; }
            set { SetCompressor(value); }
          }

          public Builder SetCompressor(global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCompressor = true;
            result.compressor_ = value;
            return this;
          }

          public Builder SetCompressor(global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasCompressor = true;
            result.compressor_ = builderForValue.Build();
            return this;
          }

          public Builder MergeCompressor(global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasCompressor &&
                result.compressor_ != global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.DefaultInstance) {
                result.compressor_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.CreateBuilder(result.compressor_).MergeFrom(value).BuildPartial();
            } else {
              result.compressor_ = value;
            }
            result.hasCompressor = true;
            return this;
          }

          public Builder ClearCompressor() {
            PrepareBuilder();
            result.hasCompressor = false;
            result.compressor_ = null;
            return this;
          }

          public bool HasEq {
            get { return result.hasEq; }
          }

          public global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type Eq {
            get { return result.Eq; }
            set { SetEq(value); }
          }

          public Builder SetEq(global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasEq = true;
            result.eq_ = value;
            return this;
          }

          public Builder SetEq(global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasEq = true;
            result.eq_ = builderForValue.Build();
            return this;
          }

          public Builder MergeEq(global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasEq &&
                result.eq_ != global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.DefaultInstance) {
                result.eq_ = global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.CreateBuilder(result.eq_).MergeFrom(value).BuildPartial();
            } else {
              result.eq_ = value;
            }
            result.hasEq = true;
            return this;
          }

          public Builder ClearEq() {
            PrepareBuilder();
            result.hasEq = false;
            result.eq_ = null;
            return this;
          }

          public bool HasSupportsAgc {
            get { return result.hasSupportsAgc; }
          }

          public bool SupportsAgc {
            get { return result.SupportsAgc; }
            set { SetSupportsAgc(value); }
          }

          public Builder SetSupportsAgc(bool value) {
            PrepareBuilder();
            result.hasSupportsAgc = true;
            result.supportsAgc_ = value;
            return this;
          }

          public Builder ClearSupportsAgc() {
            PrepareBuilder();
            result.hasSupportsAgc = false;
            result.supportsAgc_ = false;
            return this;
          }

          public bool HasIsAgcEnabled {
            get { return result.hasIsAgcEnabled; }
          }

          public bool IsAgcEnabled {
            get { return result.IsAgcEnabled; }
            set { SetIsAgcEnabled(value); }
          }

          public Builder SetIsAgcEnabled(bool value) {
            PrepareBuilder();
            result.hasIsAgcEnabled = true;
            result.isAgcEnabled_ = value;
            return this;
          }

          public Builder ClearIsAgcEnabled() {
            PrepareBuilder();
            result.hasIsAgcEnabled = false;
            result.isAgcEnabled_ = false;
            return this;
          }

        }
      }
      public sealed partial class compressor_type : pb::GeneratedMessageLite<compressor_type, compressor_type.Builder> {
        private static readonly compressor_type defaultInstance = new compressor_type().MakeReadOnly();

        private static readonly string[] _compressorTypeFieldNames = new string[] { "attack", "is_enabled", "level", "ratio", "release", "threshold" };

        private static readonly uint[] _compressorTypeFieldTags = new uint[] { 325, 80, 485, 245, 405, 165 };

        private compressor_type() { }

        public static compressor_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override compressor_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override compressor_type ThisMessage {
          get { return this; }
        }

        public const int IsEnabledFieldNumber = 10;

        private bool hasIsEnabled;

        private bool isEnabled_;

        public bool HasIsEnabled {
          get { return hasIsEnabled; }
        }

        public bool IsEnabled {
          get { return isEnabled_; }
        }

        public const int ThresholdFieldNumber = 20;

        private bool hasThreshold;

        private float threshold_;

        public bool HasThreshold {
          get { return hasThreshold; }
        }

        public float Threshold {
          get { return threshold_; }
        }

        public const int RatioFieldNumber = 30;

        private bool hasRatio;

        private float ratio_;

        public bool HasRatio {
          get { return hasRatio; }
        }

        public float Ratio {
          get { return ratio_; }
        }

        public const int AttackFieldNumber = 40;

        private bool hasAttack;

        private float attack_;

        public bool HasAttack {
          get { return hasAttack; }
        }

        public float Attack {
          get { return attack_; }
        }

        public const int ReleaseFieldNumber = 50;

        private bool hasRelease;

        private float release_;

        public bool HasRelease {
          get { return hasRelease; }
        }

        public float Release {
          get { return release_; }
        }

        public const int LevelFieldNumber = 60;

        private bool hasLevel;

        private float level_;

        public bool HasLevel {
          get { return hasLevel; }
        }

        public float Level {
          get { return level_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _compressorTypeFieldNames;
          if (hasIsEnabled) {
            output.WriteBool(10, field_names[1], IsEnabled);
          }
          if (hasThreshold) {
            output.WriteFloat(20, field_names[5], Threshold);
          }
          if (hasRatio) {
            output.WriteFloat(30, field_names[3], Ratio);
          }
          if (hasAttack) {
            output.WriteFloat(40, field_names[0], Attack);
          }
          if (hasRelease) {
            output.WriteFloat(50, field_names[4], Release);
          }
          if (hasLevel) {
            output.WriteFloat(60, field_names[2], Level);
          }
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasIsEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(10, IsEnabled);
            }
            if (hasThreshold) {
              size += pb::CodedOutputStream.ComputeFloatSize(20, Threshold);
            }
            if (hasRatio) {
              size += pb::CodedOutputStream.ComputeFloatSize(30, Ratio);
            }
            if (hasAttack) {
              size += pb::CodedOutputStream.ComputeFloatSize(40, Attack);
            }
            if (hasRelease) {
              size += pb::CodedOutputStream.ComputeFloatSize(50, Release);
            }
            if (hasLevel) {
              size += pb::CodedOutputStream.ComputeFloatSize(60, Level);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasIsEnabled) hash ^= isEnabled_.GetHashCode();
          if (hasThreshold) hash ^= threshold_.GetHashCode();
          if (hasRatio) hash ^= ratio_.GetHashCode();
          if (hasAttack) hash ^= attack_.GetHashCode();
          if (hasRelease) hash ^= release_.GetHashCode();
          if (hasLevel) hash ^= level_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          compressor_type other = obj as compressor_type;
          if (other == null) return false;
          if (hasIsEnabled != other.hasIsEnabled || (hasIsEnabled && !isEnabled_.Equals(other.isEnabled_))) return false;
          if (hasThreshold != other.hasThreshold || (hasThreshold && !threshold_.Equals(other.threshold_))) return false;
          if (hasRatio != other.hasRatio || (hasRatio && !ratio_.Equals(other.ratio_))) return false;
          if (hasAttack != other.hasAttack || (hasAttack && !attack_.Equals(other.attack_))) return false;
          if (hasRelease != other.hasRelease || (hasRelease && !release_.Equals(other.release_))) return false;
          if (hasLevel != other.hasLevel || (hasLevel && !level_.Equals(other.level_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("is_enabled", hasIsEnabled, isEnabled_, writer);
          PrintField("threshold", hasThreshold, threshold_, writer);
          PrintField("ratio", hasRatio, ratio_, writer);
          PrintField("attack", hasAttack, attack_, writer);
          PrintField("release", hasRelease, release_, writer);
          PrintField("level", hasLevel, level_, writer);
        }

        public static compressor_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static compressor_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static compressor_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static compressor_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static compressor_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static compressor_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static compressor_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static compressor_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static compressor_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static compressor_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private compressor_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(compressor_type prototype) {
          return new Builder(prototype);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<compressor_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private compressor_type result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(compressor_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private compressor_type PrepareBuilder() {
            if (resultIsReadOnly) {
              compressor_type original = result;
              result = new compressor_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override compressor_type MessageBeingBuilt {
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

          public override compressor_type DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.DefaultInstance; }
          }

          public override compressor_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is compressor_type) {
              return MergeFrom((compressor_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(compressor_type other) {
            if (other == global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasIsEnabled) {
              IsEnabled = other.IsEnabled;
            }
            if (other.HasThreshold) {
              Threshold = other.Threshold;
            }
            if (other.HasRatio) {
              Ratio = other.Ratio;
            }
            if (other.HasAttack) {
              Attack = other.Attack;
            }
            if (other.HasRelease) {
              Release = other.Release;
            }
            if (other.HasLevel) {
              Level = other.Level;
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
                int field_ordinal = global::System.Array.BinarySearch(_compressorTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _compressorTypeFieldTags[field_ordinal];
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
                case 80: {
                  result.hasIsEnabled = input.ReadBool(ref result.isEnabled_);
                  break;
                }
                case 165: {
                  result.hasThreshold = input.ReadFloat(ref result.threshold_);
                  break;
                }
                case 245: {
                  result.hasRatio = input.ReadFloat(ref result.ratio_);
                  break;
                }
                case 325: {
                  result.hasAttack = input.ReadFloat(ref result.attack_);
                  break;
                }
                case 405: {
                  result.hasRelease = input.ReadFloat(ref result.release_);
                  break;
                }
                case 485: {
                  result.hasLevel = input.ReadFloat(ref result.level_);
                  break;
                }
              }
            }
            
            return this;
          }

          public bool HasIsEnabled {
            get { return result.hasIsEnabled; }
          }

          public bool IsEnabled {
            get { return result.IsEnabled; }
            set { SetIsEnabled(value); }
          }

          public Builder SetIsEnabled(bool value) {
            PrepareBuilder();
            result.hasIsEnabled = true;
            result.isEnabled_ = value;
            return this;
          }

          public Builder ClearIsEnabled() {
            PrepareBuilder();
            result.hasIsEnabled = false;
            result.isEnabled_ = false;
            return this;
          }

          public bool HasThreshold {
            get { return result.hasThreshold; }
          }

          public float Threshold {
            get { return result.Threshold; }
            set { SetThreshold(value); }
          }

          public Builder SetThreshold(float value) {
            PrepareBuilder();
            result.hasThreshold = true;
            result.threshold_ = value;
            return this;
          }

          public Builder ClearThreshold() {
            PrepareBuilder();
            result.hasThreshold = false;
            result.threshold_ = 0F;
            return this;
          }

          public bool HasRatio {
            get { return result.hasRatio; }
          }

          public float Ratio {
            get { return result.Ratio; }
            set { SetRatio(value); }
          }

          public Builder SetRatio(float value) {
            PrepareBuilder();
            result.hasRatio = true;
            result.ratio_ = value;
            return this;
          }

          public Builder ClearRatio() {
            PrepareBuilder();
            result.hasRatio = false;
            result.ratio_ = 0F;
            return this;
          }

          public bool HasAttack {
            get { return result.hasAttack; }
          }

          public float Attack {
            get { return result.Attack; }
            set { SetAttack(value); }
          }

          public Builder SetAttack(float value) {
            PrepareBuilder();
            result.hasAttack = true;
            result.attack_ = value;
            return this;
          }

          public Builder ClearAttack() {
            PrepareBuilder();
            result.hasAttack = false;
            result.attack_ = 0F;
            return this;
          }

          public bool HasRelease {
            get { return result.hasRelease; }
          }

          public float Release {
            get { return result.Release; }
            set { SetRelease(value); }
          }

          public Builder SetRelease(float value) {
            PrepareBuilder();
            result.hasRelease = true;
            result.release_ = value;
            return this;
          }

          public Builder ClearRelease() {
            PrepareBuilder();
            result.hasRelease = false;
            result.release_ = 0F;
            return this;
          }

          public bool HasLevel {
            get { return result.hasLevel; }
          }

          public float Level {
            get { return result.Level; }
            set { SetLevel(value); }
          }

          public Builder SetLevel(float value) {
            PrepareBuilder();
            result.hasLevel = true;
            result.level_ = value;
            return this;
          }

          public Builder ClearLevel() {
            PrepareBuilder();
            result.hasLevel = false;
            result.level_ = 0F;
            return this;
          }

        }
      }
      public sealed partial class eq_type : pb::GeneratedMessageLite<eq_type, eq_type.Builder> {
        private static readonly eq_type defaultInstance = new eq_type().MakeReadOnly();

        private static readonly string[] _eqTypeFieldNames = new string[] { "bands", "is_enabled" };

        private static readonly uint[] _eqTypeFieldTags = new uint[] { 165, 80 };

        private eq_type() { }

        public static eq_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override eq_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override eq_type ThisMessage {
          get { return this; }
        }

        public const int IsEnabledFieldNumber = 10;

        private bool hasIsEnabled;

        private bool isEnabled_;

        public bool HasIsEnabled {
          get { return hasIsEnabled; }
        }

        public bool IsEnabled {
          get { return isEnabled_; }
        }

        public const int BandsFieldNumber = 20;

        private pbc::PopsicleList<float> bands_ = new pbc::PopsicleList<float>();

        public scg::IList<float> BandsList {
          get { return pbc::Lists.AsReadOnly(bands_); }
        }

        public int BandsCount {
          get { return bands_.Count; }
        }

        public float GetBands(int index) {
          return bands_[index];
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _eqTypeFieldNames;
          if (hasIsEnabled) {
            output.WriteBool(10, field_names[1], IsEnabled);
          }
          if (bands_.Count > 0) {
            output.WriteFloatArray(20, field_names[0], bands_);
          }
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasIsEnabled) {
              size += pb::CodedOutputStream.ComputeBoolSize(10, IsEnabled);
            }
            {
              int dataSize = 0;
              dataSize = 4 * bands_.Count;
              size += dataSize;
              size += 2 * bands_.Count;
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasIsEnabled) hash ^= isEnabled_.GetHashCode();
          foreach(float i in bands_)
            hash ^= i.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          eq_type other = obj as eq_type;
          if (other == null) return false;
          if (hasIsEnabled != other.hasIsEnabled || (hasIsEnabled && !isEnabled_.Equals(other.isEnabled_))) return false;
          if(bands_.Count != other.bands_.Count) return false;
          for (int ix=0; ix < bands_.Count; ix++)
            if (!bands_[ix].Equals(other.bands_[ix])) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("is_enabled", hasIsEnabled, isEnabled_, writer);
          PrintField("bands", bands_, writer);
        }

        public static eq_type ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static eq_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static eq_type ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static eq_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static eq_type ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static eq_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static eq_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static eq_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static eq_type ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static eq_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private eq_type MakeReadOnly() {
          bands_.MakeReadOnly();
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(eq_type prototype) {
          return new Builder(prototype);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<eq_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private eq_type result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(eq_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private eq_type PrepareBuilder() {
            if (resultIsReadOnly) {
              eq_type original = result;
              result = new eq_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override eq_type MessageBeingBuilt {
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

          public override eq_type DefaultInstanceForType {
            get { return global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.DefaultInstance; }
          }

          public override eq_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is eq_type) {
              return MergeFrom((eq_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(eq_type other) {
            if (other == global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasIsEnabled) {
              IsEnabled = other.IsEnabled;
            }
            if (other.bands_.Count != 0) {
              result.bands_.Add(other.bands_);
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
                int field_ordinal = global::System.Array.BinarySearch(_eqTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _eqTypeFieldTags[field_ordinal];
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
                case 80: {
                  result.hasIsEnabled = input.ReadBool(ref result.isEnabled_);
                  break;
                }
                case 165: {
                  input.ReadFloatArray(tag, field_name, result.bands_);
                  break;
                }
              }
            }
            
            return this;
          }

          public bool HasIsEnabled {
            get { return result.hasIsEnabled; }
          }

          public bool IsEnabled {
            get { return result.IsEnabled; }
            set { SetIsEnabled(value); }
          }

          public Builder SetIsEnabled(bool value) {
            PrepareBuilder();
            result.hasIsEnabled = true;
            result.isEnabled_ = value;
            return this;
          }

          public Builder ClearIsEnabled() {
            PrepareBuilder();
            result.hasIsEnabled = false;
            result.isEnabled_ = false;
            return this;
          }

          public pbc::IPopsicleList<float> BandsList {
            get { return PrepareBuilder().bands_; }
          }

          public int BandsCount {
            get { return result.BandsCount; }
          }

          public float GetBands(int index) {
            return result.GetBands(index);
          }

          public Builder SetBands(int index, float value) {
            PrepareBuilder();
            result.bands_[index] = value;
            return this;
          }

          public Builder AddBands(float value) {
            PrepareBuilder();
            result.bands_.Add(value);
            return this;
          }

          public Builder AddRangeBands(scg::IEnumerable<float> values) {
            PrepareBuilder();
            result.bands_.Add(values);
            return this;
          }

          public Builder ClearBands() {
            PrepareBuilder();
            result.bands_.Clear();
            return this;
          }

        }
      }
    }
  }
}

#endregion Designer generated code
