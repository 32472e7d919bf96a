/*
 * Appends text lines to a per-day log file kept under a year folder and a month folder. When the
 * session raises SaveForExit, it folds every .log file in that month folder into a month zip
 * archive and then deletes the loose files. The constructor fixes the folder and file path once,
 * so every later write goes to the file for the day the instance was created. Writing and
 * archiving both swallow any exception.
 */
using System;
using System.Linq;
using System.IO;
using Ionic.Zip;
using Components.UI.Config;

namespace Components.UI.DDR
{
    public class DdrRunLog
    {
        #region members
        String currentLogFilePath;
        String currentDirectory;
        String topDirectory;
        String startYear;
        String startMonth;
        String startDay;
        String monthLabel;
        /// <summary>
        /// Serializes writes from several threads through this instance. Archiving does not take
        /// this lock.
        /// </summary>
        Object currentLogLock = new Object();
        #endregion

        #region init
        public DdrRunLog(String LogDirectory) {
            // Subscribing here makes the month folder get archived when the session saves for
            // exit.
            SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;

            topDirectory = LogDirectory;

            DateTime now = DateTime.Now;
            startYear = now.ToString("yyyy");
            startMonth = now.ToString("MM");
            startDay = now.ToString("dd");
            // The custom format "MMMM)" yields the full month name followed by a literal closing
            // parenthesis. The label is therefore the two-digit month, a space, and the month name
            // in parentheses.
            monthLabel = startMonth + " (" + now.ToString("MMMM)");

            // The path ends in a backslash, which the plain string concatenations for the log and
            // zip paths rely on.
            currentDirectory = Path.Combine(LogDirectory, startYear + "\\" + monthLabel + "\\");
            if (!Directory.Exists(currentDirectory)) {
                Directory.CreateDirectory(currentDirectory);
            }

            currentLogFilePath = currentDirectory + String.Format(@"{0}-{1}-{2}.log", startYear, startMonth, startDay);
        }
        #endregion

        #region Zip methods
        private void OnSaveForExit(object sender, EventArgs e) {
            String zippedFileName = currentDirectory + monthLabel + ".zip";
            ZipFile archive = null;

            try {
                if (File.Exists(zippedFileName)) {
                    archive = ZipFile.Read(zippedFileName);
                }
                else {
                    archive = new ZipFile(zippedFileName);
                }

                var filesToArchive = Directory.EnumerateFiles(currentDirectory, "*.log").ToList();

                foreach (var fileToArchive in filesToArchive) {
                    string zippedFilePath = fileToArchive;
                    uint fileVersion = 0;
                    // The loop renames until the file name clashes with no entry in the archive,
                    // compared case-insensitively.
                    while (archive.Any(entry => string.Equals(entry.FileName,
                                                              Path.GetFileName(zippedFilePath),
                                                              StringComparison.OrdinalIgnoreCase))) {
                        // Suffixes start at 02, because the first clash makes fileVersion 1 and
                        // the printed number 2. Example: with x.log and x (02).log already
                        // archived, x.log becomes x (03).log.
                        zippedFilePath = String.Format("{0} ({1:00}).log",
                                                       currentDirectory + Path.GetFileNameWithoutExtension(fileToArchive),
                                                       (++fileVersion) + 1);
                    }

                    if (fileVersion > 0) {
                        File.Move(fileToArchive, zippedFilePath);
                    }

                    if (File.Exists(zippedFilePath)) {
                        // Adds the file at the archive root. The existence check skips files that
                        // disappeared in the meantime.
                        archive.AddFile(zippedFilePath, "");
                    }
                }

                archive.Save();

                // Loose .log files are deleted only after Save succeeds. Any earlier exception
                // ends the handler and leaves them in place.
                var unzippedFiles = Directory.EnumerateFiles(currentDirectory, "*.log");
                foreach (var unzippedFile in unzippedFiles) {
                    File.Delete(unzippedFile);
                }
            }
            catch { }
        }
        #endregion

        #region methods
        // this method perform the actual writing in a thread-safe/exceptionless manner 
        public void WriteLineToLog(String LogString) {

            lock (currentLogLock) {
                try {
                    // The file is opened in append mode and closed for each line, so no handle
                    // stays open between writes. A line whose write fails is dropped silently.
                    using (StreamWriter currentFile =
                                new StreamWriter(currentLogFilePath, true)) {
                        currentFile.WriteLine(LogString);
                    }
                }
                catch { }
            }
        }
        #endregion
    }
}
