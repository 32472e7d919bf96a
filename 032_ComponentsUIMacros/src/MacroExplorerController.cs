/*
 * Holds the window geometry, visibility and editor flags of a macro explorer view and exposes
 * shared macro state kept by ConfigurationManager: the controllers, the selected folder and the
 * selected macro. Geometry and flag properties store their values under SyncObject and raise
 * PropertyChanged when they change. Properties that read through ConfigurationManager raise
 * nothing themselves, so NotifyChanges and the SelectedFolderChanged handler refresh them.
 * Renaming or re-aliasing the selected macro also raises the static MacroNameAliasChanged event,
 * and each new instance registers itself through ConfigurationManager.AddEditor.
 */
namespace Components.UI.Macros;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

public sealed class MacroExplorerController : BaseNotifier
{
    /// <summary>
    /// Static, so subscribers hear renames from every explorer instance; the raising instance is
    /// passed as sender.
    /// </summary>
    public static event EventHandler MacroNameAliasChanged;

    private double _Top;
    private double _Left;
    private double _Width;
    private double _Height;
    private bool _SystemMacrosOnly;
    private bool _EnableEditor;
    private bool _EditorVisible;
    private Visibility _Visibility;

    /// <summary>
    /// X and Y are backed by the _Left and _Top fields.
    /// </summary>
    public double X
    {
        get
        {
            double state = double.NaN;

            lock (SyncObject)
            {
                state = _Left;
            }
            return state;
        }

        set
        {
            var oldValue = X;
            lock (SyncObject)
            {
                _Left = value;
            }
            if (this.ForceNotification || X != oldValue)
            {
                NotifyPropertyChanged(nameof(X));
            }
        }
    }

    public double Y
    {
        get
        {
            double state = double.NaN;

            lock (SyncObject)
            {
                state = _Top;
            }
            return state;
        }

        set
        {
            var oldValue = Y;
            lock (SyncObject)
            {
                _Top = value;
            }
            if (this.ForceNotification || Y != oldValue)
            {
                NotifyPropertyChanged(nameof(Y));
            }
        }
    }

    public double Width
    {
        get
        {
            double state = double.NaN;

            lock (SyncObject)
            {
                state = _Width;
            }
            return state;
        }

        set
        {
            var oldValue = Width;
            lock (SyncObject)
            {
                _Width = value;
            }
            if (this.ForceNotification || Width != oldValue)
            {
                NotifyPropertyChanged(nameof(Width));
            }
        }
    }

    public double Height
    {
        get
        {
            double state = double.NaN;

            lock (SyncObject)
            {
                state = _Height;
            }
            return state;
        }

        set
        {
            var oldValue = Height;
            lock (SyncObject)
            {
                _Height = value;
            }
            if (this.ForceNotification || Height != oldValue)
            {
                NotifyPropertyChanged(nameof(Height));
            }
        }
    }

    public bool IsEditorVisible
    {
        get
        {
            bool state = false;

            lock (SyncObject)
            {
                state = _EditorVisible;
            }
            return state;
        }

        set
        {
            var oldValue = IsEditorVisible;
            lock (SyncObject)
            {
                _EditorVisible = value;
            }
            if (this.ForceNotification || IsEditorVisible != oldValue)
            {
                NotifyPropertyChanged(nameof(IsEditorVisible));
            }
        }
    }

    public bool EnableEditor
    {
        get
        {
            bool state = false;

            lock (SyncObject)
            {
                state = _EnableEditor;
            }
            return state;
        }

        set
        {
            var oldValue = EnableEditor;
            lock (SyncObject)
            {
                _EnableEditor = value;
            }
            if (this.ForceNotification || EnableEditor != oldValue)
            {
                NotifyPropertyChanged(nameof(EnableEditor));
            }
        }
    }

