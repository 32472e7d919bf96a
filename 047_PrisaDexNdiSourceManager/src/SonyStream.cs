/*
 * Gives a Sony stream its index and its URL and label format patterns.
 */
namespace PrisaDex.NdiSourceManager;

public class SonyStream : IpCameraStream
{
    public override string UrlFormat => "video{0}";

    public override string StreamFriendlyFormat => "Stream {0}";

    public SonyStream(int index)
    {
        _index = index;
    }
}
