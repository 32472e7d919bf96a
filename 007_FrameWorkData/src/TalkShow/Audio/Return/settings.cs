#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.TalkShow.Audio.Return {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class TalkShowAudioReturnSettings {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static TalkShowAudioReturnSettings() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
    private settings() { }
    private static readonly settings defaultInstance = new settings().MakeReadOnly();
    private static readonly string[] _settingsFieldNames = new string[] { "audio_gain_control" };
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

    public const int AudioGainControlFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type> audioGainControl_ = new pbc::PopsicleList<global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type>();
    public scg::IList<global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type> AudioGainControlList {
      get { return audioGainControl_; }
    }
    public int AudioGainControlCount {
      get { return audioGainControl_.Count; }
    }
    public global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type GetAudioGainControl(int index) {
      return audioGainControl_[index];
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _settingsFieldNames;
      if (audioGainControl_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], audioGainControl_);
      }
    }

    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;

        size = 0;
        foreach (global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type element in AudioGainControlList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type i in audioGainControl_)
        hash ^= i.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      settings other = obj as settings;
      if (other == null) return false;
      if(audioGainControl_.Count != other.audioGainControl_.Count) return false;
      for (int ix=0; ix < audioGainControl_.Count; ix++)
        if(!audioGainControl_[ix].Equals(other.audioGainControl_[ix])) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("audio_gain_control", audioGainControl_, writer);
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
      audioGainControl_.MakeReadOnly();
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
        get { return global::FrameWork.Data.TalkShow.Audio.Return.settings.DefaultInstance; }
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
        if (other == global::FrameWork.Data.TalkShow.Audio.Return.settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.audioGainControl_.Count != 0) {
          result.audioGainControl_.Add(other.audioGainControl_);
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
              input.ReadMessageArray(tag, field_name, result.audioGainControl_, global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }

        return this;
      }


      public pbc::IPopsicleList<global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type> AudioGainControlList {
        get { return PrepareBuilder().audioGainControl_; }
      }
      public int AudioGainControlCount {
        get { return result.AudioGainControlCount; }
      }
      public global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type GetAudioGainControl(int index) {
        return result.GetAudioGainControl(index);
      }
      public Builder SetAudioGainControl(int index, global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioGainControl_[index] = value;
        return this;
      }
      public Builder SetAudioGainControl(int index, global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioGainControl_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddAudioGainControl(global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.audioGainControl_.Add(value);
        return this;
      }
      public Builder AddAudioGainControl(global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.audioGainControl_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeAudioGainControl(scg::IEnumerable<global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type> values) {
        PrepareBuilder();
        result.audioGainControl_.Add(values);
        return this;
      }
      public Builder ClearAudioGainControl() {
        PrepareBuilder();
        result.audioGainControl_.Clear();
        return this;
      }

    }
    static settings() {
      object.ReferenceEquals(global::FrameWork.Data.TalkShow.Audio.Return.TalkShowAudioReturnSettings.Descriptor, null);
    }

    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class agc_type : pb::GeneratedMessageLite<agc_type, agc_type.Builder> {
        private agc_type() { }
        private static readonly agc_type defaultInstance = new agc_type().MakeReadOnly();
        private static readonly string[] _agcTypeFieldNames = new string[] { "enabled" };
        private static readonly uint[] _agcTypeFieldTags = new uint[] { 8 };
        public static agc_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override agc_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override agc_type ThisMessage {
          get { return this; }
        }

        public const int EnabledFieldNumber = 1;
        private bool hasEnabled;
        private bool enabled_;
        public bool HasEnabled {
          get { return hasEnabled; }
        }
        public bool Enabled {
          get { return enabled_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _agcTypeFieldNames;
          if (hasEnabled) {
            output.WriteBool(1, field_names[0], Enabled);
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
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasEnabled) hash ^= enabled_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          agc_type other = obj as agc_type;
          if (other == null) return false;
          if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("enabled", hasEnabled, enabled_, writer);
        }

        public static agc_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static agc_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static agc_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static agc_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static agc_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static agc_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static agc_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static agc_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static agc_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static agc_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private agc_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(agc_type prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<agc_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(agc_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private agc_type result;

          private agc_type PrepareBuilder() {
            if (resultIsReadOnly) {
              agc_type original = result;
              result = new agc_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override agc_type MessageBeingBuilt {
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

          public override agc_type DefaultInstanceForType {
            get { return global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.DefaultInstance; }
          }

          public override agc_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is agc_type) {
              return MergeFrom((agc_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(agc_type other) {
            if (other == global::FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasEnabled) {
              Enabled = other.Enabled;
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
                int field_ordinal = global::System.Array.BinarySearch(_agcTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _agcTypeFieldTags[field_ordinal];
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

        }
        static agc_type() {
          object.ReferenceEquals(global::FrameWork.Data.TalkShow.Audio.Return.TalkShowAudioReturnSettings.Descriptor, null);
        }

      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
