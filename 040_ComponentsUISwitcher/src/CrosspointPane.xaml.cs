/*
 * Hosts four video previews, four crosspoint row controls and a memory preset dock for one
 * crosspoint group. The Crosspoints collection drives both the previews, whose Input follows each
 * row's Index, and preset saving, which writes each row's Selection as an attribute named by that
 * Index. Loading creates the preset dock once and attaches the previews to the live video service,
 * and unloading detaches them. Clicking a preview's camera triggers a still grab of that row's
 * source, and the bank buttons set CpCurrentBank.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.Serialization;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using System.Drawing;
using Brush = System.Windows.Media.Brush;
using FontFamily = System.Drawing.FontFamily;

namespace Components.UI.Switcher
{
    public partial class CrosspointPane : UserControl
    {
        private CrosspointModel _CrosspointParent = null;
        private MemPresetDockModel _MemPresetDockModel = null;
        private bool _Loaded = false;
        private bool _Initialized = false;
        private bool _HasSentRenameNotification = false;
        public static readonly DependencyProperty CpPaneColorProperty = DependencyProperty.Register
            ("CpPaneColor", typeof(Brush), typeof(CrosspointPane), new PropertyMetadata(System.Windows.Media.Brushes.Red));
        /// <summary>
        /// Starts with four null slots to match the four previews; replacing an entry raises
        /// CollectionChanged, which copies each non-null row's Index into the preview at the same
        /// position.
        /// </summary>
        private ObservableCollection<CrosspointRowModel> _Crosspoints = new ObservableCollection<CrosspointRowModel>() { null, null, null, null };
        private List<string> cpList = new List<string>();
        private List<string> cpRows = new List<string>();

        /// <summary>
        /// Holds null placeholders until the constructor replaces the list with the four named
        /// preview controls, so members that loop over it expect construction to have finished.
        /// </summary>
        private List<OpenGLPreview> _Previews = new List<OpenGLPreview>() { null, null, null, null };

        public Brush CpPaneColor
        {
            get { return (Brush) GetValue(CpPaneColorProperty); }
            set { SetValue(CpPaneColorProperty, value); }
        }

        public static DependencyProperty CpRowStartProperty =
            DependencyProperty.Register("CpRowStart", typeof (int), typeof (CrosspointPane), new PropertyMetadata(default(int)));

        public int CpRowStart
        {
            get { return (int) GetValue(CpRowStartProperty); }
            set { SetValue(CpRowStartProperty, value); }
        }

        /// <summary>
        /// Defaults to 3, which none of the bank buttons set; CpSwitchBanks leaves 3 unchanged.
        /// </summary>
        public static readonly DependencyProperty CpCurrentBankProperty =
            DependencyProperty.Register("CpCurrentBank", typeof (int), typeof (CrosspointPane), new PropertyMetadata(3, CpCurrentBankChanged));

        public int CpCurrentBank
        {
            get { return (int) GetValue(CpCurrentBankProperty); }
            set { SetValue(CpCurrentBankProperty, value); }
        }

        private static void CpCurrentBankChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }


        public ObservableCollection<CrosspointRowModel> Crosspoints
        {
            get { return _Crosspoints; }
            set { _Crosspoints = value; }
        }

        public CrosspointModel CrosspointParent
        {
            get { return _CrosspointParent; }
            set
            {
                // Every preview is switched to show routed outputs from the new parent; assigning
                // null leaves the previews' earlier settings in place.
                _CrosspointParent = value;
                if (_CrosspointParent != null)
                {
                    for (int i = 0; i < _Previews.Count; i++)
                    {
                        _Previews[i].VideoType = OpenGLPreview.VideoSourceRoutedOutput;
                        _Previews[i].Crosspoints = CrosspointParent;
                    }
                }
            }
        }

        public MemPresetDockModel MemPresetDockModel { get { return _MemPresetDockModel; } set { _MemPresetDockModel = value; } }


        public CrosspointPane()
        {
            InitializeComponent();

            _Previews = new List<OpenGLPreview>() { Preview01, Preview02, Preview03, Preview04 };

            foreach (OpenGLPreview v in _Previews)
            {
                v.OnCameraClicked += OnCameraClicked;
            }

            Crosspoints.CollectionChanged += OnCrosspointsCollectionChanged;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            var rows = new List<CrosspointButtonRow>();
            rows.Add(CPRowControl1);
            rows.Add(CPRowControl2);
            rows.Add(CPRowControl3);
            rows.Add(CPRowControl4);

            foreach (var row in rows)
            {
                // The lambdas read CrosspointParent when the event fires, not now, so the parent
                // must be assigned before any row raises a config request.
                row.RequestConfig += (sender, args) => CrosspointParent.ProcessRequestConfig(sender, args);
                row.RequestOutputConfig += (sender, args) => CrosspointParent.ProcessRequestOutputConfig(sender, args);
            }
        }

        private void OnCameraClicked(object sender, EventArgs e)
        {
            OpenGLPreview preview = sender as OpenGLPreview;
            if (preview != null)
            {
                // Finds the row whose Index equals the preview's Input, which
                // OnCrosspointsCollectionChanged set from that same row.
                CrosspointRowModel row = Crosspoints.FirstOrDefault(c => c.Index == preview.Input);
                if (row != null)
                {
                    ShortcutEventArgs args = new ShortcutEventArgs();
                    args.ShortcutName = "grab_still";
                    // Converts the selection to the shortcut's source naming: "BFR 2" becomes
                    // "framebuffer 2", and "Mix 1" becomes "mix 1" and then "mix1" in the next
                    // branch; only mix sources lose their spaces.
                    string source = (row.Selection).ToLower().Replace("bfr", "framebuffer");
                    if(source.StartsWith("mix "))
                    {
                        source = source.Replace(" ", "");
                    }
                    args.SetValue("sources", source);

                    // Holding either Shift key sends addto as false; otherwise addto is true.
                    bool isGrabToFirstStill = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
                    args.SetValue("addto", !isGrabToFirstStill);
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args, true);
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after Unloaded, so the preset dock and its handlers are
            // created only the first time, which avoids duplicate subscriptions.
            if (!_Initialized)
            {
                // The dock name matches the root element name that Serialize builds, both from the
                // lower-cased control Name.
                MemPresetDockModel = new MemPresetDockModel(String.Format("crosspoints_{0}", Name.ToLower()), "", 9);
                Preset_Dock.Model = MemPresetDockModel;
                MemPresetDockModel.MemPresetSaveRequest += OnMemPresetSave;
                MemPresetDockModel.MemPresetLoadRequest += OnMemPresetLoad;
                MemPresetDockModel.MemPresetRequestDefault += OnMemPresetDefault;
                MemPresetDockModel.MemPresetImportFinished += OnMemPresetImportFinished;
                _Initialized = true;
            }
            // The flag must be set before HandleOnVisibleChanged, which attaches previews only
            // while it is true.
            _Loaded = true;
            HandleOnVisibleChanged();
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _Loaded = false;
            HandleOnVisibleChanged();
        }

        public void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (PresetDock_Slideout.IsMouseOver)
            {
                Preset_Dock.OnPresetBinMouseMove(sender, e);
            }
            else
            {
                Preset_Dock.ClearDockAnim();
            }
        }

        public void OnMouseLeave(object sender, MouseEventArgs e)
        {
            Preset_Dock.ClearDockAnim();
        }



        protected void HandleOnVisibleChanged()
        {
            // Without the live service, no preview is attached or removed.
            ITCHDLiveService tc = ServiceResolver.ResolveService<ITCHDLiveService>();
            if (tc == null)
            {
                return;
            }
            for (int i = 0; i < _Previews.Count; i++)
            {
                // A preview is attached only while the pane is loaded and the preview has a
                // non-zero size, and it is removed otherwise. Each call therefore brings every
                // preview into line with the current state.
                if (_Loaded && _Previews[i].ActualHeight > 0 && _Previews[i].ActualWidth > 0)
                {
                    tc.AttachPreviewToOpenGL(_Previews[i]);
                    if (_Previews[i].VideoSource != null && _Previews[i].VideoSource.WindowSettings != null)
                    {
                        _Previews[i].VideoSource.WindowSettings.HasRolloverGear = false;
                    }
                }
                else
                {
                    tc.RemovePreviewFromOpenGL(_Previews[i]);
                }
            }
        }

        protected void OnCrosspointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Re-maps by position on every change. Row i drives preview i, rows past the fourth
            // are ignored, and null slots leave that preview's Input as it was.
            for (int i = 0; i < Crosspoints.Count; i++)
            {
                if (i < _Previews.Count && _Previews[i] != null && Crosspoints[i] != null)
                {
                    _Previews[i].Input = Crosspoints[i].Index;
                }
            }
        }

        private void OnMemPresetSave(object sender, MemPresetEventArgs e)
        {
            MemPreset preset = e.MemPreset;
            // Stores the live selections. The thumbnail is written only when the preset has no
            // thumbnail file yet, so re-saving keeps an existing image.
            e.MemPreset.SaveXmlToPreset(Serialize());
            if (!File.Exists(preset.SavedThumbFilename))
            {
                WriteThumbnail(preset.Index + 1, preset.SavedThumbFilename);
                preset.RefreshThumbnail();
            }
        }

        private void OnMemPresetLoad(object sender, MemPresetEventArgs e)
        {
            MemPreset preset = e.MemPreset;
            Deserialize(e.MemPreset.LoadXmlFromPreset());
        }

        private void OnMemPresetDefault(object sender, MemPresetEventArgs e)
        {
            MemPreset preset = e.MemPreset;
            // Works like saving but stores each row's DefaultSelection instead of its current
            // Selection.
            e.MemPreset.SaveXmlToPreset(Serialize(true));
            if (!File.Exists(preset.SavedThumbFilename))
            {
                WriteThumbnail(preset.Index + 1, preset.SavedThumbFilename);
                preset.RefreshThumbnail();
            }
        }

        private void OnMemPresetImportFinished(object sender, MemPresetEventArgs e)
        {
            MemPreset preset = e.MemPreset;
            XElement currentValues = preset.LoadXmlFromPreset();
            XElement newValues = new XElement(String.Format("crosspoints_{0}", Name.ToLower()));
            int index = 0;
            try
            {
                // Imported attributes are sorted by name as strings and reassigned by position to
                // the current rows' Indexes. For example, crosspoint_row_0 and crosspoint_row_1
                // imported into rows with Index 4 and 5 become crosspoint_row_4 and
                // crosspoint_row_5. Because the sort is by string, crosspoint_row_10 would come
                // before crosspoint_row_2.
                foreach (XAttribute attr in currentValues.Attributes().Where(attr => attr.Name.LocalName.StartsWith("crosspoint_row")).OrderBy(attr => attr.Name.LocalName))
                {
                    if (Crosspoints.Count > index)
                    {
                        newValues.SetAttributeValue(String.Format("crosspoint_row_{0}", Crosspoints[index].Index), attr.Value);
                    }
                    // Counts every matching attribute, including ones beyond the number of rows,
                    // so the check below can detect an import with none.
                    index++;
                }
            }
            catch (Exception)
            {
            }
            // Reached when no matching attribute was read, either because there were none or
            // because an exception was thrown before the first one; the preset is then cleared
            // rather than saved empty.
            if (index == 0)
            {
                preset.Clear();
                return;
            }
            preset.SaveXmlToPreset(newValues);
            // Unlike a normal save, an import always rewrites the thumbnail.
            WriteThumbnail(preset.Index + 1, preset.SavedThumbFilename);
            preset.RefreshThumbnail();
        }

        private void OnTextBoxEdited(object sender, EventArgs args)
        {
            // The restart notice is posted once per pane instance, however many edits follow.
            if (!_HasSentRenameNotification)
            {
                NotificationSystem.Instance.AddMessage("Crosspoint Router changes will apply on restart.");
            }
            _HasSentRenameNotification = true;
        }

        public XElement Serialize(bool serializeDefaults = false)
        {
            XElement retVal = new XElement(String.Format("crosspoints_{0}", Name.ToLower()));

            foreach (CrosspointRowModel i in Crosspoints)
            {
                // Writes one attribute per row, keyed by Index; for example, Index 2 with
                // selection "Cam1" gives crosspoint_row_2="Cam1". A null value removes the
                // attribute, and rows that share an Index overwrite each other.
                retVal.SetAttributeValue(String.Format("crosspoint_row_{0}", i.Index), serializeDefaults ? i.DefaultSelection : i.Selection);
            }
            return retVal;
        }

        public void Deserialize(XElement xmlToLoad)
        { 
            foreach (CrosspointRowModel i in Crosspoints)
            {
                // Rows without a matching attribute keep their current selection. Each assignment
                // goes through the row's Selection setter, which reroutes that output.
                XAttribute a = xmlToLoad.Attribute(String.Format("crosspoint_row_{0}", i.Index));
                if (a != null)
                {
                    i.Selection = a.Value;
                }
            }
        }

        private void WriteThumbnail(int index, string thumbPath)
        {
            const int width = 320;
            const int height = 180;
            const int fontSize = 96;
            // Draws a 320 by 180 image in a solid colour with the given number centred in 96-point
            // Verdana. Callers pass the preset Index plus one, so preset 0 shows "1".
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    using (SolidBrush brush = new SolidBrush(System.Drawing.Color.FromArgb(56, 92, 127)))
                    {
                        g.FillRectangle(brush, 0, 0, width, height);
                    }

                    //Draw the text
                    StringFormat drawFormat = new StringFormat();
                    drawFormat.LineAlignment = StringAlignment.Center;
                    drawFormat.Alignment = StringAlignment.Center;
                    g.DrawString(index.ToString(), new Font(new FontFamily("Verdana"), (float)fontSize), new SolidBrush(System.Drawing.Color.FromArgb(29, 31, 31)), new RectangleF(0, 0, width, height), drawFormat);
                }

                string thumbPathDir = Path.GetDirectoryName(thumbPath);
                // Creates the target folder first, because Bitmap.Save does not create missing
                // directories.
                if (!Directory.Exists(thumbPathDir))
                {
                    Directory.CreateDirectory(thumbPathDir);
                }

                bmp.Save(thumbPath);
            }
        }

        private void CpBank_PreviewDown(object sender, MouseButtonEventArgs e)
        {
            // Button names CpBank1 to CpBank3 map to banks 0 to 2; any other sender leaves the
            // bank unchanged.
            if (((OnyxToggleButton) sender).Name == "CpBank1")
            {
                CpCurrentBank = 0;
            }
            else if (((OnyxToggleButton) sender).Name == "CpBank2")
            {
                CpCurrentBank = 1;
            }
            else if (((OnyxToggleButton) sender).Name == "CpBank3")
            {
                CpCurrentBank = 2;
            }
            // Marking the preview event handled keeps the press from reaching the button's own
            // mouse handling.
            e.Handled = true;
        }

        public void CpSwitchBanks()
        {
            // Toggles only between banks 0 and 1; bank 2 and the default 3 stay as they are.
            if (CpCurrentBank == 0)
            {
                CpCurrentBank = 1;
            } else if (CpCurrentBank == 1)
            {
                CpCurrentBank = 0;
            }
        }
    }
}
