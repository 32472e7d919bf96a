// Replacement for Google.ProtocolBuffers' IBuilderLite, written from its callers.
namespace Google.ProtocolBuffers
{
    /// <summary>A builder, whatever its message type: what a stream parses an embedded message into.</summary>
    public interface IBuilderLite
    {
        bool IsInitialized { get; }

        IBuilderLite WeakMergeFrom(ICodedInputStream input, ExtensionRegistry registry);

        IMessageLite WeakBuildPartial();

        /// <summary>The message; refuses one whose required fields are not all set.</summary>
        IMessageLite WeakBuild();

        IBuilderLite WeakClear();

        IBuilderLite WeakClone();

        IBuilderLite WeakMergeFrom(ByteString data);

        IMessageLite WeakDefaultInstanceForType { get; }
    }
}
