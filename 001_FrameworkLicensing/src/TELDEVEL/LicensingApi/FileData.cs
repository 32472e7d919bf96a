using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public abstract class FileData
{
    /// <summary>
    /// The file content as delivered by the server.
    /// </summary>
    [JsonPropertyName("content")]
    public string Content { get; init; }

    /// <summary>
    /// Base64 encoded MD5 hash of the UTF-8 encoded content.
    /// </summary>
    [JsonPropertyName("md5")]
    public string Md5Hash { get; init; }

    /// <summary>
    /// Throws when the content or hash is null or empty, or when the hash does not match. A Md5Hash
    /// that is not valid Base64 throws a FormatException.
    /// </summary>
    protected void Validate()
    {
        if (string.IsNullOrEmpty(Content))
        {
            throw new ArgumentNullException(nameof(Content));
        }

        if (string.IsNullOrEmpty(Md5Hash))
        {
            throw new ArgumentNullException(nameof(Md5Hash));
        }

        // The hash is taken over the UTF-8 bytes of the text as received, before any Base64
        // decoding.
        var contentBytes = Encoding.UTF8.GetBytes(Content);
        var hashBytes = Convert.FromBase64String(Md5Hash);

        if (!MD5.HashData(contentBytes).SequenceEqual(hashBytes))
        {
            throw new Exception("Hash verification failed.");
        }
    }
}
