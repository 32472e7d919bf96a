/*
 * Code-behind for a workspace layout whose three constructors differ in what they set around XAML
 * loading. All of them can set a reverse-view flag, which is stored before InitializeComponent.
 * The third can also tag two monitor previews with "2".
 */
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Interaction logic for DualQuadLinkWorkspace_1_2.xaml
    /// </summary>
    public partial class DualQuadLinkWorkspace_1_2 : WorkspaceBase
    {
        /// <summary>
        /// Plain auto-property with no change notification; it stays false when the single-argument
        /// constructor is used.
        /// </summary>
        public bool ShowReverseWorkspace { get; private set; }
        public DualQuadLinkWorkspace_1_2(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();

        }

        public DualQuadLinkWorkspace_1_2(TeldeFenWindow parentWindow, bool showReverseWorkspace)
           : base(parentWindow)
        {
            this.ShowReverseWorkspace = showReverseWorkspace;
            this.InitializeComponent();
        }

        public DualQuadLinkWorkspace_1_2(TeldeFenWindow parentWindow, bool showReverseWorkspace, bool hasFourDisplaysWorkspace)
           : base(parentWindow)
        {
            this.ShowReverseWorkspace = showReverseWorkspace;
            this.InitializeComponent();
            // The tags are set after InitializeComponent because QL_Monitor2 and QL_Monitor3 are
            // created by it.
            if (hasFourDisplaysWorkspace)
            {
                this.QL_Monitor2.Tag = "2";
                this.QL_Monitor3.Tag = "2";
            }
        }
    }
}
