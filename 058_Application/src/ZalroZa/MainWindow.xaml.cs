/*
 * Declares the main window as a partial RemoteCaptureWindow and holds its per-window state: mode
 * and open-panel flags, genlock settings, device counts, shortcut-state configuration, a
 * notification server reference and settings for a process to launch on exit.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.RemoteCapture;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using ReactiveUI;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Xml.Linq;
using Debug = System.Diagnostics.Debug;

namespace ZalroZa;
/// <summary>
/// Interaction logic for the main window
/// </summary>
public partial class MainWindow : RemoteCaptureWindow
{
    #region bool members
    Application.ZalroZa.Window2 _window2;

    bool _isZoomMeetingOpened = false;
    #endregion

    #region Private Members

    bool m_IsInWindowMode;
    /// <summary>
    /// Protected, so classes deriving from this window can read and set these panel flags.
    /// </summary>
    protected bool m_IsSourceManagerOpen;
    protected bool m_IsConnectorConfigPanelOpen;
    
    private XElement m_shortcut_states_xml;
    /// <summary>
    /// The constant's value is identical to its name.
    /// </summary>
    private const string SELROTO_CONNECT_TETRA = "SELROTO_CONNECT_TETRA";
    /// <summary>
    /// Starts as None, so a format read before any selection is made still has a defined value.
    /// </summary>
    private FormatType SelectedOutputFormatType = FormatType.None;

    private ShortcutStateConfiguration _shortcutStateConfiguration;

    private bool _GenlockEnabled;
    /// <summary>
    /// Unsigned, so the offset holds only zero or positive values.
    /// </summary>
    private ulong _GenlockOffset;
    private string _WindowTitle;

    /// <summary>
    /// Both counts default to zero until assigned.
    /// </summary>
    private int _numDeltacastInputs;
    private int _numDeltacastOutputs;

    private ExtIONotificationServer m_ExtIONotificationServer;

    /// <summary>
    /// Both start as empty strings rather than null, so string operations on them need no null
    /// check.
    /// </summary>
    private string m_ProcessToLaunchOnExit = "";
    private string m_ExitProcessArgs = "";
    #endregion

    private bool _exitRequested = false;
}
