#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.WDM.Settings {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class WDMSettingsConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static WDMSettingsConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "tally_watermark_enabled", "tally_watermark_path" };
    private static readonly uint[] _configurationFieldTags = new uint[] { 8, 18 };
    public static configuration DefaultInstance {
      get { return defaultInstance; }
    }

    public override configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override configuration ThisMessage {
      get { return this; }
    }

    public const int TallyWatermarkEnabledFieldNumber = 1;
    private bool hasTallyWatermarkEnabled;
    private bool tallyWatermarkEnabled_;
    public bool HasTallyWatermarkEnabled {
      get { return hasTallyWatermarkEnabled; }
    }
    public bool TallyWatermarkEnabled {
      get { return tallyWatermarkEnabled_; }
    }

    public const int TallyWatermarkPathFieldNumber = 2;
    private bool hasTallyWatermarkPath;
    private string tallyWatermarkPath_ = "";
    public bool HasTallyWatermarkPath {
      get { return hasTallyWatermarkPath; }
    }
    public string TallyWatermarkPath {
      get { return tallyWatermarkPath_; }
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (hasTallyWatermarkEnabled) {
        output.WriteBool(1, field_names[0], TallyWatermarkEnabled);
      }
      if (hasTallyWatermarkPath) {
        output.WriteString(2, field_names[1], TallyWatermarkPath);
      }
    }

    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;

        size = 0;
        if (hasTallyWatermarkEnabled) {
          size += pb::CodedOutputStream.ComputeBoolSize(1, TallyWatermarkEnabled);
        }
        if (hasTallyWatermarkPath) {
          size += pb::CodedOutputStream.ComputeStringSize(2, TallyWatermarkPath);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasTallyWatermarkEnabled) hash ^= tallyWatermarkEnabled_.GetHashCode();
      if (hasTallyWatermarkPath) hash ^= tallyWatermarkPath_.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if (hasTallyWatermarkEnabled != other.hasTallyWatermarkEnabled || (hasTallyWatermarkEnabled && !tallyWatermarkEnabled_.Equals(other.tallyWatermarkEnabled_))) return false;
      if (hasTallyWatermarkPath != other.hasTallyWatermarkPath || (hasTallyWatermarkPath && !tallyWatermarkPath_.Equals(other.tallyWatermarkPath_))) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("tally_watermark_enabled", hasTallyWatermarkEnabled, tallyWatermarkEnabled_, writer);
      PrintField("tally_watermark_path", hasTallyWatermarkPath, tallyWatermarkPath_, writer);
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
        get { return global::FrameWork.Data.WDM.Settings.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.WDM.Settings.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasTallyWatermarkEnabled) {
          TallyWatermarkEnabled = other.TallyWatermarkEnabled;
        }
        if (other.HasTallyWatermarkPath) {
          TallyWatermarkPath = other.TallyWatermarkPath;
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
            case 8: {
              result.hasTallyWatermarkEnabled = input.ReadBool(ref result.tallyWatermarkEnabled_);
              break;
            }
            case 18: {
              result.hasTallyWatermarkPath = input.ReadString(ref result.tallyWatermarkPath_);
              break;
            }
          }
        }

        return this;
      }


      public bool HasTallyWatermarkEnabled {
        get { return result.hasTallyWatermarkEnabled; }
      }
      public bool TallyWatermarkEnabled {
        get { return result.TallyWatermarkEnabled; }
        set { SetTallyWatermarkEnabled(value); }
      }
      public Builder SetTallyWatermarkEnabled(bool value) {
        PrepareBuilder();
        result.hasTallyWatermarkEnabled = true;
        result.tallyWatermarkEnabled_ = value;
        return this;
      }
      public Builder ClearTallyWatermarkEnabled() {
        PrepareBuilder();
        result.hasTallyWatermarkEnabled = false;
        result.tallyWatermarkEnabled_ = false;
        return this;
      }

      public bool HasTallyWatermarkPath {
        get { return result.hasTallyWatermarkPath; }
      }
      public string TallyWatermarkPath {
        get { return result.TallyWatermarkPath; }
        set { SetTallyWatermarkPath(value); }
      }
      public Builder SetTallyWatermarkPath(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasTallyWatermarkPath = true;
        result.tallyWatermarkPath_ = value;
        return this;
      }
      public Builder ClearTallyWatermarkPath() {
        PrepareBuilder();
        result.hasTallyWatermarkPath = false;
        result.tallyWatermarkPath_ = "";
        return this;
      }

    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.WDM.Settings.WDMSettingsConfiguration.Descriptor, null);
    }

  }

  #endregion

}

#endregion Designer generated code
