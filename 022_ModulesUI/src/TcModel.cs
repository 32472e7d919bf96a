using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Components.UI.Shortcuts;
using FrameWork.Communication3.CLR;
using FrameWork.Communication4.CLR;
using Framework.UI.Video;
using Framework.UI.Video.Network.Output;

namespace Modules.UI
{
    /// <summary>
    /// The engine's shared state that the switcher window binds to: the display settings (window
    /// handles, previews, scopes, procamps), the settings UI (video sources and their tally), the
    /// network outputs and recorders with the lists TCHDCommand sorts them into, and the launcher
    /// configuration. The names are the ones the engine publishes them under (as 025's MainModel
    /// and 013 use them).
    /// </summary>
    public class TcModel : IDisposable
    {
        private readonly List<Output> m_NetOutOutputClones = new List<Output>();
        private readonly List<Output> m_NetoutHwInputs = new List<Output>();
        private readonly List<Output> m_NetoutDdrInputs = new List<Output>();
        private readonly List<Output> m_NetoutBfrInputs = new List<Output>();
        private readonly List<Recorder> m_RecorderOutputClones = new List<Recorder>();
        private readonly List<Recorder> m_RecorderHwInputs = new List<Recorder>();

        public TcModel()
        {
            DisplaySettings = new Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");
            SettingsUi = new SettingsUI("Switcher.settings_ui");
            NetworkOutputConfiguration = new Configuration("Network.Output.configuration");
            RecordConfiguration = new Record("Network.Output.Record.configuration");
            LauncherFc4 = new StateData<FrameWork.Data.Launcher.configuration.Builder>("Launcher.configuration", FrameWork.Data.Launcher.configuration.CreateBuilder());
        }

        public Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings DisplaySettings { get; }

        public SettingsUI SettingsUi { get; }

        public Configuration NetworkOutputConfiguration { get; }

        /// <summary>The network outputs that clone a switcher output (TCHDCommand fills them from the engine's config).</summary>
        public List<Output> NetOutOutputClones => m_NetOutOutputClones;

        public List<Output> NetoutHwInputs => m_NetoutHwInputs;

        public List<Output> NetoutDdrInputs => m_NetoutDdrInputs;

        public List<Output> NetoutBfrInputs => m_NetoutBfrInputs;

        public Record RecordConfiguration { get; }

        public List<Recorder> RecorderOutputClones => m_RecorderOutputClones;

        public List<Recorder> RecorderHwInputs => m_RecorderHwInputs;

        public StateData<FrameWork.Data.Launcher.configuration.Builder> LauncherFc4 { get; }

        /// <summary>
        /// Whether the talk show tally watermark is shown on the Skype TX callers (the menu's
        /// tally watermark switching).
        /// </summary>
        public bool IsSkypeTXOverlayEnabled { get; set; }

        /// <summary>
        /// Hands the tally watermark state to the macro that switches the callers' on-air image.
        /// </summary>
        public void UpdateSkypeTallyImage()
        {
            Shortcuts.GetShortcuts().SendShortcutToMacro("skype_tally_onair_toggle", IsSkypeTXOverlayEnabled);
        }

        /// <summary>
        /// Sends an XML command to NDI sources through the switcher: the switcher inputs (zero
        /// based) it is for, then the command itself. The element's form is this build's own.
        /// </summary>
        public void SendCommandNDI(string xml, int[] inputs)
        {
            var message = new XElement("ndi_metadata",
                new XAttribute("inputs", string.Join(",", inputs ?? new int[0])),
                XElement.Parse(xml));
            using (var msg = new Xml(message.ToString()))
            {
                msg.Send("switcher:command");
            }
        }

        public void Dispose()
        {
            LauncherFc4.Dispose();
        }
    }
}
