using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.WindowedControls;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// "Browse location..." of the side bar's menu: the user picks a folder, which becomes a media
    /// location. The choice runs as a task; the window polls it while idle and adds the folder
    /// once it is made.
    /// </summary>
    public partial class FileBrowser : ModalWindow
    {
        /// <summary>
        /// What follows a manual navigation.
        /// </summary>
        public enum NextStep
        {
            Stay,
            AddLocation
        }

        private Task<NextStep> NextTask;

        /// <summary>
        /// The folder that the last navigation chose, with its trailing separator.
        /// </summary>
        private string _stringForInstallLocation = string.Empty;

        private bool _pollingIdle;

        /// <summary>
        /// While true, the window checks at each idle moment whether NextTask has ended, and then
        /// carries out its step.
        /// </summary>
        private bool PollingIdle
        {
            get { return _pollingIdle; }
            set
            {
                if (value == _pollingIdle)
                {
                    return;
                }
                _pollingIdle = value;
                if (value)
                {
                    ComponentDispatcher.ThreadIdle += PollNextTask;
                }
                else
                {
                    ComponentDispatcher.ThreadIdle -= PollNextTask;
                }
            }
        }

        /// <summary>
        /// Asks, on the window's thread, for the folder to add; runs on a worker task.
        /// </summary>
        private NextStep NavigateManuallyImp(bool showNewFolderButton)
        {
            string selectedPath = null;
            Dispatcher.Invoke(() =>
            {
                using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    folderBrowserDialog.ShowNewFolderButton = showNewFolderButton;
                    folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
                    folderBrowserDialog.Description = "Add Media Location...";
                    LetGoOfRCntrl(this, MultiSelect);
                    if (folderBrowserDialog.ShowDialog(new OldWindow(new WindowInteropHelper(this).Handle)) == System.Windows.Forms.DialogResult.OK)
                    {
                        selectedPath = folderBrowserDialog.SelectedPath;
                    }
                    else
                    {
                        TurnOnRCntrl(this, MultiSelect);
                    }
                }
            });

            if (string.IsNullOrEmpty(selectedPath))
            {
                return NextStep.Stay;
            }
            _stringForInstallLocation = Path.GetPathRoot(selectedPath).Equals(selectedPath) ? selectedPath : selectedPath + "\\";
            return NextStep.AddLocation;
        }

        private void PollNextTask(object sender, EventArgs e)
        {
            if (NextTask == null || !NextTask.IsCompleted)
            {
                return;
            }
            PollingIdle = false;
            NextStep step = NextTask.Status == TaskStatus.RanToCompletion ? NextTask.Result : NextStep.Stay;
            NextTask = null;
            if (step == NextStep.AddLocation && !AreWeClosingDownShop() && LoadedProperly())
            {
                AddMediaLocation(_stringForInstallLocation);
            }
        }

        /// <summary>
        /// Shows the folder as a media location, as the add-location button does: a folder the
        /// side bar already has is selected instead.
        /// </summary>
        private void AddMediaLocation(string strDirectory)
        {
            var existingCategory = CategoryCollection.FirstOrDefault(x => x.Locations.Any(y => string.Equals(y.Path, strDirectory, StringComparison.OrdinalIgnoreCase)));
            if (existingCategory != null)
            {
                SelectMediaLocation(existingCategory, existingCategory.Locations.First(y => string.Equals(y.Path, strDirectory, StringComparison.OrdinalIgnoreCase)), true);
                return;
            }

            string selectedPath = ControlsHelper.TrimIfEndsWith(strDirectory, "\\");
            if (selectedPath.Length == 0 || Path.GetPathRoot(strDirectory).Equals(strDirectory))
            {
                selectedPath = strDirectory;
            }
            m_isInitialSelection = true;
            CurrentCategory = DirectoryProperties.ShortcutType.MediaBrowserRecents;
            FolderName = selectedPath.TrimIfEndsWith("\\");
            ClearControls(true);
            ProcessNewMedia(CurrentCategory, selectedPath);
            AddMedia(eCameFrom.CameFromAddMediaDlg, selectedPath);
            ForceRepaint();
        }
    }
}
