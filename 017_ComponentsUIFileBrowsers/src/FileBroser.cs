namespace Components.UI.FileBrowsers;

using Components.UI.Config;
using Components.UI.Controls;
using Framework.UI;
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Path = System.IO.Path;


public partial class FileBrowser : WindowedControls.ModalWindow, IDisposable
{
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// StrCmpLogicalW sorts names the way Explorer does, treating digit runs as numbers so
        /// "file2" comes before "file10".
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);
    }

    /// <summary>
    /// The field order and types follow the Win32 WINDOWPOS layout, so a pointer from a window
    /// message can be marshalled into it; reordering breaks that mapping.
    /// </summary>
    internal struct WINDOWPOS
    {
        public IntPtr hwnd;
        public IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public int flags;
    }

    public enum eCameFrom
    {
        CameFromNada,
        CameFromConstructor,
        CameFromAddMediaDlg,
    }


    public enum ResizeDirection
    {
        Left = 1,
        Right = 2,
        Top = 3,
        TopLeft = 4,
        TopRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        BottomRight = 8,
    }

    public async IAsyncEnumerable<IEnumerable<FileInfo>> GetFilesAsync(IEnumerable<DirectoryInfo> directories, string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
    {
        // IgnoreInaccessible skips folders and files that deny access instead of throwing partway
        // through enumeration.
        var enumFilesOptions = new EnumerationOptions() {IgnoreInaccessible = true};

        if (searchOption == SearchOption.AllDirectories)
        {//the issue comes from round trip time over a network, 
            //so we do RecurseSubdirectories=true. this puts it on the main local machine, then we add AllDirectory
            //search back, otherwise we do TopDirectory which is like the default DirectorySearch boolean == false.
            enumFilesOptions.RecurseSubdirectories = true;
        }

        // Directories that do not exist are skipped silently; each existing one yields one lazy
        // batch, in input order.
        var search = directories.Where(directory => directory.Exists).Select(directory => directory);
        foreach (DirectoryInfo directory in search)
        {
            // The enumeration is lazy: Task.Run only builds the enumerable, and directory I/O
            // happens later when the caller iterates it, on the caller's thread.
            IEnumerable<FileInfo> fets = await Task.Run(() => { return directory.EnumerateFiles(searchPattern, enumFilesOptions); });
            yield return fets;
        }
    }

    public async IAsyncEnumerable<(bool handled, IEnumerable<FileInfo> fileinfos)> GetFilesAsync2(DirectoryInfo directory, string searchPattern, [EnumeratorCancellation] CancellationToken token, SearchOption searchOption)
    {
        var enumFilesOptions = new EnumerationOptions() {IgnoreInaccessible = true};

        if (searchOption == SearchOption.AllDirectories)
        {   //the issue comes from round trip time over a network, 
            //so we do RecurseSubdirectories=true. this puts it on the main local machine, then we add AllDirectory
            //search back, otherwise we do TopDirectory which is like the default DirectorySearch boolean == false.
            enumFilesOptions.RecurseSubdirectories = true;
        }
        else
        {
            enumFilesOptions.RecurseSubdirectories = false;  //we take what we get
        }

        // A missing directory yields nothing at all, so callers must handle an empty sequence
        // rather than expect a (false, null) result.
        if (directory.Exists)
        {
            (bool handled, IEnumerable<FileInfo> fils) results = await Task.Run(() =>
            {
                IEnumerable<FileInfo> ienuFI = null!;
                // The enumerable is created inside the try/catch helper, so the tuple's handled
                // flag reports whether creating it threw; files read later are enumerated outside
                // this guard.
                return (ControlsHelper.HandleEnumerateFilesDirectoriesTryCatch(() =>
                {
                    // Cancellation is checked once before enumeration starts; a token cancelled
                    // after this point does not stop a walk already under way.
                    token.ThrowIfCancellationRequested();
                    ienuFI = directory.EnumerateFiles(searchPattern, enumFilesOptions);
                }), ienuFI);
            }, token); //if token is already cancelled, it'll throw an exception with Task.Run()

            yield return results;
        }
    }

}


public class ProcessFolder
{
    public readonly string InitDir;
    public readonly TreeViewItemNameLevel treeViewItemNameLevel;
    public readonly KeyValuePair<DirectoryProperties.ShortcutType, Pair<string, List<string>>> KV2Process;
    public readonly List<string> AllowedSubFolderNames;

    /// <summary>
    /// this represents what will either be a child of the folder referenced in the string, or
    /// as a child of the root if the node (string) is an empty string. "" is considered as "no init dir"
    /// </summary>
    public ProcessFolder(string initDir, TreeViewItemNameLevel tvinl, KeyValuePair<DirectoryProperties.ShortcutType, Pair<string, List<string>>> kv2process, List<string>? allowedSubFolderNames = null)
    {
        InitDir = initDir;
        treeViewItemNameLevel = tvinl;
        KV2Process = kv2process;
        // A null allowedSubFolderNames is stored as null despite the non-null type, so readers
        // must check for null before use.
        AllowedSubFolderNames = allowedSubFolderNames!;
    }
}

