// Replacement for Google.ProtocolBuffers' GeneratedMessageLite, written from its callers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using gp = global::Google.Protobuf;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Base of every generated message: the generated class writes and sizes its own fields, and
    /// this class turns that into bytes, streams and text.
    /// </summary>
    public abstract class GeneratedMessageLite<TMessage, TBuilder> : IMessageLite
        where TMessage : GeneratedMessageLite<TMessage, TBuilder>
        where TBuilder : GeneratedBuilderLite<TMessage, TBuilder>
    {
        public abstract TMessage DefaultInstanceForType { get; }

        protected abstract TMessage ThisMessage { get; }

        public abstract bool IsInitialized { get; }

        public abstract int SerializedSize { get; }

        public abstract void WriteTo(ICodedOutputStream output);

        public abstract void PrintTo(TextWriter writer);

        public abstract TBuilder ToBuilder();

        public abstract TBuilder CreateBuilderForType();

        public IBuilderLite WeakCreateBuilderForType()
        {
            return CreateBuilderForType();
        }

        public IBuilderLite WeakToBuilder()
        {
            return ToBuilder();
        }

        /// <summary>The message's bytes; fails if WriteTo writes another count than SerializedSize.</summary>
        public byte[] ToByteArray()
        {
            byte[] bytes = new byte[SerializedSize];
            gp::CodedOutputStream output = new gp::CodedOutputStream(bytes);
            WriteTo(new CodedOutputStream(output));
            output.CheckNoSpaceLeft();
            return bytes;
        }

        public ByteString ToByteString()
        {
            return ByteString.AttachBytes(ToByteArray());
        }

        public void WriteTo(Stream output)
        {
            byte[] bytes = ToByteArray();
            output.Write(bytes, 0, bytes.Length);
        }

        public override string ToString()
        {
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            PrintTo(writer);
            return writer.ToString();
        }

        /// <summary>Prints one "name: value" line for each element of a repeated field.</summary>
        protected static void PrintField<T>(string name, IList<T> value, TextWriter writer)
        {
            foreach (T element in value)
            {
                PrintField(name, true, element, writer);
            }
        }

        /// <summary>Prints "name: value", or "name { ... }" for a message; nothing when the field is unset.</summary>
        protected static void PrintField(string name, bool hasValue, object value, TextWriter writer)
        {
            if (!hasValue)
            {
                return;
            }
            IMessageLite message = value as IMessageLite;
            if (message != null)
            {
                writer.WriteLine("{0} {{", name);
                message.PrintTo(writer);
                writer.WriteLine("}");
            }
            else if (value is string)
            {
                writer.WriteLine("{0}: \"{1}\"", name, ((string)value).Replace("\\", "\\\\").Replace("\"", "\\\""));
            }
            else
            {
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", name, value));
            }
        }
    }
}
