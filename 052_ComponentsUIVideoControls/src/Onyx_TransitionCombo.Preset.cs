/*
 * Each Preset is one slot of the transition combo, holding an effect file path and the details
 * read from that file. Assigning Filename drives everything else. It derives a .png thumbnail
 * beside the file, resets the audio paths and duration, fills them from the file's XML, and raises
 * change notifications for the bound UI. IsFade and IsCut mark fixed slots, swap in their own
 * icons and are passed to the thumbnail lookup, so set them before Filename when both matter. Most
 * of the interface members return fixed values and ignore writes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using Framework.UI;

namespace Components.UI.VideoControls
{
    partial class Onyx_TransitionCombo
    {
        /// <summary>
        /// Implements the bin-item and thumbnail contracts so a slot can be shown like other
        /// assets. The owning combo creates nine of these in array order.
        /// </summary>
        public class Preset : IBinDataItem, IThumbnail, INotifyPropertyChanged
        {
            /// <summary>
            /// Backing fields. _filename and _icon are compared before they are stored and raise
            /// notifications on change, while _fade and _cut also replace the icon when turned on.
            /// </summary>
            private string _filename;
            private ImageSource _icon;
            private bool _fade;
            private bool _cut;

            public event PropertyChangedEventHandler PropertyChanged;

            public Preset(int index)
            {
                // Index is one-based: array slot 0 gets Index 1, so Index > 1 in the Filename
                // setter means every slot except the first.
                Index = index + 1;
            }
            public int Index { get; set; }
            public string Alias { get; set; }
            public string Filename
            {
                get { return _filename; }
                set
                {
                    // The same string means no work: no reload, no thumbnail refresh and no
                    // notifications.
                    if (value == _filename) return;
                    _filename = value;
                    OnPropertyChanged(nameof(Filename));
                    // The first slot (Index 1) never gets a thumbnail from its file, and its icon
                    // is left as it is.
                    if (Index > 1)
                    {
                        if (!String.IsNullOrEmpty(value))
                        {
                            string folder = Path.GetDirectoryName(value);
                            // The thumbnail sits beside the effect with the same base name, e.g.
                            // C:\T\Wipe.trans gives C:\T\Wipe.png.
                            ThumbnailFile = Path.Combine(folder, Path.GetFileNameWithoutExtension(value) + ".png");
                            // The current IsFade and IsCut values are passed along, so flags
                            // changed after this line are not reflected in the lookup.
                            IconImageSource = Onyx_Preset.GetThumbnailSource(ThumbnailFile, IsFade, IsCut);
                        }
                        else
                        {
                            ThumbnailFile = null;
                            IconImageSource = null;
                        }
                    }
                    // Audio paths and duration are reset on every change, so a file without audio
                    // or duration elements ends with empty paths and 1.0 seconds.
                    AudioPathFwd = String.Empty;
                    AudioPathRev = String.Empty;
                    Duration = 1.0;
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Folder with a trailing backslash, prefixed to audio file names so they
                        // resolve beside the preset, e.g. file_name wipe.wav in C:\T gives
                        // C:\T\wipe.wav.
                        string presetPath = Path.GetDirectoryName(Filename) + "\\";
                        string ext = Path.GetExtension(Filename);
                        if (!string.IsNullOrEmpty(ext))
                        {
                            // Only extensions containing "effect" or "trans", in any letter case,
                            // are parsed as XML; other files keep the reset values.
                            if (ext.ToLower().Contains("effect") || ext.ToLower().Contains("trans"))
                            {
                                // A missing file, bad XML or any other failure is swallowed, and
                                // values already read before the failure stay in place.
                                try
                                {
                                    XElement video = null;
                                    if (File.Exists(Filename))
                                    {
                                        video = XElement.Load(Filename);
                                    }
                                    if (video != null)
                                    {
                                        // Every audio element is visited, so when several carry a
                                        // name, the last one wins for each direction.
                                        foreach (XElement audioElement in video.Descendants("audio"))
                                        {
                                            if (audioElement.Attribute("file_name") != null && !string.IsNullOrEmpty(audioElement.Attribute("file_name").Value))
                                            {
                                                AudioPathFwd = presetPath + audioElement.Attribute("file_name").Value;
                                            }
                                            if (audioElement.Attribute("file_name_rev") != null && !string.IsNullOrEmpty(audioElement.Attribute("file_name_rev").Value))
                                            {
                                                AudioPathRev = presetPath + audioElement.Attribute("file_name_rev").Value;
                                            }
                                        }
                                        // Likewise the last duration whose seconds value parses
                                        // wins; one that fails to parse leaves the previous value.
                                        foreach (XElement durationElement in video.Descendants("duration"))
                                        {
                                            if (durationElement.Attribute("seconds") != null && !string.IsNullOrEmpty(durationElement.Attribute("seconds").Value))
                                            {
                                                double val = 1.0;
                                                if (FixedConvert.ToDoubleTry(durationElement.Attribute("seconds").Value, ref val))
                                                {
                                                    Duration = val;
                                                }
                                            }
                                        }
                                    }
                                    // HasAudio turns true when either direction found a file name.
                                    if (!String.IsNullOrEmpty(AudioPathFwd) || !String.IsNullOrEmpty(AudioPathRev))
                                    {
                                        HasAudio = true;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    // Raised under the name TransitionName after all derived values are in place.
                    OnPropertyChanged("TransitionName");
                }
            }
            /// <summary>
            /// Shows the file's base name, or "Fade" when no file is set; writes are ignored.
            /// </summary>
            public string ToolTipText
            {
                get
                {
                    if (!string.IsNullOrEmpty(_filename))
                    {
                        return Path.GetFileNameWithoutExtension(_filename);
                    }
                    return "Fade";
                }
                set
                {
                }
            }
            public string ThumbnailFile { get; set; }

            public bool CacheThumbnails
            {
                get { return true; }
            }
            public ImageSource IconImageSource
            {
                get { return _icon; }
                set
                {
                    // Reference comparison: assigning the same image object raises nothing.
                    if (value == _icon) return;
                    _icon = value;
                    OnPropertyChanged(nameof(IconImageSource));
                }
            }
            /// <summary>
            /// Fixed answers for the interfaces: no configure or clear action, no custom rendering
            /// and no transcoding, with setters that discard their values.
            /// </summary>
            public bool HasConfigure
            {
                get { return false; }
                set
                {
                }
            }
            public bool HasClear
            {
                get { return false; }
                set
                {
                }
            }
            /// <summary>
            /// Only slots that are neither fade nor cut offer adding a file, matching the combo's
            /// Browse and SetEffect, which skip those slots.
            /// </summary>
            public bool HasAdd
            {
                get { return !(IsFade || IsCut); }
                set
                {
                }
            }

            public bool HasCustomRender { get { return false; } }
            public bool CustomRender(int xres, int yres) { return false; }

            public bool NeedsTranscode
            {
                get { return false; }
                set
                {
                }
            }

            public bool IsTranscoding
            {
                get { return false; }
                set
                {
                }
            }

            /// <summary>
            /// Does nothing; a null Filename is what empties a slot's thumbnail and effect data.
            /// </summary>
            public void Clear()
            {

            }

            /// <summary>
            /// Raises only when someone has subscribed.
            /// </summary>
            protected void OnPropertyChanged(string prop)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
                }
            }

            /// <summary>
            /// Seconds, 1.0 unless the effect file says otherwise; written by the Filename setter.
            /// </summary>
            public double Duration
            {
                get;
                set;
            }
            /// <summary>
            /// Full paths built from the preset's folder, or empty when the file names none.
            /// </summary>
            public string AudioPathFwd
            {
                get;
                set;
            }
            public string AudioPathRev
            {
                get;
                set;
            }
            public bool HasAudio
            {
                get;
                set;
            }
            /// <summary>
            /// Turning the flag on swaps in the fade icon; turning it off leaves the current icon.
            /// </summary>
            public bool IsFade
            {
                get { return _fade; }
                set
                {
                    if (_fade == value) return;
                    _fade = value;
                    if (value)
                    {
                        IconImageSource = Onyx_Preset.FadeDisabledThumbnailSource;
                    }
                }
            }
            /// <summary>
            /// Same for cut with the cut icon. A later Filename on a slot past the first replaces
            /// either icon with the file lookup.
            /// </summary>
            public bool IsCut
            {
                get { return _cut; }
                set
                {
                    if (_cut == value) return;
                    _cut = value;
                    if (value)
                    {
                        IconImageSource = Onyx_Preset.CutThumbnailSource;
                    }
                }
            }
        }
    }
}
