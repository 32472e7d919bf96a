using System.Xml.Linq;

namespace Components.UI.DDR.Interfaces
{
    /// <summary>
    /// Receives the DDRs' playback timecodes and playlists to pass them on to its clients.
    /// </summary>
    public interface IDdrTimecodeServer
    {
        void UpdateTimecode(DdrTcUpdate update);

        void UpdatePlaylistXml(XElement newListXml);
    }
}
