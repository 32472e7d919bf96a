// Replacement for Google.ProtocolBuffers' InvalidProtocolBufferException, written from its callers.
using System;
using System.IO;

namespace Google.ProtocolBuffers
{
    /// <summary>Bytes that are not a valid message, or a parsed message that lacks a required field.</summary>
    public class InvalidProtocolBufferException : IOException
    {
        public InvalidProtocolBufferException(string message)
            : base(message)
        {
        }

        public InvalidProtocolBufferException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public static InvalidProtocolBufferException InvalidTag()
        {
            return new InvalidProtocolBufferException("Protocol message contained an invalid tag (zero).");
        }
    }
}
