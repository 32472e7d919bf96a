// Replacement for Google.ProtocolBuffers' ByteString, written from its callers.
using System;

namespace Google.ProtocolBuffers
{
    /// <summary>Immutable bytes, the form that ParseFrom(ByteString) takes and ToByteString gives.</summary>
    public sealed class ByteString : IEquatable<ByteString>
    {
        private readonly byte[] bytes;

        private ByteString(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public static ByteString CopyFrom(byte[] bytes)
        {
            ThrowHelper.ThrowIfNull(bytes, "bytes");
            return new ByteString((byte[])bytes.Clone());
        }

        internal static ByteString AttachBytes(byte[] bytes)
        {
            return new ByteString(bytes);
        }

        public int Length
        {
            get { return bytes.Length; }
        }

        public byte[] ToByteArray()
        {
            return (byte[])bytes.Clone();
        }

        internal byte[] Bytes
        {
            get { return bytes; }
        }

        public bool Equals(ByteString other)
        {
            return other != null && bytes.AsSpan().SequenceEqual(other.bytes);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ByteString);
        }

        public override int GetHashCode()
        {
            HashCode hash = new HashCode();
            hash.AddBytes(bytes);
            return hash.ToHashCode();
        }
    }
}
