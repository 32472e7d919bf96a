/*
 * Defines a lite protocol buffer message, configuration, that carries one repeated enum field
 * (number 100) listing input kinds, together with its mutable Builder. Messages are built or
 * parsed through Builder, which starts by sharing a read-only instance, copies it into a fresh
 * writable instance on the first change, and freezes that instance again when built. Writing first
 * reads SerializedSize, which computes and caches both the whole size and the packed payload size
 * that WriteTo uses as the length prefix. The static constructor of configuration touches
 * AutoColorInputSettings.Descriptor so that class is initialized first.
 */
using pb = global::Google.ProtocolBuffers;
using scg = global::System.Collections.Generic;

namespace FrameWork.Data.AutoColor {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class configuration : Google.ProtocolBuffers.GeneratedMessageLite<configuration, configuration.Builder> {
    /// <summary>
    /// Shared empty message, frozen at creation; DefaultInstance returns it, and each new Builder
    /// starts from it until the first edit.
    /// </summary>
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    /// <summary>
    /// Must stay sorted by ordinal order, because MergeFrom looks names up with BinarySearch;
    /// _configurationFieldTags holds the tag at the same index.
    /// </summary>
    private static readonly string[] _configurationFieldNames = new string[] { "input_type" };
    /// <summary>
    /// 802 is (100 &lt;&lt; 3) | 2: field 100 with the length-delimited wire type used by the
    /// packed encoding.
    /// </summary>
    private static readonly uint[] _configurationFieldTags = new uint[] { 802 };
    private configuration() { }
    
    public static configuration DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override configuration ThisMessage {
      get { return this; }
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class Types {
      /// <summary>
      /// These numeric values are what goes on the wire, one varint per list entry.
      /// </summary>
      public enum input_enum {
        input_none = 0,
        input_local = 1,
        input_global = 2,
        input_global_read_only = 3,
      }
      
    }
    #endregion
    
    public const int InputTypeFieldNumber = 100;
    /// <summary>
    /// Byte count of the packed entries without tag or length prefix; SerializedSize sets it and
    /// WriteTo passes it on as the length.
    /// </summary>
    private int inputTypeMemoizedSerializedSize;
    /// <summary>
    /// A list that MakeReadOnly can freeze in place; a Builder edits this same list on its private
    /// copy until it builds.
    /// </summary>
    private Google.ProtocolBuffers.Collections.PopsicleList<global::FrameWork.Data.AutoColor.configuration.Types.input_enum> inputType_ = new Google.ProtocolBuffers.Collections.PopsicleList<global::FrameWork.Data.AutoColor.configuration.Types.input_enum>();
    public scg::IList<global::FrameWork.Data.AutoColor.configuration.Types.input_enum> InputTypeList {
      // Wrapped read-only so holders of a built message cannot change it through this property.
      get { return pb::Collections.Lists.AsReadOnly(inputType_); }
    }
    public int InputTypeCount {
      get { return inputType_.Count; }
    }
    public global::FrameWork.Data.AutoColor.configuration.Types.input_enum GetInputType(int index) {
      return inputType_[index];
    }
    
    /// <summary>
    /// The message has no required fields, so any state counts as initialized.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      // Reading SerializedSize here fills inputTypeMemoizedSerializedSize before it is written as
      // the length prefix; without this call the prefix could be stale or zero.
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      // An empty list writes nothing, so the field is simply absent on the wire.
      if (inputType_.Count > 0) {
        output.WritePackedEnumArray(
          100, field_names[0], inputTypeMemoizedSerializedSize, inputType_);
      }
    }
    
    /// <summary>
    /// -1 marks the size as not yet computed; once set, it is returned from then on.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        {
          int dataSize = 0;
          if (inputType_.Count > 0) {
            foreach (global::FrameWork.Data.AutoColor.configuration.Types.input_enum element in inputType_) {
              // Each value is sized as a varint with no tag; values 0 to 3 take one byte each.
              dataSize += pb::CodedOutputStream.ComputeEnumSizeNoTag((int) element);
            }
            size += dataSize;
            // The tag 802 needs two varint bytes, plus the bytes of the length prefix. Example:
            // entries [1, 2, 3] give dataSize 3 and size 3 + 2 + 1 = 6.
            size += 2 + pb::CodedOutputStream.ComputeRawVarint32Size((uint)dataSize);
          }
          // Set even when the list is empty, to 0.
          inputTypeMemoizedSerializedSize = dataSize;
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      // XOR ignores order and lets pairs of equal entries cancel; it only has to agree with
      // Equals, since equal lists always give the same hash.
      int hash = GetType().GetHashCode();
      foreach(object obj in inputType_)
        hash ^= obj.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      // Null or any other type compares unequal; lists must match in length and in order.
      configuration other = obj as configuration;
      if (other == null) return false;
      if (inputType_.Count != other.inputType_.Count) return false;
      for (int ix = 0; ix < inputType_.Count; ix++) {
        if (!inputType_[ix].Equals(other.inputType_[ix])) return false;
      }
      
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("input_type", inputType_, writer);
    }
    
