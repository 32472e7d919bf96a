// The frame buffer of CompactDSK's title picture-in-picture and its snapshot presets.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;

namespace Components.UI.Switcher.Models
{
    /// <summary>
    /// The frame buffer that a keyer's title picture-in-picture plays: one buffer of the engine,
    /// fed, as the bin's buffers are, through the link file "BUFFER n\BUFFER n.lnkxml" in the frame
    /// buffer media folder (the engine's file watcher loads it when told to refresh input n-1).
    /// Its snapshot presets (DataItems) keep a copy of that link with the keyer's state in its
    /// data; a snapshot is <c>&lt;lnkxml filename=".."&gt;&lt;data&gt;..&lt;dsk/&gt;&lt;/data&gt;&lt;/lnkxml&gt;</c>.
    /// It is the title editor's host for the buffer.
    /// </summary>
    public class StaticFrameBuffer : ITitleHost
    {
        private readonly object _lock = new object();
        private string _shortcutsPrefix;

        public StaticFrameBuffer(int bufferNumber)
        {
            BufferNumber = bufferNumber;
            FbDataItem = new FBBinDataItem { Index = 0, HasAdd = true };
            ShortcutsPrefix = string.Format("bfr{0}", bufferNumber);
            WatchFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.FrameBufferMedia);
        }

        /// <summary>The engine's buffer number (1-based).</summary>
        public int BufferNumber { get; private set; }

        /// <summary>The keyer whose state the snapshots keep.</summary>
        public DskModel Model { get; set; }

        /// <summary>The snapshot presets.</summary>
        public ObservableCollection<FBBinDataItem> DataItems { get; set; }

        /// <summary>What the buffer holds now.</summary>
        public FBBinDataItem FbDataItem { get; private set; }

        /// <summary>The folder that holds the buffers' "BUFFER n" folders; null when none is configured.</summary>
        public string WatchFolder { get; set; }

        public string ShortcutsPrefix
        {
            get { return _shortcutsPrefix; }
            set
            {
                _shortcutsPrefix = value;
                if (FbDataItem != null)
                    FbDataItem.ShortcutsPrefix = value;
            }
        }

        /// <summary>The buffer's link file, or null without a media folder.</summary>
        public string LnkXmlPath
        {
            get
            {
                if (string.IsNullOrEmpty(WatchFolder))
                    return null;
                return Path.Combine(WatchFolder, string.Format("BUFFER {0}", BufferNumber), string.Format("BUFFER {0}.lnkxml", BufferNumber));
            }
        }

        /// <summary>
        /// The link element of an item: its file and a copy of its data (when it has any).
        /// </summary>
        public static XElement GetXml(FBBinDataItem item)
        {
            var xml = new XElement("lnkxml", new XAttribute("filename", item?.Filename ?? string.Empty));
            if (item?.ExtraData != null && item.ExtraData.HasElements)
            {
                xml.Add(new XElement(item.ExtraData));
            }
            return xml;
        }

        /// <summary>
        /// Fills an item from a link element: its file, and its data (a copy; an empty data element
        /// when there is none). A null element empties the item.
        /// </summary>
        public static void ApplyXml(XElement lnkxml, string shortcutsPrefix, FBBinDataItem item)
        {
            if (item == null)
                return;
            item.ShortcutsPrefix = shortcutsPrefix;
            item.Filename = (string)lnkxml?.Attribute("filename") ?? string.Empty;
            XElement data = lnkxml?.Element("data");
            item.ExtraData = data != null ? new XElement(data) : new XElement("data");
            if (!item.IsTitle && !string.IsNullOrEmpty(item.Filename))
                item.ToolTipText = Path.GetFileNameWithoutExtension(item.Filename);
        }

        /// <summary>The link element of what the buffer holds now.</summary>
        public XElement GetCurrentXml()
        {
            lock (_lock)
            {
                return GetXml(FbDataItem);
            }
        }

        /// <summary>
        /// Puts a snapshot in the buffer: the keyer takes the state kept in the snapshot's data
        /// (position and crop, not its source or preset), the buffer takes its file and data, its
        /// link file is written and the engine told to load it.
        /// </summary>
        public void LoadFromSnapshot(XElement snapshot)
        {
            if (snapshot == null)
                return;

            var lnkxml = new XElement(snapshot);
            XElement dsk = lnkxml.Element("data")?.Element("dsk");
            dsk?.Remove();

            lock (_lock)
            {
                ApplyXml(lnkxml, ShortcutsPrefix, FbDataItem);
                WriteLnkXml(lnkxml);
            }

            if (dsk != null && Model != null)
            {
                Model.LoadState(dsk, keepTake: true, applyingComposition: false, keepSource: true, keepPreset: true, keepTransition: true, positionOnly: false, keepColorGroup: true);
            }
            TriggerUpdatePreview();
        }

