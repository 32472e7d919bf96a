/*
 * Builds the list of applications the user can enable, saves the user's choice to the user apps
 * file, and returns it through SelectedApps. The constructor loads the saved selection and keeps
 * the built-in apps passed in. OnLoaded then fills InstalledApps, the list the view shows, from
 * those built-ins, from Start Menu shortcuts (or, if the list is empty at that point, from
 * registry Uninstall entries) and from saved custom entries. OK runs StoreAppSelection, which
 * merges the toggles back into the saved list and saves it. Checking an entry turns off another
 * enabled entry with the same exe file name, and the search box filters the list by display name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Components.UI.FileBrowsers;
using Components.UI.Controls;
using FrameWork.Debug.CLR;

namespace Components.UI.VideoControls.AppDesktop.RegionCapture
{
  /// <summary>
  /// Interaction logic for AppChooserWindow.xaml
  /// </summary>
  public partial class AppChooserWindow : Window
  {
    /// <summary>
    /// Saved selection: loaded in the constructor, trimmed in OnLoaded and merged and saved by
    /// StoreAppSelection.
    /// </summary>
    UserApps m_SelectedUserApps;
    /// <summary>
    /// Non-null only while the search box holds text; the filter predicate is attached to this
    /// view.
    /// </summary>
    ICollectionView m_FilteredView;

    public UserApps SelectedApps
    {
      get
      {
        return m_SelectedUserApps;
      }
    }

    public UserApps InstalledApps { get; } = new UserApps();
    
    List<AppModel> m_BuiltInApps = new List<AppModel>();

    /// <summary>
    /// May stay empty if no file was found; StoreAppSelection then looks up a path again before
    /// saving.
    /// </summary>
    string m_userAppFilePath = string.Empty;
    /// <summary>
    /// Keys are exe path + "!" + arguments, taken only from saved entries that were enabled at
    /// construction; a null Arguments adds nothing after the "!".
    /// </summary>
    HashSet<string> m_EnabledAppSet = new HashSet<string>();

    public AppChooserWindow(List<KeyValuePair<string, AppModel>> apps)
    {
      m_userAppFilePath = UserApps.FindUserAppsFile(false);

      m_SelectedUserApps = UserApps.Load(m_userAppFilePath);

      // A failed load gives an empty selection, so the enabled set also stays empty.
      if (m_SelectedUserApps == null)
      {
        m_SelectedUserApps = new UserApps();
      }
      else
      {
        foreach (var enabledX in m_SelectedUserApps.Apps.Where(x => x.Enabled))
        {
          m_EnabledAppSet.Add(enabledX.ExePath + "!" + enabledX.Arguments);
        }
      }

      // Only the values are used; an app is kept if IsSkypeTx is set or its FC4Name ends with one
      // of the two suffixes, and it is not disabled.
      var builtInApps = from s in apps
                        select s.Value into a
                        where (a.IsSkypeTx || a.FC4Name.EndsWith("facetime") || a.FC4Name.EndsWith("regbrowser")) && !a.IsDisabled
                        select a;
      
      m_BuiltInApps.AddRange(builtInApps);

      // Placeholder row shown until OnLoaded clears the list.
      InstalledApps.Apps.Add(new UserApp() { DisplayName = "   Scanning Applications..." });

      InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Queued at Input priority so the window first draws with the placeholder, and the scan then
      // runs on the UI thread.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        InstalledApps.Apps.Clear();

        foreach (var app in m_BuiltInApps)
        {
          // A saved built-in entry must match on ID, display name and exe path; its Enabled wins,
          // otherwise the default is enabled unless PostShowCollapse is set.
          var selected = m_SelectedUserApps.Apps.FirstOrDefault(x => x.ID?.Equals(UserApp.BuiltinToggleID) == true 
          && x.DisplayName.Equals(app.DisplayName) && x.ExePath == app.ExePath);

          bool enabled = selected != null ? selected.Enabled : !app.PostShowCollapse;

          InstalledApps.Apps.Add(new UserApp()
          {
            DisplayName = app.DisplayName,
            ExePath = app.ExePath ?? string.Empty,
            Arguments = app.Args,
            Enabled = enabled,
            ID = UserApp.BuiltinToggleID
          });
        }

        // ExePath is set to empty rather than left null, as for the built-ins, since
        // PopulateAppsList calls Contains on every ExePath.
        InstalledApps.Apps.Add(new UserApp() { DisplayName = string.Empty, ExePath = string.Empty, ID = string.Empty });

        PopulateAppsList();

        // Disabled saved entries that are not built-ins are dropped from the saved list, so only
        // enabled custom entries and built-ins are merged in below.
        var toTrim = m_SelectedUserApps.Apps.Where(x => !x.Enabled && x.ID?.Equals(UserApp.BuiltinToggleID) != true).ToList();

        if (toTrim.Any())
        {
          // clean up disabled and custom app entries that are no longer detected
          m_SelectedUserApps.Apps.RemoveAll(x => toTrim.Contains(x));
        }

        // A saved entry is added only when no listed entry has the same exe path, ignoring case,
        // so enabled custom entries missed by the scan still show up.
        InstalledApps.Apps.AddRange(m_SelectedUserApps.Apps.Where(sua => !InstalledApps.Apps.Any(x => x.ExePath?.Equals(sua.ExePath, StringComparison.OrdinalIgnoreCase) == true)));

        if (!InstalledApps.Apps.Any())
        {
          InstalledApps.Apps.Add(new UserApp() { DisplayName = "   Error: No Applications Found" });
        }

        // Apps is changed in bulk (Clear, AddRange, RemoveAll), so the list view is refreshed to
        // pick up the result.
        AppsListView.Items.Refresh();

      }), System.Windows.Threading.DispatcherPriority.Input, null);
    }

    /// <summary>
    /// Registry entries are read, from the 64-bit key and then the Wow6432Node key, only when the
    /// list is empty after the shortcut scan; entries whose path contains either string are then
    /// removed unless they are built-ins.
    /// </summary>
    private void PopulateAppsList()
    {
      PopulateAppsListFromStartMenu();

      if (!InstalledApps.Apps.Any())
      {
        PopulateAppsListFromUninstallers(false);
        PopulateAppsListFromUninstallers(true);
      }

      InstalledApps.Apps.RemoveAll(x => (x.ExePath.Contains("zennonia", StringComparison.OrdinalIgnoreCase) || x.ExePath.Contains("selroto", StringComparison.OrdinalIgnoreCase)) && x.ID != UserApp.BuiltinToggleID);
    }

    private void PopulateAppsListFromStartMenu()
    {
      try
      {
        // Per-user shortcuts first, then all-users; the sort by file name alone interleaves both
        // folders alphabetically.
        List<string> lnks = FindShortcuts(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu));
        lnks.AddRange(FindShortcuts(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu)));

        lnks.Sort((p1, p2) => string.Compare(Path.GetFileName(p1), Path.GetFileName(p2), StringComparison.OrdinalIgnoreCase));

        // Group 1 takes a quoted exe name, group 2 an unquoted one that starts the string or
        // follows whitespace or '=' and is followed by whitespace or the end. For example,
        // --processStart "App.exe" gives group 1 = App.exe, and --processStart=App.exe gives group
        // 2.
        Regex exeCapturingRegex = new Regex("(?:\"([^\"]+\\.exe)\")|(?:^|\\s|=)([^\"=\\s]+\\.exe)(?=\\s|$)", RegexOptions.IgnoreCase);

        var windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        foreach (var lnk in lnks)
        {
          // The test covers the whole shortcut path, so folder names containing "uninstall" are
          // skipped too.
          if (lnk.Contains("uninstall", StringComparison.OrdinalIgnoreCase))
          {
            continue;
          }

          string shortName = Path.GetFileNameWithoutExtension(lnk);

          var lnkFile = new LnkFileDetails(lnk, windowsFolder);

          // The target must be an existing .exe outside the Windows folder.
          if (lnkFile.IsValid && lnkFile.TargetPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) &&
              !lnkFile.TargetPath.StartsWith(windowsFolder, StringComparison.OrdinalIgnoreCase) &&
              File.Exists(lnkFile.TargetPath))
          {
            var valuePath = lnkFile.TargetPath;

            var args = lnkFile.Arguments ?? string.Empty;

            // check for auto-updater

            if (args.Length > 4)
            {
              // For arguments longer than four characters, if the target's folder holds the named
              // exe, that exe replaces the target and the arguments are dropped. Otherwise a
              // subfolder holding it gives a path with a literal [LATEST] segment. For target
              // C:\X\Update.exe and App.exe found only in C:\X\sub, the path becomes
              // C:\X\[LATEST]\App.exe.
              var output = exeCapturingRegex.Match(args);

              if (output.Success)
              {
                var targetUpdaterExe = output.Groups[1].Success ? output.Groups[1].Value : output.Groups[2].Value;

                var lnkParentDir = Directory.GetParent(valuePath);

                // A root-level target has no parent, and the whole shortcut is skipped.
                if (lnkParentDir == null)
                {
                  continue;
                }

                var p1 = Path.Combine(lnkParentDir.FullName, targetUpdaterExe);

                if (File.Exists(p1))
                {
                  valuePath = p1;
                  args = string.Empty;
                }
                else
                {
                  // find arg target app 

                  foreach (DirectoryInfo lnkSubDir in lnkParentDir.GetDirectories())
                  {
                    if (File.Exists(Path.Combine(lnkSubDir.FullName, targetUpdaterExe)))
                    {
                      valuePath = Path.Combine(Path.Combine(lnkParentDir.FullName, ("[LATEST]")), targetUpdaterExe);
                      args = string.Empty;
                      break;
                    }
                  }
                }
              }
            }

            // An entry is skipped only when its arguments are empty and an entry with the same
            // path already exists; entries with arguments are always added.
            if (!InstalledApps.Apps.Any(x => string.Equals(x.ExePath, valuePath, StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(args)))
            {
              bool enabled = m_EnabledAppSet.Contains(valuePath + "!" + args);

              InstalledApps.Apps.Add(new UserApp() { DisplayName = shortName, Arguments = args, ExePath = valuePath, Enabled = enabled });
            }
          }
        }
      }
      catch (Exception ee)
      {
        DebugOut.FrameworkDebugOutput(ee.Message, "region_capture");
      }
    }

    /// <summary>
    /// Walks the tree breadth first, with subdirs as a FIFO queue, collecting .lnk files from every
    /// directory. An access error propagates to the caller's catch, which ends the whole Start Menu
    /// scan.
    /// </summary>
    List<string> FindShortcuts(string startingPath)
    {
      List<string> lnks = new List<string>();
      List<string> subdirs = new List<string>();

      string currentPath = startingPath;

      while (currentPath != null)
      {
        foreach (string lnk in Directory.GetFiles(currentPath, "*.lnk"))
        {
          lnks.Add(lnk);
        }

        subdirs.AddRange(Directory.GetDirectories(currentPath));

        // Taking the first item and removing it makes the list a queue; null once it is empty ends
        // the loop.
        currentPath = subdirs.FirstOrDefault();

        if (currentPath != null)
        {
          subdirs.RemoveAt(0);
        }
      }

      return lnks;
    }

    private void PopulateAppsListFromUninstallers(bool wow64Node = false)
    {
      // Opened read-only; a missing key adds nothing.
      using (var uninstallKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(wow64Node ? @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall" : @"Software\Microsoft\Windows\CurrentVersion\Uninstall", false))
      {
        if (uninstallKey == null)
        {
          return;
        }

        // Now we have the key for Uninstall,
        // iterate through all the sub keys for multiple installed applications.
        foreach (string uninstallKeyName in uninstallKey.GetSubKeyNames())
        {
          // Each subkey has its own try, so one unreadable entry is logged and the rest are still
          // read.
          try
          {
            using (var subkey = uninstallKey.OpenSubKey(uninstallKeyName, false))
            {
              var name = subkey.GetValue("DisplayName") as string;

              // Entries without a DisplayName, or whose name starts with Microsoft.NET, are
              // skipped.
              if (name == null || name.StartsWith("Microsoft.NET", StringComparison.OrdinalIgnoreCase))
              {
                continue;
              }

              var iconPath = subkey.GetValue("DisplayIcon") as string;

              // The icon's file name must contain .exe. A trailing icon index is cut at the last
              // comma, so C:\App\app.exe,0 becomes C:\App\app.exe, and a path without such a comma
              // is skipped.
              if (!ControlsHelper.IsNullEmptyEmptySpace(iconPath))
              {
                if (!Path.GetFileName(iconPath).Contains(".exe", StringComparison.OrdinalIgnoreCase))
                {
                  continue;
                }

                if (!iconPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                  int idx = iconPath.LastIndexOf(',');

                  if (idx > 0)
                  {
                    iconPath = iconPath.Substring(0, idx);
                  }
                  else
                  {
                    continue;
                  }
                }
              }

              if (!ControlsHelper.IsNullEmptyEmptySpace(iconPath))
              {
                if (File.Exists(iconPath))
                {
                  // Registry entries are not checked for duplicates; Enabled follows any enabled
                  // saved entry with the same path, ignoring case.
                  bool enabled = m_SelectedUserApps.Apps.Any(x => x.Enabled && x.ExePath.Equals(iconPath, StringComparison.OrdinalIgnoreCase));

                  InstalledApps.Apps.Add(new UserApp() { DisplayName = name, ExePath = iconPath, Enabled = enabled });
                }
              }
            }
          }
          catch (Exception ee)
          {
            DebugOut.FrameworkDebugOutput(ee.Message, "region_capture");
          }
        }
      }
    }

    /// <summary>
    /// Order matters: enabled states are copied first, new enabled custom entries are appended,
    /// custom IDs are made unique, missing built-ins are appended, and then the list is saved.
    /// </summary>
    void StoreAppSelection()
    {
      // store enabled state into our list of apps that have been found installed on the system

      foreach (var item in m_SelectedUserApps.Apps)
      {
        // Unlike the scans, this match compares exact case for both path and arguments, with null
        // arguments treated as empty.
        var installedAppMatchedItem = InstalledApps.Apps.FirstOrDefault(x => string.Equals(x.ExePath, item.ExePath) && string.Equals(x.Arguments ?? string.Empty, item.Arguments ?? string.Empty));

        if (installedAppMatchedItem != null)
        {
          item.Enabled = installedAppMatchedItem.Enabled;
        }
      }

      // add custom entries

      m_SelectedUserApps.Apps.AddRange(InstalledApps.Apps.Where(ia => ia.Enabled && !m_EnabledAppSet.Contains(ia.ExePath + "!" + ia.Arguments) 
      && ia.ID != UserApp.BuiltinToggleID));

      // assign identifiers to custom entries if missing

      foreach (var app in m_SelectedUserApps.Apps.Where(x => x.ID?.Equals(UserApp.BuiltinToggleID) != true))
      {
        // A new ID is drawn until it is non-blank and used by no other entry, built-ins included.
        while (ControlsHelper.IsNullEmptyEmptySpace(app.ID) || m_SelectedUserApps.Apps.Any(x => x != app && x.ID == app.ID))
        {
          app.ID = UserApps.GetID();
        }
      }

      // add built in entries that are not stored yet

      m_SelectedUserApps.Apps.AddRange(InstalledApps.Apps.Where(ia => ia.ID == UserApp.BuiltinToggleID && !m_SelectedUserApps.Apps.Any(sua => sua.ID == UserApp.BuiltinToggleID && sua.DisplayName == ia.DisplayName)));

      if (ControlsHelper.IsNullEmptyEmptySpace(m_userAppFilePath))
      {
        m_userAppFilePath = UserApps.FindUserAppsFile(true);
      }

      m_SelectedUserApps.Save(m_userAppFilePath);
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      DragMove();
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
      // DialogResult = true closes a window shown with ShowDialog whether or not anything was
      // stored.
      if (InstalledApps.Apps.Count > 0)
      {
        StoreAppSelection();
      }

      DialogResult = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    /// <summary>
    /// An entry with no exe file name is unchecked at once. Otherwise the first other enabled entry
    /// whose path ends with the same file name (exact case) is turned off, so checking C:\B\app.exe
    /// turns off an enabled C:\A\app.exe.
    /// </summary>
    private void AppEntry_Checked(object sender, RoutedEventArgs e)
    {
      var toggle = sender as ToggleButton;

      // auto turn off entries for exe's being replaced, only one should be enabled
      if (toggle?.DataContext is UserApp item)
      {
        string name = Path.GetFileName(item.ExePath);

        if (ControlsHelper.IsNullEmptyEmptySpace(name))
        {
          item.Enabled = false;
          return;
        }

        var other = InstalledApps.Apps.FirstOrDefault(x => x.Enabled && x.ExePath.EndsWith(name) && !(x == item));

        if (other != null)
        {
          other.Enabled = false;
        }
      }
    }

    /// <summary>
    /// Case-insensitive substring match on the display name; a null name hides the entry, and items
    /// that are not UserApp stay visible.
    /// </summary>
    private bool FilterPredicate(object value)
    {
      if (value is UserApp a)
      {
        return a.DisplayName?.Contains(SearchTextBox.Text, StringComparison.OrdinalIgnoreCase) ?? false;
      }

      return true;
    }

    /// <summary>
    /// The filter is attached when text first appears and detached, showing every entry, when the
    /// text is cleared; setting Filter makes the view filter again, and other edits only refresh.
    /// </summary>
    private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      // manage the filtered view

      if (m_FilteredView == null && ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(SearchTextBox.Text))
      {
        m_FilteredView = CollectionViewSource.GetDefaultView(AppsListView.ItemsSource);

        if (m_FilteredView != null)
        {
          m_FilteredView.Filter += new Predicate<object>(FilterPredicate);
        }
      }
      else if (m_FilteredView != null && ControlsHelper.IsNullEmptyEmptySpace(SearchTextBox.Text))
      {
        m_FilteredView.Filter -= new Predicate<object>(FilterPredicate);

        m_FilteredView = null;
      }
      else
      {
        m_FilteredView?.Refresh();
      }
    }

    private void ClearSearchButton_Click(object sender, RoutedEventArgs e)
    {
      SearchTextBox.Text = string.Empty;
    }

    /// <summary>
    /// Built-ins are cleared as well; nothing is saved until OK.
    /// </summary>
    private void UncheckAllButton_Click(object sender, RoutedEventArgs e)
    {
      foreach (var app in InstalledApps.Apps)
      {
        app.Enabled = false;
      }  
    }
  }
}
