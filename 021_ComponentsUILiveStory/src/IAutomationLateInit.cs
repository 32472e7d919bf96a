namespace Components.UI.LiveStory
{
    /// <summary>
    /// A part that finishes its set-up once the host has built the switcher and the session:
    /// the host's lower tab panes (022) call LateInit, which reaches LiveStoryControl and its
    /// PrompterDisplay (restored settings, the remembered script, the NDI output).
    /// </summary>
    public interface IAutomationLateInit
    {
        void LateInit();
    }
}
