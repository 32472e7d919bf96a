// Replacement for Google.ProtocolBuffers' IMessageLite, written from its callers.
using System.IO;

namespace Google.ProtocolBuffers
{
    /// <summary>A built message, whatever its type: what builders merge from and streams write.</summary>
    public interface IMessageLite
    {
        bool IsInitialized { get; }

        int SerializedSize { get; }

        void WriteTo(ICodedOutputStream output);

        /// <summary>The message in the binary format.</summary>
        byte[] ToByteArray();

        /// <summary>The message in the binary format, as immutable bytes.</summary>
        ByteString ToByteString();

        void PrintTo(TextWriter writer);

        /// <summary>A new builder of this message's type (used to parse repeated messages of that type).</summary>
        IBuilderLite WeakCreateBuilderForType();

        /// <summary>A new builder that starts from this message.</summary>
        IBuilderLite WeakToBuilder();
    }
}
