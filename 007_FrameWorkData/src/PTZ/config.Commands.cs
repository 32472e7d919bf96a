#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
namespace FrameWork.Data.PTZ {

  public sealed partial class config {
    public static partial class Types {
      /// <summary>
      /// What a camera model offers (025's camera view model lists its hardware presets from it).
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class camera_specs : pb::GeneratedMessageLite<camera_specs, camera_specs.Builder> {
        private camera_specs() { }
        private static readonly camera_specs defaultInstance = new camera_specs().MakeReadOnly();
        private static readonly string[] _cameraSpecsFieldNames = new string[] { "number_of_hw_presets" };
        private static readonly uint[] _cameraSpecsFieldTags = new uint[] { 8 };
        public static camera_specs DefaultInstance {
          get { return defaultInstance; }
        }

        public override camera_specs DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override camera_specs ThisMessage {
          get { return this; }
        }

        public const int NumberOfHwPresetsFieldNumber = 1;
        private bool hasNumberOfHwPresets;
        private int numberOfHwPresets_ = 0;
        public bool HasNumberOfHwPresets {
          get { return hasNumberOfHwPresets; }
        }
        public int NumberOfHwPresets {
          get { return numberOfHwPresets_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _cameraSpecsFieldNames;
          if (hasNumberOfHwPresets) {
            output.WriteInt32(1, field_names[0], NumberOfHwPresets);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasNumberOfHwPresets) {
              size += pb::CodedOutputStream.ComputeInt32Size(1, NumberOfHwPresets);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasNumberOfHwPresets) hash ^= numberOfHwPresets_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          camera_specs other = obj as camera_specs;
          if (other == null) return false;
          if (hasNumberOfHwPresets != other.hasNumberOfHwPresets || (hasNumberOfHwPresets && !numberOfHwPresets_.Equals(other.numberOfHwPresets_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("number_of_hw_presets", hasNumberOfHwPresets, numberOfHwPresets_, writer);
        }

        public static camera_specs ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static camera_specs ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static camera_specs ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static camera_specs ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static camera_specs ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static camera_specs ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static camera_specs ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static camera_specs ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static camera_specs ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static camera_specs ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private camera_specs MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(camera_specs prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<camera_specs, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(camera_specs cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private camera_specs result;

          private camera_specs PrepareBuilder() {
            if (resultIsReadOnly) {
              camera_specs original = result;
              result = new camera_specs();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override camera_specs MessageBeingBuilt {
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

          public override camera_specs DefaultInstanceForType {
            get { return global::FrameWork.Data.PTZ.config.Types.camera_specs.DefaultInstance; }
          }

          public override camera_specs BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is camera_specs) {
              return MergeFrom((camera_specs) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(camera_specs other) {
            if (other == global::FrameWork.Data.PTZ.config.Types.camera_specs.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasNumberOfHwPresets) {
              NumberOfHwPresets = other.NumberOfHwPresets;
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
                int field_ordinal = global::System.Array.BinarySearch(_cameraSpecsFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _cameraSpecsFieldTags[field_ordinal];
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
                  result.hasNumberOfHwPresets = input.ReadInt32(ref result.numberOfHwPresets_);
                  break;
                }
              }
            }

            return this;
          }


          public bool HasNumberOfHwPresets {
            get { return result.hasNumberOfHwPresets; }
          }
          public int NumberOfHwPresets {
            get { return result.NumberOfHwPresets; }
            set { SetNumberOfHwPresets(value); }
          }
          public Builder SetNumberOfHwPresets(int value) {
            PrepareBuilder();
            result.hasNumberOfHwPresets = true;
            result.numberOfHwPresets_ = value;
            return this;
          }
          public Builder ClearNumberOfHwPresets() {
            PrepareBuilder();
            result.hasNumberOfHwPresets = false;
            result.numberOfHwPresets_ = 0;
            return this;
          }

        }
        static camera_specs() {
          object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
        }
      }

      /// <summary>
      /// One command of a camera controller to the engine ("PTZ.command"): the camera, the command and its value
      /// (field numbers of this build's own).
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed partial class command_message : pb::GeneratedMessageLite<command_message, command_message.Builder> {
        private command_message() { }
        private static readonly command_message defaultInstance = new command_message().MakeReadOnly();
        private static readonly string[] _commandMessageFieldNames = new string[] { "camera_index", "command", "value" };
        private static readonly uint[] _commandMessageFieldTags = new uint[] { 8, 16, 25 };
        public static command_message DefaultInstance {
          get { return defaultInstance; }
        }

        public override command_message DefaultInstanceForType {
          get { return DefaultInstance; }
        }

        protected override command_message ThisMessage {
          get { return this; }
        }

        public const int CameraIndexFieldNumber = 1;
        private bool hasCameraIndex;
        private int cameraIndex_ = 0;
        public bool HasCameraIndex {
          get { return hasCameraIndex; }
        }
        public int CameraIndex {
          get { return cameraIndex_; }
        }

        public const int CommandFieldNumber = 2;
        private bool hasCommand;
        private global::FrameWork.Data.PTZ.config.Types.command_enum command_ = global::FrameWork.Data.PTZ.config.Types.command_enum.command_play_hardware_preset;
        public bool HasCommand {
          get { return hasCommand; }
        }
        public global::FrameWork.Data.PTZ.config.Types.command_enum Command {
          get { return command_; }
        }

        public const int ValueFieldNumber = 3;
        private bool hasValue;
        private double value_ = 0D;
        public bool HasValue {
          get { return hasValue; }
        }
        public double Value {
          get { return value_; }
        }

        public override bool IsInitialized {
          get {
            return true;
          }
        }

        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _commandMessageFieldNames;
          if (hasCameraIndex) {
            output.WriteInt32(1, field_names[0], CameraIndex);
          }
          if (hasCommand) {
            output.WriteEnum(2, field_names[1], (int) Command, Command);
          }
          if (hasValue) {
            output.WriteDouble(3, field_names[2], Value);
          }
        }

        private int memoizedSerializedSize = -1;
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;

            size = 0;
            if (hasCameraIndex) {
              size += pb::CodedOutputStream.ComputeInt32Size(1, CameraIndex);
            }
            if (hasCommand) {
              size += pb::CodedOutputStream.ComputeEnumSize(2, (int) Command);
            }
            if (hasValue) {
              size += pb::CodedOutputStream.ComputeDoubleSize(3, Value);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }

        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasCameraIndex) hash ^= cameraIndex_.GetHashCode();
          if (hasCommand) hash ^= command_.GetHashCode();
          if (hasValue) hash ^= value_.GetHashCode();
          return hash;
        }

        public override bool Equals(object obj) {
          command_message other = obj as command_message;
          if (other == null) return false;
          if (hasCameraIndex != other.hasCameraIndex || (hasCameraIndex && !cameraIndex_.Equals(other.cameraIndex_))) return false;
          if (hasCommand != other.hasCommand || (hasCommand && !command_.Equals(other.command_))) return false;
          if (hasValue != other.hasValue || (hasValue && !value_.Equals(other.value_))) return false;
          return true;
        }

        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("camera_index", hasCameraIndex, cameraIndex_, writer);
          PrintField("command", hasCommand, command_, writer);
          PrintField("value", hasValue, value_, writer);
        }

        public static command_message ParseFrom(pb::ByteString data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static command_message ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static command_message ParseFrom(byte[] data) {
          return CreateBuilder().MergeFrom(data).BuildParsed();
        }
        public static command_message ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
        }
        public static command_message ParseFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static command_message ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        public static command_message ParseDelimitedFrom(global::System.IO.Stream input) {
          return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
        }
        public static command_message ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
        }
        public static command_message ParseFrom(pb::ICodedInputStream input) {
          return CreateBuilder().MergeFrom(input).BuildParsed();
        }
        public static command_message ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
        }
        private command_message MakeReadOnly() {
          return this;
        }

        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(command_message prototype) {
          return new Builder(prototype);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<command_message, Builder> {
          protected override Builder ThisBuilder {
            get { return this; }
          }
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(command_message cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }

          private bool resultIsReadOnly;
          private command_message result;

          private command_message PrepareBuilder() {
            if (resultIsReadOnly) {
              command_message original = result;
              result = new command_message();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }

          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }

          protected override command_message MessageBeingBuilt {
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

          public override command_message DefaultInstanceForType {
            get { return global::FrameWork.Data.PTZ.config.Types.command_message.DefaultInstance; }
          }

          public override command_message BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }

          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is command_message) {
              return MergeFrom((command_message) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }

          public override Builder MergeFrom(command_message other) {
            if (other == global::FrameWork.Data.PTZ.config.Types.command_message.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasCameraIndex) {
              CameraIndex = other.CameraIndex;
            }
            if (other.HasCommand) {
              Command = other.Command;
            }
            if (other.HasValue) {
              Value = other.Value;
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
                int field_ordinal = global::System.Array.BinarySearch(_commandMessageFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _commandMessageFieldTags[field_ordinal];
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
                  result.hasCameraIndex = input.ReadInt32(ref result.cameraIndex_);
                  break;
                }
                case 16: {
                  object unknown;
                  if(input.ReadEnum(ref result.command_, out unknown)) {
                    result.hasCommand = true;
                  }
                  break;
                }
                case 25: {
                  result.hasValue = input.ReadDouble(ref result.value_);
                  break;
                }
              }
            }

            return this;
          }


          public bool HasCameraIndex {
            get { return result.hasCameraIndex; }
          }
          public int CameraIndex {
            get { return result.CameraIndex; }
            set { SetCameraIndex(value); }
          }
          public Builder SetCameraIndex(int value) {
            PrepareBuilder();
            result.hasCameraIndex = true;
            result.cameraIndex_ = value;
            return this;
          }
          public Builder ClearCameraIndex() {
            PrepareBuilder();
            result.hasCameraIndex = false;
            result.cameraIndex_ = 0;
            return this;
          }

          public bool HasCommand {
            get { return result.hasCommand; }
          }
          public global::FrameWork.Data.PTZ.config.Types.command_enum Command {
            get { return result.Command; }
            set { SetCommand(value); }
          }
          public Builder SetCommand(global::FrameWork.Data.PTZ.config.Types.command_enum value) {
            PrepareBuilder();
            result.hasCommand = true;
            result.command_ = value;
            return this;
          }
          public Builder ClearCommand() {
            PrepareBuilder();
            result.hasCommand = false;
            result.command_ = global::FrameWork.Data.PTZ.config.Types.command_enum.command_play_hardware_preset;
            return this;
          }

          public bool HasValue {
            get { return result.hasValue; }
          }
          public double Value {
            get { return result.Value; }
            set { SetValue(value); }
          }
          public Builder SetValue(double value) {
            PrepareBuilder();
            result.hasValue = true;
            result.value_ = value;
            return this;
          }
          public Builder ClearValue() {
            PrepareBuilder();
            result.hasValue = false;
            result.value_ = 0D;
            return this;
          }

        }
        static command_message() {
          object.ReferenceEquals(global::FrameWork.Data.PTZ.PTZConfig.Descriptor, null);
        }
      }
    }
  }
}

#endregion
