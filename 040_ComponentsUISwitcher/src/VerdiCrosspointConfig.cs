/*
 * Reads one XML file once, on first use of the class, and fills static video and audio channel
 * lists from its videoconfig and audioconfig sections. Each list entry pairs a channel name with a
 * physical input number taken from element attributes. The two lookup methods then map an input
 * number to the name of the first matching entry. A list stays null if the folder or file is
 * missing or its section is absent, and both become null if loading throws; lookups then return
 * null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    public static class VerdiCrosspointConfig
    {
        public static List<VideoConfig> VideoConfigList
        {
            get;
            private set;
        }
        public static List<AudioConfig> AudioConfigList
        {
            get;
            private set;
        }

        static VerdiCrosspointConfig()
        {
            // Uses the root of the system drive; for example, a system directory of
            // C:\Windows\System32 gives C:\channeltemplates.
            string baseDirectory = Path.Combine(Path.GetPathRoot(Environment.SystemDirectory), "channeltemplates");

            if(!Directory.Exists(baseDirectory))
            {
                // Returning here leaves both lists null.
                return;
            }

            string configPath = Path.Combine(baseDirectory, "avconfig.xml");

            if(!File.Exists(configPath))
            {
                return;
            }

            try
            {
                XElement doc = XElement.Load(configPath);

                if (doc != null)
                {
                    // If a section appears more than once, the later one replaces the list built
                    // from the earlier one.
                    foreach (XElement xElement in doc.Elements())
                    {
                        if (xElement != null)
                        {
                            if (xElement.Name == "videoconfig")
                            {
                                // Every child of each vchannels element becomes an entry, whatever
                                // its element name.
                                VideoConfigList = xElement.Elements("vchannels").Elements().
                                    Select(x => new VideoConfig(x)).ToList();
                            }
                            else if (xElement.Name == "audioconfig")
                            {
                                AudioConfigList = xElement.Elements("audio_channels").Elements().
                                    Select(x => new AudioConfig(x)).ToList();
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure clears both lists, including one that was already filled before the
                // error.
                VideoConfigList = null;
                AudioConfigList = null;
            }
        }

        public static string GetVideoChannelName(int index)
        {
            if (VideoConfigList == null)
            {
                return null;
            }

            // Entries whose number is negative, such as -1 for a missing attribute, never match,
            // even for index -1. If two entries share a number, the first one's name is returned.
            VideoConfig config = VideoConfigList.Where(x => x != null && x.PhysicalInputNumber >= 0 &&
                x.PhysicalInputNumber == index).FirstOrDefault();

            if (config == null)
            {
                return null;
            }

            // This may be null when the entry had no name attribute.
            return config.ChannelName;
        }

        public static string GetAudioChannelName(int index)
        {
            if (AudioConfigList == null)
            {
                return null;
            }

            // Audio entries are keyed by fader number, with the same rules as the video lookup.
            AudioConfig config = AudioConfigList.Where(x => x != null && x.PhysicalInputNumber >= 0 &&
                x.PhysicalInputNumber == index).FirstOrDefault();

            if (config == null)
            {
                return null;
            }

            return config.ChannelName;
        }
    }

    public class VideoConfig : IAVConfig
    {
        #region Constructor/Destructor

        public VideoConfig(XElement xElement)
        {
            // A null element leaves ChannelName null and PhysicalInputNumber at 0, not at -1.
            if (xElement == null)
                return;

            ChannelName = (string)xElement.Attribute("name");
            // A missing attribute gives -1; a non-integer value makes the cast throw, which the
            // static constructor's catch handles.
            PhysicalInputNumber = (int?)xElement.Attribute("inputchannel") ?? -1;
        }

        #endregion // Constructor/Destructor

        #region Public Properties
        public string ChannelName
        {
            get;
            set;
        }

        public int PhysicalInputNumber
        {
            get;
            set;
        }
        #endregion // Public Properties
    }

    public class AudioConfig : IAVConfig
    {
        #region Constructor/Destructor

        public AudioConfig(XElement xElement)
        {
            // Audio entries take their name and number from different attributes than video
            // entries.
            ChannelName = (string)xElement.Attribute("s3000_name");
            PhysicalInputNumber = (int?)xElement.Attribute("faderNr") ?? -1;
        }

        #endregion // Constructor/Destructor

        #region Public Properties
        public string ChannelName
        {
            get;
            set;
        }

        public int PhysicalInputNumber
        {
            get;
            set;
        }
        #endregion // Public Properties
    }
}
