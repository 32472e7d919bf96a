/*
 * Shows the session folders of a drive as a list for opening, with one last row for restoring a
 * backup session. Populate builds the rows from a sessions folder, and each row's PreviewMouseDown
 * goes to ListBoxItemMouseDown, or to RestoreSessionItemMouseDown for the restore row. Those
 * handlers, and the delete and rename handlers, do no file work themselves: they raise events
 * carrying the session name and, where used, an index. Hovering moves the selection to the row
 * under the pointer, so the delete, rename and toggle requests act on that row.
 */
#nullable disable
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework.UI.Admin;
using Framework.UI.Localization;

namespace XD300_Launcher
{
  [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
  public class OpenSessionBox : AdminScreenListBox
  {
    /// <summary>
    /// Serves as both the restore row's displayed text and its SessionName, so a handler can
    /// receive this string in place of a real session name.
    /// </summary>
    public const string RESTORE_SESSION_STRING = "Restore Backup Session...";
    /// <summary>
    /// Registered as attached with default false; the SupportsSessionCleanup property below reads
    /// and writes it on this box.
    /// </summary>
    public static readonly DependencyProperty SupportsSessionCleanupProperty = DependencyProperty.RegisterAttached("SupportsSessionCleanup", typeof (bool), typeof (OpenSessionBox), (PropertyMetadata) new UIPropertyMetadata((object) false));
    public string DriveLetter = string.Empty;

    public override event EventHandler<ItemEventArgs> ItemClicked;

    public event EventHandler<ItemEventArgs> ItemDeleteClicked;

    public event EventHandler<ItemEventArgs> ItemRenameClicked;

    public event EventHandler<ItemEventArgs> ItemToggleCleanupExclusion;

    public event EventHandler RestoreSessionClicked;

    /// <summary>
    /// Stays true until a Populate finds at least one session folder.
    /// </summary>
    public OpenSessionBox() => this.IsEmpty = true;

    public bool IsEmpty { get; set; }

    public bool SupportsSessionCleanup
    {
      get => (bool) this.GetValue(OpenSessionBox.SupportsSessionCleanupProperty);
      set => this.SetValue(OpenSessionBox.SupportsSessionCleanupProperty, (object) value);
    }

    public override void ListBoxItemMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (this.SupportsSessionCleanup)
      {
        SessionListBoxItem c = sender as SessionListBoxItem;
        // A press counts as a cleanup toggle only inside a square at the row's right end, as wide
        // as the row is tall: a row 300 wide and 40 high gives X of 260 or more. The index sent is
        // SelectedIndex, which OnMouseMove keeps on the hovered row.
        if (e.GetPosition((IInputElement) c).X >= c.ActualWidth - c.ActualHeight && this.ItemToggleCleanupExclusion != null)
        {
          this.ItemToggleCleanupExclusion((object) this, new ItemEventArgs(c.SessionName, this.SelectedIndex));
          e.Handled = true;
          return;
        }
      }
      // Plain clicks send -1 as the index, and the press is marked handled even with no
      // subscriber, so later mouse-down handlers never see it.
      if (this.ItemClicked != null)
      {
        string f = (sender as SessionListBoxItem).SessionName;
        this.ItemClicked((object) this, new ItemEventArgs(f, -1));
      }
      e.Handled = true;
    }

    public void RestoreSessionItemMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (this.RestoreSessionClicked != null)
        this.RestoreSessionClicked((object) this, new EventArgs());
      e.Handled = true;
    }

    public override int GetDefaultIndex() => 0;

    /// <summary>The sessions that the last Populate listed (the restore row aside).</summary>
    public int NumSessions { get; private set; }

    /// <summary>
    /// Lists the sessions of a sessions folder, by name: each subfolder holding its
    /// &lt;name&gt;.Session file is a row, with the session's format and its cleanup protection
    /// (on unless the file's exclude_from_cleanup is true); a file that cannot be read gives a row
    /// with the name alone. The last row restores a backup. DriveLetter becomes the folder's drive
    /// root ("E:\").
    /// </summary>
    public override void Populate(string path)
    {
      this.Items.Clear();
      // Keeps the path root, not only the letter; an empty or null path leaves it empty.
      this.DriveLetter = string.IsNullOrEmpty(path) ? string.Empty : Path.GetPathRoot(path);
      int count = 0;
      if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
      {
        // Sorted case-insensitively by full path, so rows appear alphabetically by folder name
        // whatever order the file system returns.
        foreach (string folder in Directory.GetDirectories(path).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
        {
          string name = Path.GetFileName(folder);
          string file = Path.Combine(folder, name + ".Session");
          if (!File.Exists(file))
            continue;
          XElement session = null;
          // A session file that fails to load leaves session null, which below yields an empty
          // format and cleanup protection on.
          try
          {
            session = XElement.Load(file);
          }
          catch (Exception)
          {
          }
          SessionListBoxItem item = new SessionListBoxItem();
          item.SessionName = name;
          item.Content = (object) name;
          item.FormatString = (string) session?.Attribute("format") ?? string.Empty;
          // A missing attribute reads as null, then false, so protection is on;
          // exclude_from_cleanup="true" turns it off.
          item.CleanupProtectionState = !((bool?) session?.Attribute("exclude_from_cleanup") ?? false);
          item.PreviewMouseDown += new MouseButtonEventHandler(this.ListBoxItemMouseDown);
          this.Items.Add((object) item);
          ++count;
        }
      }
      this.NumSessions = count;
      this.IsEmpty = count == 0;
      // The restore row is added even when the path is empty or missing, so Items is never empty;
      // IsEmpty and NumSessions count session rows only.
      SessionListBoxItem restore = new SessionListBoxItem();
      restore.SessionName = RESTORE_SESSION_STRING;
      restore.Content = (object) RESTORE_SESSION_STRING;
      restore.PreviewMouseDown += new MouseButtonEventHandler(this.RestoreSessionItemMouseDown);
      this.Items.Add((object) restore);
      base.Populate(path);
    }

    public void DeleteCurrentItem(object sender, RoutedEventArgs e)
    {
      // With input ignored, nothing selected or no subscriber, the event is left unhandled for
      // other handlers.
      if (this.IgnoreInput || this.SelectedItem == null || this.ItemDeleteClicked == null)
        return;
      // If the restore row is selected, the name sent is RESTORE_SESSION_STRING.
      string c = (this.SelectedItem as SessionListBoxItem).SessionName;
      int d = this.SelectedIndex;
      this.ItemDeleteClicked((object) this, new ItemEventArgs(c, d));
      e.Handled = true;
    }

    public void RenameCurrentItem(object sender, RoutedEventArgs e)
    {
      if (this.IgnoreInput || this.SelectedItem == null || this.ItemRenameClicked == null)
        return;
      string c = (this.SelectedItem as SessionListBoxItem).SessionName;
      int d = this.SelectedIndex;
      this.ItemRenameClicked((object) this, new ItemEventArgs(c, d));
      e.Handled = true;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      // The loop casts every item to SessionListBoxItem, so it runs only when the first item has
      // that exact type.
      if (this.IgnoreInput || this.Items.Count <= 0 || this.Items[0].GetType() != typeof (SessionListBoxItem))
        return;
      foreach (SessionListBoxItem sessionListBoxItem in (ItemCollection) this.Items)
      {
        if (sessionListBoxItem.IsMouseOver)
        {
          this.SelectedItem = (object) sessionListBoxItem;
          break;
        }
      }
    }
  }
}
