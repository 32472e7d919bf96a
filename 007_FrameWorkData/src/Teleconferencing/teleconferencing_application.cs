#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Teleconferencing {
  #region Messages
  /// <summary>
  /// The top-level message holds a name, an optional control sub-message, a list of participants,
  /// an optional authentication sub-message and a maximum participant count, on field numbers 10 to
  /// 14. Instances change only through Builder. The DebuggerNonUserCode attribute makes the
  /// debugger step over these members.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class teleconferencing_application : pb::GeneratedMessageLite<teleconferencing_application, teleconferencing_application.Builder> {
    /// <summary>
    /// The constructor is private, so instances come only from defaultInstance and
    /// Builder.PrepareBuilder. Callers get messages through CreateBuilder or ParseFrom.
    /// </summary>
    private teleconferencing_application() { }
    /// <summary>
    /// This is the shared empty instance: every has-flag is false and the participant list is
    /// empty, with MakeReadOnly already called on it. New builders start from it, and MergeFrom
    /// compares against it by reference to skip merges that would change nothing.
    /// </summary>
    private static readonly teleconferencing_application defaultInstance = new teleconferencing_application().MakeReadOnly();
    /// <summary>
    /// The names are kept in ordinal sort order because Builder.MergeFrom finds them with
    /// Array.BinarySearch. Index i here pairs with index i of
    /// _teleconferencingApplicationFieldTags, so the two arrays must be edited together. WriteTo
    /// picks names by index, so field_names[3] is "name".
    /// </summary>
    private static readonly string[] _teleconferencingApplicationFieldNames = new string[] { "authentication", "control", "max_participant_count", "name", "participants" };
    /// <summary>
    /// Each wire tag is the field number times 8 plus the wire type. name is 10*8+2 = 82
    /// (length-delimited), control is 90, participants is 98, authentication is 106, and
    /// max_participant_count is 14*8+0 = 112 (varint). These values must match the case labels in
    /// Builder.MergeFrom.
    /// </summary>
    private static readonly uint[] _teleconferencingApplicationFieldTags = new uint[] { 106, 90, 112, 82, 98 };
    /// <summary>
    /// A value of -1 means the size has not been computed yet. SerializedSize stores the size here
    /// on its first call and returns the stored value from then on, so the cached size is only
    /// correct once the instance has stopped changing.
    /// </summary>
    private int memoizedSerializedSize = -1;
    
    public static teleconferencing_application DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override teleconferencing_application DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    /// <summary>
    /// Returning this lets the shared base class hand back the concrete message type without a
    /// cast.
    /// </summary>
    protected override teleconferencing_application ThisMessage {
      get { return this; }
    }
    
    #region Nested types
    /// <summary>
    /// This holds the nested message types. The outer message refers to them by full paths such as
    /// teleconferencing_application.Types.application_control.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class Types {
      #region Messages
      /// <summary>
      /// Carries a call command and its status: error text, a call id, a parameters string, a state
      /// and an action, on field numbers 10 to 14. The outer message stores one of these in
      /// Control.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class application_control : pb::GeneratedMessageLite<application_control, application_control.Builder> {
        private application_control() { }
        private static readonly application_control defaultInstance = new application_control().MakeReadOnly();
        /// <summary>
        /// These names are sorted for BinarySearch and paired by index with the tags below. For
        /// example, "state" sits at index 4, and index 4 of the tag array is 104.
        /// </summary>
        private static readonly string[] _applicationControlFieldNames = new string[] { "action", "call_id", "error", "parameters", "state" };
        /// <summary>
        /// action is field 14 as a varint, so 14*8 = 112. call_id is 11*8+2 = 90, error is 82,
        /// parameters is 98, and state is 13*8 = 104.
        /// </summary>
        private static readonly uint[] _applicationControlFieldTags = new uint[] { 112, 90, 82, 98, 104 };
        /// <summary>
        /// The cached byte count, with -1 meaning not yet computed. It is filled by SerializedSize
        /// and read again by WriteTo.
        /// </summary>
        private int memoizedSerializedSize = -1;
        
        public static application_control DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override application_control DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override application_control ThisMessage {
          get { return this; }
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static class Types {
          #region Enums
          /// <summary>
          /// The alias names below reuse the existing numbers and add no new ones. A parsed 1
          /// compares equal to every name that shares 1, and which of those names ToString shows is
          /// not fixed.
          /// </summary>
          public enum state_enum {
            /// <summary>
            ///  0=none, 1=in call, 2=starting call, 2147483646=errored
            /// </summary>
            in_call = 1,
            starting_call = 2,
            /// <summary>
            /// Zero is also the value of a state_ field that was never set and the value ClearState
            /// restores. An unset state therefore reads as no_state, and only HasState tells the
            /// two cases apart.
            /// </summary>
            no_state = 0,
            /// <summary>
            /// This value is one below int.MaxValue, so it needs a five-byte varint. A set errored
            /// state adds 1+5 = 6 bytes to SerializedSize, against 2 bytes for the small values.
            /// </summary>
            errored = 2147483646,
            // The names the app desktop's Zoom control uses for the same states.
            ACTIVE = in_call,
            Open = starting_call,
            // 058's App Desktop names the meeting window's open state so.
            cs_opened = in_call,
            INACTIVE = no_state,
            ERRORED = errored,
          }
          
          /// <summary>
          /// Several names share one number here, for example Start and START are both 2. A switch
          /// on this enum can list only one name per number, because C# rejects duplicate case
          /// values.
          /// </summary>
          public enum action_enum {
            join_call = 1,
            start_call = 2,
            exit_call = 3,
            focus_window = 4,
            // 058's App Desktop's names for bringing the meeting window up and closing it.
            ca_focus = focus_window,
            ca_close = exit_call,
            position_window = 5,
            /// <summary>
            /// An action_ field that was never set holds 0, which is also the value ClearAction
            /// restores. HasAction is what separates "sent as no_action" from "not sent".
            /// </summary>
            no_action = 0,
            // The names the app desktop's Zoom control uses for the same actions.
            RESUME = join_call,
            START = start_call,
            Start = start_call,
            CHANGE_STATE = position_window,
            NONE = no_action,
          }
          
          #endregion
          
        }
        #endregion
        
        /// <summary>
        /// Each field pairs a has-flag with its value. The flag, not the value, decides whether the
        /// field is written, sized, hashed, compared and merged. A field explicitly set to "" is
        /// therefore still sent on the wire.
        /// </summary>
        private bool hasError;
        /// <summary>
        /// Each field number must match the number passed in WriteTo and SerializedSize, and the
        /// case label in Builder.MergeFrom, which uses number*8+wire type (10 becomes 82).
        /// </summary>
        public const int ErrorFieldNumber = 10;
        private string error_ = "";
        public bool HasError {
          get { return hasError; }
        }
        public string Error {
          get { return error_; }
        }
        
        private bool hasCallId;
        public const int CallIdFieldNumber = 11;
        private string callId_ = "";
        public bool HasCallId {
          get { return hasCallId; }
        }
        public string CallId {
          get { return callId_; }
        }
        
        private bool hasParameters;
        public const int ParametersFieldNumber = 12;
        private string parameters_ = "";
        public bool HasParameters {
          get { return hasParameters; }
        }
        public string Parameters {
          get { return parameters_; }
        }
        
        private bool hasState;
        public const int StateFieldNumber = 13;
        /// <summary>
        /// This field holds 0, which is no_state, until a Builder sets it.
        /// </summary>
        private global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum state_;
        public bool HasState {
          get { return hasState; }
        }
        public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum State {
          get { return state_; }
        }
        
        private bool hasAction;
        public const int ActionFieldNumber = 14;
        private global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum action_;
        public bool HasAction {
          get { return hasAction; }
        }
        public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum Action {
          get { return action_; }
        }
        
        /// <summary>
        /// No field is required, so this property reports every instance as initialized, whatever
        /// fields are set.
        /// </summary>
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Writes only the fields whose has-flag is set, in field-number order 10 to 14. Each name
        /// comes from the sorted array by index; for example, error is at index 2. Reading
        /// SerializedSize first fills the size cache before any bytes are written.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _applicationControlFieldNames;
          if (hasError) {
            output.WriteString(10, field_names[2], Error);
          }
          if (hasCallId) {
            output.WriteString(11, field_names[1], CallId);
          }
          if (hasParameters) {
            output.WriteString(12, field_names[3], Parameters);
          }
          if (hasState) {
            output.WriteEnum(13, field_names[4], (int) State, State);
          }
          if (hasAction) {
            output.WriteEnum(14, field_names[0], (int) Action, Action);
          }
        }
        
        /// <summary>
        /// Adds up the tag and payload of each present field. Example: CallId "abc" costs 1+1+3 = 5
        /// bytes (tag, length, bytes), and State in_call costs 1+1 = 2, giving 7. An instance with
        /// no fields set is 0 bytes.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasError) {
              size += pb::CodedOutputStream.ComputeStringSize(10, Error);
            }
            if (hasCallId) {
              size += pb::CodedOutputStream.ComputeStringSize(11, CallId);
            }
            if (hasParameters) {
              size += pb::CodedOutputStream.ComputeStringSize(12, Parameters);
            }
            if (hasState) {
              size += pb::CodedOutputStream.ComputeEnumSize(13, (int) State);
            }
            if (hasAction) {
              size += pb::CodedOutputStream.ComputeEnumSize(14, (int) Action);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// Starts from the hash of the type and XORs in each present field. Absent fields add
        /// nothing, which matches Equals ignoring the values of absent fields, so instances that
        /// Equals accepts get the same hash.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasError) hash ^= error_.GetHashCode();
          if (hasCallId) hash ^= callId_.GetHashCode();
          if (hasParameters) hash ^= parameters_.GetHashCode();
          if (hasState) hash ^= state_.GetHashCode();
          if (hasAction) hash ^= action_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// Two instances match when every has-flag agrees and every set value agrees. A field set
        /// to "" differs from one left unset, even though both read as "" through the getter.
        /// </summary>
        public override bool Equals(object obj) {
          application_control other = obj as application_control;
          if (other == null) return false;
          if (hasError != other.hasError || (hasError && !error_.Equals(other.error_))) return false;
          if (hasCallId != other.hasCallId || (hasCallId && !callId_.Equals(other.callId_))) return false;
          if (hasParameters != other.hasParameters || (hasParameters && !parameters_.Equals(other.parameters_))) return false;
          if (hasState != other.hasState || (hasState && !state_.Equals(other.state_))) return false;
          if (hasAction != other.hasAction || (hasAction && !action_.Equals(other.action_))) return false;
          return true;
        }
        
        /// <summary>
        /// PrintField gets each has-flag along with the value. The fields are printed in
        /// field-number order, error through action.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("error", hasError, error_, writer);
          PrintField("call_id", hasCallId, callId_, writer);
          PrintField("parameters", hasParameters, parameters_, writer);
          PrintField("state", hasState, state_, writer);
          PrintField("action", hasAction, action_, writer);
        }
        #region MessageLite Methods
        /// <summary>
        /// All ParseFrom overloads follow one path: a new Builder merges the input, and BuildParsed
        /// returns the result. The overloads that take an extensionRegistry pass it on to the
        /// stream merge, which hands it to ParseUnknownField.
        /// </summary>
        public static application_control ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static application_control ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static application_control ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static application_control ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static application_control ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static application_control ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// Reads one message that is preceded by its length, using the base class's
        /// MergeDelimitedFrom. This lets several messages sit one after another in a single stream.
        /// </summary>
        public static application_control ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static application_control ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static application_control ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static application_control ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// There is nothing to freeze here, because all fields are strings, enums or flags.
        /// Read-only status is kept only in the Builder's resultIsReadOnly flag.
        /// </summary>
        private application_control MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        /// <summary>
        /// The new builder shares the prototype until its first change, so ToBuilder makes no copy
        /// if no setter is called.
        /// </summary>
        public static Builder CreateBuilder(application_control prototype) {
          return new Builder(prototype);
        }
        #endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<application_control, Builder> {
          /// <summary>
          /// This flag is true while result is shared: the DefaultInstance, a prototype, or a
          /// message already returned by BuildPartial. Every setter goes through PrepareBuilder,
          /// which makes a private copy before the first write while this flag is true.
          /// </summary>
          private bool resultIsReadOnly;
          private application_control result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          /// <summary>
          /// A new builder shares DefaultInstance and allocates nothing until the first setter is
          /// called.
          /// </summary>
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          /// <summary>
          /// Shares cloneFrom read-only. CreateBuilder(prototype) and Clone use this constructor.
          /// </summary>
          internal Builder(application_control cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// This is the copy-on-write step. resultIsReadOnly must be set false before
          /// MergeFrom(original) runs, because MergeFrom calls PrepareBuilder again and would
          /// otherwise loop forever. With the flag already false, that inner call returns at once.
          /// When original is the DefaultInstance, MergeFrom returns right away and the new copy
          /// stays empty.
          /// </summary>
          private application_control PrepareBuilder() {
            if (resultIsReadOnly) {
              application_control original = result;
              result = new application_control();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          /// <summary>
          /// Goes through PrepareBuilder, so the base class always receives a private, writable
          /// instance.
          /// </summary>
          protected override application_control MessageBeingBuilt {
            get { return PrepareBuilder(); }
          }
          
          /// <summary>
          /// Points back at the shared empty instance instead of resetting each field, so nothing
          /// is allocated until the next setter.
          /// </summary>
          public override Builder Clear() {
            result = DefaultInstance;
            resultIsReadOnly = true;
            return this;
          }
          
          /// <summary>
          /// While result is shared, the clone shares it too. Once this builder has its own copy,
          /// the clone gets a separate copy through MergeFrom, so later changes to either builder
          /// do not reach the other.
          /// </summary>
          public override Builder Clone() {
            if (resultIsReadOnly) {
              return new Builder(result);
            } else {
              return new Builder().MergeFrom(result);
            }
          }
          
          public override application_control DefaultInstanceForType {
            get { return global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.DefaultInstance; }
          }
          
          /// <summary>
          /// Marks result as shared and returns it. A second call with no changes in between
          /// returns the same instance. After a setter, PrepareBuilder makes a new copy first, so
          /// messages already returned keep their values.
          /// </summary>
          public override application_control BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          /// <summary>
          /// A message of this type goes to the typed merge below. Any other message type is handed
          /// to the base class.
          /// </summary>
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is application_control) {
              return MergeFrom((application_control) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Copies each field that other has set, overwriting this builder's value; fields absent
          /// in other are left alone. Example: this builder has Error "x" and CallId "a", and other
          /// has only CallId "b"; the result keeps Error "x" and gets CallId "b". The reference
          /// check against DefaultInstance skips the copy when there is nothing to merge.
          /// </summary>
          public override Builder MergeFrom(application_control other) {
            if (other == global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasError) {
              Error = other.Error;
            }
            if (other.HasCallId) {
              CallId = other.CallId;
            }
            if (other.HasParameters) {
              Parameters = other.Parameters;
            }
            if (other.HasState) {
              State = other.State;
            }
            if (other.HasAction) {
              Action = other.Action;
            }
            return this;
          }
          
          /// <summary>
          /// Without a registry, unknown fields are parsed against ExtensionRegistry.Empty.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Reads tag after tag until ReadTag reports the end. Text-style input supplies tag 0
          /// plus a field name, and the name is looked up in the sorted array and replaced by its
          /// wire tag. Names not found and tags not listed go to ParseUnknownField. A bare tag 0
          /// with no name throws InvalidTag. An end-group tag ends this message when it is being
          /// read as a group.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_applicationControlFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _applicationControlFieldTags[field_ordinal];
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
                case 82: {
                  // Tag 82 is field 10 with wire type 2. ReadString fills error_, and its return
                  // value becomes the has-flag. A later record with the same tag overwrites the
                  // earlier value.
                  result.hasError = input.ReadString(ref result.error_);
                  break;
                }
                case 90: {
                  result.hasCallId = input.ReadString(ref result.callId_);
                  break;
                }
                case 98: {
                  result.hasParameters = input.ReadString(ref result.parameters_);
                  break;
                }
                // Field 13 as a varint. hasState is set only when ReadEnum returns true; otherwise
                // the flag is left untouched here and the unknown value is not used further.
                case 104: {
                  object unknown;
                  if(input.ReadEnum(ref result.state_, out unknown)) {
                    result.hasState = true;
                  }
                  break;
                }
                case 112: {
                  object unknown;
                  if(input.ReadEnum(ref result.action_, out unknown)) {
                    result.hasAction = true;
                  }
                  break;
                }
              }
            }
            
            return this;
          }
          
          /// <summary>
          /// The builder's getters read result without calling PrepareBuilder, so reading from a
          /// shared instance never triggers a copy.
          /// </summary>
          public bool HasError {
            get { return result.hasError; }
          }
          public string Error {
            get { return result.Error; }
            set { SetError(value); }
          }
          /// <summary>
          /// Null is rejected before PrepareBuilder runs, so a failed call leaves the builder as it
          /// was; ClearError is the way to unset the field. The method returns this so calls can be
          /// chained.
          /// </summary>
          public Builder SetError(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasError = true;
            result.error_ = value;
            return this;
          }
          /// <summary>
          /// Resets both the flag and the value, so a cleared field is not written or compared, and
          /// it reads as "".
          /// </summary>
          public Builder ClearError() {
            PrepareBuilder();
            result.hasError = false;
            result.error_ = "";
            return this;
          }
          
          public bool HasCallId {
            get { return result.hasCallId; }
          }
          public string CallId {
            get { return result.CallId; }
            set { SetCallId(value); }
          }
          public Builder SetCallId(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasCallId = true;
            result.callId_ = value;
            return this;
          }
          public Builder ClearCallId() {
            PrepareBuilder();
            result.hasCallId = false;
            result.callId_ = "";
            return this;
          }
          
          public bool HasParameters {
            get { return result.hasParameters; }
          }
          public string Parameters {
            get { return result.Parameters; }
            set { SetParameters(value); }
          }
          public Builder SetParameters(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasParameters = true;
            result.parameters_ = value;
            return this;
          }
          public Builder ClearParameters() {
            PrepareBuilder();
            result.hasParameters = false;
            result.parameters_ = "";
            return this;
          }
          
          public bool HasState {
            get { return result.hasState; }
          }
          public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum State {
            get { return result.State; }
            set { SetState(value); }
          }
          /// <summary>
          /// This setter has no null check because the enum is a value type. The value is stored
          /// exactly as given.
          /// </summary>
          public Builder SetState(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum value) {
            PrepareBuilder();
            result.hasState = true;
            result.state_ = value;
            return this;
          }
          /// <summary>
          /// no_state is 0, the same as a field that was never set, so a cleared builder matches a
          /// new one in both Equals and GetHashCode.
          /// </summary>
          public Builder ClearState() {
            PrepareBuilder();
            result.hasState = false;
            result.state_ = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum.no_state;
            return this;
          }
          
          public bool HasAction {
            get { return result.hasAction; }
          }
          public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum Action {
            get { return result.Action; }
            set { SetAction(value); }
          }
          public Builder SetAction(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum value) {
            PrepareBuilder();
            result.hasAction = true;
            result.action_ = value;
            return this;
          }
          public Builder ClearAction() {
            PrepareBuilder();
            result.hasAction = false;
            result.action_ = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum.no_action;
            return this;
          }
        }
        /// <summary>
        /// Reading Teleconferencing.Descriptor makes that type's static initialization run before
        /// this class is first used. The local variable holding the descriptor is not used.
        /// </summary>
        static application_control() {
          object descriptor = global::FrameWork.Data.Teleconferencing.Teleconferencing.Descriptor;
        }
      }
      
      /// <summary>
      /// Carries a login or logout command with error text, a parameters string, an action on field
      /// 12 and a state on field 13. Unlike application_control it has no call id, and its
      /// parameters field is number 11, so its tags differ from those of the control message.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class application_authentication : pb::GeneratedMessageLite<application_authentication, application_authentication.Builder> {
        private application_authentication() { }
        private static readonly application_authentication defaultInstance = new application_authentication().MakeReadOnly();
        /// <summary>
        /// Sorted for BinarySearch and paired by index with the tags below. For example, "action"
        /// at index 0 maps to tag 96.
        /// </summary>
        private static readonly string[] _applicationAuthenticationFieldNames = new string[] { "action", "error", "parameters", "state" };
        /// <summary>
        /// action is 12*8 = 96, error is 82, parameters is 11*8+2 = 90, and state is 13*8 = 104.
        /// </summary>
        private static readonly uint[] _applicationAuthenticationFieldTags = new uint[] { 96, 82, 90, 104 };
        private int memoizedSerializedSize = -1;
        
        public static application_authentication DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override application_authentication DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override application_authentication ThisMessage {
          get { return this; }
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static class Types {
          #region Enums
          /// <summary>
          /// ACTIVE shares 2 with authenticated, not the value of authenticating. A parsed 2
          /// therefore compares equal to ACTIVE.
          /// </summary>
          public enum state_enum {
            authenticating = 1,
            authenticated = 2,
            no_state = 0,
            errored = 2147483646,
            // The names the app desktop's Zoom control uses for the same states.
            ACTIVE = authenticated,
            INACTIVE = no_state,
            ERRORED = errored,
          }
          
          /// <summary>
          /// Only login, logout and no_action have their own numbers. ADD shares 1 with login, and
          /// logout has no alias.
          /// </summary>
          public enum action_enum {
            login = 1,
            logout = 2,
            no_action = 0,
            // The names the app desktop's Zoom control uses for the same actions.
            ADD = login,
            NONE = no_action,
          }
          
          #endregion
          
        }
        #endregion
        
        private bool hasError;
        public const int ErrorFieldNumber = 10;
        private string error_ = "";
        public bool HasError {
          get { return hasError; }
        }
        public string Error {
          get { return error_; }
        }
        
        private bool hasParameters;
        public const int ParametersFieldNumber = 11;
        private string parameters_ = "";
        public bool HasParameters {
          get { return hasParameters; }
        }
        public string Parameters {
          get { return parameters_; }
        }
        
        private bool hasState;
        public const int StateFieldNumber = 13;
        private global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.state_enum state_;
        public bool HasState {
          get { return hasState; }
        }
        public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.state_enum State {
          get { return state_; }
        }
        
        private bool hasAction;
        /// <summary>
        /// Action is declared after state but has the lower field number. WriteTo follows the
        /// numbers, so action (12) goes on the wire before state (13).
        /// </summary>
        public const int ActionFieldNumber = 12;
        private global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.action_enum action_;
        public bool HasAction {
          get { return hasAction; }
        }
        public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.action_enum Action {
          get { return action_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// Writes in field-number order 10, 11, 12, 13: error, parameters, action, state. The names
        /// come from indexes 1, 2, 0 and 3 of the sorted array.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _applicationAuthenticationFieldNames;
          if (hasError) {
            output.WriteString(10, field_names[1], Error);
          }
          if (hasParameters) {
            output.WriteString(11, field_names[2], Parameters);
          }
          if (hasAction) {
            output.WriteEnum(12, field_names[0], (int) Action, Action);
          }
          if (hasState) {
            output.WriteEnum(13, field_names[3], (int) State, State);
          }
        }
        
        /// <summary>
        /// Adding the fields in a different order from WriteTo does not change the total. Example:
        /// Action login and State authenticated give 2 + 2 = 4 bytes; State errored alone gives 1 +
        /// 5 = 6 bytes.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasError) {
              size += pb::CodedOutputStream.ComputeStringSize(10, Error);
            }
            if (hasParameters) {
              size += pb::CodedOutputStream.ComputeStringSize(11, Parameters);
            }
            if (hasState) {
              size += pb::CodedOutputStream.ComputeEnumSize(13, (int) State);
            }
            if (hasAction) {
              size += pb::CodedOutputStream.ComputeEnumSize(12, (int) Action);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// Because XOR is used, equal strings in different fields cancel out. Error "a" and
        /// Parameters "a" together leave only the type hash plus the enum fields. Equal instances
        /// still hash alike.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasError) hash ^= error_.GetHashCode();
          if (hasParameters) hash ^= parameters_.GetHashCode();
          if (hasState) hash ^= state_.GetHashCode();
          if (hasAction) hash ^= action_.GetHashCode();
          return hash;
        }
        
        public override bool Equals(object obj) {
          application_authentication other = obj as application_authentication;
          if (other == null) return false;
          if (hasError != other.hasError || (hasError && !error_.Equals(other.error_))) return false;
          if (hasParameters != other.hasParameters || (hasParameters && !parameters_.Equals(other.parameters_))) return false;
          if (hasState != other.hasState || (hasState && !state_.Equals(other.state_))) return false;
          if (hasAction != other.hasAction || (hasAction && !action_.Equals(other.action_))) return false;
          return true;
        }
        
        /// <summary>
        /// Prints action before state, following the field numbers rather than the order of
        /// declaration.
        /// </summary>
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("error", hasError, error_, writer);
          PrintField("parameters", hasParameters, parameters_, writer);
          PrintField("action", hasAction, action_, writer);
          PrintField("state", hasState, state_, writer);
        }
        #region MessageLite Methods
        public static application_authentication ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static application_authentication ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static application_authentication ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static application_authentication ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static application_authentication ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static application_authentication ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static application_authentication ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static application_authentication ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static application_authentication ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static application_authentication ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        /// <summary>
        /// Like application_control, this message has no list to freeze, so only the builder's flag
        /// marks it read-only.
        /// </summary>
        private application_authentication MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(application_authentication prototype) {
          return new Builder(prototype);
        }
        #endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<application_authentication, Builder> {
          private bool resultIsReadOnly;
          private application_authentication result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(application_authentication cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// The flag is cleared before MergeFrom(original) for the same reason as in the other
          /// builders: the nested PrepareBuilder call has to see a private copy, or the two calls
          /// would recurse forever.
          /// </summary>
          private application_authentication PrepareBuilder() {
            if (resultIsReadOnly) {
              application_authentication original = result;
              result = new application_authentication();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override application_authentication MessageBeingBuilt {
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
          
          public override application_authentication DefaultInstanceForType {
            get { return global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.DefaultInstance; }
          }
          
          /// <summary>
          /// If nothing changed since the last call, this returns the same instance again.
          /// MakeReadOnly here only returns this.
          /// </summary>
          public override application_authentication BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is application_authentication) {
              return MergeFrom((application_authentication) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// Example: this builder holds Action login and other holds only State authenticated; the
          /// result has both. Error and Parameters go through the string setters, which throw on
          /// null.
          /// </summary>
          public override Builder MergeFrom(application_authentication other) {
            if (other == global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasError) {
              Error = other.Error;
            }
            if (other.HasParameters) {
              Parameters = other.Parameters;
            }
            if (other.HasState) {
              State = other.State;
            }
            if (other.HasAction) {
              Action = other.Action;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Besides 82 and 90 for the strings, tag 96 reads action and tag 104 reads state. A
          /// text-style name such as "parameters" at index 2 becomes 90 before the switch.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_applicationAuthenticationFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _applicationAuthenticationFieldTags[field_ordinal];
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
                case 82: {
                  result.hasError = input.ReadString(ref result.error_);
                  break;
                }
                case 90: {
                  result.hasParameters = input.ReadString(ref result.parameters_);
                  break;
                }
                // Field 12 as a varint. As with state, hasAction is set only when ReadEnum returns
                // true.
                case 96: {
                  object unknown;
                  if(input.ReadEnum(ref result.action_, out unknown)) {
                    result.hasAction = true;
                  }
                  break;
                }
                case 104: {
                  object unknown;
                  if(input.ReadEnum(ref result.state_, out unknown)) {
                    result.hasState = true;
                  }
                  break;
                }
              }
            }
            
            return this;
          }
          
          public bool HasError {
            get { return result.hasError; }
          }
          public string Error {
            get { return result.Error; }
            set { SetError(value); }
          }
          public Builder SetError(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasError = true;
            result.error_ = value;
            return this;
          }
          public Builder ClearError() {
            PrepareBuilder();
            result.hasError = false;
            result.error_ = "";
            return this;
          }
          
          public bool HasParameters {
            get { return result.hasParameters; }
          }
          public string Parameters {
            get { return result.Parameters; }
            set { SetParameters(value); }
          }
          public Builder SetParameters(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasParameters = true;
            result.parameters_ = value;
            return this;
          }
          public Builder ClearParameters() {
            PrepareBuilder();
            result.hasParameters = false;
            result.parameters_ = "";
            return this;
          }
          
          public bool HasState {
            get { return result.hasState; }
          }
          public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.state_enum State {
            get { return result.State; }
            set { SetState(value); }
          }
          public Builder SetState(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.state_enum value) {
            PrepareBuilder();
            result.hasState = true;
            result.state_ = value;
            return this;
          }
          public Builder ClearState() {
            PrepareBuilder();
            result.hasState = false;
            result.state_ = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.state_enum.no_state;
            return this;
          }
          
          public bool HasAction {
            get { return result.hasAction; }
          }
          public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.action_enum Action {
            get { return result.Action; }
            set { SetAction(value); }
          }
          public Builder SetAction(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.action_enum value) {
            PrepareBuilder();
            result.hasAction = true;
            result.action_ = value;
            return this;
          }
          public Builder ClearAction() {
            PrepareBuilder();
            result.hasAction = false;
            result.action_ = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Types.action_enum.no_action;
            return this;
          }
        }
        /// <summary>
        /// Forces the static initialization of Teleconferencing before this type is first used.
        /// </summary>
        static application_authentication() {
          object descriptor = global::FrameWork.Data.Teleconferencing.Teleconferencing.Descriptor;
        }
      }
      
      /// <summary>
      /// One participant in a call: a numeric user id, an agent id, a user name, a sub group, a
      /// position index and a status, on field numbers 10 to 15. The outer message keeps any number
      /// of these in order in participants_.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      public sealed class call_participant : pb::GeneratedMessageLite<call_participant, call_participant.Builder> {
        private call_participant() { }
        private static readonly call_participant defaultInstance = new call_participant().MakeReadOnly();
        /// <summary>
        /// In ordinal order, "status" comes before "sub_group" because 't' sorts before 'u', and
        /// "user_id" comes before "user_name" because 'i' sorts before 'n'. The BinarySearch in
        /// MergeFrom depends on this order.
        /// </summary>
        private static readonly string[] _callParticipantFieldNames = new string[] { "agent_id", "participant_index", "status", "sub_group", "user_id", "user_name" };
        /// <summary>
        /// user_id (10*8 = 80) and participant_index (14*8 = 112) are varints, and status is 15*8 =
        /// 120. The strings are agent_id 90, user_name 98 and sub_group 106.
        /// </summary>
        private static readonly uint[] _callParticipantFieldTags = new uint[] { 90, 112, 120, 106, 80, 98 };
        private int memoizedSerializedSize = -1;
        
        public static call_participant DefaultInstance {
          get { return defaultInstance; }
        }
        
        public override call_participant DefaultInstanceForType {
          get { return DefaultInstance; }
        }
        
        protected override call_participant ThisMessage {
          get { return this; }
        }
        
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static class Types {
          #region Enums
          /// <summary>
          /// Although named state_enum, this type is stored in the status field. Unlike the enums
          /// of the other two messages, it has no alias names.
          /// </summary>
          public enum state_enum {
            /// <summary>
            ///  0=none, 1=speaking, 2=muted, 2147483646=errored    
            /// </summary>
            speaking = 1,
            muted = 2,
            no_state = 0,
            errored = 2147483646,
          }
          
          #endregion
          
        }
        #endregion
        
        /// <summary>
        /// The has-flag matters because 0 is a storable id. SetUserId(0) sets the flag and costs 2
        /// bytes on the wire, while an unset id costs nothing.
        /// </summary>
        private bool hasUserId;
        public const int UserIdFieldNumber = 10;
        private uint userId_;
        public bool HasUserId {
          get { return hasUserId; }
        }
        /// <summary>
        /// uint is not a CLS type, so each member that exposes it is marked as not CLS-compliant.
        /// </summary>
        [global::System.CLSCompliant(false)]
        public uint UserId {
          get { return userId_; }
        }
        
        private bool hasAgentId;
        public const int AgentIdFieldNumber = 11;
        private string agentId_ = "";
        public bool HasAgentId {
          get { return hasAgentId; }
        }
        public string AgentId {
          get { return agentId_; }
        }
        
        private bool hasUserName;
        public const int UserNameFieldNumber = 12;
        private string userName_ = "";
        public bool HasUserName {
          get { return hasUserName; }
        }
        public string UserName {
          get { return userName_; }
        }
        
        private bool hasSubGroup;
        public const int SubGroupFieldNumber = 13;
        private string subGroup_ = "";
        public bool HasSubGroup {
          get { return hasSubGroup; }
        }
        public string SubGroup {
          get { return subGroup_; }
        }
        
        private bool hasParticipantIndex;
        public const int ParticipantIndexFieldNumber = 14;
        private uint participantIndex_;
        public bool HasParticipantIndex {
          get { return hasParticipantIndex; }
        }
        [global::System.CLSCompliant(false)]
        public uint ParticipantIndex {
          get { return participantIndex_; }
        }
        
        private bool hasStatus;
        public const int StatusFieldNumber = 15;
        private global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Types.state_enum status_;
        public bool HasStatus {
          get { return hasStatus; }
        }
        public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Types.state_enum Status {
          get { return status_; }
        }
        
        public override bool IsInitialized {
          get {
            return true;
          }
        }
        
        /// <summary>
        /// uint fields are written as varints. UserId 300 needs two payload bytes, so with its tag
        /// the field takes 3 bytes.
        /// </summary>
        public override void WriteTo(pb::ICodedOutputStream output) {
          int size = SerializedSize;
          string[] field_names = _callParticipantFieldNames;
          if (hasUserId) {
            output.WriteUInt32(10, field_names[4], UserId);
          }
          if (hasAgentId) {
            output.WriteString(11, field_names[0], AgentId);
          }
          if (hasUserName) {
            output.WriteString(12, field_names[5], UserName);
          }
          if (hasSubGroup) {
            output.WriteString(13, field_names[3], SubGroup);
          }
          if (hasParticipantIndex) {
            output.WriteUInt32(14, field_names[1], ParticipantIndex);
          }
          if (hasStatus) {
            output.WriteEnum(15, field_names[2], (int) Status, Status);
          }
        }
        
        /// <summary>
        /// Example: UserId 300 costs 3 bytes, UserName "ab" costs 1+1+2 = 4 and Status muted costs
        /// 2, giving 9 bytes. ParticipantIndex 0, when set, still adds 2 bytes.
        /// </summary>
        public override int SerializedSize {
          get {
            int size = memoizedSerializedSize;
            if (size != -1) return size;
            
            size = 0;
            if (hasUserId) {
              size += pb::CodedOutputStream.ComputeUInt32Size(10, UserId);
            }
            if (hasAgentId) {
              size += pb::CodedOutputStream.ComputeStringSize(11, AgentId);
            }
            if (hasUserName) {
              size += pb::CodedOutputStream.ComputeStringSize(12, UserName);
            }
            if (hasSubGroup) {
              size += pb::CodedOutputStream.ComputeStringSize(13, SubGroup);
            }
            if (hasParticipantIndex) {
              size += pb::CodedOutputStream.ComputeUInt32Size(14, ParticipantIndex);
            }
            if (hasStatus) {
              size += pb::CodedOutputStream.ComputeEnumSize(15, (int) Status);
            }
            memoizedSerializedSize = size;
            return size;
          }
        }
        
        /// <summary>
        /// A uint hashes to its own value, so UserId 5 and ParticipantIndex 5 XOR to zero and leave
        /// only the other fields' hashes. Equals still tells such instances apart.
        /// </summary>
        public override int GetHashCode() {
          int hash = GetType().GetHashCode();
          if (hasUserId) hash ^= userId_.GetHashCode();
          if (hasAgentId) hash ^= agentId_.GetHashCode();
          if (hasUserName) hash ^= userName_.GetHashCode();
          if (hasSubGroup) hash ^= subGroup_.GetHashCode();
          if (hasParticipantIndex) hash ^= participantIndex_.GetHashCode();
          if (hasStatus) hash ^= status_.GetHashCode();
          return hash;
        }
        
        /// <summary>
        /// UserId set to 0 differs from UserId unset, because Equals compares the flags first.
        /// </summary>
        public override bool Equals(object obj) {
          call_participant other = obj as call_participant;
          if (other == null) return false;
          if (hasUserId != other.hasUserId || (hasUserId && !userId_.Equals(other.userId_))) return false;
          if (hasAgentId != other.hasAgentId || (hasAgentId && !agentId_.Equals(other.agentId_))) return false;
          if (hasUserName != other.hasUserName || (hasUserName && !userName_.Equals(other.userName_))) return false;
          if (hasSubGroup != other.hasSubGroup || (hasSubGroup && !subGroup_.Equals(other.subGroup_))) return false;
          if (hasParticipantIndex != other.hasParticipantIndex || (hasParticipantIndex && !participantIndex_.Equals(other.participantIndex_))) return false;
          if (hasStatus != other.hasStatus || (hasStatus && !status_.Equals(other.status_))) return false;
          return true;
        }
        
        public override void PrintTo(global::System.IO.TextWriter writer) {
          PrintField("user_id", hasUserId, userId_, writer);
          PrintField("agent_id", hasAgentId, agentId_, writer);
          PrintField("user_name", hasUserName, userName_, writer);
          PrintField("sub_group", hasSubGroup, subGroup_, writer);
          PrintField("participant_index", hasParticipantIndex, participantIndex_, writer);
          PrintField("status", hasStatus, status_, writer);
        }
        #region MessageLite Methods
        public static call_participant ParseFrom(pb::ByteString data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static call_participant ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static call_participant ParseFrom(byte[] data) {
          return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
        }
        public static call_participant ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
        }
        public static call_participant ParseFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static call_participant ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        public static call_participant ParseDelimitedFrom(global::System.IO.Stream input) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
        }
        public static call_participant ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
        }
        public static call_participant ParseFrom(pb::ICodedInputStream input) {
          return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
        }
        public static call_participant ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
          return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
        }
        private call_participant MakeReadOnly() {
          return this;
        }
        
        public static Builder CreateBuilder() { return new Builder(); }
        public override Builder ToBuilder() { return CreateBuilder(this); }
        public override Builder CreateBuilderForType() { return new Builder(); }
        public static Builder CreateBuilder(call_participant prototype) {
          return new Builder(prototype);
        }
        #endregion
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public sealed partial class Builder : pb::GeneratedBuilderLite<call_participant, Builder> {
          private bool resultIsReadOnly;
          private call_participant result;
          
          protected override Builder ThisBuilder {
            get { return this; }
          }
          
          public Builder() {
            result = DefaultInstance;
            resultIsReadOnly = true;
          }
          internal Builder(call_participant cloneFrom) {
            result = cloneFrom;
            resultIsReadOnly = true;
          }
          
          /// <summary>
          /// Copying a participant creates a new call_participant and merges the shared fields into
          /// it, so the built instance that is held in some outer list is never written to.
          /// </summary>
          private call_participant PrepareBuilder() {
            if (resultIsReadOnly) {
              call_participant original = result;
              result = new call_participant();
              resultIsReadOnly = false;
              MergeFrom(original);
            }
            return result;
          }
          
          public override bool IsInitialized {
            get { return result.IsInitialized; }
          }
          
          protected override call_participant MessageBeingBuilt {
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
          
          public override call_participant DefaultInstanceForType {
            get { return global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.DefaultInstance; }
          }
          
          /// <summary>
          /// After this call, the next setter copies first, so a participant already added to an
          /// outer list keeps its values.
          /// </summary>
          public override call_participant BuildPartial() {
            if (resultIsReadOnly) {
              return result;
            }
            resultIsReadOnly = true;
            return result.MakeReadOnly();
          }
          
          public override Builder MergeFrom(pb::IMessageLite other) {
            if (other is call_participant) {
              return MergeFrom((call_participant) other);
            } else {
              base.MergeFrom(other);
              return this;
            }
          }
          
          /// <summary>
          /// UserId and ParticipantIndex go through setters that have no null check. The string
          /// fields go through SetAgentId, SetUserName and SetSubGroup, which throw on null.
          /// </summary>
          public override Builder MergeFrom(call_participant other) {
            if (other == global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.DefaultInstance) return this;
            PrepareBuilder();
            if (other.HasUserId) {
              UserId = other.UserId;
            }
            if (other.HasAgentId) {
              AgentId = other.AgentId;
            }
            if (other.HasUserName) {
              UserName = other.UserName;
            }
            if (other.HasSubGroup) {
              SubGroup = other.SubGroup;
            }
            if (other.HasParticipantIndex) {
              ParticipantIndex = other.ParticipantIndex;
            }
            if (other.HasStatus) {
              Status = other.Status;
            }
            return this;
          }
          
          public override Builder MergeFrom(pb::ICodedInputStream input) {
            return MergeFrom(input, pb::ExtensionRegistry.Empty);
          }
          
          /// <summary>
          /// Cases 80 and 112 read uint varints, 90, 98 and 106 read strings, and 120 reads the
          /// status enum.
          /// </summary>
          public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
            PrepareBuilder();
            uint tag;
            string field_name;
            while (input.ReadTag(out tag, out field_name)) {
              if(tag == 0 && field_name != null) {
                int field_ordinal = global::System.Array.BinarySearch(_callParticipantFieldNames, field_name, global::System.StringComparer.Ordinal);
                if(field_ordinal >= 0)
                  tag = _callParticipantFieldTags[field_ordinal];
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
                // Field 10 with wire type 0. The return value of ReadUInt32 becomes hasUserId.
                case 80: {
                  result.hasUserId = input.ReadUInt32(ref result.userId_);
                  break;
                }
                case 90: {
                  result.hasAgentId = input.ReadString(ref result.agentId_);
                  break;
                }
                case 98: {
                  result.hasUserName = input.ReadString(ref result.userName_);
                  break;
                }
                case 106: {
                  result.hasSubGroup = input.ReadString(ref result.subGroup_);
                  break;
                }
                case 112: {
                  result.hasParticipantIndex = input.ReadUInt32(ref result.participantIndex_);
                  break;
                }
                case 120: {
                  object unknown;
                  if(input.ReadEnum(ref result.status_, out unknown)) {
                    result.hasStatus = true;
                  }
                  break;
                }
              }
            }
            
            return this;
          }
          
          public bool HasUserId {
            get { return result.hasUserId; }
          }
          [global::System.CLSCompliant(false)]
          public uint UserId {
            get { return result.UserId; }
            set { SetUserId(value); }
          }
          /// <summary>
          /// Any uint is accepted, including 0, and it marks the field as present.
          /// </summary>
          [global::System.CLSCompliant(false)]
          public Builder SetUserId(uint value) {
            PrepareBuilder();
            result.hasUserId = true;
            result.userId_ = value;
            return this;
          }
          /// <summary>
          /// Restores 0, the value of an id that was never set, along with clearing the flag.
          /// </summary>
          public Builder ClearUserId() {
            PrepareBuilder();
            result.hasUserId = false;
            result.userId_ = 0;
            return this;
          }
          
          public bool HasAgentId {
            get { return result.hasAgentId; }
          }
          public string AgentId {
            get { return result.AgentId; }
            set { SetAgentId(value); }
          }
          public Builder SetAgentId(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasAgentId = true;
            result.agentId_ = value;
            return this;
          }
          public Builder ClearAgentId() {
            PrepareBuilder();
            result.hasAgentId = false;
            result.agentId_ = "";
            return this;
          }
          
          public bool HasUserName {
            get { return result.hasUserName; }
          }
          public string UserName {
            get { return result.UserName; }
            set { SetUserName(value); }
          }
          public Builder SetUserName(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasUserName = true;
            result.userName_ = value;
            return this;
          }
          public Builder ClearUserName() {
            PrepareBuilder();
            result.hasUserName = false;
            result.userName_ = "";
            return this;
          }
          
          public bool HasSubGroup {
            get { return result.hasSubGroup; }
          }
          public string SubGroup {
            get { return result.SubGroup; }
            set { SetSubGroup(value); }
          }
          public Builder SetSubGroup(string value) {
            pb::ThrowHelper.ThrowIfNull(value, "value");
            PrepareBuilder();
            result.hasSubGroup = true;
            result.subGroup_ = value;
            return this;
          }
          public Builder ClearSubGroup() {
            PrepareBuilder();
            result.hasSubGroup = false;
            result.subGroup_ = "";
            return this;
          }
          
          public bool HasParticipantIndex {
            get { return result.hasParticipantIndex; }
          }
          [global::System.CLSCompliant(false)]
          public uint ParticipantIndex {
            get { return result.ParticipantIndex; }
            set { SetParticipantIndex(value); }
          }
          [global::System.CLSCompliant(false)]
          public Builder SetParticipantIndex(uint value) {
            PrepareBuilder();
            result.hasParticipantIndex = true;
            result.participantIndex_ = value;
            return this;
          }
          public Builder ClearParticipantIndex() {
            PrepareBuilder();
            result.hasParticipantIndex = false;
            result.participantIndex_ = 0;
            return this;
          }
          
          public bool HasStatus {
            get { return result.hasStatus; }
          }
          public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Types.state_enum Status {
            get { return result.Status; }
            set { SetStatus(value); }
          }
          public Builder SetStatus(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Types.state_enum value) {
            PrepareBuilder();
            result.hasStatus = true;
            result.status_ = value;
            return this;
          }
          public Builder ClearStatus() {
            PrepareBuilder();
            result.hasStatus = false;
            result.status_ = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Types.state_enum.no_state;
            return this;
          }
        }
        /// <summary>
        /// Reading the descriptor runs Teleconferencing's static initialization before this type is
        /// first used.
        /// </summary>
        static call_participant() {
          object descriptor = global::FrameWork.Data.Teleconferencing.Teleconferencing.Descriptor;
        }
      }
      
      #endregion
      
    }
    #endregion
    
    /// <summary>
    /// name is field 10, a length-delimited string with tag 82.
    /// </summary>
    private bool hasName;
    public const int NameFieldNumber = 10;
    private string name_ = "";
    public bool HasName {
      get { return hasName; }
    }
    public string Name {
      get { return name_; }
    }
    
    /// <summary>
    /// Rule: when hasControl is true, control_ is not null, because SetControl and MergeControl
    /// reject null and ClearControl resets both together. Equals and GetHashCode call control_
    /// directly on the strength of this.
    /// </summary>
    private bool hasControl;
    public const int ControlFieldNumber = 11;
    private global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control control_;
    public bool HasControl {
      get { return hasControl; }
    }
    /// <summary>
    /// When control is unset, this returns the empty application_control, so callers can read
    /// Control.State without a null check. HasControl tells an empty control apart from an absent
    /// one.
    /// </summary>
    public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control Control {
      get { return control_ ?? global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.DefaultInstance; }
    }
    
    /// <summary>
    /// This is a repeated field with no has-flag. An empty list means the field is absent, and
    /// WriteTo skips it.
    /// </summary>
    public const int ParticipantsFieldNumber = 12;
    /// <summary>
    /// The list is writable while a Builder owns this instance. MakeReadOnly is called on it when
    /// BuildPartial freezes the message.
    /// </summary>
    private pbc::PopsicleList<global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant> participants_ = new pbc::PopsicleList<global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant>();
    /// <summary>
    /// Returns the list itself, not a copy. On a built message, MakeReadOnly has already been
    /// called on it.
    /// </summary>
    public scg::IList<global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant> ParticipantsList {
      get { return participants_; }
    }
    public int ParticipantsCount {
      get { return participants_.Count; }
    }
    /// <summary>
    /// index must point to an existing entry, from 0 to ParticipantsCount - 1.
    /// </summary>
    public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant GetParticipants(int index) {
      return participants_[index];
    }
    
    private bool hasAuthentication;
    public const int AuthenticationFieldNumber = 13;
    /// <summary>
    /// This field follows the same rule as control_: hasAuthentication true means non-null, and the
    /// Authentication getter substitutes the empty instance when the field is unset.
    /// </summary>
    private global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication authentication_;
    public bool HasAuthentication {
      get { return hasAuthentication; }
    }
    public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication Authentication {
      get { return authentication_ ?? global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.DefaultInstance; }
    }
    
    /// <summary>
    /// The flag separates an explicit 0 from no value being sent. Nothing in this class compares
    /// ParticipantsCount with this value.
    /// </summary>
    private bool hasMaxParticipantCount;
    public const int MaxParticipantCountFieldNumber = 14;
    private uint maxParticipantCount_;
    public bool HasMaxParticipantCount {
      get { return hasMaxParticipantCount; }
    }
    [global::System.CLSCompliant(false)]
    public uint MaxParticipantCount {
      get { return maxParticipantCount_; }
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    /// <summary>
    /// Sub-messages are written with a length prefix through WriteMessage, and participants are
    /// written as one tag-98 record per element through WriteMessageArray. Reading SerializedSize
    /// first also fills the cached sizes of the nested messages, which the length prefixes need.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _teleconferencingApplicationFieldNames;
      if (hasName) {
        output.WriteString(10, field_names[3], Name);
      }
      if (hasControl) {
        output.WriteMessage(11, field_names[1], Control);
      }
      if (participants_.Count > 0) {
        output.WriteMessageArray(12, field_names[4], participants_);
      }
      if (hasAuthentication) {
        output.WriteMessage(13, field_names[0], Authentication);
      }
      if (hasMaxParticipantCount) {
        output.WriteUInt32(14, field_names[2], MaxParticipantCount);
      }
    }
    
    /// <summary>
    /// Each sub-message costs its tag, a length varint and its own size. Example: a control of 7
    /// bytes costs 1+1+7 = 9, two participants of 9 bytes each add 2 × 11 = 22, and Name "m1" adds
    /// 4, for 35 bytes in all.
    /// </summary>
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        if (hasName) {
          size += pb::CodedOutputStream.ComputeStringSize(10, Name);
        }
        if (hasControl) {
          size += pb::CodedOutputStream.ComputeMessageSize(11, Control);
        }
        foreach (global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant element in ParticipantsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(12, element);
        }
        if (hasAuthentication) {
          size += pb::CodedOutputStream.ComputeMessageSize(13, Authentication);
        }
        if (hasMaxParticipantCount) {
          size += pb::CodedOutputStream.ComputeUInt32Size(14, MaxParticipantCount);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// Participants are XORed into the hash, so their order does not change it, while Equals does
    /// check order. Instances that Equals accepts still hash alike.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasName) hash ^= name_.GetHashCode();
      if (hasControl) hash ^= control_.GetHashCode();
      foreach(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant i in participants_)
        hash ^= i.GetHashCode();
      if (hasAuthentication) hash ^= authentication_.GetHashCode();
      if (hasMaxParticipantCount) hash ^= maxParticipantCount_.GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Participants must match pairwise in the same order, after the counts agree. control_ and
    /// authentication_ are compared by value through their own Equals.
    /// </summary>
    public override bool Equals(object obj) {
      teleconferencing_application other = obj as teleconferencing_application;
      if (other == null) return false;
      if (hasName != other.hasName || (hasName && !name_.Equals(other.name_))) return false;
      if (hasControl != other.hasControl || (hasControl && !control_.Equals(other.control_))) return false;
      if(participants_.Count != other.participants_.Count) return false;
      for (int ix=0; ix < participants_.Count; ix++)
        if(!participants_[ix].Equals(other.participants_[ix])) return false;
      if (hasAuthentication != other.hasAuthentication || (hasAuthentication && !authentication_.Equals(other.authentication_))) return false;
      if (hasMaxParticipantCount != other.hasMaxParticipantCount || (hasMaxParticipantCount && !maxParticipantCount_.Equals(other.maxParticipantCount_))) return false;
      return true;
    }
    
    /// <summary>
    /// The participants overload of PrintField takes no has-flag, since an empty list stands for an
    /// absent field.
    /// </summary>
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("name", hasName, name_, writer);
      PrintField("control", hasControl, control_, writer);
      PrintField("participants", participants_, writer);
      PrintField("authentication", hasAuthentication, authentication_, writer);
      PrintField("max_participant_count", hasMaxParticipantCount, maxParticipantCount_, writer);
    }
    #region MessageLite Methods
    public static teleconferencing_application ParseFrom(pb::ByteString data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static teleconferencing_application ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static teleconferencing_application ParseFrom(byte[] data) {
      return ((Builder) CreateBuilder().MergeFrom(data)).BuildParsed();
    }
    public static teleconferencing_application ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(data, extensionRegistry)).BuildParsed();
    }
    public static teleconferencing_application ParseFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static teleconferencing_application ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    public static teleconferencing_application ParseDelimitedFrom(global::System.IO.Stream input) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input)).BuildParsed();
    }
    public static teleconferencing_application ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeDelimitedFrom(input, extensionRegistry)).BuildParsed();
    }
    public static teleconferencing_application ParseFrom(pb::ICodedInputStream input) {
      return ((Builder) CreateBuilder().MergeFrom(input)).BuildParsed();
    }
    public static teleconferencing_application ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return ((Builder) CreateBuilder().MergeFrom(input, extensionRegistry)).BuildParsed();
    }
    /// <summary>
    /// Only participants_ needs freezing. The sub-messages were already built when they were
    /// stored, and they are kept as they are.
    /// </summary>
    private teleconferencing_application MakeReadOnly() {
      participants_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(teleconferencing_application prototype) {
      return new Builder(prototype);
    }
    #endregion
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<teleconferencing_application, Builder> {
      private bool resultIsReadOnly;
      private teleconferencing_application result;
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(teleconferencing_application cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// The copy gets its participants through MergeFrom, which adds them to the new instance's
      /// own list, so the shared original's list is never written to.
      /// </summary>
      private teleconferencing_application PrepareBuilder() {
        if (resultIsReadOnly) {
          teleconferencing_application original = result;
          result = new teleconferencing_application();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override teleconferencing_application MessageBeingBuilt {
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
      
      public override teleconferencing_application DefaultInstanceForType {
        get { return global::FrameWork.Data.Teleconferencing.teleconferencing_application.DefaultInstance; }
      }
      
      /// <summary>
      /// MakeReadOnly freezes the participant list here. Because resultIsReadOnly is now true,
      /// PrepareBuilder makes a new copy before the next change.
      /// </summary>
      public override teleconferencing_application BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is teleconferencing_application) {
          return MergeFrom((teleconferencing_application) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      /// <summary>
      /// Scalars are overwritten, sub-messages are merged field by field through MergeControl and
      /// MergeAuthentication, and participants are appended. Example: this builder has Name "a" and
      /// participants [p1], and other has Name "b" and [p2]; the result has Name "b" and
      /// participants [p1, p2].
      /// </summary>
      public override Builder MergeFrom(teleconferencing_application other) {
        if (other == global::FrameWork.Data.Teleconferencing.teleconferencing_application.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasName) {
          Name = other.Name;
        }
        if (other.HasControl) {
          MergeControl(other.Control);
        }
        if (other.participants_.Count != 0) {
          result.participants_.Add(other.participants_);
        }
        if (other.HasAuthentication) {
          MergeAuthentication(other.Authentication);
        }
        if (other.HasMaxParticipantCount) {
          MaxParticipantCount = other.MaxParticipantCount;
        }
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Uses the same tag loop as the nested builders. Tags 90 and 106 build their sub-messages
      /// through sub-builders, and tag 98 appends to the participant list.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_teleconferencingApplicationFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _teleconferencingApplicationFieldTags[field_ordinal];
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
            case 82: {
              result.hasName = input.ReadString(ref result.name_);
              break;
            }
            // If a control is already present, the new bytes are merged into a builder seeded with
            // it, so field 11 appearing twice combines both parts. For example, a first record
            // with CallId and a second with State yield a control holding both. The control setter
            // then stores the BuildPartial result.
            case 90: {
              global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Builder subBuilder = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.CreateBuilder();
              if (result.hasControl) {
                subBuilder.MergeFrom(Control);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              Control = subBuilder.BuildPartial();
              break;
            }
            // ReadMessageArray parses call_participant records using DefaultInstance as the
            // prototype and appends each one to participants_. Entries read earlier stay in the
            // list.
            case 98: {
              input.ReadMessageArray(tag, field_name, result.participants_, global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.DefaultInstance, extensionRegistry);
              break;
            }
            case 106: {
              global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Builder subBuilder = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.CreateBuilder();
              if (result.hasAuthentication) {
                subBuilder.MergeFrom(Authentication);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              Authentication = subBuilder.BuildPartial();
              break;
            }
            // Field 14 as a varint, read into a uint, so values above int.MaxValue are kept as
            // they are.
            case 112: {
              result.hasMaxParticipantCount = input.ReadUInt32(ref result.maxParticipantCount_);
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
      
      public bool HasControl {
        get { return result.hasControl; }
      }
      public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control Control {
        get { return result.Control; }
        set { SetControl(value); }
      }
      /// <summary>
      /// Replaces any earlier control completely, unlike MergeControl, which combines the fields.
      /// </summary>
      public Builder SetControl(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasControl = true;
        result.control_ = value;
        return this;
      }
      /// <summary>
      /// Build freezes the sub-builder's current state. Later edits to that sub-builder copy first,
      /// so they do not change the stored control.
      /// </summary>
      public Builder SetControl(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasControl = true;
        result.control_ = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// If a control is already present and is not the shared empty one, value's set fields are
      /// merged over it through a temporary builder; otherwise value is stored as it is. Either
      /// way, hasControl ends up true.
      /// </summary>
      public Builder MergeControl(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasControl &&
            result.control_ != global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.DefaultInstance) {
          result.control_ = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.CreateBuilder(result.control_).MergeFrom(value).BuildPartial();
        } else {
          result.control_ = value;
        }
        result.hasControl = true;
        return this;
      }
      /// <summary>
      /// null is fine here because the Control getter substitutes DefaultInstance while hasControl
      /// is false.
      /// </summary>
      public Builder ClearControl() {
        PrepareBuilder();
        result.hasControl = false;
        result.control_ = null;
        return this;
      }
      
      /// <summary>
      /// Calls PrepareBuilder first, so the returned list belongs to this builder's private copy
      /// and can be edited directly. After BuildPartial that list is frozen, and the next call
      /// makes a new copy.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant> ParticipantsList {
        get { return PrepareBuilder().participants_; }
      }
      /// <summary>
      /// Reads result without copying, so counting the participants of a shared instance costs
      /// nothing.
      /// </summary>
      public int ParticipantsCount {
        get { return result.ParticipantsCount; }
      }
      public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant GetParticipants(int index) {
        return result.GetParticipants(index);
      }
      /// <summary>
      /// Replaces the entry at index, which must already exist. AddParticipants is the way to grow
      /// the list.
      /// </summary>
      public Builder SetParticipants(int index, global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.participants_[index] = value;
        return this;
      }
      public Builder SetParticipants(int index, global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.participants_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddParticipants(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.participants_.Add(value);
        return this;
      }
      public Builder AddParticipants(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.participants_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends the values in their enumeration order, after the existing entries.
      /// </summary>
      public Builder AddRangeParticipants(scg::IEnumerable<global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant> values) {
        PrepareBuilder();
        result.participants_.Add(values);
        return this;
      }
      /// <summary>
      /// Empties the list. Since this field has no has-flag, an empty list is what marks it as
      /// absent.
      /// </summary>
      public Builder ClearParticipants() {
        PrepareBuilder();
        result.participants_.Clear();
        return this;
      }
      
      public bool HasAuthentication {
        get { return result.hasAuthentication; }
      }
      public global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication Authentication {
        get { return result.Authentication; }
        set { SetAuthentication(value); }
      }
      public Builder SetAuthentication(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasAuthentication = true;
        result.authentication_ = value;
        return this;
      }
      public Builder SetAuthentication(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasAuthentication = true;
        result.authentication_ = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Example: the stored authentication has Action login, and value has only State
      /// authenticated; the merged result has both. With no stored authentication, or only the
      /// empty one, value is stored as it is.
      /// </summary>
      public Builder MergeAuthentication(global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasAuthentication &&
            result.authentication_ != global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.DefaultInstance) {
          result.authentication_ = global::FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_authentication.CreateBuilder(result.authentication_).MergeFrom(value).BuildPartial();
        } else {
          result.authentication_ = value;
        }
        result.hasAuthentication = true;
        return this;
      }
      /// <summary>
      /// Like ClearControl, this stores null and relies on the Authentication getter to substitute
      /// the empty instance.
      /// </summary>
      public Builder ClearAuthentication() {
        PrepareBuilder();
        result.hasAuthentication = false;
        result.authentication_ = null;
        return this;
      }
      
      public bool HasMaxParticipantCount {
        get { return result.hasMaxParticipantCount; }
      }
      [global::System.CLSCompliant(false)]
      public uint MaxParticipantCount {
        get { return result.MaxParticipantCount; }
        set { SetMaxParticipantCount(value); }
      }
      /// <summary>
      /// Any uint is accepted, including 0, and setting it marks the field present. Nothing here
      /// checks it against the number of participants.
      /// </summary>
      [global::System.CLSCompliant(false)]
      public Builder SetMaxParticipantCount(uint value) {
        PrepareBuilder();
        result.hasMaxParticipantCount = true;
        result.maxParticipantCount_ = value;
        return this;
      }
      public Builder ClearMaxParticipantCount() {
        PrepareBuilder();
        result.hasMaxParticipantCount = false;
        result.maxParticipantCount_ = 0;
        return this;
      }
    }
    /// <summary>
    /// Reading Teleconferencing.Descriptor runs that type's static initialization before this
    /// message type is first used.
    /// </summary>
    static teleconferencing_application() {
      object descriptor = global::FrameWork.Data.Teleconferencing.Teleconferencing.Descriptor;
    }
  }
  
  #endregion
  
}

#endregion Designer generated code
