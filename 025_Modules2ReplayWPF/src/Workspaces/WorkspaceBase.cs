using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// Base of the preview layouts that the replay window shows: the input workspaces in the main
    /// window, the others on the secondary (multiview) screens and the case display. A workspace
    /// belongs to the window that built it and hands each of its previews to it once loaded, tagged
    /// with what it shows: an input preview "InputN_Monitor" shows input N, the DSK previews the
    /// keys in their order, an output preview its output ("A" or "B"), a playback angle its angle.
    /// </summary>
    public class WorkspaceBase : UserControl
    {
        private static readonly Regex NumberedPreview = new Regex(@"(\d+)_Monitor$");

        public WorkspaceBase(MainWindow parentWindow, string textName)
        {
            ParentWindow = parentWindow;
            TextName = textName;
            Header = textName;
            Loaded += OnWorkspaceLoaded;
        }

        public MainWindow ParentWindow { get; private set; }

        /// <summary>
        /// The workspace's name, as the workspace menus and the saved layouts name it.
        /// </summary>
        public string TextName { get; set; }

        /// <summary>
        /// What the workspace menus show for it.
        /// </summary>
        public object Header { get; set; }

        /// <summary>
        /// A full-screen workspace hides the title bar of the screen that shows it.
        /// </summary>
        public bool IsFullScreen { get; set; }

        /// <summary>
        /// The menu that the input previews open.
        /// </summary>
        public ContextMenu PreviewContextMenu { get; set; }

        public virtual bool ContainsClipAnglePreviews()
        {
            return false;
        }

        /// <summary>
        /// The height to width ratio past which the tall form of the workspace is shown.
        /// </summary>
        public virtual double TallWorkspaceSwitchRatio
        {
            get { return 0.55; }
        }

        private void OnWorkspaceLoaded(object sender, RoutedEventArgs e)
        {
            if (ParentWindow == null)
                return;
            // The workspaces of the main window feed its main previews; those of the secondary
            // screens do not.
            bool mainPreview = Window.GetWindow(this) == ParentWindow;
            int dskIndex = 0;
            int angleIndex = 0;
            HandPreviews(this, e, mainPreview, ref dskIndex, ref angleIndex);
        }

        private void HandPreviews(DependencyObject parent, RoutedEventArgs e, bool mainPreview, ref int dskIndex, ref int angleIndex)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DSKInputVideoPreview dsk)
                {
                    dsk.Tag ??= (dskIndex++).ToString();
                    ParentWindow.DskInputPreviewLoaded(dsk, e, mainPreview);
                }
                else if (child is InputVideoPreview input)
                {
                    if (ContainsClipAnglePreviews())
                    {
                        input.Tag ??= (angleIndex++).ToString();
                        ParentWindow.VgaPlaybackPreviewLoaded(input, e);
                    }
                    else
                    {
                        Match match = NumberedPreview.Match(input.Name ?? string.Empty);
                        if (input.Tag == null && match.Success)
                            input.Tag = (int.Parse(match.Groups[1].Value) - 1).ToString();
                        if (PreviewContextMenu != null)
                            input.ContextMenu = PreviewContextMenu;
                        ParentWindow.InputPreviewLoaded(input, e, mainPreview);
                    }
                }
                else if (child is PlaybackVideoPreview playback)
                {
                    playback.PlaybackNum = angleIndex;
                    playback.Tag ??= (angleIndex++).ToString();
                    ParentWindow.PlaybackPreviewLoaded(playback, e, !mainPreview);
                }
                else if (child is OutputVideoPreview output)
                {
                    ParentWindow.OutputPreviewLoaded(output, e, mainPreview);
                }
                else if (child is DependencyObject element)
                {
                    HandPreviews(element, e, mainPreview, ref dskIndex, ref angleIndex);
                }
            }
        }
    }
}
