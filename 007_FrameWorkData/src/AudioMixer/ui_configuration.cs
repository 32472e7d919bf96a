/*
 * Holds one input channel of the mixer's UI settings as a protocol-buffers lite message, and turns
 * it into its binary and text forms and back. Each scalar field pairs a value with a has-flag.
 * Repeated fields live in lists that callers see only as read-only views, and a missing nested
 * message falls back to its DefaultInstance. WriteTo first reads SerializedSize, which adds up
 * each field's encoded size once and caches the total, and then writes every present field in a
 * fixed order. Equals, GetHashCode and PrintTo walk the same fields under the same presence rules,
 * and ParseFrom builds a new instance by merging bytes into a fresh builder.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.AudioMixer {

  #region Messages
  public sealed partial class ui_configuration : pb::GeneratedMessageLite<ui_configuration, ui_configuration.Builder> {
	public static partial class Types {
		public sealed partial class input_stream : pb::GeneratedMessageLite<input_stream, input_stream.Builder> {

			/// <summary>
			/// Reads one pan entry by position. The index must be at least zero and less than the
			/// list's count, and the list indexer decides what happens outside that range.
			/// </summary>
			public double GetPan(int index) {
			  return pan_[index];
			}
			/// <summary>
			/// Wraps the internal list in a read-only view, so callers can read the supported types
			/// but cannot add, remove or replace entries through this property.
			/// </summary>
			public scg::IList<global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type> SupportedTypesList {
			  get { return pbc::Lists.AsReadOnly(supportedTypes_); }
			}
			public int SupportedTypesCount {
			  get { return supportedTypes_.Count; }
			}
			public global::FrameWork.Data.AudioMixer.ui_configuration.Types.input_type GetSupportedTypes(int index) {
			  return supportedTypes_[index];
			}
			/// <summary>
			/// The attribute is needed because ulong is not part of the Common Language
			/// Specification, and this member exposes ulong values.
			/// </summary>
			[global::System.CLSCompliant(false)]
			public scg::IList<ulong> RoutingMasksList {
			  get { return pbc::Lists.AsReadOnly(routingMasks_); }
			}
			public int RoutingMasksCount {
			  get { return routingMasks_.Count; }
			}
			[global::System.CLSCompliant(false)]
			public ulong GetRoutingMasks(int index) {
			  return routingMasks_[index];
			}
			/// <summary>
			/// Each has-flag records whether the matching value was set. The value getter alone
			/// cannot tell an unset field from one set to its default, so WriteTo, SerializedSize,
			/// Equals and GetHashCode all test the flag before using the value.
			/// </summary>
			public bool HasPan0 {
			  get { return hasPan0; }
			}
			public float Pan0 {
			  get { return pan0_; }
			}
			public bool HasPan1 {
			  get { return hasPan1; }
			}
			public float Pan1 {
			  get { return pan1_; }
			}
			public bool HasMacroData {
			  get { return hasMacroData; }
			}
			/// <summary>
			/// Returns the shared DefaultInstance when no macro data is held, so this getter never
			/// yields null. Check HasMacroData to tell an absent message from an empty one.
			/// </summary>
			public global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data MacroData {
			  get { return macroData_ ?? global::FrameWork.Data.AudioMixer.ui_configuration.Types.audio_macro_data.DefaultInstance; }
			}
			public bool HasNoiseGateThreshold {
			  get { return hasNoiseGateThreshold; }
			}
			public float NoiseGateThreshold {
			  get { return noiseGateThreshold_; }
			}
			public bool HasIsNoiseGateEnabled {
			  get { return hasIsNoiseGateEnabled; }
			}
			public bool IsNoiseGateEnabled {
			  get { return isNoiseGateEnabled_; }
			}
			public bool HasIsNeuralVoiceIsolationEnabled {
			  get { return hasIsNeuralVoiceIsolationEnabled; }
			}
			public bool IsNeuralVoiceIsolationEnabled {
			  get { return isNeuralVoiceIsolationEnabled_; }
			}
			/// <summary>
			/// Keeps the per-channel flags apart from the single IsNeuralVoiceIsolationEnabled
			/// value, and nothing here ties the length of this list to that value or to any other
			/// list.
			/// </summary>
			public scg::IList<bool> IsNeuralVoiceIsolationEnabledChannelList {
			  get { return pbc::Lists.AsReadOnly(isNeuralVoiceIsolationEnabledChannel_); }
			}
			public int IsNeuralVoiceIsolationEnabledChannelCount {
			  get { return isNeuralVoiceIsolationEnabledChannel_.Count; }
			}
			public bool GetIsNeuralVoiceIsolationEnabledChannel(int index) {
			  return isNeuralVoiceIsolationEnabledChannel_[index];
			}
			public scg::IList<int> SlaveIndiciesList {
			  get { return pbc::Lists.AsReadOnly(slaveIndicies_); }
			}
			public int SlaveIndiciesCount {
			  get { return slaveIndicies_.Count; }
			}
			public int GetSlaveIndicies(int index) {
			  return slaveIndicies_[index];
			}
			public bool HasIsIpSource {
			  get { return hasIsIpSource; }
			}
			public bool IsIpSource {
			  get { return isIpSource_; }
			}
			public bool HasSourceIndex {
			  get { return hasSourceIndex; }
			}
			public int SourceIndex {
			  get { return sourceIndex_; }
			}
			public bool HasDisplayName {
			  get { return hasDisplayName; }
			}
			public string DisplayName {
			  get { return displayName_; }
			}
			public bool HasCompressor {
			  get { return hasCompressor; }
			}
			/// <summary>
			/// Uses the same fallback as MacroData: with no compressor set, the shared default
			/// compressor_type instance comes back instead of null.
			/// </summary>
			public global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type Compressor {
			  get { return compressor_ ?? global::FrameWork.Data.AudioMixer.ui_configuration.Types.compressor_type.DefaultInstance; }
			}
			public bool HasEq {
			  get { return hasEq; }
			}
			public global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type Eq {
			  get { return eq_ ?? global::FrameWork.Data.AudioMixer.ui_configuration.Types.eq_type.DefaultInstance; }
			}

			/// <summary>
			/// Always returns true, so no field is checked as required and even an empty
			/// input_stream counts as complete for building and writing.
			/// </summary>
			public override bool IsInitialized {
			  get {
				return true;
			  }
			}

			/// <summary>
			/// Writes each field whose has-flag is set, and each non-empty list, to the output in a
			/// fixed order that differs from the order of the field-number constants. A field that
			/// is unset, or a list that is empty, writes nothing at all.
			/// </summary>
			public override void WriteTo(pb::ICodedOutputStream output) {
			  // Reading SerializedSize computes and caches the total size before any byte is
			  // written. The value itself is thrown away.
			  int _ = SerializedSize;
			  // Field names are taken by position from _inputStreamFieldNames, so each index used
			  // below must point at the name of the field written beside it.
			  string[] field_names = _inputStreamFieldNames;
			  if (hasId) {
				output.WriteString(IdFieldNumber, field_names[8], Id);
			  }
			  if (hasIndex) {
				output.WriteInt32(IndexFieldNumber, field_names[9], Index);
			  }
			  if (hasInputType) {
				output.WriteEnum(30, field_names[IdFieldNumber], (int) InputType, InputType);
			  }
			  if (hasFaderLevelDb) {
				output.WriteFloat(FaderLevelDbFieldNumber, field_names[4], FaderLevelDb);
			  }
			  if (hasMute) {
				output.WriteBool(MuteFieldNumber, field_names[16], Mute);
			  }
			  if (hasSolo) {
				output.WriteBool(SoloFieldNumber, field_names[24], Solo);
			  }
			  if (hasSkypeTalkback) {
				output.WriteBool(SkypeTalkbackFieldNumber, field_names[ui_configuration.DefaultPresetFieldNumber], SkypeTalkback);
			  }
			  if (hasTalk) {
				output.WriteBool(TalkFieldNumber, field_names[27], Talk);
			  }
			  if (hasFollow) {
				output.WriteBool(FollowFieldNumber, field_names[5], Follow);
			  }
			  // A repeated field is written only when its list holds at least one element. An
			  // empty list leaves no bytes, so a parsed copy also ends up with an empty list.
			  if (followSources_.Count > 0) {
				output.WriteInt32Array(FollowSourcesFieldNumber, field_names[6], followSources_);
			  }
			  if (gain_.Count > 0) {
				output.WriteDoubleArray(GainFieldNumber, field_names[7], gain_);
			  }
			  if (hasAudioDelay) {
				output.WriteFloat(AudioDelayFieldNumber, field_names[0], AudioDelay);
			  }
			  if (pan_.Count > 0) {
				output.WriteDoubleArray(PanFieldNumber, field_names[18], pan_);
			  }
			  if (supportedTypes_.Count > 0) {
				output.WriteEnumArray(SupportedTypesFieldNumber, field_names[26], supportedTypes_);
			  }
			  if (routingMasks_.Count > 0) {
				output.WriteUInt64Array(RoutingMasksFieldNumber, field_names[ui_configuration.ActivePresetFieldNumber], routingMasks_);
			  }
			  if (hasPan0) {
				output.WriteFloat(Pan0FieldNumber, field_names[19], Pan0);
			  }
			  if (hasPan1) {
				output.WriteFloat(Pan1FieldNumber, field_names[IndexFieldNumber], Pan1);
			  }
			  // Passes the getter's result rather than the field, so even a null backing field
			  // would be written as the default instance; the has-flag alone decides whether
			  // anything is written.
			  if (hasMacroData) {
				output.WriteMessage(MacroDataFieldNumber, field_names[15], MacroData);
			  }
			  if (hasNoiseGateThreshold) {
				output.WriteFloat(NoiseGateThresholdFieldNumber, field_names[17], NoiseGateThreshold);
			  }
			  if (hasIsNoiseGateEnabled) {
				output.WriteBool(IsNoiseGateEnabledFieldNumber, field_names[14], IsNoiseGateEnabled);
			  }
			  if (hasIsNeuralVoiceIsolationEnabled) {
				output.WriteBool(IsNeuralVoiceIsolationEnabledFieldNumber, field_names[12], IsNeuralVoiceIsolationEnabled);
			  }
			  if (isNeuralVoiceIsolationEnabledChannel_.Count > 0) {
				output.WriteBoolArray(IsNeuralVoiceIsolationEnabledChannelFieldNumber, field_names[13], isNeuralVoiceIsolationEnabledChannel_);
			  }
			  if (slaveIndicies_.Count > 0) {
				output.WriteInt32Array(SlaveIndiciesFieldNumber, field_names[23], slaveIndicies_);
			  }
			  if (hasIsIpSource) {
				output.WriteBool(IsIpSourceFieldNumber, field_names[ui_configuration.PresetsFieldNumber], IsIpSource);
			  }
			  if (hasSourceIndex) {
				output.WriteInt32(SourceIndexFieldNumber, field_names[25], SourceIndex);
			  }
			  if (hasDisplayName) {
				output.WriteString(DisplayNameFieldNumber, field_names[2], DisplayName);
			  }
			  if (hasCompressor) {
				output.WriteMessage(CompressorFieldNumber, field_names[1], Compressor);
			  }
			  if (hasEq) {
				output.WriteMessage(EqFieldNumber, field_names[3], Eq);
			  }
			}

			/// <summary>
			/// Adds up the encoded size of every present field and list element. The total is
			/// cached in memoizedSerializedSize, where -1 means it has not been computed yet.
			/// </summary>
			public override int SerializedSize {
			  get {
				int size = memoizedSerializedSize;
				// Any value other than -1 is a total from an earlier call, and it is returned
				// without walking the fields again.
				if (size != -1) return size;

				size = 0;
				if (hasId) {
				  size += pb::CodedOutputStream.ComputeStringSize(IdFieldNumber, Id);
				}
				if (hasIndex) {
				  size += pb::CodedOutputStream.ComputeInt32Size(IndexFieldNumber, Index);
				}
				if (hasInputType) {
				  size += pb::CodedOutputStream.ComputeEnumSize(30, (int) InputType);
				}
				if (hasFaderLevelDb) {
				  size += pb::CodedOutputStream.ComputeFloatSize(FaderLevelDbFieldNumber, FaderLevelDb);
				}
				if (hasMute) {
				  size += pb::CodedOutputStream.ComputeBoolSize(MuteFieldNumber, Mute);
				}
				if (hasSolo) {
				  size += pb::CodedOutputStream.ComputeBoolSize(SoloFieldNumber, Solo);
				}
				if (hasSkypeTalkback) {
				  size += pb::CodedOutputStream.ComputeBoolSize(SkypeTalkbackFieldNumber, SkypeTalkback);
				}
				if (hasTalk) {
				  size += pb::CodedOutputStream.ComputeBoolSize(TalkFieldNumber, Talk);
				}
				if (hasFollow) {
				  size += pb::CodedOutputStream.ComputeBoolSize(FollowFieldNumber, Follow);
				}
				{
				  // Int32 elements are sized as varints. Values from 0 to 127 take one byte, while
				  // any negative value takes ten, so a follow source of -1 costs 10 + 2 = 12 bytes
				  // once its tag is counted.
				  int dataSize = 0;
				  foreach (int element in FollowSourcesList) {
					dataSize += pb::CodedOutputStream.ComputeInt32SizeNoTag(element);
				  }
				  size += dataSize;
				  // Every repeated element is counted with two tag bytes of its own. Follow
				  // sources 1, 2 and 3 therefore add 3 data bytes plus 6 tag bytes, 9 in all.
				  size += 2 * followSources_.Count;
				}
				{
				  int dataSize = 0;
				  // Doubles have a fixed size of eight bytes, so the data size is just count times
				  // eight. For example, three gain entries add 24 + 6 = 30 bytes.
				  dataSize = 8 * gain_.Count;
				  size += dataSize;
				  size += 2 * gain_.Count;
				}
				if (hasAudioDelay) {
				  size += pb::CodedOutputStream.ComputeFloatSize(AudioDelayFieldNumber, AudioDelay);
				}
				{
				  int dataSize = 0;
				  dataSize = 8 * pan_.Count;
				  size += dataSize;
				  size += 2 * pan_.Count;
				}
				{
				  int dataSize = 0;
				  // For an empty list this guard gives the same result as the unguarded blocks,
				  // which add zero anyway. Each enum is sized as the varint of its integer value.
				  if (supportedTypes_.Count > 0) {
					foreach (ui_configuration.Types.input_type element in supportedTypes_) {
					  dataSize += pb::CodedOutputStream.ComputeEnumSizeNoTag((int) element);
					}
					size += dataSize;
					size += 2 * supportedTypes_.Count;
				  }
				}
				{
				  int dataSize = 0;
				  // UInt64 varints take 1 to 10 bytes. A mask of 1 costs 1 + 2 = 3 bytes, while a
				  // mask with its top bit set costs 10 + 2 = 12.
				  foreach (ulong element in RoutingMasksList) {
					dataSize += pb::CodedOutputStream.ComputeUInt64SizeNoTag(element);
				  }
				  size += dataSize;
				  size += 2 * routingMasks_.Count;
				}
				if (hasPan0) {
				  size += pb::CodedOutputStream.ComputeFloatSize(Pan0FieldNumber, Pan0);
				}
				if (hasPan1) {
				  size += pb::CodedOutputStream.ComputeFloatSize(Pan1FieldNumber, Pan1);
				}
				if (hasMacroData) {
				  size += pb::CodedOutputStream.ComputeMessageSize(MacroDataFieldNumber, MacroData);
				}
				if (hasNoiseGateThreshold) {
				  size += pb::CodedOutputStream.ComputeFloatSize(NoiseGateThresholdFieldNumber, NoiseGateThreshold);
				}
				if (hasIsNoiseGateEnabled) {
				  size += pb::CodedOutputStream.ComputeBoolSize(IsNoiseGateEnabledFieldNumber, IsNoiseGateEnabled);
				}
				if (hasIsNeuralVoiceIsolationEnabled) {
				  size += pb::CodedOutputStream.ComputeBoolSize(IsNeuralVoiceIsolationEnabledFieldNumber, IsNeuralVoiceIsolationEnabled);
				}
				{
				  int dataSize = 0;
				  // Each bool takes exactly one byte, so the data size equals the count. Four
				  // channel flags add 4 + 8 = 12 bytes.
				  dataSize = isNeuralVoiceIsolationEnabledChannel_.Count;
				  size += dataSize;
				  size += 2 * isNeuralVoiceIsolationEnabledChannel_.Count;
				}
				{
				  int dataSize = 0;
				  foreach (int element in SlaveIndiciesList) {
					dataSize += pb::CodedOutputStream.ComputeInt32SizeNoTag(element);
				  }
				  size += dataSize;
				  size += 2 * slaveIndicies_.Count;
				}
				if (hasIsIpSource) {
				  size += pb::CodedOutputStream.ComputeBoolSize(IsIpSourceFieldNumber, IsIpSource);
				}
				if (hasSourceIndex) {
				  size += pb::CodedOutputStream.ComputeInt32Size(SourceIndexFieldNumber, SourceIndex);
				}
				if (hasDisplayName) {
				  size += pb::CodedOutputStream.ComputeStringSize(DisplayNameFieldNumber, DisplayName);
				}
				if (hasCompressor) {
				  size += pb::CodedOutputStream.ComputeMessageSize(CompressorFieldNumber, Compressor);
				}
				if (hasEq) {
				  size += pb::CodedOutputStream.ComputeMessageSize(EqFieldNumber, Eq);
				}

				// Stores the total so later reads, including the one at the start of WriteTo,
				// return at once.
				memoizedSerializedSize = size;
				return size;
			  }
			}

			/// <summary>
			/// Starts from the type's hash and XORs in each present field and every list element.
			/// XOR ignores order, so reordering a list leaves the hash unchanged, and two equal
			/// elements cancel out: slave indices 4 and 4 add the same as no slave indices at all.
			/// Equals still tells these cases apart, so they only share a hash.
			/// </summary>
			public override int GetHashCode() {
			  int hash = GetType().GetHashCode();
			  if (hasId) {
				hash ^= id_.GetHashCode();
			  }
			  if (hasIndex) {
				hash ^= index_.GetHashCode();
			  }
			  if (hasInputType) {
				hash ^= inputType_.GetHashCode();
			  }
			  if (hasFaderLevelDb) {
				hash ^= faderLevelDb_.GetHashCode();
			  }
			  if (hasMute) {
				hash ^= mute_.GetHashCode();
			  }
			  if (hasSolo) {
				hash ^= solo_.GetHashCode();
			  }
			  if (hasSkypeTalkback) {
				hash ^= skypeTalkback_.GetHashCode();
			  }
			  if (hasTalk) {
				hash ^= talk_.GetHashCode();
			  }
			  if (hasFollow) {
				hash ^= follow_.GetHashCode();
			  }
			  foreach (int i in followSources_)
				hash ^= i.GetHashCode();
			  foreach (double i in gain_)
				hash ^= i.GetHashCode();
			  if (hasAudioDelay) {
				hash ^= audioDelay_.GetHashCode();
			  }
			  foreach (double i in pan_)
				hash ^= i.GetHashCode();
			  foreach (ui_configuration.Types.input_type i in supportedTypes_)
				hash ^= i.GetHashCode();
			  foreach (ulong i in routingMasks_)
				hash ^= i.GetHashCode();
			  if (hasPan0) {
				hash ^= pan0_.GetHashCode();
			  }
			  if (hasPan1) {
				hash ^= pan1_.GetHashCode();
			  }
			  if (hasMacroData) {
				hash ^= macroData_.GetHashCode();
			  }
			  if (hasNoiseGateThreshold) {
				hash ^= noiseGateThreshold_.GetHashCode();
			  }
			  if (hasIsNoiseGateEnabled) {
				hash ^= isNoiseGateEnabled_.GetHashCode();
			  }
			  if (hasIsNeuralVoiceIsolationEnabled) {
				hash ^= isNeuralVoiceIsolationEnabled_.GetHashCode();
			  }
			  foreach (bool i in isNeuralVoiceIsolationEnabledChannel_)
				hash ^= i.GetHashCode();
			  foreach (int i in slaveIndicies_)
				hash ^= i.GetHashCode();
			  if (hasIsIpSource) {
				hash ^= isIpSource_.GetHashCode();
			  }
			  if (hasSourceIndex) {
				hash ^= sourceIndex_.GetHashCode();
			  }
			  if (hasDisplayName) {
				hash ^= displayName_.GetHashCode();
			  }
			  if (hasCompressor) {
				hash ^= compressor_.GetHashCode();
			  }
			  if (hasEq) {
				hash ^= eq_.GetHashCode();
			  }
			  return hash;
			}

			/// <summary>
			/// Returns false for null or for any object that is not an input_stream. Otherwise the
			/// has-flags must match and values are compared only where set, so an unset field is
			/// not equal to one set explicitly to its default.
			/// </summary>
			public override bool Equals(object obj) {
			  input_stream other = obj as input_stream;
			  if (other == null) return false;
			  if (hasId != other.hasId || (hasId && !id_.Equals(other.id_))) return false;
			  if (hasIndex != other.hasIndex || (hasIndex && !index_.Equals(other.index_))) return false;
			  if (hasInputType != other.hasInputType || (hasInputType && !inputType_.Equals(other.inputType_))) return false;
			  // Floats are compared with Equals, not ==, so two NaN levels count as equal here,
			  // which keeps Equals in line with GetHashCode.
			  if (hasFaderLevelDb != other.hasFaderLevelDb || (hasFaderLevelDb && !faderLevelDb_.Equals(other.faderLevelDb_))) return false;
			  if (hasMute != other.hasMute || (hasMute && !mute_.Equals(other.mute_))) return false;
			  if (hasSolo != other.hasSolo || (hasSolo && !solo_.Equals(other.solo_))) return false;
			  if (hasSkypeTalkback != other.hasSkypeTalkback || (hasSkypeTalkback && !skypeTalkback_.Equals(other.skypeTalkback_))) return false;
			  if (hasTalk != other.hasTalk || (hasTalk && !talk_.Equals(other.talk_))) return false;
			  if (hasFollow != other.hasFollow || (hasFollow && !follow_.Equals(other.follow_))) return false;
			  // Counts are compared first, so the indexed loop that follows never reads past the
			  // end of the other message's list. Elements must then match position by position.
			  if(followSources_.Count != other.followSources_.Count) return false;
			  for (int ix = 0; ix < followSources_.Count; ix++)
				if (!followSources_[ix].Equals(other.followSources_[ix])) return false;
			  if(gain_.Count != other.gain_.Count) return false;
			  for (int ix = 0; ix < gain_.Count; ix++)
				if (!gain_[ix].Equals(other.gain_[ix])) return false;
			  if (hasAudioDelay != other.hasAudioDelay || (hasAudioDelay && !audioDelay_.Equals(other.audioDelay_))) return false;
			  if(pan_.Count != other.pan_.Count) return false;
			  for (int ix = 0; ix < pan_.Count; ix++)
				if (!pan_[ix].Equals(other.pan_[ix])) return false;
			  if(supportedTypes_.Count != other.supportedTypes_.Count) return false;
			  for (int ix = 0; ix < supportedTypes_.Count; ix++)
				if (!supportedTypes_[ix].Equals(other.supportedTypes_[ix])) return false;
			  if(routingMasks_.Count != other.routingMasks_.Count) return false;
			  for (int ix = 0; ix < routingMasks_.Count; ix++)
				if (!routingMasks_[ix].Equals(other.routingMasks_[ix])) return false;
			  if (hasPan0 != other.hasPan0 || (hasPan0 && !pan0_.Equals(other.pan0_))) return false;
			  if (hasPan1 != other.hasPan1 || (hasPan1 && !pan1_.Equals(other.pan1_))) return false;
			  // Nested messages are compared by their own Equals, and only when both sides have
			  // the field set.
			  if (hasMacroData != other.hasMacroData || (hasMacroData && !macroData_.Equals(other.macroData_))) return false;
			  if (hasNoiseGateThreshold != other.hasNoiseGateThreshold || (hasNoiseGateThreshold && !noiseGateThreshold_.Equals(other.noiseGateThreshold_))) return false;
			  if (hasIsNoiseGateEnabled != other.hasIsNoiseGateEnabled || (hasIsNoiseGateEnabled && !isNoiseGateEnabled_.Equals(other.isNoiseGateEnabled_))) return false;
			  if (hasIsNeuralVoiceIsolationEnabled != other.hasIsNeuralVoiceIsolationEnabled || (hasIsNeuralVoiceIsolationEnabled && !isNeuralVoiceIsolationEnabled_.Equals(other.isNeuralVoiceIsolationEnabled_))) return false;
			  if(isNeuralVoiceIsolationEnabledChannel_.Count != other.isNeuralVoiceIsolationEnabledChannel_.Count) return false;
			  for (int ix = 0; ix < isNeuralVoiceIsolationEnabledChannel_.Count; ix++)
				if (!isNeuralVoiceIsolationEnabledChannel_[ix].Equals(other.isNeuralVoiceIsolationEnabledChannel_[ix])) return false;
			  if(slaveIndicies_.Count != other.slaveIndicies_.Count) return false;
			  for (int ix = 0; ix < slaveIndicies_.Count; ix++)
				if (!slaveIndicies_[ix].Equals(other.slaveIndicies_[ix])) return false;
			  if (hasIsIpSource != other.hasIsIpSource || (hasIsIpSource && !isIpSource_.Equals(other.isIpSource_))) return false;
			  if (hasSourceIndex != other.hasSourceIndex || (hasSourceIndex && !sourceIndex_.Equals(other.sourceIndex_))) return false;
			  if (hasDisplayName != other.hasDisplayName || (hasDisplayName && !displayName_.Equals(other.displayName_))) return false;
			  if (hasCompressor != other.hasCompressor || (hasCompressor && !compressor_.Equals(other.compressor_))) return false;
			  if (hasEq != other.hasEq || (hasEq && !eq_.Equals(other.eq_))) return false;
			  return true;
			}

			/// <summary>
			/// Writes a text form that uses the snake_case field names. Singular fields pass their
			/// has-flag along with the value, while repeated fields pass the whole list.
			/// </summary>
			public override void PrintTo(global::System.IO.TextWriter writer) {
			  PrintField("id", hasId, id_, writer);
			  PrintField("index", hasIndex, index_, writer);
			  PrintField("input_type", hasInputType, inputType_, writer);
			  PrintField("fader_level_db", hasFaderLevelDb, faderLevelDb_, writer);
			  PrintField("mute", hasMute, mute_, writer);
			  PrintField("solo", hasSolo, solo_, writer);
			  PrintField("skype_talkback", hasSkypeTalkback, skypeTalkback_, writer);
			  PrintField("talk", hasTalk, talk_, writer);
			  PrintField("follow", hasFollow, follow_, writer);
			  PrintField("follow_sources", followSources_, writer);
			  PrintField("gain", gain_, writer);
			  PrintField("audio_delay", hasAudioDelay, audioDelay_, writer);
			  PrintField("pan", pan_, writer);
			  PrintField("supported_types", supportedTypes_, writer);
			  PrintField("routing_masks", routingMasks_, writer);
			  PrintField("pan0", hasPan0, pan0_, writer);
			  PrintField("pan1", hasPan1, pan1_, writer);
			  PrintField("macro_data", hasMacroData, macroData_, writer);
			  PrintField("noise_gate_threshold", hasNoiseGateThreshold, noiseGateThreshold_, writer);
			  PrintField("is_noise_gate_enabled", hasIsNoiseGateEnabled, isNoiseGateEnabled_, writer);
			  PrintField("is_neural_voice_isolation_enabled", hasIsNeuralVoiceIsolationEnabled, isNeuralVoiceIsolationEnabled_, writer);
			  PrintField("is_neural_voice_isolation_enabled_channel", isNeuralVoiceIsolationEnabledChannel_, writer);
			  PrintField("slave_indicies", slaveIndicies_, writer);
			  PrintField("is_ip_source", hasIsIpSource, isIpSource_, writer);
			  PrintField("source_index", hasSourceIndex, sourceIndex_, writer);
			  PrintField("display_name", hasDisplayName, displayName_, writer);
			  PrintField("compressor", hasCompressor, compressor_, writer);
			  PrintField("eq", hasEq, eq_, writer);
			}
			/// <summary>
			/// Merges the bytes into a newly created builder, so no earlier state carries over, and
			/// then calls BuildParsed to produce the message. Nothing here catches errors, so any
			/// exception MergeFrom throws on bad bytes reaches the caller.
			/// </summary>
			public static input_stream ParseFrom(pb::ByteString data) {
			  return ((Builder) CreateBuilder()).MergeFrom(data).BuildParsed();
			}
		}

	}
  }
  #endregion

}

#endregion
