namespace PrisaDex.NdiSourceManager;

/// <summary>
/// Stream choice whose index is formatted into "stream_{0}", so index 1 gives "stream_1".
/// </summary>
public class LorvolinPtzStream : IpCameraStream
{
    public override string UrlFormat => "stream_{0}";

    public override string StreamFriendlyFormat => "Stream {0}";

    public LorvolinPtzStream(int index)
    {
        _index = index;
    }
}
