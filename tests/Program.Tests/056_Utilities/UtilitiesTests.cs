using System;
using Newtonsoft.Json.Linq;
using Utilities.WebDriver;
using Xunit;

namespace Program.Tests.Utilities
{
    public class UtilitiesTests
    {
        [Fact]
        public void EncryptedStringDecryptsBack()
        {
            string stored = Encryption.Encrypt("pa55 wörd");

            Assert.NotEqual("pa55 wörd", stored);
            Assert.Equal("pa55 wörd", Encryption.Decrypt(stored));
            Assert.Equal(string.Empty, Encryption.Encrypt(null));
        }

        [Fact]
        public void ErrorCodeTurnsIntoMessageAndBack()
        {
            string message = ErrorCodes.FormatErrorMessage(ErrorCode.UploadFileTooLarge);

            Assert.Equal("Error: 0x1ffffffb", message);
            Assert.Equal(ErrorCode.UploadFileTooLarge, ErrorCodes.GetErrorFromString(message));
            Assert.Equal(ErrorCode.WrongParams, ErrorCodes.GetErrorFromString(ErrorCodes.FormatErrorMessage(ErrorCode.WrongParams)));
            Assert.Equal(ErrorCode.PortInUse, ErrorCodes.GetErrorFromString("PortInUse"));
            Assert.Equal("TimeoutOnElement", ErrorCodes.GetErrorString(ErrorCode.TimeoutOnElement));
        }

        [Fact]
        public void UnknownErrorStringGivesNone()
        {
            Assert.Equal(ErrorCode.None, ErrorCodes.GetErrorFromString("Error: 0xnothex"));
            Assert.Equal(ErrorCode.None, ErrorCodes.GetErrorFromString("NoSuchError"));
        }

        [Fact]
        public void TypedValueIsReadFromJObject()
        {
            JObject reply = JObject.Parse("{\"count\": 42, \"name\": \"clip\"}");

            Assert.True(reply.TryGetValue("count", out int count));
            Assert.Equal(42, count);
            Assert.False(reply.TryGetValue("name", out int notANumber));
            Assert.False(reply.TryGetValue("missing", out string missing));
            Assert.Null(missing);
        }
    }
}
