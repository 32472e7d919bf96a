#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.DDR {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class DDRAllDdrs {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static DDRAllDdrs() {
      Descriptor = null;
    }
  }
  #region Messages
  /// <summary>
  /// The DDRs' playlists as the engine's shared state "DDR" held them before the DDRs kept their
  /// own session files (field numbers of this build's own).
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class all_ddrs : pb::GeneratedMessageLite<all_ddrs, all_ddrs.Builder> {
    private all_ddrs() { }
    private static readonly all_ddrs defaultInstance = new all_ddrs().MakeReadOnly();
    private static readonly string[] _allDdrsFieldNames = new string[] { "ddrs" };
    private static readonly uint[] _allDdrsFieldTags = new uint[] { 10 };
    public static all_ddrs DefaultInstance {
      get { return defaultInstance; }
    }

    public override all_ddrs DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override all_ddrs ThisMessage {
      get { return this; }
    }

    public const int DdrsFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type> ddrs_ = new pbc::PopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type>();
    public scg::IList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type> DdrsList {
      get { return ddrs_; }
    }
    public int DdrsCount {
      get { return ddrs_.Count; }
    }
    public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type GetDdrs(int index) {
      return ddrs_[index];
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _allDdrsFieldNames;
      if (ddrs_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], ddrs_);
      }
    }

    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;

        size = 0;
        foreach (global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type element in DdrsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type i in ddrs_)
        hash ^= i.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      all_ddrs other = obj as all_ddrs;
      if (other == null) return false;
      if(ddrs_.Count != other.ddrs_.Count) return false;
      for (int ix=0; ix < ddrs_.Count; ix++)
        if(!ddrs_[ix].Equals(other.ddrs_[ix])) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("ddrs", ddrs_, writer);
    }

    public static all_ddrs ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static all_ddrs ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static all_ddrs ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static all_ddrs ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    private all_ddrs MakeReadOnly() {
      ddrs_.MakeReadOnly();
      return this;
    }

    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(all_ddrs prototype) {
      return new Builder(prototype);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<all_ddrs, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(all_ddrs cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      private bool resultIsReadOnly;
      private all_ddrs result;

      private all_ddrs PrepareBuilder() {
        if (resultIsReadOnly) {
          all_ddrs original = result;
          result = new all_ddrs();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }

      protected override all_ddrs MessageBeingBuilt {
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

      public override all_ddrs DefaultInstanceForType {
        get { return global::FrameWork.Data.DDR.all_ddrs.DefaultInstance; }
      }

      public override all_ddrs BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }

      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is all_ddrs) {
          return MergeFrom((all_ddrs) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      public override Builder MergeFrom(all_ddrs other) {
        if (other == global::FrameWork.Data.DDR.all_ddrs.DefaultInstance) return this;
        PrepareBuilder();
        if (other.ddrs_.Count != 0) {
          result.ddrs_.Add(other.ddrs_);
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
            int field_ordinal = global::System.Array.BinarySearch(_allDdrsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _allDdrsFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.ddrs_, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }

        return this;
      }


      public pbc::IPopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type> DdrsList {
        get { return PrepareBuilder().ddrs_; }
      }
      public int DdrsCount {
        get { return result.DdrsCount; }
      }
      public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type GetDdrs(int index) {
        return result.GetDdrs(index);
      }
      public Builder SetDdrs(int index, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.ddrs_[index] = value;
        return this;
      }
      public Builder SetDdrs(int index, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.ddrs_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddDdrs(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.ddrs_.Add(value);
        return this;
      }
      public Builder AddDdrs(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.ddrs_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeDdrs(scg::IEnumerable<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type> values) {
        PrepareBuilder();
        result.ddrs_.Add(values);
        return this;
      }
      public Builder ClearDdrs() {
        PrepareBuilder();
        result.ddrs_.Clear();
        return this;
      }

    }
    static all_ddrs() {
      object.ReferenceEquals(global::FrameWork.Data.DDR.DDRAllDdrs.Descriptor, null);
    }

    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class ddr_type : pb::GeneratedMessageLite<ddr_type, ddr_type.Builder> {
        private ddr_type() { }
        private static readonly ddr_type defaultInstance = new ddr_type().MakeReadOnly();
        private static readonly string[] _ddrTypeFieldNames = new string[] { "presets", "selected_preset", "transition_presets" };
        private static readonly uint[] _ddrTypeFieldTags = new uint[] { 10, 24, 18 };
        public static ddr_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override ddr_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override ddr_type ThisMessage {
          get { return this; }
        }

        public const int PresetsFieldNumber = 1;
        private pbc::PopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type> presets_ = new pbc::PopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type>();
        public scg::IList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type> PresetsList {
          get { return presets_; }
        }
        public int PresetsCount {
          get { return presets_.Count; }
        }
        public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type GetPresets(int index) {
          return presets_[index];
        }

        public const int TransitionPresetsFieldNumber = 2;
        private pbc::PopsicleList<string> transitionPresets_ = new pbc::PopsicleList<string>();
        public scg::IList<string> TransitionPresetsList {
          get { return transitionPresets_; }
        }
        public int TransitionPresetsCount {
          get { return transitionPresets_.Count; }
        }
        public string GetTransitionPresets(int index) {
          return transitionPresets_[index];
        }

        public const int SelectedPresetFieldNumber = 3;
        private bool hasSelectedPreset;
        private int selectedPreset_;
        public bool HasSelectedPreset {
          get { return hasSelectedPreset; }
        }
        public int SelectedPreset {
          get { return selectedPreset_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _ddrTypeFieldNames;
          if (presets_.Count > 0) {
            output.WriteMessageArray(1, field_names[0], presets_);
          }
          if (transitionPresets_.Count > 0) {
            output.WriteStringArray(2, field_names[2], transitionPresets_);
          }
          if (hasSelectedPreset) {
            output.WriteInt32(3, field_names[1], SelectedPreset);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            foreach (global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type element in PresetsList) {
              size += pb::CodedOutputStream.ComputeMessageSize(1, element);
            }
            {
              int dataSize = 0;
              foreach (string element in TransitionPresetsList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 1 * transitionPresets_.Count;
            }
            if (hasSelectedPreset) {
              size += pb::CodedOutputStream.ComputeInt32Size(3, SelectedPreset);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          foreach(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type i in presets_)
            hash ^= i.GetHashCode();
          foreach(string i in transitionPresets_)
            hash ^= i.GetHashCode();
          if (hasSelectedPreset) hash ^= selectedPreset_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          ddr_type other = obj as ddr_type;
          if (other == null) return false;
          if(presets_.Count != other.presets_.Count) return false;
          for (int ix=0; ix < presets_.Count; ix++)
            if(!presets_[ix].Equals(other.presets_[ix])) return false;
          if(transitionPresets_.Count != other.transitionPresets_.Count) return false;
          for (int ix=0; ix < transitionPresets_.Count; ix++)
            if(!transitionPresets_[ix].Equals(other.transitionPresets_[ix])) return false;
          if (hasSelectedPreset != other.hasSelectedPreset || (hasSelectedPreset && !selectedPreset_.Equals(other.selectedPreset_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("presets", presets_, writer);
          PrintField("transition_presets", transitionPresets_, writer);
          PrintField("selected_preset", hasSelectedPreset, selectedPreset_, writer);
        }

        public static ddr_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static ddr_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static ddr_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static ddr_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        private ddr_type MakeReadOnly() {
          presets_.MakeReadOnly();
          transitionPresets_.MakeReadOnly();
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(ddr_type prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<ddr_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(ddr_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private ddr_type result;

          private ddr_type PrepareBuilder() {
            if (resultIsReadOnly) {
              ddr_type original = result;
              result = new ddr_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override ddr_type MessageBeingBuilt {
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

          public override ddr_type DefaultInstanceForType {
            get { return global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.DefaultInstance; }
          }

          public override ddr_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is ddr_type) {
              return MergeFrom((ddr_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(ddr_type other) {
            if (other == global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.presets_.Count != 0) {
              result.presets_.Add(other.presets_);
            }
            if (other.transitionPresets_.Count != 0) {
              result.transitionPresets_.Add(other.transitionPresets_);
            }
            if (other.HasSelectedPreset) {
              SelectedPreset = other.SelectedPreset;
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
                int field_ordinal = global::System.Array.BinarySearch(_ddrTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _ddrTypeFieldTags[field_ordinal];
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
                  input.ReadMessageArray(tag, field_name, result.presets_, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.DefaultInstance, extensionRegistry);
                  break;
                }
                case 18: {
                  input.ReadStringArray(tag, field_name, result.transitionPresets_);
                  break;
                }
                case 24: {
                  result.hasSelectedPreset = input.ReadInt32(ref result.selectedPreset_);
                  break;
                }
              }
            }

            return this;
          }


          public pbc::IPopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type> PresetsList {
            get { return PrepareBuilder().presets_; }
          }
          public int PresetsCount {
            get { return result.PresetsCount; }
          }
          public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type GetPresets(int index) {
            return result.GetPresets(index);
          }
          public Builder SetPresets(int index, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.presets_[index] = value;
            return this;
          }
          public Builder SetPresets(int index, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.presets_[index] = builderForValue.Build();
            return this;
          }
          public Builder AddPresets(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.presets_.Add(value);
            return this;
          }
          public Builder AddPresets(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.presets_.Add(builderForValue.Build());
            return this;
          }
          public Builder AddRangePresets(scg::IEnumerable<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type> values) {
            PrepareBuilder();
            result.presets_.Add(values);
            return this;
          }
          public Builder ClearPresets() {
            PrepareBuilder();
            result.presets_.Clear();
            return this;
          }

          public pbc::IPopsicleList<string> TransitionPresetsList {
            get { return PrepareBuilder().transitionPresets_; }
          }
          public int TransitionPresetsCount {
            get { return result.TransitionPresetsCount; }
          }
          public string GetTransitionPresets(int index) {
            return result.GetTransitionPresets(index);
          }
          public Builder SetTransitionPresets(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.transitionPresets_[index] = value;
            return this;
          }
          public Builder AddTransitionPresets(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.transitionPresets_.Add(value);
            return this;
          }
          public Builder AddRangeTransitionPresets(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.transitionPresets_.Add(values);
            return this;
          }
          public Builder ClearTransitionPresets() {
            PrepareBuilder();
            result.transitionPresets_.Clear();
            return this;
          }

          public bool HasSelectedPreset {
            get { return result.hasSelectedPreset; }
          }
          public int SelectedPreset {
            get { return result.SelectedPreset; }
            set { SetSelectedPreset(value); }
          }
          public Builder SetSelectedPreset(int value) {
            PrepareBuilder();
            result.hasSelectedPreset = true;
            result.selectedPreset_ = value;
            return this;
          }
          public Builder ClearSelectedPreset() {
            PrepareBuilder();
            result.hasSelectedPreset = false;
            result.selectedPreset_ = 0;
            return this;
          }

        }
        static ddr_type() {
          object.ReferenceEquals(global::FrameWork.Data.DDR.DDRAllDdrs.Descriptor, null);
        }

        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class preset_type : pb::GeneratedMessageLite<preset_type, preset_type.Builder> {
            private preset_type() { }
            private static readonly preset_type defaultInstance = new preset_type().MakeReadOnly();
            private static readonly string[] _presetTypeFieldNames = new string[] { "auto_play_in_selected_transition_index", "auto_play_in_transition_type", "auto_play_out_selected_transition_index", "auto_play_out_transition_type", "auto_play_switcher_index", "autoplay", "clipindex", "clips", "loop", "name", "on_pgm_autoplay", "single_clip", "speed" };
            private static readonly uint[] _presetTypeFieldTags = new uint[] { 88, 72, 96, 80, 64, 40, 48, 10, 32, 58, 104, 24, 17 };
            public static preset_type DefaultInstance {
              get { return defaultInstance; }
            }

            public override preset_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }

            protected override preset_type ThisMessage {
              get { return this; }
            }

            public const int ClipsFieldNumber = 1;
            private pbc::PopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type> clips_ = new pbc::PopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type>();
            public scg::IList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type> ClipsList {
              get { return clips_; }
            }
            public int ClipsCount {
              get { return clips_.Count; }
            }
            public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type GetClips(int index) {
              return clips_[index];
            }

            public const int SpeedFieldNumber = 2;
            private bool hasSpeed;
            private double speed_;
            public bool HasSpeed {
              get { return hasSpeed; }
            }
            public double Speed {
              get { return speed_; }
            }

            public const int SingleClipFieldNumber = 3;
            private bool hasSingleClip;
            private bool singleClip_;
            public bool HasSingleClip {
              get { return hasSingleClip; }
            }
            public bool SingleClip {
              get { return singleClip_; }
            }

            public const int LoopFieldNumber = 4;
            private bool hasLoop;
            private bool loop_;
            public bool HasLoop {
              get { return hasLoop; }
            }
            public bool Loop {
              get { return loop_; }
            }

            public const int AutoplayFieldNumber = 5;
            private bool hasAutoplay;
            private bool autoplay_;
            public bool HasAutoplay {
              get { return hasAutoplay; }
            }
            public bool Autoplay {
              get { return autoplay_; }
            }

            public const int ClipindexFieldNumber = 6;
            private bool hasClipindex;
            private int clipindex_;
            public bool HasClipindex {
              get { return hasClipindex; }
            }
            public int Clipindex {
              get { return clipindex_; }
            }

            public const int NameFieldNumber = 7;
            private bool hasName;
            private string name_ = "";
            public bool HasName {
              get { return hasName; }
            }
            public string Name {
              get { return name_; }
            }

            public const int AutoPlaySwitcherIndexFieldNumber = 8;
            private bool hasAutoPlaySwitcherIndex;
            private int autoPlaySwitcherIndex_;
            public bool HasAutoPlaySwitcherIndex {
              get { return hasAutoPlaySwitcherIndex; }
            }
            public int AutoPlaySwitcherIndex {
              get { return autoPlaySwitcherIndex_; }
            }

            public const int AutoPlayInTransitionTypeFieldNumber = 9;
            private bool hasAutoPlayInTransitionType;
            private global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum autoPlayInTransitionType_ = global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum.Default;
            public bool HasAutoPlayInTransitionType {
              get { return hasAutoPlayInTransitionType; }
            }
            public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum AutoPlayInTransitionType {
              get { return autoPlayInTransitionType_; }
            }

            public const int AutoPlayOutTransitionTypeFieldNumber = 10;
            private bool hasAutoPlayOutTransitionType;
            private global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum autoPlayOutTransitionType_ = global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum.Default;
            public bool HasAutoPlayOutTransitionType {
              get { return hasAutoPlayOutTransitionType; }
            }
            public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum AutoPlayOutTransitionType {
              get { return autoPlayOutTransitionType_; }
            }

            public const int AutoPlayInSelectedTransitionIndexFieldNumber = 11;
            private bool hasAutoPlayInSelectedTransitionIndex;
            private int autoPlayInSelectedTransitionIndex_;
            public bool HasAutoPlayInSelectedTransitionIndex {
              get { return hasAutoPlayInSelectedTransitionIndex; }
            }
            public int AutoPlayInSelectedTransitionIndex {
              get { return autoPlayInSelectedTransitionIndex_; }
            }

            public const int AutoPlayOutSelectedTransitionIndexFieldNumber = 12;
            private bool hasAutoPlayOutSelectedTransitionIndex;
            private int autoPlayOutSelectedTransitionIndex_;
            public bool HasAutoPlayOutSelectedTransitionIndex {
              get { return hasAutoPlayOutSelectedTransitionIndex; }
            }
            public int AutoPlayOutSelectedTransitionIndex {
              get { return autoPlayOutSelectedTransitionIndex_; }
            }

            public const int OnPgmAutoplayFieldNumber = 13;
            private bool hasOnPgmAutoplay;
            private bool onPgmAutoplay_;
            public bool HasOnPgmAutoplay {
              get { return hasOnPgmAutoplay; }
            }
            public bool OnPgmAutoplay {
              get { return onPgmAutoplay_; }
            }

            public override bool IsInitialized {
              get {
                return true;
              }
            }

            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _presetTypeFieldNames;
              if (clips_.Count > 0) {
                output.WriteMessageArray(1, field_names[7], clips_);
              }
              if (hasSpeed) {
                output.WriteDouble(2, field_names[12], Speed);
              }
              if (hasSingleClip) {
                output.WriteBool(3, field_names[11], SingleClip);
              }
              if (hasLoop) {
                output.WriteBool(4, field_names[8], Loop);
              }
              if (hasAutoplay) {
                output.WriteBool(5, field_names[5], Autoplay);
              }
              if (hasClipindex) {
                output.WriteInt32(6, field_names[6], Clipindex);
              }
              if (hasName) {
                output.WriteString(7, field_names[9], Name);
              }
              if (hasAutoPlaySwitcherIndex) {
                output.WriteInt32(8, field_names[4], AutoPlaySwitcherIndex);
              }
              if (hasAutoPlayInTransitionType) {
                output.WriteEnum(9, field_names[1], (int) AutoPlayInTransitionType, AutoPlayInTransitionType);
              }
              if (hasAutoPlayOutTransitionType) {
                output.WriteEnum(10, field_names[3], (int) AutoPlayOutTransitionType, AutoPlayOutTransitionType);
              }
              if (hasAutoPlayInSelectedTransitionIndex) {
                output.WriteInt32(11, field_names[0], AutoPlayInSelectedTransitionIndex);
              }
              if (hasAutoPlayOutSelectedTransitionIndex) {
                output.WriteInt32(12, field_names[2], AutoPlayOutSelectedTransitionIndex);
              }
              if (hasOnPgmAutoplay) {
                output.WriteBool(13, field_names[10], OnPgmAutoplay);
              }
            }

            private int memoizedSerializedSize = -1;
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;

                size = 0;
                foreach (global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type element in ClipsList) {
                  size += pb::CodedOutputStream.ComputeMessageSize(1, element);
                }
                if (hasSpeed) {
                  size += pb::CodedOutputStream.ComputeDoubleSize(2, Speed);
                }
                if (hasSingleClip) {
                  size += pb::CodedOutputStream.ComputeBoolSize(3, SingleClip);
                }
                if (hasLoop) {
                  size += pb::CodedOutputStream.ComputeBoolSize(4, Loop);
                }
                if (hasAutoplay) {
                  size += pb::CodedOutputStream.ComputeBoolSize(5, Autoplay);
                }
                if (hasClipindex) {
                  size += pb::CodedOutputStream.ComputeInt32Size(6, Clipindex);
                }
                if (hasName) {
                  size += pb::CodedOutputStream.ComputeStringSize(7, Name);
                }
                if (hasAutoPlaySwitcherIndex) {
                  size += pb::CodedOutputStream.ComputeInt32Size(8, AutoPlaySwitcherIndex);
                }
                if (hasAutoPlayInTransitionType) {
                  size += pb::CodedOutputStream.ComputeEnumSize(9, (int) AutoPlayInTransitionType);
                }
                if (hasAutoPlayOutTransitionType) {
                  size += pb::CodedOutputStream.ComputeEnumSize(10, (int) AutoPlayOutTransitionType);
                }
                if (hasAutoPlayInSelectedTransitionIndex) {
                  size += pb::CodedOutputStream.ComputeInt32Size(11, AutoPlayInSelectedTransitionIndex);
                }
                if (hasAutoPlayOutSelectedTransitionIndex) {
                  size += pb::CodedOutputStream.ComputeInt32Size(12, AutoPlayOutSelectedTransitionIndex);
                }
                if (hasOnPgmAutoplay) {
                  size += pb::CodedOutputStream.ComputeBoolSize(13, OnPgmAutoplay);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              foreach(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type i in clips_)
                hash ^= i.GetHashCode();
              if (hasSpeed) hash ^= speed_.GetHashCode();
              if (hasSingleClip) hash ^= singleClip_.GetHashCode();
              if (hasLoop) hash ^= loop_.GetHashCode();
              if (hasAutoplay) hash ^= autoplay_.GetHashCode();
              if (hasClipindex) hash ^= clipindex_.GetHashCode();
              if (hasName) hash ^= name_.GetHashCode();
              if (hasAutoPlaySwitcherIndex) hash ^= autoPlaySwitcherIndex_.GetHashCode();
              if (hasAutoPlayInTransitionType) hash ^= autoPlayInTransitionType_.GetHashCode();
              if (hasAutoPlayOutTransitionType) hash ^= autoPlayOutTransitionType_.GetHashCode();
              if (hasAutoPlayInSelectedTransitionIndex) hash ^= autoPlayInSelectedTransitionIndex_.GetHashCode();
              if (hasAutoPlayOutSelectedTransitionIndex) hash ^= autoPlayOutSelectedTransitionIndex_.GetHashCode();
              if (hasOnPgmAutoplay) hash ^= onPgmAutoplay_.GetHashCode();
              return hash;
            }

            public override bool Equals(object obj) {
              preset_type other = obj as preset_type;
              if (other == null) return false;
              if(clips_.Count != other.clips_.Count) return false;
              for (int ix=0; ix < clips_.Count; ix++)
                if(!clips_[ix].Equals(other.clips_[ix])) return false;
              if (hasSpeed != other.hasSpeed || (hasSpeed && !speed_.Equals(other.speed_))) return false;
              if (hasSingleClip != other.hasSingleClip || (hasSingleClip && !singleClip_.Equals(other.singleClip_))) return false;
              if (hasLoop != other.hasLoop || (hasLoop && !loop_.Equals(other.loop_))) return false;
              if (hasAutoplay != other.hasAutoplay || (hasAutoplay && !autoplay_.Equals(other.autoplay_))) return false;
              if (hasClipindex != other.hasClipindex || (hasClipindex && !clipindex_.Equals(other.clipindex_))) return false;
              if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
              if (hasAutoPlaySwitcherIndex != other.hasAutoPlaySwitcherIndex || (hasAutoPlaySwitcherIndex && !autoPlaySwitcherIndex_.Equals(other.autoPlaySwitcherIndex_))) return false;
              if (hasAutoPlayInTransitionType != other.hasAutoPlayInTransitionType || (hasAutoPlayInTransitionType && !autoPlayInTransitionType_.Equals(other.autoPlayInTransitionType_))) return false;
              if (hasAutoPlayOutTransitionType != other.hasAutoPlayOutTransitionType || (hasAutoPlayOutTransitionType && !autoPlayOutTransitionType_.Equals(other.autoPlayOutTransitionType_))) return false;
              if (hasAutoPlayInSelectedTransitionIndex != other.hasAutoPlayInSelectedTransitionIndex || (hasAutoPlayInSelectedTransitionIndex && !autoPlayInSelectedTransitionIndex_.Equals(other.autoPlayInSelectedTransitionIndex_))) return false;
              if (hasAutoPlayOutSelectedTransitionIndex != other.hasAutoPlayOutSelectedTransitionIndex || (hasAutoPlayOutSelectedTransitionIndex && !autoPlayOutSelectedTransitionIndex_.Equals(other.autoPlayOutSelectedTransitionIndex_))) return false;
              if (hasOnPgmAutoplay != other.hasOnPgmAutoplay || (hasOnPgmAutoplay && !onPgmAutoplay_.Equals(other.onPgmAutoplay_))) return false;
              return true;
            }

            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("clips", clips_, writer);
              PrintField("speed", hasSpeed, speed_, writer);
              PrintField("single_clip", hasSingleClip, singleClip_, writer);
              PrintField("loop", hasLoop, loop_, writer);
              PrintField("autoplay", hasAutoplay, autoplay_, writer);
              PrintField("clipindex", hasClipindex, clipindex_, writer);
              PrintField("name", hasName, name_, writer);
              PrintField("auto_play_switcher_index", hasAutoPlaySwitcherIndex, autoPlaySwitcherIndex_, writer);
              PrintField("auto_play_in_transition_type", hasAutoPlayInTransitionType, autoPlayInTransitionType_, writer);
              PrintField("auto_play_out_transition_type", hasAutoPlayOutTransitionType, autoPlayOutTransitionType_, writer);
              PrintField("auto_play_in_selected_transition_index", hasAutoPlayInSelectedTransitionIndex, autoPlayInSelectedTransitionIndex_, writer);
              PrintField("auto_play_out_selected_transition_index", hasAutoPlayOutSelectedTransitionIndex, autoPlayOutSelectedTransitionIndex_, writer);
              PrintField("on_pgm_autoplay", hasOnPgmAutoplay, onPgmAutoplay_, writer);
            }

            public static preset_type ParseFrom(pb::ByteString data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static preset_type ParseFrom(byte[] data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static preset_type ParseFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static preset_type ParseFrom(pb::ICodedInputStream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            private preset_type MakeReadOnly() {
              clips_.MakeReadOnly();
              return this;
            }

            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(preset_type prototype) {
              return new Builder(prototype);
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<preset_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(preset_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

              private bool resultIsReadOnly;
              private preset_type result;

              private preset_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  preset_type original = result;
                  result = new preset_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }

              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }

              protected override preset_type MessageBeingBuilt {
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

              public override preset_type DefaultInstanceForType {
                get { return global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.DefaultInstance; }
              }

              public override preset_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }

              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is preset_type) {
                  return MergeFrom((preset_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }

              public override Builder MergeFrom(preset_type other) {
                if (other == global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.clips_.Count != 0) {
                  result.clips_.Add(other.clips_);
                }
                if (other.HasSpeed) {
                  Speed = other.Speed;
                }
                if (other.HasSingleClip) {
                  SingleClip = other.SingleClip;
                }
                if (other.HasLoop) {
                  Loop = other.Loop;
                }
                if (other.HasAutoplay) {
                  Autoplay = other.Autoplay;
                }
                if (other.HasClipindex) {
                  Clipindex = other.Clipindex;
                }
                if (other.HasName) {
                  Name = other.Name;
                }
                if (other.HasAutoPlaySwitcherIndex) {
                  AutoPlaySwitcherIndex = other.AutoPlaySwitcherIndex;
                }
                if (other.HasAutoPlayInTransitionType) {
                  AutoPlayInTransitionType = other.AutoPlayInTransitionType;
                }
                if (other.HasAutoPlayOutTransitionType) {
                  AutoPlayOutTransitionType = other.AutoPlayOutTransitionType;
                }
                if (other.HasAutoPlayInSelectedTransitionIndex) {
                  AutoPlayInSelectedTransitionIndex = other.AutoPlayInSelectedTransitionIndex;
                }
                if (other.HasAutoPlayOutSelectedTransitionIndex) {
                  AutoPlayOutSelectedTransitionIndex = other.AutoPlayOutSelectedTransitionIndex;
                }
                if (other.HasOnPgmAutoplay) {
                  OnPgmAutoplay = other.OnPgmAutoplay;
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
                    int field_ordinal = global::System.Array.BinarySearch(_presetTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _presetTypeFieldTags[field_ordinal];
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
                      input.ReadMessageArray(tag, field_name, result.clips_, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type.DefaultInstance, extensionRegistry);
                      break;
                    }
                    case 17: {
                      result.hasSpeed = input.ReadDouble(ref result.speed_);
                      break;
                    }
                    case 24: {
                      result.hasSingleClip = input.ReadBool(ref result.singleClip_);
                      break;
                    }
                    case 32: {
                      result.hasLoop = input.ReadBool(ref result.loop_);
                      break;
                    }
                    case 40: {
                      result.hasAutoplay = input.ReadBool(ref result.autoplay_);
                      break;
                    }
                    case 48: {
                      result.hasClipindex = input.ReadInt32(ref result.clipindex_);
                      break;
                    }
                    case 58: {
                      result.hasName = input.ReadString(ref result.name_);
                      break;
                    }
                    case 64: {
                      result.hasAutoPlaySwitcherIndex = input.ReadInt32(ref result.autoPlaySwitcherIndex_);
                      break;
                    }
                    case 72: {
                      object unknown;
                      if(input.ReadEnum(ref result.autoPlayInTransitionType_, out unknown)) {
                        result.hasAutoPlayInTransitionType = true;
                      }
                      break;
                    }
                    case 80: {
                      object unknown;
                      if(input.ReadEnum(ref result.autoPlayOutTransitionType_, out unknown)) {
                        result.hasAutoPlayOutTransitionType = true;
                      }
                      break;
                    }
                    case 88: {
                      result.hasAutoPlayInSelectedTransitionIndex = input.ReadInt32(ref result.autoPlayInSelectedTransitionIndex_);
                      break;
                    }
                    case 96: {
                      result.hasAutoPlayOutSelectedTransitionIndex = input.ReadInt32(ref result.autoPlayOutSelectedTransitionIndex_);
                      break;
                    }
                    case 104: {
                      result.hasOnPgmAutoplay = input.ReadBool(ref result.onPgmAutoplay_);
                      break;
                    }
                  }
                }

                return this;
              }


              public pbc::IPopsicleList<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type> ClipsList {
                get { return PrepareBuilder().clips_; }
              }
              public int ClipsCount {
                get { return result.ClipsCount; }
              }
              public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type GetClips(int index) {
                return result.GetClips(index);
              }
              public Builder SetClips(int index, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.clips_[index] = value;
                return this;
              }
              public Builder SetClips(int index, global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.clips_[index] = builderForValue.Build();
                return this;
              }
              public Builder AddClips(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.clips_.Add(value);
                return this;
              }
              public Builder AddClips(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.clips_.Add(builderForValue.Build());
                return this;
              }
              public Builder AddRangeClips(scg::IEnumerable<global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type> values) {
                PrepareBuilder();
                result.clips_.Add(values);
                return this;
              }
              public Builder ClearClips() {
                PrepareBuilder();
                result.clips_.Clear();
                return this;
              }

              public bool HasSpeed {
                get { return result.hasSpeed; }
              }
              public double Speed {
                get { return result.Speed; }
                set { SetSpeed(value); }
              }
              public Builder SetSpeed(double value) {
                PrepareBuilder();
                result.hasSpeed = true;
                result.speed_ = value;
                return this;
              }
              public Builder ClearSpeed() {
                PrepareBuilder();
                result.hasSpeed = false;
                result.speed_ = 0D;
                return this;
              }

              public bool HasSingleClip {
                get { return result.hasSingleClip; }
              }
              public bool SingleClip {
                get { return result.SingleClip; }
                set { SetSingleClip(value); }
              }
              public Builder SetSingleClip(bool value) {
                PrepareBuilder();
                result.hasSingleClip = true;
                result.singleClip_ = value;
                return this;
              }
              public Builder ClearSingleClip() {
                PrepareBuilder();
                result.hasSingleClip = false;
                result.singleClip_ = false;
                return this;
              }

              public bool HasLoop {
                get { return result.hasLoop; }
              }
              public bool Loop {
                get { return result.Loop; }
                set { SetLoop(value); }
              }
              public Builder SetLoop(bool value) {
                PrepareBuilder();
                result.hasLoop = true;
                result.loop_ = value;
                return this;
              }
              public Builder ClearLoop() {
                PrepareBuilder();
                result.hasLoop = false;
                result.loop_ = false;
                return this;
              }

              public bool HasAutoplay {
                get { return result.hasAutoplay; }
              }
              public bool Autoplay {
                get { return result.Autoplay; }
                set { SetAutoplay(value); }
              }
              public Builder SetAutoplay(bool value) {
                PrepareBuilder();
                result.hasAutoplay = true;
                result.autoplay_ = value;
                return this;
              }
              public Builder ClearAutoplay() {
                PrepareBuilder();
                result.hasAutoplay = false;
                result.autoplay_ = false;
                return this;
              }

              public bool HasClipindex {
                get { return result.hasClipindex; }
              }
              public int Clipindex {
                get { return result.Clipindex; }
                set { SetClipindex(value); }
              }
              public Builder SetClipindex(int value) {
                PrepareBuilder();
                result.hasClipindex = true;
                result.clipindex_ = value;
                return this;
              }
              public Builder ClearClipindex() {
                PrepareBuilder();
                result.hasClipindex = false;
                result.clipindex_ = 0;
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

              public bool HasAutoPlaySwitcherIndex {
                get { return result.hasAutoPlaySwitcherIndex; }
              }
              public int AutoPlaySwitcherIndex {
                get { return result.AutoPlaySwitcherIndex; }
                set { SetAutoPlaySwitcherIndex(value); }
              }
              public Builder SetAutoPlaySwitcherIndex(int value) {
                PrepareBuilder();
                result.hasAutoPlaySwitcherIndex = true;
                result.autoPlaySwitcherIndex_ = value;
                return this;
              }
              public Builder ClearAutoPlaySwitcherIndex() {
                PrepareBuilder();
                result.hasAutoPlaySwitcherIndex = false;
                result.autoPlaySwitcherIndex_ = 0;
                return this;
              }

              public bool HasAutoPlayInTransitionType {
                get { return result.hasAutoPlayInTransitionType; }
              }
              public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum AutoPlayInTransitionType {
                get { return result.AutoPlayInTransitionType; }
                set { SetAutoPlayInTransitionType(value); }
              }
              public Builder SetAutoPlayInTransitionType(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum value) {
                PrepareBuilder();
                result.hasAutoPlayInTransitionType = true;
                result.autoPlayInTransitionType_ = value;
                return this;
              }
              public Builder ClearAutoPlayInTransitionType() {
                PrepareBuilder();
                result.hasAutoPlayInTransitionType = false;
                result.autoPlayInTransitionType_ = global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum.Default;
                return this;
              }

              public bool HasAutoPlayOutTransitionType {
                get { return result.hasAutoPlayOutTransitionType; }
              }
              public global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum AutoPlayOutTransitionType {
                get { return result.AutoPlayOutTransitionType; }
                set { SetAutoPlayOutTransitionType(value); }
              }
              public Builder SetAutoPlayOutTransitionType(global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum value) {
                PrepareBuilder();
                result.hasAutoPlayOutTransitionType = true;
                result.autoPlayOutTransitionType_ = value;
                return this;
              }
              public Builder ClearAutoPlayOutTransitionType() {
                PrepareBuilder();
                result.hasAutoPlayOutTransitionType = false;
                result.autoPlayOutTransitionType_ = global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum.Default;
                return this;
              }

              public bool HasAutoPlayInSelectedTransitionIndex {
                get { return result.hasAutoPlayInSelectedTransitionIndex; }
              }
              public int AutoPlayInSelectedTransitionIndex {
                get { return result.AutoPlayInSelectedTransitionIndex; }
                set { SetAutoPlayInSelectedTransitionIndex(value); }
              }
              public Builder SetAutoPlayInSelectedTransitionIndex(int value) {
                PrepareBuilder();
                result.hasAutoPlayInSelectedTransitionIndex = true;
                result.autoPlayInSelectedTransitionIndex_ = value;
                return this;
              }
              public Builder ClearAutoPlayInSelectedTransitionIndex() {
                PrepareBuilder();
                result.hasAutoPlayInSelectedTransitionIndex = false;
                result.autoPlayInSelectedTransitionIndex_ = 0;
                return this;
              }

              public bool HasAutoPlayOutSelectedTransitionIndex {
                get { return result.hasAutoPlayOutSelectedTransitionIndex; }
              }
              public int AutoPlayOutSelectedTransitionIndex {
                get { return result.AutoPlayOutSelectedTransitionIndex; }
                set { SetAutoPlayOutSelectedTransitionIndex(value); }
              }
              public Builder SetAutoPlayOutSelectedTransitionIndex(int value) {
                PrepareBuilder();
                result.hasAutoPlayOutSelectedTransitionIndex = true;
                result.autoPlayOutSelectedTransitionIndex_ = value;
                return this;
              }
              public Builder ClearAutoPlayOutSelectedTransitionIndex() {
                PrepareBuilder();
                result.hasAutoPlayOutSelectedTransitionIndex = false;
                result.autoPlayOutSelectedTransitionIndex_ = 0;
                return this;
              }

              public bool HasOnPgmAutoplay {
                get { return result.hasOnPgmAutoplay; }
              }
              public bool OnPgmAutoplay {
                get { return result.OnPgmAutoplay; }
                set { SetOnPgmAutoplay(value); }
              }
              public Builder SetOnPgmAutoplay(bool value) {
                PrepareBuilder();
                result.hasOnPgmAutoplay = true;
                result.onPgmAutoplay_ = value;
                return this;
              }
              public Builder ClearOnPgmAutoplay() {
                PrepareBuilder();
                result.hasOnPgmAutoplay = false;
                result.onPgmAutoplay_ = false;
                return this;
              }

            }
            static preset_type() {
              object.ReferenceEquals(global::FrameWork.Data.DDR.DDRAllDdrs.Descriptor, null);
            }

            #region Nested types
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static partial class Types {
              public enum autoplay_transition_type_enum {
                Default = 0,
                Cut = 1,
                Custom = 2,
              }

              [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
              public sealed partial class clip_type : pb::GeneratedMessageLite<clip_type, clip_type.Builder> {
                private clip_type() { }
                private static readonly clip_type defaultInstance = new clip_type().MakeReadOnly();
                private static readonly string[] _clipTypeFieldNames = new string[] { "alias", "audio_level", "clipin", "clipout", "comment", "path", "speed", "tag" };
                private static readonly uint[] _clipTypeFieldTags = new uint[] { 34, 57, 17, 25, 42, 10, 49, 66 };
                public static clip_type DefaultInstance {
                  get { return defaultInstance; }
                }

                public override clip_type DefaultInstanceForType {
                  get { return DefaultInstance; }
                }

                protected override clip_type ThisMessage {
                  get { return this; }
                }

                public const int PathFieldNumber = 1;
                private bool hasPath;
                private string path_ = "";
                public bool HasPath {
                  get { return hasPath; }
                }
                public string Path {
                  get { return path_; }
                }

                public const int ClipinFieldNumber = 2;
                private bool hasClipin;
                private double clipin_;
                public bool HasClipin {
                  get { return hasClipin; }
                }
                public double Clipin {
                  get { return clipin_; }
                }

                public const int ClipoutFieldNumber = 3;
                private bool hasClipout;
                private double clipout_;
                public bool HasClipout {
                  get { return hasClipout; }
                }
                public double Clipout {
                  get { return clipout_; }
                }

                public const int AliasFieldNumber = 4;
                private bool hasAlias;
                private string alias_ = "";
                public bool HasAlias {
                  get { return hasAlias; }
                }
                public string Alias {
                  get { return alias_; }
                }

                public const int CommentFieldNumber = 5;
                private bool hasComment;
                private string comment_ = "";
                public bool HasComment {
                  get { return hasComment; }
                }
                public string Comment {
                  get { return comment_; }
                }

                public const int SpeedFieldNumber = 6;
                private bool hasSpeed;
                private double speed_;
                public bool HasSpeed {
                  get { return hasSpeed; }
                }
                public double Speed {
                  get { return speed_; }
                }

                public const int AudioLevelFieldNumber = 7;
                private bool hasAudioLevel;
                private double audioLevel_;
                public bool HasAudioLevel {
                  get { return hasAudioLevel; }
                }
                public double AudioLevel {
                  get { return audioLevel_; }
                }

                public const int TagFieldNumber = 8;
                private bool hasTag;
                private string tag_ = "";
                public bool HasTag {
                  get { return hasTag; }
                }
                public string Tag {
                  get { return tag_; }
                }

                public override bool IsInitialized {
                  get {
                    return true;
                  }
                }

                public override void WriteTo(pb::ICodedOutputStream output) {
                  int size = SerializedSize;
                  string[] field_names = _clipTypeFieldNames;
                  if (hasPath) {
                    output.WriteString(1, field_names[5], Path);
                  }
                  if (hasClipin) {
                    output.WriteDouble(2, field_names[2], Clipin);
                  }
                  if (hasClipout) {
                    output.WriteDouble(3, field_names[3], Clipout);
                  }
                  if (hasAlias) {
                    output.WriteString(4, field_names[0], Alias);
                  }
                  if (hasComment) {
                    output.WriteString(5, field_names[4], Comment);
                  }
                  if (hasSpeed) {
                    output.WriteDouble(6, field_names[6], Speed);
                  }
                  if (hasAudioLevel) {
                    output.WriteDouble(7, field_names[1], AudioLevel);
                  }
                  if (hasTag) {
                    output.WriteString(8, field_names[7], Tag);
                  }
                }

                private int memoizedSerializedSize = -1;
                public override int SerializedSize {
                  get {
                    int size = memoizedSerializedSize;
                    if (size != -1) return size;

                    size = 0;
                    if (hasPath) {
                      size += pb::CodedOutputStream.ComputeStringSize(1, Path);
                    }
                    if (hasClipin) {
                      size += pb::CodedOutputStream.ComputeDoubleSize(2, Clipin);
                    }
                    if (hasClipout) {
                      size += pb::CodedOutputStream.ComputeDoubleSize(3, Clipout);
                    }
                    if (hasAlias) {
                      size += pb::CodedOutputStream.ComputeStringSize(4, Alias);
                    }
                    if (hasComment) {
                      size += pb::CodedOutputStream.ComputeStringSize(5, Comment);
                    }
                    if (hasSpeed) {
                      size += pb::CodedOutputStream.ComputeDoubleSize(6, Speed);
                    }
                    if (hasAudioLevel) {
                      size += pb::CodedOutputStream.ComputeDoubleSize(7, AudioLevel);
                    }
                    if (hasTag) {
                      size += pb::CodedOutputStream.ComputeStringSize(8, Tag);
                    }
                    memoizedSerializedSize = size;
                    return size;
                  }
                }

                public override int GetHashCode() {
                  int hash = GetType().GetHashCode();
                  if (hasPath) hash ^= path_.GetHashCode();
                  if (hasClipin) hash ^= clipin_.GetHashCode();
                  if (hasClipout) hash ^= clipout_.GetHashCode();
                  if (hasAlias) hash ^= alias_.GetHashCode();
                  if (hasComment) hash ^= comment_.GetHashCode();
                  if (hasSpeed) hash ^= speed_.GetHashCode();
                  if (hasAudioLevel) hash ^= audioLevel_.GetHashCode();
                  if (hasTag) hash ^= tag_.GetHashCode();
                  return hash;
                }

                public override bool Equals(object obj) {
                  clip_type other = obj as clip_type;
                  if (other == null) return false;
                  if (hasPath != other.hasPath || (hasPath && !path_.Equals(other.path_))) return false;
                  if (hasClipin != other.hasClipin || (hasClipin && !clipin_.Equals(other.clipin_))) return false;
                  if (hasClipout != other.hasClipout || (hasClipout && !clipout_.Equals(other.clipout_))) return false;
                  if (hasAlias != other.hasAlias || (hasAlias && !alias_.Equals(other.alias_))) return false;
                  if (hasComment != other.hasComment || (hasComment && !comment_.Equals(other.comment_))) return false;
                  if (hasSpeed != other.hasSpeed || (hasSpeed && !speed_.Equals(other.speed_))) return false;
                  if (hasAudioLevel != other.hasAudioLevel || (hasAudioLevel && !audioLevel_.Equals(other.audioLevel_))) return false;
                  if (hasTag != other.hasTag || (hasTag && !tag_.Equals(other.tag_))) return false;
                  return true;
                }

                public override void PrintTo(global::System.IO.TextWriter writer) {
                  PrintField("path", hasPath, path_, writer);
                  PrintField("clipin", hasClipin, clipin_, writer);
                  PrintField("clipout", hasClipout, clipout_, writer);
                  PrintField("alias", hasAlias, alias_, writer);
                  PrintField("comment", hasComment, comment_, writer);
                  PrintField("speed", hasSpeed, speed_, writer);
                  PrintField("audio_level", hasAudioLevel, audioLevel_, writer);
                  PrintField("tag", hasTag, tag_, writer);
                }

                public static clip_type ParseFrom(pb::ByteString data) {
                  return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static clip_type ParseFrom(byte[] data) {
                  return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static clip_type ParseFrom(global::System.IO.Stream input) {
                  return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                public static clip_type ParseFrom(pb::ICodedInputStream input) {
                  return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                private clip_type MakeReadOnly() {
                  return this;
                }

                public static Builder CreateBuilder() { return new Builder(); }
                public override Builder ToBuilder() { return CreateBuilder(this); }
                public override Builder CreateBuilderForType() { return new Builder(); }
                public static Builder CreateBuilder(clip_type prototype) {
                  return new Builder(prototype);
                }

                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public sealed partial class Builder : pb::GeneratedBuilderLite<clip_type, Builder> {
                  protected override Builder ThisBuilder {
                    get { return this; }
                  }
                  public Builder() {
                    result = DefaultInstance;
                    resultIsReadOnly = true;
                  }
                  internal Builder(clip_type cloneFrom) {
                    result = cloneFrom;
                    resultIsReadOnly = true;
                  }

                  private bool resultIsReadOnly;
                  private clip_type result;

                  private clip_type PrepareBuilder() {
                    if (resultIsReadOnly) {
                      clip_type original = result;
                      result = new clip_type();
                      resultIsReadOnly = false;
                      MergeFrom(original);
                    }
                    return result;
                  }

                  public override bool IsInitialized {
                    get { return result.IsInitialized; }
                  }

                  protected override clip_type MessageBeingBuilt {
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

                  public override clip_type DefaultInstanceForType {
                    get { return global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type.DefaultInstance; }
                  }

                  public override clip_type BuildPartial() {
                    if (resultIsReadOnly) {
                      return result;
                    }
                    resultIsReadOnly = true;
                    return result.MakeReadOnly();
                  }

                  public override Builder MergeFrom(pb::IMessageLite other) {
                    if (other is clip_type) {
                      return MergeFrom((clip_type) other);
                    } else {
                      base.MergeFrom(other);
                      return this;
                    }
                  }

                  public override Builder MergeFrom(clip_type other) {
                    if (other == global::FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.clip_type.DefaultInstance) return this;
                    PrepareBuilder();
                    if (other.HasPath) {
                      Path = other.Path;
                    }
                    if (other.HasClipin) {
                      Clipin = other.Clipin;
                    }
                    if (other.HasClipout) {
                      Clipout = other.Clipout;
                    }
                    if (other.HasAlias) {
                      Alias = other.Alias;
                    }
                    if (other.HasComment) {
                      Comment = other.Comment;
                    }
                    if (other.HasSpeed) {
                      Speed = other.Speed;
                    }
                    if (other.HasAudioLevel) {
                      AudioLevel = other.AudioLevel;
                    }
                    if (other.HasTag) {
                      Tag = other.Tag;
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
                        int field_ordinal = global::System.Array.BinarySearch(_clipTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                        if(field_ordinal >= 0)
                          tag = _clipTypeFieldTags[field_ordinal];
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
                          result.hasPath = input.ReadString(ref result.path_);
                          break;
                        }
                        case 17: {
                          result.hasClipin = input.ReadDouble(ref result.clipin_);
                          break;
                        }
                        case 25: {
                          result.hasClipout = input.ReadDouble(ref result.clipout_);
                          break;
                        }
                        case 34: {
                          result.hasAlias = input.ReadString(ref result.alias_);
                          break;
                        }
                        case 42: {
                          result.hasComment = input.ReadString(ref result.comment_);
                          break;
                        }
                        case 49: {
                          result.hasSpeed = input.ReadDouble(ref result.speed_);
                          break;
                        }
                        case 57: {
                          result.hasAudioLevel = input.ReadDouble(ref result.audioLevel_);
                          break;
                        }
                        case 66: {
                          result.hasTag = input.ReadString(ref result.tag_);
                          break;
                        }
                      }
                    }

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

                  public bool HasClipin {
                    get { return result.hasClipin; }
                  }
                  public double Clipin {
                    get { return result.Clipin; }
                    set { SetClipin(value); }
                  }
                  public Builder SetClipin(double value) {
                    PrepareBuilder();
                    result.hasClipin = true;
                    result.clipin_ = value;
                    return this;
                  }
                  public Builder ClearClipin() {
                    PrepareBuilder();
                    result.hasClipin = false;
                    result.clipin_ = 0D;
                    return this;
                  }

                  public bool HasClipout {
                    get { return result.hasClipout; }
                  }
                  public double Clipout {
                    get { return result.Clipout; }
                    set { SetClipout(value); }
                  }
                  public Builder SetClipout(double value) {
                    PrepareBuilder();
                    result.hasClipout = true;
                    result.clipout_ = value;
                    return this;
                  }
                  public Builder ClearClipout() {
                    PrepareBuilder();
                    result.hasClipout = false;
                    result.clipout_ = 0D;
                    return this;
                  }

                  public bool HasAlias {
                    get { return result.hasAlias; }
                  }
                  public string Alias {
                    get { return result.Alias; }
                    set { SetAlias(value); }
                  }
                  public Builder SetAlias(string value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasAlias = true;
                    result.alias_ = value;
                    return this;
                  }
                  public Builder ClearAlias() {
                    PrepareBuilder();
                    result.hasAlias = false;
                    result.alias_ = "";
                    return this;
                  }

                  public bool HasComment {
                    get { return result.hasComment; }
                  }
                  public string Comment {
                    get { return result.Comment; }
                    set { SetComment(value); }
                  }
                  public Builder SetComment(string value) {
                    pb::ThrowHelper.ThrowIfNull(value, "value");
                    PrepareBuilder();
                    result.hasComment = true;
                    result.comment_ = value;
                    return this;
                  }
                  public Builder ClearComment() {
                    PrepareBuilder();
                    result.hasComment = false;
                    result.comment_ = "";
                    return this;
                  }

                  public bool HasSpeed {
                    get { return result.hasSpeed; }
                  }
                  public double Speed {
                    get { return result.Speed; }
                    set { SetSpeed(value); }
                  }
                  public Builder SetSpeed(double value) {
                    PrepareBuilder();
                    result.hasSpeed = true;
                    result.speed_ = value;
                    return this;
                  }
                  public Builder ClearSpeed() {
                    PrepareBuilder();
                    result.hasSpeed = false;
                    result.speed_ = 0D;
                    return this;
                  }

                  public bool HasAudioLevel {
                    get { return result.hasAudioLevel; }
                  }
                  public double AudioLevel {
                    get { return result.AudioLevel; }
                    set { SetAudioLevel(value); }
                  }
                  public Builder SetAudioLevel(double value) {
                    PrepareBuilder();
                    result.hasAudioLevel = true;
                    result.audioLevel_ = value;
                    return this;
                  }
                  public Builder ClearAudioLevel() {
                    PrepareBuilder();
                    result.hasAudioLevel = false;
                    result.audioLevel_ = 0D;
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

                }
                static clip_type() {
                  object.ReferenceEquals(global::FrameWork.Data.DDR.DDRAllDdrs.Descriptor, null);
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
