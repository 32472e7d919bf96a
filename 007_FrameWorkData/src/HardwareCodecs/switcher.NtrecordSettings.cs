/*
 * Builds, parses, serializes, compares and prints a protocol-buffer "lite" message that holds an
 * ordered list of output entries, and the nested output entry, which carries optional video codec,
 * audio codec and audio settings, a list of muxers and two integer output numbers. Bytes come in
 * through ParseFrom, which fills a fresh Builder via MergeFrom and finishes with BuildParsed.
 * Messages go out through WriteTo, which relies on the cached SerializedSize. The Builder uses
 * copy-on-write: it shares a read-only message until the first change, then edits its own copy,
 * and freezes that copy again when it builds.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.HardwareCodecs {
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class switcher : pb::GeneratedMessageLite<switcher, switcher.Builder> {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      public sealed partial class ntrecord : pb::GeneratedMessageLite<ntrecord, ntrecord.Builder> {

        public static partial class Types {
          public sealed partial class settings : pb::GeneratedMessageLite<settings, settings.Builder> {

            /// <summary>
            /// Emits only the outputs list, as one embedded message per element, and writes nothing
            /// at all when the list is empty.
            /// </summary>
            public override void WriteTo(pb::ICodedOutputStream output) {
              // Reading SerializedSize here fills memoizedSerializedSize before any bytes are
              // written.
              int size = SerializedSize;
              string[] field_names = _settingsFieldNames;
              // field_names[0] is the name passed along with the field number, for streams that
              // write names as well as numbers.
              if (outputs_.Count > 0) {
                output.WriteMessageArray(OutputsFieldNumber, field_names[0], outputs_);
              }
            }

            /// <summary>
            /// Computes the encoded size once and caches it, with -1 meaning not yet computed; for
            /// example, two outputs add two ComputeMessageSize results, each covering tag, length
            /// prefix and body.
            /// </summary>
            public override int SerializedSize {
              get {
                int size = memoizedSerializedSize;
                if (size != -1) return size;

                size = 0;
                // An empty list leaves the size at 0.
                foreach (global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type element in OutputsList) {
                  size += pb::CodedOutputStream.ComputeMessageSize(OutputsFieldNumber, element);
                }
                memoizedSerializedSize = size;
                return size;
              }
            }

            /// <summary>
            /// XORs the type's hash with each element's hash, so order does not matter, and two
            /// equal elements cancel each other out; Equals below is stricter, so equal messages
            /// still get equal hashes.
            /// </summary>
            public override int GetHashCode() {
              int hash = GetType().GetHashCode();
              foreach (global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type i in outputs_)
                hash ^= i.GetHashCode();
              return hash;
            }

            /// <summary>
            /// Equal only to another settings with the same outputs in the same order; any other
            /// type or null gives false.
            /// </summary>
            public override bool Equals(object obj) {
              settings other = obj as settings;
              if (other == null) return false;
              // Comparing counts first keeps the indexed loop below inside both lists.
              if (outputs_.Count != other.outputs_.Count) return false;
              for (int ix = 0; ix < outputs_.Count; ix++)
                if (!outputs_[ix].Equals(other.outputs_[ix])) return false;
              return true;
            }

            /// <summary>
            /// Prints just the repeated outputs field under its field name.
            /// </summary>
            public override void PrintTo(global::System.IO.TextWriter writer) {
              PrintField("outputs", outputs_, writer);
            }

            /// <summary>
            /// Each ParseFrom overload follows the same path: a fresh builder, MergeFrom on the
            /// given source, then BuildParsed to freeze the result.
            /// </summary>
            public static settings ParseFrom(pb::ByteString data) {
              return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
            }
            public static settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static settings ParseFrom(byte[] data) {
              return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
            }
            public static settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
            }
            public static settings ParseFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
            }
            public static settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
            }
            /// <summary>
            /// The delimited variants first read a length prefix from the stream and then parse
            /// only that many bytes, so several messages can be read one after another from a
            /// single stream.
            /// </summary>
            public static settings ParseDelimitedFrom(global::System.IO.Stream input) {
              return ((Builder) CreateBuilder()).MergeDelimitedFrom(input).BuildParsed();
            }
            public static settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder()).MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
            }
            /// <summary>
            /// Passing an ExtensionRegistry only matters for unknown fields; with no registry,
            /// ExtensionRegistry.Empty is used further down.
            /// </summary>
            public static settings ParseFrom(pb::ICodedInputStream input) {
              return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
            }
            public static settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
              return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
            }
            /// <summary>
            /// Locks the outputs list so a built message cannot change; BuildPartial calls this
            /// when it hands out the result.
            /// </summary>
            private settings MakeReadOnly() {
              outputs_.MakeReadOnly();
              return this;
            }

            /// <summary>
            /// CreateBuilder() starts from the shared default instance; ToBuilder and
            /// CreateBuilder(prototype) start from an existing message without copying it until the
            /// first change.
            /// </summary>
            public static Builder CreateBuilder() { return new Builder(); }
            public override Builder ToBuilder() { return CreateBuilder(this); }
            public override Builder CreateBuilderForType() { return new Builder(); }
            /// <summary>
            /// The prototype is held read-only, so changing the builder never alters the prototype.
            /// </summary>
            public static Builder CreateBuilder(settings prototype) {
              return new Builder(prototype);
            }

            /// <summary>
            /// Touching the file-level Descriptor forces that class's static initialization to run
            /// before this type is used; the comparison result itself is discarded.
            /// </summary>
            static settings() {
              object.ReferenceEquals(global::FrameWork.Data.HardwareCodecs.HardwareCodecs.Descriptor, null);
            }

            /// <summary>
            /// Mutable builder for settings, using copy-on-write over the result field.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed class Builder : pb::GeneratedBuilderLite<settings, Builder> {
              /// <summary>
              /// True while result is shared, either the default instance, a prototype or an
              /// already built message, and must be copied before any change.
              /// </summary>
              private bool resultIsReadOnly;
              /// <summary>
              /// The message being assembled; it is handed out directly by BuildPartial, which is
              /// why the read-only flag is set again at that point.
              /// </summary>
              private settings result;

              protected override Builder ThisBuilder {
                get { return this; }
              }

              /// <summary>
              /// Starts by sharing DefaultInstance, so building without any changes returns the
              /// default instance itself.
              /// </summary>
              public Builder() {
                result = DefaultInstance;
                resultIsReadOnly = true;
              }
              internal Builder(settings cloneFrom) {
                result = cloneFrom;
                resultIsReadOnly = true;
              }

              /// <summary>
              /// Copy-on-write step: on the first change it replaces the shared result with a new
              /// settings and merges the old contents into it. Every mutator calls this first.
              /// </summary>
              private settings PrepareBuilder() {
                if (resultIsReadOnly) {
                  settings original = result;
                  result = new settings();
                  resultIsReadOnly = false;
                  // When original is the default instance, MergeFrom returns at once, so the copy
                  // stays empty.
                  MergeFrom(original);
                }
                return result;
              }

              public override bool IsInitialized {
                get { return result.IsInitialized; }
              }

              /// <summary>
              /// Reaching the message being built through the base class also forces a private
              /// copy.
              /// </summary>
              protected override settings MessageBeingBuilt {
                get { return PrepareBuilder(); }
              }

              /// <summary>
              /// Drops the current contents by pointing back at the shared default rather than
              /// emptying the list in place, so a message already built from this builder is left
              /// untouched.
              /// </summary>
              public override Builder Clear() {
                result = DefaultInstance;
                resultIsReadOnly = true;
                return this;
              }

              /// <summary>
              /// A shared result can simply be shared again; a private, still-changing result is
              /// copied by merging it into a new builder, so the two builders never share a mutable
              /// list.
              /// </summary>
              public override Builder Clone() {
                if (resultIsReadOnly) {
                  return new Builder(result);
                } else {
                  return new Builder().MergeFrom(result);
                }
              }

              public override settings DefaultInstanceForType {
                get { return global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.DefaultInstance; }
              }

              /// <summary>
              /// Returns the result without checking IsInitialized; when the result is still
              /// shared, it is returned as is.
              /// </summary>
              public override settings BuildPartial() {
                if (resultIsReadOnly) {
                  return result;
                }
                // Marking the result read-only first means the next change on this builder makes a
                // new copy instead of altering the message just returned.
                resultIsReadOnly = true;
                return result.MakeReadOnly();
              }

              /// <summary>
              /// Messages of another type fall back to the base class's generic merge.
              /// </summary>
              public override Builder MergeFrom(pb::IMessageLite other) {
                if (other is settings) {
                  return MergeFrom((settings) other);
                } else {
                  base.MergeFrom(other);
                  return this;
                }
              }

              /// <summary>
              /// Merging appends rather than replaces: with [a] here and [b, c] in other, the
              /// result is [a, b, c].
              /// </summary>
              public override Builder MergeFrom(settings other) {
                // Reference check against the default instance: merging the default changes
                // nothing and skips the copy.
                if (other == global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.DefaultInstance) return this;
                PrepareBuilder();
                // An empty source list adds nothing and leaves the list as it was.
                if (other.outputs_.Count != 0) {
                  result.outputs_.Add(other.outputs_);
                }
                return this;
              }

              public override Builder MergeFrom(pb::ICodedInputStream input) {
                return MergeFrom(input, pb::ExtensionRegistry.Empty);
              }

              /// <summary>
              /// Reads tags until the stream ends or an end-group tag is met, appending each
              /// outputs element and passing any other field to ParseUnknownField.
              /// </summary>
              public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                PrepareBuilder();
                uint tag;
                string field_name;
                // ReadTag returns false at the end of the input, which ends the loop normally.
                while (input.ReadTag(out tag, out field_name)) {
                  // A zero tag with a field name comes from readers that identify fields by name;
                  // the name is turned into its wire tag through the two parallel arrays.
                  if(tag == 0 && field_name != null) {
                    // Array.BinarySearch only works because _settingsFieldNames is kept in ordinal
                    // sort order, with _settingsFieldTags in the same order.
                    int field_ordinal = global::System.Array.BinarySearch(_settingsFieldNames, field_name, global::System.StringComparer.Ordinal);
                    if(field_ordinal >= 0)
                      tag = _settingsFieldTags[field_ordinal];
                    else {
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      continue;
                    }
                  }
                  // In the protobuf wire format a tag is the field number times 8 plus the wire
                  // type.
                  switch (tag) {
                    // A tag still 0 at this point, meaning no name or a name that was not mapped,
                    // is not a valid tag, so parsing stops with an exception.
                    case 0: {
                      throw pb::InvalidProtocolBufferException.InvalidTag();
                    }
                    default: {
                      // An end-group tag means this message was nested as a group, and control
                      // goes back to the enclosing parser.
                      if (pb::WireFormat.IsEndGroupTag(tag)) {
                        return this;
                      }
                      ParseUnknownField(input, extensionRegistry, tag, field_name);
                      break;
                    }
                    // 82 is field 10 with wire type 2 (10 × 8 + 2), a length-delimited embedded
                    // message; ReadMessageArray parses each element from
                    // output_type.DefaultInstance and appends it, so repeated occurrences add up.
                    case 82: {
                      input.ReadMessageArray(tag, field_name, result.outputs_, global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.DefaultInstance, extensionRegistry);
                      break;
                    }
                  }
                }

                return this;
              }


              /// <summary>
              /// Returns the builder's own list after forcing a private copy, so edits through it
              /// change only this builder; this is the same list that is locked when the builder
              /// builds.
              /// </summary>
              public pbc::IPopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type> OutputsList { 
                get { return PrepareBuilder().outputs_; }
              }
              /// <summary>
              /// Reads go straight to result without copying, because they do not change it.
              /// </summary>
              public int OutputsCount {
                get { return result.OutputsCount; }
              }
              public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type GetOutputs(int index) {
                return result.GetOutputs(index);
              }
              /// <summary>
              /// The index must already exist in the list; Set replaces an element and never grows
              /// the list.
              /// </summary>
              public Builder SetOutputs(int index, global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type value) {
                // The null check runs before PrepareBuilder, so a rejected value never triggers a
                // copy.
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.outputs_[index] = value;
                return this;
              }
              public Builder SetOutputs(int index, global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.outputs_[index] = builderForValue.Build();
                return this;
              }
              /// <summary>
              /// Appends one element; the Builder overload builds the element first and stores the
              /// finished message.
              /// </summary>
              public Builder AddOutputs(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type value) {
                pb::ThrowHelper.ThrowIfNull(value, "value");
                PrepareBuilder();
                result.outputs_.Add(value);
                return this;
              }
              public Builder AddOutputs(global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Builder builderForValue) {
                pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
                PrepareBuilder();
                result.outputs_.Add(builderForValue.Build());
                return this;
              }
              /// <summary>
              /// Appends every element of values in order after the existing ones.
              /// </summary>
              public Builder AddRangeOutputs(scg::IEnumerable<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type> values) {
                PrepareBuilder();
                result.outputs_.Add(values);
                return this;
              }
              /// <summary>
              /// Unlike Clear, this empties the builder's own private list.
              /// </summary>
              public Builder ClearOutputs() {
                PrepareBuilder();
                result.outputs_.Clear();
                return this;
              }
            }
            #region Nested types
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static partial class Types {
              [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
              public sealed partial class output_type : pb::GeneratedMessageLite<output_type, output_type.Builder> {
                /// <summary>
                /// Instances come only from the default instance and the Builder, since the
                /// constructor is private.
                /// </summary>
                private output_type() {}
                /// <summary>
                /// The default instance is made read-only once and shared by all callers.
                /// </summary>
                private static readonly output_type defaultInstance = new output_type().MakeReadOnly();
                /// <summary>
                /// Field names sorted in ordinal order, so that MergeFrom can binary-search them by
                /// name.
                /// </summary>
                private static readonly string[] _outputTypeFieldNames = new string[] { "audio_codec_settings", "audio_mixer_output_no", "audio_settings", "muxers", "switcher_output_no", "video_codec_settings" };
                /// <summary>
                /// Each tag lines up by index with the name above it, e.g. switcher_output_no,
                /// field 50 as a varint, is 50 × 8 + 0 = 400, and video_codec_settings, field 10
                /// length-delimited, is 82.
                /// </summary>
                private static readonly uint[] _outputTypeFieldTags = new uint[] { 162, 480, 242, 322, 400, 82 };

                /// <summary>
                /// Every optional field has a has-flag next to its value, so an unset field can be
                /// told apart from one set to its default.
                /// </summary>
                public const int VideoCodecSettingsFieldNumber = 10;
                private bool hasVideoCodecSettings;
                private global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings videoCodecSettings_;
                public const int AudioCodecSettingsFieldNumber = 20;
                private bool hasAudioCodecSettings;
                private global::FrameWork.Data.HardwareCodecs.stream_out.Types.aac.Types.settings audioCodecSettings_;
                public const int AudioSettingsFieldNumber = 30;
                private bool hasAudioSettings;
                private global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type audioSettings_;
                public const int MuxersFieldNumber = 40;
                private pbc::PopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type> muxers_ = new pbc::PopsicleList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type>();
                public const int SwitcherOutputNoFieldNumber = 50;
                private bool hasSwitcherOutputNo;
                private int switcherOutputNo_;
                public const int AudioMixerOutputNoFieldNumber = 60;
                private bool hasAudioMixerOutputNo;
                private int audioMixerOutputNo_;
                /// <summary>
                /// -1 means the size has not been computed yet.
                /// </summary>
                private int memoizedSerializedSize = -1;

                public static output_type DefaultInstance {
                  get { return defaultInstance; }
                }

                public override output_type DefaultInstanceForType {
                  get { return DefaultInstance; }
                }

                protected override output_type ThisMessage {
                  get { return this; }
                }

                public bool HasVideoCodecSettings {
                  get { return hasVideoCodecSettings; }
                }
                /// <summary>
                /// Never returns null: an unset field reads as the h264 settings default instance,
                /// so HasVideoCodecSettings is the only way to see whether it was set.
                /// </summary>
                public global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings VideoCodecSettings {
                  get { return videoCodecSettings_ ?? global::FrameWork.Data.HardwareCodecs.stream_out.Types.h264.Types.settings.DefaultInstance; }
                }

                public bool HasAudioCodecSettings {
                  get { return hasAudioCodecSettings; }
                }
                public global::FrameWork.Data.HardwareCodecs.stream_out.Types.aac.Types.settings AudioCodecSettings {
                  get { return audioCodecSettings_ ?? global::FrameWork.Data.HardwareCodecs.stream_out.Types.aac.Types.settings.DefaultInstance; }
                }

                public bool HasAudioSettings {
                  get { return hasAudioSettings; }
                }
                public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type AudioSettings {
                  get { return audioSettings_ ?? global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.audio_settings_type.DefaultInstance; }
                }

                public scg::IList<global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type> MuxersList {
                  get { return muxers_; }
                }
                public int MuxersCount {
                  get { return muxers_.Count; }
                }
                public global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type GetMuxers(int index) {
                  return muxers_[index];
                }

                public bool HasSwitcherOutputNo {
                  get { return hasSwitcherOutputNo; }
                }
                /// <summary>
                /// Reads 0 when unset; check HasSwitcherOutputNo to tell that apart from an
                /// explicit 0.
                /// </summary>
                public int SwitcherOutputNo {
                  get { return switcherOutputNo_; }
                }

                public bool HasAudioMixerOutputNo {
                  get { return hasAudioMixerOutputNo; }
                }
                public int AudioMixerOutputNo {
                  get { return audioMixerOutputNo_; }
                }

                /// <summary>
                /// Reports true without checking any nested message.
                /// </summary>
                public override bool IsInitialized {
                  get {
                    return true;
                  }
                }

                /// <summary>
                /// Writes only set fields and non-empty muxers, in field-number order 10 to 60.
                /// </summary>
                public override void WriteTo(pb::ICodedOutputStream output) {
                  int size = SerializedSize;
                  string[] field_names = _outputTypeFieldNames;
                  if (hasVideoCodecSettings) {
                    // The names array is sorted by name rather than by field number, so the index
                    // differs from the order here: index 5 is video_codec_settings.
                    output.WriteMessage(10, field_names[5], VideoCodecSettings);
                  }
                  if (hasAudioCodecSettings) {
                    output.WriteMessage(20, field_names[0], AudioCodecSettings);
                  }
                  if (hasAudioSettings) {
                    output.WriteMessage(30, field_names[2], AudioSettings);
                  }
                  if (muxers_.Count > 0) {
                    output.WriteMessageArray(40, field_names[3], muxers_);
                  }
                  if (hasSwitcherOutputNo) {
                    output.WriteInt32(50, field_names[4], SwitcherOutputNo);
                  }
                  if (hasAudioMixerOutputNo) {
                    output.WriteInt32(60, field_names[1], AudioMixerOutputNo);
                  }
                }

                /// <summary>
                /// Adds the tagged size of each set field and of each muxer; unset fields
                /// contribute nothing, so a message with no fields set has size 0.
                /// </summary>
                public override int SerializedSize {
                  get {
                    int size = memoizedSerializedSize;
                    if (size != -1) return size;

                    size = 0;
                    if (hasVideoCodecSettings) {
                      size += pb::CodedOutputStream.ComputeMessageSize(10, VideoCodecSettings);
                    }
                    if (hasAudioCodecSettings) {
                      size += pb::CodedOutputStream.ComputeMessageSize(20, AudioCodecSettings);
                    }
                    if (hasAudioSettings) {
                      size += pb::CodedOutputStream.ComputeMessageSize(30, AudioSettings);
                    }
                    // An empty muxers list adds nothing.
                    foreach (global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type element in MuxersList) {
                      size += pb::CodedOutputStream.ComputeMessageSize(40, element);
                    }
                    if (hasSwitcherOutputNo) {
                      size += pb::CodedOutputStream.ComputeInt32Size(50, SwitcherOutputNo);
                    }
                    if (hasAudioMixerOutputNo) {
                      size += pb::CodedOutputStream.ComputeInt32Size(60, AudioMixerOutputNo);
                    }
                    memoizedSerializedSize = size;
                    return size;
                  }
                }
                /// <summary>
                /// Only set fields join the XOR, so an unset field and a field holding its default
                /// can hash differently, which matches Equals.
                /// </summary>
                public override int GetHashCode() {
                  int hash = GetType().GetHashCode();
                  if (hasVideoCodecSettings) hash ^= videoCodecSettings_.GetHashCode();
                  if (hasAudioCodecSettings) hash ^= audioCodecSettings_.GetHashCode();
                  if (hasAudioSettings) hash ^= audioSettings_.GetHashCode();
                  foreach (global::FrameWork.Data.HardwareCodecs.switcher.Types.ntrecord.Types.settings.Types.output_type.Types.muxer_type i in muxers_)
                    hash ^= i.GetHashCode();
                  if (hasSwitcherOutputNo) hash ^= switcherOutputNo_.GetHashCode();
                  if (hasAudioMixerOutputNo) hash ^= audioMixerOutputNo_.GetHashCode();
                  return hash;
                }

                /// <summary>
                /// Two entries are equal only if the same fields are set with equal values and the
                /// muxers match in order; a field set to its default does not equal the same field
                /// left unset.
                /// </summary>
                public override bool Equals(object obj) {
                  output_type other = obj as output_type;
                  if (other == null) return false;
                  // Comparing the has-flags first means the value comparison runs only when both
                  // sides have the field set.
                  if (hasVideoCodecSettings != other.hasVideoCodecSettings || (hasVideoCodecSettings && !videoCodecSettings_.Equals(other.videoCodecSettings_))) return false;
                  if (hasAudioCodecSettings != other.hasAudioCodecSettings || (hasAudioCodecSettings && !audioCodecSettings_.Equals(other.audioCodecSettings_))) return false;
                  if (hasAudioSettings != other.hasAudioSettings || (hasAudioSettings && !audioSettings_.Equals(other.audioSettings_))) return false;
                  if (muxers_.Count != other.muxers_.Count) return false;
                  for (int ix = 0; ix < muxers_.Count; ix++)
                    if (!muxers_[ix].Equals(other.muxers_[ix])) return false;
                  if (hasSwitcherOutputNo != other.hasSwitcherOutputNo || (hasSwitcherOutputNo && !switcherOutputNo_.Equals(other.switcherOutputNo_))) return false;
                  if (hasAudioMixerOutputNo != other.hasAudioMixerOutputNo || (hasAudioMixerOutputNo && !audioMixerOutputNo_.Equals(other.audioMixerOutputNo_))) return false;
                  return true;
                }

                /// <summary>
                /// Each optional field is passed along with its has-flag, and fields are printed in
                /// field-number order.
                /// </summary>
                public override void PrintTo(global::System.IO.TextWriter writer) {
                  PrintField("video_codec_settings", hasVideoCodecSettings, videoCodecSettings_, writer);
                  PrintField("audio_codec_settings", hasAudioCodecSettings, audioCodecSettings_, writer);
                  PrintField("audio_settings", hasAudioSettings, audioSettings_, writer);
                  PrintField("muxers", muxers_, writer);
                  PrintField("switcher_output_no", hasSwitcherOutputNo, switcherOutputNo_, writer);
                  PrintField("audio_mixer_output_no", hasAudioMixerOutputNo, audioMixerOutputNo_, writer);
                }
                /// <summary>
                /// Same parse path as for settings: a new builder, MergeFrom, then BuildParsed.
                /// </summary>
                public static output_type ParseFrom(pb::ByteString data) {
                  return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
                }
                public static output_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
                }
                public static output_type ParseFrom(byte[] data) {
                  return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
                }
                public static output_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder()).MergeFrom(data, extensionRegistry).BuildParsed();
                }
                /// <summary>
                /// Stream input without a length prefix reads the message from the stream's
                /// contents.
                /// </summary>
                public static output_type ParseFrom(global::System.IO.Stream input) {
                  return ((Builder) CreateBuilder()).MergeFrom(input).BuildParsed();
                }
                public static output_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                  return ((Builder) CreateBuilder()).MergeFrom(input, extensionRegistry).BuildParsed();
                }
              }
              #endregion
            }
          }
        }
      }
    }
  }
  #endregion

}

#endregion Designer generated code
