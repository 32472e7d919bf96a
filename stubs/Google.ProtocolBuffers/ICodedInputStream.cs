// Replacement for Google.ProtocolBuffers' ICodedInputStream, written from its callers.
using System;
using System.Collections.Generic;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Reads a message's fields one tag at a time. Each Read of a value reads the field whose tag
    /// ReadTag last returned and reports true once the value is stored.
    /// </summary>
    public interface ICodedInputStream
    {
        /// <summary>
        /// The next tag, false at the end of the message. fieldName is given only by text formats;
        /// the binary format leaves it null.
        /// </summary>
        bool ReadTag(out uint fieldTag, out string fieldName);

        bool ReadBool(ref bool value);

        bool ReadInt32(ref int value);

        bool ReadInt64(ref long value);

        bool ReadUInt32(ref uint value);

        bool ReadUInt64(ref ulong value);

        bool ReadFloat(ref float value);

        bool ReadDouble(ref double value);

        bool ReadString(ref string value);

        /// <summary>
        /// Stores the number in value when T names it; otherwise leaves value as it was, gives the
        /// number in unknown and returns false.
        /// </summary>
        bool ReadEnum<T>(ref T value, out object unknown) where T : struct, Enum;

        void ReadMessage(IBuilderLite builder, ExtensionRegistry extensionRegistry);

        void ReadMessageArray<T>(uint fieldTag, string fieldName, ICollection<T> list, T messageType, ExtensionRegistry registry) where T : IMessageLite;

        void ReadStringArray(uint fieldTag, string fieldName, ICollection<string> list);

        void ReadInt32Array(uint fieldTag, string fieldName, ICollection<int> list);

        void ReadUInt64Array(uint fieldTag, string fieldName, ICollection<ulong> list);

        void ReadFloatArray(uint fieldTag, string fieldName, ICollection<float> list);

        void ReadDoubleArray(uint fieldTag, string fieldName, ICollection<double> list);

        void ReadBoolArray(uint fieldTag, string fieldName, ICollection<bool> list);

        /// <summary>Numbers that T does not name go to unknown (null when there are none).</summary>
        void ReadEnumArray<T>(uint fieldTag, string fieldName, ICollection<T> list, out ICollection<object> unknown) where T : struct, Enum;

        /// <summary>Skips the field whose tag ReadTag last returned.</summary>
        void SkipField();
    }
}
