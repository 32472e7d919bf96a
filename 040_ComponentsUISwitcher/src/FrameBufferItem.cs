/*
 * Manages one numbered frame-buffer slot in the switcher UI. Dropped files, file-browser picks and
 * context-menu clicks become "framebuffer_preset_assign" or "framebuffer_clear" shortcuts.
 * Per-buffer title and HTML shortcuts edit the FBBinDataItem's ExtraData XML, its layer states and
 * its data presets. State is saved two ways: Serialize builds a session element and raises
 * LnkXmlUpdated, and WriteLnkXmlFromPreset writes a .lnkxml file under WatchFolder\BUFFER n and
 * then sends a file-watcher refresh. UserControl_Loaded reads the session element back through
 * LoadPresetData, and FileLoading and FileLoaded bracket each load with the IsLoading and
 * HasRendered flags. _serializationLock is shared by serialization, folder cleanup and lnkxml
 * reads, while CompileEffect drives external processes on a background task.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;


using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.CG;
using Components.UI.WebBrowser;

using Framework.UI;
using Framework.UI.Video.Switcher.PlaybackSettings;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using Components.UI.FileBrowsers;
using Shell32;

namespace Components.UI.Switcher
{
    public partial class FrameBufferItem : UserControl, INotifyPropertyChanged, ITitleHost
    {
        /// <summary>
        /// Written as the "version" attribute of every session element built by Serialize.
        /// UserControl_Loaded parses that attribute back into a local and falls back to 0 when it
        /// is not an integer.
        /// </summary>
        private const int XMLVER = 31;

        private const int NUMPRESETS = 0;
        private const int NOPRESET = 1;
        private const int NUM_LAYERPRESETS = 16;
        private const int CURRENT_LAYERPRESET = 17;
        /// <summary>
        /// Number of data preset slots. LoadPresetData and the store-data-preset shortcut both pad
        /// DataPresets to this count with empty CgData entries numbered Count+1 upward, so slot
        /// indexes 0 to 15 exist after either runs.
        /// </summary>
        private const int NUM_DATA_PRESETS = 16;

        /// <summary>
        /// Source path of the clip CompileEffect is working on. AbortCompile puts it in its cancel
        /// message and resets it to empty, and so does the worker task when it finishes.
        /// </summary>
        private string _compilingClip = string.Empty;
        private bool _isSelected;
        private bool _supportsAnimation;
        private bool _supportsHtml;
        private int _bufferNumber;
        private bool _isOnProgram;
        private bool _isOnPreview;
        private bool _isLoading;
        private bool _hasRendered;
        private bool _isRehearsePlay;

        /// <summary>
        /// Holds all the buffer's content state. SharedCtor replaces this initial instance through
        /// the FbDataItem setter with one whose Index is 0 and HasAdd is true.
        /// </summary>
        private FBBinDataItem _fbDataItem = new FBBinDataItem();

        /// <summary>
        /// True between a title begin-edit and end-edit shortcut. While it is set, OnTitleShortcut
        /// edits ExtraData and the presets only in memory and skips the lnkxml write, the session
        /// save and the preview and thumbnail refresh.
        /// </summary>
        private bool _isBatching;

        /// <summary>
        /// Taken by Serialize, WriteLnkXmlFromPreset, CleanFolder, FileLoading, OnProgramChanged,
        /// the session load and the lnkxml readers. A C# lock is reentrant on the same thread, so
        /// ClearSelectedPreset can call CleanFolder and Serialize, and GetLnkXmlTargetFile can
        /// recurse, while already holding it.
        /// </summary>
        private readonly object _serializationLock = new object();
        
        /// <summary>
        /// Set lazily to WatchFolder\BUFFER n\BUFFER n.lnkxml by the first WriteLnkXmlFromPreset or
        /// ExportTitle call. It is not recomputed afterwards, so the path keeps the WatchFolder and
        /// BufferNumber values from that first call.
        /// </summary>
        private string _lnkXmlPath = string.Empty;
        /// <summary>
        /// Text such as "bfr3", derived from BufferNumber. It prefixes shortcut state names, macro
        /// shortcut names, the session presets directory and the element name sent by
        /// UpdateWebServer.
        /// </summary>
        private string _scutsPrefix;
        /// <summary>
        /// Set before the dispatcher creates the matching combo in SetOptionCombos. Repeated calls
        /// therefore queue only one creation each for the speed and percentage controls.
        /// </summary>
        private bool _speedCreated;
        private bool _percentCreated;

        /// <summary>
        /// These feature flags are read once when the type is first used and are compared to "true"
        /// ignoring case, so "TRUE" also enables a feature.
        /// </summary>
        private static readonly bool _supportsPsdConversion = FrameWork.Versions.CLR.Access.Setting("/features/psd_conversion").Equals("true", StringComparison.OrdinalIgnoreCase);
        private static readonly bool _supportsAnimatedTitles = FrameWork.Versions.CLR.Access.Setting("/features/animated_titles").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Unlike the other flags this one is not readonly. CompileEffect returns at once while it
        /// is false.
        /// </summary>
        private static bool _clips_as_effects = FrameWork.Versions.CLR.Access.Setting("/features/convert_clips_to_effects").Equals("true", StringComparison.OrdinalIgnoreCase);
        private static readonly bool _supportsHtmlBuffers = FrameWork.Versions.CLR.Access.Setting("/features/html_in_buffers").Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The external process CompileEffect is waiting on. It is written on the worker task and
        /// read by AbortCompile so that a running compile can be killed, and it is null whenever no
        /// compile or conversion is active.
        /// </summary>
        private Process _compilerProcess;

        /// <summary>
        /// Created once, on the dispatcher, by SetOptionCombos. It stays null until then, so every
        /// use first checks for null.
        /// </summary>
        private SpeedComboControl _SpeedCombo;
        private PercentageComboControl _PercentageCombo;

        /// <summary>
        /// Raised by the gear button and the configure menu item, and only when FBColumn is set.
        /// </summary>
        public event EventHandler<RequestConfigArgs> RequestBufferConfig;
        /// <summary>
        /// Raised by UpdateWebServer at the end of every Serialize call, including the
        /// Serialize(false) calls that do not touch the session.
        /// </summary>
        public event EventHandler<UpdateBufferXmlEventArgs> LnkXmlUpdated;

        /// <summary>
        /// Leaves PhysicalInput null and uses buffer number 0, so the shortcut prefix is "bfr0".
        /// </summary>
        public FrameBufferItem()
        {
            BufferNumber = 0;
            SharedCtor();
        }

        /// <summary>
        /// BufferNumber is set before SharedCtor runs, so ShortcutsPrefix already holds
        /// "bfr&lt;n&gt;" when InitializeComponent and the data item setup happen.
        /// </summary>
        public FrameBufferItem(PhysicalInput phy, int bufferNumber)
        {
            PhysicalInput = phy;
            BufferNumber = bufferNumber;
            SharedCtor();
        }

        private PhysicalInput _physicalInput;

        public PhysicalInput PhysicalInput
        {
            get { return _physicalInput; }
            set { _physicalInput = value; }
        }

        private Column _fbColumn;

        /// <summary>
        /// Setting a column hands it the current data item and binds the title TextBlock one-way to
        /// the column's CustomLongName, so renaming the column updates the title. Setting null
        /// clears the text but leaves any earlier binding on the TextBlock in place.
        /// </summary>
        public Column FBColumn
        {
            get { return _fbColumn; }
            set
            {
                _fbColumn = value;
                if (_fbColumn != null)
                {
                    _fbColumn.BufferDataItem = FbDataItem;
                    Binding binding = new Binding("CustomLongName");
                    binding.Mode = BindingMode.OneWay;
                    binding.Source = FBColumn;
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    title.SetBinding(TextBlock.TextProperty, binding);
                }
                else
                {
                    title.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Root folder for the buffer's files: AddFile copies into WatchFolder\BUFFER n and
        /// CleanFolder empties that folder. WriteLnkXmlFromPreset returns without writing when this
        /// is empty, while AddFile and CleanFolder combine it without checking.
        /// </summary>
        public string WatchFolder { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        public bool SupportsAnimation
        {
            get { return _supportsAnimation; }
            set
            {
                if (value != _supportsAnimation)
                {
                    _supportsAnimation = value;
                    NotifyPropertyChanged("SupportsAnimation");
                }
            }
        }

        public bool SupportsHtml
        {
            get { return _supportsHtml; }
            set
            {
                if (value != _supportsHtml)
                {
                    _supportsHtml = value;
                    NotifyPropertyChanged("SupportsHtml");
                }
            }
        }

        /// <summary>
        /// Every assignment recomputes ShortcutsPrefix, for example 3 becomes "bfr3", and no change
        /// notification is raised. Web-browser and file-watcher calls elsewhere pass BufferNumber -
        /// 1, so buffer 1 maps to index 0 there.
        /// </summary>
        public int BufferNumber
        {
            get { return _bufferNumber; }
            set
            {
                _bufferNumber = value;
                ShortcutsPrefix = String.Format("bfr{0}", _bufferNumber);
            }
        }

        /// <summary>
        /// OnProgramChanged runs before the notification, so single-play items have already started
        /// or stopped when listeners see the new value.
        /// </summary>
        public bool IsOnProgram
        {
            get { return _isOnProgram; }
            set
            {
                if (value != _isOnProgram)
                {
                    _isOnProgram = value;
                    OnProgramChanged(_isOnProgram);
                    NotifyPropertyChanged("IsOnProgram");
                }
            }
        }

        public bool IsOnPreview
        {
            get { return _isOnPreview; }
            set
            {
                if (value != _isOnPreview)
                {
                    _isOnPreview = value;
                    NotifyPropertyChanged("IsOnPreview");
                }
            }
        }

        /// <summary>
        /// On a real change this publishes "&lt;prefix&gt;_is_loading" as shortcut state and calls
        /// Serialize(false). That rebuilds the XML and raises LnkXmlUpdated without writing the
        /// session.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (value != _isLoading)
                {
                    _isLoading = value;
                    NotifyPropertyChanged("IsLoading");
                    Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_is_loading", ((object)_isLoading));
                    Serialize(false);
                }
            }
        }

        /// <summary>
        /// Mirrors IsLoading: on change it publishes "&lt;prefix&gt;_has_rendered" and calls
        /// Serialize(false), which rebuilds the XML and raises LnkXmlUpdated without a session
        /// write.
        /// </summary>
        public bool HasRendered
        {
            get { return _hasRendered; }
            set
            {
                if (value != _hasRendered)
                {
                    _hasRendered = value;
                    NotifyPropertyChanged("HasRendered");
                    Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_has_rendered", ((object)_hasRendered));
                    Serialize(false);
                }
            }
        }

        public bool IsRehearsePlay
        {
            get { return _isRehearsePlay; }
            set
            {
                if (value != _isRehearsePlay)
                {
                    _isRehearsePlay = value;
                    NotifyPropertyChanged("IsRehearsePlay");
                }
            }
        }

        /// <summary>
        /// The setter compares references, so assigning the same instance does nothing. The column
        /// receives the new item before the field changes and before listeners are notified.
        /// </summary>
        public FBBinDataItem FbDataItem
        {
            get { return _fbDataItem; }
            set
            {
                if (!ReferenceEquals(value, _fbDataItem))
                {
                    if (FBColumn != null)
                    {
                        // The new item is handed to the column.
                        FBColumn.BufferDataItem = value;
                    }
                    _fbDataItem = value;
                    NotifyPropertyChanged("FbDataItem");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        
        /// <summary>
        /// Safe to call more than once because of the shortcutsAttached flag. When no shortcut
        /// registry exists yet it returns without setting the flag, so a later call can still
        /// attach. Names are built from BufferNumber at call time, so the number must be final
        /// before this runs.
        /// </summary>
        public void AttachToShortcuts()
        {
            if (shortcutsAttached) return;
            if (Shortcuts.Shortcuts.GetShortcuts() == null)
                return;
            
            // All title shortcuts share OnTitleShortcut, which picks the action by searching the
            // shortcut name for a fixed suffix.
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_set_line_property", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_set_image_property", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_begin_edit", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_end_edit", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_save_png", BufferNumber), OnTitleShortcut);
            // data presets
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_store_data_preset", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_clear_data_preset", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_rename_data_preset", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_select_data_preset", BufferNumber), OnTitleShortcut);
            // misc
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_open_title_editor", BufferNumber), OnTitleShortcut);
            // animated state
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_set_layer_enabled", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_set_all_layers_enabled", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_store_anim_preset", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_clear_anim_preset", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_rename_anim_preset", BufferNumber), OnTitleShortcut);
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_title_select_anim_preset", BufferNumber), OnTitleShortcut);
            
            // The HTML shortcuts exist only when the html_in_buffers feature setting is on.
            // OnHtmlBufferShortcut still ignores them unless the current item is HTML.
            if (_supportsHtmlBuffers)
            {
                Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_open_web_browser", BufferNumber), OnHtmlBufferShortcut);
                Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_refresh_html", BufferNumber), OnHtmlBufferShortcut);
                Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_load_thumbnail", BufferNumber), OnHtmlBufferShortcut);
                Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_scale_html", BufferNumber), OnHtmlBufferShortcut);
                Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(string.Format("bfr{0}_size_html", BufferNumber), OnHtmlBufferShortcut);
            }

            shortcutsAttached = true;
        }

        /// <summary>
        /// A drop is handled in one of two ways. A file list is filtered by extension, and each
        /// accepted file becomes a preset-assign shortcut. Without files, the handler looks in the
        /// clipboard for frame-buffer clipboard items of live source types.
        /// </summary>
        public void OnObjectDropped(object sender, DragEventArgs e)
        {
            // Get drop formats
            string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop);
            // If the drop holds no file list, an empty list is used so the clipboard branch below
            // is reached.
            if (fileList == null) fileList = new string[0];

            // merge extensions for animation drops
            ArrayList exts = ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.Animation);
            // The accepted set is the union of the animation, image, media, motion-blend and URL
            // extension lists plus the two title formats. Each file's extension is lowercased
            // before the lookup, so a match needs lowercase dotted entries in these lists.
            exts.AddRange(ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.Image));
            exts.AddRange(ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.Media));
            exts.AddRange(ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.MotionBlend));
            exts.AddRange(ExtensionHandler.GetExtensionHandler().GetExtensions(ExtensionHandler.FilterType.Url));
            exts.Add(".lnkxml");
            exts.Add(".cgxml2");

            // Identify valid media files
            if (fileList.Length > 0)
            {
                // Counts accepted files so that only the first one is sent with select set to
                // true. Dropping a.png, notes.txt and b.mp4 triggers two assigns, a.png with
                // select true and b.mp4 with select false. notes.txt is skipped without advancing
                // the counter. Every assign uses preset_index -2.
                int i = 1;
                foreach (string filename in fileList)
                {
                    if (string.IsNullOrEmpty(filename)) continue;

                    string ext = Path.GetExtension(filename).ToLower();

                    if (exts.Contains(ext))
                    {
                        var args = new ShortcutEventArgs();
                        args.SetValue("index", BufferNumber);
                        args.SetValue("filename", filename);
                        args.SetValue("preset_index", -2);
                        args.SetValue("select", (i == 1));
                        Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_preset_assign", args);

                        ++i;
                    }
                }
                // Marks the drop handled as a copy whenever the file list was non-empty, even if
                // no file matched an accepted extension.
                e.Handled = true;
                e.Effects = DragDropEffects.Copy;
            }
            else if (Clipboard.ContainsData("ZennoNia.IxteZo.Clip"))
            {
                // This branch runs only when the drop carried no file list. It reads an array of
                // IFrameBufferClipboardItem from a custom clipboard format and keeps items with a
                // path whose type is one of the listed source types or one raw numeric type value.
                int i = 1;
                var objs = Clipboard.GetData("ZennoNia.IxteZo.Clip") as IFrameBufferClipboardItem[];
                if (objs != null)
                {
                    foreach (IFrameBufferClipboardItem item in objs)
                    {
                        if (item != null && !string.IsNullOrEmpty(item.Path))
                        {
                            if (item.Type == DirectoryProperties.ShortcutType.NDIVideoSender
                                || (int)item.Type == 131072
                                || item.Type == DirectoryProperties.ShortcutType.VideoSourceNdi
                                || item.Type == DirectoryProperties.ShortcutType.VideoSourceScreenCapture)
                            {
                                var args = new ShortcutEventArgs();
                                args.SetValue("index", BufferNumber);
                                args.SetValue("filename", item.Path);
                                args.SetValue("preset_index", -2);
                                args.SetValue("select", (i == 1));
                                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_preset_assign", args);

                                ++i;
                            }
                        }
                    }
                }
                // The clipboard branch sets the Copy effect but leaves e.Handled unchanged, unlike
                // the file branch.
                e.Effects = System.Windows.DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Ignores the shortcut unless ExtraData has child elements. It reads the optional
        /// arguments, takes an argument only when it is present with the exact runtime type
        /// expected (a long line_number is ignored, for example), runs one action chosen by name,
        /// and finally saves and refreshes unless a batch edit is open.
        /// </summary>
        private void OnTitleShortcut(object sender, ShortcutEventArgs e)
        {
            if (_fbDataItem == null || _fbDataItem.ExtraData == null)
                return;

            XElement elm = _fbDataItem.ExtraData;

            if (elm == null || !elm.HasElements)
                return;

            string script = e.ShortcutName;

            int line_number = -1;
            int image_number = -1;
            string property = string.Empty;
            string value = string.Empty;
            string _tag = string.Empty;
            string _layerName = string.Empty;
            bool _isVisible = true;
            int _presetIndex = -1;
            string _presetName = string.Empty;
            bool _changeableOnly = false;
            bool dataChanged = false;
            // Every anim-preset and layer-visibility branch below runs only while this is false.
            // It becomes true only when the animated_titles feature is off and the item is both
            // animated and a title.
            bool _hasAnimPresets = !_supportsAnimatedTitles && _fbDataItem.IsAnimated && _fbDataItem.IsTitle;

            string destFileName = string.Empty; // save png only

            // line_number, image_number and the layer_name/value pair exclude each other. Only the
            // first one present, in that order, is read. A bool "value" feeds layer visibility,
            // and only a string "value" is used as a property value further down.
            if (e.HasValue("line_number") && e.GetValue("line_number").GetType() == typeof(Int32))
                line_number = (Int32)e.GetValue("line_number");
            else if (e.HasValue("image_number") && e.GetValue("image_number").GetType() == typeof(Int32))
                image_number = (Int32)e.GetValue("image_number");
            else if (e.HasValue("layer_name") && e.GetValue("layer_name").GetType() == typeof(string) && e.HasValue("value") && e.GetValue("value").GetType() == typeof(bool))
            {
                _isVisible = (bool)e.GetValue("value");
                _layerName = (string)e.GetValue("layer_name");
            }
            if (e.HasValue("changeable_only") && e.GetValue("changeable_only").GetType() == typeof(bool))
                _changeableOnly = (bool)e.GetValue("changeable_only");

            if (e.HasValue("tag") && e.GetValue("tag").GetType() == typeof(string))
                _tag = (string)e.GetValue("tag");

            if (e.HasValue("preset_name") && e.GetValue("preset_name").GetType() == typeof(string))
                _presetName = (string)e.GetValue("preset_name");

            if (e.HasValue("property") && e.GetValue("property").GetType() == typeof(string))
                property = (string)e.GetValue("property");

            // A bool "value" fails this type test, so value stays empty for layer shortcuts.
            if (e.HasValue("value") && e.GetValue("value").GetType() == typeof(string))
            {
                value = (string)e.GetValue("value");
                if (value == null)
                    value = string.Empty;
            }

            if (e.HasValue("destination") && e.GetValue("destination").GetType() == typeof(string))
                destFileName = (string)e.GetValue("destination");

            if (e.HasValue("preset") && e.GetValue("preset").GetType() == typeof(Int32))
                _presetIndex = (int)e.GetValue("preset");

            // The first three tests compare the raw shortcut name and the rest compare it
            // lowercased. Opening the editor returns before the shared save step, so it writes
            // nothing.
            if (script.Contains("_open_title_editor"))
            {
              OpenBigTitleEditor();
              return;     // no message needed -- editor window will animate open
            }
            else if (script.Contains("_title_set_line_property"))
            {
                // A line whose tag attribute equals the tag argument wins over line_number. With
                // no tag argument the tag is empty, so only a line whose tag attribute is
                // literally "" matches. Lines without the attribute read as null and never match,
                // which leaves line_number to choose.
                XElement line = null;

                IEnumerable<XElement> layers = elm.Elements("line");
                IEnumerable<XElement> tagElements = from tagElm in elm.Elements("line")
                                                    where (string)tagElm.Attribute("tag") == _tag
                                                    select tagElm;

                if (tagElements.Count() > 0)
                    line = tagElements.First();
                else if (line_number > -1 && line_number < layers.Count())
                    line = layers.ElementAt(line_number);

                if (line != null)
                {
                    if (String.Compare(property, "text", true) == 0)
                    {
                        line.SetAttributeValue("text", value);
                        // Only an edit to the first line element updates the tooltip, checked by
                        // reference against element 0.
                        if (line == layers.ElementAt<XElement>(0))
                        {
                            string tmp = value;
                            if (tmp.Contains("\r\n") || tmp.Contains("\n"))
                            {
                                string[] rootLine = tmp.Split(new String[] { "\r\n", "\n" }, System.StringSplitOptions.None);
                                foreach (string s in rootLine)
                                {
                                    if (!String.IsNullOrEmpty(s))
                                    {
                                        tmp = s;
                                        break;
                                    }
                                }
                            }
                            // The tooltip is the first non-empty line, cut to 20 characters.
                            // "\nBreaking News Tonight Live" becomes "Breaking News Tonigh".
                            if (tmp.Length > 20) tmp = tmp.Substring(0, 20);
                            _fbDataItem.ToolTipText = tmp;
                        }
                    }
                    else if (String.Compare(property, "fontsize", true) == 0)
                    {
                        // A value that FixedConvert cannot parse leaves font_size unchanged. width
                        // and leading below follow the same rule.
                        double tmp = 0;
                        if (Framework.UI.FixedConvert.ToDoubleTry(value, ref tmp))
                            line.SetAttributeValue("font_size", tmp);
                    }
                    else if (String.Compare(property, "fontfamily", true) == 0)
                    {
                        line.SetAttributeValue("font_family", value);
                    }
                    else if (String.Compare(property, "fontweight", true) == 0)
                    {
                        // Any value other than "bold" in any case clears bold. italic, underline
                        // and all_caps treat their keyword the same way.
                        if (String.Compare(value, "bold", true) == 0)
                            line.SetAttributeValue("bold", true);
                        else
                            line.SetAttributeValue("bold", false);
                    }
                    else if (String.Compare(property, "fontstyle", true) == 0)
                    {
                        if (String.Compare(value, "italic", true) == 0)
                            line.SetAttributeValue("italic", true);
                        else
                            line.SetAttributeValue("italic", false);
                    }
                    else if (String.Compare(property, "fontunderline", true) == 0)
                    {
                        if (String.Compare(value, "true", true) == 0)
                            line.SetAttributeValue("underline", true);
                        else
                            line.SetAttributeValue("underline", false);
                    }
                    else if (String.Compare(property, "allcaps", true) == 0)
                    {
                        if (String.Compare(value, "true", true) == 0)
                            line.SetAttributeValue("all_caps", true);
                        else
                            line.SetAttributeValue("all_caps", false);
                    }
                    else if (String.Compare(property, "width", true) == 0)
                    {
                        double tmp = 0;
                        if (Framework.UI.FixedConvert.ToDoubleTry(value, ref tmp))
                            line.SetAttributeValue("width", tmp);
                    }


                    // This chain starts a second if after the first one, but each property name
                    // can match only one branch. line_fit accepts only none, crop or resize, and
                    // any other value leaves the attribute unchanged.
                    if (String.Compare(property, "line_fit", true) == 0)
                    {
                        if (String.Compare(value, "none", true) == 0)
                            line.SetAttributeValue("line_fit", "none");
                        else if (String.Compare(value, "crop", true) == 0)
                            line.SetAttributeValue("line_fit", "crop");
                        else if (String.Compare(value, "resize", true) == 0)
                            line.SetAttributeValue("line_fit", "resize");
                    }
                    else if (String.Compare(property, "xoffset", true) == 0)
                    {
                        // xoffset is relative: the parsed value is added to the current one. With
                        // xoffset 10 and value "-2.5" the result is 7.5. A missing attribute
                        // counts as 0, an existing value that cannot be parsed is reset to 0, and
                        // an unparsable argument leaves the attribute untouched. yoffset below
                        // works the same way.
                        double orgValue = 0.0;
                        if (line.Attribute("xoffset") != null && !Framework.UI.FixedConvert.ToDoubleTry(line.Attribute("xoffset").Value, ref orgValue))
                            orgValue = 0.0;
                        double aValue = 0.0;
                        if (Framework.UI.FixedConvert.ToDoubleTry(value, ref aValue))
                        {
                            orgValue += aValue;
                            line.SetAttributeValue("xoffset", orgValue);
                        }
                    }
                    else if (String.Compare(property, "yoffset", true) == 0)
                    {
                        double orgValue = 0.0;
                        if (line.Attribute("yoffset") != null && !Framework.UI.FixedConvert.ToDoubleTry(line.Attribute("yoffset").Value, ref orgValue))
                            orgValue = 0.0;
                        double aValue = 0.0;
                        if (Framework.UI.FixedConvert.ToDoubleTry(value, ref aValue))
                        {
                            orgValue += aValue;
                            line.SetAttributeValue("yoffset", orgValue);
                        }
                    }
                    else if (String.Compare(property, "leading", true) == 0)
                    {
                        double tmp = 0;
                        if (Framework.UI.FixedConvert.ToDoubleTry(value, ref tmp))
                            line.SetAttributeValue("leading", tmp);
                    }
                }
            }
            else if (script.Contains("_title_set_image_property"))
            {
                // Images are found the same way as lines: by matching tag first, then by
                // image_number within range.
                XElement image = null;

                IEnumerable<XElement> images = elm.Elements("image");
                IEnumerable<XElement> tagElements = from tagElm in elm.Elements("image")
                                                    where (string)tagElm.Attribute("tag") == _tag
                                                    select tagElm;

                if (tagElements.Count() > 0)
                    image = tagElements.First();
                else if (image_number > -1 && image_number < images.Count())
                    image = images.ElementAt(image_number);

                if (image != null)
                {
                    if (String.Compare(property, "fillfilename", true) == 0)
                    {
                        image.SetAttributeValue("filename", value);
                    }
                    else if (String.Compare(property, "imagestretch", true) == 0)
                    {
                        // Maps the API stretch names to stored modes: fill to stretch, uniform to
                        // fit, uniformtofill to crop. Unknown values change nothing, and
                        // isclickable likewise accepts only "true" or "false".
                        if (String.Compare(value, "fill", true) == 0)
                            image.SetAttributeValue("fill_mode", "stretch");
                        else if (String.Compare(value, "uniform", true) == 0)
                            image.SetAttributeValue("fill_mode", "fit");
                        else if (String.Compare(value, "uniformtofill", true) == 0)
                            image.SetAttributeValue("fill_mode", "crop");
                    }
                    else if (String.Compare(property, "isclickable", true) == 0)
                    {
                        if (String.Compare(value, "true", true) == 0)
                            image.SetAttributeValue("clickable", true);
                        else if (String.Compare(value, "false", true) == 0)
                            image.SetAttributeValue("clickable", false);
                    }

                }
            }
            else if (script.Contains("_title_save_png"))
            {
                // Wraps the title data in an lnkxml element with the current filename and renders
                // it to the destination at 1920x1080. A failed render or a missing destination
                // only posts a notification, and the shared save step still runs afterwards.
                if (!String.IsNullOrEmpty(destFileName))
                {
                    var elmNew = new XElement("lnkxml", new XAttribute("filename", _fbDataItem.Filename ?? string.Empty));

                    if (_fbDataItem.ExtraData != null)
                    {
                        elmNew.Add(_fbDataItem.ExtraData);
                    }

                    if (!Processing.Text.CLR.PageEditor.RenderPng(elmNew.ToString(), destFileName, 1920, 1080))
                    {
                        NotificationSystem.Instance.AddMessage("Title failed to save png.", false, false);
                    }
                }
                else
                {
                    NotificationSystem.Instance.AddMessage("Title save png: missing destination filename.", false, false);
                }
            }
            else if (script.ToLower().Contains("_title_begin_edit"))
            {
                // A second begin-edit without an end-edit is treated as nesting: the pending edits
                // are flushed to the lnkxml, the session and a thumbnail, and batching ends. The
                // handler then returns, so the shared save step is skipped for this call.
                if (_isBatching)
                {
                    NotificationSystem.Instance.AddMessage("Title batch edit: nesting detected.", false, false);
                    WriteLnkXmlFromPreset();
                    Serialize();
                    ThumbnailGenerator.Add(this._fbDataItem);
                    _isBatching = false;
                    return;
                }
               
                _isBatching = true;
            }
            else if (script.ToLower().Contains("_title_end_edit"))
            {
                // Clearing the flag here lets the shared save step below write all the batched
                // edits in one pass.
                _isBatching = false;
            }
            else if (script.ToLower().Contains("_title_set_all_layers_enabled"))
            {
                // Requires a bool "value" argument. The last LayerStates entry is the live state;
                // it is written with selected_index Count-1. Every layer in it is set to that
                // visibility.
                if (!_hasAnimPresets)
                {
                    if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0 && e.HasValue("value") && e.GetValue("value").GetType() == typeof(bool))
                    {
                        _isVisible = (bool)e.GetValue("value");
                        // Only the live state is changed. Stored presets keep their own layer
                        // visibility.
                        CgState actualState = _fbDataItem.LayerStates.Last();
                        if (actualState != null && actualState.Layers != null && actualState.Layers.Count() > 0)
                        {
                            foreach (CgLayer group in actualState.Layers)
                            {
                                group.IsVisible = _isVisible;
                            }
                        }
                    }
                }
            }
            else if (script.ToLower().Contains("_title_set_layer_enabled"))
            {
                // Changes the first live layer whose name equals layer_name and posts a
                // notification when no layer matches. When the live state has no layers, the
                // message shows the preset index, which is -1 unless a preset argument was given.
                if (!_hasAnimPresets)
                {
                    if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0)
                    {
                        CgState actualState = _fbDataItem.LayerStates.Last();
                        if (actualState != null && actualState.Layers != null && actualState.Layers.Count() > 0)
                        {
                            IEnumerable<CgLayer> groupElements = from namedGroup in actualState.Layers
                                                                 where namedGroup.Name == _layerName
                                                                 select namedGroup;
                            if (groupElements != null && groupElements.Count() > 0)
                            {
                                groupElements.First().IsVisible = _isVisible;
                            }
                            else
                            {
                                NotificationSystem.Instance.AddMessage(string.Format("Title set layer enabled: can't find layer {0}", _layerName), false, false);
                            }
                        }
                        else
                        {
                            NotificationSystem.Instance.AddMessage(string.Format("Title set layer enabled: can't find preset {0}", _presetIndex), false, false);
                        }
                    }
                }
            }
            else if (script.ToLower().Contains("_title_store_anim_preset"))
            {
                // The preset argument is 1-based, so preset 3 writes slot 2. The live layers are
                // copied into the slot as new CgLayer instances. The alias is updated only when a
                // name is given, and the slot is marked as having content.
                _presetIndex -= 1;
                if (!_hasAnimPresets)
                {
                    if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0 && _presetIndex >= 0 && _presetIndex < _fbDataItem.LayerStates.Count())
                    {
                        CgState actualState = _fbDataItem.LayerStates.Last();
                        CgState preset = _fbDataItem.LayerStates[_presetIndex];
                        preset.Layers.Clear();
                        for (int i = 0; i < actualState.Layers.Count; i++)
                        {
                            CgLayer group = actualState.Layers[i];
                            preset.Layers.Add(new CgLayer(group));
                        }
                        if (!String.IsNullOrEmpty(_presetName))
                        {
                            preset.Alias = _presetName;
                        }
                        preset.HasClear = true;

                        // Creates the thumbnail folder when needed. Any failure is ignored, and
                        // the render below may then fail as well.
                        try
                        {
                            string dirName = Path.GetDirectoryName(preset.ThumbnailFile);
                            if (!Directory.Exists(dirName))
                                Directory.CreateDirectory(dirName);
                        }
                        catch { }
                        XElement titlePreset = new XElement("lnkxml", new XAttribute("filename", _fbDataItem.Filename ?? string.Empty));
                        if (_fbDataItem.ExtraData != null)
                        {
                            titlePreset.Add(_fbDataItem.ExtraData);
                        }
                        // Renders a 160x90 thumbnail of the current title for the slot, and queues
                        // it for display only when rendering succeeds.
                        if (Processing.Text.CLR.PageEditor.RenderPng(titlePreset.ToString(), preset.ThumbnailFile, 160, 90))
                            ThumbnailGenerator.Add(preset);
                    }
                }
            }
            else if (script.ToLower().Contains("_title_select_anim_preset"))
            {
                // Passes the raw 1-based index with serialize false, because the shared save step
                // at the end does the saving and the preview refresh.
                if (!_hasAnimPresets)
                {
                    SelectAnimPreset(_presetIndex, false);
                }
            }
            else if (script.ToLower().Contains("_title_clear_anim_preset"))
            {
                // A preset_name overrides the index: the first state whose Alias equals the name
                // is cleared instead.
                _presetIndex -= 1;
                if (!_hasAnimPresets)
                {
                    if (!String.IsNullOrEmpty(_presetName))
                    {
                        for (int i = 0; i < _fbDataItem.LayerStates.Count(); i++)
                        {
                            if (((CgState)_fbDataItem.LayerStates[i]).Alias == _presetName)
                            {
                                _presetIndex = i;
                                break;
                            }
                        }
                    }
                    if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0 && _presetIndex >= 0 && _presetIndex < _fbDataItem.LayerStates.Count())
                    {
                        ((CgState)_fbDataItem.LayerStates[_presetIndex]).Clear();
                    }
                }
            }
            else if (script.ToLower().Contains("_title_rename_anim_preset"))
            {
                // Renames only with a non-empty name and a 1-based index that is in range after
                // the decrement.
                _presetIndex -= 1;
                if (!_hasAnimPresets)
                {
                    if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0 && _presetIndex >= 0 && _presetIndex < _fbDataItem.LayerStates.Count() && !String.IsNullOrEmpty(_presetName))
                    {
                        ((CgState)_fbDataItem.LayerStates[_presetIndex]).Alias = _presetName;
                    }
                }
            }
            else if (script.ToLower().Contains("_title_store_data_preset"))
            {
                // Pads DataPresets to NUM_DATA_PRESETS before the range check, so index 1 to 16
                // always has a slot to store into.
                _presetIndex -= 1;
                while (_fbDataItem.DataPresets.Count < NUM_DATA_PRESETS)
                {
                    var index = _fbDataItem.DataPresets.Count + 1;
                    _fbDataItem.DataPresets.Add(new CgData(ShortcutsPrefix, index));
                }

                if (_presetIndex >= 0 && _presetIndex < _fbDataItem.DataPresets.Count)
                {
                    _fbDataItem.DataPresets[_presetIndex].TextData.Clear();
                    _fbDataItem.DataPresets[_presetIndex].ImageData.Clear();

                    // Stores a snapshot of every line's text and every image's filename, in
                    // document order. Missing attributes are stored as empty strings.
                    IEnumerable<XElement> textData = elm.Elements("line");
                    if (textData != null)
                    {
                        foreach (var title_line in textData)
                        {
                            string text = String.Empty;
                            if (title_line.Attribute("text") != null)
                            {
                                text = title_line.Attribute("text").Value;
                            }
                            _fbDataItem.DataPresets[_presetIndex].TextData.Add(text);
                        }
                    }

                    IEnumerable<XElement> imageData = elm.Elements("image");
                    if (imageData != null)
                    {
                        foreach (var title_image in imageData)
                        {
                            string image = String.Empty;
                            if (title_image.Attribute("filename") != null)
                            {
                                image = title_image.Attribute("filename").Value;
                            }
                            _fbDataItem.DataPresets[_presetIndex].ImageData.Add(image);
                        }
                    }

                    // The name comes from the first of these that is present: an explicit name,
                    // which is marked user-given; an existing user-given name; the first non-blank
                    // text; the first non-blank image file name without its extension; "Unnamed".
                    // Texts "" and "Jane Smith" give "Jane Smith". Blank texts with image
                    // C:\logos\team.png give "team".
                    if (!String.IsNullOrWhiteSpace(_presetName))
                    {
                        _fbDataItem.DataPresets[_presetIndex].Name = _presetName;
                        _fbDataItem.DataPresets[_presetIndex].IsUserGivenName = true;
                    }
                    else if (!String.IsNullOrEmpty(_fbDataItem.DataPresets[_presetIndex].Name) && _fbDataItem.DataPresets[_presetIndex].IsUserGivenName)
                    {
                        _presetName = _fbDataItem.DataPresets[_presetIndex].Name;
                    }
                    else
                    {
                        foreach (string s in _fbDataItem.DataPresets[_presetIndex].TextData)
                        {
                            if (!String.IsNullOrWhiteSpace(s))
                            {
                                _presetName = s;
                                break;
                            }
                        }
                        if (String.IsNullOrWhiteSpace(_presetName))
                        {
                            foreach (string s in _fbDataItem.DataPresets[_presetIndex].ImageData)
                            {
                                if (!String.IsNullOrWhiteSpace(s))
                                {
                                    _presetName = Path.GetFileNameWithoutExtension(s);
                                    break;
                                }
                            }
                        }
                        if (String.IsNullOrWhiteSpace(_presetName))
                        {
                            _presetName = "Unnamed";
                        }
                    }
                    // Names longer than 20 characters are cut by Truncate(20), which also bounds
                    // the stored user-given names.
                    if (_presetName.Length > 20)
                    {
                        _presetName = _presetName.Truncate(20);
                    }
                    _fbDataItem.DataPresets[_presetIndex].Name = _presetName;
                }
            }
            else if (script.ToLower().Contains("_title_select_data_preset"))
            {
                // Applies a stored preset back onto the title. Texts are applied only when the
                // preset holds exactly as many entries as there are line elements, and images
                // likewise only on an exact count match, so a preset stored for 3 lines skips the
                // text of a 4-line title while its images may still apply.
                _presetIndex -= 1;

                if (_fbDataItem.DataPresets != null && _fbDataItem.DataPresets.Count > 0 && _presetIndex >= 0 && _presetIndex < _fbDataItem.DataPresets.Count())
                {
                    CgData presetData = _fbDataItem.DataPresets[_presetIndex];

                    IEnumerable<XElement> textData = elm.Elements("line");
                    // When the first text is written, the tooltip is derived again with the same
                    // first-non-empty-line, 20-character rule.
                    if (presetData.TextData.Count == textData.Count())
                    {
                        for (int i = 0; i < presetData.TextData.Count; ++i)
                        {
                            textData.ElementAt(i).SetAttributeValue("text", presetData.TextData[i] ?? "");
                            if (i == 0)
                            {
                                string tmp = presetData.TextData[i] ?? "";
                                if (tmp.Contains("\r\n") || tmp.Contains("\n"))
                                {
                                    string[] rootLine = tmp.Split(new String[] { "\r\n", "\n" }, StringSplitOptions.None);
                                    foreach (string s in rootLine)
                                    {
                                        if (!String.IsNullOrEmpty(s))
                                        {
                                            tmp = s;
                                            break;
                                        }
                                    }
                                }
                                if (tmp.Length > 20) tmp = tmp.Substring(0, 20);
                                _fbDataItem.ToolTipText = tmp;
                            }
                        }
                    }

                    IEnumerable<XElement> imageData = elm.Elements("image");
                    if (presetData.ImageData.Count == imageData.Count())
                    {
                        for (int i = 0; i < presetData.ImageData.Count; ++i)
                        {
                            imageData.ElementAt(i).SetAttributeValue("filename", presetData.ImageData[i] ?? "");
                        }
                    }

                    // Set for any in-range preset, even when neither count matched. The shared
                    // save step then asks the editor to update instead of only the preview.
                    dataChanged = true;
                }
            }
            else if (script.ToLower().Contains("_title_clear_data_preset"))
            {
                // A preset_name overrides the index: the first preset whose stored Name matches is
                // cleared. Names were cut to 20 characters when stored, so the lookup must use the
                // cut form.
                _presetIndex -= 1;
                if (_fbDataItem.DataPresets != null && _fbDataItem.DataPresets.Count > 0)
                {
                    if (!String.IsNullOrEmpty(_presetName))
                    {
                        for (int i = 0; i < _fbDataItem.DataPresets.Count(); i++)
                        {
                            if (_fbDataItem.DataPresets[i].Name == _presetName)
                            {
                                _presetIndex = i;
                                break;
                            }
                        }
                    }
                    if (_presetIndex >= 0 && _presetIndex < _fbDataItem.DataPresets.Count())
                    {
                        _fbDataItem.DataPresets[_presetIndex].TextData.Clear();
                        _fbDataItem.DataPresets[_presetIndex].ImageData.Clear();
                        _fbDataItem.DataPresets[_presetIndex].Name = "";
                        _fbDataItem.DataPresets[_presetIndex].IsUserGivenName = false;
                    }
                }
            }
            else if (script.ToLower().Contains("_title_rename_data_preset"))
            {
                // Marks the name as user-given, so later store calls keep this name instead of
                // deriving one from the text.
                _presetIndex -= 1;
                if (_fbDataItem.DataPresets != null && _fbDataItem.DataPresets.Count > 0 && _presetIndex >= 0 && _presetIndex < _fbDataItem.DataPresets.Count() && !String.IsNullOrEmpty(_presetName))
                {
                    _fbDataItem.DataPresets[_presetIndex].IsUserGivenName = true;
                    _fbDataItem.DataPresets[_presetIndex].Name = _presetName;
                }
            }

            // The shared save step for every branch that did not return. It writes the lnkxml,
            // then saves the session, then refreshes the editor after a data-preset select or the
            // preview otherwise, and finally queues a new thumbnail.
            if (!_isBatching)
            {
                WriteLnkXmlFromPreset();
                Serialize(true);

                if (dataChanged)
                {
                    TriggerUpdateEditor();
                }
                else
                {
                    TriggerUpdatePreview();
                }
                ThumbnailGenerator.Add(this._fbDataItem);
            }
        }

        /// <summary>
        /// Ignored unless the current item is HTML. The browser index passed on is BufferNumber -
        /// 1.
        /// </summary>
        private void OnHtmlBufferShortcut(object sender, ShortcutEventArgs e)
        {
            if (_fbDataItem == null || !_fbDataItem.IsHtml)
            {
                return;
            }

            string script = e.ShortcutName;
            if (script.Contains("_open_web_browser"))
            {
                OpenWebBrowser();
            }
            else if (script.Contains("_refresh_html"))
            {
                bool useCache = true;
                if (e.HasValue("use_cache") && e.GetValue("use_cache").GetType() == typeof(bool))
                {
                    useCache = (bool)e.GetValue("use_cache");
                }
                // Reloads the page, using the cache unless use_cache is false.
                WebBrowser.Utilities.RefreshPage(BufferNumber - 1, useCache);
            }
            else if (script.Contains("_load_thumbnail"))
            {
                string thumbFile = "";
                if (e.HasValue("filename") && e.GetValue("filename").GetType() == typeof(string))
                {
                    thumbFile = (string)e.GetValue("filename");
                }
                // A missing or non-string filename sets an empty thumbnail path before the
                // thumbnail is queued again.
                _fbDataItem.ThumbnailFile = thumbFile;
                ThumbnailGenerator.Add(_fbDataItem);
            }
            else if (script.Contains("_scale_html"))
            {
                // A scale below 1 is taken as unset and becomes 100. The level argument is then
                // read as: 0 resets to 100, -1 steps down 10 with a floor of 10, 1 steps up 10
                // with a cap of 500, and any other value is clamped to 10..500. From scale 15,
                // level -1 gives 10. A level of 2 also gives 10, and a literal 1 percent cannot be
                // requested.
                if (_fbDataItem.HtmlScale < 1)
                {
                    _fbDataItem.HtmlScale = 100;
                }
                if (e.HasValue("level") && e.GetValue("level").GetType() == typeof(int))
                {
                    int level = (int)e.GetValue("level");
                    if (level == 0)
                    {
                        level = 100;
                    }
                    else if (level == -1)
                    {
                        level = Math.Max(_fbDataItem.HtmlScale - 10, 10);
                    }
                    else if (level == 1)
                    {
                        level = Math.Min(_fbDataItem.HtmlScale + 10, 500);
                    }
                    else
                    {
                        level = Math.Max(10, Math.Min(500, level));
                    }
                    if (_fbDataItem.HtmlScale != level)
                    {
                        _fbDataItem.HtmlScale = level;
                        WebBrowser.Utilities.SetScale(BufferNumber - 1, level);
                    }
                }
                // A batched scale change updates only the browser and the item. The session and
                // the lnkxml are written only when batched is absent or false.
                bool isBatched = false;
                if (e.HasValue("batched") && e.GetValue("batched").GetType() == typeof(bool))
                {
                    isBatched = (bool)e.GetValue("batched");
                }
                if (!isBatched)
                {
                    Serialize();
                    WriteLnkXmlFromPreset();
                }
            }
            else if (script.Contains("_size_html"))
            {
                // Portrait defaults to the current setting. Width and height must both be int, and
                // each is clamped to 100..4096, so 5000x50 becomes 4096x100. The view changes only
                // when a value differs.
                bool portrait = _fbDataItem.HtmlPortrait;
                if (e.HasValue("portrait") && e.GetValue("portrait").GetType() == typeof(bool))
                {
                    portrait = (bool)e.GetValue("portrait");
                }
                if (e.HasValue("width") && e.GetValue("width").GetType() == typeof(int)
                 && e.HasValue("height") && e.GetValue("height").GetType() == typeof(int))
                {
                    int width = Math.Max(100, Math.Min(4096, (int)e.GetValue("width")));
                    int height = Math.Max(100, Math.Min(4096, (int)e.GetValue("height")));
                    if (_fbDataItem.HtmlWidth != width || _fbDataItem.HtmlHeight != height || _fbDataItem.HtmlPortrait != portrait)
                    {
                        _fbDataItem.HtmlWidth = width;
                        _fbDataItem.HtmlHeight = height;
                        _fbDataItem.HtmlPortrait = portrait;
                        WebBrowser.Utilities.SetViewSize(BufferNumber - 1, width, height, portrait);
                    }
                }
                // Always saves the session and the lnkxml, even when the size arguments were
                // missing or nothing changed.
                Serialize();
                WriteLnkXmlFromPreset();
            }
        }

        /// <summary>
        /// idx is 1-based with two special values. 0 hides every live layer, -1 shows every live
        /// layer, and n from 1 upward copies preset slot n-1 into the live state (the last
        /// LayerStates entry) as new CgLayer copies. Out-of-range values change nothing.
        /// </summary>
        public void SelectAnimPreset(int idx, bool serialize = true)
        {
            idx -= 1;

            if (idx == -1)  // -1 from shortcut means 0 for plugin
            {
                if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0)
                {
                    foreach (var group in _fbDataItem.LayerStates.Last().Layers)
                    {
                        group.IsVisible = false;
                    }
                }
            }
            else if (idx == -2)
            {
                if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0)
                {
                    foreach (var group in _fbDataItem.LayerStates.Last().Layers)
                    {
                        group.IsVisible = true;
                    }
                }
            }
            else if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0 && idx >= 0 && idx < _fbDataItem.LayerStates.Count())
            {
                // The live layer list is replaced rather than merged, so layers missing from the
                // preset disappear from the live state.
                CgState preset = _fbDataItem.LayerStates[idx];
                CgState actualState = _fbDataItem.LayerStates.Last();
                actualState.Layers.Clear();
                for (int i = 0; i < preset.Layers.Count; i++)
                {
                    CgLayer group = preset.Layers[i];
                    actualState.Layers.Add(new CgLayer(group));
                }
            }

            // When true it writes the lnkxml, saves the session, refreshes the preview and queues
            // a thumbnail. OnTitleShortcut passes false and does these steps itself.
            if (serialize)
            {
                WriteLnkXmlFromPreset();
                Serialize();
                TriggerUpdatePreview();
                ThumbnailGenerator.Add(_fbDataItem);
            }
        }

        /// <summary>
        /// Copies a file into WatchFolder\BUFFER n, overwriting a file of the same name. An empty
        /// or null name empties that folder instead, and title files (.lnkxml or .cgxml) are not
        /// copied.
        /// </summary>
        public void AddFile(string filename)
        {
            if (string.IsNullOrEmpty(filename)) { CleanFolder(); return; }

            string ext = Path.GetExtension(filename).ToLower();

            if (ext.Contains("lnkxml") || ext.Contains("cgxml"))
                return;

            // For avi, mov, mp4 and gif sources a compiled effect next to the source is preferred:
            // D:\clips\intro.mov copies D:\clips\intro.mov.animbuf\intro.animbuf when that file
            // exists. This is the layout CompileEffect writes.
            if (ext.Contains("avi") || ext.Contains("mov") || ext.Contains("mp4") || ext.Contains("gif"))
            {
                string check = Path.Combine(filename + ".animbuf\\", Path.ChangeExtension(Path.GetFileName(filename), ".animbuf"));
                if (File.Exists(check))
                    filename = check;
            }

            // Path.Combine runs outside the try block, so a null WatchFolder throws here, while
            // copy errors are swallowed.
            string copyFile = Path.Combine(Path.Combine(WatchFolder, "BUFFER " + BufferNumber.ToString()), Path.GetFileName(filename));

            try
            {
                File.Copy(filename, copyFile, true);
            }
            catch
            {
                // not going to care too much about success/failure, nor notify user
            }
        }

        public void StartPlay()
        {
            PhysicalInput.Play();
        }

        public void StopPlay()
        {
            PhysicalInput.Stop();
        }

        /// <summary>
        /// Does nothing while the input is already playing. Otherwise it starts a rehearsal and
        /// sends "framebuffer_rehearse" with this buffer's number to macros.
        /// </summary>
        public void RehearsePlay()
        {
            if (!PhysicalInput.IsPlaying)
            {
                PhysicalInput.Rehearse();

                var args = new ShortcutEventArgs();
                args.SetValue("index", BufferNumber);
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("framebuffer_rehearse", args);
            }
        }

        /// <summary>
        /// The script is inserted unescaped as the element text, so it must already be valid XML
        /// content; a bare "&lt;" would break the message. The id is the 0-based buffer index.
        /// </summary>
        public void HtmlExecuteJS(string script)
        {
            FrameBufferItem.SendXML(string.Format("<runjs id=\"{0}\">{1}</runjs>", BufferNumber - 1, script), "htmlhost:command");
        }

        #region ITitleHost implementation

        /// <summary>
        /// Copies the prefix to the current data item, which uses it for its preset names.
        /// </summary>
        public string ShortcutsPrefix
        {
            get { return _scutsPrefix; }
            set
            {
                _scutsPrefix = value;
                if (_fbDataItem != null)
                {
                    _fbDataItem.ShortcutsPrefix = value;
                }
            }
        }

        public bool DuplicateEnabled(ITitleEditor titleEditor)
        {
            return false; // cannot do that
        }

        /// <summary>
        /// Uses the long name of the column named "BFR&lt;n&gt;" as the editor title bar. It
        /// returns without changes when the editor's current item is not an FBBinDataItem, and a
        /// missing column gives an empty title.
        /// </summary>
        public void SetWindowTitle(ITitleEditor titleEditor)
        {
            if (titleEditor == null || titleEditor.CurrentPlaylistItem == null) return;

            string fbName = string.Format("BFR{0}", BufferNumber);
            string longName = string.Empty;

            Column col = Switcher.TheColumnList.GetColumnByName(fbName);
            if (col != null)
            {
                longName = col.CustomLongName;
            }

            if (!(titleEditor.CurrentPlaylistItem is FBBinDataItem))
            {
                return;
            }

            titleEditor.TitleBarText = string.Format("{0}", longName);
        }


        public int GetItemIndex(ITitleEditor titleEditor)
        {
            return -1; // no index available
        }

        public bool DuplicateTitle(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        public bool NextTitle(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        public bool PreviousTitle(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        public bool IsPreviousTitleAvailable(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        public bool IsNextTitleAvailable(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        public bool IsLoadAvailable(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        public bool Load(ITitleEditor titleEditor, string srcFileName)
        {
            titleEditor.Filename = string.Empty;

            // Assigns the file locally first, then announces the same assignment to macros with
            // preset_index 0 and select true.
            PresetAssign(-1, srcFileName, true);

            var args = new ShortcutEventArgs();
            args.SetValue("index", _bufferNumber);
            args.SetValue("preset_index", 0);
            args.SetValue("filename", srcFileName);
            args.SetValue("select", true);
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("framebuffer_preset_assign", args);

            titleEditor.CurrentPlaylistItem = this._fbDataItem;
            titleEditor.TitleHost = this;
            // The editor gets the lnkxml path, which stays empty until WriteLnkXmlFromPreset or
            // ExportTitle has set it.
            titleEditor.Filename = _lnkXmlPath;

            SetWindowTitle(titleEditor);

            return true;
        }

        public bool IsClearAvailable(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        public bool Clear(ITitleEditor titleEditor)
        {
            return false; // not supported
        }

        /// <summary>
        /// Needs a filename on the current item. It writes the lnkxml first so the export reads
        /// current data, then hands the lnkxml path, the destination and the session's
        /// presets\&lt;prefix&gt;\ folder to PageUtilities.Export.
        /// </summary>
        public bool ExportTitle(ITitleEditor titleEditor, string destFileName)
        {
            if (_fbDataItem == null || string.IsNullOrWhiteSpace(_fbDataItem.Filename)) return false;

            WriteLnkXmlFromPreset();

            if (string.IsNullOrEmpty(_lnkXmlPath))
            {
                var fbLnkXmlFileName = string.Format(@"BUFFER {0}\BUFFER {1}.lnkxml", BufferNumber, BufferNumber);
                _lnkXmlPath = Path.Combine(WatchFolder, fbLnkXmlFileName);
            }

            string srcPath = SessionHandler.GetSessionHandler().GetDirectory() + @"presets\" + ShortcutsPrefix + @"\";

            return PageUtilities.Export(_lnkXmlPath, destFileName, srcPath);
        }

        public bool HasCustonControl()
        {
            return false; // not supported
        }

        public void AttachCustomControl(ITitleEditor titleEditor, Grid parentGrid) { }

        public event EventHandler UpdatePreviewRequest;

        public void TriggerUpdatePreview()
        {
            if (UpdatePreviewRequest != null)
                UpdatePreviewRequest(this, EventArgs.Empty);
        }

        public event EventHandler UpdateEditorRequest;

        public void TriggerUpdateEditor()
        {
            if (UpdateEditorRequest != null)
                UpdateEditorRequest(this, EventArgs.Empty);
        }

        /// <summary>
        /// Dispatcher.Invoke runs ChangePage on the UI thread and blocks the caller until it
        /// returns.
        /// </summary>
        public void UpdateEditor(ITitleEditor titleEditor)
        {
            if (titleEditor != null)
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                    delegate()
                    {
                        titleEditor.ChangePage();
                    }));
            }
        }

        #endregion ITitleHost implementation

        /// <summary>
        /// Empties the buffer under the serialization lock. It cleans the folder, which also aborts
        /// a running compile; closes the browser and zeroes the HTML size for HTML items; clears
        /// the item; saves the session; and queues a blank thumbnail.
        /// </summary>
        public void ClearSelectedPreset()
        {
            if (_fbDataItem == null) return;

            lock (_serializationLock)
            {
                CleanFolder();
                if (_fbDataItem.IsHtml)
                {
                    WebBrowser.Controller.CloseWebBrowser(BufferNumber - 1);
                    _fbDataItem.HtmlWidth = 0;
                    _fbDataItem.HtmlHeight = 0;
                    _fbDataItem.HtmlPortrait = false;
                }
                _fbDataItem.Clear();
                Serialize();
                ThumbnailGenerator.Add(_fbDataItem);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns while no column is attached but stays subscribed, so a later Loaded event
            // can still restore the state. Once it runs past this point it unsubscribes and loads
            // only once.
            if (FBColumn == null) return;

            Loaded -= UserControl_Loaded;
            lock (_serializationLock)
            {
            // The session key must match the element name Serialize writes. Column "BFR 2" with
            // Index 0 gives "framebuffer_BFR_2_preset_0".
            string sessionLabel = string.Format("framebuffer_{0}_preset_{1}", FBColumn.Id.Replace(" ", "_"), _fbDataItem.Index);
            XElement fbPreset = SessionHandler.GetSessionHandler().GetXmlElement(sessionLabel);
            if (fbPreset != null)
            {
                    int v = 0;
                    if (fbPreset.Attribute("version") != null && !Int32.TryParse(fbPreset.Attribute("version").Value, out v))
                    {
                        v = 0;
                    }
                    if (fbPreset.Attribute("filename") != null)
                {
                    _fbDataItem.Filename = fbPreset.Attribute("filename").Value ?? string.Empty;
                }
                if (fbPreset.Attribute("tooltip_text") != null)
                {
                    _fbDataItem.ToolTipText = fbPreset.Attribute("tooltip_text").Value ?? string.Empty;
                }
                if (fbPreset.Attribute("is_title") != null)
                {
                    // Boolean attributes count as true only when they read "true" in any case; any
                    // other text gives false.
                    _fbDataItem.IsTitle = fbPreset.Attribute("is_title").Value.ToLower() == "true";
                }
                if (fbPreset.Attribute("is_animated") != null)
                {
                    _fbDataItem.IsAnimated = fbPreset.Attribute("is_animated").Value.ToLower() == "true";
                }
                if (fbPreset.Attribute("is_single_play") != null)
                {
                    _fbDataItem.IsSinglePlay = fbPreset.Attribute("is_single_play").Value.ToLower() == "true";
                }
                    if (fbPreset.Attribute("is_html") != null)
                    {
                        _fbDataItem.IsHtml = fbPreset.Attribute("is_html").Value.ToLower() == "true";
                    }
                    if (fbPreset.Attribute("html_scale") != null)
                    {
                        // A scale that cannot be parsed becomes 100, and the result is clamped to
                        // 10..500 and pushed to the browser at once.
                        int scale = 100; // default (unconfigured) value
                        if (!int.TryParse(fbPreset.Attribute("html_scale").Value, out scale))
                        {
                            scale = 100;
                        }
                        _fbDataItem.HtmlScale = Math.Max(10, Math.Min(500, scale));
                        WebBrowser.Utilities.SetScale(BufferNumber - 1, FbDataItem.HtmlScale);
                    }
                    if (fbPreset.Attribute("html_width") != null)
                    {
                        int width = 0;
                        // A width that cannot be parsed becomes 0 and is then clamped up to 100,
                        // so any stored width attribute loads as at least 100. Height follows the
                        // same rule.
                        if (!int.TryParse(fbPreset.Attribute("html_width").Value, out width))
                        {
                            width = 0;
                        }
                        _fbDataItem.HtmlWidth = Math.Max(100, Math.Min(4096, width));
                    }
                    if (fbPreset.Attribute("html_height") != null)
                    {
                        int height = 0;
                        if (!int.TryParse(fbPreset.Attribute("html_height").Value, out height))
                        {
                            height = 0;
                        }
                        _fbDataItem.HtmlHeight = Math.Max(100, Math.Min(4096, height));
                    }
                    if (fbPreset.Attribute("html_portrait") != null)
                    {
                        _fbDataItem.HtmlPortrait = fbPreset.Attribute("html_portrait").Value.ToLower() == "true";
                    }
                // Title data may sit under extra_data/data or directly under data. Serialize
                // attaches ExtraData itself as a child element.
                if (fbPreset.Element("extra_data") != null)
                {
                    LoadPresetData(fbPreset.Element("extra_data").Element("data"), true);
                }
                else
                {
                    LoadPresetData(fbPreset.Element("data"), true);
                }
            }
                // The view size is restored only when both dimensions are above 99, which after
                // the clamps above means both attributes were present.
                if (_fbDataItem.IsHtml && _fbDataItem.HtmlWidth > 99 && _fbDataItem.HtmlHeight > 99)
                {
                    WebBrowser.Utilities.SetViewSize(BufferNumber - 1, _fbDataItem.HtmlWidth, _fbDataItem.HtmlHeight, _fbDataItem.HtmlPortrait);
                }

            // Non-title items without a tooltip get the file name without extension, for example
            // "intro" for D:\clips\intro.mov.
            if (!_fbDataItem.IsTitle && string.IsNullOrEmpty(_fbDataItem.ToolTipText) && !string.IsNullOrEmpty(_fbDataItem.Filename))
            {
                _fbDataItem.ToolTipText = Path.GetFileNameWithoutExtension(_fbDataItem.Filename);
            }

                // Publishes the restored state to LnkXmlUpdated listeners without writing it back
                // to the session.
                Serialize(false);
        }

            // Queues the thumbnail outside the lock, after loading has finished.
            ThumbnailGenerator.Add(this._fbDataItem);
        }

        /// <summary>
        /// Rebuilds ExtraData, LayerStates and DataPresets from a data element, through
        /// NetUtilities.InvokeIfNecessary. The element given is used as ExtraData itself, so later
        /// edits change it in place. With initialLoad true, layer preset thumbnails are only
        /// queued; otherwise they are first copied from the title's "Preset Thumbnails" folder.
        /// </summary>
        private void LoadPresetData(XElement dataElm, bool initialLoad = false)
        {
            NetUtilities.InvokeIfNecessary(new Action(() =>
            {
                // An existing ExtraData is emptied in place before the field is replaced, so every
                // other holder of the old element also sees it empty.
                if (_fbDataItem.ExtraData == null)
                {
                    _fbDataItem.ExtraData = new XElement("data");
                }
                else
                {
                    _fbDataItem.ExtraData.RemoveAll();
                }
                _fbDataItem.LayerStates.Clear();
                _fbDataItem.DataPresets.Clear();
                if (dataElm != null)
                {
                    _fbDataItem.ExtraData = dataElm;

                    XElement dataPresetsElm = dataElm.Element("data_presets");
                    if (dataPresetsElm != null)
                    {
                        // Data presets are numbered from 1 in document order, matching the 1-based
                        // preset arguments of the shortcuts.
                        int idx = 1;
                        foreach (XElement presetElm in dataPresetsElm.Elements("data_preset"))
                        {
                            CgData preset = new CgData(ShortcutsPrefix, idx);
                            ++idx;
                            if (presetElm.Attribute("name") != null && !string.IsNullOrEmpty(presetElm.Attribute("name").Value))
                            {
                                preset.Name = presetElm.Attribute("name").Value;
                            }
                            // An is_user_given_name value that fails to parse gives false. When
                            // the attribute is missing, a non-empty stored name counts as
                            // user-given.
                            if (presetElm.Attribute("is_user_given_name") != null && !string.IsNullOrEmpty(presetElm.Attribute("is_user_given_name").Value))
                            {
                                bool userGiven;
                                Boolean.TryParse(presetElm.Attribute("is_user_given_name").Value, out userGiven);
                                preset.IsUserGivenName = userGiven;
                            }
                            else if (!string.IsNullOrEmpty(preset.Name))
                            {
                                preset.IsUserGivenName = true;
                            }

                            foreach (XElement presetTextElm in presetElm.Elements("text"))
                            {
                                string text = string.Empty;
                                if (presetTextElm.Attribute("text") != null && !string.IsNullOrEmpty(presetTextElm.Attribute("text").Value))
                                {
                                    text = presetTextElm.Attribute("text").Value;
                                    // Without a stored name, the first non-empty text names the
                                    // preset. "Unnamed" is used only when at least one text
                                    // element exists and all of them are empty.
                                    if (string.IsNullOrEmpty(preset.Name))
                                    {
                                        preset.Name = text;
                                    }
                                }
                                if (string.IsNullOrEmpty(preset.Name))
                                {
                                    preset.Name = "Unnamed";
                                }
                                preset.TextData.Add(text);
                            }
                            foreach (XElement presetImageElm in presetElm.Elements("image"))
                            {
                                string image = string.Empty;
                                if (presetImageElm.Attribute("filename") != null && !string.IsNullOrEmpty(presetImageElm.Attribute("filename").Value))
                                {
                                    image = presetImageElm.Attribute("filename").Value;
                                }
                                preset.ImageData.Add(image);
                            }

                            _fbDataItem.DataPresets.Add(preset);
                        }
                    }

                    XElement layersElm = dataElm.Element("presets");
                    if (layersElm != null)
                    {
                        var idx = 1;
                        foreach (XElement presetElm in layersElm.Elements("preset"))
                        {
                            // Layer presets are numbered from 1 and refer back to the item. The
                            // last one read becomes the live state.
                            CgState layerPreset = new CgState(ShortcutsPrefix, idx, _fbDataItem);
                            ++idx;

                            if (presetElm.Attribute("name") != null && !string.IsNullOrEmpty(presetElm.Attribute("name").Value))
                            {
                                layerPreset.Alias = presetElm.Attribute("name").Value;
                            }

                            if (presetElm.Attribute("has_clear") != null && !string.IsNullOrEmpty(presetElm.Attribute("has_clear").Value))
                            {
                                layerPreset.HasClear = (String.Compare(presetElm.Attribute("has_clear").Value, "true", true) == 0);
                            }

                            foreach (XElement namedGroupElm in presetElm.Elements("group"))
                            {
                                if (namedGroupElm.Attribute("name") != null && !String.IsNullOrEmpty(namedGroupElm.Attribute("name").Value))
                                {
                                    var layer = new CgLayer();
                                    layer.Name = namedGroupElm.Attribute("name").Value;
                                    if (namedGroupElm.Attribute("visible") != null && namedGroupElm.Attribute("visible").Value != null)
                                    {
                                        layer.IsVisible = String.Compare(namedGroupElm.Attribute("visible").Value, "true", true) == 0;
                                    }
                                    // Any named group marks the preset as having content and the
                                    // item as having layers. Groups without a name are skipped,
                                    // and a missing visible attribute keeps CgLayer's default.
                                    layerPreset.HasClear = true;
                                    layerPreset.Layers.Add(layer);
                                    _fbDataItem.HasLayers = true;
                                }
                            }
                            // The sibling thumbnail path is built from the title file: its path
                            // with the extension removed, then a "Preset Thumbnails" folder, then
                            // the preset's own thumbnail file name.
                            string sibThumbName = _fbDataItem.Filename;
                            sibThumbName = Path.ChangeExtension(sibThumbName, "");
                            sibThumbName = Path.Combine(sibThumbName, "Preset Thumbnails");
                            sibThumbName = Path.Combine(sibThumbName, Path.GetFileName(layerPreset.ThumbnailFile));
                            if (initialLoad)
                            {
                                ThumbnailGenerator.Add(layerPreset);
                            }
                            else
                            {
                                try
                                {
                                    if (File.Exists(sibThumbName))
                                    {
                                        string dest_ptoject = layerPreset.ThumbnailFile;
                                        var dir = Path.GetDirectoryName(layerPreset.ThumbnailFile);
                                        if (!Directory.Exists(dir))
                                        {
                                            Directory.CreateDirectory(dir);
                                        }
                                        File.Copy(sibThumbName, dest_ptoject, true);
                                        ThumbnailGenerator.Add(layerPreset);
                                    }
                                }
                                catch
                                {
                                }
                            }

                            _fbDataItem.LayerStates.Add(layerPreset);
                        }
                        // Selects the last state, which the rest of this class treats as the live
                        // state.
                        _fbDataItem.SelectedState = _fbDataItem.LayerStates.Count() - 1;
                    }
                }
                else
                {
                    _fbDataItem.ExtraData = new XElement("data");
                }

                // Runs for an empty element too, so DataPresets always holds NUM_DATA_PRESETS
                // entries after loading.
                while (_fbDataItem.DataPresets.Count < NUM_DATA_PRESETS)
                {
                    var index = _fbDataItem.DataPresets.Count + 1;
                    _fbDataItem.DataPresets.Add(new CgData(ShortcutsPrefix, index));
                }
            }));
        }

        /// <summary>
        /// Writes the buffer's lnkxml under the watch folder so the file watcher reloads the
        /// buffer. Titles carry their data and presets, and HTML items carry an html_extra element.
        /// </summary>
        private void WriteLnkXmlFromPreset()
        {
            if (_fbDataItem == null || string.IsNullOrEmpty(WatchFolder)) return;

            if (string.IsNullOrEmpty(_lnkXmlPath))
            {
                var fbLnkXmlFileName = string.Format(@"BUFFER {0}\BUFFER {1}.lnkxml", BufferNumber, BufferNumber);
                _lnkXmlPath = Path.Combine(WatchFolder, fbLnkXmlFileName);
            }

            // A non-HTML item whose file is already this lnkxml needs no wrapper, so nothing is
            // written and no refresh is sent. ComparePaths returning 0 is taken as equality.
            if (!_fbDataItem.IsHtml && _lnkXmlPath.ComparePaths(_fbDataItem.Filename) == 0)
            {
                return; // no writing needed
            }

            lock (_serializationLock)
            {
            // A fresh uuid on every write makes each saved file differ from the last even when the
            // content is the same.
            XElement topElm = new XElement("lnkxml", new XAttribute("filename", _fbDataItem.Filename ?? string.Empty), new XAttribute("preset", _fbDataItem.Index), new XAttribute("uuid", Guid.NewGuid()));

            if (_fbDataItem.ExtraData != null && _fbDataItem.ExtraData.HasElements)
            {
                XElement elm = _fbDataItem.ExtraData;
                //change 'presets' element to be Title based. Directly imported titles cause a problem here

                if (elm != null && _fbDataItem.IsTitle)
                {
                    // Only titles get their data copied into the file. The live ExtraData is
                    // edited in place: old presets and event children are removed and then rebuilt
                    // from the current state.
                    if (elm.Element("presets") != null)
                    {
                        elm.Element("presets").Remove();
                    }
                    if (elm.Element("event") != null)
                    {
                        elm.Element("event").Remove();
                    }
                    //animated titles when rendered need to generate an event so that we can deterimine when a title
                    //has completed the animation and display a indicator in preview
                    if (_fbDataItem.IsAnimated && _fbDataItem.IsTitle)
                    {
                        elm.Add(new XElement("event", new XAttribute("name", string.Format("buffer{0}rendered", BufferNumber))));
                    }
                    
                    if (_fbDataItem.LayerStates.Count > 0)
                    {
                        // Unlike the session copy, groups here carry their position as an "index"
                        // attribute, and selected_index points at the live state.
                        XElement presetElm = new XElement("presets", new XAttribute("selected_index", _fbDataItem.LayerStates.Count() - 1));
                        foreach (CgState presetValues in _fbDataItem.LayerStates)
                        {
                            XElement valuesElm = new XElement("preset", new XAttribute("name", presetValues.Alias), new XAttribute("has_clear", presetValues.HasClear));

                            int grpCnt = 0;
                            foreach (CgLayer layer in presetValues.Layers)
                            {
                                XElement groupElm = new XElement("group", new XAttribute("name", layer.Name ?? ""), new XAttribute("visible", layer.IsVisible), new XAttribute("index", grpCnt));
                                ++grpCnt;
                                valuesElm.Add(groupElm);
                            }
                            presetElm.Add(valuesElm);
                        }
                        elm.Add(presetElm);
                    }

                    // Data presets are always rebuilt, so a cleared preset is written with empty
                    // name and no entries rather than left out.
                    if (elm.Element("data_presets") != null)
                    {
                        elm.Element("data_presets").Remove();
                    }
                    if (_fbDataItem.DataPresets.Count > 0)
                    {
                        XElement dataPresetsElm = new XElement("data_presets");
                        foreach (CgData presetValues in _fbDataItem.DataPresets)
                        {
                            XElement presetLine = new XElement("data_preset", new XAttribute("name", (presetValues.Name ?? "")), new XAttribute("is_user_given_name", presetValues.IsUserGivenName));

                            foreach (string s in presetValues.TextData)
                            {
                                XElement textLines = new XElement("text", new XAttribute("text", s ?? ""));
                                presetLine.Add(textLines);
                            }
                            foreach (string s in presetValues.ImageData)
                            {
                                XElement imageLines = new XElement("image", new XAttribute("filename", s ?? ""));
                                presetLine.Add(imageLines);
                            }

                            dataPresetsElm.Add(presetLine);
                        }
                        elm.Add(dataPresetsElm);
                    }

                    topElm.Add(elm);
                }
            }

            // HTML items record the scale and add width, height and portrait only when both sizes
            // exceed 99. Portrait is written as 1 or 0, not as true or false.
            if (_fbDataItem.IsHtml)
            {
                XElement htmlElm = new XElement("html_extra", new XAttribute("scale", _fbDataItem.HtmlScale));
                if (_fbDataItem.HtmlWidth > 99 && _fbDataItem.HtmlHeight > 99)
                {
                    htmlElm.Add(new XAttribute("width", _fbDataItem.HtmlWidth));
                    htmlElm.Add(new XAttribute("height", _fbDataItem.HtmlHeight));
                    htmlElm.Add(new XAttribute("portrait", _fbDataItem.HtmlPortrait ? 1 : 0));
                }
                htmlElm.Add(new XAttribute("product", WebBrowser.Utilities.GetProductAndVersion()));
                topElm.Add(htmlElm);
            }

                // write to tempfile then overwrite _lnkXmlPath
                var tmpFile = Path.GetTempFileName();
                // The XML is saved to a temporary file and then copied over the target, with up to
                // three attempts and a 10 ms pause after each failure. The refresh below is sent
                // whether or not a copy succeeded.
                for (int i = 0; i < 3; ++i)
                {
                    try
                    {
                        topElm.Save(tmpFile);
                        File.Copy(tmpFile, _lnkXmlPath, true);
                        File.Delete(tmpFile);
                        break;
                    }
                    catch { Thread.Sleep(10); }
                }

                // need force a buffer refresh AFTER the file has been properly saved
                SendXML(new XElement("refresh",new XAttribute("input", (BufferNumber-1))).ToString(), "filewatcher:command");
            }
        }

        /// <summary>
        /// Empty messages are dropped. Otherwise the message is wrapped in an Xml object, sent to
        /// the named destination and disposed.
        /// </summary>
        private static void SendXML(string message, string dest)
        {
            if (string.IsNullOrEmpty(message)) return;
            using (var c = new Xml(message))
            {
                c.Send(dest);
            }
        }

        /// <summary>
        /// The XElement copy constructor makes a deep copy, so the rename and the added attributes
        /// do not reach the session element. The copy is named after ShortcutsPrefix and carries
        /// playback speed and state.
        /// </summary>
        private void UpdateWebServer(XElement elm)
        {
            if (elm == null)
            {
                return;
            }

            XElement elmWithSpeed = new XElement(elm);
            elmWithSpeed.Name = ShortcutsPrefix;
            // Speed is published as the reciprocal of UISpeed, so UISpeed 2 gives 0.5. A UISpeed
            // of 0 or less gives 0.
            elmWithSpeed.Add(new XAttribute("speed", PhysicalInput.UISpeed > 0 ? 1.0 / PhysicalInput.UISpeed : 0));
            elmWithSpeed.Add(new XAttribute("is_playing", PhysicalInput.IsPlaying));

            if (LnkXmlUpdated != null)
            {
                LnkXmlUpdated(this, new UpdateBufferXmlEventArgs { LnkXml = elmWithSpeed });
            }
        }

        private void OnRenameInputClicked(object sender, RoutedEventArgs e)
        {
            if (FBColumn != null)
            {
                Switcher.RequestInputConfig(FBColumn.ColumnIndex.ToString(), this, true);
            }
        }

        /// <summary>
        /// The update-icon entry appears only for HTML items, and unload is enabled only when the
        /// item has content.
        /// </summary>
        private void FB_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            UpdateIconMenuItem.Visibility = (FbDataItem.IsHtml) ? Visibility.Visible : Visibility.Collapsed;
            UnloadMenuItem.IsEnabled = FbDataItem.HasClear;
        }

        private void OnInputConfigureClicked(object sender, RoutedEventArgs e)
        {
            if (FBColumn != null && RequestBufferConfig != null)
            {
                RequestBufferConfig(this, new RequestConfigArgs() { Column = FBColumn });
            }
        }

        private void OnUpdateIconClicked(object sender, RoutedEventArgs e)
        {
            WebBrowser.Utilities.RequestUpdatedIcon(BufferNumber - 1);
        }

        /// <summary>
        /// Clears through the shared shortcut so that macros and other listeners see it, then
        /// resets an existing speed combo to the medium rate.
        /// </summary>
        private void OnClearClicked(object sender, RoutedEventArgs e)
        {
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.SetValue("index", BufferNumber);
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_clear", args);
            
            if (_SpeedCombo != null)
            {
                _SpeedCombo.SetRate("medium");
            }
        }

        /// <summary>
        /// Clears the same way as OnClearClicked but keeps the speed rate and marks the event
        /// handled.
        /// </summary>
        private void RemoveFileClicked(object sender, RoutedEventArgs e)
        {
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.SetValue("index", BufferNumber);
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_clear", args);

            e.Handled = true;
        }

        private void OnBufferGearClicked(object sender, RoutedEventArgs e)
        {
            if (FBColumn != null && RequestBufferConfig != null)
            {
                RequestBufferConfig(this, new RequestConfigArgs() { Column = FBColumn });
            }
        }

        /// <summary>
        /// Opens the editor here and then only reports the action to macros.
        /// </summary>
        private void OnTitleEditClicked(object sender, RoutedEventArgs e)
        {
            OpenBigTitleEditor();
            ShortcutEventArgs args = new ShortcutEventArgs();
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_open_title_editor", args);
        }

        private void OnOpenPresetsTitleEditor(object Sender, EventArgs e)
        {
            PresetsPopup.IsOpen = false;
            OpenBigTitleEditor();
        }

        /// <summary>
        /// Has no effect for non-title items. It closes the presets popup and hands a
        /// FrameBufferTitle linking this item and host to the TitleEditOpen command, with the main
        /// window as target.
        /// </summary>
        public void OpenBigTitleEditor()
        {
            if (_fbDataItem != null && _fbDataItem.IsTitle)
            {
                PresetsPopup.IsOpen = false;
                FrameBufferTitle t = new FrameBufferTitle();
                t.BinItem = _fbDataItem;
                t.Host = this;
                Components.UI.CG.Commands.TitleEditOpen.Execute(t, Application.Current.MainWindow);
            }
        }

        private void WebBrowserToggleButton_Clicked(object sender, RoutedEventArgs e)
        {
            OpenWebBrowser();
            ShortcutEventArgs args = new ShortcutEventArgs();
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_open_web_browser", args);
        }

        /// <summary>
        /// Opens the browser for the 0-based buffer index with the item's URL and stored size. It
        /// has no effect for non-HTML items.
        /// </summary>
        public void OpenWebBrowser()
        {
            if (_fbDataItem != null && _fbDataItem.IsHtml)
            {
                WebBrowser.Controller.OpenWebBrowser(Application.Current.MainWindow, BufferNumber - 1, _fbDataItem.Filename, _fbDataItem.HtmlWidth, _fbDataItem.HtmlHeight, _fbDataItem.HtmlPortrait, false);
            }
        }

        /// <summary>
        /// Replaces a .url shortcut path with the URL it points to, read through the Windows shell.
        /// The path stays unchanged for other extensions, read-only files, unparsable items, link
        /// errors and URLs that IsValidUrl rejects.
        /// </summary>
        private void ExtractUrl(ref string filename)
        {
            if (!filename.EndsWith(".url", StringComparison.OrdinalIgnoreCase)) return;
            string dir = Path.GetDirectoryName(filename);
            string f = Path.GetFileName(filename);
            Shell32.IShellDispatch6 shell = new Shell32.ShellClass();
            Folder folder = shell.NameSpace((object)dir);
            FolderItem fi = folder.ParseName(f);
            FileInfo fileInfo = new FileInfo(filename);
            if (fi != null && !fileInfo.IsReadOnly)
            {
                try
                {
                    var lnk = (Shell32.ShellLinkObject)fi.GetLink;
                    if (WebBrowser.Utilities.IsValidUrl(lnk.Path))
                    {
                        filename = lnk.Path;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Marks the start of a load under the serialization lock. Resetting HasRendered and
        /// setting IsLoading each trigger Serialize(false) when the value changes. A non-lnkxml
        /// file is assigned to slot 1.
        /// </summary>
        public void FileLoading(string filename)
        {
            lock (_serializationLock)
            {
            HasRendered = false;
            IsLoading = true;
            string ext = Path.GetExtension(filename);
            // An empty filename matches neither branch and leaves IsLoading true until FileLoaded
            // clears it. The lnkxml test here is case-sensitive.
            if (!string.IsNullOrEmpty(filename) && !ext.Contains("lnkxml"))
            {
                    PresetAssign(1, filename, true);
            }
            else if (!string.IsNullOrEmpty(filename) && ext.Contains("lnkxml"))
            {
                // A lnkxml load with no current file behind it empties the folder and ends the
                // loading state.
                if (_fbDataItem == null || string.IsNullOrEmpty(_fbDataItem.Filename))
                {
                    CleanFolder();
                    IsLoading = false;
                }
            }
            
            if (_fbDataItem == null)
            {
                IsLoading = false;
            }
        }
        }

        /// <summary>
        /// Animated items get a rate control: a percentage combo for titles and a seconds-based
        /// speed combo for other animations. The switcher column speed is sent as 0,0. Visibility
        /// flags on PhysicalInput choose which combo shows, and non-animated items hide both.
        /// </summary>
        private void SetOptionCombos()
        {
            if (_fbDataItem.IsAnimated)
            {
                SwitcherOutXmlMsg.Instance.SetFrameBufferColumnSpeed(FBColumn.ColumnIndex, 0, 0);

                if (_fbDataItem.IsTitle)
                {
                    if (!_percentCreated)
                    {
                        _percentCreated = true;
                        // The combo is created later through the dispatcher, after the visibility
                        // flags below are already set. Its bindings have no Source, so they
                        // resolve through the DataContext.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                _PercentageCombo = new PercentageComboControl();
                                _PercentageCombo.ContentAlignment = HorizontalAlignment.Left;
                                _PercentageCombo.Background = null;
                                _PercentageCombo.Transparent = true;
                                _PercentageCombo.SlowSpeed = 50;
                                _PercentageCombo.MediumSpeed = 100;
                                _PercentageCombo.FastSpeed = 200;
                                _PercentageCombo.Maximum = 800;
                                _PercentageCombo.Minimum = 1;
                                _PercentageCombo.MinWidth = 90;

                                // The percentage combo edits UISpeed two-way within 1..800
                                // percent, with presets 50, 100 and 200.
                                Binding b1 = new Binding("UISpeed");
                                b1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                                b1.Mode = BindingMode.TwoWay;
                                _PercentageCombo.SetBinding(PercentageComboControl.DurationProperty, b1);
                                b1 = new Binding("PercentVisibility");
                                _PercentageCombo.SetBinding(VisibilityProperty, b1);
                                ComboContainer.Children.Add(_PercentageCombo);
                            }));
        }
                    PhysicalInput.PercentVisibility = Visibility.Visible;
                    PhysicalInput.SpeedVisibility = Visibility.Collapsed;
                }
                else
                {
                    if (!_speedCreated)
                    {
                        _speedCreated = true;
                        // The speed combo starts collapsed and its visibility comes from the
                        // SpeedVisibility binding. It edits UISpeed in seconds up to 59 and also
                        // reads OutPoint and FrameRate.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                            delegate ()
                            {
                                _SpeedCombo = new SpeedComboControl();
                                _SpeedCombo.Visibility = Visibility.Collapsed;
                                _SpeedCombo.Transparent = true;
                                _SpeedCombo.Maximum = 59;
                                _SpeedCombo.MinWidth = 90;

                                Binding b1 = new Binding("UISpeed");
                                b1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                                b1.Mode = BindingMode.TwoWay;
                                _SpeedCombo.SetBinding(SpeedComboControl.SecondsProperty, b1);
                                b1 = new Binding("OutPoint");
                                _SpeedCombo.SetBinding(SpeedComboControl.DisplayMultiplierProperty, b1);
                                b1 = new Binding("FrameRate");
                                _SpeedCombo.SetBinding(SpeedComboControl.FrameRateProperty, b1);
                                b1 = new Binding("SpeedVisibility");
                                _SpeedCombo.SetBinding(VisibilityProperty, b1);
                                ComboContainer.Children.Add(_SpeedCombo);
                            }));
        }
                    PhysicalInput.SpeedVisibility = Visibility.Visible;
                    PhysicalInput.PercentVisibility = Visibility.Collapsed;
                }

                // Adds the handler on every call that takes the animated branch.
                PhysicalInput.PropertyChanged += OnPhysicalInputPropertyChanged;
            }
            else
            {
                PhysicalInput.SpeedVisibility = Visibility.Collapsed;
                PhysicalInput.PercentVisibility = Visibility.Collapsed;
            }

            ThumbnailGenerator.Add(_fbDataItem);
        }

        /// <summary>
        /// Speed and play-state changes republish the XML through Serialize(false) so LnkXmlUpdated
        /// listeners see the new values; the session is not rewritten.
        /// </summary>
        private void OnPhysicalInputPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UISpeed" || e.PropertyName == "IsPlaying")
            {
                Serialize(false);
            }
        }

        /// <summary>
        /// Ends the loading state and sets up the combos. Animated titles take UISpeed as their
        /// speed directly. Other items that are not single-play get the reciprocal and start
        /// playing. Single-play items start only when they go on program, through OnProgramChanged.
        /// </summary>
        public void FileLoaded(string filename)
        {
            IsLoading = false;

            if (_fbDataItem == null) return;

            IsLoading = false;
            SetOptionCombos();

            // Set the speed
            if (_fbDataItem.IsTitle && _fbDataItem.IsAnimated)
            {
                PhysicalInput.Speed = PhysicalInput.UISpeed;
            }
            else
            {
                if (!_fbDataItem.IsSinglePlay)
                {
                    // The 0.01 floor keeps the division finite: UISpeed 0 gives a speed of 100 and
                    // UISpeed 2 gives 0.5.
                    float speed = Math.Max(0.01f, PhysicalInput.UISpeed);
                    PhysicalInput.Speed = 1 / speed;
                this.StartPlay();
            }
        }
        }

        /// <summary>
        /// Builds the session element for this buffer under the serialization lock and always
        /// publishes it through UpdateWebServer. Only writeToSession true stores it with
        /// SessionHandler. FBColumn must be set because its Id forms the element name.
        /// </summary>
        public void Serialize(bool writeToSession = true)
        {
            if (_fbDataItem == null) return;

            lock (_serializationLock)
            {
                XElement topElm = new XElement(string.Format("framebuffer_{0}_preset_{1}", FBColumn.Id.Replace(" ", "_"), _fbDataItem.Index),
                                            new XAttribute("version", XMLVER),
                                            new XAttribute("filename", _fbDataItem.Filename ?? ""),
                                            new XAttribute("tooltip_text", _fbDataItem.ToolTipText ?? ""),
                                            new XAttribute("is_title", _fbDataItem.IsTitle),
                                            new XAttribute("is_animated", _fbDataItem.IsAnimated),
                                            new XAttribute("is_single_play", _fbDataItem.IsSinglePlay),
                                            new XAttribute("tag", _fbDataItem.Tag ?? ""),
                                            new XAttribute("is_loading", IsLoading ? "true" : "false"),
                                            new XAttribute("has_rendered", HasRendered ? "true" : "false"));

                // HTML attributes depend on the SupportsHtml property of this control, not on the
                // html_in_buffers feature flag.
                if (_supportsHtml)
                {
                    topElm.Add(new XAttribute("is_html", _fbDataItem.IsHtml));
                    if (_fbDataItem.IsHtml)
                    {
                        topElm.Add(new XAttribute("html_scale", _fbDataItem.HtmlScale));
                        if (_fbDataItem.HtmlWidth > 99 && _fbDataItem.HtmlHeight > 99)
                        {
                            topElm.Add(new XAttribute("html_width", _fbDataItem.HtmlWidth));
                            topElm.Add(new XAttribute("html_height", _fbDataItem.HtmlHeight));
                            topElm.Add(new XAttribute("html_portrait", _fbDataItem.HtmlPortrait));
                        }
                        topElm.Add(new XAttribute("product", WebBrowser.Utilities.GetProductAndVersion()));
                    }
                }

                if (_fbDataItem.IsTitle && _fbDataItem.ExtraData != null)
                {
                    XElement elm = _fbDataItem.ExtraData;
                    if (elm != null)
                    {
                        // The live ExtraData is edited in place: old group, presets and
                        // data_presets children are removed and then rebuilt from LayerStates and
                        // DataPresets.
                        elm.Elements("group").Remove();
                        elm.Elements("presets").Remove();
                        elm.Elements("data_presets").Remove();

                        if (_fbDataItem.LayerStates != null && _fbDataItem.LayerStates.Count > 0)
                        {
                            XElement layersElm = new XElement("presets", new XAttribute("selected_index", _fbDataItem.LayerStates.Count() - 1));
                            foreach (CgState layerPreset in _fbDataItem.LayerStates)
                            {
                                XElement presetElm = new XElement("preset", new XAttribute("name", (layerPreset.Alias ?? "")), new XAttribute("has_clear", layerPreset.HasClear));

                                foreach (CgLayer layer in layerPreset.Layers)
                                {
                                    XElement namedGroupElm = new XElement("group", new XAttribute("name", (layer.Name ?? "")), new XAttribute("visible", layer.IsVisible));
                                    presetElm.Add(namedGroupElm);
                                }
                                layersElm.Add(presetElm);
                            }
                            elm.Add(layersElm);
                        }

                        if (_fbDataItem.DataPresets != null && _fbDataItem.DataPresets.Count > 0)
                        {
                            XElement dataElm = new XElement("data_presets");
                            foreach (CgData dataPreset in _fbDataItem.DataPresets)
                            {
                                XElement presetElm = new XElement("data_preset");
                                // Empty names are left out, which LoadPresetData reads back as no
                                // name.
                                if (!string.IsNullOrEmpty(dataPreset.Name))
                                {
                                    presetElm.SetAttributeValue("name", dataPreset.Name);
                                }
                                presetElm.SetAttributeValue("is_user_given_name", dataPreset.IsUserGivenName);

                                foreach (string textValue in dataPreset.TextData)
                                {
                                    XElement textElm = new XElement("text", new XAttribute("text", textValue ?? ""));
                                    presetElm.Add(textElm);
                                }
                                foreach (string imageValue in dataPreset.ImageData)
                                {
                                    XElement imageElm = new XElement("image", new XAttribute("filename", imageValue ?? ""));
                                    presetElm.Add(imageElm);
                                }

                                dataElm.Add(presetElm);
                            }
                            elm.Add(dataElm);
                        }
                    }

                    // When ExtraData has no parent it is attached to this element itself, and when
                    // it already has a parent XElement.Add adds a copy.
                    topElm.Add(_fbDataItem.ExtraData);
                }

                if (writeToSession)
                {
                    SessionHandler.GetSessionHandler().SetXmlElement(topElm, true);
                }
                UpdateWebServer(topElm);
            }
        }

        /// <summary>
        /// Shared by both constructors. InitializeComponent must run before anything touches named
        /// elements such as title. The item created here has Index 0 and HasAdd set.
        /// </summary>
        private void SharedCtor()
        {
            SupportsAnimation = false;
           
            InitializeComponent();

            FbDataItem = new FBBinDataItem()
            {
                Index = 0,
                HasAdd = true
            };
        }

        private bool shortcutsAttached = false;

        /// <summary>
        /// Handles a file browser result. An error is only reported, and the result is used only
        /// when exactly one asset was chosen. For HTML-capable buffers a .url file is resolved to
        /// its URL, and a valid URL takes over the stand-alone browser's title, size, host and
        /// scale for this buffer.
        /// </summary>
        private void OnBrowseFilters(object s, Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController.FileBrowserChangedEventArgs ee)
        {
            if (!String.IsNullOrEmpty(ee.Error))
            {
                NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error, PriorityLevel.Medium, false, false);
            }

            // Identify valid media files
            if (ee.ListOfAssets.Count() == 1)
            {
                string filename = ee.ListOfAssets.FirstOrDefault().Filename;
                if (_supportsHtml)
                {
                    ExtractUrl(ref filename);
                    if (_SpeedCombo != null)
                    {
                        _SpeedCombo.SetRate("medium");
                    }
                    if (WebBrowser.Utilities.IsValidUrl(filename))
                    {
                        WebBrowser.Controller.TransferStandAloneTitle(BufferNumber - 1);
                        WebBrowser.Controller.TransferStandAloneDimensions(BufferNumber - 1);
                        WebBrowser.Utilities.ReassignStandAloneHost(BufferNumber - 1);
                        _fbDataItem.HtmlScale = WebBrowser.Controller.StandAloneScale;
                    }
                }

                // Assigns with preset_index 0 and select true, where drops use preset_index -2.
                var args = new ShortcutEventArgs();
                args.SetValue("index", BufferNumber);
                args.SetValue("preset_index", 0);
                args.SetValue("filename", filename);
                args.SetValue("select", true);
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_preset_assign", args);
            }
        }

        /// <summary>
        /// Kills a compile that is still running and posts a cancel notice. The process field and
        /// clip name are reset in every case.
        /// </summary>
        private void AbortCompile()
        {
            if (_compilerProcess != null && !_compilerProcess.HasExited)
            {
                string message = string.Format("Effect import canceled for {0}", _compilingClip);
                NotificationSystem.Instance.AddMessage(message, PriorityLevel.Medium, false, false);
                _compilerProcess.Kill();
            }
            _compilerProcess = null;
            _compilingClip = string.Empty;
        }

        /// <summary>
        /// While the popup is closed, an empty buffer opens the file browser instead and a
        /// non-title does nothing. Otherwise the popup opens. Removing the Closed handler before
        /// adding it keeps exactly one subscription across repeated clicks.
        /// </summary>
        private void OnClickPresetsPopupButton(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (_fbDataItem == null) return;

            if (!PresetsPopup.IsOpen)
            {
                if (!_fbDataItem.HasClear)
                {
                    OnBrowseClicked(sender, e);
                    return;
                }
                if (!_fbDataItem.IsTitle) return;
            }
            PresetsPopup.IsOpen = true;
            PresetsPopup.Closed -= OnPresetsPopupClosed;
            PresetsPopup.Closed += OnPresetsPopupClosed;
        }

        /// <summary>
        /// Gives focus back to the main window and this control once the popup closes.
        /// </summary>
        private void OnPresetsPopupClosed(object sender, EventArgs e)
        {
            Application.Current.MainWindow.Activate();
            this.Focus();
        }

        private void OnRehearseClick(object sender, RoutedEventArgs e)
        {
            this.RehearsePlay();
        }

        /// <summary>
        /// Converts the source clip into an .animbuf effect with an external compiler on a
        /// background task, then assigns the result. It runs only when the feature flag is on and
        /// the item needs transcoding and is not already transcoding.
        /// </summary>
        private void CompileEffect()
        {
            if (!_clips_as_effects) return;
            if (_fbDataItem == null || !_fbDataItem.NeedsTranscode || _fbDataItem.IsTranscoding) return;

            _fbDataItem.IsTranscoding = false;

            string srcfile = this._fbDataItem.Filename;
            if (string.IsNullOrEmpty(srcfile)) return;

            bool isGif = false;
            string ffmpegExe = string.Empty;
            string srcExt = Path.GetExtension(srcfile);
            // GIF sources are first converted by a helper executable located by FindEXE.
            if (!string.IsNullOrEmpty(srcExt) && srcExt.ToLower().Contains("gif"))
            {
                isGif = true;
                ffmpegExe = FindEXE("ffmpeg.exe");
            }

            var exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string executable = Path.Combine(exeDir, "Application.AnimationStore.Compiler.x64.exe");
            // Writes to "<source>.animbuf\<name>.animbuf", the same location AddFile looks for.
            // D:\clips\intro.gif gives D:\clips\intro.gif.animbuf\intro.animbuf.
            string destDir = srcfile + ".animbuf\\";
            string destFile = Path.Combine(destDir, Path.ChangeExtension(Path.GetFileName(srcfile), ".animbuf"));
            
            if (!Directory.Exists(destDir))
            {
                try
                {
                    Directory.CreateDirectory(destDir);
                }
                catch
                {
                    {
                        string message = string.Format("{0}: Failed to import as an effect. Can't create directory.", Path.GetFileName(srcfile));
                        NotificationSystem.Instance.AddMessage(message, PriorityLevel.High, false, false);
                        return;
                    }
                }
            }

            // Built before the task starts. The GIF path replaces it with one that reads the
            // converted file and adds /loop.
            string fullargs = string.Format(" /vid_buffer \"{0}\" \"{1}\"", srcfile, destFile);
            // IsTranscoding and _compilingClip are set on the worker, not before the task is
            // queued.
            Task.Run(() =>
            {
                _fbDataItem.IsTranscoding = true;

                _compilingClip = srcfile;

                string message = string.Format("Importing {0} as an effect.", Path.GetFileName(srcfile));
                NotificationSystem.Instance.AddMessage(message, PriorityLevel.Low, false, false);

                string tmpPng = Path.ChangeExtension(destFile, ".mov");
                // The GIF is converted to a PNG-coded .mov next to the destination. If FindEXE
                // found nothing, Start throws, the error is logged and the compile still runs on
                // the original GIF arguments.
                if (isGif)
                {
                    string convertPngArgs = String.Format(" -y -i \"{0}\" -vcodec png \"{1}\"", srcfile, tmpPng);
                    try
                    {
                        _compilerProcess = new Process();
                        _compilerProcess.StartInfo.Arguments = convertPngArgs;
                        _compilerProcess.StartInfo.FileName = ffmpegExe;
                        _compilerProcess.StartInfo.UseShellExecute = false;
                        _compilerProcess.StartInfo.CreateNoWindow = true;
                        _compilerProcess.EnableRaisingEvents = false;
                        _compilerProcess.Start();
                        _compilerProcess.WaitForExit();

                        fullargs = string.Format(" /vid_buffer \"{0}\" \"{1}\" /loop", tmpPng, destFile);
                    }
                    catch (Exception ex)
                    {
                        ExceptionLogger.LogException(ex);
                    }
                }

                // A launch failure clears the field and the destination, which skips the result
                // step below.
                _compilerProcess = null;
                try
                {

                    _compilerProcess = new Process();
                    _compilerProcess.StartInfo.Arguments = fullargs;
                    _compilerProcess.StartInfo.FileName = executable;
                    _compilerProcess.StartInfo.UseShellExecute = false;
                    _compilerProcess.StartInfo.CreateNoWindow = true;
                    _compilerProcess.EnableRaisingEvents = false;
                    _compilerProcess.Start();
                    _compilerProcess.WaitForExit();
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
                    string msg = string.Format("{0}: Failed to import as an effect.", Path.GetFileName(srcfile));
                    NotificationSystem.Instance.AddMessage(msg, PriorityLevel.High);
                    destFile = string.Empty;
                    _compilerProcess = null;
                }

                if (isGif)
                {
                    try
                    {
                        System.IO.File.Delete(tmpPng);
                    }
                    catch { }
                }

                _compilingClip = string.Empty;

                _fbDataItem.IsTranscoding = false;

                // The result step is skipped when the field is null, either after a launch failure
                // or after AbortCompile reset it.
                if (_compilerProcess != null)
                {
                    if (_compilerProcess.ExitCode == 0)
                    {
                        string msg = string.Format("{0} import as effect complete.", Path.GetFileName(srcfile));
                        NotificationSystem.Instance.AddMessage(msg, destFile, new Thumbnail(destFile, true), false, false);
                        PresetAssign(0, destFile, true);
                    }
                    else
                    {
                        // A -1000 exit code gets its own message; other non-zero codes get the
                        // generic one. Both paths empty the buffer folder.
                        if (_compilerProcess.ExitCode == -1000)
                        {
                            string msg = string.Format("{0}: Effects must be no more than 1000 frames long.", Path.GetFileName(srcfile));
                            NotificationSystem.Instance.AddMessage(msg, PriorityLevel.High);
                        }
                        else
                        {
                            string msg = string.Format("{0}: Failed to import as an effect.", Path.GetFileName(srcfile));
                            NotificationSystem.Instance.AddMessage(msg, PriorityLevel.High);
                        }
                        CleanFolder();

                    }
                }

                _compilerProcess = null;
            });
        }

        /// <summary>
        /// Returns the first existing path found by probing the listed folders relative to the
        /// application base directory in order, or an empty string when none holds the file.
        /// </summary>
        private string FindEXE(string exename)
        {
            string ffmpeg = string.Empty;
            string match = @"C:\";
            DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (d != null)
            {
                match = d.FullName + @"\";
            }
            string[] paths = new string[] { @"..\Bin64\", @"..\Bin32\", @"..\..\Bin\Release\", @"..\Cmd\", @"Cmd\", @"..\Utilities\", @"Utilities\", @"..\..\Common\Bin\Debug\Utilities\", @"..\Common\Bin\Debug\Utilities\", @"Common\Bin\Debug\Utilities\" };
            foreach (string path in paths)
            {
                string test = Path.Combine(match, path, exename);
                if (File.Exists(test))
                {
                    ffmpeg = test;
                    break;
                }
            }

            return ffmpeg;
        }
        
        /// <summary>
        /// Aborts a running compile first, outside the lock, then deletes every file directly in
        /// WatchFolder\BUFFER n. Subfolders are left alone.
        /// </summary>
        public void CleanFolder()
        {
            AbortCompile();

            lock (_serializationLock)
            {
            try
            {
                string fbdir = Path.Combine(WatchFolder, "BUFFER " + BufferNumber.ToString());
                DirectoryInfo d = new DirectoryInfo(fbdir);
                if (d.Exists)
                {
                    // Each delete is tried three times with a 10 ms pause. All errors are
                    // swallowed, including a null WatchFolder.
                    foreach (FileInfo fi in d.GetFiles())
                    {
                        string delFile = Path.Combine(fbdir, fi.Name);
                        for (int i = 0; i < 3; ++i)
                        {
                            try
                            {
                                File.Delete(delFile);
                                break;
                            }
                            catch { Thread.Sleep(10); }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        }

        /// <summary>
        /// Follows a chain of lnkxml files to the file the last one points to. It returns empty for
        /// a missing file, a file pointing at itself, or XML that fails to load three times with 10
        /// ms pauses.
        /// </summary>
        public string GetLnkXmlTargetFile(string lnkxml, bool showCgFiles)
        {
            if (string.IsNullOrEmpty(lnkxml) || !File.Exists(lnkxml)) return string.Empty;

            var maxAttempts = 3;
            string retVal = string.Empty;
            lock (_serializationLock)
            {
                while (maxAttempts-- > 0)
                {
                    try
                    {
                        XElement lnkxmlElm = XElement.Load(lnkxml);
                        if (lnkxmlElm.Attribute("filename") != null)
                        {
                            retVal = lnkxmlElm.Attribute("filename").Value;
                            if (!String.IsNullOrEmpty(retVal))
                            {
                                // The self-reference test ignores case, so a file whose filename
                                // attribute names itself returns empty.
                                if (retVal.ToLower() == lnkxml.ToLower()) return string.Empty;
                        
                                //  If this is a lnkxml then recursively call this function
                                //  Otherwise, just return the return value
                                string ext = Path.GetExtension(retVal);
                                // A nested lnkxml is resolved recursively, and the lock is
                                // reentrant. A.lnkxml pointing to B.lnkxml pointing to clip.mov
                                // returns clip.mov.
                                if (ext.ToLower().Contains("lnkxml"))
                                {
                                    retVal = GetLnkXmlTargetFile(retVal, showCgFiles);
                                }
                                else if (ext.ToLower().Contains("cgxml") && !showCgFiles)
                                {
                                    retVal = lnkxml;
                                }
                                else if (_supportsAnimatedTitles && ext.ToLower().Contains("livegfx") && !showCgFiles)
                                {
                                    retVal = lnkxml;
                                }
                            }
                        }
                        break;
                }
                    catch { Thread.Sleep(10); }
            }
            }

            return retVal;
        }
        
        private void OnTranscodeButtonClick(object sender, RoutedEventArgs e)
        {
            CompileEffect();
        }

        /// <summary>
        /// Reports whether a .lnkxml chain ends in a title file. The input must have an lnkxml
        /// extension, and loading is retried three times with 10 ms pauses.
        /// </summary>
        public bool IsLnkXmlTitle(string lnkxml)
        {
            if (string.IsNullOrWhiteSpace(lnkxml) || !File.Exists(lnkxml)) return false;

            string ext = Path.GetExtension(lnkxml);
            if (string.IsNullOrEmpty(ext) || !ext.ToLower().Contains("lnkxml")) return false;

            var maxAttempts = 3;
            var retVal = false;
            lock (_serializationLock)
            {
                while (maxAttempts-- > 0)
                {
                    try
                    {
                        XElement lnkxmlElm = XElement.Load(lnkxml);
                        if (lnkxmlElm.Attribute("filename") != null)
                        {
                            string filename = lnkxmlElm.Attribute("filename").Value;
                            if (!string.IsNullOrEmpty(filename))
                            {
                                if (filename.ToLower() == lnkxml.ToLower()) return false;

                                //  If this is a lnkxml then recursively call this function
                                //  Otherwise, just return the return value
                                string fileExt = Path.GetExtension(filename);
                                if (fileExt.ToLower().Contains("lnkxml"))
                                {
                                    retVal = IsLnkXmlTitle(filename);
                                }
                                else if (fileExt.ToLower().Contains("cgxml") || fileExt.ToLower().Contains("livegfx"))
                                {
                                    retVal = true;
                                }
                                else if (_supportsAnimatedTitles && fileExt.ToLower().Contains("livegfx"))
                                {
                                    retVal = true;
                                }
                            }
                        }
                        break;
                    }
                    catch { Thread.Sleep(10); }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reports whether a file, or the target of an lnkxml or cgxml2 file, is an effect. A
        /// livegfx target counts only when animated titles are enabled and its Animation.effect
        /// file exists, while animbuf and shader targets always count.
        /// </summary>
        public bool IsTargetAnimated(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return false;

            string target = filename;
            string ext = Path.GetExtension(target.ToLower());
            // Title files are resolved with showCgFiles true so that the real target's extension
            // is tested.
            if (ext.Contains("lnkxml") || ext.Contains("cgxml2"))
            {
                target = GetLnkXmlTargetFile(filename, true);
                if (string.IsNullOrEmpty(target)) return false;
                ext = Path.GetExtension(target.ToLower());
            }

            if (string.IsNullOrEmpty(ext)) return false;

            if (_supportsAnimatedTitles && ext.Contains("livegfx"))
            {
                string effect = Path.ChangeExtension(target, @"\Animation\Animation.effect");
                if (!string.IsNullOrEmpty(effect) && File.Exists(effect))
                {
                    return true;
                }
            }
            else if (ext.Contains("animbuf") || ext.Contains("shader"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only single-play items react: going on program starts playback and leaving it stops
        /// playback. The change runs under the serialization lock.
        /// </summary>
        private void OnProgramChanged(bool onProgram)
        {
            if (_fbDataItem == null) return;

            lock (_serializationLock)
            {
                if (_fbDataItem.IsSinglePlay)
            {
                if (onProgram)
                {
                    this.StartPlay();
                }
                else
                {
                    this.StopPlay();
                }
            }
        }
        }
    }
}