/// <summary>
/// Wraps a raw window handle so WPF windows can own Windows Forms dialogs shown through
/// IWin32Window.
/// </summary>
public class OldWindow : System.Windows.Forms.IWin32Window
{
    private IntPtr _handle;
    public OldWindow(IntPtr handle) => _handle = handle;
    IntPtr System.Windows.Forms.IWin32Window.Handle => _handle;
}


public partial class FileIconSource : IFileBinItem, IThumbnail
{
    string _toolTipText;
    public string ToolTipText
    {
        get { return _toolTipText; }
        set
        {
            _toolTipText = value;
            RaisePropertyChanged(nameof(ToolTipText));
        }
    }

    string _thumbnailFile;
    public string ThumbnailFile
    {
        get { return _thumbnailFile; }
        set
        {
            _thumbnailFile = value;
            RaisePropertyChanged(nameof(ThumbnailFile));
        }
    }

    /// <summary>
    /// These members have fixed values and empty setters, so assignments through the interface are
    /// ignored for file items.
    /// </summary>
    public int Index { get { return -1; } set { } }
    public string Alias { get { return string.Empty; } set { } }

    public bool HasConfigure { get { return false; } set { } }
    public bool HasClear { get { return false; } set { } }
    public bool HasAdd { get { return false; } set { } }

    public bool HasCustomRender { get { return false; } }
    /// <summary>
    /// Returning false tells the caller to skip the external render call.
    /// </summary>
    public bool CustomRender(int xres, int yres)
    {  //this means don't make the external call.
        return false;
    }

    public bool NeedsTranscode { get { return false; } set { } } //read in the filebrowser: if this flag is set, we should do a transcode, and run this tag through the multitranscode

    public bool IsTranscoding { get { return false; } set { } }   // This should be set true by the MT, and returned false, when the multi transcode is finished with this object.  
    public bool IsFiltered { get; set; }                //this is just to tell the filebrowser, that filters are applied, so RedrawWindow and update items( remove them).

    Visibility _isRecording;
    public Visibility IsRecording
    {
        get { return _isRecording; }
        set
        {
            _isRecording = value;
            RaisePropertyChanged(nameof(IsRecording));
        }
    }

    Visibility _isNewlyReceived;
    public Visibility IsNewlyReceived
    {
        get { return _isNewlyReceived; }
        set
        {
            _isNewlyReceived = value;
            RaisePropertyChanged(nameof(IsNewlyReceived));
        }
    }

    string _filePath;
    public string Filename
    {
        get { return _filePath; }
        set
        {
            _filePath = value;
            RaisePropertyChanged(nameof(Filename));
        }
    }

    ImageSource _writeablebitmap;
    public ImageSource IconImageSource
    {
        get { return _writeablebitmap; }
        set
        {
            _writeablebitmap = value;
            RaisePropertyChanged(nameof(IconImageSource));
        }
    }

    /// <summary>
    /// this acts like a shortcut to properties from the hard file  eg. FileSize, when created comes from the HDD session path
    /// </summary>
    FileInfo? _theFileInfo;
    public FileInfo? TheFileInfo
    {
        get { return _theFileInfo; }
        set
        {
            _theFileInfo = value;
            RaisePropertyChanged(nameof(TheFileInfo));
        }
    }

    public bool CacheThumbnails { get; set; } = true;

    public CancellationToken Ctoken { get; set; }

    public FileIconSource() { }
    /// <summary>
    /// A null or empty name returns early, leaving every property null and the visibility flags at
    /// their default, Visible.
    /// </summary>
    public FileIconSource(string FileName)
    {
        if (String.IsNullOrEmpty(FileName))
            return;
        // The tooltip, thumbnail path and display name all start as the full path and are raised
        // in that chained order.
        ToolTipText = ThumbnailFile = Filename = FileName;
        TheFileInfo = new FileInfo(FileName);
        IsRecording = Visibility.Collapsed;
        IsNewlyReceived = Visibility.Collapsed;
    }
    /// <summary>
    /// As with the string constructor, a null FileInfo leaves the object unset and TheFileInfo
    /// null.
    /// </summary>
    public FileIconSource(FileInfo fileInfo)
    {
        if (fileInfo == null || String.IsNullOrEmpty(fileInfo.FullName))
            return;

        ToolTipText = ThumbnailFile = Filename = fileInfo.FullName;
        TheFileInfo = fileInfo;
        IsRecording = Visibility.Collapsed;
        IsNewlyReceived = Visibility.Collapsed;
    }
    private void RaisePropertyChanged([CallerMemberName] string propertyName = null!)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void GenerateThumbnail()
    {
        // Thumbnail work is queued through ThumbnailGenerator; this method does not wait for it.
        ThumbnailGenerator.Add(this);
    }

