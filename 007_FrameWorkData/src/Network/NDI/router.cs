#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Network.NDI {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class NetworkNDIRouter {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static NetworkNDIRouter() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class router : pb::GeneratedMessageLite<router, router.Builder> {
    private router() { }
    private static readonly router defaultInstance = new router().MakeReadOnly();
    private static readonly string[] _routerFieldNames = new string[] { "receiver", "repeated_change_time" };
    private static readonly uint[] _routerFieldTags = new uint[] { 10, 16 };
    public static router DefaultInstance {
      get { return defaultInstance; }
    }

    public override router DefaultInstanceForType {
      get { return DefaultInstance; }
    }

    protected override router ThisMessage {
      get { return this; }
    }

    public const int ReceiverFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Network.NDI.router.Types.receiver_type> receiver_ = new pbc::PopsicleList<global::FrameWork.Data.Network.NDI.router.Types.receiver_type>();
    public scg::IList<global::FrameWork.Data.Network.NDI.router.Types.receiver_type> ReceiverList {
      get { return receiver_; }
    }
    public int ReceiverCount {
      get { return receiver_.Count; }
    }
    public global::FrameWork.Data.Network.NDI.router.Types.receiver_type GetReceiver(int index) {
      return receiver_[index];
    }

    public const int RepeatedChangeTimeFieldNumber = 2;
    private bool hasRepeatedChangeTime;
    private long repeatedChangeTime_;
    public bool HasRepeatedChangeTime {
      get { return hasRepeatedChangeTime; }
    }
    public long RepeatedChangeTime {
      get { return repeatedChangeTime_; }
    }

    public override bool IsInitialized {
      get {
        return true;
      }
    }

    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _routerFieldNames;
      if (receiver_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], receiver_);
      }
      if (hasRepeatedChangeTime) {
        output.WriteInt64(2, field_names[1], RepeatedChangeTime);
      }
    }

    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;

        size = 0;
        foreach (global::FrameWork.Data.Network.NDI.router.Types.receiver_type element in ReceiverList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        if (hasRepeatedChangeTime) {
          size += pb::CodedOutputStream.ComputeInt64Size(2, RepeatedChangeTime);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }

    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Network.NDI.router.Types.receiver_type i in receiver_)
        hash ^= i.GetHashCode();
      if (hasRepeatedChangeTime) hash ^= repeatedChangeTime_.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      router other = obj as router;
      if (other == null) return false;
      if(receiver_.Count != other.receiver_.Count) return false;
      for (int ix=0; ix < receiver_.Count; ix++)
        if(!receiver_[ix].Equals(other.receiver_[ix])) return false;
      if (hasRepeatedChangeTime != other.hasRepeatedChangeTime || (hasRepeatedChangeTime && !repeatedChangeTime_.Equals(other.repeatedChangeTime_))) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("receiver", receiver_, writer);
      PrintField("repeated_change_time", hasRepeatedChangeTime, repeatedChangeTime_, writer);
    }

    public static router ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static router ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static router ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static router ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static router ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static router ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static router ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static router ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static router ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static router ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private router MakeReadOnly() {
      receiver_.MakeReadOnly();
      return this;
    }

    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(router prototype) {
      return new Builder(prototype);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<router, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(router cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      private bool resultIsReadOnly;
      private router result;

      private router PrepareBuilder() {
        if (resultIsReadOnly) {
          router original = result;
          result = new router();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }

      protected override router MessageBeingBuilt {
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

      public override router DefaultInstanceForType {
        get { return global::FrameWork.Data.Network.NDI.router.DefaultInstance; }
      }

      public override router BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }

      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is router) {
          return MergeFrom((router) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }

      public override Builder MergeFrom(router other) {
        if (other == global::FrameWork.Data.Network.NDI.router.DefaultInstance) return this;
        PrepareBuilder();
        if (other.receiver_.Count != 0) {
          result.receiver_.Add(other.receiver_);
        }
        if (other.HasRepeatedChangeTime) {
          RepeatedChangeTime = other.RepeatedChangeTime;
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
            int field_ordinal = global::System.Array.BinarySearch(_routerFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _routerFieldTags[field_ordinal];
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
              input.ReadMessageArray(tag, field_name, result.receiver_, global::FrameWork.Data.Network.NDI.router.Types.receiver_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 16: {
              result.hasRepeatedChangeTime = input.ReadInt64(ref result.repeatedChangeTime_);
              break;
            }
          }
        }

        return this;
      }


      public pbc::IPopsicleList<global::FrameWork.Data.Network.NDI.router.Types.receiver_type> ReceiverList {
        get { return PrepareBuilder().receiver_; }
      }
      public int ReceiverCount {
        get { return result.ReceiverCount; }
      }
      public global::FrameWork.Data.Network.NDI.router.Types.receiver_type GetReceiver(int index) {
        return result.GetReceiver(index);
      }
      public Builder SetReceiver(int index, global::FrameWork.Data.Network.NDI.router.Types.receiver_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.receiver_[index] = value;
        return this;
      }
      public Builder SetReceiver(int index, global::FrameWork.Data.Network.NDI.router.Types.receiver_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.receiver_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddReceiver(global::FrameWork.Data.Network.NDI.router.Types.receiver_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.receiver_.Add(value);
        return this;
      }
      public Builder AddReceiver(global::FrameWork.Data.Network.NDI.router.Types.receiver_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.receiver_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeReceiver(scg::IEnumerable<global::FrameWork.Data.Network.NDI.router.Types.receiver_type> values) {
        PrepareBuilder();
        result.receiver_.Add(values);
        return this;
      }
      public Builder ClearReceiver() {
        PrepareBuilder();
        result.receiver_.Clear();
        return this;
      }

      public bool HasRepeatedChangeTime {
        get { return result.hasRepeatedChangeTime; }
      }
      public long RepeatedChangeTime {
        get { return result.RepeatedChangeTime; }
        set { SetRepeatedChangeTime(value); }
      }
      public Builder SetRepeatedChangeTime(long value) {
        PrepareBuilder();
        result.hasRepeatedChangeTime = true;
        result.repeatedChangeTime_ = value;
        return this;
      }
      public Builder ClearRepeatedChangeTime() {
        PrepareBuilder();
        result.hasRepeatedChangeTime = false;
        result.repeatedChangeTime_ = 0;
        return this;
      }

    }
    static router() {
      object.ReferenceEquals(global::FrameWork.Data.Network.NDI.NetworkNDIRouter.Descriptor, null);
    }

    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class rx_id_type : pb::GeneratedMessageLite<rx_id_type, rx_id_type.Builder> {
        private rx_id_type() { }
        private static readonly rx_id_type defaultInstance = new rx_id_type().MakeReadOnly();
        private static readonly string[] _rxIdTypeFieldNames = new string[] { "name" };
        private static readonly uint[] _rxIdTypeFieldTags = new uint[] { 10 };
        public static rx_id_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override rx_id_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override rx_id_type ThisMessage {
          get { return this; }
        }

        public const int NameFieldNumber = 1;
        private bool hasName;
        private string name_ = "";
        public bool HasName {
          get { return hasName; }
        }
        public string Name {
          get { return name_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _rxIdTypeFieldNames;
          if (hasName) {
            output.WriteString(1, field_names[0], Name);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasName) {
              size += pb::CodedOutputStream.ComputeStringSize(1, Name);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasName) hash ^= name_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          rx_id_type other = obj as rx_id_type;
          if (other == null) return false;
          if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("name", hasName, name_, writer);
        }

        public static rx_id_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static rx_id_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static rx_id_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static rx_id_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static rx_id_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static rx_id_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static rx_id_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static rx_id_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static rx_id_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static rx_id_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private rx_id_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(rx_id_type prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<rx_id_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(rx_id_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private rx_id_type result;

          private rx_id_type PrepareBuilder() {
            if (resultIsReadOnly) {
              rx_id_type original = result;
              result = new rx_id_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override rx_id_type MessageBeingBuilt {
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

          public override rx_id_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.DefaultInstance; }
          }

          public override rx_id_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is rx_id_type) {
              return MergeFrom((rx_id_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(rx_id_type other) {
            if (other == global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasName) {
              Name = other.Name;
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
                int field_ordinal = global::System.Array.BinarySearch(_rxIdTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _rxIdTypeFieldTags[field_ordinal];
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
                  result.hasName = input.ReadString(ref result.name_);
                  break;
                }
              }
            }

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

        }
        static rx_id_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NDI.NetworkNDIRouter.Descriptor, null);
        }

      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class rx_basic_nfo_type : pb::GeneratedMessageLite<rx_basic_nfo_type, rx_basic_nfo_type.Builder> {
        private rx_basic_nfo_type() { }
        private static readonly rx_basic_nfo_type defaultInstance = new rx_basic_nfo_type().MakeReadOnly();
        private static readonly string[] _rxBasicNfoTypeFieldNames = new string[] { "for_audio", "for_video", "wanted_sender" };
        private static readonly uint[] _rxBasicNfoTypeFieldTags = new uint[] { 16, 8, 26 };
        public static rx_basic_nfo_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override rx_basic_nfo_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override rx_basic_nfo_type ThisMessage {
          get { return this; }
        }

        public const int ForVideoFieldNumber = 1;
        private bool hasForVideo;
        private bool forVideo_;
        public bool HasForVideo {
          get { return hasForVideo; }
        }
        public bool ForVideo {
          get { return forVideo_; }
        }

        public const int ForAudioFieldNumber = 2;
        private bool hasForAudio;
        private bool forAudio_;
        public bool HasForAudio {
          get { return hasForAudio; }
        }
        public bool ForAudio {
          get { return forAudio_; }
        }

        public const int WantedSenderFieldNumber = 3;
        private bool hasWantedSender;
        private string wantedSender_ = "";
        public bool HasWantedSender {
          get { return hasWantedSender; }
        }
        public string WantedSender {
          get { return wantedSender_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _rxBasicNfoTypeFieldNames;
          if (hasForVideo) {
            output.WriteBool(1, field_names[1], ForVideo);
          }
          if (hasForAudio) {
            output.WriteBool(2, field_names[0], ForAudio);
          }
          if (hasWantedSender) {
            output.WriteString(3, field_names[2], WantedSender);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasForVideo) {
              size += pb::CodedOutputStream.ComputeBoolSize(1, ForVideo);
            }
            if (hasForAudio) {
              size += pb::CodedOutputStream.ComputeBoolSize(2, ForAudio);
            }
            if (hasWantedSender) {
              size += pb::CodedOutputStream.ComputeStringSize(3, WantedSender);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasForVideo) hash ^= forVideo_.GetHashCode();
          if (hasForAudio) hash ^= forAudio_.GetHashCode();
          if (hasWantedSender) hash ^= wantedSender_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          rx_basic_nfo_type other = obj as rx_basic_nfo_type;
          if (other == null) return false;
          if (hasForVideo != other.hasForVideo || (hasForVideo && !forVideo_.Equals(other.forVideo_))) return false;
          if (hasForAudio != other.hasForAudio || (hasForAudio && !forAudio_.Equals(other.forAudio_))) return false;
          if (hasWantedSender != other.hasWantedSender || (hasWantedSender && !wantedSender_.Equals(other.wantedSender_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("for_video", hasForVideo, forVideo_, writer);
          PrintField("for_audio", hasForAudio, forAudio_, writer);
          PrintField("wanted_sender", hasWantedSender, wantedSender_, writer);
        }

        public static rx_basic_nfo_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static rx_basic_nfo_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static rx_basic_nfo_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static rx_basic_nfo_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static rx_basic_nfo_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static rx_basic_nfo_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static rx_basic_nfo_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static rx_basic_nfo_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static rx_basic_nfo_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static rx_basic_nfo_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private rx_basic_nfo_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(rx_basic_nfo_type prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<rx_basic_nfo_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(rx_basic_nfo_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private rx_basic_nfo_type result;

          private rx_basic_nfo_type PrepareBuilder() {
            if (resultIsReadOnly) {
              rx_basic_nfo_type original = result;
              result = new rx_basic_nfo_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override rx_basic_nfo_type MessageBeingBuilt {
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

          public override rx_basic_nfo_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.DefaultInstance; }
          }

          public override rx_basic_nfo_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is rx_basic_nfo_type) {
              return MergeFrom((rx_basic_nfo_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(rx_basic_nfo_type other) {
            if (other == global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasForVideo) {
              ForVideo = other.ForVideo;
            }
            if (other.HasForAudio) {
              ForAudio = other.ForAudio;
            }
            if (other.HasWantedSender) {
              WantedSender = other.WantedSender;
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
                int field_ordinal = global::System.Array.BinarySearch(_rxBasicNfoTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _rxBasicNfoTypeFieldTags[field_ordinal];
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
                  result.hasForVideo = input.ReadBool(ref result.forVideo_);
                  break;
                }
                case 16: {
                  result.hasForAudio = input.ReadBool(ref result.forAudio_);
                  break;
                }
                case 26: {
                  result.hasWantedSender = input.ReadString(ref result.wantedSender_);
                  break;
                }
              }
            }

            return this;
          }


          public bool HasForVideo {
            get { return result.hasForVideo; }
          }
          public bool ForVideo {
            get { return result.ForVideo; }
            set { SetForVideo(value); }
          }
          public Builder SetForVideo(bool value) {
            PrepareBuilder();
            result.hasForVideo = true;
            result.forVideo_ = value;
            return this;
          }
          public Builder ClearForVideo() {
            PrepareBuilder();
            result.hasForVideo = false;
            result.forVideo_ = false;
            return this;
          }

          public bool HasForAudio {
            get { return result.hasForAudio; }
          }
          public bool ForAudio {
            get { return result.ForAudio; }
            set { SetForAudio(value); }
          }
          public Builder SetForAudio(bool value) {
            PrepareBuilder();
            result.hasForAudio = true;
            result.forAudio_ = value;
            return this;
          }
          public Builder ClearForAudio() {
            PrepareBuilder();
            result.hasForAudio = false;
            result.forAudio_ = false;
            return this;
          }

          public bool HasWantedSender {
            get { return result.hasWantedSender; }
          }
          public string WantedSender {
            get { return result.WantedSender; }
            set { SetWantedSender(value); }
          }
          public Builder SetWantedSender(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasWantedSender = true;
            result.wantedSender_ = value;
            return this;
          }
          public Builder ClearWantedSender() {
            PrepareBuilder();
            result.hasWantedSender = false;
            result.wantedSender_ = "";
            return this;
          }

        }
        static rx_basic_nfo_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NDI.NetworkNDIRouter.Descriptor, null);
        }

      }
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class receiver_type : pb::GeneratedMessageLite<receiver_type, receiver_type.Builder> {
        private receiver_type() { }
        private static readonly receiver_type defaultInstance = new receiver_type().MakeReadOnly();
        private static readonly string[] _receiverTypeFieldNames = new string[] { "rx_basic_nfo", "rx_id" };
        private static readonly uint[] _receiverTypeFieldTags = new uint[] { 18, 10 };
        public static receiver_type DefaultInstance {
          get { return defaultInstance; }
        }

        public override receiver_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override receiver_type ThisMessage {
          get { return this; }
        }

        public const int RxIdFieldNumber = 1;
        private bool hasRxId;
        private global::FrameWork.Data.Network.NDI.router.Types.rx_id_type rxId_;
        public bool HasRxId {
          get { return hasRxId; }
        }
        public global::FrameWork.Data.Network.NDI.router.Types.rx_id_type RxId {
          get { return rxId_ ?? global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.DefaultInstance; }
        }

        public const int RxBasicNfoFieldNumber = 2;
        private bool hasRxBasicNfo;
        private global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type rxBasicNfo_;
        public bool HasRxBasicNfo {
          get { return hasRxBasicNfo; }
        }
        public global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type RxBasicNfo {
          get { return rxBasicNfo_ ?? global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.DefaultInstance; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _receiverTypeFieldNames;
          if (hasRxId) {
            output.WriteMessage(1, field_names[1], RxId);
          }
          if (hasRxBasicNfo) {
            output.WriteMessage(2, field_names[0], RxBasicNfo);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasRxId) {
              size += pb::CodedOutputStream.ComputeMessageSize(1, RxId);
            }
            if (hasRxBasicNfo) {
              size += pb::CodedOutputStream.ComputeMessageSize(2, RxBasicNfo);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasRxId) hash ^= rxId_.GetHashCode();
          if (hasRxBasicNfo) hash ^= rxBasicNfo_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          receiver_type other = obj as receiver_type;
          if (other == null) return false;
          if (hasRxId != other.hasRxId || (hasRxId && !rxId_.Equals(other.rxId_))) return false;
          if (hasRxBasicNfo != other.hasRxBasicNfo || (hasRxBasicNfo && !rxBasicNfo_.Equals(other.rxBasicNfo_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("rx_id", hasRxId, rxId_, writer);
          PrintField("rx_basic_nfo", hasRxBasicNfo, rxBasicNfo_, writer);
        }

        public static receiver_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static receiver_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static receiver_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static receiver_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static receiver_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static receiver_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static receiver_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static receiver_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static receiver_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static receiver_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private receiver_type MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(receiver_type prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<receiver_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(receiver_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private receiver_type result;

          private receiver_type PrepareBuilder() {
            if (resultIsReadOnly) {
              receiver_type original = result;
              result = new receiver_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override receiver_type MessageBeingBuilt {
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

          public override receiver_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Network.NDI.router.Types.receiver_type.DefaultInstance; }
          }

          public override receiver_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is receiver_type) {
              return MergeFrom((receiver_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(receiver_type other) {
            if (other == global::FrameWork.Data.Network.NDI.router.Types.receiver_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasRxId) {
              MergeRxId(other.RxId);
            }
            if (other.HasRxBasicNfo) {
              MergeRxBasicNfo(other.RxBasicNfo);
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
                int field_ordinal = global::System.Array.BinarySearch(_receiverTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _receiverTypeFieldTags[field_ordinal];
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
                  global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.Builder subBuilder = global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.CreateBuilder();
                  if (result.hasRxId) {
                    subBuilder.MergeFrom(RxId);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  RxId = subBuilder.BuildPartial();
                  break;
                }
                case 18: {
                  global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.Builder subBuilder = global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.CreateBuilder();
                  if (result.hasRxBasicNfo) {
                    subBuilder.MergeFrom(RxBasicNfo);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  RxBasicNfo = subBuilder.BuildPartial();
                  break;
                }
              }
            }

            return this;
          }


          public bool HasRxId {
            get { return result.hasRxId; }
          }
          public global::FrameWork.Data.Network.NDI.router.Types.rx_id_type RxId {
            get { return result.RxId; }
            set { SetRxId(value); }
          }
          public Builder SetRxId(global::FrameWork.Data.Network.NDI.router.Types.rx_id_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasRxId = true;
            result.rxId_ = value;
            return this;
          }
          public Builder SetRxId(global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasRxId = true;
            result.rxId_ = builderForValue.Build();
            return this;
          }
          public Builder MergeRxId(global::FrameWork.Data.Network.NDI.router.Types.rx_id_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasRxId &&
                result.rxId_ != global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.DefaultInstance) {
                result.rxId_ = global::FrameWork.Data.Network.NDI.router.Types.rx_id_type.CreateBuilder(result.rxId_).MergeFrom(value).BuildPartial();
            } else {
              result.rxId_ = value;
            }
            result.hasRxId = true;
            return this;
          }
          public Builder ClearRxId() {
            PrepareBuilder();
            result.hasRxId = false;
            result.rxId_ = null;
            return this;
          }

          public bool HasRxBasicNfo {
            get { return result.hasRxBasicNfo; }
          }
          public global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type RxBasicNfo {
            get { return result.RxBasicNfo; }
            set { SetRxBasicNfo(value); }
          }
          public Builder SetRxBasicNfo(global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasRxBasicNfo = true;
            result.rxBasicNfo_ = value;
            return this;
          }
          public Builder SetRxBasicNfo(global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasRxBasicNfo = true;
            result.rxBasicNfo_ = builderForValue.Build();
            return this;
          }
          public Builder MergeRxBasicNfo(global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasRxBasicNfo &&
                result.rxBasicNfo_ != global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.DefaultInstance) {
                result.rxBasicNfo_ = global::FrameWork.Data.Network.NDI.router.Types.rx_basic_nfo_type.CreateBuilder(result.rxBasicNfo_).MergeFrom(value).BuildPartial();
            } else {
              result.rxBasicNfo_ = value;
            }
            result.hasRxBasicNfo = true;
            return this;
          }
          public Builder ClearRxBasicNfo() {
            PrepareBuilder();
            result.hasRxBasicNfo = false;
            result.rxBasicNfo_ = null;
            return this;
          }

        }
        static receiver_type() {
          object.ReferenceEquals(global::FrameWork.Data.Network.NDI.NetworkNDIRouter.Descriptor, null);
        }

      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
