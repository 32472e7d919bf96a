/*
 * Defines two protocol buffer lite message types for an alpha-compose setup. A configuration holds
 * a repeated list of input_res entries under field 100, and each input_res carries optional x_res,
 * y_res and buffer_ind integers and an enabled flag. Built messages are not changed again; every
 * edit goes through a nested Builder that copies its shared instance on the first write and
 * freezes the result when it builds. Static ParseFrom methods create a Builder, merge bytes or a
 * stream into it, and build. Serialization writes only the fields whose has-flag is set, and each
 * message caches its size after computing it the first time.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.AlphaCompose {
    
        #region Messages
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
          private configuration() {}
          /// <summary>
          /// Shared empty instance with no inputs. Builders start from it, and MergeFrom treats it
          /// as nothing to merge.
          /// </summary>
          private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
          
          /// <summary>
          /// Kept in ordinal sort order because parsing looks names up with Array.BinarySearch;
          /// _configurationFieldTags matches it index for index.
          /// </summary>
          private static readonly string[] _configurationFieldNames = new string[] { "inputs" };
          /// <summary>
          /// 802 is the wire tag for field 100 with the length-delimited wire type: 100 &lt;&lt; 3
          /// | 2.
          /// </summary>
          private static readonly uint[] _configurationFieldTags = new uint[] { 802 };
          
          public const int InputsFieldNumber = 100;
          /// <summary>
          /// MakeReadOnly freezes this list when the message is built. Builders write only to the
          /// list of an instance they created in PrepareBuilder.
          /// </summary>
          private pbc::PopsicleList<global::FrameWork.Data.AlphaCompose.configuration.Types.input_res> inputs_ = new pbc::PopsicleList<global::FrameWork.Data.AlphaCompose.configuration.Types.input_res>();
          
          #region Nested types
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public static class Types {
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class input_res : pb::GeneratedMessageLite<input_res, input_res.Builder> {
          private input_res() {}
          /// <summary>
          /// Shared instance with every has-flag false, so XRes, YRes and BufferInd read -1 and
          /// Enabled reads false.
          /// </summary>
          private static readonly input_res defaultInstance = new input_res().MakeReadOnly();
          
          /// <summary>
          /// Sorted ordinally so MergeFrom can use BinarySearch. _inputResFieldTags matches this
          /// array by index, so buffer_ind maps to 240 and x_res maps to 80. WriteTo picks names by
          /// these sorted indexes.
          /// </summary>
          private static readonly string[] _inputResFieldNames = new string[] { "buffer_ind", "enabled", "x_res", "y_res" };
          /// <summary>
          /// Each tag is the field number &lt;&lt; 3 with varint wire type 0: field 10 gives 80, 20
          /// gives 160, 30 gives 240 and 40 gives 320.
          /// </summary>
          private static readonly uint[] _inputResFieldTags = new uint[] { 240, 320, 80, 160 };
          
          public const int XResFieldNumber = 10;
          private bool hasXRes;
          /// <summary>
          /// -1 is what XRes reads while x_res is absent. hasXRes tells an unset field apart from
          /// one explicitly set to -1, which is written and counted like any other value.
          /// </summary>
          private int xRes_ = -1;
          
          public const int YResFieldNumber = 20;
          private bool hasYRes;
          private int yRes_ = -1;
          
          public const int BufferIndFieldNumber = 30;
          private bool hasBufferInd;
          private int bufferInd_ = -1;
          
          public const int EnabledFieldNumber = 40;
          private bool hasEnabled;
          private bool enabled_;
          
          public static input_res DefaultInstance {
            get { return defaultInstance; }
          }
          
          public override input_res DefaultInstanceForType {
            get { return DefaultInstance; }
          }
          
          protected override input_res ThisMessage {
            get { return this; }
          }
          
          public bool HasXRes {
            get { return hasXRes; }
          }
          public int XRes {
            get { return xRes_; }
          }
          
          public bool HasYRes {
            get { return hasYRes; }
          }
          public int YRes {
            get { return yRes_; }
          }
          
          public bool HasBufferInd {
            get { return hasBufferInd; }
          }
          public int BufferInd {
            get { return bufferInd_; }
          }
          
          public bool HasEnabled {
            get { return hasEnabled; }
          }
          public bool Enabled {
            get { return enabled_; }
          }
          
          /// <summary>
          /// No field is checked, so every input_res, including the empty default, counts as
          /// initialized.
          /// </summary>
          public override bool IsInitialized {
            get {
              return true;
            }
          }
          
          /// <summary>
          /// Writes set fields in field-number order: x_res, y_res, buffer_ind, then enabled. Unset
          /// fields produce no bytes, so the default instance writes nothing.
          /// </summary>
          public override void WriteTo(pb::ICodedOutputStream output) {
            int size = SerializedSize;
            string[] field_names = _inputResFieldNames;
            if (hasXRes) {
              // Index 2 is x_res in the sorted name array, which is not field order.
              output.WriteInt32(10, field_names[2], XRes);
            }
            if (hasYRes) {
              output.WriteInt32(20, field_names[3], YRes);
            }
            if (hasBufferInd) {
              output.WriteInt32(30, field_names[0], BufferInd);
            }
            if (hasEnabled) {
              output.WriteBool(40, field_names[1], Enabled);
            }
          }
          
          /// <summary>
          /// Adds tag size plus value size for each set field, then caches the total. With XRes
          /// 1920 and YRes 1080 set, tag 80 takes one byte and 1920 takes two, and tag 160 takes
          /// two and 1080 takes two, for a total of 7.
          /// </summary>
          public override int SerializedSize {
            get {
              int size = memoizedSerializedSize;
              // -1 means the size has not been computed yet. Once a size is computed, every later
              // read returns it without recomputing.
              if (size != -1) return size;
              
              size = 0;
              if (hasXRes) {
                // A negative int32, such as an explicitly set -1, takes ten bytes as a varint,
                // plus the tag.
                size += pb::CodedOutputStream.ComputeInt32Size(10, XRes);
              }
              if (hasYRes) {
                size += pb::CodedOutputStream.ComputeInt32Size(20, YRes);
              }
              if (hasBufferInd) {
                size += pb::CodedOutputStream.ComputeInt32Size(30, BufferInd);
              }
              if (hasEnabled) {
                // A bool value takes one byte; because tag 320 needs two bytes, enabled adds 3
                // bytes.
                size += pb::CodedOutputStream.ComputeBoolSize(40, Enabled);
              }
              memoizedSerializedSize = size;
              return size;
            }
          }
          private int memoizedSerializedSize = -1;
          
          /// <summary>
          /// Starts from the type's hash and XORs in the hash of each set field. Unset fields add
          /// nothing, so messages that Equals treats as equal produce the same hash.
          /// </summary>
          public override int GetHashCode() {
            int hash = GetType().GetHashCode();
            if (hasXRes) hash ^= xRes_.GetHashCode();
            if (hasYRes) hash ^= yRes_.GetHashCode();
            if (hasBufferInd) hash ^= bufferInd_.GetHashCode();
            if (hasEnabled) hash ^= enabled_.GetHashCode();
            return hash;
          }
          
          public override bool Equals(object obj) {
            input_res other = obj as input_res;
            if (other == null) return false;
            // Each field must agree on presence, and values are compared only when both messages
            // have it. Two messages that both leave x_res unset are therefore equal on that field.
            if (hasXRes != other.hasXRes || (hasXRes && !xRes_.Equals(other.xRes_))) return false;
            if (hasYRes != other.hasYRes || (hasYRes && !yRes_.Equals(other.yRes_))) return false;
            if (hasBufferInd != other.hasBufferInd || (hasBufferInd && !bufferInd_.Equals(other.bufferInd_))) return false;
            if (hasEnabled != other.hasEnabled || (hasEnabled && !enabled_.Equals(other.enabled_))) return false;
            return true;
          }
          
          public override void PrintTo(global::System.IO.TextWriter writer) {
            PrintField("x_res", hasXRes, xRes_, writer);
            PrintField("y_res", hasYRes, yRes_, writer);
            PrintField("buffer_ind", hasBufferInd, bufferInd_, writer);
            PrintField("enabled", hasEnabled, enabled_, writer);
          }
          
          
          /// <summary>
          /// Each ParseFrom overload starts an empty Builder, merges the input and calls
          /// BuildParsed, so fields absent from the data keep their defaults.
          /// </summary>
          public static input_res ParseFrom(pb::ByteString data) {
            return CreateBuilder().MergeFrom(data).BuildParsed();
          }
          public static input_res ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
            return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
          }
          public static input_res ParseFrom(byte[] data) {
            return CreateBuilder().MergeFrom(data).BuildParsed();
          }
          public static input_res ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
            return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
          }
          public static input_res ParseFrom(global::System.IO.Stream input) {
            return CreateBuilder().MergeFrom(input).BuildParsed();
          }
          public static input_res ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
            return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
          }
          /// <summary>
          /// Reads a varint length prefix first, so several messages can be read one after another
          /// from the same stream.
          /// </summary>
          public static input_res ParseDelimitedFrom(global::System.IO.Stream input) {
            return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
          }
          public static input_res ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
            return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
          }
          public static input_res ParseFrom(pb::ICodedInputStream input) {
            return CreateBuilder().MergeFrom(input).BuildParsed();
          }
          public static input_res ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
          }
          /// <summary>
          /// There is nothing to freeze here because input_res holds only scalar fields, so
          /// BuildPartial returns the instance as it is.
          /// </summary>
          private input_res MakeReadOnly() {
            return this;
          }
          
          public static Builder CreateBuilder() { return new Builder(); }
          /// <summary>
          /// The returned builder shares this instance until its first write copies it.
          /// </summary>
          public override Builder ToBuilder() { return CreateBuilder(this); }
          public override Builder CreateBuilderForType() { return new Builder(); }
          public static Builder CreateBuilder(input_res prototype) {
            return new Builder(prototype);
          }
          
          /// <summary>
          /// A copy-on-write builder. result stays a shared, read-only instance until the first
          /// write replaces it with a private copy. BuildPartial hands result out and marks it
          /// read-only again.
          /// </summary>
          [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
          public sealed class Builder : pb::GeneratedBuilderLite<input_res, Builder> {
            protected override Builder ThisBuilder {
              get { return this; }
            }
            public Builder() {
              result = DefaultInstance;
              resultIsReadOnly = true;
            }
            internal Builder(input_res cloneFrom) {
              result = cloneFrom;
              resultIsReadOnly = true;
            }
            
            /// <summary>
            /// True while result may be shared with callers or with the default instance. Every
            /// write must go through PrepareBuilder first.
            /// </summary>
            private bool resultIsReadOnly;
            private input_res result;
            
            /// <summary>
            /// Swaps a shared result for a fresh instance and merges the original's set fields into
            /// it. For example, CreateBuilder(msg).SetXRes(5) copies msg's fields into a new
            /// instance and then sets 5, leaving msg untouched.
            /// </summary>
            private input_res PrepareBuilder() {
              if (resultIsReadOnly) {
                input_res original = result;
                result = new input_res();
                // Must be cleared before MergeFrom, which calls PrepareBuilder again. If the flag
                // were still true, that call would start another copy and recurse.
                resultIsReadOnly = false;
                MergeFrom(original);
              }
              return result;
            }
            
            public override bool IsInitialized {
              get { return result.IsInitialized; }
            }
            
            /// <summary>
            /// The base builder reaches the message through this property, which copies first when
            /// result is still shared.
            /// </summary>
            protected override input_res MessageBeingBuilt {
              get { return PrepareBuilder(); }
            }
            
            /// <summary>
            /// Points back at the shared default without allocating; the next write makes a fresh
            /// copy.
            /// </summary>
            public override Builder Clear() {
              result = DefaultInstance;
              resultIsReadOnly = true;
              return this;
            }
            
            /// <summary>
            /// A read-only result can be shared by both builders, because either one copies before
            /// writing. A writable result is copied into the clone so that later edits stay
            /// separate.
            /// </summary>
            public override Builder Clone() {
              if (resultIsReadOnly) {
                return new Builder(result);
              } else {
                return new Builder().MergeFrom(result);
              }
            }
            
            public override input_res DefaultInstanceForType {
              get { return global::FrameWork.Data.AlphaCompose.configuration.Types.input_res.DefaultInstance; }
            }
            
            /// <summary>
            /// Marks result read-only before returning it, so a later setter on this builder copies
            /// instead of changing the returned message. Two calls in a row return the same
            /// instance.
            /// </summary>
            public override input_res BuildPartial() {
              if (resultIsReadOnly) {
                return result;
              }
              resultIsReadOnly = true;
              return result.MakeReadOnly();
            }
            
            /// <summary>
            /// Messages of any other type go to the base class MergeFrom.
            /// </summary>
            public override Builder MergeFrom(pb::IMessageLite other) {
              if (other is input_res) {
                return MergeFrom((input_res) other);
              } else {
                base.MergeFrom(other);
                return this;
              }
            }

            public override Builder MergeFrom(input_res other) {
              // This is a reference check against the shared default. It has no fields set, so
              // merging it would change nothing, and returning early avoids a copy.
              if (other == global::FrameWork.Data.AlphaCompose.configuration.Types.input_res.DefaultInstance) return this;
              PrepareBuilder();
              // Only fields set on other overwrite this builder's values; fields other leaves
              // unset keep theirs. A builder with XRes 640 and YRes 480, merged with an other that
              // has XRes 1280, ends with XRes 1280 and YRes 480.
              if (other.HasXRes) {
                XRes = other.XRes;
              }
              if (other.HasYRes) {
                YRes = other.YRes;
              }
              if (other.HasBufferInd) {
                BufferInd = other.BufferInd;
              }
              if (other.HasEnabled) {
                Enabled = other.Enabled;
              }
              return this;
            }

            public override Builder MergeFrom(pb::ICodedInputStream input) {
              return MergeFrom(input, global::Google.ProtocolBuffers.ExtensionRegistry.Empty);
            }
            
            /// <summary>
            /// Reads tags until ReadTag returns false at the end of the input. A scalar field that
            /// appears more than once is overwritten each time, so the last value read wins.
            /// </summary>
            public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              PrepareBuilder();
              uint tag;
              string field_name;
              while (input.ReadTag(out tag, out field_name)) {
                // Tag 0 with a field name comes from input that identifies fields by name. The
                // name is mapped to its wire tag through the sorted name array. Names not listed
                // go to ParseUnknownField and the loop moves on.
                if(tag == 0 && field_name != null) {
                  int field_ordinal = global::System.Array.BinarySearch(_inputResFieldNames, field_name, global::System.StringComparer.Ordinal);
                  if(field_ordinal >= 0)
                    tag = _inputResFieldTags[field_ordinal];
                  else {
                    ParseUnknownField(input, extensionRegistry, tag, field_name);
                    continue;
                  }
                }
                switch (tag) {
                  case 0: {
                    // A zero tag that remains after name lookup is not a valid field, so parsing
                    // stops with an InvalidProtocolBufferException.
                    throw pb::InvalidProtocolBufferException.InvalidTag();
                  }
                  default: {
                    // An end-group tag ends the loop and returns the fields read so far.
                    if (pb::WireFormat.IsEndGroupTag(tag)) {
                      return this;
                    }
                    // Tags for fields not defined here are passed to ParseUnknownField along with
                    // the registry.
                    ParseUnknownField(input, extensionRegistry, tag, field_name);
                    break;
                  }
                  case 80: {
                    // ReadInt32 writes straight into result, and its return value sets the
                    // has-flag.
                    result.hasXRes = input.ReadInt32(ref result.xRes_);
                    break;
                  }
                  case 160: {
                    result.hasYRes = input.ReadInt32(ref result.yRes_);
                    break;
                  }
                  case 240: {
                    result.hasBufferInd = input.ReadInt32(ref result.bufferInd_);
                    break;
                  }
                  case 320: {
                    result.hasEnabled = input.ReadBool(ref result.enabled_);
                    break;
                  }
                }
              }
              
              return this;
            }
            
            
            public bool HasXRes {
              get { return result.hasXRes; }
            }
            /// <summary>
            /// Getters read result directly without copying; only setters and clear methods call
            /// PrepareBuilder.
            /// </summary>
            public int XRes {
              get { return result.XRes; }
              set { SetXRes(value); }
            }
            public Builder SetXRes(int value) {
              PrepareBuilder();
              result.hasXRes = true;
              result.xRes_ = value;
              return this;
            }
            /// <summary>
            /// Restores both the has-flag and the -1 default, so the field writes nothing and reads
            /// -1, the same as a field that was never set.
            /// </summary>
            public Builder ClearXRes() {
              PrepareBuilder();
              result.hasXRes = false;
              result.xRes_ = -1;
              return this;
            }
            
            public bool HasYRes {
              get { return result.hasYRes; }
            }
            public int YRes {
              get { return result.YRes; }
              set { SetYRes(value); }
            }
            public Builder SetYRes(int value) {
              PrepareBuilder();
              result.hasYRes = true;
              result.yRes_ = value;
              return this;
            }
            public Builder ClearYRes() {
              PrepareBuilder();
              result.hasYRes = false;
              result.yRes_ = -1;
              return this;
            }
            
            public bool HasBufferInd {
              get { return result.hasBufferInd; }
            }
            public int BufferInd {
              get { return result.BufferInd; }
              set { SetBufferInd(value); }
            }
            public Builder SetBufferInd(int value) {
              PrepareBuilder();
              result.hasBufferInd = true;
              result.bufferInd_ = value;
              return this;
            }
            public Builder ClearBufferInd() {
              PrepareBuilder();
              result.hasBufferInd = false;
              result.bufferInd_ = -1;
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
            /// <summary>
            /// Enabled goes back to false, its default value.
            /// </summary>
            public Builder ClearEnabled() {
              PrepareBuilder();
              result.hasEnabled = false;
              result.enabled_ = false;
              return this;
            }
          }
          /// <summary>
          /// Reading AlphaComposeConfiguration.Descriptor makes that class's static initialization
          /// run before input_res is first used. The comparison result is discarded.
          /// </summary>
          static input_res() {
            object.ReferenceEquals(global::FrameWork.Data.AlphaCompose.AlphaComposeConfiguration.Descriptor, null);
          }
        }
        
        }
        #endregion
        
        public static configuration DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override configuration DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override configuration ThisMessage {
          get { return this; }
        }
        
        /// <summary>
        /// Returns the list itself; on a built message, MakeReadOnly has already frozen it.
        /// </summary>
        public System.Collections.Generic.IList<global::FrameWork.Data.AlphaCompose.configuration.Types.input_res> InputsList {
          get { return inputs_; }
        }
        public int InputsCount {
          get { return inputs_.Count; }
        }
        /// <summary>
        /// Reads by position; elements keep the order in which they were added or parsed.
        /// </summary>
        public global::FrameWork.Data.AlphaCompose.configuration.Types.input_res GetInputs(int index) {
          return inputs_[index];
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        public override void WriteTo(pb::ICodedOutputStream output) {
          // Computing SerializedSize first caches the size of every nested input_res, which is
          // needed for each element's length prefix.
          int size = SerializedSize;
          string[] field_names = _configurationFieldNames;
          // An empty list writes nothing, so an empty configuration serializes to zero bytes.
          if (inputs_.Count > 0) {
            // Each element is written as its own length-delimited entry under tag 802.
            output.WriteMessageArray(100, field_names[0], inputs_);
          }
        }
        
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            // Each element adds its tag (two bytes for 802), a varint length and its own size. An
            // input with XRes 1920 and YRes 1080 is 7 bytes, so it adds 2 + 1 + 7 = 10.
            foreach (global::FrameWork.Data.AlphaCompose.configuration.Types.input_res element in InputsList) {
              size += pb::CodedOutputStream.ComputeMessageSize(100, element);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        private int memoizedSerializedSize = -1;
        
        /// <summary>
        /// XOR over the elements ignores their order, while Equals compares them position by
        /// position. Equal lists still produce equal hashes.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          foreach(global::FrameWork.Data.AlphaCompose.configuration.Types.input_res i in inputs_)
            hash ^= i.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          configuration other = obj as configuration;
          if (other == null) return false;
          // Both lists must have the same length and equal elements at each index; the same inputs
          // in a different order are not equal.
          if(inputs_.Count != other.inputs_.Count) return false;
          for (int ix=0; ix < inputs_.Count; ix++)
            if(!inputs_[ix].Equals(other.inputs_[ix])) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("inputs", inputs_, writer);
        }
        
        
        public static configuration ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static configuration ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static configuration ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static configuration ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static configuration ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static configuration ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static configuration ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static configuration ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static configuration ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static configuration ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// Freezes the inputs list that InputsList exposes, along with the message itself.
        /// </summary>
        private configuration MakeReadOnly() {
          inputs_.MakeReadOnly();
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(configuration prototype) {
          return new Builder(prototype);
        }
        
        /// <summary>
        /// Uses the same copy-on-write scheme as the input_res builder. Here, the copy made in
        /// PrepareBuilder also fills the new instance's inputs list by appending the original's
        /// elements.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed class Builder : pb::GeneratedBuilderLite<configuration, Builder> {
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
            get { return global::FrameWork.Data.AlphaCompose.configuration.DefaultInstance; }
          }
          
          /// <summary>
          /// MakeReadOnly freezes the inputs list as result is handed out. Later writes on this
          /// builder go to a new copy.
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
            if (other == global::FrameWork.Data.AlphaCompose.configuration.DefaultInstance) return this;
            PrepareBuilder();
            // Appends other's inputs after the existing ones instead of replacing them. A builder
            // holding 2 inputs, merged with a message holding 3, ends up with 5, in that order.
            if (other.inputs_.Count != 0) {
              result.inputs_.Add(other.inputs_);
            }
            return this;
          }

          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, global::Google.ProtocolBuffers.ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Follows the same tag loop as the input_res builder, with the single known field 100
          /// arriving as tag 802.
          /// </summary>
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
                case 802: {
                  // Parses length-delimited input_res data, using DefaultInstance as the
                  // prototype, and appends the results to result.inputs_. Inputs spread across the
                  // data therefore accumulate in the order they are read.
                  input.ReadMessageArray(tag, field_name, result.inputs_, global::FrameWork.Data.AlphaCompose.configuration.Types.input_res.DefaultInstance, extensionRegistry);
                  break;
                }
              }
            }
            
            return this;
          }
          
          
          /// <summary>
          /// Calls PrepareBuilder so that callers edit the builder's own copy and never the list of
          /// a shared or built message.
          /// </summary>
          public pbc::IPopsicleList<global::FrameWork.Data.AlphaCompose.configuration.Types.input_res> InputsList {
            get { return PrepareBuilder().inputs_; }
          }
          /// <summary>
          /// Reads without copying, the same as GetInputs.
          /// </summary>
          public int InputsCount {
            get { return result.InputsCount; }
          }
          public global::FrameWork.Data.AlphaCompose.configuration.Types.input_res GetInputs(int index) {
            return result.GetInputs(index);
          }
          /// <summary>
          /// Replaces the element at an existing index, after checking value for null.
          /// </summary>
          public Builder SetInputs(int index, global::FrameWork.Data.AlphaCompose.configuration.Types.input_res value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.inputs_[index] = value;
            return this;
          }
          public Builder SetInputs(int index, global::FrameWork.Data.AlphaCompose.configuration.Types.input_res.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            // The given builder is built at this point. Building marks that builder's result
            // read-only, so later changes to it do not reach this list.
            result.inputs_[index] = builderForValue.Build();
            return this;
          }
          public Builder AddInputs(global::FrameWork.Data.AlphaCompose.configuration.Types.input_res value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.inputs_.Add(value);
            return this;
          }
          public Builder AddInputs(global::FrameWork.Data.AlphaCompose.configuration.Types.input_res.Builder builderForValue) {
            pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
            PrepareBuilder();
            result.inputs_.Add(builderForValue.Build());
            return this;
          }
          /// <summary>
          /// Appends the values after the current inputs, in the order they are enumerated.
          /// </summary>
          public Builder AddRangeInputs(scg::IEnumerable<global::FrameWork.Data.AlphaCompose.configuration.Types.input_res> values) {
            PrepareBuilder();
            result.inputs_.Add(values);
            return this;
          }
          /// <summary>
          /// Empties only the builder's own copy; a message built earlier keeps its inputs.
          /// </summary>
          public Builder ClearInputs() {
            PrepareBuilder();
            result.inputs_.Clear();
            return this;
          }
        }
        /// <summary>
        /// Reads the same descriptor as the input_res static constructor, so
        /// AlphaComposeConfiguration initializes before configuration is first used.
        /// </summary>
        static configuration() {
          object.ReferenceEquals(global::FrameWork.Data.AlphaCompose.AlphaComposeConfiguration.Descriptor, null);
        }
      }
      
      #endregion
      
}

#endregion Designer generated code
