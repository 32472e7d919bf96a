/*
 * Checks the MD5 hash of the Base64 text itself and only then decodes that text into a byte
 * stream.
 */
namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class Base64FileData : FileData
{
    public MemoryStream GetStream()
    {
        Validate();
        return new MemoryStream(Convert.FromBase64String(Content));
    }
}
