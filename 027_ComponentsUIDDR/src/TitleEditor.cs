using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using Components.UI.CG;
using Components.UI.DDR.Models;

namespace Components.UI.DDR
{
    /// <summary>
    /// Edits the title clips of a DDR's playlist in the title editor (036's TitleEditWindow), as
    /// its title host: the editor steps through the preset's titles, loads another title into
    /// the clip and exports it. A title clip (.cgxml2) names the title file it shows in its root's
    /// "filename" attribute.
    /// </summary>
    public class TitleEditor : ITitleHost
    {
        private readonly DDRModel _ddr;
        private PresetModel _preset;
        private ClipModel _clip;
        private TitleEditWindow _window;

        public TitleEditor(DDRModel ddr, string shortcutsPrefix)
        {
            _ddr = ddr;
            ShortcutsPrefix = shortcutsPrefix;
        }

        public string ShortcutsPrefix { get; set; }

        public event EventHandler UpdatePreviewRequest;

        public event EventHandler UpdateEditorRequest;

        /// <summary>
        /// Opens the editor on the clip's title (or shows the open editor on it).
        /// </summary>
        public void Edit(PresetModel preset, ClipModel clip)
        {
            if (preset == null || clip == null || string.IsNullOrEmpty(clip.Path))
                return;

            _preset = preset;
            _clip = clip;

            if (_window == null)
            {
                _window = new TitleEditWindow();
                _window.TitleHost = this;
                _window.Closed += (sender, e) =>
                {
                    // The edited title is shown again in the playlist and sent to the engine.
                    if (_clip != null)
                        _ddr.OnThumbnailChanged(_clip, true);
                    if (_preset != null)
                        _ddr.UpdatePlaylist(_preset);
                    _window = null;
                };
            }

            ShowClip(_window);
            _window.Show();
        }

        private void ShowClip(ITitleEditor titleEditor)
        {
            titleEditor.CurrentPlaylistItem = _clip;
            titleEditor.Filename = _clip.Path;
            SetWindowTitle(titleEditor);
        }

        /// <summary>
        /// The title file that a title clip (.cgxml2) shows; "" when the file names none or cannot
        /// be read.
        /// </summary>
        public static string GetCgxmlTargetFile(string path)
        {
            try
            {
                var root = XElement.Load(path);
                return (string)root.Attribute("filename") ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the title into the session's preset folder, replacing an older copy.
        /// </summary>
        public static void CopyTitleToSession(string source, string destination)
        {
            File.Copy(source, destination, true);
        }

        #region ITitleHost

        private ClipModel[] Titles
        {
            get { return _preset == null ? new ClipModel[0] : _preset.Clips.Where(x => x.IsTitle).ToArray(); }
        }

        private ClipModel StepTitle(int step)
        {
            var titles = Titles;
            int index = Array.IndexOf(titles, _clip) + step;
            return index >= 0 && index < titles.Length ? titles[index] : null;
        }

        private bool MoveTo(ITitleEditor titleEditor, ClipModel clip)
        {
            if (clip == null)
                return false;
            _clip = clip;
            ShowClip(titleEditor);
            return true;
        }

        public bool NextTitle(ITitleEditor titleEditor)
        {
            return MoveTo(titleEditor, StepTitle(+1));
        }

        public bool PreviousTitle(ITitleEditor titleEditor)
        {
            return MoveTo(titleEditor, StepTitle(-1));
        }

        public bool IsNextTitleAvailable(ITitleEditor titleEditor)
        {
            return StepTitle(+1) != null;
        }

        public bool IsPreviousTitleAvailable(ITitleEditor titleEditor)
        {
            return StepTitle(-1) != null;
        }

        public int GetItemIndex(ITitleEditor titleEditor)
        {
            return _preset == null ? -1 : _preset.Clips.IndexOf(_clip);
        }

        public void SetWindowTitle(ITitleEditor titleEditor)
        {
            if (_clip != null)
                titleEditor.TitleBarText = string.IsNullOrEmpty(_clip.Alias) ? Path.GetFileNameWithoutExtension(_clip.Path) : _clip.Alias;
        }

        /// <summary>
        /// A title clip is one file of the playlist: it is not duplicated in the editor.
        /// </summary>
        public bool DuplicateEnabled(ITitleEditor titleEditor)
        {
            return false;
        }

        public bool DuplicateTitle(ITitleEditor titleEditor)
        {
            return false;
        }

        public bool ExportTitle(ITitleEditor titleEditor, string destFileName)
        {
            if (_clip == null || !File.Exists(_clip.Path))
                return false;
            File.Copy(_clip.Path, destFileName, true);
            return true;
        }

        public bool IsLoadAvailable(ITitleEditor titleEditor)
        {
            return _clip != null && _preset != null;
        }

        /// <summary>
        /// Puts a copy of the title file into the session and shows it in the clip.
        /// </summary>
        public bool Load(ITitleEditor titleEditor, string srcFileName)
        {
            if (!IsLoadAvailable(titleEditor) || !File.Exists(srcFileName))
                return false;
            _clip.Path = DDRModel.CopyTitleToSession(_preset, srcFileName);
            ShowClip(titleEditor);
            return true;
        }

        public bool IsClearAvailable(ITitleEditor titleEditor)
        {
            return false;
        }

        public bool Clear(ITitleEditor titleEditor)
        {
            return false;
        }

        public bool HasCustonControl()
        {
            return false;
        }

        public void AttachCustomControl(ITitleEditor titleEditor, Grid parentGrid)
        {
        }

        public void TriggerUpdatePreview()
        {
            UpdatePreviewRequest?.Invoke(this, EventArgs.Empty);
        }

        public void TriggerUpdateEditor()
        {
            UpdateEditorRequest?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateEditor(ITitleEditor titleEditor)
        {
            if (_clip != null)
                ShowClip(titleEditor);
        }

        #endregion
    }
}
