namespace Components.UI.LiveStory
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Components.UI.Config;
    using static Components.UI.Config.DirectoryProperties;
    using Components.UI.FileBrowsers.FileBrowserHelper;

    /// <summary>
    /// utility class for Mymedia
    /// </summary>
    public static class MyMedia
    {
        /// <summary>
        /// category wise list of upper limit locations 
        /// </summary>
        public static Dictionary<ShortcutType, List<string>> CategoryDirLocations = new();

        /// <summary>
        /// category wise list of extensions
        /// </summary>
        public static Dictionary<ShortcutType, List<string>> CategoryExtensions = new();

        /// <summary>
        /// Prefixed to each extension so it becomes a wildcard pattern, e.g. ".mp4" becomes
        /// "*.mp4".
        /// </summary>
        private const string _asterik = "*";

        /// <summary>
        /// static constructor for Enumerating video,images and other extensions 
        /// </summary>
        static MyMedia()
        {
            ShortcutType AssetsFlags =
                ShortcutType.AudioExtensions |
                ShortcutType.VideoExtensions |
                ShortcutType.ImageExtensions |
                ShortcutType.NewsroomAssets |
                ShortcutType.PaintCGAppAnimationExtensions |
                ShortcutType.PaintCGAppVectorExtensions |
                ShortcutType.DatasetTemplateExtensions |
                ShortcutType.DatasetExtensions |
                ShortcutType.ScrollExtensions |
                ShortcutType.PaintCGAppPSDExtensions |
                ShortcutType.PaintCGAppBitmapExtensions;

            // Fills both shared dictionaries once, for the asset categories listed above; these
            // public fields are mutable, so later edits by callers affect every lookup.
            if (CategoryDirLocations.Count == 0 && CategoryExtensions.Count == 0)
                XDFileBrowserController.SetupCategoryExtensions(String.Empty, AssetsFlags, CategoryDirLocations, CategoryExtensions);
        }

        /// <summary>
        /// returns a list of files Info according to the file type
        /// </summary>
        /// <param name="flag">type of files</param>
        /// <returns></returns>
        public static List<FileInfo> GetFilesInfoByType(ShortcutType flag)
        {
            //initialize list for storing Media Files Info 
            List<FileInfo> MediaFilesInfo = new();

            // Only these categories are searched; any other flag returns an empty list.
            if (flag == ShortcutType.ImageExtensions || flag == ShortcutType.VideoExtensions || flag == ShortcutType.PreSettings
                || flag == ShortcutType.AudioExtensions || flag == ShortcutType.ScrollExtensions || flag == ShortcutType.GFXAnimationExtensions
                || flag == ShortcutType.PaintCGAppAnimationExtensions || flag == ShortcutType.PaintCGAppVectorExtensions || flag == ShortcutType.DatasetExtensions
                || flag == ShortcutType.DatasetTemplateExtensions || flag == ShortcutType.NewsroomAssets || flag == ShortcutType.PaintCGAppPSDExtensions)
            {
                // Returns an empty list if the category was not filled during setup, such as a
                // listed type absent from the asset flags.
                if (!CategoryExtensions.TryGetValue(flag, out List<string> extensions))
                    return MediaFilesInfo;

                //add file Info for sub directories
                try
                {
                    // A failure in one configured folder is traced and the remaining folders are
                    // still searched; files already gathered are kept.
                    foreach (string dir in CategoryDirLocations[flag])
                    {
                        try
                        {
                            // Results are enumerated lazily, so directory errors surface here inside
                            // AddRange and fall to the catch below.
                            IEnumerable<FileInfo> MediaDirFilesInfo = GetListOfFiles(dir, extensions, SearchOption.AllDirectories, true);

                            MediaFilesInfo.AddRange(MediaDirFilesInfo);
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(ex.Message);
                        }
                    }

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }

                // add media files for custom media location from user settings

                string workspaceName = "Components.UI.FileBrowsers";

                // User locations are stored as a count plus indexed attributes MediaLocation0 to
                // MediaLocation(count - 1); a missing, non-numeric or zero count skips them.
                if (int.TryParse(UserHandler.GetUserHandler().GetAttribute("MediaLocationCount", workspaceName), out int loc) && loc > 0)
                {
                    // Empty entries are skipped; a failure in one location is traced and the rest
                    // are still searched.
                    foreach (var location in Enumerable.Range(0, loc))
                    {
                        try
                        {
                            string path = UserHandler.GetUserHandler().GetAttribute($"MediaLocation{location}", workspaceName);

                            if (!string.IsNullOrEmpty(path))
                            {
                                IEnumerable<FileInfo> MediaDirFilesInfo = GetListOfFiles(path, CategoryExtensions[flag], SearchOption.AllDirectories, true);
                                MediaFilesInfo.AddRange(MediaDirFilesInfo);
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(ex.Message);
                        }
                    }
                }
            }
            return MediaFilesInfo;
        }


        /// <summary>
        /// returns IEnumerable<FileInfo> with the given flag from the given directory.
        /// </summary>
        /// <param name="path">directory path</param>
        /// <param name="searchPatterns">list of search patterns</param>
        /// <param name="searchOption">to determine current directory or sub directory</param>
        /// <param name="AddAsterik">whether to add asterik before the search pattern</param>
        /// <returns></returns>
        public static IEnumerable<FileInfo> GetListOfFiles(string path, List<string> searchPatterns, SearchOption searchOption = SearchOption.TopDirectoryOnly, bool AddAsterik = true)
        {
            DirectoryInfo di = null;

            // Each extension is searched in parallel, so result order is not fixed, and a file
            // matching two patterns appears twice.
            IEnumerable<FileInfo> results = searchPatterns.AsParallel().SelectMany(
                searchPattern =>
                {
                    IEnumerable<FileInfo> filesInfo = null;
                    try
                    {
                        // Every parallel branch assigns the shared variable; each branch only
                        // reads what it just assigned.
                        di = new DirectoryInfo(path);

                        if (di.Exists)
                        {
                            // Missing directories and enumeration errors give empty results
                            // instead of throwing.
                            filesInfo = di.EnumerateFiles(AddAsterik ? _asterik + searchPattern : (searchPattern), searchOption);
                        }
                        else
                        {
                            filesInfo = Enumerable.Empty<FileInfo>();
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex);
                        filesInfo = Enumerable.Empty<FileInfo>();
                    }

                    return filesInfo;
                });

            return results;
        }

    }
}
