/*
 * Defines a top-bar control whose members are all virtual with inert defaults. Getters return
 * null, 0, false or true, setters discard the value, and methods do nothing. Code holding a TopBar
 * can therefore call any member safely, and a subclass changes behaviour only by overriding.
 */
namespace Modules.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Windows.Controls.Primitives;

    using Framework.UI;
    using Framework.UI.Admin;
    using FrameWork.Communication3.CLR;
    using FrameWork.Communication4.CLR;
    using FrameWork.Data;
    using FrameWork.Versions.CLR;
    using Components.UI.Config;
    using Components.UI.Shortcuts;
    using Components.UI.Controls;
    using Components.UI.Macros;
    using Components.UI.Record;
    using Components.UI.RemoteStreaming;
    using Components.UI.Switcher;
    using Components.UI.CG;
    using Components.UI.Styles;
    using Components.UI.Publishing;
    using Components.UI.Ext;
    using Components.UI.AudioMixer;
    using Framework.UI.Video;
    using System.Collections.Concurrent;
    using Framework.UI.Video.WebServer;

    public class TopBar : UserControl
    {
        /// <summary>
        /// The setter ignores its value, so reading back after a set still yields 0.
        /// </summary>
        virtual public double BoostNonNativeClipsDb { get { return 0; } set { } }

        virtual public bool UIVisible { get { return true; } set { } }

        virtual public void ClipToPrimary(bool turnOn) { }

        virtual public TcMenuController MenuController { get { return null; } }

        virtual public RecordConfiguration RecordConfig { get { return null; } }

        virtual public MenuItem WorkspacesMenu { get { return null; } }

        virtual public OnyxToggleButton RecordButton { get { return null; } }

        virtual public StreamingButton StreamingButton { get { return null; } }

        virtual public ProcessAutoPlay ProcAutoPlay { get { return null; } set { } }

        virtual public Components.UI.StreamUpdate.StreamUpdateConfig LiveUpdateConfig { get { return null; } set { } }

        virtual public SwitcherEventsServer SwitEventServer { get { return null; } set { } }

        virtual public IAudioMixer Audiomixer { get { return null; } set { } }

        /// <summary>
        /// Attaches nothing, so the handler is never invoked by this base class.
        /// </summary>
        virtual public void AddValueChangedToBoostNonNative(object sender, System.EventHandler handler) { }

        /// <summary>
        /// Reports every option as off.
        /// </summary>
        virtual public bool GetOption(MenuOption option) { return false; }

        /// <summary>
        /// Returning true lets an exit proceed unless a subclass overrides this.
        /// </summary>
        virtual public bool RequestExit() { return true; }
    }
}
