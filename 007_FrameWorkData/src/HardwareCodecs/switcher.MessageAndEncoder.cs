#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  public sealed partial class switcher : pb::GeneratedMessageLite<switcher, switcher.Builder> {
    private static readonly switcher defaultInstance = new switcher().MakeReadOnly();

    private static readonly string[] _switcherFieldNames = new string[] {  };

    private static readonly uint[] _switcherFieldTags = new uint[] {  };

    private switcher() { }

    public static switcher DefaultInstance {
      get { return defaultInstance; }
    }

    public override switcher DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override switcher ThisMessage {
      get { return this; }
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _switcherFieldNames;
    }

    private int memoizedSerializedSize = -1;

    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      switcher other = obj as switcher;
      if (other == null) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
    }

    public static switcher ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static switcher ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static switcher ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }

    public static switcher ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }

    public static switcher ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static switcher ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    public static switcher ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }

    public static switcher ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }

    public static switcher ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }

    public static switcher ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }

    private switcher MakeReadOnly() {
      return this;
    }

    public static Builder CreateBuilder() { return new Builder(); }

    public override Builder ToBuilder() { return CreateBuilder(this); }

    public override Builder CreateBuilderForType() { return new Builder(); }

    public static Builder CreateBuilder(switcher prototype) {
      return new Builder(prototype);
    }

    static switcher() {
      object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
    }

    public sealed partial class Builder : pb::GeneratedBuilderLite<switcher, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }

      private bool resultIsReadOnly;

      private switcher result;

      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }

      internal Builder(switcher cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      private switcher PrepareBuilder() {
        if (resultIsReadOnly) {
          switcher original = result;
          result = new switcher();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }

      protected override switcher MessageBeingBuilt {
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

      public override switcher DefaultInstanceForType {
        get { return global::FrameWork.Data.HardwareCodecs.switcher.DefaultInstance; }
      }

      public override switcher BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }

      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is switcher) {
          return MergeFrom((switcher) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      public override Builder MergeFrom(switcher other) {
        if (other == global::FrameWork.Data.HardwareCodecs.switcher.DefaultInstance) return this;
        PrepareBuilder();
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
            int field_ordinal = global::System.Array.BinarySearch(_switcherFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _switcherFieldTags[field_ordinal];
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
          }
        }
        
        return this;
      }

    }
    public static partial class Types {
      public sealed partial class encoder : pb::GeneratedMessageLite<encoder, encoder.Builder> {
        private static readonly encoder defaultInstance = new encoder().MakeReadOnly();

        private static readonly string[] _encoderFieldNames = new string[] {  };

        private static readonly uint[] _encoderFieldTags = new uint[] {  };

        private encoder() { }

        public static encoder DefaultInstance {
          get { return defaultInstance; }
        }

        public override encoder DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override encoder ThisMessage {
          get { return this; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _encoderFieldNames;
        }

        private int memoizedSerializedSize = -1;

        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          encoder other = obj as encoder;
          if (other == null) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
        }

        public static encoder ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static encoder ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static encoder ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }

        public static encoder ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }

        public static encoder ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static encoder ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        public static encoder ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }

        public static encoder ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }

        public static encoder ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }

        public static encoder ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }

        private encoder MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }

        public override Builder ToBuilder() { return CreateBuilder(this); }

        public override Builder CreateBuilderForType() { return new Builder(); }

        public static Builder CreateBuilder(encoder prototype) {
          return new Builder(prototype);
        }

        static encoder() {
          object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
        }

        public sealed partial class Builder : pb::GeneratedBuilderLite<encoder, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }

          private bool resultIsReadOnly;

          private encoder result;

          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }

          internal Builder(encoder cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private encoder PrepareBuilder() {
            if (resultIsReadOnly) {
              encoder original = result;
              result = new encoder();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override encoder MessageBeingBuilt {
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

          public override encoder DefaultInstanceForType {
            get { return global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.DefaultInstance; }
          }

          public override encoder BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is encoder) {
              return MergeFrom((encoder) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(encoder other) {
            if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.DefaultInstance) return this;
            PrepareBuilder();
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
                int field_ordinal = global::System.Array.BinarySearch(_encoderFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _encoderFieldTags[field_ordinal];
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
              }
            }
            
            return this;
          }

        }
        public static partial class Types {
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            private static readonly settings defaultInstance = new settings().MakeReadOnly();

            private static readonly string[] _settingsFieldNames = new string[] { "streams" };

            private static readonly uint[] _settingsFieldTags = new uint[] { 82 };

            private settings() { }

            public static settings DefaultInstance {
              get { return defaultInstance; }
            }

            public override settings DefaultInstanceForType {
              get { return DefaultInstance; }
            }

            protected override settings ThisMessage {
              get { return this; }
            }

            public const int StreamsFieldNumber = 10;

            private pbc::PopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type> streams_ = new pbc::PopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type>();

            public scg::IList<global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type> StreamsList {
              get { return pbc::Lists.AsReadOnly(streams_); }
            }

            public int StreamsCount {
              get { return streams_.Count; }
            }

            public global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type GetStreams(int index) {
              return streams_[index];
            }

            public override bool IsInitialized {
              get {
                return true;
              }
            }

            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _settingsFieldNames;
              if (streams_.Count > 0) {
                output.WriteMessageArray(10, field_names[0], streams_);
              }
            }

            private int memoizedSerializedSize = -1;

            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                foreach (global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type element in StreamsList) {
                  size += pb::CodedOutputStream.ComputeMessageSize(10, element);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              foreach(global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.Types.stream_type i in streams_)
                hash ^= i.GetHashCode();
              return hash;
            }

            public override bool Equals(object obj) {
              settings other = obj as settings;
              if (other == null) return false;
              if(streams_.Count != other.streams_.Count) return false;
              for (int ix=0; ix < streams_.Count; ix++)
                if (!streams_[ix].Equals(other.streams_[ix])) return false;
              return true;
            }

            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("streams", streams_, writer);
            }

            public static settings ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
            }

            public static settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            public static settings ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
            }

            public static settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
            }

            public static settings ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
            }

            public static settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
            }

            private settings MakeReadOnly() {
              streams_.MakeReadOnly();
              return this;
            }

            public static Builder CreateBuilder() { return new Builder(); }

            public override Builder ToBuilder() { return CreateBuilder(this); }

            public override Builder CreateBuilderForType() { return new Builder(); }

            public static Builder CreateBuilder(settings prototype) {
              return new Builder(prototype);
            }

            static settings() {
              object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
            }

            public sealed partial class Builder : pb::GeneratedBuilderLite<settings, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }

              private bool resultIsReadOnly;

              private settings result;

              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }

              internal Builder(settings cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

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
                get { return global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.DefaultInstance; }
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
                if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.encoder.Types.settings.DefaultInstance) return this;
                PrepareBuilder();
                if (other.streams_.Count != 0) {
                  result.streams_.Add(other.streams_);
                }
                return this;
              }

              public override Builder MergeFrom(pb::ICodedInputStream input) {
                return MergeFrom(input, pb::ExtensionRegistry.Empty);
              }

            }
            public static partial class Types {
              public sealed partial class stream_type : pb::GeneratedMessageLite<stream_type, stream_type.Builder> {
                public static partial class Types {
                  public sealed partial class status_type : pb::GeneratedMessageLite<status_type, status_type.Builder> {
                    public sealed partial class Builder : pb::GeneratedBuilderLite<status_type, Builder> {
                      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                        PrepareBuilder();
                        uint tag;
                        string field_name;
                        while (input.ReadTag(out tag, out field_name)) {
                          if(tag == 0 && field_name != null) {
                            int field_ordinal = global::System.Array.BinarySearch(_statusTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                            if(field_ordinal >= 0)
                              tag = _statusTypeFieldTags[field_ordinal];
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
                            case 280: {
                              object unknown;
                              if(input.ReadEnum(ref result.codecStatus_, out unknown)) {
                                result.hasCodecStatus = true;
                              }
                              break;
                            }
                          }
                        }
                        
                        return this;
                      }

                    }
                  }
                }
              }
            }
          }
        }
      }
      public sealed partial class ntrecord : pb::GeneratedMessageLite<ntrecord, ntrecord.Builder> {
        public static partial class Types {
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {
            public static partial class Types {
              public sealed partial class output_type : pb::GeneratedMessageLite<output_type, output_type.Builder> {
                public static partial class Types {
                  public sealed partial class audio_settings_type : pb::GeneratedMessageLite<audio_settings_type, audio_settings_type.Builder> {
                  }
                  public sealed partial class muxer_type : pb::GeneratedMessageLite<muxer_type, muxer_type.Builder> {
                    public static partial class Types {
                      public sealed partial class status_type : pb::GeneratedMessageLite<status_type, status_type.Builder> {
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
  }
}

#endregion Designer generated code
