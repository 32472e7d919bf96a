/*
 * Presents an editable copy of a macro's command list to a WPF editor view and keeps that copy in
 * step with the source macro while the editor is shown. Show stops the given MacroController and
 * deep-copies its commands with non-empty keys into Commands. It also records the matching source
 * entries in OriginalCommands, subscribes to the macro's events and then makes the editor Visible.
 * Changes to the source collection are mirrored into Commands, and playing or recording changes
 * are re-raised from this controller on the UI thread. Collapsing the editor drops those
 * subscriptions.
 */
namespace Components.UI.Macros;

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using Shortcuts;

using UI;
using UI.Controls;

public sealed class MacroEditorController : BaseNotifier
{
    private string _Title;
    private bool _IsApplyEnabled;
    private Visibility _Visibility;

    public event EventHandler IsPlayingChanged;
    public event EventHandler IsRecordingChanged;

    public string Title
    {
        get
        {
            string state = string.Empty;

            lock (SyncObject)
            {
                state = _Title;
            }
            return state;
        }

        set
        {
            string? oldValue = Title;
            lock (SyncObject)
            {
                _Title = value;
            }
            // Notifies on every assignment, even when the value is unchanged, unlike the other
            // setters here.
            NotifyPropertyChanged(nameof(Title));
        }
    }

    public bool IsApplyEnabled
    {
        get
        {
            bool state = false;

            lock (SyncObject)
            {
                state = _IsApplyEnabled;
            }
            return state;
        }

        set
        {
            var oldValue = IsApplyEnabled;
            lock (SyncObject)
            {
                _IsApplyEnabled = value;
            }
            // Raises PropertyChanged only when the value actually changed, unless the base class
            // ForceNotification flag asks for it regardless.
            if (this.ForceNotification || IsApplyEnabled != oldValue)
            {
                NotifyPropertyChanged(nameof(IsApplyEnabled));
            }
        }
    }

    public System.Windows.Visibility Visibility
    {
        get
        {
            Visibility state = Visibility.Collapsed;

            lock (SyncObject)
            {
                state = _Visibility;
            }
            return state;
        }

        set
        {
            var oldValue = Visibility;
            lock (SyncObject)
            {
                _Visibility = value;
            }
            if (this.ForceNotification || Visibility != oldValue)
            {
                NotifyPropertyChanged(nameof(Visibility));
                // Collapsing unsubscribes from the current Reference, so a hidden editor stops
                // mirroring edits and forwarding playing or recording changes; Reference itself
                // keeps the last macro.
                if (Visibility == Visibility.Collapsed)
                {
                    ClearReferences();
                }
            }
        }
    }

    public MacroController Reference
    {
        get;
        private set;
    }

    public ObservableCollection<ShortcutEntry> Commands
    {
        get;
        private set;
    }

    /// <summary>
    /// Holds the source macro's own entries, not copies, added together with Commands so that index
    /// i in both lists refers to the same command.
    /// </summary>
    public ObservableCollection<ShortcutEntry> OriginalCommands
    {
        get;
        private set;
    }

    public TransportController TransportControl
    {
        get
        {
            return ConfigurationManager.TransportController;
        }
    }

    public MacroEditorController()
    {
        Title = string.Empty;
        IsApplyEnabled = false;
        // A WPF Visibility field defaults to Visible, so this assignment counts as a change: it
        // notifies and runs ClearReferences, which does nothing while Reference is still null.
        Visibility = Visibility.Collapsed;
        Commands = new ObservableCollection<ShortcutEntry>();
        OriginalCommands = new ObservableCollection<ShortcutEntry>();
    }

