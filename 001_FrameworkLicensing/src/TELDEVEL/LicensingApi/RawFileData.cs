/*
 * Checks the content hash and returns the content as a stream of its UTF-8 bytes, with no decoding
 * step, unlike the Base64 variant.
 */
using System.Text;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class RawFileData : FileData
{
    public MemoryStream GetStream()
    {
        Validate();
        return new MemoryStream(Encoding.UTF8.GetBytes(Content));
    }
}
