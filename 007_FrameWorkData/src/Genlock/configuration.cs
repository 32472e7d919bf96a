#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
namespace FrameWork.Data.Genlock {

  #region Messages
  /// <summary>
  /// The genlock settings that the UI writes to the engine's shared state "Genlock.Configuration"
  /// (field numbers of this build's own).
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class configuration : pb::GeneratedMessageLite<configuration, configuration.Builder> {
    private configuration() { }
    private static readonly configuration defaultInstance = new configuration().MakeReadOnly();
    private static readonly string[] _configurationFieldNames = new string[] { "center_freq", "horizontal_position", "phase", "reference_type", "vertical_position" };
    private static readonly uint[] _configurationFieldTags = new uint[] { 9, 25, 33, 40, 17 };
    public static configuration DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override configuration DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override configuration ThisMessage {
      get { return this; }
    }
    
    public const int CenterFreqFieldNumber = 1;
    private bool hasCenterFreq;
    private double centerFreq_;
    public bool HasCenterFreq {
      get { return hasCenterFreq; }
    }
    public double CenterFreq {
      get { return centerFreq_; }
    }
    
    public const int VerticalPositionFieldNumber = 2;
    private bool hasVerticalPosition;
    private double verticalPosition_;
    public bool HasVerticalPosition {
      get { return hasVerticalPosition; }
    }
    public double VerticalPosition {
      get { return verticalPosition_; }
    }
    
    public const int HorizontalPositionFieldNumber = 3;
    private bool hasHorizontalPosition;
    private double horizontalPosition_;
    public bool HasHorizontalPosition {
      get { return hasHorizontalPosition; }
    }
    public double HorizontalPosition {
      get { return horizontalPosition_; }
    }
    
    public const int PhaseFieldNumber = 4;
    private bool hasPhase;
    private double phase_;
    public bool HasPhase {
      get { return hasPhase; }
    }
    public double Phase {
      get { return phase_; }
    }
    
    public const int ReferenceTypeFieldNumber = 5;
    private bool hasReferenceType;
    private global::FrameWork.Data.Genlock.configuration.Types.reference_type_enum referenceType_ = global::FrameWork.Data.Genlock.configuration.Types.reference_type_enum.GENLOCK_REF_SD;
    public bool HasReferenceType {
      get { return hasReferenceType; }
    }
    public global::FrameWork.Data.Genlock.configuration.Types.reference_type_enum ReferenceType {
      get { return referenceType_; }
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _configurationFieldNames;
      if (hasCenterFreq) {
        output.WriteDouble(1, field_names[0], CenterFreq);
      }
      if (hasVerticalPosition) {
        output.WriteDouble(2, field_names[4], VerticalPosition);
      }
      if (hasHorizontalPosition) {
        output.WriteDouble(3, field_names[1], HorizontalPosition);
      }
      if (hasPhase) {
        output.WriteDouble(4, field_names[2], Phase);
      }
      if (hasReferenceType) {
        output.WriteEnum(5, field_names[3], (int) ReferenceType, ReferenceType);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        if (hasCenterFreq) {
          size += pb::CodedOutputStream.ComputeDoubleSize(1, CenterFreq);
        }
        if (hasVerticalPosition) {
          size += pb::CodedOutputStream.ComputeDoubleSize(2, VerticalPosition);
        }
        if (hasHorizontalPosition) {
          size += pb::CodedOutputStream.ComputeDoubleSize(3, HorizontalPosition);
        }
        if (hasPhase) {
          size += pb::CodedOutputStream.ComputeDoubleSize(4, Phase);
        }
        if (hasReferenceType) {
          size += pb::CodedOutputStream.ComputeEnumSize(5, (int) ReferenceType);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasCenterFreq) hash ^= centerFreq_.GetHashCode();
      if (hasVerticalPosition) hash ^= verticalPosition_.GetHashCode();
      if (hasHorizontalPosition) hash ^= horizontalPosition_.GetHashCode();
      if (hasPhase) hash ^= phase_.GetHashCode();
      if (hasReferenceType) hash ^= referenceType_.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      configuration other = obj as configuration;
      if (other == null) return false;
      if (hasCenterFreq != other.hasCenterFreq || (hasCenterFreq && !centerFreq_.Equals(other.centerFreq_))) return false;
      if (hasVerticalPosition != other.hasVerticalPosition || (hasVerticalPosition && !verticalPosition_.Equals(other.verticalPosition_))) return false;
      if (hasHorizontalPosition != other.hasHorizontalPosition || (hasHorizontalPosition && !horizontalPosition_.Equals(other.horizontalPosition_))) return false;
      if (hasPhase != other.hasPhase || (hasPhase && !phase_.Equals(other.phase_))) return false;
      if (hasReferenceType != other.hasReferenceType || (hasReferenceType && !referenceType_.Equals(other.referenceType_))) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("center_freq", hasCenterFreq, centerFreq_, writer);
      PrintField("vertical_position", hasVerticalPosition, verticalPosition_, writer);
      PrintField("horizontal_position", hasHorizontalPosition, horizontalPosition_, writer);
      PrintField("phase", hasPhase, phase_, writer);
      PrintField("reference_type", hasReferenceType, referenceType_, writer);
    }
    
    public static configuration ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static configuration ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static configuration ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static configuration ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    private configuration MakeReadOnly() {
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
        get { return global::FrameWork.Data.Genlock.configuration.DefaultInstance; }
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
        if (other == global::FrameWork.Data.Genlock.configuration.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasCenterFreq) {
          CenterFreq = other.CenterFreq;
        }
        if (other.HasVerticalPosition) {
          VerticalPosition = other.VerticalPosition;
        }
        if (other.HasHorizontalPosition) {
          HorizontalPosition = other.HorizontalPosition;
        }
        if (other.HasPhase) {
          Phase = other.Phase;
        }
        if (other.HasReferenceType) {
          ReferenceType = other.ReferenceType;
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
            case 9: {
              result.hasCenterFreq = input.ReadDouble(ref result.centerFreq_);
              break;
            }
            case 17: {
              result.hasVerticalPosition = input.ReadDouble(ref result.verticalPosition_);
              break;
            }
            case 25: {
              result.hasHorizontalPosition = input.ReadDouble(ref result.horizontalPosition_);
              break;
            }
            case 33: {
              result.hasPhase = input.ReadDouble(ref result.phase_);
              break;
            }
            case 40: {
              object unknown;
              if(input.ReadEnum(ref result.referenceType_, out unknown)) {
                result.hasReferenceType = true;
              }
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public bool HasCenterFreq {
        get { return result.hasCenterFreq; }
      }
      public double CenterFreq {
        get { return result.CenterFreq; }
        set { SetCenterFreq(value); }
      }
      public Builder SetCenterFreq(double value) {
        PrepareBuilder();
        result.hasCenterFreq = true;
        result.centerFreq_ = value;
        return this;
      }
      public Builder ClearCenterFreq() {
        PrepareBuilder();
        result.hasCenterFreq = false;
        result.centerFreq_ = 0D;
        return this;
      }
      
      public bool HasVerticalPosition {
        get { return result.hasVerticalPosition; }
      }
      public double VerticalPosition {
        get { return result.VerticalPosition; }
        set { SetVerticalPosition(value); }
      }
      public Builder SetVerticalPosition(double value) {
        PrepareBuilder();
        result.hasVerticalPosition = true;
        result.verticalPosition_ = value;
        return this;
      }
      public Builder ClearVerticalPosition() {
        PrepareBuilder();
        result.hasVerticalPosition = false;
        result.verticalPosition_ = 0D;
        return this;
      }
      
      public bool HasHorizontalPosition {
        get { return result.hasHorizontalPosition; }
      }
      public double HorizontalPosition {
        get { return result.HorizontalPosition; }
        set { SetHorizontalPosition(value); }
      }
      public Builder SetHorizontalPosition(double value) {
        PrepareBuilder();
        result.hasHorizontalPosition = true;
        result.horizontalPosition_ = value;
        return this;
      }
      public Builder ClearHorizontalPosition() {
        PrepareBuilder();
        result.hasHorizontalPosition = false;
        result.horizontalPosition_ = 0D;
        return this;
      }
      
      public bool HasPhase {
        get { return result.hasPhase; }
      }
      public double Phase {
        get { return result.Phase; }
        set { SetPhase(value); }
      }
      public Builder SetPhase(double value) {
        PrepareBuilder();
        result.hasPhase = true;
        result.phase_ = value;
        return this;
      }
      public Builder ClearPhase() {
        PrepareBuilder();
        result.hasPhase = false;
        result.phase_ = 0D;
        return this;
      }
      
      public bool HasReferenceType {
        get { return result.hasReferenceType; }
      }
      public global::FrameWork.Data.Genlock.configuration.Types.reference_type_enum ReferenceType {
        get { return result.ReferenceType; }
        set { SetReferenceType(value); }
      }
      public Builder SetReferenceType(global::FrameWork.Data.Genlock.configuration.Types.reference_type_enum value) {
        PrepareBuilder();
        result.hasReferenceType = true;
        result.referenceType_ = value;
        return this;
      }
      public Builder ClearReferenceType() {
        PrepareBuilder();
        result.hasReferenceType = false;
        result.referenceType_ = global::FrameWork.Data.Genlock.configuration.Types.reference_type_enum.GENLOCK_REF_SD;
        return this;
      }
    }
    static configuration() {
      object.ReferenceEquals(global::FrameWork.Data.Genlock.GenlockConfiguration.Descriptor, null);
    }
    
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      public enum reference_type_enum {
        GENLOCK_REF_SD = 1,
        GENLOCK_REF_HD = 2,
        GENLOCK_REF_DISABLED = 3,
      }
      
    }
    #endregion
    
  }

  #endregion

}

#endregion Designer generated code
