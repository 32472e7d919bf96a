// Replacement for Google.ProtocolBuffers' CodedInputStream, written from its callers: the bytes are
// read by Google.Protobuf's CodedInputStream.
using System;
using System.Collections.Generic;
using gp = global::Google.Protobuf;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Reads fields in the protocol-buffers binary format through Google.Protobuf. An embedded
    /// message, and a packed repeated field, is read whole and parsed from its own bytes.
    /// </summary>
    internal sealed class CodedInputStream : ICodedInputStream
    {
        private readonly gp::CodedInputStream input;

        internal CodedInputStream(gp::CodedInputStream input)
        {
            this.input = input;
        }

        private static CodedInputStream Over(gp::ByteString bytes)
        {
            return new CodedInputStream(new gp::CodedInputStream(bytes.ToByteArray()));
        }

        private static bool IsPacked(uint fieldTag)
        {
            return gp::WireFormat.GetTagWireType(fieldTag) == gp::WireFormat.WireType.LengthDelimited;
        }

        public bool ReadTag(out uint fieldTag, out string fieldName)
        {
            fieldName = null;
            fieldTag = input.ReadTag();
            return fieldTag != 0;
        }

        public bool ReadBool(ref bool value)
        {
            value = input.ReadBool();
            return true;
        }

        public bool ReadInt32(ref int value)
        {
            value = input.ReadInt32();
            return true;
        }

        public bool ReadInt64(ref long value)
        {
            value = input.ReadInt64();
            return true;
        }

        public bool ReadUInt32(ref uint value)
        {
            value = input.ReadUInt32();
            return true;
        }

        public bool ReadUInt64(ref ulong value)
        {
            value = input.ReadUInt64();
            return true;
        }

        public bool ReadFloat(ref float value)
        {
            value = input.ReadFloat();
            return true;
        }

        public bool ReadDouble(ref double value)
        {
            value = input.ReadDouble();
            return true;
        }

        public bool ReadString(ref string value)
        {
            value = input.ReadString();
            return true;
        }

        public bool ReadEnum<T>(ref T value, out object unknown) where T : struct, Enum
        {
            return ToEnum(input.ReadEnum(), ref value, out unknown);
        }

        private static bool ToEnum<T>(int number, ref T value, out object unknown) where T : struct, Enum
        {
            if (Enum.IsDefined(typeof(T), number))
            {
                value = (T)Enum.ToObject(typeof(T), number);
                unknown = null;
                return true;
            }
            unknown = number;
            return false;
        }

        public void ReadMessage(IBuilderLite builder, ExtensionRegistry extensionRegistry)
        {
            builder.WeakMergeFrom(Over(input.ReadBytes()), extensionRegistry);
        }

        public void ReadMessageArray<T>(uint fieldTag, string fieldName, ICollection<T> list, T messageType, ExtensionRegistry registry) where T : IMessageLite
        {
            IBuilderLite builder = messageType.WeakCreateBuilderForType();
            ReadMessage(builder, registry);
            list.Add((T)builder.WeakBuildPartial());
        }

        public void ReadStringArray(uint fieldTag, string fieldName, ICollection<string> list)
        {
            list.Add(input.ReadString());
        }

        public void ReadInt32Array(uint fieldTag, string fieldName, ICollection<int> list)
        {
            ReadArray(fieldTag, list, source => source.ReadInt32());
        }

        public void ReadUInt64Array(uint fieldTag, string fieldName, ICollection<ulong> list)
        {
            ReadArray(fieldTag, list, source => source.ReadUInt64());
        }

        public void ReadFloatArray(uint fieldTag, string fieldName, ICollection<float> list)
        {
            ReadArray(fieldTag, list, source => source.ReadFloat());
        }

        public void ReadDoubleArray(uint fieldTag, string fieldName, ICollection<double> list)
        {
            ReadArray(fieldTag, list, source => source.ReadDouble());
        }

        public void ReadBoolArray(uint fieldTag, string fieldName, ICollection<bool> list)
        {
            ReadArray(fieldTag, list, source => source.ReadBool());
        }

        /// <summary>One value under a plain tag; every value of the field under a packed (length-delimited) tag.</summary>
        private void ReadArray<T>(uint fieldTag, ICollection<T> list, Func<gp::CodedInputStream, T> read)
        {
            if (!IsPacked(fieldTag))
            {
                list.Add(read(input));
                return;
            }
            gp::CodedInputStream packed = new gp::CodedInputStream(input.ReadBytes().ToByteArray());
            while (!packed.IsAtEnd)
            {
                list.Add(read(packed));
            }
        }

        public void ReadEnumArray<T>(uint fieldTag, string fieldName, ICollection<T> list, out ICollection<object> unknown) where T : struct, Enum
        {
            unknown = null;
            gp::CodedInputStream source = IsPacked(fieldTag) ? new gp::CodedInputStream(input.ReadBytes().ToByteArray()) : input;
            do
            {
                T value = default(T);
                object unknownItem;
                if (ToEnum(source.ReadEnum(), ref value, out unknownItem))
                {
                    list.Add(value);
                }
                else
                {
                    if (unknown == null)
                    {
                        unknown = new List<object>();
                    }
                    unknown.Add(unknownItem);
                }
            } while (source != input && !source.IsAtEnd);
        }

        public void SkipField()
        {
            input.SkipLastField();
        }
    }
}