    /// <summary>
    /// Every ParseFrom overload makes a new Builder, merges the input into it, and returns the
    /// frozen result of BuildParsed.
    /// </summary>
    public static configuration ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
    }
    public static configuration ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static configuration ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
    }
    public static configuration ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static configuration ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
    }
    public static configuration ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Reads a length prefix first, then just that many bytes as one message.
    /// </summary>
    public static configuration ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder()).MergeDelimitedFrom(input).BuildParsed();
    }
    public static configuration ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder()).MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static configuration ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
    }
    public static configuration ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Freezes the list in place and returns the same instance, not a copy.
    /// </summary>
    private configuration MakeReadOnly() {
      inputType_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    /// <summary>
    /// The builder shares the prototype and copies it only when first changed.
    /// </summary>
    public static Builder CreateBuilder(configuration prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : Google.ProtocolBuffers.GeneratedBuilderLite<configuration, Builder> {
      /// <summary>
      /// True while result is shared or frozen; any write must first go through PrepareBuilder.
      /// </summary>
      private bool resultIsReadOnly;
      private configuration result;
      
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
      /// <summary>
      /// Copy-on-write: the flag is cleared before MergeFrom(original), so the PrepareBuilder call
      /// inside that merge sees a writable result and does not copy again.
      /// </summary>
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
        // Points back at the shared default instead of clearing the list, so messages already
        // built from this builder stay unchanged.
        result = DefaultInstance;resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A read-only result can be shared; a writable one is copied through MergeFrom so the two
      /// builders never edit the same list.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override configuration DefaultInstanceForType {
        get { return global::FrameWork.Data.AutoColor.configuration.DefaultInstance; }
      }
      
      /// <summary>
      /// Freezes result and marks it read-only, so later edits on this builder copy first and the
      /// returned message stays fixed.
      /// </summary>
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
        // Reference check: merging the default instance is a no-op and skips the copy.
        if (other == global::FrameWork.Data.AutoColor.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.inputType_.Count != 0) {
          // Appends rather than replaces: merging [1] into a builder holding [2] gives [2, 1].
          result.inputType_.Add(other.inputType_);
        }
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Reads tags until the input ends or an end-group tag closes an enclosing group.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          // A zero tag with a name comes from input that identifies fields by name; the name is
          // mapped to tag 802, and unknown names are passed to ParseUnknownField.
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
              // An end-group tag ends this message and hands control back to the caller.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
            // 800 is field 100 with the varint wire type (unpacked entries), 802 the packed form;
            // both append to the same list.
            case 800:
            case 802: {
              scg::ICollection<object> unknownItems;
              input.ReadEnumArray<global::FrameWork.Data.AutoColor.configuration.Types.input_enum>(tag, field_name, result.inputType_, out unknownItems);
              break;
            }
          }
        }
        
        
        return this;
      }
      
      
      public pb::Collections.IPopsicleList<global::FrameWork.Data.AutoColor.configuration.Types.input_enum> InputTypeList {
        // Returns the builder's live list after copy-on-write, so changes made through it edit the
        // message being built.
        get { return PrepareBuilder().inputType_; }
      }
      public int InputTypeCount {
        // Reading needs no copy, so this goes to result directly without PrepareBuilder.
        get { return result.InputTypeCount; }
      }
      public global::FrameWork.Data.AutoColor.configuration.Types.input_enum GetInputType(int index) {
        return result.GetInputType(index);
      }
      public Builder SetInputType(int index, global::FrameWork.Data.AutoColor.configuration.Types.input_enum value) {
        PrepareBuilder();
        // Index must lie within the current count.
        result.inputType_[index] = value;
        return this;
      }
      public Builder AddInputType(global::FrameWork.Data.AutoColor.configuration.Types.input_enum value) {
        PrepareBuilder();
        result.inputType_.Add(value);
        return this;
      }
      public Builder AddRangeInputType(scg::IEnumerable<global::FrameWork.Data.AutoColor.configuration.Types.input_enum> values) {
        PrepareBuilder();
        // Appends values after any existing entries; call ClearInputType first to replace the
        // list.
        result.inputType_.Add(values);
        return this;
      }
      public Builder ClearInputType() {
        PrepareBuilder();
        result.inputType_.Clear();
        return this;
      }
    }
    /// <summary>
    /// Touching AutoColorInputSettings.Descriptor makes that class's static constructor run before
    /// this type is used.
    /// </summary>
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.AutoColor.AutoColorInputSettings.Descriptor, null);
    }
  }
  
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class AutoColorInputSettings {
    internal static readonly object Descriptor;
    /// <summary>
    /// Adds nothing to the registry, as no extensions are declared here.
    /// </summary>
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    static AutoColorInputSettings() {
      Descriptor = null;
    }
  }
}
