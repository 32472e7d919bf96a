/*
 * Defines an immutable message that holds a list of strings under field 100. It also defines a
 * builder that creates the message, edits it and reads it from protobuf input. The static
 * HardwareAssets class exposes only a null Descriptor and an empty extension registration, and the
 * message's static constructor touches that field so HardwareAssets is initialized first. A
 * builder starts out pointing at a shared read-only message and copies it into a private mutable
 * one on the first change. Building freezes that copy and hands it out, so a built message does
 * not change afterwards. Serialization writes each string with tag 802, and parsing maps that tag,
 * or the field name "asset", back into the list.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareAssets {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class HardwareAssets {
    internal static readonly object Descriptor;
    #region Extension registration
    /// <summary>
    /// Adds nothing to the registry, since no extensions are declared here.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    static HardwareAssets() {
      Descriptor = null;
    }
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class assets : pb::GeneratedMessageLite<assets, assets.Builder> {
    private assets() { }
    #region Static variables and constructor
    /// <summary>
    /// Shared empty message, frozen at startup; new builders and Clear point at it instead of
    /// allocating, and the builder's MergeFrom returns early when handed it.
    /// </summary>
    private static readonly assets defaultInstance = new assets().MakeReadOnly();
    /// <summary>
    /// Must stay in ordinal sorted order, because the parser looks names up with
    /// Array.BinarySearch.
    /// </summary>
    private static readonly string[] _assetsFieldNames = new string[] { "asset" };
    /// <summary>
    /// Parallel to the name array: a name's index there selects its tag here. 802 is field number
    /// 100 shifted left three bits plus wire type 2, which marks a length-delimited value.
    /// </summary>
    private static readonly uint[] _assetsFieldTags = new uint[] { 802 };
    static assets() {
      // The comparison result is discarded; reading the static field makes sure HardwareAssets is
      // initialized before this type is used.
      object.ReferenceEquals(global::FrameWork.Data.HardwareAssets.HardwareAssets.Descriptor, null);
    }
    #endregion
    public static assets DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override assets DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override assets ThisMessage {
      get { return this; }
    }
    
    public const int AssetFieldNumber = 100;
    /// <summary>
    /// Backing list; a builder appends to it directly until MakeReadOnly freezes it when the
    /// message is built.
    /// </summary>
    private pbc::PopsicleList<string> asset_ = new pbc::PopsicleList<string>();
    public scg::IList<string> AssetList {
      // Callers get a read-only view, so the list can't be changed through the message.
      get { return pbc::Lists.AsReadOnly(asset_); }
    }
    public int AssetCount {
      get { return asset_.Count; }
    }
    public string GetAsset(int index) {
      return asset_[index];
    }

    /// <summary>
    /// The message has no required fields, so any instance, even an empty one, counts as
    /// initialized.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      // Reading SerializedSize first fills the memoized size before anything is written.
      int size = SerializedSize;
      string[] field_names = _assetsFieldNames;
      // An empty list writes nothing, so the default message serializes to zero bytes.
      if (asset_.Count > 0) {
        output.WriteStringArray(100, field_names[0], asset_);
      }
    }
    
    /// <summary>
    /// -1 marks the size as not computed yet; any real size is zero or more.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        {
          int dataSize = 0;
          foreach (string element in AssetList) {
            dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
          }
          size += dataSize;
          // Each element also carries tag 802, which takes two bytes as a varint. Example: "ab"
          // and "cde" cost 1+2 and 1+3 bytes of length prefix and data, 7 in all, plus 2*2 bytes
          // for tags, for a size of 11.
          size += 2 * asset_.Count;
        }
        // Once the message is built it no longer changes, so later calls return at the -1 check.
        memoizedSerializedSize = size;
        return size;
      }
    }
    #region lite runtime methods
    public override int GetHashCode() {
      // Starts from the type's hash and XORs each element in, so element order does not affect the
      // hash and two equal strings cancel each other: ["a","a"] hashes like an empty list. Equals
      // below still compares position by position.
      int hash = GetType().GetHashCode();
      foreach(string i in asset_)
        hash ^= i.GetHashCode();
      return hash;
    }

    public override bool Equals(object obj) {
      assets other = obj as assets;
      if (other == null) return false;
      // The lists must match in length and at each position, compared with string.Equals.
      if (asset_.Count != other.asset_.Count) return false;
      for (int ix=0; ix < asset_.Count; ix++) {
        if (!asset_[ix].Equals(other.asset_[ix])) return false;
      }
      return true;
    }
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("asset", asset_, writer);
    }
    #endregion
    
    /// <summary>
    /// Each ParseFrom overload fills a fresh builder from the given input and returns the message
    /// from BuildParsed; an optional registry is passed on to the merge.
    /// </summary>
    public static assets ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static assets ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static assets ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static assets ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static assets ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static assets ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// The delimited forms expect a length prefix before the message bytes, so several messages can
    /// follow one another in one stream.
    /// </summary>
    public static assets ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }
    public static assets ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }
    public static assets ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static assets ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// Freezes the list in place and returns this same instance; BuildPartial calls it when
    /// building.
    /// </summary>
    private assets MakeReadOnly() {
      asset_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    /// <summary>
    /// The new builder shares this message until its first change, which copies it.
    /// </summary>
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(assets prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<assets, Builder> {
      /// <summary>
      /// True while result is a shared frozen message (the default instance, a prototype or an
      /// already built result) that must not be edited; every change goes through PrepareBuilder
      /// first.
      /// </summary>
      private bool resultIsReadOnly;
      private assets result;
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        // No allocation happens until the first change.
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(assets cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Copy-on-write step. The flag is cleared before MergeFrom because MergeFrom calls
      /// PrepareBuilder itself, and with the flag still set it would copy again and recurse without
      /// end. Merging the default instance returns at once, so a fresh builder ends up with an
      /// empty mutable message.
      /// </summary>
      private assets PrepareBuilder() {
        if (resultIsReadOnly) {
          assets original = result;
          result = new assets();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override assets MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      public override Builder Clear() {
        // Drops the working copy and goes back to the shared default without allocating.
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      public override Builder Clone() {
        // A frozen result can be shared by both builders; a mutable one is copied so the two
        // builders don't edit the same list.
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override assets DefaultInstanceForType {
        get { return global::FrameWork.Data.HardwareAssets.assets.DefaultInstance; }
      }
      
      /// <summary>
      /// Freezes and returns the working message and sets the flag again, so a later change on this
      /// builder copies first and the returned message keeps its contents.
      /// </summary>
      public override assets BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        // Messages of this type get the typed merge; any other message is handed to the base
        // builder.
        if (other is assets) {
          return MergeFrom((assets) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(assets other) {
        // Merging the empty default would change nothing, so it returns before PrepareBuilder can
        // allocate.
        if (other == global::FrameWork.Data.HardwareAssets.assets.DefaultInstance) return this;
        PrepareBuilder();
        // Repeated field: the other message's strings are appended, not replaced. Example: ["a"]
        // merged with ["b","c"] gives ["a","b","c"].
        if (other.asset_.Count != 0) {
          result.asset_.Add(other.asset_);
        }
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        // Parses with an empty registry, so no extensions are recognized.
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          // Input that gives a field name with tag 0 is mapped to a real tag through the sorted
          // name table; an unknown name is skipped.
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_assetsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _assetsFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch (tag) {
            case 0: {
              // A zero tag with no name is not a valid protobuf tag.
              throw pb::InvalidProtocolBufferException.InvalidTag();
            }
            default: {
              // An end-group tag means this message was read inside an enclosing group and is
              // complete.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              // Any other tag is skipped as an unknown field.
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
            case 802: {
              // Appends the strings read to the working list, so parsing into a builder that
              // already holds data adds to it.
              input.ReadStringArray(tag, field_name, result.asset_);
              break;
            }
          }
        }
        
        
        return this;
      }
      
      
      public pbc::IPopsicleList<string> AssetList {
        // Returns the working list itself after making it mutable, so edits through it change the
        // builder's message directly.
        get { return PrepareBuilder().asset_; }
      }
      public int AssetCount {
        // Reads go to result without copying, since nothing is changed.
        get { return result.AssetCount; }
      }
      public string GetAsset(int index) {
        return result.GetAsset(index);
      }
      public Builder SetAsset(int index, string value) {
        // A null string is rejected before the copy-on-write step.
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.asset_[index] = value;
        return this;
      }
      public Builder AddAsset(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.asset_.Add(value);
        return this;
      }
      public Builder AddRangeAsset(scg::IEnumerable<string> values) {
        PrepareBuilder();
        // Appends every value in order after the existing entries.
        result.asset_.Add(values);
        return this;
      }
      public Builder ClearAsset() {
        PrepareBuilder();
        result.asset_.Clear();
        return this;
      }
    }
  }
  
  #endregion
  
}
