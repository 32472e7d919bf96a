using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Shortcuts;
using Components.UI.FileBrowsers;

namespace Components.UI.Switcher
{
    public partial class FrameBufferItem
    {
        /// <summary>
        /// The preset index that the engine's own loading report gives: the file is already in
        /// the buffer's folder and loading, so it is not put there again.
        /// </summary>
        private const int PRESET_FROM_ENGINE = 1;

        /// <summary>
        /// Puts a file (a clip, still, effect, title, a lnkxml with its title data, or a URL for an
        /// HTML buffer) in this buffer. The buffer holds one item, so presetIndex only says where
        /// the request came from: -2 a drop, -1 the preset-assign shortcut, 0 the file browser or a
        /// finished effect import, and 1 (PRESET_FROM_ENGINE) the engine's report that it is
        /// loading the file. For all but the engine's report the buffer's lnkxml is written to
        /// point at the file and the engine is told to refresh the buffer.
        /// An empty filename empties the buffer. select makes this the bin's selected buffer;
        /// animPreset is the title's layer preset to show (1-based; 0 hides every layer, -1 shows
        /// them all), applied when the title has that preset.
        /// </summary>
        public void PresetAssign(int presetIndex, string filename, bool select, int animPreset = 1)
        {
            if (_fbDataItem == null) return;

            if (string.IsNullOrEmpty(filename))
            {
                ClearSelectedPreset();
                return;
            }

            lock (_serializationLock)
            {
                if (_supportsHtml)
                {
                    ExtractUrl(ref filename);
                }
                bool isUrl = _supportsHtml && WebBrowser.Utilities.IsValidUrl(filename);
                string ext = isUrl ? string.Empty : (Path.GetExtension(filename) ?? string.Empty).ToLowerInvariant();

                // A link (lnkxml, or a cgxml2 saved the same way) stands for its target and keeps
                // the title data and HTML settings it was saved with.
                XElement link = null;
                string target = filename;
                if (ext.Contains("lnkxml") || ext.Contains("cgxml2"))
                {
                    link = LoadLink(filename);
                    target = GetLnkXmlTargetFile(filename, true);
                    if (string.IsNullOrEmpty(target))
                    {
                        NotificationSystem.Instance.AddMessage(string.Format("{0}: the link names no file.", Path.GetFileName(filename)), PriorityLevel.Medium, false, false);
                        return;
                    }
                    isUrl = _supportsHtml && WebBrowser.Utilities.IsValidUrl(target);
                }

                bool wasHtml = _fbDataItem.IsHtml;
                _fbDataItem.Filename = target;
                _fbDataItem.IsHtml = isUrl;
                if (wasHtml && !isUrl)
                {
                    WebBrowser.Controller.CloseWebBrowser(BufferNumber - 1);
                }

                string targetExt = isUrl ? string.Empty : (Path.GetExtension(target) ?? string.Empty).ToLowerInvariant();
                if (!isUrl)
                {
                    _fbDataItem.IsAnimated = IsTargetAnimated(target);
                }

                if (isUrl)
                {
                    XElement html = link?.Element("html_extra");
                    _fbDataItem.HtmlScale = Math.Max(10, Math.Min(500, ReadInt(html, "scale", _fbDataItem.HtmlScale > 0 ? _fbDataItem.HtmlScale : 100)));
                    _fbDataItem.HtmlWidth = ReadInt(html, "width", _fbDataItem.HtmlWidth);
                    _fbDataItem.HtmlHeight = ReadInt(html, "height", _fbDataItem.HtmlHeight);
                    _fbDataItem.HtmlPortrait = ReadInt(html, "portrait", _fbDataItem.HtmlPortrait ? 1 : 0) != 0;
                    WebBrowser.Utilities.SetScale(BufferNumber - 1, _fbDataItem.HtmlScale);
                    if (_fbDataItem.HtmlWidth > 99 && _fbDataItem.HtmlHeight > 99)
                    {
                        WebBrowser.Utilities.SetViewSize(BufferNumber - 1, _fbDataItem.HtmlWidth, _fbDataItem.HtmlHeight, _fbDataItem.HtmlPortrait);
                    }
                }

                // A title's data (its lines, images and presets) comes from the link it was saved
                // in, else from the title file itself.
                if (_fbDataItem.IsTitle)
                {
                    XElement data = link?.Element("data");
                    if (data == null && (targetExt == ".cgxml" || targetExt == ".livegfx"))
                    {
                        data = PageUtilities.GetXMLData(target);
                    }
                    LoadPresetData(data != null ? new XElement(data) : null);

                    int count = _fbDataItem.LayerStates?.Count ?? 0;
                    // The last state is the live one; a preset is applied only when it is a stored
                    // one, or to hide or show every layer.
                    if (count > 0 && (animPreset <= 0 || animPreset < count))
                    {
                        SelectAnimPreset(animPreset, false);
                    }
                    _fbDataItem.ToolTipText = string.Empty;
                }
                else
                {
                    LoadPresetData(null);
                    _fbDataItem.ToolTipText = isUrl ? target : Path.GetFileNameWithoutExtension(target);
                }

                if (presetIndex != PRESET_FROM_ENGINE)
                {
                    HasRendered = false;
                    WriteLnkXmlFromPreset();
                }
                Serialize();
                TriggerUpdatePreview();
                ThumbnailGenerator.Add(_fbDataItem);
            }

            if (select)
            {
                var args = new ShortcutEventArgs("framebuffer_select", BufferNumber);
                args.SetValue("index", BufferNumber);
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("framebuffer_select", args);
            }
        }

        /// <summary>
        /// Opens the file browser for this buffer; the chosen file is assigned through
        /// OnBrowseFilters (the framebuffer_preset_assign shortcut).
        /// </summary>
        private void OnBrowseClicked(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }

            DirectoryProperties.ShortcutType flags = DirectoryProperties.ShortcutType.VideoClip
                | DirectoryProperties.ShortcutType.Still
                | DirectoryProperties.ShortcutType.Graphics
                | DirectoryProperties.ShortcutType.Motions;

            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += OnBrowseFilters;
            controller.OpenFileBrowser(Window.GetWindow(this) ?? (FrameworkElement)this, SelectionMode.Single, flags, DirectoryProperties.ShortcutType.VideoClip);
        }

        /// <summary>
        /// The link file's root element, read with the same three tries as the other link reads;
        /// null when it cannot be read.
        /// </summary>
        private static XElement LoadLink(string lnkxml)
        {
            if (string.IsNullOrEmpty(lnkxml) || !File.Exists(lnkxml)) return null;
            for (int i = 0; i < 3; ++i)
            {
                try
                {
                    return XElement.Load(lnkxml);
                }
                catch
                {
                    Thread.Sleep(10);
                }
            }
            return null;
        }

        private static int ReadInt(XElement elm, string name, int fallback)
        {
            int value;
            return elm?.Attribute(name) != null && int.TryParse(elm.Attribute(name).Value, out value) ? value : fallback;
        }
    }
}
