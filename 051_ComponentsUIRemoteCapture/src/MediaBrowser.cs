//===================================================================================================================
// MediaBrowser
// Opens the file browser for the selected media types and keeps the chosen files.
//
// Media directories can be listed in the SavedMediaLocations.txt file in the session_dir location.
// On start of this class, if that file exists, its contents get merged with the db contents and the file is removed.
// Db contents will always be the most up to date.
//===================================================================================================================

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture
{
  public class MediaBrowser
  {
    private const string MediaDirectoryFileName = "SavedMediaLocations.txt";

    // merging is only done once during the lifetime of each application.
    private static bool m_MediaLocationsMerged;

    ArrayList m_selectedClips = new ArrayList();

    Window m_parentWindow;

    private bool m_AllowMultiple = true;
    private bool m_Clips;
    private bool m_Stills;
    private bool m_Audio;
    private bool m_WebSites;

    //----------------------------------------------------------------------------
    // ctor
    //----------------------------------------------------------------------------
    public MediaBrowser(Window parentWindow)
    {
      m_parentWindow = parentWindow;
      MergeMediaLocations();
    }

    //----------------------------------------------------------------------------
    // common media locations..
    // This list is stored in the user database.
    //----------------------------------------------------------------------------
    private void MergeMediaLocations()
    {
      // Make sure it is only done once.
      if (m_MediaLocationsMerged) { return; }

      // get user handler
      Components.UI.Config.UserHandler userHandler = Config.UserHandler.GetUserHandler();

      // The section name is taken from the FileBrowser namespace, so the file browser presumably
      // reads the same MediaLocation keys under that section.
      string secName = typeof(Components.UI.FileBrowsers.FileBrowser).Namespace;

      // Only lines naming a directory that exists now are kept, so stale paths in the file are
      // dropped before the merge.
      List<string> clipsDirectoryListFile = LoadMediaLocations();

      List<string> clipsDirectoryListDB = new List<string>();

      // load from Database
      if (!string.IsNullOrEmpty(userHandler.GetAttribute("MediaLocationCount", secName)))
      {
        // Convert.ToInt32 throws on a count that is not a number; a missing or empty count is
        // skipped above and leaves the DB list empty.
        int count = Convert.ToInt32(userHandler.GetAttribute("MediaLocationCount", secName));
        for (int i = 0; i < count; i++)
        {
          string path = userHandler.GetAttribute("MediaLocation" + i.ToString(), secName);
          // Gaps in the numbered keys are skipped, so the DB list can be shorter than the stored
          // count.
          if (!string.IsNullOrEmpty(path))
          {
            clipsDirectoryListDB.Add(path);
          }
        }
      }

      // merge Db and file lists
      List<string> mergedList = clipsDirectoryListFile.Union(clipsDirectoryListDB).ToList();
      
      // save to Database
      userHandler.SetAttribute("MediaLocationCount", mergedList.Count.ToString(), secName, false);
      // File entries come first in the merged list and duplicates are dropped by Union with
      // ordinal string comparison, so paths differing only in case or a trailing slash are kept
      // twice. Example: file {A, B} and DB {B, C} give A, B, C stored as MediaLocation0..2 with a
      // count of 3.
      for (int i = 0; i < mergedList.Count; i++)
      {
        userHandler.SetAttribute("MediaLocation" + i.ToString(), mergedList[i], secName, false);
      }

      // The file is deleted only when it gave at least one existing directory; a file whose paths
      // all fail the check stays on disk and is read again at the next start.
      if (clipsDirectoryListFile.Count > 0)
      {
        RemoveMediaLocationFile();
      }

      // The flag is static, so later MediaBrowser instances skip the merge for the rest of the
      // process even if the file reappears.
      m_MediaLocationsMerged = true;
    }

    //-------------------------------------------------------------------------------
    private string GetMediaLocationFilePath()
    {
      // The session directory is joined by plain concatenation, so it must already end with a
      // separator; if the property is missing the name alone is used as a relative path.
      return (Application.Current.Properties["session_dir"] as string) + MediaDirectoryFileName;
    }
    //---------------------------------------------------------------------------
    // loads media directories from the media directory file
    //---------------------------------------------------------------------------
    List<string> LoadMediaLocations()
    {
      string filePath = GetMediaLocationFilePath();

      List<string> ret = new List<string>();

      try
      {
        // A missing file yields an empty list, which leaves the DB entries unchanged and skips the
        // delete.
        if (!File.Exists(filePath))
        {
          return ret;
        }
        // Any read error is swallowed and returns whatever lines were gathered so far.
        using (StreamReader readFile = File.OpenText(filePath))
        {
          string? nextLine;
          while ((nextLine = readFile.ReadLine()) != null)
          {
            if (Directory.Exists(nextLine))
            {
              ret.Add(nextLine);
            }
          }
        }
      }
      catch
      {
      }

      return ret;
    }
    //---------------------------------------------------------------------------
    private void RemoveMediaLocationFile()
    {
      string filepath = GetMediaLocationFilePath();

      try
      {
        // Delete errors are ignored, so a locked file survives and is merged again on the next
        // application start.
        if (File.Exists(filepath))
        {
          File.Delete(filepath);
        }
      }
      catch
      {
      }
    }

    //---------------------------------------------------------------------------
    // accessors
    //---------------------------------------------------------------------------
    //
    public System.Collections.ArrayList SelectedClips { get { return m_selectedClips; } }
    //
    public bool Clips
    {
      get { return m_Clips; }
      set { m_Clips = value; }
    }
    //
    public bool Stills
    {
      get { return m_Stills; }
      set { m_Stills = value; }
    }
    //
    public bool Audio
    {
      get { return m_Audio; }
      set { m_Audio = value; }
    }
    //
    public bool AllowMultiple
    {
      get { return m_AllowMultiple; }
      set { m_AllowMultiple = value; }
    }
    //
    public bool WebSites
    {
      get { return m_WebSites; }
      set { m_WebSites = value; }
    }

    /// <summary>
    /// The point of the screen that the browser opens centred on (the element that asked for it,
    /// say); an empty point leaves the browser's placement as it is.
    /// </summary>
    public System.Drawing.Point CenterPoint { get; set; } = System.Drawing.Point.Empty;

    /// <summary>
    /// The multiview display that the browser opens on, or -1 for none in particular.
    /// </summary>
    public int TargetMultiviewIndex { get; set; } = -1;

    /// <summary>
    /// Closes the browser while Show has it open (as a cancel: Show then gives no files).
    /// </summary>
    public void Close()
    {
      if (m_parentWindow == null)
      { return; }

      foreach (Window browser in m_parentWindow.OwnedWindows.OfType<Components.UI.FileBrowsers.FileBrowser>().ToList())
      {
        browser.Close();
      }
    }

    //---------------------------------------------------------------------------
    /// <summary> Show </summary>
    /// <returns> If the action has succesfully defined list of clips or not.
    /// 	</returns>
    /// <remarks>Handle the selected media files.
    /// 	</remarks>
    //---------------------------------------------------------------------------
    public bool Show()
    {
      // set modal flags
      Config.DirectoryProperties.ShortcutType fileTypesToShow = 0;

      // build modal flags
      if (Clips)
      {
        fileTypesToShow |= Config.DirectoryProperties.ShortcutType.videoFiles;
      }

      if (Stills)
      {
        fileTypesToShow |= Config.DirectoryProperties.ShortcutType.stillFiles;
      }

      if (Audio)
      {
        fileTypesToShow |= Config.DirectoryProperties.ShortcutType.audioFiles;
      }

      if (WebSites)
      {
        fileTypesToShow |= Config.DirectoryProperties.ShortcutType.websiteFiles;
      }

      // Single selection makes the browser return at most one file.
      SelectionMode selectionMode = AllowMultiple ? SelectionMode.Multiple : SelectionMode.Single;

      // set the gallery properties for each type of file
      Config.DirectoryProperties.SetProperties(Config.DirectoryProperties.ShortcutType.videoFiles, Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Videos|Downloads");
      // The default folder and folder labels are set for each type on every Show, whatever types
      // are enabled.
      Config.DirectoryProperties.SetProperties(Config.DirectoryProperties.ShortcutType.stillFiles, Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Pictures|Downloads");
      Config.DirectoryProperties.SetProperties(Config.DirectoryProperties.ShortcutType.audioFiles, Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "Music|Downloads");

      // The same flags are passed as both arguments to the browser.
      var returnList = Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController.StartFileBrowser(m_parentWindow, selectionMode, fileTypesToShow, fileTypesToShow, CenterPoint, TargetMultiviewIndex);

      // The previous selection is cleared before the new one is added, so a cancelled browse
      // leaves SelectedClips empty.
      m_selectedClips.Clear();
      foreach (var file in returnList)
      {
        m_selectedClips.Add(file);
      }

      // True only when at least one file came back.
      bool ret = m_selectedClips.Count > 0;

      return ret;

    }

  } //END: class MediaBrowser
}
