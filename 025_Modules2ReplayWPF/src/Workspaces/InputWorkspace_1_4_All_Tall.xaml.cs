namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 4 input previews and the two DSK previews, the tall form.
    /// </summary>
    public partial class InputWorkspace_1_4_All_Tall : WorkspaceBase
    {
        public InputWorkspace_1_4_All_Tall(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }

        public override double TallWorkspaceSwitchRatio
        {
            get { return 0.85; }
        }
    }
}
