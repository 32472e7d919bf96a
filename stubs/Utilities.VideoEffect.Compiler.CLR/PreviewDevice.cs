// Stand-in for Utilities.VideoEffect.Compiler.CLR's PreviewDevice: the native video effect engine (its GPU preview and media decoding) is not here.
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace Utilities.VideoEffect.Compiler.CLR
{
    /// <summary>
    /// The effect preview. The stand-in keeps the settings that it is given, loads no sequence and
    /// renders nothing: every track is empty (0 frames, no image).
    /// </summary>
    public class PreviewDevice
    {
        public enum e_playback_type
        {
            single,
            loop,
            pingpong,
            e_playback_type_playback_in_and_out
        }

        public delegate void LoadSequenceProgressEventHandler(object sender, ProgressArgs e);

        /// <summary>
        /// Raised while a sequence loads; the stand-in loads none, so it never raises it.
        /// </summary>
        public event LoadSequenceProgressEventHandler LoadSequenceProgressCallback;

        private readonly int m_width;
        private readonly int m_height;
        private bool m_fielded;
        private e_playback_type m_playMode = e_playback_type.loop;
        private int m_numerator = 30000;
        private int m_denominator = 1001;
        private int m_type;
        private int m_cutFrame;
        private string m_audioTrack = string.Empty;
        private string m_revAudioTrack = string.Empty;

        public PreviewDevice(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        /// <summary>
        /// Why this machine's video card cannot run the preview, or an empty text when it can. The
        /// stand-in has no card to test and raises no objection.
        /// </summary>
        public static string IsDeviceSupported()
        {
            return string.Empty;
        }

        public bool UseMatte { get; set; }

        public bool UseOverlay { get; set; }

        public ImageSource MatteSource
        {
            get { return null; }
        }

        public ImageSource OverlaySource
        {
            get { return null; }
        }

        public void fielded(bool fielded)
        {
            m_fielded = fielded;
        }

        public bool fielded()
        {
            return m_fielded;
        }

        public void play_mode(e_playback_type mode)
        {
            m_playMode = mode;
        }

        public e_playback_type play_mode()
        {
            return m_playMode;
        }

        public void numerator(int numerator)
        {
            m_numerator = numerator;
        }

        public int numerator()
        {
            return m_numerator;
        }

        public void denominator(int denominator)
        {
            m_denominator = denominator;
        }

        public int denominator()
        {
            return m_denominator;
        }

        public void SetType(int type)
        {
            m_type = type;
        }

        public void SetCutFrame(int frame)
        {
            m_cutFrame = frame;
        }

        public void SetAudioTrack(string filename)
        {
            m_audioTrack = filename ?? string.Empty;
        }

        public void SetRevAudioTrack(string filename)
        {
            m_revAudioTrack = filename ?? string.Empty;
        }

        /// <summary>
        /// Loads the overlay sequence; true when it was read. The stand-in reads none.
        /// </summary>
        public bool SetOverlayTrack(string filename)
        {
            return false;
        }

        /// <summary>
        /// Loads the matte (wipe or warp) sequence; true when it was read. The stand-in reads none.
        /// </summary>
        public bool SetMatteTrack(string filename)
        {
            return false;
        }

        public bool OverlayIsVideo()
        {
            return false;
        }

        public int OverlayFrames()
        {
            return 0;
        }

        public int MatteFrames()
        {
            return 0;
        }

        public int numframes()
        {
            return 0;
        }

        public int OverlayXres()
        {
            return 0;
        }

        public int OverlayYres()
        {
            return 0;
        }

        public int MatteXres()
        {
            return 0;
        }

        public int MatteYres()
        {
            return 0;
        }

        public void SetWarpPreviewImageA(ImageSource image)
        {
        }

        public void SetWarpPreviewImageB(ImageSource image)
        {
        }

        /// <summary>
        /// Shows the given frame; the stand-in renders nothing.
        /// </summary>
        public void Update(int frame)
        {
        }

        /// <summary>
        /// Draws the overlay alone over black into the bitmap; the stand-in has no overlay and leaves
        /// the bitmap as it is.
        /// </summary>
        public void RenderOverlayOnly(WriteableBitmap bitmap)
        {
        }

        /// <summary>
        /// Writes the effect description that the effect compiler reads. The stand-in writes the
        /// settings it was given; the audio tracks are the audiofile and revaudiofile attributes.
        /// </summary>
        public void WriteXML(string filename, int quality)
        {
            new XElement("effect",
                new XAttribute("type", m_type),
                new XAttribute("quality", quality),
                new XAttribute("width", m_width),
                new XAttribute("height", m_height),
                new XAttribute("numerator", m_numerator),
                new XAttribute("denominator", m_denominator),
                new XAttribute("fielded", m_fielded),
                new XAttribute("play_mode", m_playMode),
                new XAttribute("cut_frame", m_cutFrame),
                new XAttribute("use_matte", UseMatte),
                new XAttribute("use_overlay", UseOverlay),
                new XAttribute("audiofile", m_audioTrack),
                new XAttribute("revaudiofile", m_revAudioTrack)).Save(filename);
        }
    }
}
