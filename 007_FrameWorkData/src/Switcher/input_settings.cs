/*
 * Models three small Protocol Buffers messages made only of optional float fields: a four-edge
 * limit, a cropping (four edges plus horizontal and vertical smoothing) and a red/green/blue
 * color, with field numbers starting at 100. Each value has a has flag beside it, so a field left
 * unset and a field set to 0 stay distinct through merging, equality, hashing and writing.
 * Messages are built through a nested Builder that shares a message until its first change and
 * then works on a copy, and BuildPartial hands the message out and marks it shared again. Parsing
 * runs through the builder's stream MergeFrom, which maps each wire tag or field name onto one
 * field and passes anything else to the unknown-field handler.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;

namespace FrameWork.Data.Switcher
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class input_settings
    {
        #region Nested types

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class limit_type
            {

                #region Nested types

                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public sealed partial class Builder : pb::GeneratedBuilderLite<limit_type, Builder>
                {
                    /// <summary>
                    /// Starts from an existing message without copying it; resultIsReadOnly marks
                    /// it as shared, so the first change goes through PrepareBuilder and writes to
                    /// a fresh copy instead of the caller's message.
                    /// </summary>
                    internal Builder(limit_type cloneFrom)
                    {
                        result = cloneFrom;
                        resultIsReadOnly = true;
                    }

                    /// <summary>
                    /// Copy-on-write step that every change runs first: while result is shared, it
                    /// swaps in a new empty message and merges the old values into it, so the
                    /// shared message is never written.
                    /// </summary>
                    private limit_type PrepareBuilder()
                    {
                        if (resultIsReadOnly)
                        {
                            limit_type original = result;
                            result = new limit_type();
                            // The flag must be cleared before MergeFrom, because MergeFrom calls
                            // PrepareBuilder again and would otherwise come back into this branch
                            // without end.
                            resultIsReadOnly = false;
                            // When the original is the default instance, MergeFrom returns at once
                            // and the new copy simply stays empty, which is the same content.
                            MergeFrom(original);
                        }
                        return result;
                    }

                    public override bool IsInitialized
                    {
                        get { return result.IsInitialized; }
                    }

                    /// <summary>
                    /// The base class reaches the message through PrepareBuilder, so it always gets
                    /// a private, writable message and never the shared one.
                    /// </summary>
                    protected override limit_type MessageBeingBuilt
                    {
                        get
                        {
                            return PrepareBuilder();
                        }
                    }

                    /// <summary>
                    /// Resets by pointing back at the shared default instance instead of clearing
                    /// each field; the next setter copies it again through PrepareBuilder.
                    /// </summary>
                    public override Builder Clear()
                    {
                        result = global::FrameWork.Data.Switcher.input_settings.Types.limit_type.DefaultInstance;
                        resultIsReadOnly = true;
                        return this;
                    }

                    /// <summary>
                    /// A shared message can be shared by the clone as well, because neither builder
                    /// will write it; a message this builder is still writing is copied by merging,
                    /// so the two builders never write the same object.
                    /// </summary>
                    public override Builder Clone()
                    {
                        if (resultIsReadOnly)
                        {
                            return new Builder(result);
                        }
                        else
                        {
                            return new Builder().MergeFrom(result);
                        }
                    }

                    public override limit_type DefaultInstanceForType
                    {
                        get { return global::FrameWork.Data.Switcher.input_settings.Types.limit_type.DefaultInstance; }
                    }

                    /// <summary>
                    /// Returns the current message and marks it shared, so a later setter on this
                    /// builder copies first and the returned message keeps its values. Calling it
                    /// again with no change in between returns the same object.
                    /// </summary>
                    public override limit_type BuildPartial()
                    {
                        if (resultIsReadOnly)
                        {
                            return result;
                        }
                        resultIsReadOnly = true;
                        return result.MakeReadOnly();
                    }

                    /// <summary>
                    /// Messages of another type go to the base class merge; a limit_type goes to
                    /// the typed overload, which copies field by field.
                    /// </summary>
                    public override Builder MergeFrom(pb::IMessageLite other)
                    {
                        if (other is limit_type)
                        {
                            return MergeFrom((limit_type) other);
                        }
                        else
                        {
                            base.MergeFrom(other);
                            return this;
                        }
                    }

                    /// <summary>
                    /// Copies only the fields whose has flag is set in other, overwriting this
                    /// builder's values, while fields unset in other keep their current value. For
                    /// example, merging a message with only Top = 5 into one holding Left = 1 and
                    /// Top = 2 leaves Left = 1 and Top = 5.
                    /// </summary>
                    public override Builder MergeFrom(limit_type other)
                    {
                        // Merging the default instance changes nothing and returns before
                        // PrepareBuilder, so a shared message is not copied for it.
                        if (other == global::FrameWork.Data.Switcher.input_settings.Types.limit_type.DefaultInstance) return this;
                        PrepareBuilder();
                        if (other.HasLeft)
                        {
                            Left = other.Left;
                        }
                        if (other.HasRight)
                        {
                            Right = other.Right;
                        }
                        if (other.HasTop)
                        {
                            Top = other.Top;
                        }
                        if (other.HasBottom)
                        {
                            Bottom = other.Bottom;
                        }
                        return this;
                    }

                    /// <summary>
                    /// Reads with the empty extension registry.
                    /// </summary>
                    public override Builder MergeFrom(pb::ICodedInputStream input)
                    {
                        return MergeFrom(input, pb::ExtensionRegistry.Empty);
                    }

                    /// <summary>
                    /// Reads fields until the stream reports no more tags; a field that appears
                    /// more than once is overwritten each time, so the last value read wins.
                    /// </summary>
                    public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry)
                    {
                        PrepareBuilder();
                        uint tag;
                        string field_name;
                        while (input.ReadTag(out tag, out field_name))
                        {
                            // A tag of 0 together with a name means the stream identified the
                            // field by name; the name is looked up in the sorted name array by
                            // ordinal binary search and replaced by the tag stored at the same
                            // index of the parallel tag array.
                            if(tag == 0 && field_name != null)
                            {
                                int field_ordinal = global::System.Array.BinarySearch(_limitTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                                if(field_ordinal >= 0)
                                  tag = _limitTypeFieldTags[field_ordinal];
                                else
                                {
                                  // A name that is not in the list goes to the unknown-field
                                  // handler, and continue skips the switch for it.
                                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                                  continue;
                                }
                            }
                            switch (tag)
                            {
                                // A tag of 0 without a name is not a valid field and ends the
                                // parse with an exception.
                                case 0:
                                {
                                    throw pb::InvalidProtocolBufferException.InvalidTag();
                                }
                                default:
                                {
                                    // An end-group tag ends this message when it is read as a
                                    // nested group; the rest of the input belongs to the enclosing
                                    // message.
                                    if (pb::WireFormat.IsEndGroupTag(tag))
                                    {
                                        return this;
                                    }
                                    // Any other tag is a field this message does not define and is
                                    // handed to the unknown-field handler.
                                    ParseUnknownField(input, extensionRegistry, tag, field_name);
                                    break;
                                }
                                // Each case tag is the field number shifted left three bits plus
                                // wire type 5, the 32-bit fixed type used for floats: 100 * 8 + 5
                                // = 805 for left, then 813, 821 and 829 for right, top and bottom.
                                // ReadFloat writes straight into the field, and its return value
                                // becomes the has flag.
                                case 805: {
                                    result.hasLeft = input.ReadFloat(ref result.left_);
                                    break;
                                }
                                case 813: {
                                    result.hasRight = input.ReadFloat(ref result.right_);
                                    break;
                                }
                                case 821: {
                                    result.hasTop = input.ReadFloat(ref result.top_);
                                    break;
                                }
                                case 829: {
                                    result.hasBottom = input.ReadFloat(ref result.bottom_);
                                    break;
                                }
                            }
                        }

                        return this;
                    }


                    /// <summary>
                    /// Builder getters read result directly without PrepareBuilder, so reading a
                    /// value never causes a copy.
                    /// </summary>
                    public bool HasLeft {
                        get { return result.hasLeft; }
                    }
                    public float Left {
                        get { return result.Left; }
                        set { SetLeft(value); }
                    }
                    /// <summary>
                    /// Setting marks the field present even for 0, so a later merge or write
                    /// carries the value along.
                    /// </summary>
                    public Builder SetLeft(float value) {
                        PrepareBuilder();
                        result.hasLeft = true;
                        result.left_ = value;
                        return this;
                    }
                    /// <summary>
                    /// Clearing drops the has flag and zeroes the value, so the field is left out
                    /// when writing, merging and comparing.
                    /// </summary>
                    public Builder ClearLeft() {
                        PrepareBuilder();
                        result.hasLeft = false;
                        result.left_ = 0F;
                        return this;
                    }

                    public bool HasRight {
                        get { return result.hasRight; }
                    }
                    public float Right {
                        get { return result.Right; }
                        set { SetRight(value); }
                    }
                    public Builder SetRight(float value) {
                        PrepareBuilder();
                        result.hasRight = true;
                        result.right_ = value;
                        return this;
                    }
                    public Builder ClearRight() {
                        PrepareBuilder();
                        result.hasRight = false;
                        result.right_ = 0F;
                        return this;
                    }

                    public bool HasTop {
                        get { return result.hasTop; }
                    }
                    public float Top {
                        get { return result.Top; }
                        set { SetTop(value); }
                    }
                    public Builder SetTop(float value) {
                        PrepareBuilder();
                        result.hasTop = true;
                        result.top_ = value;
                        return this;
                    }
                    public Builder ClearTop() {
                        PrepareBuilder();
                        result.hasTop = false;
                        result.top_ = 0F;
                        return this;
                    }

                    public bool HasBottom {
                        get { return result.hasBottom; }
                    }
                    public float Bottom {
                        get { return result.Bottom; }
                        set { SetBottom(value); }
                    }
                    public Builder SetBottom(float value) {
                        PrepareBuilder();
                        result.hasBottom = true;
                        result.bottom_ = value;
                        return this;
                    }
                    public Builder ClearBottom() {
                        PrepareBuilder();
                        result.hasBottom = false;
                        result.bottom_ = 0F;
                        return this;
                    }
                }

                #endregion

            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class cropping_type : pb::GeneratedMessageLite<cropping_type, cropping_type.Builder>
            {
                /// <summary>
                /// Created once and shared by every builder that has not yet been changed and by
                /// Clear, so it must stay unmodified.
                /// </summary>
                private static readonly cropping_type defaultInstance = new cropping_type().MakeReadOnly();
                /// <summary>
                /// Names are kept in ordinal sorted order for the binary search in the builder's
                /// parse loop, and the tag array is parallel to it: bottom pairs with 829, left
                /// with 805, right with 813, smooth_horizontal with 837, smooth_vertical with 845
                /// and top with 821. A new field needs its name at its sorted position and its tag
                /// at the same index.
                /// </summary>
                private static readonly string[] _croppingTypeFieldNames = new string[] { "bottom", "left", "right", "smooth_horizontal", "smooth_vertical", "top" };
                private static readonly uint[] _croppingTypeFieldTags = new uint[] { 829, 805, 813, 837, 845, 821 };

                /// <summary>
                /// Field number 100; with the float wire type it is written as tag 805.
                /// </summary>
                public const int LeftFieldNumber = 100;
                private bool hasLeft;
                private float left_;

                public const int RightFieldNumber = 101;
                private bool hasRight;
                private float right_;

                public const int TopFieldNumber = 102;
                private bool hasTop;
                private float top_;

                public const int BottomFieldNumber = 103;
                private bool hasBottom;
                private float bottom_;

                /// <summary>
                /// Field numbers 104 and 105 for the smoothing values give tags 837 and 845.
                /// </summary>
                public const int SmoothHorizontalFieldNumber = 104;
                private bool hasSmoothHorizontal;
                private float smoothHorizontal_;

                public const int SmoothVerticalFieldNumber = 105;
                private bool hasSmoothVertical;
                private float smoothVertical_;
                /// <summary>
                /// Cached byte count for SerializedSize; -1 means it has not been computed yet.
                /// </summary>
                private int memoizedSerializedSize = -1;

                /// <summary>
                /// Touching SwitcherInputSettings.Descriptor forces that type's static initializer
                /// to run before this message type is first used.
                /// </summary>
                static cropping_type() {
                    object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherInputSettings.Descriptor, null);
                }
                /// <summary>
                /// Private, so instances come only from the default instance and from builders.
                /// </summary>
                private cropping_type() { }
                
                public static cropping_type DefaultInstance {
                    get { return defaultInstance; }
                }

                public override cropping_type DefaultInstanceForType {
                    get { return DefaultInstance; }
                }
                
                protected override cropping_type ThisMessage {
                    get { return this; }
                }

                public bool HasLeft {
                    get { return hasLeft; }
                }
                public float Left {
                    get { return left_; }
                }

                public bool HasRight {
                    get { return hasRight; }
                }
                public float Right {
                    get { return right_; }
                }

                public bool HasTop {
                    get { return hasTop; }
                }
                public float Top {
                    get { return top_; }
                }

                public bool HasBottom {
                    get { return hasBottom; }
                }
                public float Bottom {
                    get { return bottom_; }
                }

                public bool HasSmoothHorizontal {
                    get { return hasSmoothHorizontal; }
                }
                public float SmoothHorizontal {
                    get { return smoothHorizontal_; }
                }

                public bool HasSmoothVertical {
                    get { return hasSmoothVertical; }
                }
                public float SmoothVertical {
                    get { return smoothVertical_; }
                }

                /// <summary>
                /// Every field is optional, so a message is always complete and needs no check for
                /// missing fields.
                /// </summary>
                public override bool IsInitialized {
                    get {
                        return true;
                    }
                }

                /// <summary>
                /// Reading SerializedSize first fills the size cache. Only fields whose has flag is
                /// set are written, in field-number order, each with its name taken from its sorted
                /// position in the name array, so left uses index 1, top index 5 and bottom index
                /// 0.
                /// </summary>
                public override void WriteTo(pb::ICodedOutputStream output) {
                    int size = SerializedSize;
                    string[] field_names = _croppingTypeFieldNames;
                    if (hasLeft) {
                      output.WriteFloat(100, field_names[1], Left);
                    }
                    if (hasRight) {
                      output.WriteFloat(101, field_names[2], Right);
                    }
                    if (hasTop) {
                      output.WriteFloat(102, field_names[5], Top);
                    }
                    if (hasBottom) {
                      output.WriteFloat(103, field_names[0], Bottom);
                    }
                    if (hasSmoothHorizontal) {
                      output.WriteFloat(104, field_names[3], SmoothHorizontal);
                    }
                    if (hasSmoothVertical) {
                      output.WriteFloat(105, field_names[4], SmoothVertical);
                    }
                }

                /// <summary>
                /// Each present field costs a two-byte tag, since tags 805 to 845 are above 127 and
                /// need two varint bytes, plus four bytes for the float, so six bytes per field: a
                /// message with all six fields set is 36 bytes and an empty one 0 bytes.
                /// </summary>
                public override int SerializedSize {
                    get {
                        int size = memoizedSerializedSize;
                        // After the first call the cached value is returned without counting
                        // again.
                        if (size != -1) return size;

                        size = 0;
                        if (hasLeft)
                        {
                            size += pb::CodedOutputStream.ComputeFloatSize(100, Left);
                        }
                        if (hasRight)
                        {
                            size += pb::CodedOutputStream.ComputeFloatSize(101, Right);
                        }
                        if (hasTop)
                        {
                            size += pb::CodedOutputStream.ComputeFloatSize(102, Top);
                        }
                        if (hasBottom)
                        {
                            size += pb::CodedOutputStream.ComputeFloatSize(103, Bottom);
                        }
                        if (hasSmoothHorizontal)
                        {
                            size += pb::CodedOutputStream.ComputeFloatSize(104, SmoothHorizontal);
                        }
                        if (hasSmoothVertical)
                        {
                            size += pb::CodedOutputStream.ComputeFloatSize(105, SmoothVertical);
                        }
                        memoizedSerializedSize = size;
                        return size;
                    }
                }
                
                /// <summary>
                /// Starts from the type's hash and XORs in the hash of each present field, so unset
                /// fields have no effect and equal messages give equal hashes.
                /// </summary>
                public override int GetHashCode() {
                    int hash = GetType().GetHashCode();
                    if (hasLeft) hash ^= left_.GetHashCode();
                    if (hasRight) hash ^= right_.GetHashCode();
                    if (hasTop) hash ^= top_.GetHashCode();
                    if (hasBottom) hash ^= bottom_.GetHashCode();
                    if (hasSmoothHorizontal) hash ^= smoothHorizontal_.GetHashCode();
                    if (hasSmoothVertical) hash ^= smoothVertical_.GetHashCode();
                    return hash;
                }

                /// <summary>
                /// Two messages are equal only when every field has the same has flag and, where
                /// present, the same value. float.Equals treats NaN as equal to NaN, so a message
                /// holding NaN still equals a copy of itself.
                /// </summary>
                public override bool Equals(object obj) {
                    cropping_type other = obj as cropping_type;
                    if (other == null) return false;
                    if (hasLeft != other.hasLeft || (hasLeft && !left_.Equals(other.left_))) return false;
                    if (hasRight != other.hasRight || (hasRight && !right_.Equals(other.right_))) return false;
                    if (hasTop != other.hasTop || (hasTop && !top_.Equals(other.top_))) return false;
                    if (hasBottom != other.hasBottom || (hasBottom && !bottom_.Equals(other.bottom_))) return false;
                    if (hasSmoothHorizontal != other.hasSmoothHorizontal || (hasSmoothHorizontal && !smoothHorizontal_.Equals(other.smoothHorizontal_))) return false;
                    if (hasSmoothVertical != other.hasSmoothVertical || (hasSmoothVertical && !smoothVertical_.Equals(other.smoothVertical_))) return false;
                    return true;
                }

                /// <summary>
                /// Prints each field under its wire name and passes its has flag along with the
                /// value.
                /// </summary>
                public override void PrintTo(global::System.IO.TextWriter writer) {
                    PrintField("left", hasLeft, left_, writer);
                    PrintField("right", hasRight, right_, writer);
                    PrintField("top", hasTop, top_, writer);
                    PrintField("bottom", hasBottom, bottom_, writer);
                    PrintField("smooth_horizontal", hasSmoothHorizontal, smoothHorizontal_, writer);
                    PrintField("smooth_vertical", hasSmoothVertical, smoothVertical_, writer);
                }

                /// <summary>
                /// Every ParseFrom overload makes a fresh builder, merges the input into it and
                /// finishes with BuildParsed, so each call returns a new message that no other
                /// builder shares.
                /// </summary>
                public static cropping_type ParseFrom(pb::ByteString data) {
                    return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static cropping_type ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
                    return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
                }
                public static cropping_type ParseFrom(byte[] data) {
                    return CreateBuilder().MergeFrom(data).BuildParsed();
                }
                public static cropping_type ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
                    return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
                }
                public static cropping_type ParseFrom(global::System.IO.Stream input) {
                    return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                public static cropping_type ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                    return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
                }
                /// <summary>
                /// Delimited reading expects a length prefix before the message bytes, which lets
                /// several messages be read one after another from one stream.
                /// </summary>
                public static cropping_type ParseDelimitedFrom(global::System.IO.Stream input) {
                    return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
                }
                public static cropping_type ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
                    return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
                }
                public static cropping_type ParseFrom(pb::ICodedInputStream input) {
                    return CreateBuilder().MergeFrom(input).BuildParsed();
                }
                public static cropping_type ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                    return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
                }
                
                /// <summary>
                /// Returns the instance itself; whether it may still be written is tracked by the
                /// builder's resultIsReadOnly flag, not inside the message.
                /// </summary>
                private cropping_type MakeReadOnly() {
                    return this;
                }
                
                /// <summary>
                /// A new builder starts from the shared default instance; ToBuilder and
                /// CreateBuilder(prototype) start from the given message and copy it only on the
                /// first change.
                /// </summary>
                public static Builder CreateBuilder() { return new Builder(); }
                public override Builder ToBuilder() { return CreateBuilder(this); }
                public override Builder CreateBuilderForType() { return new Builder(); }
                public static Builder CreateBuilder(cropping_type prototype) {
                    return new Builder(prototype);
                }

                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public sealed partial class Builder : pb::GeneratedBuilderLite<cropping_type, Builder>
                {
                    /// <summary>
                    /// True while result is the default instance, a prototype or a message already
                    /// handed out by BuildPartial, none of which may be written.
                    /// </summary>
                    private bool resultIsReadOnly;
                    private cropping_type result;

                    protected override Builder ThisBuilder {
                      get { return this; }
                    }
                    public Builder() {
                        result = DefaultInstance;
                        resultIsReadOnly = true;
                    }
                    internal Builder(cropping_type cloneFrom) {
                        result = cloneFrom;
                        resultIsReadOnly = true;
                    }

                    /// <summary>
                    /// Same copy-on-write step as in limit_type's builder: the flag is cleared
                    /// before MergeFrom so the nested PrepareBuilder call does not loop.
                    /// </summary>
                    private cropping_type PrepareBuilder() {
                        if (resultIsReadOnly) {
                            cropping_type original = result;
                            result = new cropping_type();
                            resultIsReadOnly = false;
                            MergeFrom(original);
                        }
                        return result;
                    }

                    public override bool IsInitialized {
                        get { return result.IsInitialized; }
                    }

                    protected override cropping_type MessageBeingBuilt {
                        get {
                            return PrepareBuilder();
                        }
                    }
                    
                    public override Builder Clear() {
                        result = DefaultInstance;
                        resultIsReadOnly = true;
                        return this;
                    }
                    
                    /// <summary>
                    /// A shared result is shared by the clone too; an unshared one is copied
                    /// through MergeFrom so each builder writes its own object.
                    /// </summary>
                    public override Builder Clone() {
                        if (resultIsReadOnly) {
                            return new Builder(result);
                        } else {
                            return new Builder().MergeFrom(result);
                        }
                    }
                    
                    public override cropping_type DefaultInstanceForType {
                        get { return global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance; }
                    }
                    
                    /// <summary>
                    /// Marks the message shared before returning it, so later setters on this
                    /// builder copy first and leave the returned message as it was.
                    /// </summary>
                    public override cropping_type BuildPartial() {
                        if (resultIsReadOnly) {
                            return result;
                        }
                        resultIsReadOnly = true;
                        return result.MakeReadOnly();
                    }
                    
                    public override Builder MergeFrom(pb::IMessageLite other) {
                        if (other is cropping_type) {
                            return MergeFrom((cropping_type) other);
                        } else {
                            base.MergeFrom(other);
                            return this;
                        }
                    }
                    
                    /// <summary>
                    /// Same merge rule as for limit_type over six fields: the has flag decides, so
                    /// a smoothing value of 0 that is set in other still replaces this builder's
                    /// value.
                    /// </summary>
                    public override Builder MergeFrom(cropping_type other) {
                        if (other == global::FrameWork.Data.Switcher.input_settings.Types.cropping_type.DefaultInstance) return this;
                        PrepareBuilder();
                        if (other.HasLeft) {
                            Left = other.Left;
                        }
                        if (other.HasRight) {
                            Right = other.Right;
                        }
                        if (other.HasTop) {
                            Top = other.Top;
                        }
                        if (other.HasBottom) {
                            Bottom = other.Bottom;
                        }
                        if (other.HasSmoothHorizontal) {
                            SmoothHorizontal = other.SmoothHorizontal;
                        }
                        if (other.HasSmoothVertical) {
                            SmoothVertical = other.SmoothVertical;
                        }
                        return this;
                    }
                    
                    public override Builder MergeFrom(pb::ICodedInputStream input) {
                        return MergeFrom(input, pb::ExtensionRegistry.Empty);
                    }
                    
                    /// <summary>
                    /// Same parse loop as in limit_type; the two smoothing fields arrive as tags
                    /// 837 and 845, and a repeated field keeps the last value read.
                    /// </summary>
                    public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
                        PrepareBuilder();
                        uint tag;
                        string field_name;
                        while (input.ReadTag(out tag, out field_name)) {
                            if(tag == 0 && field_name != null) {
                                int field_ordinal = global::System.Array.BinarySearch(_croppingTypeFieldNames, field_name, global::System.StringComparer.Ordinal);
                                if(field_ordinal >= 0)
                                  tag = _croppingTypeFieldTags[field_ordinal];
                                else {
                                  // Names missing from the sorted list go to the unknown-field
                                  // handler and the loop moves on to the next tag.
                                  ParseUnknownField(input, extensionRegistry, tag, field_name);
                                  continue;
                                }
                            }
                            switch (tag) {
                                case 0: {
                                    throw pb::InvalidProtocolBufferException.InvalidTag();
                                }
                                default: {
                                    // An end-group tag closes this message when it is nested as a
                                    // group.
                                    if (pb::WireFormat.IsEndGroupTag(tag)) {
                                        return this;
                                    }
                                    ParseUnknownField(input, extensionRegistry, tag, field_name);
                                    break;
                                }
                                case 805: {
                                    result.hasLeft = input.ReadFloat(ref result.left_);
                                    break;
                                }
                                case 813: {
                                    result.hasRight = input.ReadFloat(ref result.right_);
                                    break;
                                }
                                case 821: {
                                    result.hasTop = input.ReadFloat(ref result.top_);
                                    break;
                                }
                                case 829: {
                                    result.hasBottom = input.ReadFloat(ref result.bottom_);
                                    break;
                                }
                                // 104 * 8 + 5 = 837 for smooth_horizontal and 105 * 8 + 5 = 845
                                // for smooth_vertical.
                                case 837: {
                                    result.hasSmoothHorizontal = input.ReadFloat(ref result.smoothHorizontal_);
                                    break;
                                }
                                case 845: {
                                    result.hasSmoothVertical = input.ReadFloat(ref result.smoothVertical_);
                                    break;
                                }
                            }
                        }

                        return this;
                    }

                    
                    /// <summary>
                    /// Reads result without copying; only setters and clearers go through
                    /// PrepareBuilder.
                    /// </summary>
                    public bool HasLeft {
                        get { return result.hasLeft; }
                    }
                    public float Left {
                        get { return result.Left; }
                        set { SetLeft(value); }
                    }
                    public Builder SetLeft(float value) {
                        PrepareBuilder();
                        result.hasLeft = true;
                        result.left_ = value;
                        return this;
                    }
                    public Builder ClearLeft() {
                        PrepareBuilder();
                        result.hasLeft = false;
                        result.left_ = 0F;
                        return this;
                    }
                    
                    public bool HasRight {
                        get { return result.hasRight; }
                    }
                    public float Right {
                        get { return result.Right; }
                        set { SetRight(value); }
                    }
                    public Builder SetRight(float value) {
                        PrepareBuilder();
                        result.hasRight = true;
                        result.right_ = value;
                        return this;
                    }
                    public Builder ClearRight() {
                        PrepareBuilder();
                        result.hasRight = false;
                        result.right_ = 0F;
                        return this;
                    }
                    
                    public bool HasTop {
                        get { return result.hasTop; }
                    }
                    public float Top {
                        get { return result.Top; }
                        set { SetTop(value); }
                    }
                    public Builder SetTop(float value) {
                        PrepareBuilder();
                        result.hasTop = true;
                        result.top_ = value;
                        return this;
                    }
                    public Builder ClearTop() {
                        PrepareBuilder();
                        result.hasTop = false;
                        result.top_ = 0F;
                        return this;
                    }
                    
                    public bool HasBottom {
                        get { return result.hasBottom; }
                    }
                    public float Bottom {
                        get { return result.Bottom; }
                        set { SetBottom(value); }
                    }
                    public Builder SetBottom(float value) {
                        PrepareBuilder();
                        result.hasBottom = true;
                        result.bottom_ = value;
                        return this;
                    }
                    public Builder ClearBottom() {
                        PrepareBuilder();
                        result.hasBottom = false;
                        result.bottom_ = 0F;
                        return this;
                    }
                    
                    public bool HasSmoothHorizontal {
                        get { return result.hasSmoothHorizontal; }
                    }
                    public float SmoothHorizontal {
                        get { return result.SmoothHorizontal; }
                        set { SetSmoothHorizontal(value); }
                    }
                    /// <summary>
                    /// Sets the value and the has flag together, so a horizontal smoothing of 0 is
                    /// still written and merged.
                    /// </summary>
                    public Builder SetSmoothHorizontal(float value) {
                        PrepareBuilder();
                        result.hasSmoothHorizontal = true;
                        result.smoothHorizontal_ = value;
                        return this;
                    }
                    /// <summary>
                    /// Removes the field from output, merges and equality, and resets the stored
                    /// value to 0.
                    /// </summary>
                    public Builder ClearSmoothHorizontal() {
                        PrepareBuilder();
                        result.hasSmoothHorizontal = false;
                        result.smoothHorizontal_ = 0F;
                        return this;
                    }
                    
                    public bool HasSmoothVertical {
                        get { return result.hasSmoothVertical; }
                    }
                    public float SmoothVertical {
                        get { return result.SmoothVertical; }
                        set { SetSmoothVertical(value); }
                    }
                    /// <summary>
                    /// Sets the value and the has flag together; like every setter it returns the
                    /// builder so calls can be chained.
                    /// </summary>
                    public Builder SetSmoothVertical(float value) {
                        PrepareBuilder();
                        result.hasSmoothVertical = true;
                        result.smoothVertical_ = value;
                        return this;
                    }
                    public Builder ClearSmoothVertical() {
                        PrepareBuilder();
                        result.hasSmoothVertical = false;
                        result.smoothVertical_ = 0F;
                        return this;
                    }
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public sealed partial class color_type : pb::GeneratedMessageLite<color_type, color_type.Builder>
            {
                /// <summary>
                /// Shared, unmodified default used where no color has been set.
                /// </summary>
                private static readonly color_type defaultInstance = new color_type().MakeReadOnly();
                /// <summary>
                /// Sorted names blue, green, red pair with tags 821, 813, 805, that is field
                /// numbers 102, 101, 100 with the float wire type.
                /// </summary>
                private static readonly string[] _colorTypeFieldNames = new string[] { "blue", "green", "red" };
                private static readonly uint[] _colorTypeFieldTags = new uint[] { 821, 813, 805 };

                public const int RedFieldNumber = 100;
                private bool hasRed;
                private float red_;

                public const int GreenFieldNumber = 101;
                private bool hasGreen;
                private float green_;

                public const int BlueFieldNumber = 102;
                private bool hasBlue;
                private float blue_;

                /// <summary>
                /// Cached byte count; -1 means not computed yet.
                /// </summary>
                private int memoizedSerializedSize = -1;

                /// <summary>
                /// Private, so instances come only from the default instance.
                /// </summary>
                private color_type() { }

                public static color_type DefaultInstance {
                    get { return defaultInstance; }
                }

                public override color_type DefaultInstanceForType {
                    get { return DefaultInstance; }
                }

                protected override color_type ThisMessage {
                    get { return this; }
                }

                public bool HasRed {
                    get { return hasRed; }
                }
                public float Red {
                    get { return red_; }
                }

                public bool HasGreen {
                    get { return hasGreen; }
                }
                public float Green {
                    get { return green_; }
                }

                public bool HasBlue {
                    get { return hasBlue; }
                }
                public float Blue {
                    get { return blue_; }
                }

                /// <summary>
                /// All three channels are optional, so a color is always complete.
                /// </summary>
                public override bool IsInitialized
                {
                    get
                    {
                        return true;
                    }
                }

                /// <summary>
                /// Writes red, green and blue in field-number order, taking each name from its
                /// sorted position, so red uses index 2 and blue index 0; each present channel adds
                /// six bytes on the wire, a two-byte tag and a four-byte float.
                /// </summary>
                public override void WriteTo(pb::ICodedOutputStream output)
                {
                    int size = SerializedSize;
                    string[] field_names = _colorTypeFieldNames;
                    if (hasRed)
                    {
                        output.WriteFloat(100, field_names[2], Red);
                    }
                    if (hasGreen)
                    {
                        output.WriteFloat(101, field_names[1], Green);
                    }
                    if (hasBlue)
                    {
                        output.WriteFloat(102, field_names[0], Blue);
                    }
                }
            }
        }

        #endregion
    }
}

#endregion
