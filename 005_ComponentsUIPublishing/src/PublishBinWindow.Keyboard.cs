using System.Windows.Controls;
using System.Windows.Input;
using Framework.Publishing;
using Keys = System.Windows.Input.Key;

namespace Components.UI.Publishing;

public partial class PublishBinWindow
{
    /// <summary>
    /// Keys on the queue, while no export runs and no text is typed: Delete removes the selected
    /// items (as the Remove button), Ctrl+A selects them all.
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (ExportInProgress || e.OriginalSource is TextBox)
        {
            return;
        }

        if (e.Key == Keys.Delete && Keyboard.Modifiers == ModifierKeys.None && QueueManager.SelectedItems.Count > 0)
        {
            OnRemoveButtonClicked(sender, e);
            e.Handled = true;
        }
        else if (e.Key == Keys.A && Keyboard.Modifiers == ModifierKeys.Control)
        {
            QueueManager.SelectAll();
            e.Handled = true;
        }
    }
}
