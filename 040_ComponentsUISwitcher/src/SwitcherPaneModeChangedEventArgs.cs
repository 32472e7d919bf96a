using Components.UI.Switcher.Interfaces.Constants;

namespace Components.UI.Switcher
{
    //For Switcher pane mode..either mode: Live Set Mode or Dorsal User Mode
    public class SwitcherPaneModeChangedEventArgs : System.EventArgs
    {
        public readonly SwitcherConfigurationMode Mode;
        /// <summary>
        /// Carries the new switcher pane mode to listeners.
        /// </summary>
        public SwitcherPaneModeChangedEventArgs(SwitcherConfigurationMode scm)
        {
            this.Mode = scm;
        }
    }
}