    /// <summary>
    /// Unlike the constructors, this leaves IsRecording and IsNewlyReceived untouched and ignores
    /// empty names.
    /// </summary>
    public void UpdateFilename(string filename)       //foropen with.  //opendropfile
    {
        if (String.IsNullOrEmpty(filename))
            return;

        ToolTipText = ThumbnailFile = Filename = filename;
        TheFileInfo = new FileInfo(filename);
    }

    public event PropertyChangedEventHandler PropertyChanged;
}


/*
Media sources example

╦
╠═Category ───▣─Media Libraries
║   ├─Header ──▣─Video
║   │ ├─Item ──▣─Movies ➏╮
║   │ ├─Item ──▣─Music    ┃
║   │ ├─Item ──▣─Pictures ┃
║   │ │                   ┃
║   │ └                   ┃
║   └                     ↓
╠═Category ───▣─Video ───▣─Movies
║   ├─Header ──▣─Favorites
║   │ ├─Item ──▣─Cats
║   │ ├─Item ──▣─Dogs
║   │ ├─Item ──▣─Pigs
║   │ │
║   │ └
║   └─Header ──▣─Standard
║     ├─Item ──▣─Disney
║     ├─Item ──▣─Pixar
║     └─Item ──▣─DreamWorks
╠═Category ───▣─Music
║   └─Header ──▣─Playlists
║     └─Item
╚═Category ───▣─Pictures
    ├─Header ──▣─Folders
     │ ├─Item ──▣─Container
     └─Item ──▣─Collection
*/


public class MediaCategory : INotifyPropertyChanged
{
    public MediaCategory()
    {
    }
    public ObservableCollection<MediaLocation> Locations { get; } = new();

    public override string ToString()
    {
        // Title starts as null, so ToString returns null until Title is set.
        return Title;
    }

    public string Title { get; set; } = null!;
    public DirectoryProperties.ShortcutType Type { get; set; }

    bool m_IsExpanded;
    public bool IsExpanded
    {
        get { return m_IsExpanded; }
        set
        {
            // The setters raise PropertyChanged only on an actual change, so assigning the same
            // value causes no UI update.
            if (value != m_IsExpanded)
            {
                m_IsExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
    }
    MediaLocation? m_SelectedLocation;
    public MediaLocation? SelectedLocation
    {
        get { return m_SelectedLocation; }
        set
        {
            if (value != m_SelectedLocation)
            {
                m_SelectedLocation = value;
                OnPropertyChanged("SelectedLocation");
            }
        }
    }

    bool m_ContainsSelection;
    public bool ContainsSelection
    {
        get { return m_ContainsSelection; }
        set
        {
            if (value != m_ContainsSelection)
            {
                m_ContainsSelection = value;
                OnPropertyChanged("ContainsSelection");
            }
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([CallerMemberName] string name = null!)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}


public class MediaLocation
{
    public override string ToString()
    {
        return Title;
    }

    public string Title { get; set; }
    public DirectoryProperties.ShortcutType Type { get; set; }
    public string Path { get; set; }
}


public class TreeViewWithRoot : System.Windows.Controls.TreeView
{
    public static readonly DependencyProperty IsRootNodeProperty =
        DependencyProperty.RegisterAttached(
                name: "IsRootNode",
                propertyType: typeof(bool),
                ownerType: typeof(TreeViewWithRoot),
                defaultMetadata: new UIPropertyMetadata(false));

    public static bool GetIsRootNode(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsRootNodeProperty);
    }

    public static void SetIsRootNode(DependencyObject obj, bool value)
    {
        obj.SetValue(IsRootNodeProperty, value);
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        // Every container this tree view creates directly is marked as a root node; nested items
        // get containers from their parent items, which keep the default false.
        SetIsRootNode(element, true);
        base.PrepareContainerForItemOverride(element, item);
    }
}

public class FullPathSourceToJustFileNameConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value != DependencyProperty.UnsetValue && value is string)
        {
            // Hidden extensions are matched in lower case, so entries in ListOfHiddenExtensions
            // must be stored lower case with the leading dot, e.g. ".mp4", to match "Clip.MP4".
            if (FileBrowser.ListOfHiddenExtensions.Count() > 0 && FileBrowser.ListOfHiddenExtensions.Contains((Path.GetExtension((string)value)).ToLower()))
                return Path.GetFileNameWithoutExtension((string)value);

            // When the list check does not match, FilterHiddenExtensions decides; either rule
            // being true shows the name without its extension, e.g. "C:\\a\\Clip.mp4" shows
            // "Clip".
            if (FileBrowser.FilterHiddenExtensions((Path.GetExtension((string)value)).ToLower()))
                return Path.GetFileNameWithoutExtension((string)value);
            else
                return Path.GetFileName((string)value);
        }
        else
            return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only one-way bindings may use this converter; a two-way binding throws here.
        throw new System.Exception("The method or operation is not implemented.");
    }
}
