#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Playback {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class PlaybackConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static PlaybackConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "players" };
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
    
    public const int PlayersFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.Playback.configuration.Types.player_type> players_ = new pbc::PopsicleList<global::FrameWork.Data.Playback.configuration.Types.player_type>();
    public scg::IList<global::FrameWork.Data.Playback.configuration.Types.player_type> PlayersList {
      get { return players_; }
    }
    public int PlayersCount {
      get { return players_.Count; }
    }
    public global::FrameWork.Data.Playback.configuration.Types.player_type GetPlayers(int index) {
      return players_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (players_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], players_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.Playback.configuration.Types.player_type element in PlayersList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.Playback.configuration.Types.player_type i in players_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if(players_.Count != other.players_.Count) return false;
      for (int ix=0; ix < players_.Count; ix++)
        if(!players_[ix].Equals(other.players_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("players", players_, writer);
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
      players_.MakeReadOnly();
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
        get { return global::FrameWork.Data.Playback.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.Playback.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.players_.Count != 0) {
          result.players_.Add(other.players_);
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
              input.ReadMessageArray(tag, field_name, result.players_, global::FrameWork.Data.Playback.configuration.Types.player_type.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.Playback.configuration.Types.player_type> PlayersList {
        get { return PrepareBuilder().players_; }
      }
      public int PlayersCount {
        get { return result.PlayersCount; }
      }
      public global::FrameWork.Data.Playback.configuration.Types.player_type GetPlayers(int index) {
        return result.GetPlayers(index);
      }
      public Builder SetPlayers(int index, global::FrameWork.Data.Playback.configuration.Types.player_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.players_[index] = value;
        return this;
      }
      public Builder SetPlayers(int index, global::FrameWork.Data.Playback.configuration.Types.player_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.players_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddPlayers(global::FrameWork.Data.Playback.configuration.Types.player_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.players_.Add(value);
        return this;
      }
      public Builder AddPlayers(global::FrameWork.Data.Playback.configuration.Types.player_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.players_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangePlayers(scg::IEnumerable<global::FrameWork.Data.Playback.configuration.Types.player_type> values) {
        PrepareBuilder();
        result.players_.Add(values);
        return this;
      }
      public Builder ClearPlayers() {
        PrepareBuilder();
        result.players_.Clear();
        return this;
      }
    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.Playback.PlaybackConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class player_type : pb::GeneratedMessageLite<player_type, player_type.Builder> {
        private player_type() { }
        private static readonly player_type defaultInstance = new player_type().MakeReadOnly();
        private static readonly string[] _playerTypeFieldNames = new string[] { "audio_destinations", "file_name", "loop", "play", "recue", "resend", "state", "stop", "video_destinations" };
        private static readonly uint[] _playerTypeFieldTags = new uint[] { 18, 26, 48, 32, 56, 64, 74, 40, 10 };
        public static player_type DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override player_type DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override player_type ThisMessage {
          get { return this; }
        }
        
        public const int VideoDestinationsFieldNumber = 1;
        private pbc::PopsicleList<string> videoDestinations_ = new pbc::PopsicleList<string>();
        public scg::IList<string> VideoDestinationsList {
          get { return videoDestinations_; }
        }
        public int VideoDestinationsCount {
          get { return videoDestinations_.Count; }
        }
        public string GetVideoDestinations(int index) {
          return videoDestinations_[index];
        }
        
        public const int AudioDestinationsFieldNumber = 2;
        private pbc::PopsicleList<string> audioDestinations_ = new pbc::PopsicleList<string>();
        public scg::IList<string> AudioDestinationsList {
          get { return audioDestinations_; }
        }
        public int AudioDestinationsCount {
          get { return audioDestinations_.Count; }
        }
        public string GetAudioDestinations(int index) {
          return audioDestinations_[index];
        }
        
        public const int FileNameFieldNumber = 3;
        private bool hasFileName;
        private string fileName_ = "";
        public bool HasFileName {
          get { return hasFileName; }
        }
        public string FileName {
          get { return fileName_; }
        }
        
        public const int PlayFieldNumber = 4;
        private bool hasPlay;
        private bool play_ = false;
        public bool HasPlay {
          get { return hasPlay; }
        }
        public bool Play {
          get { return play_; }
        }
        
        public const int StopFieldNumber = 5;
        private bool hasStop;
        private bool stop_ = false;
        public bool HasStop {
          get { return hasStop; }
        }
        public bool Stop {
          get { return stop_; }
        }
        
        public const int LoopFieldNumber = 6;
        private bool hasLoop;
        private bool loop_ = false;
        public bool HasLoop {
          get { return hasLoop; }
        }
        public bool Loop {
          get { return loop_; }
        }
        
        public const int RecueFieldNumber = 7;
        private bool hasRecue;
        private bool recue_ = false;
        public bool HasRecue {
          get { return hasRecue; }
        }
        public bool Recue {
          get { return recue_; }
        }
        
        public const int ResendFieldNumber = 8;
        private bool hasResend;
        private bool resend_ = false;
        public bool HasResend {
          get { return hasResend; }
        }
        public bool Resend {
          get { return resend_; }
        }
        
        public const int StateFieldNumber = 9;
        private bool hasState;
        private global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type state_;
        public bool HasState {
          get { return hasState; }
        }
        public global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type State {
          get { return state_ ?? global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.DefaultInstance; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _playerTypeFieldNames;
          if (videoDestinations_.Count > 0) {
            output.WriteStringArray(1, field_names[8], videoDestinations_);
          }
          if (audioDestinations_.Count > 0) {
            output.WriteStringArray(2, field_names[0], audioDestinations_);
          }
          if (hasFileName) {
            output.WriteString(3, field_names[1], FileName);
          }
          if (hasPlay) {
            output.WriteBool(4, field_names[3], Play);
          }
          if (hasStop) {
            output.WriteBool(5, field_names[7], Stop);
          }
          if (hasLoop) {
            output.WriteBool(6, field_names[2], Loop);
          }
          if (hasRecue) {
            output.WriteBool(7, field_names[4], Recue);
          }
          if (hasResend) {
            output.WriteBool(8, field_names[5], Resend);
          }
          if (hasState) {
            output.WriteMessage(9, field_names[6], State);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            {
              int dataSize = 0;
              foreach (string element in VideoDestinationsList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 1 * videoDestinations_.Count;
            }
            {
              int dataSize = 0;
              foreach (string element in AudioDestinationsList) {
                dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
              }
              size += dataSize;
              size += 1 * audioDestinations_.Count;
            }
            if (hasFileName) {
              size += pb::CodedOutputStream.ComputeStringSize(3, FileName);
            }
            if (hasPlay) {
              size += pb::CodedOutputStream.ComputeBoolSize(4, Play);
            }
            if (hasStop) {
              size += pb::CodedOutputStream.ComputeBoolSize(5, Stop);
            }
            if (hasLoop) {
              size += pb::CodedOutputStream.ComputeBoolSize(6, Loop);
            }
            if (hasRecue) {
              size += pb::CodedOutputStream.ComputeBoolSize(7, Recue);
            }
            if (hasResend) {
              size += pb::CodedOutputStream.ComputeBoolSize(8, Resend);
            }
            if (hasState) {
              size += pb::CodedOutputStream.ComputeMessageSize(9, State);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          foreach(string i in videoDestinations_)
            hash ^= i.GetHashCode();
          foreach(string i in audioDestinations_)
            hash ^= i.GetHashCode();
          if (hasFileName) hash ^= fileName_.GetHashCode();
          if (hasPlay) hash ^= play_.GetHashCode();
          if (hasStop) hash ^= stop_.GetHashCode();
          if (hasLoop) hash ^= loop_.GetHashCode();
          if (hasRecue) hash ^= recue_.GetHashCode();
          if (hasResend) hash ^= resend_.GetHashCode();
          if (hasState) hash ^= state_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          player_type other = obj as player_type;
          if (other == null) return false;
          if(videoDestinations_.Count != other.videoDestinations_.Count) return false;
          for (int ix=0; ix < videoDestinations_.Count; ix++)
            if(!videoDestinations_[ix].Equals(other.videoDestinations_[ix])) return false;
          if(audioDestinations_.Count != other.audioDestinations_.Count) return false;
          for (int ix=0; ix < audioDestinations_.Count; ix++)
            if(!audioDestinations_[ix].Equals(other.audioDestinations_[ix])) return false;
          if (hasFileName != other.hasFileName || (hasFileName && !fileName_.Equals(other.fileName_))) return false;
          if (hasPlay != other.hasPlay || (hasPlay && !play_.Equals(other.play_))) return false;
          if (hasStop != other.hasStop || (hasStop && !stop_.Equals(other.stop_))) return false;
          if (hasLoop != other.hasLoop || (hasLoop && !loop_.Equals(other.loop_))) return false;
          if (hasRecue != other.hasRecue || (hasRecue && !recue_.Equals(other.recue_))) return false;
          if (hasResend != other.hasResend || (hasResend && !resend_.Equals(other.resend_))) return false;
          if (hasState != other.hasState || (hasState && !state_.Equals(other.state_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("video_destinations", videoDestinations_, writer);
          PrintField("audio_destinations", audioDestinations_, writer);
          PrintField("file_name", hasFileName, fileName_, writer);
          PrintField("play", hasPlay, play_, writer);
          PrintField("stop", hasStop, stop_, writer);
          PrintField("loop", hasLoop, loop_, writer);
          PrintField("recue", hasRecue, recue_, writer);
          PrintField("resend", hasResend, resend_, writer);
          PrintField("state", hasState, state_, writer);
        }
        
        public static player_type ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static player_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static player_type ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static player_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static player_type ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static player_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static player_type ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static player_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static player_type ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static player_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private player_type MakeReadOnly() {
          videoDestinations_.MakeReadOnly();
          audioDestinations_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(player_type prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<player_type, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(player_type cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private player_type result;
          
          private player_type PrepareBuilder() {
            if (resultIsReadOnly) {
              player_type original = result;
              result = new player_type();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override player_type MessageBeingBuilt {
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
          
          public override player_type DefaultInstanceForType {
            get { return global::FrameWork.Data.Playback.configuration.Types.player_type.DefaultInstance; }
          }
          
          public override player_type BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is player_type) {
              return MergeFrom((player_type) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(player_type other) {
            if (other == global::FrameWork.Data.Playback.configuration.Types.player_type.DefaultInstance) return this;
            PrepareBuilder();
            if (other.videoDestinations_.Count != 0) {
              result.videoDestinations_.Add(other.videoDestinations_);
            }
            if (other.audioDestinations_.Count != 0) {
              result.audioDestinations_.Add(other.audioDestinations_);
            }
            if (other.HasFileName) {
              FileName = other.FileName;
            }
            if (other.HasPlay) {
              Play = other.Play;
            }
            if (other.HasStop) {
              Stop = other.Stop;
            }
            if (other.HasLoop) {
              Loop = other.Loop;
            }
            if (other.HasRecue) {
              Recue = other.Recue;
            }
            if (other.HasResend) {
              Resend = other.Resend;
            }
            if (other.HasState) {
              MergeState(other.State);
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
                int field_ordinal = global::System.Array.BinarySearch(_playerTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _playerTypeFieldTags[field_ordinal];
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
                  input.ReadStringArray(tag, field_name, result.videoDestinations_);
                  break;
                }
                case 18: {
                  input.ReadStringArray(tag, field_name, result.audioDestinations_);
                  break;
                }
                case 26: {
                  result.hasFileName = input.ReadString(ref result.fileName_);
                  break;
                }
                case 32: {
                  result.hasPlay = input.ReadBool(ref result.play_);
                  break;
                }
                case 40: {
                  result.hasStop = input.ReadBool(ref result.stop_);
                  break;
                }
                case 48: {
                  result.hasLoop = input.ReadBool(ref result.loop_);
                  break;
                }
                case 56: {
                  result.hasRecue = input.ReadBool(ref result.recue_);
                  break;
                }
                case 64: {
                  result.hasResend = input.ReadBool(ref result.resend_);
                  break;
                }
                case 74: {
                  global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Builder subBuilder = global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.CreateBuilder();
                  if (result.hasState) {
                    subBuilder.MergeFrom(State);
                  }
                  input.ReadMessage(subBuilder, extensionRegistry);
                  State = subBuilder.BuildPartial();
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public pbc::IPopsicleList<string> VideoDestinationsList {
            get { return PrepareBuilder().videoDestinations_; }
          }
          public int VideoDestinationsCount {
            get { return result.VideoDestinationsCount; }
          }
          public string GetVideoDestinations(int index) {
            return result.GetVideoDestinations(index);
          }
          public Builder SetVideoDestinations(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.videoDestinations_[index] = value;
            return this;
          }
          public Builder AddVideoDestinations(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.videoDestinations_.Add(value);
            return this;
          }
          public Builder AddRangeVideoDestinations(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.videoDestinations_.Add(values);
            return this;
          }
          public Builder ClearVideoDestinations() {
            PrepareBuilder();
            result.videoDestinations_.Clear();
            return this;
          }
          
          public pbc::IPopsicleList<string> AudioDestinationsList {
            get { return PrepareBuilder().audioDestinations_; }
          }
          public int AudioDestinationsCount {
            get { return result.AudioDestinationsCount; }
          }
          public string GetAudioDestinations(int index) {
            return result.GetAudioDestinations(index);
          }
          public Builder SetAudioDestinations(int index, string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.audioDestinations_[index] = value;
            return this;
          }
          public Builder AddAudioDestinations(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.audioDestinations_.Add(value);
            return this;
          }
          public Builder AddRangeAudioDestinations(scg::IEnumerable<string> values) {
            PrepareBuilder();
            result.audioDestinations_.Add(values);
            return this;
          }
          public Builder ClearAudioDestinations() {
            PrepareBuilder();
            result.audioDestinations_.Clear();
            return this;
          }
          
          public bool HasFileName {
            get { return result.hasFileName; }
          }
          public string FileName {
            get { return result.FileName; }
            set { SetFileName(value); }
          }
          public Builder SetFileName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasFileName = true;
            result.fileName_ = value;
            return this;
          }
          public Builder ClearFileName() {
            PrepareBuilder();
            result.hasFileName = false;
            result.fileName_ = "";
            return this;
          }
          
          public bool HasPlay {
            get { return result.hasPlay; }
          }
          public bool Play {
            get { return result.Play; }
            set { SetPlay(value); }
          }
          public Builder SetPlay(bool value) {
            PrepareBuilder();
            result.hasPlay = true;
            result.play_ = value;
            return this;
          }
          public Builder ClearPlay() {
            PrepareBuilder();
            result.hasPlay = false;
            result.play_ = false;
            return this;
          }
          
          public bool HasStop {
            get { return result.hasStop; }
          }
          public bool Stop {
            get { return result.Stop; }
            set { SetStop(value); }
          }
          public Builder SetStop(bool value) {
            PrepareBuilder();
            result.hasStop = true;
            result.stop_ = value;
            return this;
          }
          public Builder ClearStop() {
            PrepareBuilder();
            result.hasStop = false;
            result.stop_ = false;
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
          
          public bool HasRecue {
            get { return result.hasRecue; }
          }
          public bool Recue {
            get { return result.Recue; }
            set { SetRecue(value); }
          }
          public Builder SetRecue(bool value) {
            PrepareBuilder();
            result.hasRecue = true;
            result.recue_ = value;
            return this;
          }
          public Builder ClearRecue() {
            PrepareBuilder();
            result.hasRecue = false;
            result.recue_ = false;
            return this;
          }
          
          public bool HasResend {
            get { return result.hasResend; }
          }
          public bool Resend {
            get { return result.Resend; }
            set { SetResend(value); }
          }
          public Builder SetResend(bool value) {
            PrepareBuilder();
            result.hasResend = true;
            result.resend_ = value;
            return this;
          }
          public Builder ClearResend() {
            PrepareBuilder();
            result.hasResend = false;
            result.resend_ = false;
            return this;
          }
          
          public bool HasState {
            get { return result.hasState; }
          }
          public global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type State {
            get { return result.State; }
            set { SetState(value); }
          }
          public Builder SetState(global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasState = true;
            result.state_ = value;
            return this;
          }
          public Builder SetState(global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.hasState = true;
            result.state_ = builderForValue.Build();
            return this;
          }
          public Builder MergeState(global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            if (result.hasState &&
                result.state_ != global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.DefaultInstance) {
                result.state_ = global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.CreateBuilder(result.state_).MergeFrom(value).BuildPartial();
            } else {
              result.state_ = value;
            }
            result.hasState = true;
            return this;
          }
          public Builder ClearState() {
            PrepareBuilder();
            result.hasState = false;
            result.state_ = null;
            return this;
          }
        }
        static player_type() {
          object.ReferenceEquals(global::FrameWork.Data.Playback.PlaybackConfiguration.Descriptor, null);
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed partial class state_type : pb::GeneratedMessageLite<state_type, state_type.Builder> {
            private state_type() { }
            private static readonly state_type defaultInstance = new state_type().MakeReadOnly();
            private static readonly string[] _stateTypeFieldNames = new string[] { "duration", "file_name", "frame_rate", "media_type", "playing", "position", "start_timecode", "timecode" };
            private static readonly uint[] _stateTypeFieldTags = new uint[] { 56, 10, 26, 64, 16, 48, 32, 40 };
            public static state_type DefaultInstance {
              get { return defaultInstance; }
            }
            
            public override state_type DefaultInstanceForType {
              get { return DefaultInstance; }
            }
            
            protected override state_type ThisMessage {
              get { return this; }
            }
            
            public const int FileNameFieldNumber = 1;
            private bool hasFileName;
            private string fileName_ = "";
            public bool HasFileName {
              get { return hasFileName; }
            }
            public string FileName {
              get { return fileName_; }
            }
            
            public const int PlayingFieldNumber = 2;
            private bool hasPlaying;
            private bool playing_ = false;
            public bool HasPlaying {
              get { return hasPlaying; }
            }
            public bool Playing {
              get { return playing_; }
            }
            
            public const int FrameRateFieldNumber = 3;
            private bool hasFrameRate;
            private global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type frameRate_;
            public bool HasFrameRate {
              get { return hasFrameRate; }
            }
            public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type FrameRate {
              get { return frameRate_ ?? global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.DefaultInstance; }
            }
            
            public const int StartTimecodeFieldNumber = 4;
            private bool hasStartTimecode;
            private long startTimecode_ = 0L;
            public bool HasStartTimecode {
              get { return hasStartTimecode; }
            }
            public long StartTimecode {
              get { return startTimecode_; }
            }
            
            public const int TimecodeFieldNumber = 5;
            private bool hasTimecode;
            private long timecode_ = 0L;
            public bool HasTimecode {
              get { return hasTimecode; }
            }
            public long Timecode {
              get { return timecode_; }
            }
            
            public const int PositionFieldNumber = 6;
            private bool hasPosition;
            private long position_ = 0L;
            public bool HasPosition {
              get { return hasPosition; }
            }
            public long Position {
              get { return position_; }
            }
            
            public const int DurationFieldNumber = 7;
            private bool hasDuration;
            private long duration_ = 0L;
            public bool HasDuration {
              get { return hasDuration; }
            }
            public long Duration {
              get { return duration_; }
            }
            
            public const int MediaTypeFieldNumber = 8;
            private bool hasMediaType;
            private global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Types.e_media_type mediaType_ = global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Types.e_media_type.media_type_unknown;
            public bool HasMediaType {
              get { return hasMediaType; }
            }
            public global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Types.e_media_type MediaType {
              get { return mediaType_; }
            }
            
            public override bool IsInitialized {
              get {
                return true;
              }
            }
            
            public override void WriteTo(pb::ICodedOutputStream output) {
              int size = SerializedSize;
              string[] field_names = _stateTypeFieldNames;
              if (hasFileName) {
                output.WriteString(1, field_names[1], FileName);
              }
              if (hasPlaying) {
                output.WriteBool(2, field_names[4], Playing);
              }
              if (hasFrameRate) {
                output.WriteMessage(3, field_names[2], FrameRate);
              }
              if (hasStartTimecode) {
                output.WriteInt64(4, field_names[6], StartTimecode);
              }
              if (hasTimecode) {
                output.WriteInt64(5, field_names[7], Timecode);
              }
              if (hasPosition) {
                output.WriteInt64(6, field_names[5], Position);
              }
              if (hasDuration) {
                output.WriteInt64(7, field_names[0], Duration);
              }
              if (hasMediaType) {
                output.WriteEnum(8, field_names[3], (int) MediaType, MediaType);
              }
            }
            
            private int memoizedSerializedSize = -1;
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;
                
                size = 0;
                if (hasFileName) {
                  size += pb::CodedOutputStream.ComputeStringSize(1, FileName);
                }
                if (hasPlaying) {
                  size += pb::CodedOutputStream.ComputeBoolSize(2, Playing);
                }
                if (hasFrameRate) {
                  size += pb::CodedOutputStream.ComputeMessageSize(3, FrameRate);
                }
                if (hasStartTimecode) {
                  size += pb::CodedOutputStream.ComputeInt64Size(4, StartTimecode);
                }
                if (hasTimecode) {
                  size += pb::CodedOutputStream.ComputeInt64Size(5, Timecode);
                }
                if (hasPosition) {
                  size += pb::CodedOutputStream.ComputeInt64Size(6, Position);
                }
                if (hasDuration) {
                  size += pb::CodedOutputStream.ComputeInt64Size(7, Duration);
                }
                if (hasMediaType) {
                  size += pb::CodedOutputStream.ComputeEnumSize(8, (int) MediaType);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }
            
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              if (hasFileName) hash ^= fileName_.GetHashCode();
              if (hasPlaying) hash ^= playing_.GetHashCode();
              if (hasFrameRate) hash ^= frameRate_.GetHashCode();
              if (hasStartTimecode) hash ^= startTimecode_.GetHashCode();
              if (hasTimecode) hash ^= timecode_.GetHashCode();
              if (hasPosition) hash ^= position_.GetHashCode();
              if (hasDuration) hash ^= duration_.GetHashCode();
              if (hasMediaType) hash ^= mediaType_.GetHashCode();
              return hash;
            }
            
            public override bool Equals(object obj) {
              state_type other = obj as state_type;
              if (other == null) return false;
              if (hasFileName != other.hasFileName || (hasFileName && !fileName_.Equals(other.fileName_))) return false;
              if (hasPlaying != other.hasPlaying || (hasPlaying && !playing_.Equals(other.playing_))) return false;
              if (hasFrameRate != other.hasFrameRate || (hasFrameRate && !frameRate_.Equals(other.frameRate_))) return false;
              if (hasStartTimecode != other.hasStartTimecode || (hasStartTimecode && !startTimecode_.Equals(other.startTimecode_))) return false;
              if (hasTimecode != other.hasTimecode || (hasTimecode && !timecode_.Equals(other.timecode_))) return false;
              if (hasPosition != other.hasPosition || (hasPosition && !position_.Equals(other.position_))) return false;
              if (hasDuration != other.hasDuration || (hasDuration && !duration_.Equals(other.duration_))) return false;
              if (hasMediaType != other.hasMediaType || (hasMediaType && !mediaType_.Equals(other.mediaType_))) return false;
              return true;
            }
            
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("file_name", hasFileName, fileName_, writer);
              PrintField("playing", hasPlaying, playing_, writer);
              PrintField("frame_rate", hasFrameRate, frameRate_, writer);
              PrintField("start_timecode", hasStartTimecode, startTimecode_, writer);
              PrintField("timecode", hasTimecode, timecode_, writer);
              PrintField("position", hasPosition, position_, writer);
              PrintField("duration", hasDuration, duration_, writer);
              PrintField("media_type", hasMediaType, mediaType_, writer);
            }
            
            public static state_type ParseFrom(pb::ByteString data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static state_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static state_type ParseFrom(byte[] data) {
              return CreateBuilder().MergeFrom(data).BuildParsed();
            }
            public static state_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static state_type ParseFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static state_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            public static state_type ParseDelimitedFrom(global::System.IO.Stream input) {
              return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
            }
            public static state_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
            }
            public static state_type ParseFrom(pb::ICodedInputStream input) {
              return CreateBuilder().MergeFrom(input).BuildParsed();
            }
            public static state_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
            }
            private state_type MakeReadOnly() {
              return this;
            }
            
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            public static Builder CreateBuilder(state_type prototype) {
              return new Builder(prototype);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class Builder : pb::GeneratedBuilderLite<state_type, Builder> {
              protected override Builder ThisBuilder {
                get { return this; }
              }
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(state_type cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }
              
              private bool resultIsReadOnly;
              private state_type result;
              
              private state_type PrepareBuilder() {
                if (resultIsReadOnly) {
                  state_type original = result;
                  result = new state_type();
                  resultIsReadOnly = false;
                  MergeFrom(original);
                }
                return result;
              }
              
              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }
              
              protected override state_type MessageBeingBuilt {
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
              
              public override state_type DefaultInstanceForType {
                get { return global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.DefaultInstance; }
              }
              
              public override state_type BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }
              
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is state_type) {
                  return MergeFrom((state_type) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }
              
              public override Builder MergeFrom(state_type other) {
                if (other == global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.DefaultInstance) return this;
                PrepareBuilder();
                if (other.HasFileName) {
                  FileName = other.FileName;
                }
                if (other.HasPlaying) {
                  Playing = other.Playing;
                }
                if (other.HasFrameRate) {
                  MergeFrameRate(other.FrameRate);
                }
                if (other.HasStartTimecode) {
                  StartTimecode = other.StartTimecode;
                }
                if (other.HasTimecode) {
                  Timecode = other.Timecode;
                }
                if (other.HasPosition) {
                  Position = other.Position;
                }
                if (other.HasDuration) {
                  Duration = other.Duration;
                }
                if (other.HasMediaType) {
                  MediaType = other.MediaType;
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
                    int field_ordinal = global::System.Array.BinarySearch(_stateTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _stateTypeFieldTags[field_ordinal];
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
                      result.hasFileName = input.ReadString(ref result.fileName_);
                      break;
                    }
                    case 16: {
                      result.hasPlaying = input.ReadBool(ref result.playing_);
                      break;
                    }
                    case 26: {
                      global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.Builder subBuilder = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.CreateBuilder();
                      if (result.hasFrameRate) {
                        subBuilder.MergeFrom(FrameRate);
                      }
                      input.ReadMessage(subBuilder, extensionRegistry);
                      FrameRate = subBuilder.BuildPartial();
                      break;
                    }
                    case 32: {
                      result.hasStartTimecode = input.ReadInt64(ref result.startTimecode_);
                      break;
                    }
                    case 40: {
                      result.hasTimecode = input.ReadInt64(ref result.timecode_);
                      break;
                    }
                    case 48: {
                      result.hasPosition = input.ReadInt64(ref result.position_);
                      break;
                    }
                    case 56: {
                      result.hasDuration = input.ReadInt64(ref result.duration_);
                      break;
                    }
                    case 64: {
                      object unknown;
                      if(input.ReadEnum(ref result.mediaType_, out unknown)) {
                        result.hasMediaType = true;
                      }
                      break;
                    }
                  }
                }
                
                return this;
              }
              
              
              public bool HasFileName {
                get { return result.hasFileName; }
              }
              public string FileName {
                get { return result.FileName; }
                set { SetFileName(value); }
              }
              public Builder SetFileName(string value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasFileName = true;
                result.fileName_ = value;
                return this;
              }
              public Builder ClearFileName() {
                PrepareBuilder();
                result.hasFileName = false;
                result.fileName_ = "";
                return this;
              }
              
              public bool HasPlaying {
                get { return result.hasPlaying; }
              }
              public bool Playing {
                get { return result.Playing; }
                set { SetPlaying(value); }
              }
              public Builder SetPlaying(bool value) {
                PrepareBuilder();
                result.hasPlaying = true;
                result.playing_ = value;
                return this;
              }
              public Builder ClearPlaying() {
                PrepareBuilder();
                result.hasPlaying = false;
                result.playing_ = false;
                return this;
              }
              
              public bool HasFrameRate {
                get { return result.hasFrameRate; }
              }
              public global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type FrameRate {
                get { return result.FrameRate; }
                set { SetFrameRate(value); }
              }
              public Builder SetFrameRate(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.hasFrameRate = true;
                result.frameRate_ = value;
                return this;
              }
              public Builder SetFrameRate(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.hasFrameRate = true;
                result.frameRate_ = builderForValue.Build();
                return this;
              }
              public Builder MergeFrameRate(global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                if (result.hasFrameRate &&
                    result.frameRate_ != global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.DefaultInstance) {
                    result.frameRate_ = global::FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.frame_rate_type.CreateBuilder(result.frameRate_).MergeFrom(value).BuildPartial();
                } else {
                  result.frameRate_ = value;
                }
                result.hasFrameRate = true;
                return this;
              }
              public Builder ClearFrameRate() {
                PrepareBuilder();
                result.hasFrameRate = false;
                result.frameRate_ = null;
                return this;
              }
              
              public bool HasStartTimecode {
                get { return result.hasStartTimecode; }
              }
              public long StartTimecode {
                get { return result.StartTimecode; }
                set { SetStartTimecode(value); }
              }
              public Builder SetStartTimecode(long value) {
                PrepareBuilder();
                result.hasStartTimecode = true;
                result.startTimecode_ = value;
                return this;
              }
              public Builder ClearStartTimecode() {
                PrepareBuilder();
                result.hasStartTimecode = false;
                result.startTimecode_ = 0L;
                return this;
              }
              
              public bool HasTimecode {
                get { return result.hasTimecode; }
              }
              public long Timecode {
                get { return result.Timecode; }
                set { SetTimecode(value); }
              }
              public Builder SetTimecode(long value) {
                PrepareBuilder();
                result.hasTimecode = true;
                result.timecode_ = value;
                return this;
              }
              public Builder ClearTimecode() {
                PrepareBuilder();
                result.hasTimecode = false;
                result.timecode_ = 0L;
                return this;
              }
              
              public bool HasPosition {
                get { return result.hasPosition; }
              }
              public long Position {
                get { return result.Position; }
                set { SetPosition(value); }
              }
              public Builder SetPosition(long value) {
                PrepareBuilder();
                result.hasPosition = true;
                result.position_ = value;
                return this;
              }
              public Builder ClearPosition() {
                PrepareBuilder();
                result.hasPosition = false;
                result.position_ = 0L;
                return this;
              }
              
              public bool HasDuration {
                get { return result.hasDuration; }
              }
              public long Duration {
                get { return result.Duration; }
                set { SetDuration(value); }
              }
              public Builder SetDuration(long value) {
                PrepareBuilder();
                result.hasDuration = true;
                result.duration_ = value;
                return this;
              }
              public Builder ClearDuration() {
                PrepareBuilder();
                result.hasDuration = false;
                result.duration_ = 0L;
                return this;
              }
              
              public bool HasMediaType {
                get { return result.hasMediaType; }
              }
              public global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Types.e_media_type MediaType {
                get { return result.MediaType; }
                set { SetMediaType(value); }
              }
              public Builder SetMediaType(global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Types.e_media_type value) {
                PrepareBuilder();
                result.hasMediaType = true;
                result.mediaType_ = value;
                return this;
              }
              public Builder ClearMediaType() {
                PrepareBuilder();
                result.hasMediaType = false;
                result.mediaType_ = global::FrameWork.Data.Playback.configuration.Types.player_type.Types.state_type.Types.e_media_type.media_type_unknown;
                return this;
              }
            }
            static state_type() {
              object.ReferenceEquals(global::FrameWork.Data.Playback.PlaybackConfiguration.Descriptor, null);
            }
            
            #region Nested types
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static partial class Types {
              public enum e_media_type {
                media_type_unknown = 0,
                media_type_video = 1,
                media_type_audio = 2,
                media_type_still = 3,
                media_type_title = 4,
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
