// Replacement for Google.ProtocolBuffers' ICodedOutputStream, written from its callers.
using System;
using System.Collections.Generic;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Writes a message's fields, each with its tag. fieldName serves text formats; the binary
    /// format does not write it.
    /// </summary>
    public interface ICodedOutputStream
    {
        void WriteBool(int fieldNumber, string fieldName, bool value);

        void WriteInt32(int fieldNumber, string fieldName, int value);

        void WriteInt64(int fieldNumber, string fieldName, long value);

        void WriteUInt32(int fieldNumber, string fieldName, uint value);

        void WriteUInt64(int fieldNumber, string fieldName, ulong value);

        void WriteFloat(int fieldNumber, string fieldName, float value);

        void WriteDouble(int fieldNumber, string fieldName, double value);

        void WriteString(int fieldNumber, string fieldName, string value);

        void WriteEnum(int fieldNumber, string fieldName, int value, object rawValue);

        void WriteMessage(int fieldNumber, string fieldName, IMessageLite value);

        void WriteMessageArray<T>(int fieldNumber, string fieldName, IEnumerable<T> list) where T : IMessageLite;

        void WriteStringArray(int fieldNumber, string fieldName, IEnumerable<string> list);

        void WriteBoolArray(int fieldNumber, string fieldName, IEnumerable<bool> list);

        void WriteInt32Array(int fieldNumber, string fieldName, IEnumerable<int> list);

        void WriteUInt64Array(int fieldNumber, string fieldName, IEnumerable<ulong> list);

        void WriteFloatArray(int fieldNumber, string fieldName, IEnumerable<float> list);

        void WriteDoubleArray(int fieldNumber, string fieldName, IEnumerable<double> list);

        void WriteEnumArray<T>(int fieldNumber, string fieldName, IEnumerable<T> list) where T : struct, Enum;

        /// <summary>All values in one length-delimited field; calculatedSize is the byte count of the values.</summary>
        void WritePackedEnumArray<T>(int fieldNumber, string fieldName, int calculatedSize, IEnumerable<T> list) where T : struct, Enum;
    }
}
