/*
 * Keeps named XML presets as small files under a "Session Presets" folder and loads them back as a
 * list. LoadPresetsFromDisk uses the first non-blank user documents directory and parses each
 * .session_preset file there through ParseSessionPresetFile. It sorts those presets by Title, then
 * appends a read-only "Custom" entry and the read-only presets from a "Default" subfolder, which
 * is unpacked from embedded resources when it is missing. Serialize writes a version 1
 * session_preset document holding the encoded title and the wrapped payload. On first save it
 * picks a GUID file name. Rename changes Title, raises PropertyChanged and then saves again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.ComponentModel;

using FrameWork.Win32Utilities;
using Components.UI.Config;
using Components.UI.Controls;
using System.Reflection;

namespace PrisaDex.XDControlPanel
{
    public class SessionPreset : INotifyPropertyChanged
    {
        #region members

        /// <summary>
        /// The explicit INotifyPropertyChanged accessors add and remove handlers here, so
        /// subscribers such as bindings must go through the interface.
        /// </summary>
        protected PropertyChangedEventHandler _PropertyChanged;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        #endregion

        #region constructors,destructors

        public SessionPreset() { }

        #endregion

        #region properties

        /// <summary>
        /// The trailing backslash separates this folder from the file name that Serialize appends
        /// after it.
        /// </summary>
        private static readonly String SessionPresetsFolder = "Session Presets\\";
        public String Title { get; internal set; }
        public XElement Payload { get; set; }
        public String FilePath { get; private set; }
        public bool IsReadOnly { get; set; }

        #endregion

        #region methods

        public override string ToString() { return Title; }

        /// <summary>
        /// Save the session preset to the last known file path. If this preset has never been saved, 
        /// a unique file name will be generated for it.
        /// </summary>
        public void Serialize()
        {
            // An element with no content, such as <video_format/>, counts as empty, so nothing is
            // written and no file name is assigned.
            if (Payload == null || Payload.IsEmpty)
                return;

            try
            {
                // create XML document
                XElement reservedOffsetsTable = new XElement("session_preset");
                reservedOffsetsTable.SetAttributeValue("version", "1");

                // EncodeName escapes characters that are not allowed in XML names, for example "My
                // Preset" becomes "My_x0020_Preset". ParseSessionPresetFile reverses this with
                // DecodeName.
                XElement title = new XElement("title"); title.SetValue(XmlConvert.EncodeName(this.Title));

                XElement payload = new XElement("payload");
                // The payload goes inside a <payload> wrapper. Parsing keeps only its
                // <video_format> child, so a payload with another element name does not come back
                // on load.
                payload.Add(this.Payload);

                reservedOffsetsTable.Add(title);
                reservedOffsetsTable.Add(payload);

                // get the user config directory and save the file
                if (ControlsHelper.IsNullEmptyEmptySpace(this.FilePath))
                {
                    String config_dir = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.UserDocuments);
                    // The GUID name is kept in FilePath, so later saves and renames overwrite the
                    // same file and never rename it.
                    this.FilePath = config_dir + SessionPresetsFolder + Guid.NewGuid() + ".session_preset";
                }
                reservedOffsetsTable.Save(this.FilePath);
            }
            catch
            {
                // Any failure, such as a missing folder, is only written to debug output. The
                // method returns normally, so callers cannot tell that the save failed.
                Utilities.FrameworkDebugOutput("Couldn't save Session Preset", "WPF");
            }
        }

        public void Rename(String newName)
        {
            // Presets without a payload, such as the "Custom" entry, cannot be renamed.
            if (Payload == null || Payload.IsEmpty)
                return;

            this.Title = newName;
            NotifyPropertyChanged("Title");
            this.Serialize();
        }

        private static bool ParseSessionPresetFile(String filepath, out SessionPreset preset)
        {
            // The out value is always a new instance, even when the method returns false.
            preset = new SessionPreset();
            XElement root_elem = null;
            try
            {
                StreamReader rdr = new StreamReader(filepath);
                if (rdr == null)
                    return false;

                root_elem = XElement.Parse(rdr.ReadToEnd());
                rdr.Close();
            }
            catch { }
            // An unreadable or malformed file leaves root_elem null because the exception is
            // swallowed, so the file is skipped.
            if (root_elem == null)
                return false;

            if (root_elem.Name.ToString().Equals("session_preset") && root_elem.HasElements)
            {
                if (root_elem.Element("title") != null && root_elem.Attribute("version") != null)
                {
                    preset.Title = XmlConvert.DecodeName(root_elem.Element("title").Value);
                    if (ControlsHelper.IsNullEmptyEmptySpace(preset.Title))
                        return false;

                    Int32 version = ControlsHelper.ToInteger(root_elem.Attribute("version").Value);
                    if (version < 0)
                        return false;
                    
                    // Only version 1 is accepted. Any other non-negative version makes the file
                    // unparseable for now.
                    if (version == 1)
                    {
                        if (root_elem.Element("payload") != null)
                        {
                            preset.Payload = root_elem.Element("payload");
                            // Payload becomes the <video_format> child, or null if there is none.
                            // The preset still loads, but Serialize and Rename then do nothing.
                            if (preset.Payload != null)
                                preset.Payload = preset.Payload.Element("video_format");
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else // future versions, parse here
                        return false;
                }
                else
                    return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Delete session preset from disk.
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            try
            {
                // Returns true only when a saved file existed and was removed. Unsaved presets and
                // presets loaded from the Default folder have no FilePath, and any IO exception
                // also gives false.
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(this.FilePath) && File.Exists(this.FilePath))
                {
                    File.Delete(this.FilePath);
                    return true;
                }
            }
            catch { }
            return false;
        }

        // The default presets are embedded in the exe. When the default presets
        // folder doesn't exist yet, they are unpacked from the exe into it.
        static void UnpackDefaultPresets(string default_dir, bool includeHdrDefaults, bool include4kDefaults)
        {
            try
            {
                Directory.CreateDirectory(default_dir);

                var assm = Assembly.GetExecutingAssembly();
                string[] resourceNames = assm.GetManifestResourceNames();
                foreach (string name in resourceNames)
                {
                    if (name.EndsWith(".session_preset", StringComparison.OrdinalIgnoreCase))
                    {
                        // The resource name prefix is stripped to leave the file name. The 4K and
                        // HDR filters below test the whole output path, not only the file name.
                        string output_file = Path.Combine(default_dir, ControlsHelper.RemoveStrFromBeginning(name, "PrisaDex.XDControlPanel.SessionPresets."));
                        if (!include4kDefaults && output_file.Contains("4K", StringComparison.OrdinalIgnoreCase))
                            continue;
                        if (!includeHdrDefaults && output_file.Contains("HDR", StringComparison.OrdinalIgnoreCase))
                            continue;

                        using (Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                        using (Stream output = File.OpenWrite(output_file))
                            input.CopyTo(output);
                    }
                }
            }
            catch {}
        }

        public static (List<SessionPreset>, Int32) LoadPresetsFromDisk(bool includeHdrDefaults, bool include4kDefaults)
        {
            List<SessionPreset> out_list = new List<SessionPreset>();
            Int32 presetsCount = 0;

            List<string> XDPresetDirectoryPaths = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.UserDocuments).ToList();
            foreach (String XdPath in XDPresetDirectoryPaths)
            {
                // The break at the end of this block means only the first non-blank directory is
                // ever used.
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(XdPath))
                {
                    // 1) create path to the preset directory
                    // 2) check if the preset directory exists. load all preset titles.
                    // 3) if no preset directory was found, create one.
                    
                    String dir = XdPath + SessionPresetsFolder;
                    if (Directory.Exists(dir))
                    {
                        foreach (String file in Directory.GetFiles(dir))
                        {
                            SessionPreset sp;
                            if (Path.GetExtension(file).ToLower() == ".session_preset" && ParseSessionPresetFile(file, out sp))
                            {
                                // Remembering the source file lets a later Serialize overwrite it
                                // in place.
                                sp.FilePath = file;
                                out_list.Add(sp);
                            }
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(XdPath + SessionPresetsFolder);
                    }

                    // sort
                    out_list.Sort((SessionPreset a, SessionPreset b) => a.Title.CompareTo(b.Title));
                    // Example: 3 user files, Custom and 5 defaults give a list of 9 with a count
                    // of 3. The first count entries are the user presets.
                    presetsCount = out_list.Count;

                    // the custom preset is always readonly and available
                    out_list.Add(new SessionPreset { Title = "Custom", IsReadOnly = true });

                    String default_dir = Path.Combine(dir, "Default");
                    // Defaults are unpacked only when the folder is missing, so changing the HDR
                    // or 4K flags later has no effect on a folder that already exists.
                    if (!Path.Exists(default_dir))
                    {
                        UnpackDefaultPresets(default_dir, includeHdrDefaults, include4kDefaults);
                    }

                    foreach (String file in Directory.GetFiles(default_dir))
                    {
                        SessionPreset sp;
                        if (Path.GetExtension(file).ToLower() == ".session_preset" && ParseSessionPresetFile (file, out sp))
                        {
                            // Default presets never get a FilePath, so Delete returns false for
                            // them.
                            sp.IsReadOnly = true;
                            out_list.Add(sp);
                        }
                    }
                    break;
                }
            }

            // ensure that there is always at least one preset
            if (out_list.Count == 0)
            {
                out_list.Add(new SessionPreset { Title = "Custom", IsReadOnly = true });
                presetsCount = 0;
            }

            return (out_list, presetsCount);
        }

        public static String GeneratePresetTitle()
        {
            // A millisecond UTC timestamp formatted with the invariant culture gives titles that
            // differ for presets made at least a millisecond apart.
            return "New Preset ("
                + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)
                + ")";
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            // Null or empty property names are ignored, and so is the call when nobody has
            // subscribed.
            if (!String.IsNullOrEmpty(propertyName) && (_PropertyChanged != null))
            {
                this._PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
