/*
 * Declares the contracts between the control that owns a title editor, the editor window, and the
 * host that manages the titles being edited. The owner opens an editor for an item and closes it.
 * The editor exposes window members plus the item, file and host it works on. The host answers
 * navigation, duplicate, load, export and clear requests for a given editor, and pairs two update
 * events with methods named for triggering them.
 */
namespace Components.UI.CG
{
    using System;
    using System.Windows;

    public interface ITitleEditOwner
    {
        bool IsTitleEditOpen { get; }
        void OpenTitleEditor(object itemToUpdate);
        void CloseTitleEditor();
    }

    public interface ITitleEditor
    {
        #region Window properties/methods/events

        /// <summary>
        /// These members match System.Windows.Window in name and type, so a Window subclass
        /// satisfies them with no extra code.
        /// </summary>
        event EventHandler Closed;
        double Top { get; set; }
        double Left { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        Window Owner { get; set; }

        void Show();
        void Close();

        #endregion

        #region Editor properties/methods

        object CurrentPlaylistItem { get; set; }
        string Filename { get; set; }
        string TitleBarText { get; set; }
        ITitleHost TitleHost { get; set; }
        bool UseDataLink { get; set; }
        bool OpenedPlaying { get; set; }
        void ChangePage();

        #endregion
    }

    public interface ITitleHost
    {
        string ShortcutsPrefix { get; set; }

        bool DuplicateTitle(ITitleEditor titleEditor);
        bool NextTitle(ITitleEditor titleEditor);
        bool PreviousTitle(ITitleEditor titleEditor);
        int GetItemIndex(ITitleEditor titleEditor);
        void SetWindowTitle(ITitleEditor titleEditor);
        bool DuplicateEnabled(ITitleEditor titleEditor);
        bool ExportTitle(ITitleEditor titleEditor, string destFileName);
        bool Load(ITitleEditor titleEditor, string srcFileName);
        bool Clear(ITitleEditor titleEditor);

        /// <summary>
        /// Each Is...Available query takes the same editor as its matching action, such as
        /// IsNextTitleAvailable for NextTitle.
        /// </summary>
        bool IsPreviousTitleAvailable(ITitleEditor titleEditor);
        bool IsNextTitleAvailable(ITitleEditor titleEditor);
        bool IsLoadAvailable(ITitleEditor titleEditor);
        bool IsClearAvailable(ITitleEditor titleEditor);

        bool HasCustonControl();
        void AttachCustomControl(ITitleEditor titleEditor, System.Windows.Controls.Grid parentGrid);

        event EventHandler UpdatePreviewRequest;
        void TriggerUpdatePreview();

        event EventHandler UpdateEditorRequest;
        void TriggerUpdateEditor();
        void UpdateEditor(ITitleEditor titleEditor);
    }
}
