#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.WebServer.TimeCode {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static partial class WebServerTimeCodeConfiguration {
    internal static readonly object Descriptor;
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static WebServerTimeCodeConfiguration() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "entries" };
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
    
    public const int EntriesFieldNumber = 1;
    private pbc::PopsicleList<global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry> entries_ = new pbc::PopsicleList<global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry>();
    public scg::IList<global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry> EntriesList {
      get { return entries_; }
    }
    public int EntriesCount {
      get { return entries_.Count; }
    }
    public global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry GetEntries(int index) {
      return entries_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (entries_.Count > 0) {
        output.WriteMessageArray(1, field_names[0], entries_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        foreach (global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry element in EntriesList) {
          size += pb::CodedOutputStream.ComputeMessageSize(1, element);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry i in entries_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if(entries_.Count != other.entries_.Count) return false;
      for (int ix=0; ix < entries_.Count; ix++)
        if(!entries_[ix].Equals(other.entries_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("entries", entries_, writer);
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
      entries_.MakeReadOnly();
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
        get { return global::FrameWork.Data.WebServer.TimeCode.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.WebServer.TimeCode.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.entries_.Count != 0) {
          result.entries_.Add(other.entries_);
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
              input.ReadMessageArray(tag, field_name, result.entries_, global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry.DefaultInstance, extensionRegistry);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public pbc::IPopsicleList<global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry> EntriesList {
        get { return PrepareBuilder().entries_; }
      }
      public int EntriesCount {
        get { return result.EntriesCount; }
      }
      public global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry GetEntries(int index) {
        return result.GetEntries(index);
      }
      public Builder SetEntries(int index, global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.entries_[index] = value;
        return this;
      }
      public Builder SetEntries(int index, global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.entries_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddEntries(global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.entries_.Add(value);
        return this;
      }
      public Builder AddEntries(global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.entries_.Add(builderForValue.Build());
        return this;
      }
      public Builder AddRangeEntries(scg::IEnumerable<global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry> values) {
        PrepareBuilder();
        result.entries_.Add(values);
        return this;
      }
      public Builder ClearEntries() {
        PrepareBuilder();
        result.entries_.Clear();
        return this;
      }
    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.WebServer.TimeCode.WebServerTimeCodeConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class entry : pb::GeneratedMessageLite<entry, entry.Builder> {
        private entry() { }
        private static readonly entry defaultInstance = new entry().MakeReadOnly();
        private static readonly string[] _entryTypeFieldNames = new string[] { "framerate", "timecode", "timerid" };
        private static readonly uint[] _entryTypeFieldTags = new uint[] { 25, 16, 8 };
        public static entry DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override entry DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override entry ThisMessage {
          get { return this; }
        }
        
        public const int TimerIdFieldNumber = 1;
        private bool hasTimerId;
        private int timerid_ = -1;
        public bool HasTimerId {
          get { return hasTimerId; }
        }
        public int TimerId {
          get { return timerid_; }
        }
        
        public const int TimecodeFieldNumber = 2;
        private bool hasTimecode;
        private long timecode_ = 0L;
        public bool HasTimecode {
          get { return hasTimecode; }
        }
        public long Timecode {
          get { return timecode_; }
        }
        
        public const int FrameRateFieldNumber = 3;
        private bool hasFrameRate;
        private double framerate_ = 0D;
        public bool HasFrameRate {
          get { return hasFrameRate; }
        }
        public double FrameRate {
          get { return framerate_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _entryTypeFieldNames;
          if (hasTimerId) {
            output.WriteInt32(1, field_names[2], TimerId);
          }
          if (hasTimecode) {
            output.WriteInt64(2, field_names[1], Timecode);
          }
          if (hasFrameRate) {
            output.WriteDouble(3, field_names[0], FrameRate);
          }
        }
        
        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasTimerId) {
              size += pb::CodedOutputStream.ComputeInt32Size(1, TimerId);
            }
            if (hasTimecode) {
              size += pb::CodedOutputStream.ComputeInt64Size(2, Timecode);
            }
            if (hasFrameRate) {
              size += pb::CodedOutputStream.ComputeDoubleSize(3, FrameRate);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasTimerId) hash ^= timerid_.GetHashCode();
          if (hasTimecode) hash ^= timecode_.GetHashCode();
          if (hasFrameRate) hash ^= framerate_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          entry other = obj as entry;
          if (other == null) return false;
          if (hasTimerId != other.hasTimerId || (hasTimerId && !timerid_.Equals(other.timerid_))) return false;
          if (hasTimecode != other.hasTimecode || (hasTimecode && !timecode_.Equals(other.timecode_))) return false;
          if (hasFrameRate != other.hasFrameRate || (hasFrameRate && !framerate_.Equals(other.framerate_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("timerid", hasTimerId, timerid_, writer);
          PrintField("timecode", hasTimecode, timecode_, writer);
          PrintField("framerate", hasFrameRate, framerate_, writer);
        }
        
        public static entry ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static entry ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static entry ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static entry ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static entry ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static entry ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static entry ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static entry ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static entry ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static entry ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private entry MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(entry prototype) {
          return new Builder(prototype);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<entry, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(entry cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          private bool resultIsReadOnly;
          private entry result;
          
          private entry PrepareBuilder() {
            if (resultIsReadOnly) {
              entry original = result;
              result = new entry();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override entry MessageBeingBuilt {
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
          
          public override entry DefaultInstanceForType {
            get { return global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry.DefaultInstance; }
          }
          
          public override entry BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is entry) {
              return MergeFrom((entry) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          public override Builder MergeFrom(entry other) {
            if (other == global::FrameWork.Data.WebServer.TimeCode.configuration.Types.entry.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasTimerId) {
              TimerId = other.TimerId;
            }
            if (other.HasTimecode) {
              Timecode = other.Timecode;
            }
            if (other.HasFrameRate) {
              FrameRate = other.FrameRate;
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
                int field_ordinal = global::System.Array.BinarySearch(_entryTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _entryTypeFieldTags[field_ordinal];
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
                  result.hasTimerId = input.ReadInt32(ref result.timerid_);
                  break;
                }
                case 16: {
                  result.hasTimecode = input.ReadInt64(ref result.timecode_);
                  break;
                }
                case 25: {
                  result.hasFrameRate = input.ReadDouble(ref result.framerate_);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          public bool HasTimerId {
            get { return result.hasTimerId; }
          }
          public int TimerId {
            get { return result.TimerId; }
            set { SetTimerId(value); }
          }
          public Builder SetTimerId(int value) {
            PrepareBuilder();
            result.hasTimerId = true;
            result.timerid_ = value;
            return this;
          }
          public Builder ClearTimerId() {
            PrepareBuilder();
            result.hasTimerId = false;
            result.timerid_ = -1;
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
          
          public bool HasFrameRate {
            get { return result.hasFrameRate; }
          }
          public double FrameRate {
            get { return result.FrameRate; }
            set { SetFrameRate(value); }
          }
          public Builder SetFrameRate(double value) {
            PrepareBuilder();
            result.hasFrameRate = true;
            result.framerate_ = value;
            return this;
          }
          public Builder ClearFrameRate() {
            PrepareBuilder();
            result.hasFrameRate = false;
            result.framerate_ = 0D;
            return this;
          }
        }
        static entry() {
          object.ReferenceEquals(global::FrameWork.Data.WebServer.TimeCode.WebServerTimeCodeConfiguration.Descriptor, null);
        }
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