    public void Show(MacroController reference)
    {
        if (reference == null)
        {
            return;
        }
        Title = reference.Name;
        reference.Stop();
        // Reference still holds the previous macro here, so this unsubscribes from it before the
        // lists are cleared.
        DereferenceCollectionChange();
        Commands.Clear();
        OriginalCommands.Clear();

        foreach (ShortcutEntry entry in reference.Commands)
        {
            // Each entry and each of its arguments is copied into new objects, so edits in
            // Commands leave the source macro's entries untouched.
            ShortcutEntry item = new ShortcutEntry();
            item.TimeCode = entry.TimeCode;
            item.Key = entry.Key;
            item.Value = entry.Value;
            item.IsSelected = entry.IsSelected;
            foreach (ShortcutArg arg in entry.EntryCollection)
            {
                item.EntryCollection.Add(new ShortcutArg(arg.Key, arg.Value));
            }
            // Entries with a null or empty Key are skipped in both lists. Example: three source
            // entries whose second has an empty Key give two copies in Commands and source entries
            // one and three in OriginalCommands.
            if (!string.IsNullOrEmpty(item.Key))
            {
                Commands.Add(item);
                OriginalCommands.Add(entry); // reference to entry in original command list
            }
        }
        ClearReferences(); // deregister event on previous reference
        Reference = reference;
        // Handlers are removed before they are added, so a repeated Show on the same macro leaves
        // one subscription per event.
        ReferenceCollectionChange();
        // Set last, so the view becomes visible only after both lists are filled and the
        // subscriptions are in place.
        Visibility = System.Windows.Visibility.Visible;
    }

    private void ClearReferences()
    {
        if (Reference != null)
        {
            Reference.IsPlayingChanged -= OnRefrenceIsPlayingChanged;
            Reference.IsRecordingChanged -= OnReferenceIsRecordingChanged;
            Reference.Commands.CollectionChanged -= OnReferenceCollectionChanged;
        }
    }

    #region Reference Events

    public void ReferenceCollectionChange()
    {
        if (Reference == null)
        {
            return;
        }
        DereferenceCollectionChange();
        Reference.IsPlayingChanged += OnRefrenceIsPlayingChanged;
        Reference.IsRecordingChanged += OnReferenceIsRecordingChanged;
        Reference.Commands.CollectionChanged += OnReferenceCollectionChanged;
    }

    public void DereferenceCollectionChange()
    {
        if (Reference == null)
        {
            return;
        }
        Reference.IsPlayingChanged -= OnRefrenceIsPlayingChanged;
        Reference.IsRecordingChanged -= OnReferenceIsRecordingChanged;
        Reference.Commands.CollectionChanged -= OnReferenceCollectionChanged;
    }

    private void OnRefrenceIsPlayingChanged(object sender, EventArgs e)
    {
        if (IsPlayingChanged != null)
        {
            // On the UI thread the event is raised at once with this controller as sender; from
            // any other thread it is queued to the dispatcher and raised later.
            if (Application.Current.CheckAccess())
            {
                IsPlayingChanged.Invoke(this, e);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(this.IsPlayingChanged, this, e);
            }
        }
    }

    private void OnReferenceIsRecordingChanged(object sender, EventArgs e)
    {
        if (IsRecordingChanged != null)
        {
            if (Application.Current.CheckAccess())
            {
                IsRecordingChanged.Invoke(this, e);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(this.IsRecordingChanged, this, e);
            }
        }
    }

    private void OnReferenceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Added items are appended as filtered copies; every other action, such as Remove,
        // Replace, Move or Reset, rebuilds Commands from the whole source list.
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach(object? item in e.NewItems)
            {
                if (item is ShortcutEntry shortcut)
                {
                    ShortcutEntry copy = new ShortcutEntry();
                    copy.Key = shortcut.Key;
                    copy.Value = shortcut.Value;
                    copy.TimeCode = shortcut.TimeCode;
                    copy.IsSelected = shortcut.IsSelected;
                    foreach (ShortcutArg arg in shortcut.EntryCollection)
                    {
                        copy.EntryCollection.Add(new ShortcutArg(arg.Key, arg.Value));
                    }
                    if (!string.IsNullOrEmpty(copy.Key))
                    {
                        Commands.Add(copy);
                    }
                }
            }
        }
        else
        {
            // Only Commands is rebuilt here; OriginalCommands keeps the entries captured by the
            // last Show.
            Commands.Clear();
            foreach (ShortcutEntry entry in Reference.Commands)
            {
                ShortcutEntry item = new ShortcutEntry();
                item.TimeCode = entry.TimeCode;
                item.Key = entry.Key;
                item.Value = entry.Value;
                item.IsSelected = entry.IsSelected;
                foreach (ShortcutArg arg in entry.EntryCollection)
                {
                    item.EntryCollection.Add(new ShortcutArg(arg.Key, arg.Value));
                }
                if (!string.IsNullOrEmpty(item.Key))
                {
                    Commands.Add(item);
                }
            }
        }
    }
    #endregion
}
