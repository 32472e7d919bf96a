// Replacement for Google.ProtocolBuffers' GeneratedBuilderLite, written from its callers.
using System;
using System.IO;
using gp = global::Google.Protobuf;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Base of every generated builder: the generated class merges a message or a stream of fields,
    /// and this class feeds it bytes and streams and builds the result.
    /// </summary>
    public abstract class GeneratedBuilderLite<TMessage, TBuilder> : IBuilderLite
        where TMessage : GeneratedMessageLite<TMessage, TBuilder>
        where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>
    {
        protected abstract TBuilder ThisBuilder { get; }

        protected abstract TMessage MessageBeingBuilt { get; }

        public abstract bool IsInitialized { get; }

        public abstract TMessage DefaultInstanceForType { get; }

        public abstract TBuilder Clear();

        public abstract TBuilder Clone();

        public abstract TMessage BuildPartial();

        public abstract TBuilder MergeFrom(TMessage other);

        public abstract TBuilder MergeFrom(ICodedInputStream input);

        public abstract TBuilder MergeFrom(ICodedInputStream input, ExtensionRegistry extensionRegistry);

        /// <summary>A message of another type is merged by its wire form: the fields that share a number and type.</summary>
        public virtual TBuilder MergeFrom(IMessageLite other)
        {
            byte[] bytes = new byte[other.SerializedSize];
            gp::CodedOutputStream output = new gp::CodedOutputStream(bytes);
            other.WriteTo(new CodedOutputStream(output));
            output.CheckNoSpaceLeft();
            return MergeFrom(bytes);
        }

        /// <summary>The message; refuses one whose required fields are not all set.</summary>
        public TMessage Build()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("Message " + typeof(TMessage).Name + " is missing required fields.");
            }
            return BuildPartial();
        }

        /// <summary>As Build, for a message parsed from bytes that lack a required field.</summary>
        public TMessage BuildParsed()
        {
            if (!IsInitialized)
            {
                throw new InvalidProtocolBufferException("Message " + typeof(TMessage).Name + " is missing required fields.");
            }
            return BuildPartial();
        }

        public TBuilder MergeFrom(ByteString data)
        {
            return MergeFrom(data, ExtensionRegistry.Empty);
        }

        public TBuilder MergeFrom(ByteString data, ExtensionRegistry extensionRegistry)
        {
            return MergeFrom(data.Bytes, extensionRegistry);
        }

        public TBuilder MergeFrom(byte[] data)
        {
            return MergeFrom(data, ExtensionRegistry.Empty);
        }

        public TBuilder MergeFrom(byte[] data, ExtensionRegistry extensionRegistry)
        {
            return Parse(new gp::CodedInputStream(data), extensionRegistry);
        }

        public TBuilder MergeFrom(Stream input)
        {
            return MergeFrom(input, ExtensionRegistry.Empty);
        }

        public TBuilder MergeFrom(Stream input, ExtensionRegistry extensionRegistry)
        {
            return Parse(new gp::CodedInputStream(input, true), extensionRegistry);
        }

        public TBuilder MergeDelimitedFrom(Stream input)
        {
            return MergeDelimitedFrom(input, ExtensionRegistry.Empty);
        }

        /// <summary>Reads a size varint, then that many bytes of message.</summary>
        public TBuilder MergeDelimitedFrom(Stream input, ExtensionRegistry extensionRegistry)
        {
            int size = 0;
            for (int shift = 0; ; shift += 7)
            {
                int b = input.ReadByte();
                if (b < 0 || shift > 28)
                {
                    throw new InvalidProtocolBufferException("Stream ended or held a malformed size before a delimited message.");
                }
                size |= (b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    break;
                }
            }
            byte[] data = new byte[size];
            try
            {
                input.ReadExactly(data, 0, size);
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidProtocolBufferException("Stream ended inside a delimited message.", e);
            }
            return MergeFrom(data, extensionRegistry);
        }

        private TBuilder Parse(gp::CodedInputStream input, ExtensionRegistry extensionRegistry)
        {
            try
            {
                return MergeFrom(new CodedInputStream(input), extensionRegistry);
            }
            catch (gp::InvalidProtocolBufferException e)
            {
                throw new InvalidProtocolBufferException(e.Message, e);
            }
        }

        /// <summary>
        /// A field that the message does not know is skipped: the lite runtime keeps no unknown
        /// fields, and the known ones around it are read as usual.
        /// </summary>
        protected virtual bool ParseUnknownField(ICodedInputStream input, ExtensionRegistry extensionRegistry, uint tag, string fieldName)
        {
            input.SkipField();
            return true;
        }

        IBuilderLite IBuilderLite.WeakMergeFrom(ICodedInputStream input, ExtensionRegistry registry)
        {
            return MergeFrom(input, registry);
        }

        IMessageLite IBuilderLite.WeakBuildPartial()
        {
            return BuildPartial();
        }

        IMessageLite IBuilderLite.WeakBuild()
        {
            return Build();
        }

        IBuilderLite IBuilderLite.WeakClear()
        {
            return Clear();
        }

        IBuilderLite IBuilderLite.WeakClone()
        {
            return Clone();
        }

        IBuilderLite IBuilderLite.WeakMergeFrom(ByteString data)
        {
            return MergeFrom(data);
        }

        IMessageLite IBuilderLite.WeakDefaultInstanceForType
        {
            get { return DefaultInstanceForType; }
        }
    }
}
