/*
 * Stores user-defined application entries and reads or writes them as the XML file AppsUser.xml.
 * Each UserApp holds a display name, an executable path, arguments and an ID as XML attributes,
 * and raises change notification only for Enabled. UserApps finds the file by searching the config
 * directories in order and can create one in the first usable directory. Load returns null when
 * there is no file or reading fails, and Save writes without blocking. Errors in all three are
 * logged under "region_capture" and are not thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Components.UI.Config;
using Components.UI.Controls;
using FrameWork.Debug.CLR;
using Components.UI.VideoControls.AppDesktop.Zoom;

namespace Components.UI.VideoControls.AppDesktop.RegionCapture
{

    [Serializable]
    public class UserApp : INotifyPropertyChanged
    {
        [XmlAttribute] public string DisplayName { get; set; }
        [XmlAttribute] public string ExePath { get; set; }
        [XmlAttribute] public string Arguments { get; set; }
        /// <summary>
        /// Static, so XmlSerializer never writes it into the file.
        /// </summary>
        [XmlIgnore] public static readonly string BuiltinToggleID = "BUILTIN_TOGGLE";
        [XmlAttribute] public string ID { get; set; }

        private bool m_Enabled;
        [XmlAttribute]
        public bool Enabled
        {
            get => m_Enabled;
            set
            {
                // Skips the event when the value does not change.
                if (m_Enabled == value) return;
                m_Enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [Serializable]
    public class UserApps
    {
        public UserApps()
        {
        }

        /// <summary>
        /// Returns the first existing AppsUser.xml in directory order. With findWriteableLocation,
        /// the first directory that lacks the file and is not the debug Configuration folder gets
        /// an empty file created. A failed creation is logged and the search moves to the next
        /// directory. Returns an empty string when nothing matches or enumeration throws.
        /// </summary>
        public static string FindUserAppsFile(bool findWriteableLocation = false)
        {
            try
            {
                IEnumerable<string> paths = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.Config);
                foreach (string path in paths as string[] ?? paths.ToArray())
                {
                    string filename = Path.Combine(path, "AppsUser.xml");
                    if (File.Exists(filename))
                    {
                        return filename;
                    }
                    if (findWriteableLocation && !filename.Contains("Common\\Bin\\Debug\\Configuration", StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            // Only reached when the file does not exist, so File.Create makes a
                            // new empty file and never truncates an existing one.
                            using (File.Create(filename)) { } // this creates the file if it doesn't exist and finds a writable path.
                            return filename;
                        }
                        catch (Exception e)
                        {
                            DebugOut.FrameworkDebugOutput(e.Message, "region_capture");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DebugOut.FrameworkDebugOutput(e.Message, "region_capture");
            }

            return string.Empty;
        }

        public static string GetID()
        {
            // First 8 of the 32 hex digits of a new GUID, so IDs are short but not guaranteed
            // unique.
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// With no path, Load only searches for an existing file and never creates one; null means
        /// no file or a read or deserialization error.
        /// </summary>
        public static UserApps Load(string filePath = "")
        {
            if (ControlsHelper.IsNullEmptyEmptySpace(filePath))
            {
                filePath = FindUserAppsFile();
            }

            if (ControlsHelper.IsNullEmptyEmptySpace(filePath)) { return null; }

            try
            {
                using StreamReader strmRead = new StreamReader(filePath);
                string xmlstr = strmRead.ReadToEnd();
                strmRead.Close();
                return XmlUtil<UserApps>.Deserialize(xmlstr);
            }
            catch (Exception e)
            {
                DebugOut.FrameworkDebugOutput(e.Message, "region_capture");
            }

            return null;
        }


        /// <summary>
        /// Being async void, Save returns to its caller once the write is pending, and the caller
        /// cannot await it or see errors. StreamWriter overwrites the target file, and an empty
        /// path does nothing.
        /// </summary>
        public async void Save(string filePath)
        {
            if (ControlsHelper.IsNullEmptyEmptySpace(filePath)) { return; }

            try
            {
                using StreamWriter strmWrite = new StreamWriter(filePath);
                string strContents = XmlUtil<UserApps>.Serialize(this);
                await strmWrite.WriteAsync(strContents);
            }
            catch (Exception e)
            {
                DebugOut.FrameworkDebugOutput(e.Message, "region_capture");
            }
        }

        /// <summary>
        /// Has no setter, so XmlSerializer fills this list by adding items through the getter.
        /// </summary>
        public List<UserApp> Apps { get; } = new List<UserApp>();

    }
}
