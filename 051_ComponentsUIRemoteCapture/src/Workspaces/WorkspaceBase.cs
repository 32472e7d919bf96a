using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// What hosts the workspaces: the main window (TeldeFenWindow and the windows derived from it)
    /// that shows one workspace on the primary monitor and one on the secondary.
    /// </summary>
    public interface IContainer
    {
    }

    /// <summary>
    /// Base of the preview layouts. A workspace belongs to the window that built it and is shown on
    /// the primary monitor or on the secondary (VGA) screen.
    /// </summary>
    public class WorkspaceBase : UserControl
    {
        public WorkspaceBase(IContainer parentContainer)
        {
            ParentContainer = parentContainer;
        }

        public IContainer ParentContainer { get; private set; }

        /// <summary>
        /// True for the workspaces of the primary monitor, false for the secondary screen's.
        /// </summary>
        public bool IsPrimaryWorkspace { get; set; }
    }
}