    public bool SystemMacrosOnly
    {
        get
        {
            bool state = false;

            lock (SyncObject)
            {
                state = _SystemMacrosOnly;
            }
            return state;
        }

        set
        {
            var oldValue = SystemMacrosOnly;
            lock (SyncObject)
            {
                _SystemMacrosOnly = value;
            }
            // Unlike the other setters here, ForceNotification is ignored, and the notification
            // fires only on a real change.
            if (SystemMacrosOnly != oldValue)
            {
                NotifyPropertyChanged(nameof(SystemMacrosOnly));
            }
        }
    }

    public bool SupportsGlobalVars
    {
        get
        {
            // Off by default: true only when the setting reads "true" in any letter case.
            return FrameWork.Versions.CLR.Access.Setting("/features/macro_variables").Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }

    public bool SupportsMacroImport
    {
        get
        {
            // On by default: true for any setting value except "false" in any letter case.
            return !FrameWork.Versions.CLR.Access.Setting("/features/macro_import").Equals("false", StringComparison.OrdinalIgnoreCase);
        }
    }


    public System.Windows.Visibility Visibility
    {
        get
        {
            Visibility state = Visibility.Visible;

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
            }
        }
    }

    public TransportController TransportControl
    {
        get
        {
            return ConfigurationManager.TransportController;
        }
    }

    public MacroController SelectedFolder
    {
        get
        {
            return ConfigurationManager.SelectedFolder;
        }
    }

    public MacroController SelectedItem
    {
        get
        {
            // Returns the first selected macro, or null when nothing is selected or when that
            // macro is currently playing, so a playing macro cannot be renamed or re-aliased
            // through this view.
            if (ConfigurationManager.SelectedItems.Count > 0)
            {
                MacroController item = ConfigurationManager.SelectedItems.FirstOrDefault();

                if ((item != null) && (item.IsPlaying == false))
                {
                    return item;
                }
            }
            return null;
        }
    }

    public ObservableCollection<MacroController> Folders
    {
        get;
        private set;
    }

    public ObservableCollection<MacroController> Items
    {
        get
        {
            return ConfigurationManager.Controllers;
        }
    }

    public string MacroName
    {
        get
        {
            // With no usable selection the name reads as an empty string.
            return SelectedItem?.Name ?? string.Empty;
        }
        set
        {
            // When SelectedItem is null, for example because the selected macro is playing, the
            // value is dropped, but the notifications still fire and the binding rereads the
            // unchanged name.
            if (SelectedItem != null)
            {
                SelectedItem.Name = value;
            }
            NotifyPropertyChanged(nameof(MacroName));
            OnMacroNameAliasChanged();
        }
    }

    public string MacroAlias
    {
        get
        {
            return SelectedItem?.Alias ?? string.Empty;
        }
        set
        {
            if (SelectedItem != null)
            {
                SelectedItem.Alias = value;
            }
            NotifyPropertyChanged(nameof(MacroAlias));
            OnMacroNameAliasChanged();
        }
    }

    /// <summary>
    /// Lets callers refresh name and alias bindings after the selection changes, since the
    /// selection raises no notification through this class.
    /// </summary>
    public void NotifyChanges()
    {
        NotifyPropertyChanged(nameof(MacroName));
        NotifyPropertyChanged(nameof(MacroAlias));
        OnMacroNameAliasChanged();
    }

    public MacroExplorerController()
    {
        // All four geometry fields start at 0, so each assignment notifies; the window opens at
        // 100,100 with a size of 596 by 496.
        this.X = 100;
        this.Y = 100;
        this.Width = 596;
        this.Height = 496;
        this.Visibility = System.Windows.Visibility.Visible;
        // Keeps SelectedFolder bindings current, because that property reads straight from
        // ConfigurationManager and raises nothing itself.
        ConfigurationManager.SelectedFolderChanged += (sender, args) =>
        {
            NotifyPropertyChanged(nameof(SelectedFolder));
        };
        // Registration comes last, after the initial values and the folder handler are in place.
        ConfigurationManager.AddEditor(this);
    }

    public void OnMacroNameAliasChanged()
    {
        // Raised synchronously on whichever thread changed the name or alias.
        if (MacroNameAliasChanged != null)
        {
            MacroNameAliasChanged.Invoke(this, EventArgs.Empty);
        }
    }
}