        /// <summary>
        /// Writes the buffer's link file (with a fresh uuid, so the engine sees a change) through a
        /// temporary file, then asks the engine's file watcher to refresh the buffer.
        /// </summary>
        private void WriteLnkXml(XElement lnkxml)
        {
            string path = LnkXmlPath;
            if (path == null)
                return;
            var top = new XElement(lnkxml);
            top.SetAttributeValue("preset", 0);
            top.SetAttributeValue("uuid", Guid.NewGuid());
            string tmp = null;
            for (int i = 0; i < 3; ++i)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    tmp = Path.GetTempFileName();
                    top.Save(tmp);
                    File.Copy(tmp, path, true);
                    File.Delete(tmp);
                    break;
                }
                catch
                {
                    Thread.Sleep(10);
                }
            }
            using (var msg = new Xml(new XElement("refresh", new XAttribute("input", BufferNumber - 1)).ToString()))
            {
                msg.Send("filewatcher:command");
            }
        }

        #region ITitleHost

        public bool DuplicateTitle(ITitleEditor titleEditor) => false;

        public bool NextTitle(ITitleEditor titleEditor) => false;

        public bool PreviousTitle(ITitleEditor titleEditor) => false;

        public int GetItemIndex(ITitleEditor titleEditor) => -1;

        public void SetWindowTitle(ITitleEditor titleEditor)
        {
            if (titleEditor == null)
                return;
            Column col = Switcher.TheColumnList?.GetColumnByName(string.Format("BFR{0}", BufferNumber));
            titleEditor.TitleBarText = col != null ? col.CustomLongName : string.Format("BFR{0}", BufferNumber);
        }

        public bool DuplicateEnabled(ITitleEditor titleEditor) => false;

        /// <summary>Exports the title the buffer holds, with its assets from "&lt;session&gt;presets\bfr&lt;n&gt;\".</summary>
        public bool ExportTitle(ITitleEditor titleEditor, string destFileName)
        {
            string path = LnkXmlPath;
            if (path == null || FbDataItem == null || string.IsNullOrWhiteSpace(FbDataItem.Filename))
                return false;
            lock (_lock)
            {
                WriteLnkXml(GetXml(FbDataItem));
            }
            string srcPath = SessionHandler.GetSessionHandler().GetDirectory() + @"presets\" + ShortcutsPrefix + @"\";
            return PageUtilities.Export(path, destFileName, srcPath);
        }

        /// <summary>Loads a title file into the buffer and hands it to the editor.</summary>
        public bool Load(ITitleEditor titleEditor, string srcFileName)
        {
            if (string.IsNullOrEmpty(srcFileName))
                return false;
            XElement data = PageUtilities.GetXMLData(srcFileName);
            var lnkxml = new XElement("lnkxml", new XAttribute("filename", srcFileName));
            if (data != null)
                lnkxml.Add(data);
            lock (_lock)
            {
                ApplyXml(lnkxml, ShortcutsPrefix, FbDataItem);
                WriteLnkXml(lnkxml);
            }
            if (titleEditor != null)
            {
                titleEditor.CurrentPlaylistItem = FbDataItem;
                titleEditor.TitleHost = this;
                titleEditor.Filename = LnkXmlPath;
                SetWindowTitle(titleEditor);
            }
            TriggerUpdatePreview();
            return true;
        }

        public bool Clear(ITitleEditor titleEditor) => false;

        public bool IsPreviousTitleAvailable(ITitleEditor titleEditor) => false;

        public bool IsNextTitleAvailable(ITitleEditor titleEditor) => false;

        public bool IsLoadAvailable(ITitleEditor titleEditor) => true;

        public bool IsClearAvailable(ITitleEditor titleEditor) => false;

        public bool HasCustonControl() => false;

        public void AttachCustomControl(ITitleEditor titleEditor, System.Windows.Controls.Grid parentGrid)
        {
        }

        public event EventHandler UpdatePreviewRequest;

        public void TriggerUpdatePreview()
        {
            UpdatePreviewRequest?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler UpdateEditorRequest;

        public void TriggerUpdateEditor()
        {
            UpdateEditorRequest?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateEditor(ITitleEditor titleEditor)
        {
            titleEditor?.ChangePage();
        }

        #endregion
    }
}
