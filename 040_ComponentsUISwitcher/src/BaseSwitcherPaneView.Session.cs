// A pane reloads its view model's session preset (SwitcherViewModel's PreViz send and take).
namespace Components.UI.Switcher
{
    public partial class BaseSwitcherPaneView
    {
        /// <summary>Loads the pane's preset saved in the session and shows the current bank again.</summary>
        public void LoadSession(SwitcherViewModel.LoadSwitcherXml from)
        {
            if (m_ViewModel == null)
                return;
            m_ViewModel.LoadSession(from);
            ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
        }
    }
}
